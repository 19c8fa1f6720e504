namespace Nampula.DI.B1.Helpers
{
    // modelo fiscal de um documento (AbsEntry do ONFM da localização brasileira do SAP; a coluna Model do cabeçalho)
    public enum eDocumentModelID
    {
        mod_NotaFiscalEletronica = 39,
        mod_BillOfTrafficAndEntryTaxNota = 39,
        mod_BillOfTraffic = 44,
        mod_Service = 45,
    }
}
