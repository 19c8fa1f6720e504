using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class PurchaiseCreditNotesForm : DocumentFormSystem
    {
        public PurchaiseCreditNotesForm()
               : base(eDocumentObjectType.oPurchaseCreditNotes, DocumentUniqueIDType.PurchaseCreditNotesFormID)
        {
            AddComplement(eDocumentObjectType.oPurchaseInvoices);
            AddComplement(eDocumentObjectType.oPurchaseReturns);
            WhitoutDraft = true;
        }
    }
}
