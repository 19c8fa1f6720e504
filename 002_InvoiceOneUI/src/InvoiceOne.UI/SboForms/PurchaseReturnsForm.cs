using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Forms.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class PurchaseReturnsForm : DocumentFormSystem
    {
        public PurchaseReturnsForm()
               : base(eDocumentObjectType.odoPurchaseReturns, DocumentUniqueIDType.PurchaiseReturnFormID)
        {
            AddComplement(eDocumentObjectType.odoPurchaseDeliveryNotes);
            WhitoutDraft = true;
        }
    }
}
