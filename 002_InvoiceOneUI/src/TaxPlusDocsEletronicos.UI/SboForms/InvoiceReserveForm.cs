using Nampula.DI.Attributes;
using Nampula.DI.B1.Documents;
using Nampula.DI.Enums;

namespace InvoiceOne.UI.SboForms
{
    public class InvoiceReserveForm : DocumentFormSystem
    {
        public InvoiceReserveForm() : base(eDocumentObjectType.InvoiceReserve, DocumentUniqueIDType.InvoiceReserveFormID)
        {
        }
    }
}
