/*
 * Choice-identifier enums excluded from the exported schema. When one backs an
 * XmlChoiceIdentifier, the chosen member is written as the element name, so each member must spell
 * an element exactly. Several types repeat the same members, for example ItemChoiceType1, 3, 5, 6
 * and 8 all list CNPJ and CPF. They remain separate types, so a value of one cannot be assigned to
 * a field typed as another.
 */
using System.Xml.Serialization;

namespace TaxOne.Nfe.Sefaz.Oobj310
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType1
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType2
    {
        refNFe,
        refNF,
        refNFP,
        refCTe,
        refECF
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType3
    {
        CNPJ,
        CPF
    }

    /// <summary>
    /// Adds idEstrangeiro as a third option beside CNPJ and CPF.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType4
    {
        CNPJ,
        CPF,
        idEstrangeiro
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType5
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType6
    {
        CNPJ,
        CPF
    }

    /// <summary>
    /// When it backs an array choice, each array slot takes its own member, so a slot set to pIPI
    /// is written as a pIPI element.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType1
    {
        vBC,
        pIPI,
        qUnid,
        vUnid
    }

    /// <summary>
    /// The same members as ItemsChoiceType4, but a distinct type.
    /// </summary>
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
        pPIS,
        qBCProd,
        vAliqProd
    }

    /// <summary>
    /// The same members as ItemsChoiceType6, but a distinct type.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType5
    {
        vBC,
        pCOFINS,
        qBCProd,
        vAliqProd
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType6
    {
        vBC,
        pCOFINS,
        qBCProd,
        vAliqProd
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType8
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType7
    {
        veicTransp,
        reboque,
        vagao,
        balsa
    }

    /// <summary>
    /// Its only member is dhEmi, so the element named through it is always dhEmi.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        dhEmi
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType
    {
        dhSaiEnt
    }

    /// <summary>
    /// Eleven element names; an unassigned slot writes vDeducao, the first member.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType2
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

    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType7
    {
        vICMSDeson
    }

    /// <summary>
    /// Three element names, defaulting to UFSaidaPais.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe", IncludeInSchema = false)]
    public enum ItemsChoiceType8
    {
        UFSaidaPais,
        xLocExporta,
        xLocDespacho
    }
}
