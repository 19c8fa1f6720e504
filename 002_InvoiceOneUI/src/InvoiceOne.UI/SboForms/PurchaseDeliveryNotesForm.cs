using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Forms.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class PurchaseDeliveryNotesForm : DocumentFormSystem
    {
        public PurchaseDeliveryNotesForm()
               : base(eDocumentObjectType.odoPurchaseDeliveryNotes, DocumentUniqueIDType.PurchaseDeliveryNotesFormID)
        {
            AddComplement(eDocumentObjectType.odoPurchaseInvoices);
        }
    }
}
