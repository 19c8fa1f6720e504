/*
 * Plain data model of a national-standard NFS-e for printing: the root class holds one object per
 * DANFSe section (header, parties, service, ISSQN, federal taxes, IBS/CBS, totals). No class has
 * logic, a constructor or initializers. Nested sections stay null until assigned, so a consumer
 * must check each one before reading it. Codes and labels are strings, amounts are decimals, and
 * dates are DateTime.
 */
namespace TaxOne.Dominio.Nfse.Impressao.Nacional
{
    // Uma NFS-e do padrão nacional (ADN) como impressa na sua DANFSe.
    public class DadosDeImpressaoNacional
    {
        /// <summary>
        /// The environment is kept as text here, while the other print model stores TipoAmbiente as
        /// an int.
        /// </summary>
        public string TipoAmbiente { get; set; }
        public string AmbienteGerador { get; set; }
        public string MunicipioEmissor { get; set; }
        /// <summary>
        /// This flag is independent of Cabecalho.NfseCancelada and SituacaoNfse; setting one does
        /// not change the others.
        /// </summary>
        public bool NfseSubstituida { get; set; }
        /// <summary>
        /// Null unless assigned, like every section property below.
        /// </summary>
        public Cabecalho Cabecalho { get; set; }
        public PrestadorFornecedor PrestadorFornecedor { get; set; }
        public TomadorAdquirente TomadorAdquirente { get; set; }
        public Destinatario Destinatario { get; set; }
        public Intermediario Intermediario { get; set; }
        public ServicoPrestado ServicoPrestado { get; set; }
        public TributacaoMunicipalIssqn TributacaoMunicipalIssqn { get; set; }
        public TributacaoFederalExcetoCbs TributacaoFederalExcetoCbs { get; set; }
        public TributacaoIbsCbs TributacaoIbsCbs { get; set; }
        public ValorTotalNfse ValorTotalNfse { get; set; }
        public string InformacoesComplementares { get; set; }
    }

    /// <summary>
    /// Header block: flags that select what the header shows, plus the identification of the NFS-e
    /// and of the DPS.
    /// </summary>
    public class Cabecalho
    {
        /// <summary>
        /// EhNfse, EhHomologacao and NfseCancelada are separate booleans that default to false.
        /// Nothing keeps them consistent with SituacaoNfse.
        /// </summary>
        public bool EhNfse { get; set; }
        public bool EhHomologacao { get; set; }
        public bool NfseCancelada { get; set; }
        public string SituacaoNfse { get; set; }
        public string Finalidade { get; set; }
        public string ChaveDeAcessoDaNfse { get; set; }
        public string NumeroDaNfse { get; set; }
        /// <summary>
        /// The three DateTime fields are not nullable, so an unset one reads as DateTime.MinValue
        /// instead of null. A printer that wants a blank must test for that value.
        /// </summary>
        public System.DateTime CompetenciaDaNfse { get; set; }
        public System.DateTime DataHoraEmissaoNfse { get; set; }
        public string NumeroDps { get; set; }
        public string SerieDps { get; set; }
        public System.DateTime DataHoraEmissaoDps { get; set; }
        public string EmitenteDaNfse { get; set; }
    }

    /// <summary>
    /// Provider block; every field is a preformatted string, including the two Simples Nacional
    /// entries.
    /// </summary>
    public class PrestadorFornecedor
    {
        public string CnpjCpfNif { get; set; }
        public string IndicadorMunicipal { get; set; }
        public string Nome { get; set; }
        public string Telefone { get; set; }
        public string Email { get; set; }
        public string Endereco { get; set; }
        public string MunicipioSiglaUf { get; set; }
        public string CodigoIbgeCep { get; set; }
        public string SimplesNacionalNaDataDeCompetencia { get; set; }
        public string RegimeApuracaoSn { get; set; }
    }

    /// <summary>
    /// Has the same contact and address fields as PrestadorFornecedor, without the Simples Nacional
    /// entries.
    /// </summary>
    public class TomadorAdquirente
    {
        public string CnpjCpfNif { get; set; }
        public string IndicadorMunicipal { get; set; }
        public string Nome { get; set; }
        public string Telefone { get; set; }
        public string Email { get; set; }
        public string Endereco { get; set; }
        public string MunicipioSiglaUf { get; set; }
        public string CodigoIbgeCep { get; set; }
    }

    /// <summary>
    /// Destinatario is the only party block here with no municipal registration field.
    /// </summary>
    public class Destinatario
    {
        public string CnpjCpfNif { get; set; }
        public string Nome { get; set; }
        public string Telefone { get; set; }
        public string Email { get; set; }
        public string Endereco { get; set; }
        public string MunicipioSiglaUf { get; set; }
        public string CodigoIbgeCep { get; set; }
    }

    /// <summary>
    /// Has the TomadorAdquirente fields plus NomeRazaoSocial and InscricaoMunicipal, so it carries
    /// two name properties and two municipal ones, each set independently.
    /// </summary>
    public class Intermediario
    {
        public string CnpjCpfNif { get; set; }
        public string IndicadorMunicipal { get; set; }
        public string Nome { get; set; }
        public string Telefone { get; set; }
        public string Email { get; set; }
        public string Endereco { get; set; }
        public string MunicipioSiglaUf { get; set; }
        public string CodigoIbgeCep { get; set; }
        public string NomeRazaoSocial { get; set; }
        public string InscricaoMunicipal { get; set; }
    }

    /// <summary>
    /// Service description block; all fields are text.
    /// </summary>
    public class ServicoPrestado
    {
        public string CodigoTributacaoNacionalMunicipal { get; set; }
        public string DescricaoTributacaoNacionalMunicipal { get; set; }
        public string CodigoNbs { get; set; }
        public string LocalPrestacaoSiglaUfPais { get; set; }
        public string DescricaoDoServico { get; set; }
    }

    /// <summary>
    /// Mixes text choices (type, regime, immunity, suspension, retention) with decimal amounts that
    /// read 0 when not set.
    /// </summary>
    public class TributacaoMunicipalIssqn
    {
        public string TipoTributacaoIssqn { get; set; }
        public string MunicipioSiglaUfPaisIncidencia { get; set; }
        public string RegimeEspecialTributacaoIssqn { get; set; }
        public string TipoImunidadeIssqn { get; set; }
        public string SuspensaoExigibilidadeIssqn { get; set; }
        public string NumeroProcessoSuspensao { get; set; }
        public string BeneficioMunicipal { get; set; }
        /// <summary>
        /// CalculoDoBm through AliquotaAplicada are plain values. BcIssqn and IssqnApurado are not
        /// derived from them, so the filler must supply consistent numbers.
        /// </summary>
        public decimal CalculoDoBm { get; set; }
        public decimal TotalDeducoesReducoes { get; set; }
        public decimal DescontoIncondicionado { get; set; }
        public decimal BcIssqn { get; set; }
        public decimal AliquotaAplicada { get; set; }
        public string RetencaoIssqn { get; set; }
        public decimal IssqnApurado { get; set; }
    }

    /// <summary>
    /// Federal taxes other than CBS; all are decimal except the text that describes the retained
    /// social contributions.
    /// </summary>
    public class TributacaoFederalExcetoCbs
    {
        public decimal IRRF { get; set; }
        public decimal ContribuicaoPrevidenciariaRetida { get; set; }
        public decimal ContribuicoesSociaisRetidas { get; set; }
        public string DescricaoContribSociaisRetidas { get; set; }
        public decimal PisDebitoApuracaoPropria { get; set; }
        public decimal CofinsDebitoApuracaoPropria { get; set; }
    }

    /// <summary>
    /// RedAliquotaIbsCbs and AliquotaIbsUfMun are strings, while the other rates are decimals, so
    /// those two print exactly as given.
    /// </summary>
    public class TributacaoIbsCbs
    {
        public string CstCclassTrib { get; set; }
        public string cIndOpClocalidadeIncidXmunIncidUf { get; set; }
        public decimal BaseCalculoAposExclusoesDeducoes { get; set; }
        public decimal ExclusoesReducoesBc { get; set; }
        public string RedAliquotaIbsCbs { get; set; }
        public string AliquotaIbsUfMun { get; set; }
        public decimal AliqEfetivaUfIbs { get; set; }
        public decimal AliqEfetivaMunIbs { get; set; }
        public decimal ValorApuradoUfIbs { get; set; }
        public decimal ValorApuradoMunIbs { get; set; }
        /// <summary>
        /// Stored, not summed from the UF and municipal amounts above.
        /// </summary>
        public decimal ValorTotalApuradoIbs { get; set; }
        public decimal AliquotaCbs { get; set; }
        public decimal AliquotaEfetivaCbs { get; set; }
        public decimal ValorTotalApuradoCbs { get; set; }
    }

    /// <summary>
    /// Totals block; each amount is set on its own, and none is derived from the sections above.
    /// </summary>
    public class ValorTotalNfse
    {
        public decimal ValorServico { get; set; }
        public decimal DescontoCondicionado { get; set; }
        public decimal DescontoIncondicionado { get; set; }
        public decimal TotalRetencoes { get; set; }
        public decimal ValorLiquidoNfse { get; set; }
        public decimal TotalIbsCbs { get; set; }
        /// <summary>
        /// Both net values are stored independently; nothing here links either one to TotalIbsCbs.
        /// </summary>
        public decimal ValorLiquidoNfseComIbsCbs { get; set; }
    }
}
