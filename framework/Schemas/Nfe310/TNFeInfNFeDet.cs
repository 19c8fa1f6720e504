/*
 * Models one det entry: the prod data, the imposto block, an optional infAdProd note, and nItem as
 * an attribute. prod nests DI entries, each with its adi children, plus an Items list whose entry
 * types map to veicProd, med, arma, comb or nRECOPI. imposto is an ordered list of ICMS, IPI, II
 * and ISSQN groups. ICMS in turn wraps exactly one of seventeen situation classes, and each
 * class's CST or CSOSN enum lists only the codes it accepts. Every amount is a string written
 * exactly as assigned; no class here computes or checks any value.
 */
using System.Xml.Serialization;

namespace Nfe310
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDet
    {
        public TNFeInfNFeDetProd prod { get; set; }
        public TNFeInfNFeDetImposto imposto { get; set; }
        public string infAdProd { get; set; }
        /// <summary>
        /// nItem is written as an attribute of det, not a child element, and its text goes out
        /// unchanged.
        /// </summary>
        [XmlAttribute]
        public string nItem { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetProd
    {
        /// <summary>
        /// Each string in prod is left out when null and written as given otherwise. An empty
        /// string still produces an empty element.
        /// </summary>
        public string cProd { get; set; }
        public string cEAN { get; set; }
        public string cBarra { get; set; }
        public string xProd { get; set; }
        public string NCM { get; set; }
        public string CEST { get; set; }
        public string EXTIPI { get; set; }
        // a enumeração TCfop do leiaute 2.00 (mesmos códigos)
        public Nfe200.TCfop CFOP { get; set; }
        public string uCom { get; set; }
        public string qCom { get; set; }
        public string vUnCom { get; set; }
        public string vProd { get; set; }
        public string cEANTrib { get; set; }
        public string uTrib { get; set; }
        public string qTrib { get; set; }
        public string vUnTrib { get; set; }
        public string vFrete { get; set; }
        public string vSeg { get; set; }
        public string vDesc { get; set; }
        public string vOutro { get; set; }
        /// <summary>
        /// Each array entry is a separate DI element, written after vOutro because of declaration
        /// order.
        /// </summary>
        [XmlElement("DI")]
        public TNFeInfNFeDetProdDI[] DI { get; set; }
        public string xPed { get; set; }
        public string nItemPed { get; set; }
        /// <summary>
        /// Each entry's runtime type picks its element name: a TNFeInfNFeDetProdMed writes med, a
        /// plain string writes nRECOPI, and so on. The five types all differ, so no
        /// choice-identifier array is needed. Entries are written in array order.
        /// </summary>
        [XmlElement("veicProd", typeof(TNFeInfNFeDetProdVeicProd))]
        [XmlElement("med", typeof(TNFeInfNFeDetProdMed))]
        [XmlElement("arma", typeof(TNFeInfNFeDetProdArma))]
        [XmlElement("comb", typeof(TNFeInfNFeDetProdComb))]
        [XmlElement("nRECOPI", typeof(string))]
        public object[] Items { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetProdDI
    {
        public string nDI { get; set; }
        public string dDI { get; set; }
        public string xLocDesemb { get; set; }
        /// <summary>
        /// UFDesemb, tpViaTransp and tpIntermedio are value-type enums with no Specified flags, so
        /// every DI writes all three. An unset one writes its first member, such as 1 for
        /// tpViaTransp.
        /// </summary>
        public TUfEmi UFDesemb { get; set; }
        public string dDesemb { get; set; }
        public TNFeInfNFeDetProdDITpViaTransp tpViaTransp { get; set; }
        public TNFeInfNFeDetProdDITpIntermedio tpIntermedio { get; set; }
        public string CNPJ { get; set; }
        public string cExportador { get; set; }
        /// <summary>
        /// Additions are repeated adi children of their DI, in array order. A null array writes
        /// none.
        /// </summary>
        [XmlElement("adi")]
        public TNFeInfNFeDetProdDIAdi[] adi { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetProdDIAdi
    {
        public string nAdicao { get; set; }
        public string nSeqAdic { get; set; }
        public string cFabricante { get; set; }
        public string vDescDI { get; set; }
        public string nDraw { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetProdVeicProd
    {
        public string pesoL { get; set; }
        public string pesoB { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetProdMed
    {
        public string nLote { get; set; }
        public string qLote { get; set; }
        public string dFab { get; set; }
        public string dVal { get; set; }
        public string vPMC { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetProdArma
    {
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetProdComb
    {
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImposto
    {
        /// <summary>
        /// The four element types are distinct classes, so each entry's type picks ICMS, IPI, II or
        /// ISSQN. The array order is the order written, and duplicates are written as given.
        /// </summary>
        [XmlElement("ICMS", typeof(TNFeInfNFeDetImpostoICMS))]
        [XmlElement("IPI", typeof(TIpi))]
        [XmlElement("II", typeof(TNFeInfNFeDetImpostoII))]
        [XmlElement("ISSQN", typeof(TNFeInfNFeDetImpostoISSQN))]
        public object[] Items { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMS
    {
        /// <summary>
        /// Item holds one situation object, and its class picks the child element name: for
        /// example, a TNFeInfNFeDetImpostoICMSICMS40 writes ICMS40. With a null Item, the ICMS
        /// element is written empty.
        /// </summary>
        [XmlElement("ICMS00", typeof(TNFeInfNFeDetImpostoICMSICMS00))]
        [XmlElement("ICMS10", typeof(TNFeInfNFeDetImpostoICMSICMS10))]
        [XmlElement("ICMS20", typeof(TNFeInfNFeDetImpostoICMSICMS20))]
        [XmlElement("ICMS30", typeof(TNFeInfNFeDetImpostoICMSICMS30))]
        [XmlElement("ICMS40", typeof(TNFeInfNFeDetImpostoICMSICMS40))]
        [XmlElement("ICMS51", typeof(TNFeInfNFeDetImpostoICMSICMS51))]
        [XmlElement("ICMS60", typeof(TNFeInfNFeDetImpostoICMSICMS60))]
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
        public object Item { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS00
    {
        /// <summary>
        /// orig and CST are value-type enums and are always written. This CST enum has only 00, so
        /// a new object already carries its single valid code.
        /// </summary>
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS00CST CST { get; set; }
        /// <summary>
        /// These amounts go out as the exact text assigned. Nothing here derives vICMS from vBC and
        /// pICMS, so keeping them consistent is up to whoever fills them.
        /// </summary>
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS10
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS10CST CST { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        /// <summary>
        /// The ST fields follow the fields before them in declaration order, which is also their
        /// element order on output.
        /// </summary>
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS20
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS20CST CST { get; set; }
        public string pRedBC { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        /// <summary>
        /// vICMSDeson is declared last, so it is written after vICMS, and it is left out when null.
        /// </summary>
        public string vICMSDeson { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS30
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS30CST CST { get; set; }
        /// <summary>
        /// This class has no vBC, pICMS or vICMS, only the ST fields and vICMSDeson.
        /// </summary>
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vICMSDeson { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS40
    {
        public Torig orig { get; set; }
        /// <summary>
        /// One class covers three codes. Its enum defaults to 40, so 41 or 50 must be set
        /// explicitly.
        /// </summary>
        public TNFeInfNFeDetImpostoICMSICMS40CST CST { get; set; }
        public string vICMSDeson { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS51
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS51CST CST { get; set; }
        public string pRedBC { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS60
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS60CST CST { get; set; }
        /// <summary>
        /// vBCSTRet and vICMSSTRet are the only amounts here, the same pair used by ICMSST and
        /// ICMSSN500.
        /// </summary>
        public string vBCSTRet { get; set; }
        public string vICMSSTRet { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS70
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS70CST CST { get; set; }
        /// <summary>
        /// pRedBC comes before vBC here, as in ICMS20 and ICMS51.
        /// </summary>
        public string pRedBC { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vICMSDeson { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMS90
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMS90CST CST { get; set; }
        /// <summary>
        /// Here vBC comes before pRedBC, the reverse of ICMS20, ICMS51 and ICMS70. Property order
        /// is element order, so keep each class's own sequence when editing.
        /// </summary>
        public string vBC { get; set; }
        public string pRedBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string vICMSDeson { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSPart
    {
        public Torig orig { get; set; }
        /// <summary>
        /// The CST accepts 10 or 90 and defaults to 10, so 90 must be set explicitly.
        /// </summary>
        public TNFeInfNFeDetImpostoICMSICMSPartCST CST { get; set; }
        public string vBC { get; set; }
        public string pRedBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSST
    {
        public Torig orig { get; set; }
        /// <summary>
        /// This enum allows only 41, so a new instance is already at its single code.
        /// </summary>
        public TNFeInfNFeDetImpostoICMSICMSSTCST CST { get; set; }
        public string vBCSTRet { get; set; }
        public string vICMSSTRet { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSSN101
    {
        public Torig orig { get; set; }
        /// <summary>
        /// The ICMSSN classes carry a CSOSN enum instead of CST. Like CST, it is a value type and
        /// is always written.
        /// </summary>
        public TNFeInfNFeDetImpostoICMSICMSSN101CSOSN CSOSN { get; set; }
        public string pCredSN { get; set; }
        public string vCredICMSSN { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSSN102
    {
        public Torig orig { get; set; }
        /// <summary>
        /// One class covers four codes: 102, 103, 300 and 400. A new instance writes 102.
        /// </summary>
        public TNFeInfNFeDetImpostoICMSICMSSN102CSOSN CSOSN { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSSN201
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSSN201CSOSN CSOSN { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string pCredSN { get; set; }
        public string vCredICMSSN { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSSN202
    {
        public Torig orig { get; set; }
        /// <summary>
        /// Covers 202 and 203. The default is 202.
        /// </summary>
        public TNFeInfNFeDetImpostoICMSICMSSN202CSOSN CSOSN { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSSN500
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSSN500CSOSN CSOSN { get; set; }
        public string vBCSTRet { get; set; }
        public string vICMSSTRet { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoICMSICMSSN900
    {
        public Torig orig { get; set; }
        public TNFeInfNFeDetImpostoICMSICMSSN900CSOSN CSOSN { get; set; }
        /// <summary>
        /// Like ICMS90 and ICMSPart, this class lists vBC before pRedBC. It also adds pCredSN and
        /// vCredICMSSN at the end.
        /// </summary>
        public string vBC { get; set; }
        public string pRedBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string pMVAST { get; set; }
        public string pRedBCST { get; set; }
        public string vBCST { get; set; }
        public string pICMSST { get; set; }
        public string vICMSST { get; set; }
        public string pCredSN { get; set; }
        public string vCredICMSSN { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoII
    {
        public string vBC { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDetImpostoISSQN
    {
        public string vBC { get; set; }
        public string vOutro { get; set; }
        public string cMun { get; set; }
        /// <summary>
        /// cPais here is a plain string, unlike the enum-typed country codes in the address
        /// classes, so any text is written unchanged.
        /// </summary>
        public string cPais { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetProdDITpViaTransp
    {
        /// <summary>
        /// Codes 1 to 12 map to Item1 through Item12. Any other value fails deserialization.
        /// </summary>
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
        Item12
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetProdDITpIntermedio
    {
        /// <summary>
        /// Only codes 1, 2 and 3 exist. The default member writes 1.
        /// </summary>
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS00CST
    {
        [XmlEnum("00")]
        Item00
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS10CST
    {
        [XmlEnum("10")]
        Item10
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS20CST
    {
        [XmlEnum("20")]
        Item20
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS30CST
    {
        [XmlEnum("30")]
        Item30
    }

    /// <summary>
    /// Three codes share one enum because the ICMS40 class handles all three.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS40CST
    {
        [XmlEnum("40")]
        Item40,
        [XmlEnum("41")]
        Item41,
        [XmlEnum("50")]
        Item50
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS51CST
    {
        [XmlEnum("51")]
        Item51
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS60CST
    {
        [XmlEnum("60")]
        Item60
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS70CST
    {
        [XmlEnum("70")]
        Item70
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMS90CST
    {
        [XmlEnum("90")]
        Item90
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSPartCST
    {
        /// <summary>
        /// ICMSPart is the only situation class besides ICMS10 and ICMS90 whose enum allows 10 or
        /// 90.
        /// </summary>
        [XmlEnum("10")]
        Item10,
        [XmlEnum("90")]
        Item90
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSTCST
    {
        [XmlEnum("41")]
        Item41
    }

    /// <summary>
    /// CSOSN codes have three digits, which XmlEnum keeps as exact text behind the Item prefix.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSN101CSOSN
    {
        [XmlEnum("101")]
        Item101
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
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

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSN201CSOSN
    {
        [XmlEnum("201")]
        Item201
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSN202CSOSN
    {
        [XmlEnum("202")]
        Item202,
        [XmlEnum("203")]
        Item203
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSN500CSOSN
    {
        [XmlEnum("500")]
        Item500
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeDetImpostoICMSICMSSN900CSOSN
    {
        [XmlEnum("900")]
        Item900
    }
}
