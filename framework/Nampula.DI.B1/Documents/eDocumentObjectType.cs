/*
 * Gives each document kind its integer object-type code. The values are sparse and reach past one
 * billion, yet still fit Int32, the enum's default underlying type. B1Helper.GetDocument and
 * GetLine, and the document row adapters, take one of these together with the database name.
 */
namespace Nampula.DI.B1.Documents
{
    // tipos de objeto dos documentos de marketing do SAP Business One (a coluna ObjType)
    public enum eDocumentObjectType
    {
        /// <summary>
        /// None is the value an unassigned field of this enum holds.
        /// </summary>
        None = 0,
        oInvoices = 13,
        oCreditNotes = 14,
        oDeliveryNotes = 15,
        oReturns = 16,
        oOrders = 17,
        oPurchaseInvoices = 18,
        oPurchaseCreditNotes = 19,
        oPurchaseDeliveryNotes = 20,
        oPurchaseReturns = 21,
        oPurchaseOrders = 22,
        oQuotations = 23,
        oInventoryGenEntry = 59,
        oInventoryGenExit = 60,
        oLandedCosts = 69,
        oDrafts = 112,
        oCorrectionPurchaseInvoice = 163,
        oCorrectionPurchaseInvoiceReversal = 164,
        oCorrectionInvoice = 165,
        oCorrectionInvoiceReversal = 166,
        oDownPayments = 203,
        oPurchaseDownPayments = 204,
        oInventoryPosting = 10000071,
        oReturnRequest = 234000031,
        oGoodsReturnRequest = 234000032,
        oPurchaseQuotations = 540000006,
        oBlanketAgreements = 1250000025,
        oPurchaseRequest = 1470000113,
    }
}
