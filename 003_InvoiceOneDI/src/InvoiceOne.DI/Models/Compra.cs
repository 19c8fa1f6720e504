/*
 * Carries three independent strings, NotaEmpenho, Pedido and Contrato, with no validation.
 */
namespace InvoiceOne.DI.Models
{
    public class Compra
    {
        public string NotaEmpenho { get; set; }
        public string Pedido { get; set; }
        public string Contrato { get; set; }

    }
}
