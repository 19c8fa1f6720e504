/*
 * Extends EmitirDfeOptions with Ano, Serie, Numero and a long TipoEvento.
 */
namespace InvoiceOne.DI.ApiRest
{
    public class RetornarDetalhesDoEventoDfeOptions : EmitirDfeOptions
    {
        public int Ano { get; set; }
        public int Serie { get; set; }
        public long Numero { get; set; }
        public long TipoEvento { get; set; }
    }
}
