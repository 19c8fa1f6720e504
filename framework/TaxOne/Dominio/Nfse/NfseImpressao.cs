/*
 * Print model of an NFS-e handed to the DANFSe report through ParametrosDeImpressao.Nfse.
 * NfseImpressao groups eight section objects, each a set of properties with no logic. Sections
 * stay null until assigned, and DadosNfse.TipoAmbiente, an int, is the only field that is not a
 * string.
 */
namespace TaxOne.Dominio.Nfse.Impressao
{
    // Uma NFS-e como impressa na sua DANFSe: todo valor já formatado como texto.
    public class NfseImpressao
    {
        public DadosNfse DadosNfse { get; set; }
        public Emitente Emitente { get; set; }
        public Tomador Tomador { get; set; }
        public Intermediario Intermediario { get; set; }
        public DadosServico DadosServico { get; set; }
        public TributacaoMunicipal TributacaoMunicipal { get; set; }
        public TributacaoFederal TributacaoFederal { get; set; }
        public ValoresTotais ValoresTotais { get; set; }
    }

    public class DadosNfse
    {
        public string ChaveAcesso { get; set; }
        public string NumeroNfse { get; set; }
        public string CompetenciaNfse { get; set; }
        public string DataHoraEmissaoNfse { get; set; }
        public string NumeroDps { get; set; }
        public string SerieDps { get; set; }
        public string DataHoraEmissaoDps { get; set; }
        /// <summary>
        /// QrCode is plain text; this class neither builds nor checks it.
        /// </summary>
        public string QrCode { get; set; }
        /// <summary>
        /// An unset value reads 0, which is neither of the TpAmbiente codes 1 and 2.
        /// </summary>
        public int TipoAmbiente { get; set; }
    }

    /// <summary>
    /// Municipio, Uf and Cep are separate strings here, where the national model combines them in
    /// fewer fields.
    /// </summary>
    public class Emitente
    {
        public string EmitenteNfse { get; set; }
        public string CnpjCpfNif { get; set; }
        public string InscricaoMunicipal { get; set; }
        public string NomeRazaoSocial { get; set; }
        public string SimplesNacional { get; set; }
        public string Email { get; set; }
        public string Telefone { get; set; }
        public string Endereco { get; set; }
        public string Municipio { get; set; }
        public string Uf { get; set; }
        public string Cep { get; set; }
    }

    public class Tomador
    {
        public string CnpjCpfNif { get; set; }
        public string InscricaoMunicipal { get; set; }
        public string NomeRazaoSocial { get; set; }
        public string Email { get; set; }
        public string Telefone { get; set; }
        public string Endereco { get; set; }
        public string Municipio { get; set; }
        public string Uf { get; set; }
        public string Cep { get; set; }
    }

    /// <summary>
    /// A reduced intermediary with only identifier, municipal registration, name and e-mail, and no
    /// address or phone.
    /// </summary>
    public class Intermediario
    {
        public string CnpjCpfNif { get; set; }
        public string InscricaoMunicipal { get; set; }
        public string NomeRazaoSocial { get; set; }
        public string Email { get; set; }
    }

    public class DadosServico
    {
        public string LocalPrestacao { get; set; }
        /// <summary>
        /// Place and country of provision are kept as two separate strings.
        /// </summary>
        public string PaisPrestacao { get; set; }
        public string DescricaoCodigoTributacaoNacional { get; set; }
        public string DescricaoCodigoTributacaoMunicipal { get; set; }
        public string DescricaoDoServico { get; set; }
    }

    /// <summary>
    /// Amounts such as ValorServico and IssqnApurado are already text, so no arithmetic happens on
    /// them here.
    /// </summary>
    public class TributacaoMunicipal
    {
        public string TributacaoDoIssqn { get; set; }
        public string MunicipioIncidenciaIssqn { get; set; }
        public string RegimeEspecialDeTributacao { get; set; }
        public string SuspensaoDaExigibilidadeDoIssqn { get; set; }
        public string ValorServico { get; set; }
        public string DescontoIncondicionado { get; set; }
        public string TotalDeducoes { get; set; }
        public string BaseCalculoIssqn { get; set; }
        public string AliquotaAplicada { get; set; }
        public string IssqnApurado { get; set; }
        public string RetencaoDoIssqn { get; set; }
    }

    /// <summary>
    /// Only four federal values; CSLL has its own field here.
    /// </summary>
    public class TributacaoFederal
    {
        public string Irrf { get; set; }
        public string Csll { get; set; }
        public string Pis { get; set; }
        public string Cofins { get; set; }
    }

    /// <summary>
    /// IrrfCsllRetidos and PisCofinsRetidos are one string each; any summing must happen before the
    /// text is set.
    /// </summary>
    public class ValoresTotais
    {
        public string ValorServico { get; set; }
        public string DescontoCondicionado { get; set; }
        public string DescontoIncondicionado { get; set; }
        public string IssqnRetido { get; set; }
        public string IrrfCsllRetidos { get; set; }
        public string PisCofinsRetidos { get; set; }
        public string ValorLiquidoNfse { get; set; }
    }

    // Com o que o relatório da DANFSe é preenchido.
    public class ParametrosDeImpressao
    {
        /// <summary>
        /// The parameter object wraps one NfseImpressao and holds nothing else.
        /// </summary>
        public NfseImpressao Nfse { get; set; }
    }
}
