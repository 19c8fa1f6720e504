/*
 * Root envEvento request: idLote and a single evento as child elements plus a versao attribute,
 * each omitted when null.
 */
using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes
{
    public partial class EventoImportacaoAlcZfm
    {
        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
        [XmlRoot("envEvento", Namespace = "http://www.portalfiscal.inf.br/nfe", IsNullable = false)]
        public class TEnvEvento
        {
            public string idLote { get; set; }
            public TEvento evento { get; set; }
            [XmlAttribute]
            public string versao { get; set; }
        }
    }
}
