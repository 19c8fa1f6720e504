/*
 * Names the element, CNPJ or CPF, under which TEventoInfEvento writes its Item value; the default
 * is CNPJ.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.EventoInsucesso
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        CNPJ,
        CPF
    }
}
