/*
 * Deserialization target for a processed CT-e Simplificado. XmlSerializer reads the cteSimpProc
 * root into the CTeSimp document and its protCTe authorization, and readers walk infCte for
 * issuer, taker, cargo, items, tax and total. Most leaf values, including dates and amounts, are
 * kept as strings, so parsing and culture handling fall to whoever reads them. Only tpAmb and mod
 * are enums, and these reject unknown text.
 */
using System.Xml.Serialization;

// Classes do leiaute do CT-e Simplificado 4.00 (procCTeSimp_v4.00.xsd, cteTiposBasico_v4.00.xsd), nomes do xsd.exe,
// com os membros que os leitores usam.
namespace InvoiceOne.DI.Importers.Xmls.CTeSimp
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    [XmlRoot("cteSimpProc", Namespace = "http://www.portalfiscal.inf.br/cte", IsNullable = false)]
    public class cteSimpProc
    {
        /// <summary>
        /// Either child is null when its element is absent, so a bare CTeSimp without protCTe
        /// leaves protCTe null.
        /// </summary>
        public TCTeSimp CTeSimp { get; set; }
        public TProtCTe protCTe { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeSimp
    {
        public TCTeSimpInfCte infCte { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeSimpInfCte
    {
        public TCTeSimpInfCteIde ide { get; set; }
        public TCTeSimpInfCteCompl compl { get; set; }
        public TCTeSimpInfCteEmit emit { get; set; }
        public TCTeSimpInfCteToma toma { get; set; }
        public TCTeSimpInfCteInfCarga infCarga { get; set; }
        /// <summary>
        /// Repeated det elements sit directly under infCte with no wrapper element and fill this
        /// array in document order.
        /// </summary>
        [XmlElement("det")]
        public TCTeSimpInfCteDet[] det { get; set; }
        public TCTeSimpInfCteImp imp { get; set; }
        public TCTeSimpInfCteTotal total { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
        /// <summary>
        /// DataType = "ID" makes the serializer treat the Id attribute as an xs:ID value.
        /// </summary>
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeSimpInfCteIde
    {
        public string CFOP { get; set; }
        public string natOp { get; set; }
        public TModCT mod { get; set; }
        public string serie { get; set; }
        public string nCT { get; set; }
        /// <summary>
        /// Kept as raw text; the value is not parsed as a date here.
        /// </summary>
        public string dhEmi { get; set; }
        public TAmb tpAmb { get; set; }
        public string cMunEnv { get; set; }
        public string modal { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeSimpInfCteCompl
    {
        public string xObs { get; set; }
        /// <summary>
        /// ObsCont repeats without a wrapper; each entry carries its name in the xCampo attribute
        /// and its text in xTexto.
        /// </summary>
        [XmlElement("ObsCont")]
        public TCTeSimpInfCteComplObsCont[] ObsCont { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeSimpInfCteComplObsCont
    {
        public string xTexto { get; set; }
        [XmlAttribute]
        public string xCampo { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeSimpInfCteEmit
    {
        /// <summary>
        /// CNPJ or CPF choice: Item holds the text of whichever element appeared, and
        /// ItemElementName records which one it was. A reader must check ItemElementName before
        /// treating Item as a CNPJ.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        /// <summary>
        /// XmlIgnore keeps the choice marker from being read or written as its own element; the
        /// serializer sets it from the element name.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
        public string IE { get; set; }
        public string xNome { get; set; }
        public string xFant { get; set; }
        public TEndeEmi enderEmit { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeSimpInfCteToma
    {
        /// <summary>
        /// Same CNPJ/CPF choice as emit, but with ItemChoiceType1 as the marker type.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType1 ItemElementName { get; set; }
        public string IE { get; set; }
        public string xNome { get; set; }
        public string fone { get; set; }
        public TEndereco enderToma { get; set; }
        public string email { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeSimpInfCteInfCarga
    {
        /// <summary>
        /// Amount kept as text, as is vTPrest in total; the reader converts it to a number.
        /// </summary>
        public string vCargaAverb { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeSimpInfCteDet
    {
        /// <summary>
        /// infDocAnt and infNFe entries arrive mixed in one array, in document order. Each item is
        /// either a TCTeSimpInfCteDetInfDocAnt holding a chCTe or a TCTeSimpInfCteDetInfNFe holding
        /// a chNFe, so readers test the type of each.
        /// </summary>
        [XmlElement("infDocAnt", typeof(TCTeSimpInfCteDetInfDocAnt))]
        [XmlElement("infNFe", typeof(TCTeSimpInfCteDetInfNFe))]
        public object[] Items { get; set; }
        [XmlAttribute]
        public string nItem { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeSimpInfCteDetInfNFe
    {
        public string chNFe { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeSimpInfCteDetInfDocAnt
    {
        public string chCTe { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeSimpInfCteImp
    {
        /// <summary>
        /// TImp wraps the single ICMS choice element.
        /// </summary>
        public TImp ICMS { get; set; }
        public string infAdFisco { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeSimpInfCteTotal
    {
        public string vTPrest { get; set; }
    }

    /// <summary>
    /// Issuer address; unlike TEndereco, used by the taker, it has fone and no cPais/xPais.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TEndeEmi
    {
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        public string cMun { get; set; }
        public string xMun { get; set; }
        public string CEP { get; set; }
        public string UF { get; set; }
        public string fone { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TEndereco
    {
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        public string cMun { get; set; }
        public string xMun { get; set; }
        public string CEP { get; set; }
        public string UF { get; set; }
        public string cPais { get; set; }
        public string xPais { get; set; }
    }

    /// <summary>
    /// infProt carries chCTe, dhRecbto and cStat as text, with tpAmb as the same TAmb enum used in
    /// ide.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TProtCTe
    {
        public TProtCTeInfProt infProt { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TProtCTeInfProt
    {
        public TAmb tpAmb { get; set; }
        public string chCTe { get; set; }
        public string dhRecbto { get; set; }
        public string cStat { get; set; }
    }
}
