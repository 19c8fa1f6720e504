using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class ReturnForm : DocumentFormSystem
    {
        public ReturnForm()
               : base(eDocumentObjectType.odoReturns, DocumentUniqueIDType.invoiceNfeFormID)
        {
            AddComplement(eDocumentObjectType.odoCreditNotes);
        }
    }
}
