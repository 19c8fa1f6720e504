using System.ComponentModel;

namespace InvoiceOne.DI.Events
{
    // Indicador de pagamento de uma linha de pagamento do ECONF (EventProcessEconfPag.PaymentIndicator): os códigos de indPag.
    public enum PaymentIndicatorEnum
    {
        [Description("Pagamento à Vista")]
        AVista = 0,
        [Description("Pagamento à Prazo")]
        APrazo = 1
    }
}
