/*
 * Tax group for one item in which some element names follow the runtime class of the stored
 * object. The serializer names the Item and Item1 elements after the type they hold, and reading
 * the XML creates the type that matches the element it finds.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TTribNFe
    {
        public string CST { get; set; }
        public string cClassTrib { get; set; }
        public TIndDoacao indDoacao { get; set; }
        /// <summary>
        /// indDoacao is written only when this flag is true; its enum has a single member, so the
        /// written value is then always "1".
        /// </summary>
        [XmlIgnore]
        public bool indDoacaoSpecified { get; set; }
        /// <summary>
        /// Item must hold a TCIBS, TMonofasia, TTransfCred or TAjusteCompet. For example, a
        /// TTransfCred is written as gTransfCred, and storing any other type makes serialization
        /// throw.
        /// </summary>
        [XmlElement("gIBSCBS", typeof(TCIBS))]
        [XmlElement("gIBSCBSMono", typeof(TMonofasia))]
        [XmlElement("gTransfCred", typeof(TTransfCred))]
        [XmlElement("gAjusteCompet", typeof(TAjusteCompet))]
        public object Item { get; set; }
        public TEstornoCred gEstornoCred { get; set; }
        /// <summary>
        /// Same rule as Item: a TCredPresIBSZFM is written as gCredPresIBSZFM, and null writes no
        /// element.
        /// </summary>
        [XmlElement("gCredPresOper", typeof(TCredPresOper))]
        [XmlElement("gCredPresIBSZFM", typeof(TCredPresIBSZFM))]
        public object Item1 { get; set; }
    }
}
