using Nampula.DI.Attributes;
using Nampula.DI.B1.Documents;
using Nampula.DI.Enums;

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
