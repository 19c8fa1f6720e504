/*
 * Holds the per-item tax values of a CTe 3.00 import for the IXmlDetImposto interface: ICMS, ICMS
 * ST and IPI amounts, their CST and origin codes, and VFcpSt.
 */
using Nampula.DI.B1.Documents;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls.CTe300
{
    public class Cte300XmlDetImpost : IXmlDetImposto
    {
        public string CstForIcms { get; private set; }
        public string CstForIpi { get; private set; }
        public string OrigemForIcms { get; private set; }
        public DocumentTaxAmount TaxForIcmsSt { get; private set; }
        /// <summary>
        /// Unlike the other members, these two can be set from outside the class.
        /// </summary>
        public string cClassTrib { get; set; }
        public string cClassTribReg { get; set; }
        public DocumentTaxAmount TaxForIcms { get; private set; }
        public DocumentTaxAmount TaxForIpi { get; private set; }
        public decimal VFcpSt { get; private set; }
    }
}
