/*
 * XmlSerializer model of a national NFS-e. The NFSe root holds infNFSe, with the issuer emit, the
 * computed valores and the embedded DPS. Its infDPS carries emission data, provider regime, taker
 * toma, service serv and the declared valores with their tax detail. Every type sits in the nfse
 * namespace, so only elements in that namespace bind. Amounts and dates stay strings for
 * NacionalMapper to parse. Enums cover the coded fields, and XmlChoiceIdentifier pairs handle
 * elements that may appear under either of two names.
 */
using System.Xml.Serialization;

// Classes do leiaute da NFS-e nacional (NFSe_v1.00.xsd, tiposComplexos_v1.00.xsd), nomes do xsd.exe,
// com os membros que os leitores usam.
namespace InvoiceOne.DI.Importers.Xmls.NFSe.Nacional
{
    /// <summary>
    /// A root NFSe outside this namespace is rejected by the serializer rather than read as an
    /// empty TCNFSe.
    /// </summary>
    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    [XmlRoot("NFSe", Namespace = "http://www.sped.fazenda.gov.br/nfse", IsNullable = false)]
    public class TCNFSe
    {
        public TCInfNFSe infNFSe { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCInfNFSe
    {
        /// <summary>
        /// xLocEmi feeds CidadePrestador in NacionalMapper.
        /// </summary>
        public string xLocEmi { get; set; }
        public string nNFSe { get; set; }
        public string cLocIncid { get; set; }
        public string dhProc { get; set; }
        public TCEmitente emit { get; set; }
        /// <summary>
        /// These valores, read by NacionalItem for pAliqAplic and vISSQN, are a different type from
        /// the DPS's TCInfoValores.
        /// </summary>
        public TCValoresNFSe valores { get; set; }
        public TCDPS DPS { get; set; }
        /// <summary>
        /// NacionalMapper derives ChaveNfse from this attribute.
        /// </summary>
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCEmitente
    {
        /// <summary>
        /// Either CNPJ or CPF fills Item, and ItemElementName records which; NacionalMapper reads
        /// only Item.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
        public string IM { get; set; }
        public string xNome { get; set; }
        public string xFant { get; set; }
        /// <summary>
        /// Optional; NacionalMapper substitutes an empty TCEnderNac when it is absent.
        /// </summary>
        public TCEnderNac enderNac { get; set; }
        public string fone { get; set; }
        public string email { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCEnderNac
    {
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        public string cMun { get; set; }
        /// <summary>
        /// Non-nullable enum: a missing UF element leaves the default AC, which NacionalMapper
        /// avoids only by testing enderNac.
        /// </summary>
        public TSUF UF { get; set; }
        public string CEP { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCValoresNFSe
    {
        /// <summary>
        /// All five amounts stay strings; NacionalItem parses pAliqAplic and vISSQN, and
        /// NacionalMapper reads none of the others.
        /// </summary>
        public string vBC { get; set; }
        public string pAliqAplic { get; set; }
        public string vISSQN { get; set; }
        public string vTotalRet { get; set; }
        public string vLiq { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCDPS
    {
        public TCInfDPS infDPS { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCInfDPS
    {
        public TSTipoAmbiente tpAmb { get; set; }
        /// <summary>
        /// Kept as text; NacionalMapper converts it with To&lt;DateTime&gt; unless a date was
        /// assigned.
        /// </summary>
        public string dhEmi { get; set; }
        public string serie { get; set; }
        public string nDPS { get; set; }
        public string dCompet { get; set; }
        /// <summary>
        /// prest contributes only regTrib; the other issuer data come from infNFSe/emit.
        /// </summary>
        public TCInfoPrestador prest { get; set; }
        public TCInfoPessoa toma { get; set; }
        public TCServ serv { get; set; }
        public TCInfoValores valores { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    // tomador (toma): endereço nacional em end/endNac (cMun, CEP)
    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCInfoPessoa
    {
        /// <summary>
        /// CNPJ and CPF are separate plain elements here, not a choice as in TCEmitente;
        /// NacionalMapper prefers CNPJ and uses its presence to pick "J" or "F".
        /// </summary>
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public string IM { get; set; }
        public string xNome { get; set; }
        public TCEndereco end { get; set; }
        public string fone { get; set; }
        public string email { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCEndereco
    {
        /// <summary>
        /// endNac reuses TCEnderNac, but for the taker NacionalMapper reads only its CEP and cMun;
        /// the street fields come from this type.
        /// </summary>
        public TCEnderNac endNac { get; set; }
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCInfoPrestador
    {
        public TCRegTrib regTrib { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCRegTrib
    {
        /// <summary>
        /// Non-nullable: a regTrib without opSimpNac leaves Item1, which cannot be told apart from
        /// an explicit "1".
        /// </summary>
        public TSOpSimpNac opSimpNac { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCServ
    {
        public TCLocPrest locPrest { get; set; }
        public TCCServ cServ { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCLocPrest
    {
        /// <summary>
        /// Holds cLocPrestacao or cPaisPrestacao, with ItemElementName recording which;
        /// LocalPrestacao returns the value without that distinction.
        /// </summary>
        [XmlElement("cLocPrestacao", typeof(string))]
        [XmlElement("cPaisPrestacao", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType1 ItemElementName { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCCServ
    {
        /// <summary>
        /// NacionalItem uses cTribNac as the service code; cTribMun is carried alongside.
        /// </summary>
        public string cTribNac { get; set; }
        public string cTribMun { get; set; }
        public string xDescServ { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCInfoValores
    {
        public TCVServPrest vServPrest { get; set; }
        /// <summary>
        /// NacionalMapper reads only vDescIncond from this block.
        /// </summary>
        public TCVDescCondIncond vDescCondIncond { get; set; }
        public TCInfoDedRed vDedRed { get; set; }
        public TCInfoTributacao trib { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCVServPrest
    {
        public string vReceb { get; set; }
        public string vServ { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCVDescCondIncond
    {
        public string vDescIncond { get; set; }
        public string vDescCond { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCInfoDedRed
    {
        /// <summary>
        /// Both choices are typed as string, so Item holds a string for either name, and only
        /// ItemElementName tells pDR from vDR.
        /// </summary>
        [XmlElement("pDR", typeof(string))]
        [XmlElement("vDR", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType2 ItemElementName { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCInfoTributacao
    {
        public TCTribMunicipal tribMun { get; set; }
        public TCTribFederal tribFed { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCTribMunicipal
    {
        public TSTribISSQN tribISSQN { get; set; }
        /// <summary>
        /// NacionalItem treats any value but Item1 as withheld ISS; a missing element also leaves
        /// Item1, so it then counts as not withheld.
        /// </summary>
        public TSTipoRetISSQN tpRetISSQN { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCTribFederal
    {
        /// <summary>
        /// Optional; when it is absent NacionalMapper reports PIS and COFINS as 0.
        /// </summary>
        public TCTribOutrosPisCofins piscofins { get; set; }
        public string vRetCP { get; set; }
        public string vRetIRRF { get; set; }
        public string vRetCSLL { get; set; }
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse")]
    public class TCTribOutrosPisCofins
    {
        public string vPis { get; set; }
        public string vCofins { get; set; }
        public TSTipoRetPISCofins tpRetPisCofins { get; set; }
    }
}
