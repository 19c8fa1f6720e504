/*
 * Reads an NFS-e in the national layout, where the nfse namespace root holds infNFSe and the DPS
 * inside it. IXmlNfse consumers see it as flat header, issuer, recipient and tax fields, plus one
 * service item. The caller stores the raw text in XmlString, may check it with IsValidXml, and
 * then must call Deserializer before reading any mapped property, because every getter goes
 * through _nfse. Missing optional groups are replaced by empty objects, or by "0" before decimal
 * parsing. Setters other than XmlString and DataNfse discard their value.
 */
using System;
using System.Xml;
using TaxOne.Sefaz;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls.NFSe.Nacional
{
    // Leitor da NFS-e do padrão nacional (ADN: <NFSe xmlns="http://www.sped.fazenda.gov.br/nfse"><infNFSe>...<DPS>).
    public class NacionalMapper : IXmlNfse
    {
        /// <summary>
        /// One shared logger for all instances, named after the class.
        /// </summary>
        public static readonly ILog Log = LogFactory.GetLog("NacionalMapper");

        /// <summary>
        /// Stays null until Deserializer runs. Any getter that reads InfNfse or InfDps before then
        /// throws NullReferenceException.
        /// </summary>
        private TCNFSe _nfse;
        private string _xmlString;
        /// <summary>
        /// Holds a date assigned through DataNfse. While it is null, the date comes from the DPS
        /// emission timestamp.
        /// </summary>
        private DateTime? _dataNfse;

        private TCInfNFSe InfNfse => _nfse.infNFSe;
        /// <summary>
        /// Goes through DPS and infDPS with no null checks. Both are treated as present in any
        /// NFS-e that reaches this mapper.
        /// </summary>
        private TCInfDPS InfDps => _nfse.infNFSe.DPS.infDPS;
        /// <summary>
        /// These wrappers swap a missing group for an empty instance, so the getters below only
        /// need ?? on the individual leaf fields.
        /// </summary>
        private TCEmitente Emit => _nfse.infNFSe.emit ?? new TCEmitente();
        private TCEnderNac EnderPrestador => Emit.enderNac ?? new TCEnderNac();
        private TCInfoPessoa Toma => InfDps.toma ?? new TCInfoPessoa();
        private TCEndereco EnderTomador => Toma.end ?? new TCEndereco();
        /// <summary>
        /// The federal tax group sits three optional levels deep under valores/trib/tribFed. A gap
        /// at any level gives an empty TCTribFederal, and the withholding fields then parse as
        /// zero.
        /// </summary>
        private TCTribFederal TribFed => InfDps.valores?.trib?.tribFed ?? new TCTribFederal();

        public XmlTypeEnum XmlType => XmlTypeEnum.NfSe;
        public string RootTag => "NFSe";

        public string XmlString
        {
            get => _xmlString;
            // The value passes through ConvertNullCharacterToEmpty before it is stored, so
            // IsValidXml and Deserializer both work on the converted text.
            set => _xmlString = value.ConvertNullCharacterToEmpty();
        }

        public string SubStr { get => string.Empty; set { } }

        // Id = "NFS" + 50 posições da chave
        public string ChaveNfse { get => (InfNfse.Id ?? string.Empty).Replace("NFS", string.Empty); set { } }
        public string NumeroNfse { get => InfNfse.nNFSe; set { } }
        public string SerieNfse { get => InfDps.serie ?? string.Empty; set { } }
        /// <summary>
        /// An assigned value takes precedence. Otherwise dhEmi is converted with To&lt;DateTime&gt;
        /// on every read.
        /// </summary>
        public DateTime DataNfse { get => _dataNfse ?? InfDps.dhEmi.To<DateTime>(); set => _dataNfse = value; }
        public string HoraNfse { get => string.Empty; set { } }
        public string LocalPrestacao { get => InfDps.serv?.locPrest?.Item ?? string.Empty; set { } }
        public string Observacao { get => string.Empty; set { } }

        /// <summary>
        /// vServPrest and vServ are required here: there is no fallback, so a missing value group
        /// throws. ValorRps reuses this number.
        /// </summary>
        public decimal ValorTotal { get => InfDps.valores.vServPrest.vServ.ParseDecimalXml(); set { } }
        public decimal ValorRps { get => ValorTotal; set { } }
        /// <summary>
        /// Only the unconditional discount is mapped. When the group is absent, "0" is parsed,
        /// giving 0.
        /// </summary>
        public decimal ValorDesconto { get => (InfDps.valores.vDescCondIncond?.vDescIncond ?? "0").ParseDecimalXml(); set { } }
        public decimal ValorIr { get => (TribFed.vRetIRRF ?? "0").ParseDecimalXml(); set { } }
        public decimal ValorInss { get => (TribFed.vRetCP ?? "0").ParseDecimalXml(); set { } }
        public decimal ValorCsll { get => (TribFed.vRetCSLL ?? "0").ParseDecimalXml(); set { } }
        public decimal ValorPis { get => (TribFed.piscofins?.vPis ?? "0").ParseDecimalXml(); set { } }
        public decimal ValorCofins { get => (TribFed.piscofins?.vCofins ?? "0").ParseDecimalXml(); set { } }
        public decimal ValorContribuicaoSocial { get => decimal.Zero; set { } }
        public decimal ValorReembolsado { get => decimal.Zero; set { } }

        // Prestador (emit)
        public string CpfCnpjPrestador { get => Emit.Item; set { } }
        public string IePrestador { get => string.Empty; set { } }
        public string InscricaoMunicipalPrestador { get => Emit.IM ?? string.Empty; set { } }
        public string RazaoSocialPrestador { get => Emit.xNome; set { } }
        public string NomeFantasiaPrestador { get => Emit.xFant ?? Emit.xNome; set { } }
        public string TelefonePrestador { get => Emit.fone ?? string.Empty; set { } }
        public string LogradouroPrestador { get => EnderPrestador.xLgr ?? string.Empty; set { } }
        public string NumeroRuaPrestador { get => EnderPrestador.nro ?? string.Empty; set { } }
        public string ComplementoPrestador { get => EnderPrestador.xCpl ?? string.Empty; set { } }
        public string BairroPrestador { get => EnderPrestador.xBairro ?? string.Empty; set { } }
        public string CepPrestador { get => EnderPrestador.CEP ?? string.Empty; set { } }
        public string CodigoIbgePrestador { get => EnderPrestador.cMun ?? string.Empty; set { } }
        public string CidadePrestador { get => InfNfse.xLocEmi ?? string.Empty; set { } }
        /// <summary>
        /// The raw enderNac is checked rather than EnderPrestador, because the wrapper would return
        /// a fresh empty address whose UF would still print a value.
        /// </summary>
        public string UfPrestador { get => Emit.enderNac == null ? string.Empty : EnderPrestador.UF.ToString(); set { } }
        public string PaisPrestador { get => string.Empty; set { } }
        /// <summary>
        /// Empty when prest or regTrib is missing. Otherwise the opSimpNac enum is rendered by
        /// ParseEnumToString.
        /// </summary>
        public string SimplesNacionalPrestador { get => InfDps.prest?.regTrib == null ? string.Empty : InfDps.prest.regTrib.opSimpNac.ParseEnumToString(); set { } }

        // Tomador (DPS/toma)
        public string TipoIdentificacaoTomador { get => string.IsNullOrEmpty(Toma.CNPJ) ? "F" : "J"; set { } }
        /// <summary>
        /// CNPJ wins when both are present. CPF is used only when CNPJ is null.
        /// </summary>
        public string CpfCnpjTomador { get => Toma.CNPJ ?? Toma.CPF ?? string.Empty; set { } }
        public string IeTomador { get => string.Empty; set { } }
        public string InscricaoMunicipalTomador { get => Toma.IM ?? string.Empty; set { } }
        public string RazaoSocialTomador { get => Toma.xNome ?? string.Empty; set { } }
        /// <summary>
        /// The layout gives the recipient one name, so the trade name repeats the corporate name.
        /// </summary>
        public string NomeFantasiaTomador { get => Toma.xNome ?? string.Empty; set { } }
        public string LogradouroTomador { get => EnderTomador.xLgr ?? string.Empty; set { } }
        public string NumeroRuaTomador { get => EnderTomador.nro ?? string.Empty; set { } }
        public string LougradoroNumeroTomador { get => NumeroRuaTomador; set { } }
        public string ComplementoTomador { get => EnderTomador.xCpl ?? string.Empty; set { } }
        public string BairroTomador { get => EnderTomador.xBairro ?? string.Empty; set { } }
        /// <summary>
        /// CEP and municipality code come only from the national address block endNac. A recipient
        /// address without endNac yields empty strings.
        /// </summary>
        public string CepTomador { get => EnderTomador.endNac?.CEP ?? string.Empty; set { } }
        public string CodigoIbgeTomador { get => EnderTomador.endNac?.cMun ?? string.Empty; set { } }
        public string CidadeTomador { get => string.Empty; set { } }
        public string UfTomador { get => string.Empty; set { } }
        public string EmailTomador { get => Toma.email ?? string.Empty; set { } }
        public string TelefoneComercialTomador { get => Toma.fone ?? string.Empty; set { } }
        public string TelefoneResidencialTomador { get => string.Empty; set { } }
        public string DddComercialTomador { get => string.Empty; set { } }
        public string DddResidencialTomador { get => string.Empty; set { } }
        public string DddFaxTomador { get => string.Empty; set { } }
        public string FaxTomador { get => string.Empty; set { } }
        public string PontoReferenciaTomador { get => string.Empty; set { } }
        public string SimplesNacionalTomador { get => string.Empty; set { } }

        /// <summary>
        /// Builds a new one-element array on every read, wrapping InfNfse. Reading it before
        /// Deserializer throws, inside the NacionalItem constructor.
        /// </summary>
        public IXmlItem[] Items { get => new IXmlItem[] { new NacionalItem(InfNfse) }; set { } }

        /// <summary>
        /// Replaces _nfse with a freshly deserialized object from the current XmlString. Values
        /// read earlier are not updated, except the date held in _dataNfse.
        /// </summary>
        public void Deserializer()
        {
            Log.DebugFormat("[INICIO] DESERIALIZANDO {0}", this);
            _nfse = SerializacaoDeXml.XmlStringParaClasse<TCNFSe>(XmlString);
            Log.DebugFormat("[FIM] DESERIALIZANDO {0}", this);
        }

        /// <summary>
        /// Returns true only when the text parses as XML and contains at least one infNFSe and one
        /// DPS element. It does not check the namespace, so a document from another layout with
        /// these names also passes.
        /// </summary>
        public bool IsValidXml()
        {
            try
            {
                var xDoc = new XmlDocument();
                xDoc.LoadXml(XmlString);
                // GetElementsByTagName matches the qualified name, so elements written with a
                // prefix such as ns:DPS are not counted.
                return xDoc.GetElementsByTagName("infNFSe").Count > 0 && xDoc.GetElementsByTagName("DPS").Count > 0;
            }
            catch (Exception ex)
            {
                // Any parse error is logged, first with the full XML text at Info and then at
                // Fatal with the exception. It is reported as false rather than rethrown.
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal("Erro: " + ex.Message, ex);
                return false;
            }
        }

        public string ObterXml()
        {
            return XmlString;
        }
    }

    // O serviço único da DPS nacional (serv/cServ e valores).
    public class NacionalItem : IXmlItem
    {
        /// <summary>
        /// The NFS-e level values such as rate, base and ISS, as computed by the issuing system.
        /// </summary>
        private readonly TCInfNFSe _inf;
        /// <summary>
        /// Taken once in the constructor, so a NacionalItem reflects the DPS as it was when the
        /// item was created.
        /// </summary>
        private readonly TCInfDPS _dps;

        public NacionalItem(TCInfNFSe inf)
        {
            _inf = inf;
            _dps = inf.DPS.infDPS;
        }

        /// <summary>
        /// Withholding is assumed only when the municipal tax group exists and tpRetISSQN differs
        /// from Item1. A missing tribMun means not withheld.
        /// </summary>
        private bool IssRetido => _dps.valores?.trib?.tribMun != null && _dps.valores.trib.tribMun.tpRetISSQN != TSTipoRetISSQN.Item1;

        /// <summary>
        /// The rate comes from the NFS-e values rather than the DPS, and is 0 when that group is
        /// missing.
        /// </summary>
        public decimal AliquotaServico => (_inf.valores?.pAliqAplic ?? "0").ParseDecimalXml();
        public string CodigoServico => _dps.serv?.cServ?.cTribNac ?? string.Empty;
        public string CodigoUnidade => string.Empty;
        public string DescricaoServico => _dps.serv?.cServ?.xDescServ ?? string.Empty;
        public string LocalPrestacaoServico => _dps.serv?.locPrest?.Item ?? string.Empty;
        public bool ObterItemPeloCodAtividade => false;
        public string SituacaoTributaria => string.Empty;
        public string TributadoMunPrestador => string.Empty;
        public decimal ValorDeducao => decimal.Zero;
        /// <summary>
        /// Example: vISSQN "12.50" with tpRetISSQN not equal to Item1 gives 12.50, while with Item1
        /// it gives 0.
        /// </summary>
        public decimal ValorIssrf => IssRetido ? (_inf.valores?.vISSQN ?? "0").ParseDecimalXml() : decimal.Zero;
        public decimal ValorTributavel => (_inf.valores?.vBC ?? "0").ParseDecimalXml();
        /// <summary>
        /// The unit value is the full service value from the DPS, with no null guard on valores or
        /// vServPrest. With QuantidadeUnidade fixed at 1, the item total equals this value.
        /// </summary>
        public decimal ValorUnitario => _dps.valores.vServPrest.vServ.ParseDecimalXml();
        public int QuantidadeUnidade { get => 1; set { } }
    }
}
