using Nampula.DI.Attributes;
using Nampula.DI.B1.Documents;
using Nampula.DI.Commons;
using Nampula.DI.Enums;

namespace InvoiceOne.UI.SboForms
{
    public class InvoiceForm : DocumentFormSystem
    {
        public InvoiceForm() : base(eDocumentObjectType.Invoice, DocumentUniqueIDType.InvoiceFormID)
        {
            AddComplement(eDocumentObjectType.DeliveryNotes);
        }
    }
}
