/*
 * Sets up a DocumentFormSystem for the purchase invoice document type and purchase invoice form
 * ID, and adds purchase delivery notes as a complement.
 */
using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class InvoicePurchaiseForm : DocumentFormSystem
    {
        public InvoicePurchaiseForm() : base(eDocumentObjectType.oPurchaseInvoices, DocumentUniqueIDType.PurchaseInvoiceFormID)
        {
            AddComplement(eDocumentObjectType.oPurchaseDeliveryNotes);
        }

    }
}
