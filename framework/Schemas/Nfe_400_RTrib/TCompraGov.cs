/*
 * Maps a purchase group with two typed members, a pRedutor string and a list of refDFeAnt strings.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TCompraGov
    {
        public TEnteGov tpEnteGov { get; set; }
        public string pRedutor { get; set; }
        public TOperCompraGov tpOperGov { get; set; }
        /// <summary>
        /// Each array entry becomes its own refDFeAnt element, with no wrapper around the list, and
        /// a null array writes nothing.
        /// </summary>
        [XmlElement("refDFeAnt")]
        public string[] refDFeAnt { get; set; }
    }
}
