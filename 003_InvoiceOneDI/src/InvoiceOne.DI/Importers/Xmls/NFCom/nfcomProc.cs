/*
 * Maps an authorized NFCom document and its protocol onto classes XmlSerializer can read, with
 * nfcomProc as the root element. Data nests from the root down: NFCom holds the invoice body in
 * infNFCom plus QR data in infNFComSupl, and protNFCom holds the protocol with its receipt data.
 * Choice groups take two forms. Where the alternatives differ in type, an object property is used
 * and its runtime type tells them apart. Where every alternative is a string, a string property is
 * paired with an ignored enum that records which element name was used.
 */
using System.Xml.Serialization;

// Classes do leiaute da NFCom 1.00 (procNFCom_v1.00.xsd, nfcomTiposBasico_v1.00.xsd), nomes do xsd.exe,
// com os membros que os leitores (importador e impressão) usam, na ordem do leiaute.
namespace InvoiceOne.DI.Importers.Xmls.NFCom
{
    /// <summary>
    /// XmlRoot lets XmlSerializer read a document whose top element is nfcomProc in the NFCom
    /// namespace; a different root name or namespace makes deserialization fail.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    [XmlRoot("nfcomProc", Namespace = "http://www.portalfiscal.inf.br/nfcom", IsNullable = false)]
    public class nfcomProc
    {
        public TNFCom NFCom { get; set; }
        public TProtNFCom protNFCom { get; set; }
        /// <summary>
        /// The root carries its own versao attribute, separate from those on infNFCom and
        /// protNFCom.
        /// </summary>
        [XmlAttribute]
        public string versao { get; set; }
    }

    /// <summary>
    /// A named schema type, since AnonymousType is not set, as are the address, technical contact
    /// and protocol types below.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFCom
    {
        public TNFComInfNFCom infNFCom { get; set; }
        public TNFComInfNFComSupl infNFComSupl { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFCom
    {
        public TNFComInfNFComIde ide { get; set; }
        public TNFComInfNFComEmit emit { get; set; }
        public TNFComInfNFComDest dest { get; set; }
        public TNFComInfNFComAssinante assinante { get; set; }
        public TNFComInfNFComGSub gSub { get; set; }
        public TNFComInfNFComGCofat gCofat { get; set; }
        /// <summary>
        /// XmlElement on an array makes each det a direct child of infNFCom with no wrapping
        /// element, and the items keep document order.
        /// </summary>
        [XmlElement("det")]
        public TNFComInfNFComDet[] det { get; set; }
        public TNFComInfNFComTotal total { get; set; }
        public TNFComInfNFComGFidelidade gFidelidade { get; set; }
        /// <summary>
        /// Billing choice: gFat becomes a TNFComInfNFComGFat and gFatCentral a
        /// TNFComInfNFComGFatCentral, so readers test Item's type; when neither is present, Item
        /// stays null.
        /// </summary>
        [XmlElement("gFat", typeof(TNFComInfNFComGFat))]
        [XmlElement("gFatCentral", typeof(TNFComInfNFComGFatCentral))]
        public object Item { get; set; }
        /// <summary>
        /// Repeated autXML elements sit directly under infNFCom, one array entry each.
        /// </summary>
        [XmlElement("autXML")]
        public TNFComInfNFComAutXML[] autXML { get; set; }
        public TNFComInfNFComInfAdic infAdic { get; set; }
        public TRespTec gRespTec { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
        /// <summary>
        /// Declared with the xs:ID data type; the value is kept as the raw attribute string.
        /// </summary>
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComIde
    {
        public TCodUfIBGE cUF { get; set; }
        public TAmb tpAmb { get; set; }
        public TMod mod { get; set; }
        public string serie { get; set; }
        public string nNF { get; set; }
        public string cNF { get; set; }
        public string cDV { get; set; }
        /// <summary>
        /// Date-time kept as text, so any parsing and offset handling happen in the readers.
        /// </summary>
        public string dhEmi { get; set; }
        public TNFComInfNFComIdeTpEmis tpEmis { get; set; }
        public string nSiteAutoriz { get; set; }
        public string cMunFG { get; set; }
        public TNFComInfNFComIdeFinNFCom finNFCom { get; set; }
        public TNFComInfNFComIdeTpFat tpFat { get; set; }
        public string verProc { get; set; }
        // indicadores opcionais: null quando ausentes (o xsd.exe acrescentaria os campos ...Specified)
        public TNFComInfNFComIdeIndPrePago? indPrePago { get; set; }
        public TNFComInfNFComIdeIndCessaoMeiosRede? indCessaoMeiosRede { get; set; }
        public TNFComInfNFComIdeIndNotaEntrada? indNotaEntrada { get; set; }
        /// <summary>
        /// Plain strings that stay null when their elements are absent.
        /// </summary>
        public string dhCont { get; set; }
        public string xJust { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComEmit
    {
        public string CNPJ { get; set; }
        public string IE { get; set; }
        public string IEUFDest { get; set; }
        public TNFComInfNFComEmitCRT CRT { get; set; }
        public string xNome { get; set; }
        public string xFant { get; set; }
        public TEnderEmiNFCom enderEmit { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDest
    {
        public string xNome { get; set; }
        /// <summary>
        /// All three alternatives are strings, so the type cannot tell them apart.
        /// XmlChoiceIdentifier points at ItemElementName, which the serializer fills on reading
        /// with the element name found and uses on writing to choose the name. Set ItemElementName
        /// together with Item so the value is written under the intended element.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlElement("idOutros", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        /// <summary>
        /// XmlIgnore keeps the choice marker itself out of the XML.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
        public TNFComInfNFComDestIndIEDest indIEDest { get; set; }
        public string IE { get; set; }
        public string IM { get; set; }
        public TEnderecoNFCom enderDest { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComAssinante
    {
        public string iCodAssinante { get; set; }
        public TNFComInfNFComAssinanteTpAssinante tpAssinante { get; set; }
        public TNFComInfNFComAssinanteTpServUtil tpServUtil { get; set; }
        public string nContrato { get; set; }
        public string dContratoIni { get; set; }
        public string dContratoFim { get; set; }
        public string NroTermPrinc { get; set; }
        public string cUFPrinc { get; set; }
        public string NroTermAdic { get; set; }
        public string cUFAdic { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComGSub
    {
        /// <summary>
        /// Here the alternatives differ in type, so no choice identifier is needed: a string Item
        /// means chNFCom and a TNFComInfNFComGSubGNF means gNF.
        /// </summary>
        [XmlElement("chNFCom", typeof(string))]
        [XmlElement("gNF", typeof(TNFComInfNFComGSubGNF))]
        public object Item { get; set; }
        public TNFComInfNFComGSubMotSub motSub { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComGSubGNF
    {
        public string CNPJ { get; set; }
        public string mod { get; set; }
        public string serie { get; set; }
        public string nNF { get; set; }
        public string CompetEmis { get; set; }
        public string hash115 { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComGCofat
    {
        /// <summary>
        /// Same pattern as gSub: a string Item is chNFComLocal, while the class type is gNF.
        /// </summary>
        [XmlElement("chNFComLocal", typeof(string))]
        [XmlElement("gNF", typeof(TNFComInfNFComGCofatGNF))]
        public object Item { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComGCofatGNF
    {
        public string CNPJ { get; set; }
        /// <summary>
        /// mod has its own type here, while the gNF in gSub keeps mod as a string, so copying
        /// between them needs a conversion.
        /// </summary>
        public TNFComInfNFComGCofatGNFMod mod { get; set; }
        public string serie { get; set; }
        public string nNF { get; set; }
        public string CompetEmis { get; set; }
        public string hash115 { get; set; }
    }

    /// <summary>
    /// The issuer address lacks the cPais and xPais fields of TEnderecoNFCom, so the two types are
    /// not interchangeable.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TEnderEmiNFCom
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
        public string email { get; set; }
    }

    /// <summary>
    /// Shared by the recipient address and the billing correspondence address.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TEnderecoNFCom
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
        public string fone { get; set; }
        public string email { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDet
    {
        public TNFComInfNFComDetProd prod { get; set; }
        public TNFComInfNFComDetImposto imposto { get; set; }
        public TNFComInfNFComDetGProcRef gProcRef { get; set; }
        public TNFComInfNFComDetGRessarc gRessarc { get; set; }
        public string infAdProd { get; set; }
        /// <summary>
        /// nItem, chNFComAnt and nItemAnt are attributes of det, not child elements.
        /// </summary>
        [XmlAttribute]
        public string nItem { get; set; }
        [XmlAttribute]
        public string chNFComAnt { get; set; }
        [XmlAttribute]
        public string nItemAnt { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetProd
    {
        public string cProd { get; set; }
        public string xProd { get; set; }
        public string cClass { get; set; }
        public string CFOP { get; set; }
        public string CNPJLD { get; set; }
        public TNFComInfNFComDetProdUMed uMed { get; set; }
        /// <summary>
        /// Quantity and money values stay as XML number text with a dot separator, so parse them
        /// with the invariant culture.
        /// </summary>
        public string qFaturada { get; set; }
        public string vItem { get; set; }
        public string vDesc { get; set; }
        public string vOutro { get; set; }
        public string vProd { get; set; }
        public string dExpiracao { get; set; }
        /// <summary>
        /// A plain string here, while the field of the same name in gProcRef is a nullable enum.
        /// </summary>
        public string indDevolucao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetGProcRef
    {
        public string vItem { get; set; }
        public string qFaturada { get; set; }
        public string vProd { get; set; }
        public string vDesc { get; set; }
        public string vOutro { get; set; }
        /// <summary>
        /// Nullable enum: null when the element is absent, and omitted on writing when null.
        /// </summary>
        public TNFComInfNFComDetGProcRefIndDevolucao? indDevolucao { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string vPIS { get; set; }
        public string vCOFINS { get; set; }
        public string vFCP { get; set; }
        /// <summary>
        /// Each repeated gProc element becomes one entry, in document order.
        /// </summary>
        [XmlElement("gProc")]
        public TNFComInfNFComDetGProcRefGProc[] gProc { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetGProcRefGProc
    {
        public TNFComInfNFComDetGProcRefGProcTpProc tpProc { get; set; }
        public string nProcesso { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetGRessarc
    {
        public TNFComInfNFComDetGRessarcTpRessarc tpRessarc { get; set; }
        public string dRef { get; set; }
        public string nProcesso { get; set; }
        public string nProtReclama { get; set; }
        public string xObs { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComTotal
    {
        /// <summary>
        /// Invoice totals are kept as text, like the per-item values they sum.
        /// </summary>
        public string vProd { get; set; }
        public TNFComInfNFComTotalICMSTot ICMSTot { get; set; }
        public string vCOFINS { get; set; }
        public string vPIS { get; set; }
        public string vFUNTTEL { get; set; }
        public string vFUST { get; set; }
        /// <summary>
        /// Totals of retained taxes; null when the group is absent.
        /// </summary>
        public TNFComInfNFComTotalVRetTribTot vRetTribTot { get; set; }
        public string vDesc { get; set; }
        public string vOutro { get; set; }
        public string vNF { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComTotalICMSTot
    {
        public string vBC { get; set; }
        public string vICMS { get; set; }
        public string vICMSDeson { get; set; }
        public string vFCP { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComTotalVRetTribTot
    {
        public string vRetPIS { get; set; }
        public string vRetCofins { get; set; }
        public string vRetCSLL { get; set; }
        public string vIRRF { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComGFidelidade
    {
        public string qtdSaldoPts { get; set; }
        public string dRefSaldoPts { get; set; }
        public string qtdPtsResg { get; set; }
        public string dRefResgPts { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComGFat
    {
        public string CompetFat { get; set; }
        public string dVencFat { get; set; }
        public string dPerUsoIni { get; set; }
        public string dPerUsoFim { get; set; }
        public string codBarras { get; set; }
        public string codDebAuto { get; set; }
        public string codBanco { get; set; }
        public string codAgencia { get; set; }
        public TEnderecoNFCom enderCorresp { get; set; }
        /// <summary>
        /// Optional; null when the gPIX element is absent.
        /// </summary>
        public TNFComInfNFComGFatGPIX gPIX { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComGFatGPIX
    {
        public string urlQRCodePIX { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComGFatCentral
    {
        public string CNPJ { get; set; }
        public TCodUfIBGE cUF { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComAutXML
    {
        /// <summary>
        /// Same choice scheme as the recipient: both alternatives are strings, and ItemChoiceType3
        /// records whether CNPJ or CPF was used.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType3 ItemElementName { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComInfAdic
    {
        public string infAdFisco { get; set; }
        /// <summary>
        /// Each repeated infCpl element becomes one string entry, in document order.
        /// </summary>
        [XmlElement("infCpl")]
        public string[] infCpl { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TRespTec
    {
        public string CNPJ { get; set; }
        public string xContato { get; set; }
        public string email { get; set; }
        public string fone { get; set; }
        public string idCSRT { get; set; }
        public string hashCSRT { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComSupl
    {
        /// <summary>
        /// QR code content carried outside infNFCom, in the supplementary group.
        /// </summary>
        public string qrCodNFCom { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TProtNFCom
    {
        public TProtNFComInfProt infProt { get; set; }
        public TProtNFComInfFisco infFisco { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TProtNFComInfProt
    {
        public TAmb tpAmb { get; set; }
        public string verAplic { get; set; }
        /// <summary>
        /// Access key and status code are read as text, so a value like cStat is compared as a
        /// string.
        /// </summary>
        public string chNFCom { get; set; }
        public string dhRecbto { get; set; }
        public string nProt { get; set; }
        public string digVal { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        /// <summary>
        /// Id is an attribute of infProt and is typed xs:ID like the one on infNFCom.
        /// </summary>
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TProtNFComInfFisco
    {
        /// <summary>
        /// Optional message group; null when absent.
        /// </summary>
        public string cMsg { get; set; }
        public string xMsg { get; set; }
    }
}
