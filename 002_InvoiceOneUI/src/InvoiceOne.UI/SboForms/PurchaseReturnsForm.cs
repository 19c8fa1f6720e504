using Nampula.DI.B1.Documents;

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
