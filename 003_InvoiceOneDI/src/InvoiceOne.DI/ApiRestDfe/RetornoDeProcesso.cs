/*
 * Minimal import result holding only a success flag and a message.
 */
namespace InvoiceOne.DI.ApiRestDfe
{
    public class RetornoImportacao
    {
        public bool Sucesso { get; set; }
        public string Menssagem { get; set; }
    }


}
