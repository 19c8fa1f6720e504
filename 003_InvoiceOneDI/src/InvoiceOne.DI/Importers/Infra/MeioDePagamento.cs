/*
 * Holds a payment entry as two strings: a code and a type.
 */
namespace InvoiceOne.DI.Importers.Infra
{
    public class MeioDePagamento
    {
        public string Codigo { get; set; }
        public string Tipo { get; set; }
    }
}
