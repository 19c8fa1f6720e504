using Nampula.DI.Attributes;
using Nampula.DI.B1.Documents;
using Nampula.DI.Commons;
using Nampula.DI.Enums;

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
