using System.Xml.Serialization;

// ICMS groups of an NFCom 1.00 item (imposto), xsd.exe naming, with the members that the readers use.
namespace InvoiceOne.DI.Importers.Xmls.NFCom
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImposto
    {
        [XmlElement("ICMS00", typeof(TNFComInfNFComDetImpostoICMS00))]
        [XmlElement("ICMS20", typeof(TNFComInfNFComDetImpostoICMS20))]
        [XmlElement("ICMS40", typeof(TNFComInfNFComDetImpostoICMS40))]
        [XmlElement("ICMS51", typeof(TNFComInfNFComDetImpostoICMS51))]
        [XmlElement("ICMS90", typeof(TNFComInfNFComDetImpostoICMS90))]
        [XmlElement("ICMSSN", typeof(TNFComInfNFComDetImpostoICMSSN))]
        [XmlElement("ICMSUFDest", typeof(TNFComInfNFComDetImpostoICMSUFDest))]
        public object[] Items { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoICMS00
    {
        public TNFComInfNFComDetImpostoICMS00CST CST { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoICMS20
    {
        public TNFComInfNFComDetImpostoICMS20CST CST { get; set; }
        public string pRedBC { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoICMS40
    {
        public TNFComInfNFComDetImpostoICMS40CST CST { get; set; }
        public string vICMSDeson { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoICMS51
    {
        public TNFComInfNFComDetImpostoICMS51CST CST { get; set; }
        public string vICMSDeson { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoICMS90
    {
        public TNFComInfNFComDetImpostoICMS90CST CST { get; set; }
        public string vBC { get; set; }
        public string pICMS { get; set; }
        public string vICMS { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoICMSSN
    {
        public string CST { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetImpostoICMSUFDest
    {
        public string vICMSUFDest { get; set; }
        public string vICMSUFEmi { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComDetImpostoICMS00CST
    {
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
}
