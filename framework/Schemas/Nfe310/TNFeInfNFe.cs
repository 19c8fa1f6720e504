/*
 * Holds the document body, with child elements written in the order the properties are declared.
 * versao and Id go out as attributes of infNFe, not as child elements.
 */
using System.Xml.Serialization;

namespace Nfe310
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFe
    {
        public TNFeInfNFeIde ide { get; set; }
        public TNFeInfNFeEmit emit { get; set; }
        public TNFeInfNFeDest dest { get; set; }
        /// <summary>
        /// Each array entry becomes its own det element directly under infNFe, with no wrapping
        /// element. A null array writes none.
        /// </summary>
        [XmlElement("det")]
        public TNFeInfNFeDet[] det { get; set; }
        public TNFeInfNFeTotal total { get; set; }
        public TNFeInfNFeTransp transp { get; set; }
        public TNFeInfNFeCobr cobr { get; set; }
        public TNFeInfNFeInfAdic infAdic { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
        /// <summary>
        /// The mapping types this as xs:ID, whose values are XML NCNames, so they cannot start with
        /// a digit.
        /// </summary>
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }
}
