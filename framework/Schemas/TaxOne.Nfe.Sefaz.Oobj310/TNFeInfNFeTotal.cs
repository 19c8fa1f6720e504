/*
 * Holds the totals in three groups, ICMSTot, ISSQNtot and retTrib, each a plain class of string
 * values. Amounts are strings, so XmlSerializer copies whatever text the caller supplies.
 * Rounding, decimal separator and digit count must therefore be produced before assignment, and
 * nothing here checks that the totals agree with any other values. A null group or null field is
 * left out of the XML.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Oobj310
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeTotal
    {
        public TNFeInfNFeTotalICMSTot ICMSTot { get; set; }
        public TNFeInfNFeTotalISSQNtot ISSQNtot { get; set; }
        public TNFeInfNFeTotalRetTrib retTrib { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeTotalICMSTot
    {
        /// <summary>
        /// The serializer writes these properties in their declared order, so moving one changes
        /// the element sequence in the output.
        /// </summary>
        public string vBC { get; set; }
        public string vICMS { get; set; }
        public string vICMSDeson { get; set; }
        public string vFCPUFDest { get; set; }
        public string vICMSUFDest { get; set; }
        public string vICMSUFRemet { get; set; }
        public string vBCST { get; set; }
        public string vST { get; set; }
        public string vProd { get; set; }
        public string vFrete { get; set; }
        public string vSeg { get; set; }
        public string vDesc { get; set; }
        public string vII { get; set; }
        public string vIPI { get; set; }
        public string vPIS { get; set; }
        public string vCOFINS { get; set; }
        public string vOutro { get; set; }
        public string vNF { get; set; }
        public string vTotTrib { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeTotalISSQNtot
    {
        public string vServ { get; set; }
        public string vBC { get; set; }
        public string vISS { get; set; }
        public string vPIS { get; set; }
        public string vCOFINS { get; set; }
        /// <summary>
        /// dCompet is a string like the amounts, so no date formatting is applied to it.
        /// </summary>
        public string dCompet { get; set; }
        public string vDeducao { get; set; }
        public string vOutro { get; set; }
        public string vDescIncond { get; set; }
        public string vDescCond { get; set; }
        public string vISSRet { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeTotalRetTrib
    {
        public string vRetPIS { get; set; }
        public string vRetCOFINS { get; set; }
        public string vRetCSLL { get; set; }
        public string vBCIRRF { get; set; }
        public string vIRRF { get; set; }
        public string vBCRetPrev { get; set; }
        public string vRetPrev { get; set; }
    }
}
