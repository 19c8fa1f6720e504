/*
 * Binds the base document form to a negative document type and the purchase-invoice-reserve form
 * ID, adding nothing else.
 */
using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    public class InvoiceFutureReceiptForm : DocumentFormSystem
    {
        /// <summary>
        /// Cast from a negative integer; the base constructor receives it as this form's document
        /// type.
        /// </summary>
        private const eDocumentObjectType PURCHASE_INVOICE_FUTURE_RECEIPT_TYPE = (eDocumentObjectType)(-18);

        public InvoiceFutureReceiptForm()
               : base(PURCHASE_INVOICE_FUTURE_RECEIPT_TYPE, DocumentUniqueIDType.PurchaseInvoiceReserveFormID)
        {
        }
    }

}
