/*
 * Two identical choice enums nested in AtorInteressadoNfe. ItemChoiceType1 names the element for
 * the infEvento Item, and ItemChoiceType2 names the one for the autXML Item.
 */
using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes.AtorInteressado
{
    public partial class AtorInteressadoNfe
    {
        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
        public enum ItemChoiceType1
        {
            CNPJ,
            CPF
        }

        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
        public enum ItemChoiceType2
        {
            CNPJ,
            CPF
        }
    }
}
