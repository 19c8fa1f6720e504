/*
 * Choice enums marked IncludeInSchema = false: ItemChoiceType names the CNPJ or CPF element of
 * TEventoInfEvento, and ItemChoiceType1 the CNPJDest or CPFDest element of TRetEventoInfEvento.
 */
using System.Xml.Serialization;

namespace NfeEventoCancel.Schemas
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType1
    {
        CNPJDest,
        CPFDest
    }
}
