/*
 * Binds the base document form to purchase returns and their form ID, with purchase delivery notes
 * as a complement and WhitoutDraft set.
 */
using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class PurchaseReturnsForm : DocumentFormSystem
    {
        public PurchaseReturnsForm()
               : base(eDocumentObjectType.oPurchaseReturns, DocumentUniqueIDType.PurchaiseReturnFormID)
        {
            AddComplement(eDocumentObjectType.oPurchaseDeliveryNotes);
            WhitoutDraft = true;
        }
    }
}
