/*
 * Sets up a DocumentFormSystem for the invoice document type under the invoice reserve form ID,
 * and adds no complement.
 */
using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class InvoiceReserveForm : DocumentFormSystem
    {
        public InvoiceReserveForm() : base(eDocumentObjectType.oInvoices, DocumentUniqueIDType.InvoiceReserveFormID)
        {
        }
    }
}
