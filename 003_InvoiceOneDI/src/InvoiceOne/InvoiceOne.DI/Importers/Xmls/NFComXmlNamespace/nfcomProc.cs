using System.Xml.Serialization;

// Classes of the NFCom 1.00 layout (procNFCom_v1.00.xsd, nfcomTiposBasico_v1.00.xsd), xsd.exe naming,
// with the members that the readers use.
namespace InvoiceOne.DI.Importers.Xmls.NFCom
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    [XmlRoot("nfcomProc", Namespace = "http://www.portalfiscal.inf.br/nfcom", IsNullable = false)]
    public class nfcomProc
    {
        public TNFCom NFCom { get; set; }
        public TProtNFCom protNFCom { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFCom
    {
        public TNFComInfNFCom infNFCom { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFCom
    {
        public TNFComInfNFComIde ide { get; set; }
        public TNFComInfNFComEmit emit { get; set; }
        public TNFComInfNFComDest dest { get; set; }
        [XmlElement("det")]
        public TNFComInfNFComDet[] det { get; set; }
        public TNFComInfNFComTotal total { get; set; }
        public TNFComInfNFComInfAdic infAdic { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComIde
    {
        public TAmb tpAmb { get; set; }
        public TMod mod { get; set; }
        public string serie { get; set; }
        public string nNF { get; set; }
        public string dhEmi { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComEmit
    {
        public string CNPJ { get; set; }
        public string IE { get; set; }
        public string xNome { get; set; }
        public string xFant { get; set; }
        public TEnderEmiNFCom enderEmit { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDest
    {
        public string xNome { get; set; }
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlElement("idOutros", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
        public string IE { get; set; }
        public TEnderecoNFCom enderDest { get; set; }
    }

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
    }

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
        public string infAdProd { get; set; }
        [XmlAttribute]
        public string nItem { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComDetProd
    {
        public string cProd { get; set; }
        public string xProd { get; set; }
        public string CFOP { get; set; }
        public TNFComInfNFComDetProdUMed uMed { get; set; }
        public string qFaturada { get; set; }
        public string vItem { get; set; }
        public string vDesc { get; set; }
        public string vOutro { get; set; }
        public string vProd { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComDetProdUMed
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComTotal
    {
        public string vNF { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TNFComInfNFComInfAdic
    {
        public string infAdFisco { get; set; }
        [XmlElement("infCpl")]
        public string[] infCpl { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TProtNFCom
    {
        public TProtNFComInfProt infProt { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public class TProtNFComInfProt
    {
        public TAmb tpAmb { get; set; }
        public string chNFCom { get; set; }
        public string dhRecbto { get; set; }
        public string nProt { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TAmb
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TMod
    {
        [XmlEnum("62")]
        Item62
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfcom", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        CNPJ,
        CPF,
        idOutros
    }
}
