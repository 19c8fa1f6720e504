// Stand-in for the SAP Business One DI API (SAPbobsCOM): the enumerations the add-on uses.
namespace SAPbobsCOM
{
    /// <summary>
    /// Only the object types this add-on uses are listed; the real BoObjectTypes has many more
    /// members, so a type missing here can still exist in SAP.
    /// </summary>
    public enum BoObjectTypes
    {
        oBusinessPartners = 2,
        oItems = 4,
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
        oStockTransfer = 67,
        oAlternateCatNum = 73,
        oUserFields = 152,
        oDrafts = 112,
        oCorrectionPurchaseInvoice = 163,
        oCorrectionPurchaseInvoiceReversal = 164,
        oCorrectionInvoice = 165,
        oCorrectionInvoiceReversal = 166,
        oDownPayments = 203,
        oPurchaseDownPayments = 204,
        oAttachments2 = 221,
        BoRecordset = 300,
        oPurchaseRequest = 1470000113,
        oReturnRequest = 234000031,
        oGoodsReturnRequest = 234000032,
        oPurchaseQuotations = 540000006
    }

    public enum BoDataServerTypes
    {
        dst_MSSQL = 1,
        dst_DB_2 = 2,
        dst_SYBASE = 3,
        dst_MSSQL2005 = 4,
        dst_MAXDB = 5,
        dst_MSSQL2008 = 6,
        dst_MSSQL2012 = 7,
        dst_MSSQL2014 = 8,
        dst_HANADB = 9,
        dst_MSSQL2016 = 10,
        dst_MSSQL2017 = 11,
        dst_MSSQL2019 = 15,
        dst_MSSQL2022 = 16
    }

    public enum BoYesNoEnum
    {
        tNO = 0,
        tYES = 1
    }

    public enum BoDocLineType
    {
        dlt_Regular = 0,
        dlt_Alternative = 1
    }

    public enum BoCardTypes
    {
        cCustomer = 0,
        cSupplier = 1,
        cLid = 2
    }

    public enum BoAddressType
    {
        bo_ShipTo = 0,
        bo_BillTo = 1
    }

    public enum BoXmlExportTypes
    {
        xet_AllNodes = 0,
        xet_ValidNodesOnly = 1,
        xet_NodesAsProperties = 2,
        xet_ExportImportMode = 3
    }

    /// <summary>
    /// Only three of the many languages of the real BoSuppLangs are listed here.
    /// </summary>
    public enum BoSuppLangs
    {
        ln_English = 3,
        ln_Spanish_La = 25,
        ln_Portuguese_Br = 29
    }

    public enum GeneralServiceDataInterfaces
    {
        gsGeneralData = 0,
        gsGeneralDataParams = 1,
        gsGeneralDataCollection = 2
    }
}
