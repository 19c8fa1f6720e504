/*
 * One entry of Nota.Servicos, grouping nested rps, nfse and iss records with string _id, situacao,
 * discriminacaoServico, codigoTributacaoMunicipio and itemListaServico.
 */
namespace InvoiceOne.DI.Importers.Modelo
{
    public class Servico
    {
        public Rps rps { get; set; }
        public Nfse nfse { get; set; }
        public Iss iss { get; set; }
        public string _id { get; set; }
        public string situacao { get; set; }
        public string discriminacaoServico { get; set; }
        public string codigoTributacaoMunicipio { get; set; }
        public string itemListaServico { get; set; }
    }
}
