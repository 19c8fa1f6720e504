using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class InvoicePurchaiseForm : DocumentFormSystem
    {
        public InvoicePurchaiseForm() : base(eDocumentObjectType.PurchaseInvoice, DocumentUniqueIDType.PurchaseInvoiceFormID)
        {
            AddComplement(eDocumentObjectType.PurchaseDeliveryNotes);
        }

    }
}
