using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class CreditNotesForm : DocumentFormSystem
    {
        public CreditNotesForm()
               : base(eDocumentObjectType.odoCreditNotes, DocumentUniqueIDType.CreditNoteFormID)
        {
            AddComplement(eDocumentObjectType.odoReturns);
            AddComplement(eDocumentObjectType.odoInvoices);
            WhitoutDraft = true;
        }
    }
}
