/*
 * Carries an XML document together with the environment it belongs to.
 */
namespace InvoiceOne.DI.ApiRestDfe
{
    public class ArquivoDeRecebimento
    {
        public string xml { get; set; }
        public string Ambiente { get; set; }
    }
}
