/*
 * These choice enums tell XmlSerializer which element name a choice-bound member was read from or
 * should be written as. Most choose between CNPJ and CPF, while ItemsChoiceType names each element
 * of a referenced-document list. Member names must match the element names exactly. Each enum's
 * namespace matches the elements it tags: the first six use the CTe namespace and the rest use
 * none.
 */
using System.Xml.Serialization;

namespace CTe_v400
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte", IncludeInSchema = false)]
    public enum ItemChoiceType1
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte", IncludeInSchema = false)]
    public enum ItemChoiceType2
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte", IncludeInSchema = false)]
    public enum ItemChoiceType3
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte", IncludeInSchema = false)]
    public enum ItemChoiceType4
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte", IncludeInSchema = false)]
    public enum ItemChoiceType5
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "", IncludeInSchema = false)]
    public enum ItemChoiceType8
    {
        CNPJ,
        CPF
    }

    /// <summary>
    /// One entry per string in TCTeOSInfCteInfCTeNormInfDocRef.Items, in the same order.
    /// </summary>
    [XmlType(Namespace = "", IncludeInSchema = false)]
    public enum ItemsChoiceType
    {
        nDoc,
        serie,
        subserie,
        dEmi,
        vDoc,
        chBPe
    }

    [XmlType(Namespace = "", IncludeInSchema = false)]
    public enum ItemChoiceType10
    {
        CNPJ,
        CPF
    }
}
