using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class InvoicePaymentForm : DocumentFormSystem
    {
        public InvoicePaymentForm()
               : base(eDocumentObjectType.oDownPayments, DocumentUniqueIDType.InvoicePaymentFormID)
        {
        }
    }
}
