/*
 * Binds the base document form to credit notes and their form ID, with returns and invoices as
 * complements and WhitoutDraft set.
 */
using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class CreditNotesForm : DocumentFormSystem
    {
        public CreditNotesForm()
               : base(eDocumentObjectType.oCreditNotes, DocumentUniqueIDType.CreditNoteFormID)
        {
            AddComplement(eDocumentObjectType.oReturns);
            AddComplement(eDocumentObjectType.oInvoices);
            WhitoutDraft = true;
        }
    }
}
