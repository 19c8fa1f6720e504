/*
 * Maps the TNFeInfNFeInfAdic block to XML through XmlSerializer. It holds two free-text strings
 * and three repeatable groups, and each group repeats directly under the parent with no wrapper
 * element. Null strings and null arrays are left out of the output, and an empty array also writes
 * nothing.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeInfAdic
    {
        public string infAdFisco { get; set; }
        public string infCpl { get; set; }
        /// <summary>
        /// Each array entry becomes its own obsCont element. On reading, if no such elements are
        /// present the array stays null rather than empty.
        /// </summary>
        [XmlElement("obsCont")]
        public TNFeInfNFeInfAdicObsCont[] obsCont { get; set; }
        [XmlElement("obsFisco")]
        public TNFeInfNFeInfAdicObsFisco[] obsFisco { get; set; }
        [XmlElement("procRef")]
        public TNFeInfNFeInfAdicProcRef[] procRef { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeInfAdicObsCont
    {
        public string xTexto { get; set; }
        /// <summary>
        /// xCampo is written as an attribute of the element, while xTexto becomes a child element.
        /// </summary>
        [XmlAttribute]
        public string xCampo { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeInfAdicObsFisco
    {
        public string xTexto { get; set; }
        [XmlAttribute]
        public string xCampo { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeInfAdicProcRef
    {
        public string nProc { get; set; }
        public string indProc { get; set; }
        public string tpAto { get; set; }
    }
}
