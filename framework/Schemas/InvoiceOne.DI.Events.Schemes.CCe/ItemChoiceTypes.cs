/*
 * Choice enums bound to a different XML namespace from the other event folders. ItemChoiceType1
 * names the CNPJDest or CPFDest element for TRetEventoInfEvento.Item.
 */
using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes.CCe
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType1
    {
        CNPJDest,
        CPFDest
    }
}
