namespace Nampula.DI.B1.Helpers
{
    // fiscal model of a document (ONFM AbsEntry of SAP's Brazilian localization; the Model column of the header)
    public enum eDocumentModelID
    {
        mod_NotaFiscalEletronica = 39,
        mod_BillOfTrafficAndEntryTaxNota = 39,
        mod_BillOfTraffic = 44,
        mod_Service = 45,
    }
}
