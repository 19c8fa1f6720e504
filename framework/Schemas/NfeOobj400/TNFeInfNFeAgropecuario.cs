/*
 * Holds either a defensivo or a guiaTransito element, picked by the runtime type of Item; any
 * other type makes serialization throw.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeAgropecuario
    {
        [XmlElement("defensivo", typeof(TNFeInfNFeAgropecuarioDefensivo))]
        [XmlElement("guiaTransito", typeof(TNFeInfNFeAgropecuarioGuiaTransito))]
        public object Item { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeAgropecuarioDefensivo
    {
        public string nReceituario { get; set; }
        public string CPFRespTec { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeAgropecuarioGuiaTransito
    {
        public string tpGuia { get; set; }
        public string UFGuia { get; set; }
        /// <summary>
        /// UFGuia is written only when this flag is true, even if the string is non-null, and
        /// reading sets the flag when UFGuia appears.
        /// </summary>
        [XmlIgnore]
        public bool UFGuiaSpecified { get; set; }
        public string serieGuia { get; set; }
        public string nGuia { get; set; }
    }
}
