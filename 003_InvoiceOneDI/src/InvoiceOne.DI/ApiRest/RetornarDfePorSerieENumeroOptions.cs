/*
 * Adds the same Ano, Serie and Numero fields as EmitirEventoDfeOptions.
 */
namespace InvoiceOne.DI.ApiRest
{
    public class RetornarDfePorSerieENumeroOptions : EmitirDfeOptions
    {
        public int Ano { get; set; }
        public int Serie { get; set; }
        public long Numero { get; set; }
    }
}
