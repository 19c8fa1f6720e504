/*
 * Standalone options that do not inherit EmitirDfeOptions. They repeat its company, environment
 * and model fields and add a single Numero within an Ano and Serie, plus Uf.
 */
namespace InvoiceOne.DI.ApiRest
{
    public class RetornarDetalhesDoInutilizacaoOptions
    {
        public string CnpjDaEmpresa { get; set; }
        public EmitirDfeOptionsAmbiente Ambiente { get; set; }
        public string CodigoDoModelo { get; set; }
        public int Ano { get; set; }
        public int Serie { get; set; }
        public long Numero { get; set; }
        public string Uf { get; set; }
    }
}
