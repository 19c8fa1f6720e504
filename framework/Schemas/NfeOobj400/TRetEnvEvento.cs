/*
 * Root retEnvEvento element with status fields, followed by any number of retEvento entries
 * written as repeated siblings without a wrapper.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    [XmlRoot("retEnvEvento", Namespace = "http://www.oobj.com.br/nfe", IsNullable = false)]
    public class TRetEnvEvento
    {
        public string idLote { get; set; }
        public TAmb tpAmb { get; set; }
        public string verAplic { get; set; }
        /// <summary>
        /// cOrgao has no Specified flag and always appears, so a new instance writes "11".
        /// </summary>
        public TCOrgaoIBGE cOrgao { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        [XmlElement("retEvento")]
        public TRetEvento[] retEvento { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
