/*
 * Body under NFe. It writes ide, emit, dest, retirada, entrega, autXML, det, total, transp, cobr,
 * pag, infAdic, exporta and compra as child elements in declaration order, omitting any that are
 * null, and adds versao and Id as attributes.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Oobj310
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFe
    {
        public TNFeInfNFeIde ide { get; set; }
        public TNFeInfNFeEmit emit { get; set; }
        public TNFeInfNFeDest dest { get; set; }
        public TLocal retirada { get; set; }
        public TLocal entrega { get; set; }
        /// <summary>
        /// Arrays marked XmlElement are written as repeated sibling elements with no wrapper
        /// element. A null array writes nothing.
        /// </summary>
        [XmlElement("autXML")]
        public TNFeInfNFeAutXML[] autXML { get; set; }
        [XmlElement("det")]
        public TNFeInfNFeDet[] det { get; set; }
        public TNFeInfNFeTotal total { get; set; }
        public TNFeInfNFeTransp transp { get; set; }
        public TNFeInfNFeCobr cobr { get; set; }
        [XmlElement("pag")]
        public TNFeInfNFePag[] pag { get; set; }
        public TNFeInfNFeInfAdic infAdic { get; set; }
        public TNFeInfNFeExporta exporta { get; set; }
        public TNFeInfNFeCompra compra { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
        /// <summary>
        /// Written as an attribute of XML Schema type ID, which must be a name unique within the
        /// document.
        /// </summary>
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }
}
