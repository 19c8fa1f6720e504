/*
 * Sets up a DocumentFormSystem for the delivery notes document type and form ID, and adds invoices
 * as a complement.
 */
using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class DeliveryNotesForm : DocumentFormSystem
    {
        public DeliveryNotesForm() : base(eDocumentObjectType.oDeliveryNotes, DocumentUniqueIDType.DeliveryNotesFormID)
        {
            AddComplement(eDocumentObjectType.oInvoices);
        }
    }
}
