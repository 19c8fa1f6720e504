/*
 * Maps the item (det) element and its whole subtree: product data, tax groups, returned-tax data,
 * per-item notes and a referenced document, plus the code enums they use. XmlSerializer walks this
 * tree and writes each property as a child element in declaration order. Null references and null
 * strings are left out, while enum properties are always written unless a paired ...Specified flag
 * is false. Choices come in two forms: object-typed members take their element name from the
 * runtime type, and string members carry a parallel XmlIgnore enum that names the element. Amounts
 * are held as strings and written verbatim, so formatting stays with the caller.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    /// <summary>
    /// One det element per item. Its children follow in the order of the properties below, and
    /// nItem becomes an attribute on det itself.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDet
    {
        public TNFeInfNFeDetProd prod { get; set; }
        public TNFeInfNFeDetImposto imposto { get; set; }
        /// <summary>
        /// Null leaves impostoDevol out entirely; it is not required by anything in this class.
        /// </summary>
        public TNFeInfNFeDetImpostoDevol impostoDevol { get; set; }
        public string infAdProd { get; set; }
        public TNFeInfNFeDetObsItem obsItem { get; set; }
        public string vItem { get; set; }
        /// <summary>
        /// The referenced-document child is written after vItem because of declaration order. Null
        /// omits it.
        /// </summary>
        public TNFeInfNFeDetDFeReferenciado DFeReferenciado { get; set; }
        /// <summary>
        /// Written as an attribute, not a child, and a null string leaves the attribute out.
        /// Nothing here checks that numbers are unique or sequential across the det array.
        /// </summary>
        [XmlAttribute]
        public string nItem { get; set; }
    }

    /// <summary>
    /// Product block. Most values are strings written as given, so decimal places and separators
    /// must already be in the form the layout expects.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetProd
    {
        public string cProd { get; set; }
        public string cEAN { get; set; }
        public string cBarra { get; set; }
        public string xProd { get; set; }
        public string NCM { get; set; }
        public string CEST { get; set; }
        /// <summary>
        /// indEscala is a value type and defaults to S. It reaches the XML only together with
        /// indEscalaSpecified.
        /// </summary>
        public TNFeInfNFeDetProdIndEscala indEscala { get; set; }
        /// <summary>
        /// Left false, no indEscala element is written even if indEscala was assigned. Set to true
        /// with indEscala untouched, the element is written as S.
        /// </summary>
        [XmlIgnore]
        public bool indEscalaSpecified { get; set; }
        public string CNPJFab { get; set; }
        public string cBenef { get; set; }
        /// <summary>
        /// Each array entry becomes its own gCred element with no wrapper. A null or empty array
        /// writes none.
        /// </summary>
        [XmlElement("gCred")]
        public TNFeInfNFeDetProdGCred[] gCred { get; set; }
        public string tpCredPresIBSZFM { get; set; }
        public string EXTIPI { get; set; }
        public string CFOP { get; set; }
        public string uCom { get; set; }
        public string qCom { get; set; }
        public string vUnCom { get; set; }
        public string vProd { get; set; }
        public string cEANTrib { get; set; }
        public string cBarraTrib { get; set; }
        public string uTrib { get; set; }
        public string qTrib { get; set; }
        public string vUnTrib { get; set; }
        public string vFrete { get; set; }
        public string vSeg { get; set; }
        public string vDesc { get; set; }
        public string vOutro { get; set; }
        /// <summary>
        /// indTot has no Specified flag, so it is always written. Left unset it takes its first
        /// member and writes 0.
        /// </summary>
        public TNFeInfNFeDetProdIndTot indTot { get; set; }
        /// <summary>
        /// Repeated DI elements with no wrapper, written in array order.
        /// </summary>
        [XmlElement("DI")]
        public TNFeInfNFeDetProdDI[] DI { get; set; }
        /// <summary>
        /// Repeated detExport elements with no wrapper. Each entry may carry its own exportInd
        /// child.
        /// </summary>
        [XmlElement("detExport")]
        public TNFeInfNFeDetProdDetExport[] detExport { get; set; }
        public string xPed { get; set; }
        public string nItemPed { get; set; }
        public string vUnComLiq { get; set; }
        public string vProdLiq { get; set; }
        public string nFCI { get; set; }
        /// <summary>
        /// Repeated rastro elements with no wrapper. A null or empty array writes none.
        /// </summary>
        [XmlElement("rastro")]
        public TNFeInfNFeDetProdRastro[] rastro { get; set; }
        /// <summary>
        /// The runtime type of each entry picks its tag: a string becomes nRECOPI, a
        /// TNFeInfNFeDetProdMed becomes med, and so on. Because only one choice is a string, no
        /// choice-identifier array is needed. An entry of any other type makes serialization throw.
        /// Entries are written in array order, so the array may mix kinds.
        /// </summary>
        [XmlElement("veicProd", typeof(TNFeInfNFeDetProdVeicProd))]
        [XmlElement("med", typeof(TNFeInfNFeDetProdMed))]
        [XmlElement("arma", typeof(TNFeInfNFeDetProdArma))]
        [XmlElement("comb", typeof(TNFeInfNFeDetProdComb))]
        [XmlElement("nRECOPI", typeof(string))]
        public object[] Items { get; set; }
    }

    /// <summary>
    /// One presumed-credit entry. All three values are strings, each omitted when null.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetProdGCred
    {
        public string cCredPresumido { get; set; }
        public string pCredPresumido { get; set; }
        public string vCredPresumido { get; set; }
    }

    /// <summary>
    /// Import declaration. tpViaTransp and tpIntermedio have no Specified flag, so both are always
    /// written, falling back to their first member, which writes 1.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetProdDI
    {
        public string nDI { get; set; }
        public string dDI { get; set; }
        public string xLocDesemb { get; set; }
        public TUfEmi UFDesemb { get; set; }
        public string dDesemb { get; set; }
        public TNFeInfNFeDetProdDITpViaTransp tpViaTransp { get; set; }
        public string vAFRMM { get; set; }
        public TNFeInfNFeDetProdDITpIntermedio tpIntermedio { get; set; }
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        /// <summary>
        /// UFTerceiro is paired with UFTerceiroSpecified, so it is optional, unlike UFDesemb above.
        /// </summary>
        public TUfEmi UFTerceiro { get; set; }
        /// <summary>
        /// Only when this is true is UFTerceiro written. Reading sets it when the element is
        /// present.
        /// </summary>
        [XmlIgnore]
        public bool UFTerceiroSpecified { get; set; }
        public string cExportador { get; set; }
        /// <summary>
        /// Repeated adi elements with no wrapper, one per array entry in order.
        /// </summary>
        [XmlElement("adi")]
        public TNFeInfNFeDetProdDIAdi[] adi { get; set; }
    }

    /// <summary>
    /// One addition entry inside a DI. All of its fields are strings, so any of them can be left
    /// out by leaving it null.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetProdDIAdi
    {
        public string nAdicao { get; set; }
        public string nSeqAdic { get; set; }
        public string cFabricante { get; set; }
        public string vDescDI { get; set; }
        public string nDraw { get; set; }
    }

    /// <summary>
    /// Export detail. A null exportInd leaves that child out, while nDraw can be sent on its own.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetProdDetExport
    {
        public string nDraw { get; set; }
        public TNFeInfNFeDetProdDetExportExportInd exportInd { get; set; }
    }

    /// <summary>
    /// Export-indication child of detExport. Its three strings are written only when non-null.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetProdDetExportExportInd
    {
        public string nRE { get; set; }
        public string chNFe { get; set; }
        public string qExport { get; set; }
    }

    /// <summary>
    /// One rastro entry. Each field is a string, so dates and quantities are written exactly as
    /// supplied.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetProdRastro
    {
        public string nLote { get; set; }
        public string qLote { get; set; }
        public string dFab { get; set; }
        public string dVal { get; set; }
        public string cAgreg { get; set; }
    }

    /// <summary>
    /// Vehicle detail. tpOp, VIN, condVeic and tpRest are enums with no Specified flag, so they are
    /// always emitted; the string fields appear only when non-null.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetProdVeicProd
    {
        /// <summary>
        /// Always written. Left unset it takes Item0 and writes 0.
        /// </summary>
        public TNFeInfNFeDetProdVeicProdTpOp tpOp { get; set; }
        public string chassi { get; set; }
        public string cCor { get; set; }
        public string xCor { get; set; }
        public string pot { get; set; }
        public string cilin { get; set; }
        public string pesoL { get; set; }
        public string pesoB { get; set; }
        public string nSerie { get; set; }
        public string tpComb { get; set; }
        public string nMotor { get; set; }
        public string CMT { get; set; }
        public string dist { get; set; }
        public string anoMod { get; set; }
        public string anoFab { get; set; }
        public string tpPint { get; set; }
        public string tpVeic { get; set; }
        public string espVeic { get; set; }
        /// <summary>
        /// The enum has no XmlEnum texts, so the member name itself, R or N, is the text written.
        /// The default is R.
        /// </summary>
        public TNFeInfNFeDetProdVeicProdVIN VIN { get; set; }
        public TNFeInfNFeDetProdVeicProdCondVeic condVeic { get; set; }
        public string cMod { get; set; }
        public string cCorDENATRAN { get; set; }
        public string lota { get; set; }
        /// <summary>
        /// Always written, defaulting to 0. The enum's declaration order differs from its numeric
        /// text, which matters for casts.
        /// </summary>
        public TNFeInfNFeDetProdVeicProdTpRest tpRest { get; set; }
    }

    /// <summary>
    /// Medicine detail. Placed in the product's Items array, it is written as med.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetProdMed
    {
        public string cProdANVISA { get; set; }
        public string xMotivoIsencao { get; set; }
        public string vPMC { get; set; }
    }

    /// <summary>
    /// Weapon detail. tpArma is always written, defaulting to 0.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetProdArma
    {
        public TNFeInfNFeDetProdArmaTpArma tpArma { get; set; }
        public string nSerie { get; set; }
        public string nCano { get; set; }
        public string descr { get; set; }
    }

    /// <summary>
    /// Fuel detail. CIDE is written only when non-null, and origComb repeats with no wrapper.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetProdComb
    {
        public string cProdANP { get; set; }
        public string descANP { get; set; }
        public string pGLP { get; set; }
        public string pGNn { get; set; }
        public string pGNi { get; set; }
        public string vPart { get; set; }
        public string qTemp { get; set; }
        public TUf UFCons { get; set; }
        public TNFeInfNFeDetProdCombCIDE CIDE { get; set; }
        public string pBio { get; set; }
        /// <summary>
        /// Each entry becomes one origComb element. A null or empty array writes none.
        /// </summary>
        [XmlElement("origComb")]
        public TNFeInfNFeDetProdCombOrigComb[] origComb { get; set; }
    }

    /// <summary>
    /// CIDE child of comb. Its three strings are written only when non-null.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetProdCombCIDE
    {
        public string qBCProd { get; set; }
        public string vAliqProd { get; set; }
        public string vCIDE { get; set; }
    }

    /// <summary>
    /// One origComb entry. indImport is a plain string here, so its value is not checked against a
    /// code list.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetProdCombOrigComb
    {
        public string indImport { get; set; }
        public string cUFOrig { get; set; }
        public string pOrig { get; set; }
    }

    /// <summary>
    /// Tax block for one item. Items is written first, then PIS through IBSCBS, following
    /// declaration order.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImposto
    {
        public string vTotTrib { get; set; }
        /// <summary>
        /// The runtime type picks each tag: a TNFeInfNFeDetImpostoICMS writes ICMS, a TIpi writes
        /// IPI, and so on. The serializer enforces neither count nor order, so an array of a TIpi
        /// object followed by an ICMS object writes IPI before ICMS.
        /// </summary>
        [XmlElement("ICMS", typeof(TNFeInfNFeDetImpostoICMS))]
        [XmlElement("IPI", typeof(TIpi))]
        [XmlElement("II", typeof(TNFeInfNFeDetImpostoII))]
        [XmlElement("ISSQN", typeof(TNFeInfNFeDetImpostoISSQN))]
        public object[] Items { get; set; }
        /// <summary>
        /// Written after every Items entry regardless of array contents, because output follows
        /// declaration order.
        /// </summary>
        public TNFeInfNFeDetImpostoPIS PIS { get; set; }
        public TNFeInfNFeDetImpostoPISST PISST { get; set; }
        public TNFeInfNFeDetImpostoCOFINS COFINS { get; set; }
        public TNFeInfNFeDetImpostoCOFINSST COFINSST { get; set; }
        /// <summary>
        /// Null leaves the ICMSUFDest child out.
        /// </summary>
        public TNFeInfNFeDetImpostoICMSUFDest ICMSUFDest { get; set; }
        public TIS IS { get; set; }
        public TTribNFe IBSCBS { get; set; }
    }

    /// <summary>
    /// Wrapper for exactly one situation group. The runtime type of Item picks the tag: a
    /// TNFeInfNFeDetImpostoICMSICMS00 instance is written as ICMS00 and read back as that type. A
    /// null Item leaves ICMS empty, and an unlisted type makes serialization throw.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMS
    {
        [XmlElement("ICMS00", typeof(TNFeInfNFeDetImpostoICMSICMS00))]
        [XmlElement("ICMS02", typeof(TNFeInfNFeDetImpostoICMSICMS02))]
        [XmlElement("ICMS10", typeof(TNFeInfNFeDetImpostoICMSICMS10))]
        [XmlElement("ICMS15", typeof(TNFeInfNFeDetImpostoICMSICMS15))]
        [XmlElement("ICMS20", typeof(TNFeInfNFeDetImpostoICMSICMS20))]
        [XmlElement("ICMS30", typeof(TNFeInfNFeDetImpostoICMSICMS30))]
        [XmlElement("ICMS40", typeof(TNFeInfNFeDetImpostoICMSICMS40))]
        [XmlElement("ICMS51", typeof(TNFeInfNFeDetImpostoICMSICMS51))]
        [XmlElement("ICMS53", typeof(TNFeInfNFeDetImpostoICMSICMS53))]
        [XmlElement("ICMS60", typeof(TNFeInfNFeDetImpostoICMSICMS60))]
        [XmlElement("ICMS61", typeof(TNFeInfNFeDetImpostoICMSICMS61))]
        [XmlElement("ICMS70", typeof(TNFeInfNFeDetImpostoICMSICMS70))]
        [XmlElement("ICMS90", typeof(TNFeInfNFeDetImpostoICMSICMS90))]
        [XmlElement("ICMSPart", typeof(TNFeInfNFeDetImpostoICMSICMSPart))]
        [XmlElement("ICMSST", typeof(TNFeInfNFeDetImpostoICMSICMSST))]
        [XmlElement("ICMSSN101", typeof(TNFeInfNFeDetImpostoICMSICMSSN101))]
        [XmlElement("ICMSSN102", typeof(TNFeInfNFeDetImpostoICMSICMSSN102))]
        [XmlElement("ICMSSN201", typeof(TNFeInfNFeDetImpostoICMSICMSSN201))]
        [XmlElement("ICMSSN202", typeof(TNFeInfNFeDetImpostoICMSICMSSN202))]
        [XmlElement("ICMSSN500", typeof(TNFeInfNFeDetImpostoICMSICMSSN500))]
        [XmlElement("ICMSSN900", typeof(TNFeInfNFeDetImpostoICMSICMSSN900))]
        [XmlElement("ICMSPrevistoPagtoAntecip", typeof(TNFeInfNFeDetImpostoICMSICMSPrevistoPagtoAntecip))]
        public object Item { get; set; }
    }

    /// <summary>
    /// CST has a single member, so it always writes 00 without being set. modBC is always written
    /// and defaults to 0.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS00
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS00CST CST { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS00ModBC modBC { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string pFCP { get; set; }
        public string vFCP { get; set; }
    }

    /// <summary>
    /// Quantity-based group. CST can only write 02, and the three amounts are strings.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS02
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS02CST CST { get; set; }
        public string qBCMono { get; set; }
        public string adRemICMS { get; set; }
        public string vICMSMono { get; set; }
    }

    /// <summary>
    /// Own-operation fields followed by ST fields. Both modBC and modBCST are always written, each
    /// defaulting to 0 when left unset.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS10
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS10CST CST { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS10ModBC modBC { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string vBCFCP { get; set; }
        public string pFCP { get; set; }
        public string vFCP { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS10ModBCST modBCST { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vBCFCPST { get; set; }
        public string pFCPST { get; set; }
        public string vFCPST { get; set; }
        public string vICMSSTDeson { get; set; }
        public string motDesICMSST { get; set; }
    }

    /// <summary>
    /// Group with a current part and a retained part. CST always writes 15, and every other field
    /// is an optional string.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS15
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS15CST CST { get; set; }
        public string qBCMono { get; set; }
        public string adRemICMS { get; set; }
        public string vICMSMono { get; set; }
        public string qBCMonoReten { get; set; }
        public string adRemICMSReten { get; set; }
        public string vICMSMonoReten { get; set; }
        public string pRedAdRem { get; set; }
        public string motRedAdRem { get; set; }
    }

    /// <summary>
    /// Reduced-base group. CST always writes 20 and modBC defaults to 0. motDesICMS and
    /// indDeduzDeson are free strings here, not enums.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS20
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS20CST CST { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS20ModBC modBC { get; set; }
        public string pRedBC { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string vBCFCP { get; set; }
        public string pFCP { get; set; }
        public string vFCP { get; set; }
        public string vICMSDeson { get; set; }
        public string motDesICMS { get; set; }
        public string indDeduzDeson { get; set; }
    }

    /// <summary>
    /// Unlike the 10 and 70 groups, this one has no modBC, only modBCST, which is always written.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS30
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS30CST CST { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS30ModBCST modBCST { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vBCFCPST { get; set; }
        public string pFCPST { get; set; }
        public string vFCPST { get; set; }
        public string vICMSDeson { get; set; }
        public string motDesICMS { get; set; }
        public string indDeduzDeson { get; set; }
    }

    /// <summary>
    /// CST accepts 40, 41 or 50 and writes 40 when left unset.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS40
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS40CST CST { get; set; }
        // leiaute Oobj: escolha entre o elemento vICMS da 2.00 e o vICMSDeson
        [XmlElement("vICMS", typeof(string))]
        [XmlElement("vICMSDeson", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        /// <summary>
        /// Must be set to the member naming vICMS or vICMSDeson before writing, since Item is a
        /// bare string. Reading sets it to whichever tag appeared.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType6 ItemElementName { get; set; }
        public string motDesICMS { get; set; }
        public string indDeduzDeson { get; set; }
    }

    /// <summary>
    /// Here modBC is optional: it is written only when modBCSpecified is true, unlike the 00, 10,
    /// 20 and 70 groups.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS51
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS51CST CST { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS51ModBC modBC { get; set; }
        [XmlIgnore]
        public bool modBCSpecified { get; set; }
        public string pRedBC { get; set; }
        public string cBenefRBC { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMSOp { get; set; }
        public string pDif { get; set; }
        public string vICMSDif { get; set; }
        public string vICMS { get; set; }
        public string vBCFCP { get; set; }
        public string pFCP { get; set; }
        public string vFCP { get; set; }
        public string pFCPDif { get; set; }
        public string vFCPDif { get; set; }
        public string vFCPEfet { get; set; }
    }

    /// <summary>
    /// CST always writes 53. All amounts are optional strings.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS53
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS53CST CST { get; set; }
        public string qBCMono { get; set; }
        public string adRemICMS { get; set; }
        public string vICMSMonoOp { get; set; }
        public string pDif { get; set; }
        public string vICMSMonoDif { get; set; }
        public string vICMSMono { get; set; }
    }

    /// <summary>
    /// Apart from orig and CST, every field is a string, so the group can be sent with only those
    /// two elements.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS60
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS60CST CST { get; set; }
        public string vBCSTRet { get; set; }
        public string pST { get; set; }
        public string vICMSSubstituto { get; set; }
        public string vICMSSTRet { get; set; }
        public string vBCFCPSTRet { get; set; }
        public string pFCPSTRet { get; set; }
        public string vFCPSTRet { get; set; }
        public string pRedBCEfet { get; set; }
        public string vBCEfet { get; set; }
        public string pICMSEfet { get; set; }
        public string vICMSEfet { get; set; }
    }

    /// <summary>
    /// CST always writes 61. The three retained amounts are optional strings.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS61
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS61CST CST { get; set; }
        public string qBCMonoRet { get; set; }
        public string adRemICMSRet { get; set; }
        public string vICMSMonoRet { get; set; }
    }

    /// <summary>
    /// Combines reduced-base and ST fields. modBC and modBCST are both always written, defaulting
    /// to 0.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS70
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS70CST CST { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS70ModBC modBC { get; set; }
        public string pRedBC { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string vBCFCP { get; set; }
        public string pFCP { get; set; }
        public string vFCP { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS70ModBCST modBCST { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vBCFCPST { get; set; }
        public string pFCPST { get; set; }
        public string vFCPST { get; set; }
        public string vICMSDeson { get; set; }
        public string motDesICMS { get; set; }
        public string indDeduzDeson { get; set; }
        public string vICMSSTDeson { get; set; }
        public string motDesICMSST { get; set; }
    }

    /// <summary>
    /// Both modBC and modBCST are optional here, each gated by its own Specified flag.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS90
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS90CST CST { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS90ModBC modBC { get; set; }
        [XmlIgnore]
        public bool modBCSpecified { get; set; }
        public string vBC { get; set; }
        public string pRedBC { get; set; }
        public string cBenefRBC { get; set; }
        public string pICMS { get; set; }
        public string vICMSOp { get; set; }
        public string pDif { get; set; }
        public string vICMSDif { get; set; }
        public string vICMS { get; set; }
        public string vBCFCP { get; set; }
        public string pFCP { get; set; }
        public string vFCP { get; set; }
        public string pFCPDif { get; set; }
        public string vFCPDif { get; set; }
        public string vFCPEfet { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS90ModBCST modBCST { get; set; }
        [XmlIgnore]
        public bool modBCSTSpecified { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vBCFCPST { get; set; }
        public string pFCPST { get; set; }
        public string vFCPST { get; set; }
        public string vICMSDeson { get; set; }
        public string motDesICMS { get; set; }
        public string indDeduzDeson { get; set; }
        public string vICMSSTDeson { get; set; }
        public string motDesICMSST { get; set; }
    }

    /// <summary>
    /// CST accepts 10, 20 or 90. Unlike the 20, 30 and 70 groups, motDesICMS and indDeduzDeson are
    /// enums here, each with its own Specified flag.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSPart
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSPartCST CST { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSPartModBC modBC { get; set; }
        public string vBC { get; set; }
        public string pRedBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSPartModBCST modBCST { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vBCFCPST { get; set; }
        public string pFCPST { get; set; }
        public string vFCPST { get; set; }
        public string pBCOp { get; set; }
        public TUf UFST { get; set; }
        public string vICMSDeson { get; set; }
        /// <summary>
        /// To write motDesICMS as 9, assign Item9 and set motDesICMSSpecified to true. The flag
        /// alone writes 9 too, because Item9 is the enum's first member.
        /// </summary>
        public TNFeInfNFeDetImpostoICMSICMSPartMotDesICMS motDesICMS { get; set; }
        [XmlIgnore]
        public bool motDesICMSSpecified { get; set; }
        /// <summary>
        /// Written only when indDeduzDesonSpecified is true, and defaults to 0.
        /// </summary>
        public TNFeInfNFeDetImpostoICMSICMSPartIndDeduzDeson indDeduzDeson { get; set; }
        [XmlIgnore]
        public bool indDeduzDesonSpecified { get; set; }
    }

    /// <summary>
    /// CST accepts 41 or 60 and defaults to 41. Both destination amounts are optional strings.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSST
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSSTCST CST { get; set; }
        public string vBCSTRet { get; set; }
        public string pST { get; set; }
        public string vICMSSubstituto { get; set; }
        public string vICMSSTRet { get; set; }
        public string vBCFCPSTRet { get; set; }
        public string pFCPSTRet { get; set; }
        public string vFCPSTRet { get; set; }
        public string vBCSTDest { get; set; }
        public string vICMSSTDest { get; set; }
        public string pRedBCEfet { get; set; }
        public string vBCEfet { get; set; }
        public string pICMSEfet { get; set; }
        public string vICMSEfet { get; set; }
    }

    /// <summary>
    /// CSOSN always writes 101. The two credit values are optional strings.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSSN101
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSSN101CSOSN CSOSN { get; set; }
        public string pCredSN { get; set; }
        public string vCredICMSSN { get; set; }
    }

    /// <summary>
    /// Here orig is paired with origSpecified, as in the 900 group, so it is written only when that
    /// flag is true. CSOSN accepts 102, 103, 300 or 400.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSSN102
    {
        public Torig orig { get; set; }
        /// <summary>
        /// Left false, no orig element is written. Reading sets it when orig is present.
        /// </summary>
        [XmlIgnore]
        public bool origSpecified { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSSN102CSOSN CSOSN { get; set; }
    }

    /// <summary>
    /// CSOSN always writes 201 and modBCST is always written, defaulting to 0.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSSN201
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSSN201CSOSN CSOSN { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSSN201ModBCST modBCST { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vBCFCPST { get; set; }
        public string pFCPST { get; set; }
        public string vFCPST { get; set; }
        public string pCredSN { get; set; }
        public string vCredICMSSN { get; set; }
    }

    /// <summary>
    /// CSOSN accepts 202 or 203 and defaults to 202. modBCST is always written.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSSN202
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSSN202CSOSN CSOSN { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSSN202ModBCST modBCST { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vBCFCPST { get; set; }
        public string pFCPST { get; set; }
        public string vFCPST { get; set; }
    }

    /// <summary>
    /// CSOSN always writes 500. All other fields besides orig are optional strings.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSSN500
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSSN500CSOSN CSOSN { get; set; }
        public string vBCSTRet { get; set; }
        public string pST { get; set; }
        public string vICMSSubstituto { get; set; }
        public string vICMSSTRet { get; set; }
        public string vBCFCPSTRet { get; set; }
        public string pFCPSTRet { get; set; }
        public string vFCPSTRet { get; set; }
        public string pRedBCEfet { get; set; }
        public string vBCEfet { get; set; }
        public string pICMSEfet { get; set; }
        public string vICMSEfet { get; set; }
    }

    /// <summary>
    /// orig, modBC and modBCST each have their own Specified flag. A group with all three flags
    /// false writes only CSOSN plus any non-null strings.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSSN900
    {
        public Torig orig { get; set; }
        [XmlIgnore]
        public bool origSpecified { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSSN900CSOSN CSOSN { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSSN900ModBC modBC { get; set; }
        [XmlIgnore]
        public bool modBCSpecified { get; set; }
        public string vBC { get; set; }
        public string pRedBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSSN900ModBCST modBCST { get; set; }
        [XmlIgnore]
        public bool modBCSTSpecified { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vBCFCPST { get; set; }
        public string pFCPST { get; set; }
        public string vFCPST { get; set; }
        public string pCredSN { get; set; }
        public string vCredICMSSN { get; set; }
    }

    /// <summary>
    /// Import-tax group. Placed in the tax block's Items array, it is written as II.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoII
    {
        public string vBC { get; set; }
        public string vDespAdu { get; set; }
        public string vII { get; set; }
        public string vIOF { get; set; }
    }

    /// <summary>
    /// Service-tax group. The leading strings are plain children, and the optional tail is a choice
    /// list.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoISSQN
    {
        public string vBC { get; set; }
        public string vAliq { get; set; }
        public string vISSQN { get; set; }
        public string cMunFG { get; set; }
        public string cListServ { get; set; }
        [XmlElement("vDeducao", typeof(string))]
        [XmlElement("vOutro", typeof(string))]
        [XmlElement("vDescIncond", typeof(string))]
        [XmlElement("vDescCond", typeof(string))]
        [XmlElement("vISSRet", typeof(string))]
        [XmlElement("indISS", typeof(TNFeInfNFeDetImpostoISSQNIndISS))]
        [XmlElement("cServico", typeof(string))]
        [XmlElement("cMun", typeof(string))]
        [XmlElement("cPais", typeof(string))]
        [XmlElement("nProcesso", typeof(string))]
        [XmlElement("indIncentivo", typeof(TNFeInfNFeDetImpostoISSQNIndIncentivo))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }
        /// <summary>
        /// Must match Items index by index, one entry per item, including the indISS and
        /// indIncentivo entries, and each value's type must fit the element named. For example,
        /// Items of "5.00" and IndISS.Item1, named vDeducao and indISS, write
        /// &lt;vDeducao&gt;5.00&lt;/vDeducao&gt;&lt;indISS&gt;1&lt;/indISS&gt;.
        /// </summary>
        [XmlIgnore]
        public ItemsChoiceType1[] ItemsElementName { get; set; }
    }

    /// <summary>
    /// Wrapper for one PIS group. The runtime type of Item picks PISAliq, PISQtde, PISNT or
    /// PISOutr, and null leaves PIS empty.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoPIS
    {
        [XmlElement("PISAliq", typeof(TNFeInfNFeDetImpostoPISPISAliq))]
        [XmlElement("PISQtde", typeof(TNFeInfNFeDetImpostoPISPISQtde))]
        [XmlElement("PISNT", typeof(TNFeInfNFeDetImpostoPISPISNT))]
        [XmlElement("PISOutr", typeof(TNFeInfNFeDetImpostoPISPISOutr))]
        public object Item { get; set; }
    }

    /// <summary>
    /// CST accepts 01 or 02 and defaults to 01.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoPISPISAliq
    {
        public TNFeInfNFeDetImpostoPISPISAliqCST CST { get; set; }
        public string vBC { get; set; }
        public string pPIS { get; set; }
        public string vPIS { get; set; }
    }

    /// <summary>
    /// CST can only write 03.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoPISPISQtde
    {
        public TNFeInfNFeDetImpostoPISPISQtdeCST CST { get; set; }
        public string qBCProd { get; set; }
        public string vAliqProd { get; set; }
        public string vPIS { get; set; }
    }

    /// <summary>
    /// Holds only a CST, one of 04 to 09, defaulting to 04.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoPISPISNT
    {
        public TNFeInfNFeDetImpostoPISPISNTCST CST { get; set; }
    }

    /// <summary>
    /// CST is always written. Items and ItemsElementName then describe the base and rate pairs, and
    /// vPIS follows last.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoPISPISOutr
    {
        public TNFeInfNFeDetImpostoPISPISOutrCST CST { get; set; }
        [XmlElement("vBC", typeof(string))]
        [XmlElement("pPIS", typeof(string))]
        [XmlElement("qBCProd", typeof(string))]
        [XmlElement("vAliqProd", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public string[] Items { get; set; }
        /// <summary>
        /// Must be parallel to Items. For example, Items of "100.00" and "1.65", named vBC and
        /// pPIS, write &lt;vBC&gt;100.00&lt;/vBC&gt;&lt;pPIS&gt;1.65&lt;/pPIS&gt; before vPIS.
        /// Nothing here forces vBC to be paired with pPIS, so any combination the arrays describe
        /// is written.
        /// </summary>
        [XmlIgnore]
        public ItemsChoiceType2[] ItemsElementName { get; set; }
        public string vPIS { get; set; }
    }

    /// <summary>
    /// Same choice layout as PISOutr but with no CST, plus indSomaPISST as a trailing string.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoPISST
    {
        [XmlElement("vBC", typeof(string))]
        [XmlElement("pPIS", typeof(string))]
        [XmlElement("qBCProd", typeof(string))]
        [XmlElement("vAliqProd", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public string[] Items { get; set; }
        /// <summary>
        /// One entry per Items element, in the same order, naming which of the four tags that
        /// string is written under.
        /// </summary>
        [XmlIgnore]
        public ItemsChoiceType3[] ItemsElementName { get; set; }
        public string vPIS { get; set; }
        public string indSomaPISST { get; set; }
    }

    /// <summary>
    /// Wrapper for one COFINS group, picked by the runtime type of Item as in the PIS wrapper.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoCOFINS
    {
        [XmlElement("COFINSAliq", typeof(TNFeInfNFeDetImpostoCOFINSCOFINSAliq))]
        [XmlElement("COFINSQtde", typeof(TNFeInfNFeDetImpostoCOFINSCOFINSQtde))]
        [XmlElement("COFINSNT", typeof(TNFeInfNFeDetImpostoCOFINSCOFINSNT))]
        [XmlElement("COFINSOutr", typeof(TNFeInfNFeDetImpostoCOFINSCOFINSOutr))]
        public object Item { get; set; }
    }

    /// <summary>
    /// CST accepts 01 or 02 and defaults to 01.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoCOFINSCOFINSAliq
    {
        public TNFeInfNFeDetImpostoCOFINSCOFINSAliqCST CST { get; set; }
        public string vBC { get; set; }
        public string pCOFINS { get; set; }
        public string vCOFINS { get; set; }
    }

    /// <summary>
    /// CST can only write 03.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoCOFINSCOFINSQtde
    {
        public TNFeInfNFeDetImpostoCOFINSCOFINSQtdeCST CST { get; set; }
        public string qBCProd { get; set; }
        public string vAliqProd { get; set; }
        public string vCOFINS { get; set; }
    }

    /// <summary>
    /// Holds only a CST, one of 04 to 09.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoCOFINSCOFINSNT
    {
        public TNFeInfNFeDetImpostoCOFINSCOFINSNTCST CST { get; set; }
    }

    /// <summary>
    /// Mirrors PISOutr, with pCOFINS in place of pPIS and vCOFINS written after the choice list.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoCOFINSCOFINSOutr
    {
        public TNFeInfNFeDetImpostoCOFINSCOFINSOutrCST CST { get; set; }
        [XmlElement("vBC", typeof(string))]
        [XmlElement("pCOFINS", typeof(string))]
        [XmlElement("qBCProd", typeof(string))]
        [XmlElement("vAliqProd", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public string[] Items { get; set; }
        /// <summary>
        /// Parallel to Items. Entry i names the tag for Items[i], so both arrays need the same
        /// length.
        /// </summary>
        [XmlIgnore]
        public ItemsChoiceType4[] ItemsElementName { get; set; }
        public string vCOFINS { get; set; }
    }

    /// <summary>
    /// Same choice layout as COFINSOutr without a CST, plus indSomaCOFINSST as a trailing string.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoCOFINSST
    {
        [XmlElement("vBC", typeof(string))]
        [XmlElement("pCOFINS", typeof(string))]
        [XmlElement("qBCProd", typeof(string))]
        [XmlElement("vAliqProd", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public string[] Items { get; set; }
        /// <summary>
        /// One entry per Items element, naming its tag in the same order.
        /// </summary>
        [XmlIgnore]
        public ItemsChoiceType5[] ItemsElementName { get; set; }
        public string vCOFINS { get; set; }
        public string indSomaCOFINSST { get; set; }
    }

    /// <summary>
    /// Destination-state group. All values are strings except pICMSInter, which is an enum.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSUFDest
    {
        public string vBCUFDest { get; set; }
        public string vBCFCPUFDest { get; set; }
        public string pFCPUFDest { get; set; }
        public string pICMSUFDest { get; set; }
        /// <summary>
        /// No Specified flag, so pICMSInter is always written. Left unset it writes 4.00.
        /// </summary>
        public TNFeInfNFeDetImpostoICMSUFDestPICMSInter pICMSInter { get; set; }
        public string pICMSInterPart { get; set; }
        public string vFCPUFDest { get; set; }
        public string vICMSUFDest { get; set; }
        public string vICMSUFRemet { get; set; }
    }

    /// <summary>
    /// Returned-tax data. A null IPI leaves that child out.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoDevol
    {
        public string pDevol { get; set; }
        public TNFeInfNFeDetImpostoDevolIPI IPI { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoDevolIPI
    {
        public string vIPIDevol { get; set; }
    }

    /// <summary>
    /// Per-item notes. Each child is written only when non-null.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetObsItem
    {
        public TNFeInfNFeDetObsItemObsCont obsCont { get; set; }
        public TNFeInfNFeDetObsItemObsFisco obsFisco { get; set; }
    }

    /// <summary>
    /// xCampo becomes an attribute of obsCont, and xTexto becomes its child element.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetObsItemObsCont
    {
        public string xTexto { get; set; }
        [XmlAttribute]
        public string xCampo { get; set; }
    }

    /// <summary>
    /// Same shape as obsCont but a separate type, so the two are not interchangeable in code.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetObsItemObsFisco
    {
        public string xTexto { get; set; }
        [XmlAttribute]
        public string xCampo { get; set; }
    }

    /// <summary>
    /// Here nItem is a child element, unlike det's nItem, which is an attribute.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetDFeReferenciado
    {
        public string chaveAcesso { get; set; }
        public string nItem { get; set; }
    }

    /// <summary>
    /// Placed in the ICMS wrapper's Item, this is written as ICMSPrevistoPagtoAntecip.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSPrevistoPagtoAntecip
    {
        public string vICMSPrevisto { get; set; }
    }

    /// <summary>
    /// No XmlEnum texts, so the member names S and N are written as-is. The default is S.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetProdIndEscala
    {
        S,
        N
    }

    /// <summary>
    /// Default Item0 writes 0.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetProdIndTot
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1
    }

    /// <summary>
    /// Ordinals run one below the written code; Item13, for instance, has value 12. The serializer
    /// writes the XmlEnum text, so only numeric casts are affected.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetProdDITpViaTransp
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("5")]
        Item5,
        [XmlEnum("6")]
        Item6,
        [XmlEnum("7")]
        Item7,
        [XmlEnum("8")]
        Item8,
        [XmlEnum("9")]
        Item9,
        [XmlEnum("10")]
        Item10,
        [XmlEnum("11")]
        Item11,
        [XmlEnum("12")]
        Item12,
        [XmlEnum("13")]
        Item13
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetProdDITpIntermedio
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3
    }

    /// <summary>
    /// Here ordinal and written code coincide, from 0 to 3.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetProdVeicProdTpOp
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3
    }

    /// <summary>
    /// No XmlEnum texts, so R and N are written literally.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetProdVeicProdVIN
    {
        R,
        N
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetProdVeicProdCondVeic
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3
    }

    /// <summary>
    /// Item9 is declared before Item5, so Item9 has ordinal 5 and Item5 has ordinal 6. Casting 5 to
    /// this enum yields Item9, which is written as 9.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetProdVeicProdTpRest
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("9")]
        Item9,
        [XmlEnum("5")]
        Item5
    }

    /// <summary>
    /// Default Item0 writes 0.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetProdArmaTpArma
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1
    }

    /// <summary>
    /// A single member, so this CST is fixed at 00 whatever the caller does.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS00CST
    {
        [XmlEnum("00")]
        Item00
    }

    /// <summary>
    /// Four base modes, 0 to 3, defaulting to 0.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS00ModBC
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS02CST
    {
        [XmlEnum("02")]
        Item02
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS10CST
    {
        [XmlEnum("10")]
        Item10
    }

    /// <summary>
    /// Each group has its own copy of these modes. The types are distinct, so a value from one
    /// group cannot be assigned to another without a cast.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS10ModBC
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3
    }

    /// <summary>
    /// Seven ST modes, 0 to 6, defaulting to 0.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS10ModBCST
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("5")]
        Item5,
        [XmlEnum("6")]
        Item6
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS15CST
    {
        [XmlEnum("15")]
        Item15
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS20CST
    {
        [XmlEnum("20")]
        Item20
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS20ModBC
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS30CST
    {
        [XmlEnum("30")]
        Item30
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS30ModBCST
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("5")]
        Item5,
        [XmlEnum("6")]
        Item6
    }

    /// <summary>
    /// Three CSTs share one group. The default is 40.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS40CST
    {
        [XmlEnum("40")]
        Item40,
        [XmlEnum("41")]
        Item41,
        [XmlEnum("50")]
        Item50
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS51CST
    {
        [XmlEnum("51")]
        Item51
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS51ModBC
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS53CST
    {
        [XmlEnum("53")]
        Item53
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS60CST
    {
        [XmlEnum("60")]
        Item60
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS61CST
    {
        [XmlEnum("61")]
        Item61
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS70CST
    {
        [XmlEnum("70")]
        Item70
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS70ModBC
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS70ModBCST
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("5")]
        Item5,
        [XmlEnum("6")]
        Item6
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS90CST
    {
        [XmlEnum("90")]
        Item90
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS90ModBC
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS90ModBCST
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("5")]
        Item5,
        [XmlEnum("6")]
        Item6
    }

    /// <summary>
    /// The default is 10.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSPartCST
    {
        [XmlEnum("10")]
        Item10,
        [XmlEnum("20")]
        Item20,
        [XmlEnum("90")]
        Item90
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSPartModBC
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSPartModBCST
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("5")]
        Item5,
        [XmlEnum("6")]
        Item6
    }

    /// <summary>
    /// Codes begin at 9, so ordinal 0 is Item9 and an unset value writes 9, not 0.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSPartMotDesICMS
    {
        [XmlEnum("9")]
        Item9,
        [XmlEnum("10")]
        Item10,
        [XmlEnum("11")]
        Item11
    }

    /// <summary>
    /// Default Item0 writes 0.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSPartIndDeduzDeson
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1
    }

    /// <summary>
    /// The default is 41.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSTCST
    {
        [XmlEnum("41")]
        Item41,
        [XmlEnum("60")]
        Item60
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSN101CSOSN
    {
        [XmlEnum("101")]
        Item101
    }

    /// <summary>
    /// Four CSOSN codes share one group. An unset value writes 102.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSN102CSOSN
    {
        [XmlEnum("102")]
        Item102,
        [XmlEnum("103")]
        Item103,
        [XmlEnum("300")]
        Item300,
        [XmlEnum("400")]
        Item400
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSN201CSOSN
    {
        [XmlEnum("201")]
        Item201
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSN201ModBCST
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("5")]
        Item5,
        [XmlEnum("6")]
        Item6
    }

    /// <summary>
    /// The default is 202.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSN202CSOSN
    {
        [XmlEnum("202")]
        Item202,
        [XmlEnum("203")]
        Item203
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSN202ModBCST
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("5")]
        Item5,
        [XmlEnum("6")]
        Item6
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSN500CSOSN
    {
        [XmlEnum("500")]
        Item500
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSN900CSOSN
    {
        [XmlEnum("900")]
        Item900
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSN900ModBC
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSN900ModBCST
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("5")]
        Item5,
        [XmlEnum("6")]
        Item6
    }

    /// <summary>
    /// Item0 is declared last, so its ordinal is 7, and an unset value writes 1, not 0.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoISSQNIndISS
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("5")]
        Item5,
        [XmlEnum("6")]
        Item6,
        [XmlEnum("7")]
        Item7,
        [XmlEnum("0")]
        Item0
    }

    /// <summary>
    /// Item0 is declared last, so its ordinal is 2, and an unset value writes 1.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoISSQNIndIncentivo
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("0")]
        Item0
    }

    /// <summary>
    /// The default is 01.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoPISPISAliqCST
    {
        [XmlEnum("01")]
        Item01,
        [XmlEnum("02")]
        Item02
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoPISPISQtdeCST
    {
        [XmlEnum("03")]
        Item03
    }

    /// <summary>
    /// Six codes, 04 to 09. The default is 04.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoPISPISNTCST
    {
        [XmlEnum("04")]
        Item04,
        [XmlEnum("05")]
        Item05,
        [XmlEnum("06")]
        Item06,
        [XmlEnum("07")]
        Item07,
        [XmlEnum("08")]
        Item08,
        [XmlEnum("09")]
        Item09
    }

    /// <summary>
    /// The codes are not consecutive, so ordinals drift from them; Item60, for instance, has
    /// ordinal 8. Only the XmlEnum text reaches the XML.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoPISPISOutrCST
    {
        [XmlEnum("49")]
        Item49,
        [XmlEnum("50")]
        Item50,
        [XmlEnum("51")]
        Item51,
        [XmlEnum("52")]
        Item52,
        [XmlEnum("53")]
        Item53,
        [XmlEnum("54")]
        Item54,
        [XmlEnum("55")]
        Item55,
        [XmlEnum("56")]
        Item56,
        [XmlEnum("60")]
        Item60,
        [XmlEnum("61")]
        Item61,
        [XmlEnum("62")]
        Item62,
        [XmlEnum("63")]
        Item63,
        [XmlEnum("64")]
        Item64,
        [XmlEnum("65")]
        Item65,
        [XmlEnum("66")]
        Item66,
        [XmlEnum("67")]
        Item67,
        [XmlEnum("70")]
        Item70,
        [XmlEnum("71")]
        Item71,
        [XmlEnum("72")]
        Item72,
        [XmlEnum("73")]
        Item73,
        [XmlEnum("74")]
        Item74,
        [XmlEnum("75")]
        Item75,
        [XmlEnum("98")]
        Item98,
        [XmlEnum("99")]
        Item99
    }

    /// <summary>
    /// Mirrors the PIS rate CSTs with a distinct type.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoCOFINSCOFINSAliqCST
    {
        [XmlEnum("01")]
        Item01,
        [XmlEnum("02")]
        Item02
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoCOFINSCOFINSQtdeCST
    {
        [XmlEnum("03")]
        Item03
    }

    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoCOFINSCOFINSNTCST
    {
        [XmlEnum("04")]
        Item04,
        [XmlEnum("05")]
        Item05,
        [XmlEnum("06")]
        Item06,
        [XmlEnum("07")]
        Item07,
        [XmlEnum("08")]
        Item08,
        [XmlEnum("09")]
        Item09
    }

    /// <summary>
    /// Same code list as PISOutr, as a separate type.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoCOFINSCOFINSOutrCST
    {
        [XmlEnum("49")]
        Item49,
        [XmlEnum("50")]
        Item50,
        [XmlEnum("51")]
        Item51,
        [XmlEnum("52")]
        Item52,
        [XmlEnum("53")]
        Item53,
        [XmlEnum("54")]
        Item54,
        [XmlEnum("55")]
        Item55,
        [XmlEnum("56")]
        Item56,
        [XmlEnum("60")]
        Item60,
        [XmlEnum("61")]
        Item61,
        [XmlEnum("62")]
        Item62,
        [XmlEnum("63")]
        Item63,
        [XmlEnum("64")]
        Item64,
        [XmlEnum("65")]
        Item65,
        [XmlEnum("66")]
        Item66,
        [XmlEnum("67")]
        Item67,
        [XmlEnum("70")]
        Item70,
        [XmlEnum("71")]
        Item71,
        [XmlEnum("72")]
        Item72,
        [XmlEnum("73")]
        Item73,
        [XmlEnum("74")]
        Item74,
        [XmlEnum("75")]
        Item75,
        [XmlEnum("98")]
        Item98,
        [XmlEnum("99")]
        Item99
    }

    /// <summary>
    /// The text must match exactly, with two decimals. Reading 4 or 4.0 instead of 4.00 makes
    /// deserialization throw, and the default writes 4.00.
    /// </summary>
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSUFDestPICMSInter
    {
        [XmlEnum("4.00")]
        Item400,
        [XmlEnum("7.00")]
        Item700,
        [XmlEnum("12.00")]
        Item1200
    }
}
