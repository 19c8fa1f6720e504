using System.ComponentModel;

namespace InvoiceOne.DI.Events
{
    // Payment indicator of an ECONF payment line (EventProcessEconfPag.PaymentIndicator): the indPag codes.
    public enum PaymentIndicatorEnum
    {
        [Description("Pagamento à Vista")]
        AVista = 0,
        [Description("Pagamento à Prazo")]
        APrazo = 1
    }
}
