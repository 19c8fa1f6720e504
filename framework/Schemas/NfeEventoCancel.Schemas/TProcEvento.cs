/*
 * Pairs a sent evento with its retEvento reply under one versao attribute.
 */
using System.Xml.Serialization;

namespace NfeEventoCancel.Schemas
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TProcEvento
    {
        public TEvento evento { get; set; }
        public TRetEvento retEvento { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }
}
