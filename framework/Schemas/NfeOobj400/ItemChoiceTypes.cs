/*
 * Choice-identifier enums in a different XML namespace from the other schema types, all marked
 * IncludeInSchema = false so they carry only element names. A property marked XmlChoiceIdentifier
 * that names one of these picks its element from the member names, which must match the XmlElement
 * names on the value property exactly.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    /// <summary>
    /// For a single-value choice the enum's first member is the default, so an unset identifier of
    /// this type selects CNPJ.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType1
    {
        refNFe,
        refNFeSig,
        refNF,
        refNFP,
        refCTe,
        refECF
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType2
    {
        CNPJ,
        CPF
    }

    /// <summary>
    /// Adds idEstrangeiro as a third choice beside CNPJ and CPF.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType3
    {
        CNPJ,
        CPF,
        idEstrangeiro
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType4
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType5
    {
        CNPJ,
        CPF
    }

    /// <summary>
    /// Not every choice is an identifier: these members name alternative amount elements.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType6
    {
        vICMS,
        vICMSDeson
    }

    /// <summary>
    /// The Items enums serve as element types of choice arrays, where entry i of the identifier
    /// array names entry i of the value array, so both arrays must stay the same length.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType
    {
        vBC,
        pIPI,
        qUnid,
        vUnid
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType2
    {
        vBC,
        pPIS,
        qBCProd,
        vAliqProd
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType3
    {
        vBC,
        pPIS,
        qBCProd,
        vAliqProd
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType4
    {
        vBC,
        pCOFINS,
        qBCProd,
        vAliqProd
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType5
    {
        vBC,
        pCOFINS,
        qBCProd,
        vAliqProd
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType8
    {
        vCredPres,
        vCredPresCondSus
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType7
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType6
    {
        veicTransp,
        reboque,
        vagao,
        balsa
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType9
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType10
    {
        CNPJDest,
        CPFDest
    }

    /// <summary>
    /// The largest list, with eleven element names; a member renamed here no longer matches its
    /// element, and that element can then no longer be read or written through the choice.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType1
    {
        vDeducao,
        vOutro,
        vDescIncond,
        vDescCond,
        vISSRet,
        indISS,
        cServico,
        cMun,
        cPais,
        nProcesso,
        indIncentivo
    }
}
