/*
 * Binds the base document form to purchase delivery notes and their form ID, with purchase
 * invoices as the one complement.
 */
using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class PurchaseDeliveryNotesForm : DocumentFormSystem
    {
        public PurchaseDeliveryNotesForm()
               : base(eDocumentObjectType.oPurchaseDeliveryNotes, DocumentUniqueIDType.PurchaseDeliveryNotesFormID)
        {
            AddComplement(eDocumentObjectType.oPurchaseInvoices);
        }
    }
}
