/*
 * Maps the per-item tax group of an NFCom document onto classes that XmlSerializer can read and
 * write. The ICMS part is a choice of differently named elements collected in Items, and the
 * runtime type of each entry tells which element it came from or will produce. PIS, COFINS, FUST,
 * FUNTTEL and retained taxes are fixed child elements. Amounts and rates are kept as strings so
 * their text passes through unchanged. Code fields use enums whose XmlEnum values fix which codes
 * the serializer accepts.
 */
using System.Xml.Serialization;

// Impostos de um item da NFCom 1.00 (imposto), nomes do xsd.exe, com os membros que os leitores usam, na ordem do leiaute.
namespace InvoiceOne.DI.Importers.Xmls.NFCom
{
    /// <summary>
    /// AnonymousType means no named schema type is produced for this class; Namespace places its
    /// child elements in the NFCom namespace.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImposto
    {
        /// <summary>
        /// Each XmlElement attribute pairs one element name with one type. On reading, an ICMS20
        /// element becomes a TNFComInfNFComDetImpostoICMS20 entry, and on writing an entry of that
        /// class becomes ICMS20. Callers test each entry's type to find which ICMS case applies; an
        /// indSemCST entry is a boxed enum value, not a class.
        /// </summary>
        [XmlElement("ICMS00", typeof(TNFComInfNFComDetImpostoICMS00))]
        [XmlElement("ICMS20", typeof(TNFComInfNFComDetImpostoICMS20))]
        [XmlElement("ICMS40", typeof(TNFComInfNFComDetImpostoICMS40))]
        [XmlElement("ICMS51", typeof(TNFComInfNFComDetImpostoICMS51))]
        [XmlElement("ICMS90", typeof(TNFComInfNFComDetImpostoICMS90))]
        [XmlElement("ICMSSN", typeof(TNFComInfNFComDetImpostoICMSSN))]
        [XmlElement("ICMSUFDest", typeof(TNFComInfNFComDetImpostoICMSUFDest))]
        [XmlElement("indSemCST", typeof(TNFComInfNFComDetImpostoIndSemCST))]
        public object[] Items { get; set; }
        /// <summary>
        /// Unlike the ICMS choice, these are fixed element names; each stays null when its element
        /// is absent from the XML.
        /// </summary>
        public TNFComInfNFComDetImpostoPIS PIS { get; set; }
        public TNFComInfNFComDetImpostoCOFINS COFINS { get; set; }
        public TNFComInfNFComDetImpostoFUST FUST { get; set; }
        public TNFComInfNFComDetImpostoFUNTTEL FUNTTEL { get; set; }
        public TNFComInfNFComDetImpostoRetTrib retTrib { get; set; }
    }

    /// <summary>
    /// Element names equal the property names because no XmlElement attribute renames them.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoICMS00
    {
        /// <summary>
        /// Because Item00 is the enum's only member and has value 0, a new ICMS00 object already
        /// writes CST 00 without any assignment.
        /// </summary>
        public TNFComInfNFComDetImpostoICMS00CST CST { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string pFCP { get; set; }
        public string vFCP { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoICMS20
    {
        public TNFComInfNFComDetImpostoICMS20CST CST { get; set; }
        /// <summary>
        /// Compared with ICMS00, this group adds pRedBC ahead of vBC, plus vICMSDeson and cBenef.
        /// </summary>
        public string pRedBC { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string vICMSDeson { get; set; }
        public string cBenef { get; set; }
        public string pFCP { get; set; }
        public string vFCP { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoICMS40
    {
        /// <summary>
        /// One class covers two codes, 40 and 41; read the enum value to tell them apart.
        /// </summary>
        public TNFComInfNFComDetImpostoICMS40CST CST { get; set; }
        public string vICMSDeson { get; set; }
        public string cBenef { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoICMS51
    {
        public TNFComInfNFComDetImpostoICMS51CST CST { get; set; }
        public string vICMSDeson { get; set; }
        public string cBenef { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoICMS90
    {
        public TNFComInfNFComDetImpostoICMS90CST CST { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
        public string vICMSDeson { get; set; }
        public string cBenef { get; set; }
        public string pFCP { get; set; }
        public string vFCP { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoICMSSN
    {
        /// <summary>
        /// CST in this group is a plain string, so any text is accepted here, while indSN goes
        /// through an enum with a single allowed value.
        /// </summary>
        public string CST { get; set; }
        public TNFComInfNFComDetImpostoICMSSNIndSN indSN { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoICMSUFDest
    {
        /// <summary>
        /// Every value, including cUFDest, is kept as text; converting it is left to readers.
        /// </summary>
        public string cUFDest { get; set; }
        public string vBCUFDest { get; set; }
        public string pFCPUFDest { get; set; }
        public string pICMSUFDest { get; set; }
        public string vFCPUFDest { get; set; }
        public string vICMSUFDest { get; set; }
        public string vICMSUFEmi { get; set; }
        public string cBenefUFDest { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoPIS
    {
        public TNFComInfNFComDetImpostoPISCST CST { get; set; }
        public string vBC { get; set; }
        public string pPIS { get; set; }
        public string vPIS { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoCOFINS
    {
        public TNFComInfNFComDetImpostoCOFINSCST CST { get; set; }
        public string vBC { get; set; }
        public string pCOFINS { get; set; }
        public string vCOFINS { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoFUST
    {
        /// <summary>
        /// FUST and FUNTTEL carry no CST, only base, rate and value.
        /// </summary>
        public string vBC { get; set; }
        public string pFUST { get; set; }
        public string vFUST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoFUNTTEL
    {
        public string vBC { get; set; }
        public string pFUNTTEL { get; set; }
        public string vFUNTTEL { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoRetTrib
    {
        /// <summary>
        /// Retained amounts as text; vBCIRRF appears here per item but has no counterpart in the
        /// invoice totals group.
        /// </summary>
        public string vRetPIS { get; set; }
        public string vRetCofins { get; set; }
        public string vRetCSLL { get; set; }
        public string vBCIRRF { get; set; }
        public string vIRRF { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComDetImpostoICMS00CST
    {
        /// <summary>
        /// Item00 is the C# name for the text 00, since an identifier cannot start with a digit;
        /// reading any other CST text for this case makes XmlSerializer throw.
        /// </summary>
        [XmlEnum("00")]
        Item00
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComDetImpostoICMS20CST
    {
        [XmlEnum("20")]
        Item20
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComDetImpostoICMS40CST
    {
        /// <summary>
        /// Two members map 40 and 41, with underlying values 0 and 1 from their order, so an
        /// unassigned CST writes 40.
        /// </summary>
        [XmlEnum("40")]
        Item40,
        [XmlEnum("41")]
        Item41
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComDetImpostoICMS51CST
    {
        [XmlEnum("51")]
        Item51
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComDetImpostoICMS90CST
    {
        [XmlEnum("90")]
        Item90
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComDetImpostoICMSSNIndSN
    {
        /// <summary>
        /// The only member, Item1, has value 0, which is also the enum default, so an unset indSN
        /// is written as 1.
        /// </summary>
        [XmlEnum("1")]
        Item1
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComDetImpostoIndSemCST
    {
        /// <summary>
        /// Used as a choice entry in Items: the value is boxed into the object array, and its
        /// presence alone selects the indSemCST element.
        /// </summary>
        [XmlEnum("1")]
        Item1
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComDetImpostoPISCST
    {
        /// <summary>
        /// Seven allowed codes; the C# default is Item01, so a PIS group whose CST was never
        /// assigned is written with 01.
        /// </summary>
        [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("06")] Item06, [XmlEnum("07")] Item07,
        [XmlEnum("08")] Item08, [XmlEnum("09")] Item09, [XmlEnum("49")] Item49
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComDetImpostoCOFINSCST
    {
        /// <summary>
        /// The same codes in the same order as the PIS enum, so a code has the same underlying
        /// value in both; for example, 49 is 6 in each.
        /// </summary>
        [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("06")] Item06, [XmlEnum("07")] Item07,
        [XmlEnum("08")] Item08, [XmlEnum("09")] Item09, [XmlEnum("49")] Item49
    }
}
