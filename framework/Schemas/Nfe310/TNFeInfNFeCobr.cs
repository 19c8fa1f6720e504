/*
 * Models the billing block: an optional fat summary plus any number of dup installments, all made
 * of plain text fields written in declaration order.
 */
using System.Xml.Serialization;

namespace Nfe310
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeCobr
    {
        public TNFeInfNFeCobrFat fat { get; set; }
        /// <summary>
        /// Entries are written as repeated dup elements with no wrapper, in array order. A null
        /// array writes none.
        /// </summary>
        [XmlElement("dup")]
        public TNFeInfNFeCobrDup[] dup { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeCobrFat
    {
        public string vDesc { get; set; }
        public string vLiq { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeCobrDup
    {
        public string nDup { get; set; }
        public string dVenc { get; set; }
        public string vDup { get; set; }
    }
}
