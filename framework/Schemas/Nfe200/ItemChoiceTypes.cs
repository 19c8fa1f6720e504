/*
 * Declares the enums that XmlChoiceIdentifier members use to record which element name a value is
 * read from or written under. None of the members carries XmlEnum, so XmlSerializer compares
 * member names with element names literally and case-sensitively, and renaming a member changes or
 * breaks the XML. IncludeInSchema = false keeps these enums out of any exported schema, because
 * they never appear in the XML themselves.
 */
using System.Xml.Serialization;

namespace Nfe200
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
        refNFe,
        refNF,
        refNFP,
        refCTe,
        refECF
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType2
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType3
    {
        /// <summary>
        /// idEstrangeiro lets a third identifier element stand in place of CNPJ or CPF.
        /// </summary>
        CNPJ,
        CPF,
        idEstrangeiro
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType4
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType
    {
        vBC,
        pIPI,
        qUnid,
        vUnid
    }

    /// <summary>
    /// The ItemsChoiceType enums pair with string arrays by index: names {vBC, pPIS} with values
    /// {"100.00", "1.65"} write a vBC element and then a pPIS element.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType1
    {
        vBC,
        pPIS,
        qBCProd,
        vAliqProd
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType2
    {
        vBC,
        pPIS,
        qBCProd,
        vAliqProd
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType3
    {
        vBC,
        pCOFINS,
        qBCProd,
        vAliqProd
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType4
    {
        vBC,
        pCOFINS,
        qBCProd,
        vAliqProd
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType5
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType5
    {
        veicTransp,
        reboque,
        vagao,
        balsa
    }
}
