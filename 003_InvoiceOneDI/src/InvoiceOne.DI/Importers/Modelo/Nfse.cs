/*
 * Holds the numero, dataAutorizacao and codigoVerificacao of a Servico's nfse, all as strings.
 */
namespace InvoiceOne.DI.Importers.Modelo
{
    public class Nfse
    {
        public string numero { get; set; }
        public string dataAutorizacao { get; set; }
        public string codigoVerificacao { get; set; }
    }
}
