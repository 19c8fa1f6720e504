/*
 * Sets up a DocumentFormSystem for the invoice document type and form ID, and adds delivery notes
 * as a complement.
 */
using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class InvoiceForm : DocumentFormSystem
    {
        public InvoiceForm() : base(eDocumentObjectType.oInvoices, DocumentUniqueIDType.InvoiceFormID)
        {
            AddComplement(eDocumentObjectType.oDeliveryNotes);
        }
    }
}
