/*
 * Body of a CTe document, serialized as ide, compl, emit, rem, exped, receb, dest, vPrest and imp
 * in declaration order, followed by the Items list and a versao attribute.
 */
using System.Xml.Serialization;

namespace CTe_v400
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCte
    {
        public TCTeInfCteIde ide { get; set; }
        public TCTeInfCteCompl compl { get; set; }
        public TCTeInfCteEmit emit { get; set; }
        public TCTeInfCteRem rem { get; set; }
        public TCTeInfCteExped exped { get; set; }
        public TCTeInfCteReceb receb { get; set; }
        public TCTeInfCteDest dest { get; set; }
        public TCTeInfCteVPrest vPrest { get; set; }
        public TCTeInfCteImp imp { get; set; }
        /// <summary>
        /// The runtime type of each entry picks its element name: a TCTeInfCteInfCTeNorm is written
        /// as infCTeNorm and a TCTeInfCteInfCteComp as infCteComp. Any other type makes
        /// serialization fail.
        /// </summary>
        [XmlElement("infCTeNorm", typeof(TCTeInfCteInfCTeNorm))]
        [XmlElement("infCteComp", typeof(TCTeInfCteInfCteComp))]
        public object[] Items { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
