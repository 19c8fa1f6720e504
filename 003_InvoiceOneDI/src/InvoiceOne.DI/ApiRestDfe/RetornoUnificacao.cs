/*
 * Success flag, message and a numeric identifier that defaults to zero.
 */
namespace InvoiceOne.DI.ApiRestDfe
{
    public class RetornoUnFornecedor
    {
        public bool Sucesso { get; set; }
        public string Menssagem { get; set; }
        public long NumeroUnFornecedor { get; set; }
    }
}
