using Nampula.DI.B1.Documents;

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
