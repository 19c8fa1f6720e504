/*
 * Holds item tax values for CTe 4.00 imports. The private setters are never called within the
 * class, so those properties keep their default values. Only cClassTrib and cClassTribReg accept
 * values from callers.
 */
namespace InvoiceOne.DI.Importers.Xmls.CTe400
{
    internal class Cte400XmlDetImpost:IXmlDetImposto
    {
        public string CstForIcms { get; private set; }
        public string CstForIpi { get; private set; }
        public string OrigemForIcms { get; private set; }
        public Nampula.DI.B1.Documents.DocumentTaxAmount TaxForIcmsSt { get; private set; }
        public string cClassTrib { get; set; }
        public string cClassTribReg { get; set; }
        public Nampula.DI.B1.Documents.DocumentTaxAmount TaxForIcms { get; private set; }
        public Nampula.DI.B1.Documents.DocumentTaxAmount TaxForIpi { get; private set; }
        public decimal VFcpSt { get; private set; }
    }
}
