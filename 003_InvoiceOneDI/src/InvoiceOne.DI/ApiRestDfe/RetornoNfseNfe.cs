/*
 * NF-e emission result with lot, number, series, key, status and a PDF field. It has no
 * constructor, so the strings start null.
 */
namespace InvoiceOne.DI.ApiRestDfe
{
    public class RetornoNfe
    {
        public bool Sucesso { get; set; }
        public string Menssagem { get; set; }
        public string NumeroLoteNfe { get; set; }
        public string NumeroNfe { get; set; }
        public string SerieNfe { get; set; }
        public string ChaveNfe { get; set; }
        public string StatusNfe { get; set; }
        public string ArquivoPdf { get; set; }
    }
}
