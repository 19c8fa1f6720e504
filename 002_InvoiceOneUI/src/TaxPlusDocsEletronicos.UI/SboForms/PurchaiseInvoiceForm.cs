using Nampula.DI.Attributes;
using Nampula.DI.B1.Documents;
using Nampula.DI.Enums;

namespace InvoiceOne.UI.SboForms
{
    public class PurchaiseInvoiceForm : DocumentFormSystem
    {
        public PurchaiseInvoiceForm() : base(eDocumentObjectType.PurchaseInvoice, DocumentUniqueIDType.PurchaseInvoiceReserveFormID)
        {
        }

    }
}
