/*
 * Choice-identifier enums in the nfe namespace; member names must match the element names they
 * select.
 */
using System.Xml.Serialization;

namespace CancelamentoNFe
{
    /// <summary>
    /// Selects CNPJDest or CPFDest as the element name, not plain CNPJ or CPF.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        CNPJDest,
        CPFDest
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType1
    {
        CNPJ,
        CPF
    }
}
