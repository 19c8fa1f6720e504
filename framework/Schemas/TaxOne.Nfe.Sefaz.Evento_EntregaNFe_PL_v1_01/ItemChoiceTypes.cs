/*
 * Names the element, CNPJ or CPF, under which TEventoInfEvento writes its Item value.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Evento_EntregaNFe_PL_v1_01
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        CNPJ,
        CPF
    }
}
