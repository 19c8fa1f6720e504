/*
 * Binds the base document form to returns, passing invoiceNfeFormID as the form ID, with credit
 * notes as the one complement.
 */
using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class ReturnForm : DocumentFormSystem
    {
        public ReturnForm()
               : base(eDocumentObjectType.oReturns, DocumentUniqueIDType.invoiceNfeFormID)
        {
            AddComplement(eDocumentObjectType.oCreditNotes);
        }
    }
}
