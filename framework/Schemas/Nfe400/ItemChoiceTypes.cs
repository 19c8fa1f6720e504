/*
 * These enums act as choice identifiers for XmlSerializer. A property tagged XmlChoiceIdentifier
 * reads one of these values to decide which element name to write, and is set from the element
 * name when reading. Each member name must therefore match its element name exactly, and renaming
 * a member changes or breaks the XML. IncludeInSchema = false keeps them out of generated schemas,
 * since they never appear in the document itself.
 */
using System.Xml.Serialization;

namespace Nfe400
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
        refNFeSig,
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
        CNPJ,
        CPF,
        idEstrangeiro
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType6
    {
        CNPJ,
        CPF
    }

    /// <summary>
    /// Drives TIpiIPITrib.Items with one entry per written value; for example {vBC, pIPI} writes
    /// vBC and then pIPI.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType
    {
        vBC,
        pIPI,
        qUnid,
        vUnid
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType1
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
    public enum ItemChoiceType7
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
