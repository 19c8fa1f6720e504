using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class DeliveryNotesForm : DocumentFormSystem
    {
        public DeliveryNotesForm() : base(eDocumentObjectType.DeliveryNotes, DocumentUniqueIDType.DeliveryNotesFormID)
        {
            AddComplement(eDocumentObjectType.Invoice);
        }
    }
}
