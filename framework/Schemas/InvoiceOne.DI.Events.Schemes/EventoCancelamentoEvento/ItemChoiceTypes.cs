/*
 * Nested in EventoCancelamentoEvento. CNPJ and CPF are the element names that
 * TEventoInfEvento.Item can be written under.
 */
using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes
{
    public partial class EventoCancelamentoEvento
    {
        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
        public enum ItemChoiceType
        {
            CNPJ,
            CPF
        }
    }
}
