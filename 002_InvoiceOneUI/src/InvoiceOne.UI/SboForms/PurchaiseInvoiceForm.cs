/*
 * Sets up a DocumentFormSystem for the purchase invoice document type under the purchase invoice
 * reserve form ID, and adds no complement.
 */
using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class PurchaiseInvoiceForm : DocumentFormSystem
    {
        public PurchaiseInvoiceForm() : base(eDocumentObjectType.oPurchaseInvoices, DocumentUniqueIDType.PurchaseInvoiceReserveFormID)
        {
        }

    }
}
