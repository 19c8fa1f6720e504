/*
 * The member names are the element names XmlSerializer writes for a choice Item, so renaming a
 * member changes or breaks the output XML.
 */
using System.Xml.Serialization;

namespace CartaDeCorrecaoNFe
{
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
