// NF3e 1.00 (Nota Fiscal de Energia Elétrica): lado de leitura do nf3eProc recebido, nomes e ordem como o importador os usa.
using System.Xml.Serialization;

namespace Nf3e100
{
    /// <summary>
    /// Root type for deserializing an nf3eProc document: the NF3e element and its protNF3e
    /// authorization are read side by side, and either stays null when its element is absent.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    [XmlRoot("nf3eProc", Namespace = "http://www.portalfiscal.inf.br/nf3e", IsNullable = false)]
    public class nf3eProc
    {
        public TNF3e NF3e { get; set; }
        public TProtNF3e protNF3e { get; set; }
        /// <summary>
        /// Read from the versao attribute of nf3eProc as plain text; no value is enforced.
        /// </summary>
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3e
    {
        public TNF3eInfNF3e infNF3e { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3e
    {
        public TNF3eInfNF3eIde ide { get; set; }
        public TNF3eInfNF3eEmit emit { get; set; }
        public TNF3eInfNF3eDest dest { get; set; }
        /// <summary>
        /// Each NFdet element in sequence becomes one array entry, with no wrapper element. The
        /// array is null when the document has none, so callers must check before iterating.
        /// </summary>
        [XmlElement("NFdet")]
        public TNF3eInfNF3eNFdet[] NFdet { get; set; }
        /// <summary>
        /// total and infAdic are single optional blocks; each is null when missing from the
        /// document.
        /// </summary>
        public TNF3eInfNF3eTotal total { get; set; }
        public TNF3eInfNF3eInfAdic infAdic { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eIde
    {
        /// <summary>
        /// tpAmb and mod are parsed through their enums, so any text other than the listed codes
        /// makes Deserialize throw instead of yielding a default.
        /// </summary>
        public TAmb tpAmb { get; set; }
        public TMod mod { get; set; }
        /// <summary>
        /// Series, number and issue timestamp stay as raw text; parsing and time zone handling are
        /// left to the reader.
        /// </summary>
        public string serie { get; set; }
        public string nNF { get; set; }
        public string dhEmi { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eEmit
    {
        public string CNPJ { get; set; }
        public string IE { get; set; }
        public string xNome { get; set; }
        public string xFant { get; set; }
        public TEnderEmiNF3e enderEmit { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TEnderEmiNF3e
    {
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        /// <summary>
        /// cMun, CEP and fone stay strings, which keeps any leading zeros the document carries.
        /// </summary>
        public string cMun { get; set; }
        public string xMun { get; set; }
        public string CEP { get; set; }
        public string UF { get; set; }
        public string fone { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eDest
    {
        public string xNome { get; set; }
        /// <summary>
        /// Exactly one of CNPJ, CPF or idOutros fills Item. After reading, ItemElementName tells
        /// which element supplied it, so the value's meaning must be taken from there and not from
        /// its format.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlElement("idOutros", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        /// <summary>
        /// This is not an element itself; XmlSerializer sets it from the matched element name,
        /// which is why the ItemChoiceType member names match those element names exactly.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
        public string indIEDest { get; set; }
        public string IE { get; set; }
        /// <summary>
        /// enderDest uses TEnderecoNF3e, which differs from the emitter's address type only by the
        /// extra email element.
        /// </summary>
        public TEnderecoNF3e enderDest { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TEnderecoNF3e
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

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eNFdet
    {
        /// <summary>
        /// Repeated det elements inside one NFdet collect here; nItem on each entry keeps the item
        /// number as text from the attribute.
        /// </summary>
        [XmlElement("det")]
        public TNF3eInfNF3eNFdetDet[] det { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eNFdetDet
    {
        /// <summary>
        /// Holds either a TNF3eInfNF3eNFdetDetDetItem or a TNF3eInfNF3eNFdetDetDetItemAnt, chosen
        /// by the element name. Callers tell the two apart with a type test, and only the detItem
        /// form carries product and tax data.
        /// </summary>
        [XmlElement("detItem", typeof(TNF3eInfNF3eNFdetDetDetItem))]
        [XmlElement("detItemAnt", typeof(TNF3eInfNF3eNFdetDetDetItemAnt))]
        public object Item { get; set; }
        [XmlAttribute]
        public string nItem { get; set; }
    }

    /// <summary>
    /// Has no properties, so a detItemAnt element yields an empty object, and whatever it contains
    /// is skipped during reading.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eNFdetDetDetItemAnt
    {
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eNFdetDetDetItem
    {
        /// <summary>
        /// prod and imposto are read per item; either is null when its element is absent.
        /// </summary>
        public TNF3eInfNF3eNFdetDetDetItemProd prod { get; set; }
        public TNF3eInfNF3eNFdetDetDetItemImposto imposto { get; set; }
        public string infAdProd { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eNFdetDetDetItemProd
    {
        public string cProd { get; set; }
        public string xProd { get; set; }
        public string CFOP { get; set; }
        /// <summary>
        /// Quantities and values are kept as text from the document, so culture-specific parsing is
        /// up to the reader.
        /// </summary>
        public string qFaturada { get; set; }
        public string vItem { get; set; }
        public string vProd { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eNFdetDetDetItemImposto
    {
        /// <summary>
        /// Exactly one ICMS group is read into Item, and its runtime type names the group. An ICMS
        /// element name with no mapping here is skipped, leaving Item null.
        /// </summary>
        [XmlElement("ICMS00", typeof(TNF3eInfNF3eNFdetDetDetItemImpostoICMS00))]
        [XmlElement("ICMS10", typeof(TNF3eInfNF3eNFdetDetDetItemImpostoICMS10))]
        [XmlElement("ICMS20", typeof(TNF3eInfNF3eNFdetDetDetItemImpostoICMS20))]
        [XmlElement("ICMS40", typeof(TNF3eInfNF3eNFdetDetDetItemImpostoICMS40))]
        [XmlElement("ICMS51", typeof(TNF3eInfNF3eNFdetDetDetItemImpostoICMS51))]
        [XmlElement("ICMS90", typeof(TNF3eInfNF3eNFdetDetDetItemImpostoICMS90))]
        public object Item { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eNFdetDetDetItemImpostoICMS00
    {
        public string CST { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eNFdetDetDetItemImpostoICMS10
    {
        public string CST { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        /// <summary>
        /// ICMS10 carries the ICMS00 fields plus vBCST, pICMSST, vICMSST and vFCPST.
        /// </summary>
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vFCPST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eNFdetDetDetItemImpostoICMS20
    {
        public string CST { get; set; }
        public string pRedBC { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        /// <summary>
        /// ICMS20, ICMS40 and ICMS51 carry vICMSDeson; ICMS40 and ICMS51 have only CST beside it.
        /// </summary>
        public string vICMSDeson { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eNFdetDetDetItemImpostoICMS40
    {
        public string CST { get; set; }
        public string vICMSDeson { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eNFdetDetDetItemImpostoICMS51
    {
        public string CST { get; set; }
        public string vICMSDeson { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eNFdetDetDetItemImpostoICMS90
    {
        public string CST { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eTotal
    {
        /// <summary>
        /// vNF is the only total read; other total elements are skipped.
        /// </summary>
        public string vNF { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TNF3eInfNF3eInfAdic
    {
        public string infAdFisco { get; set; }
    }

    /// <summary>
    /// Authorization block read alongside the NF3e. infProt holds chNF3e, dhRecbto, nProt and cStat
    /// as text, so a status check compares strings.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TProtNF3e
    {
        public TProtNF3eInfProt infProt { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public class TProtNF3eInfProt
    {
        public string chNF3e { get; set; }
        public string dhRecbto { get; set; }
        public string nProt { get; set; }
        public string cStat { get; set; }
        /// <summary>
        /// Id attribute of infProt; null when absent.
        /// </summary>
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public enum TAmb
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nf3e")]
    public enum TMod
    {
        /// <summary>
        /// 66 is the only mod value this type accepts.
        /// </summary>
        [XmlEnum("66")]
        Item66
    }

    /// <summary>
    /// Serves as the choice selector for TNF3eInfNF3eDest.Item and is kept out of generated schema.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nf3e", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        CNPJ,
        CPF,
        idOutros
    }
}
