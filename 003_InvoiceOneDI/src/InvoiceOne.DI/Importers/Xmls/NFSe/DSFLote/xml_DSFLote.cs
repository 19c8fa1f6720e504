/*
 * Describes, for XmlSerializer, a NOTAS_FISCAIS root element in no namespace whose repeated
 * NOTA_FISCAL child elements map to one array.
 */
namespace InvoiceOne.DI.Importers.Xmls.NFSe.DSFLote
{

    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class NOTAS_FISCAIS {
        
        private NOTA_FISCAL[] nOTA_FISCALField;
        
        /// <summary>
        /// XmlElement rather than XmlArray places each NOTA_FISCAL directly under the root, with no
        /// wrapper element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("NOTA_FISCAL")]
        public NOTA_FISCAL[] NOTA_FISCAL {
            get {
                return this.nOTA_FISCALField;
            }
            set {
                this.nOTA_FISCALField = value;
            }
        }
    }
}
