/*
 * Holds one company's registration, address, contact, tax settings, e-mail and SMTP settings, ECF
 * download settings and certificate data as a plain settable object, with no validation and no
 * behaviour beyond a few derived properties. Two enum-typed properties read and write through
 * integer backing properties. NomeDaEmpresa is a second name for NomeFantasia, and FoneMaisDdd and
 * FaxMaisDdd join area code and number on each read. The collection properties start as empty
 * lists, and the Certificados class describes one entry of the certificate list.
 */
using System;
using System.Collections.Generic;
using TaxOne.Dominio.ConfiguracoesGerais.Entidades;
using EntidadeSubstitutoTributario = TaxOne.DI.Entidades.EntidadeSubstitutoTributario;

namespace InvoiceOne.DI.ApiRest.DadosDaEmpresa
{
    /// <summary>
    /// Unset value-type members keep their defaults: ints are 0, bools are false and DateTime
    /// members are DateTime.MinValue. So a 0 or false here cannot tell an unset value from one that
    /// was set.
    /// </summary>
    public class EntidadeEmpresa
    {
        public string Id { get; set; }
        public string EntidadeId { get; set; }
        public string RazaoSocial { get; set; }
        public string NomeFantasia { get; set; }
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public string IM { get; set; }
        public string CCM { get; set; }
        public string MunicipioCodigoIBGE { get; set; }
        public string Pais { get; set; }
        public string NIRE { get; set; }
        public DateTime DataCadastro { get; set; }
        /// <summary>
        /// Dada_Cadastro is a separate string from DataCadastro. Nothing in this class converts
        /// between them, so a caller who uses both must set each one itself.
        /// </summary>
        public string Dada_Cadastro { get; set; }
        public string CNPJBase { get; set; }
        public string CNO { get; set; }
        public string CNPJ_UF { get; set; }
        public string NomeDoPais { get; set; }
        public string UF { get; set; }
        public string NomeDoEstado { get; set; }
        public string IE { get; set; }
        public string IdMunicipio { get; set; }
        public string MunicipioDescricao { get; set; }
        public string Suframa { get; set; }
        /// <summary>
        /// This is the integer store behind IndicadorAtividadeEnum. IndicadorAtividadeId, just
        /// below, is a separate property that the enum wrapper neither reads nor writes.
        /// </summary>
        public int IndicadorAtividade { get; set; }

        public int IndicadorAtividadeId { get; set; }

        /// <summary>
        /// The getter casts the stored integer straight to AtividadeEnum without checking that it
        /// is a defined member, so a stored 99 reads back as (AtividadeEnum)99 rather than failing.
        /// The setter uses Convert.ToInt32, which turns the boxed enum into its numeric value.
        /// </summary>
        public AtividadeEnum IndicadorAtividadeEnum
        {
            get
            {
                return (AtividadeEnum)IndicadorAtividade;
            }
            set
            {
                IndicadorAtividade = Convert.ToInt32(value);
            }
        }
        /// <summary>
        /// This follows the same pattern as IndicadorAtividade: the integer holds the value and
        /// IndicadorDaNaturezaEnum is a typed view over it.
        /// </summary>
        public int IndicadorNatureza { get; set; }

        public IndicadorDaNaturezaDaPessoaJuridicaEnum IndicadorDaNaturezaEnum
        {
            get
            {
                return (IndicadorDaNaturezaDaPessoaJuridicaEnum)IndicadorNatureza;
            }
            set
            {
                IndicadorNatureza = Convert.ToInt32(value);
            }
        }
        public bool ContribuinteIPI { get; set; }
        public string CEP { get; set; }
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public int? TipoEndereco { get; set; }
        public string FoneDDD { get; set; }
        public string Fone { get; set; }
        public string FaxDDD { get; set; }
        public string Fax { get; set; }
        public string FoneSACModel22 { get; set; }
        public string Email { get; set; }
        public string CompanyDb { get; set; }
        public string MatrizConsolidadora { get; set; }
        public string CaixaPostal { get; set; }
        public bool SubstitutoTributario { get; set; }
        public string Password { get; set; }
        public string CnaeId { get; set; }
        public int? ImageArchiveId { get; set; }
        public bool HideCommentsP2 { get; set; }
        public bool Iniciais { get; set; }
        public bool Finais { get; set; }
        public bool GerarMagneticosPeriodoParcial { get; set; }
        public bool IsCloud { get; set; }
        public bool PrintBaseCalcWhenTaxComp { get; set; }
        public string MunicipioCodigoReceita { get; set; }
        public string ArquivoDoLogoAtual { get; set; }
        public string ArquivoDoLogoNovo { get; set; }
        public bool RemoverLogo { get; set; }
        public bool ContemLogotipo { get; set; }
        public string NomeDaLogotipo { get; set; }
        public bool ConsiderarChaveAcessoTripleOne { get; set; }

        /// <summary>
        /// This is an alias of NomeFantasia with no storage of its own, so setting either name
        /// changes both. RazaoSocial is not involved.
        /// </summary>
        public string NomeDaEmpresa
        {
            get
            {
                return NomeFantasia;
            }
            set
            {
                NomeFantasia = value;
            }
        }

        public int UserId { get; set; }

        /// <summary>
        /// The value is rebuilt on every read by concatenation with no separator; for example,
        /// FoneDDD "11" and Fone "40041234" give "1140041234". A null part counts as empty, so when
        /// both parts are null the result is an empty string, not null. There is no setter, so
        /// change FoneDDD or Fone instead.
        /// </summary>
        public string FoneMaisDdd { get { return FoneDDD + Fone; } }
        /// <summary>
        /// This uses the same concatenation rule as FoneMaisDdd, applied to FaxDDD and Fax.
        /// </summary>
        public string FaxMaisDdd { get { return FaxDDD + Fax; } }
        public string EnderecoSMTPEmail { get; set; }
        public string PortaSMTPEmail { get; set; }
        public string EmailSMTPEmail { get; set; }
        public string ServidorSMTP { get; set; }
        public bool PadraoSMTP { get; set; }
        public string EnviarCopiaEmail { get; set; }
        public string UsuarioEmail { get; set; }
        public string SenhaEmail { get; set; }
        public bool UsarTLSSSL { get; set; }

        /// <summary>
        /// The list is initialised empty so callers can add entries without a null check. It is
        /// null only if something assigns null explicitly.
        /// </summary>
        public List<Certificados> Certificados { get; set; } = new List<Certificados>();

        public bool EhProdutorRural { get; set; }
        public int NaturezaJuridicaREINF { get; set; }

        public bool CreditoEstimuloCoeficiente { get; set; }
        public bool OptanteConvenio11503 { get; set; }
        public bool TotalItemByQuantityAndUnitPrice { get; set; }
        public bool ConsiderarNaturezaPorCst { get; set; }
        public bool DestacarDescontoLinhaEmissaoPropria { get; set; }
        public bool DataHoraUsuarioLogado { get; set; }
        public int TipoBaseCalculoCIAP { get; set; }
        public bool NaoTributarContribuicoesOperacaoNaoRealizada { get; set; }
        public int? CodCaepf { get; set; }
        public bool RessarcimentoCat42SomenteItemComCest { get; set; }
        /// <summary>
        /// These nullable flags have three states, and null, meaning no value was set, is distinct
        /// from false.
        /// </summary>
        public bool? RessarcimentoADRCSTSomenteItemComCest { get; set; }
        public bool? RessarcimentoADRCSTCDSomenteItemComCest { get; set; }
        public bool ConsiderarCodigoBacemDoSap { get; set; }
        public bool ControleDeEstoqueTerceirosPorNotaFiscal { get; set; }
        public bool CreditoEstimuloFatorReducao { get; set; }
        /// <summary>
        /// This is null when no rate is stored. The class does not tie it to the
        /// CreditoEstimuloFatorReducao flag beside it.
        /// </summary>
        public decimal? CreditoEstimuloAliqFatorReducao { get; set; }
        public bool ConsiderarNomeEstrangeiroParaDescricaoDoItem { get; set; }
        public int? ClassificacaoEquiparadoIndustrial { get; set; }
        public bool ServicoPrestPorCompetenciaContrib { get; set; }
        public bool ConsiderarreferenciadosDocBase { get; set; }
        public bool ConsiderarreferenciadosDocRef { get; set; }
        public bool ApurarGIAFApuracaoICMS { get; set; }
        public int? PriceListTransfPmc { get; set; }
        public int? Incoterms { get; set; }
        public bool PrecoCustomizadoDCRE { get; set; }
        public bool ConsiderarIcmsEfetivoDaLinha { get; set; }
        public bool RessarcimentoCat42SomenteMovEstoque { get; set; }
        public int RegimeCumulativoId { get; set; }
        public int IndicadorComposicaoReceitaId { get; set; }
        public string CodigoReceitaM205 { get; set; }
        public string CodigoReceitaM605 { get; set; }
        public string CodigoReceitaM205Cumulativa { get; set; }
        public string CodigoReceitaM605Cumulativa { get; set; }
        public bool ConsiderarAliqPisCofinsEmValor { get; set; }
        public bool UsarDownloadAutomaticoEcf { get; set; }
        public string CodigoEmpresaEcf { get; set; }
        public string SenhaEcf { get; set; }
        public string UsuarioEcf { get; set; }
        public string SituacaoEcf { get; set; }
        public string CaminhoDownloadEcf { get; set; }
        /// <summary>
        /// DataInicioServicoEcf and UltimaConsultaEcf are non-nullable, so an unset date is
        /// DateTime.MinValue rather than null. HoraServicoEcf holds the time of day separately as a
        /// string.
        /// </summary>
        public DateTime DataInicioServicoEcf { get; set; }
        public string HoraServicoEcf { get; set; }
        public DateTime UltimaConsultaEcf { get; set; }
        public int PeriodoPesquisaEcf { get; set; }
        public int IncidenciaTributariaId { get; set; }
        public int ApropriacaoCreditoId { get; set; }
        public int TipoContribuicaoId { get; set; }
        public int? PrioridadeUsoCreditoId { get; set; }
        public bool GerarObservacaoDocEmissaoPropria { get; set; }
        public bool NaoConsiderarComoTributavelCSTComIcmsSt { get; set; }
        public bool EditarValoresEncerramentoCIAP { get; set; }
        public bool EmpresaNaoContribuinteICMS { get; set; }
        public bool CodigoBarrasItemCustomizado { get; set; }
        public string CampoCodigoBarrasItemCustomizado { get; set; }
        public bool ProcessamentoSimultaneoEntidades { get; set; }
        public bool EscrituracaoMatrizContribuicoes { get; set; }
        public int AgruparRegistroD600 { get; set; }
        public bool FiltrarDocMvPorDataDeSaida { get; set; }
        public bool ConsiderarBaseCalculoPisCofinsEmValor { get; set; }
        public string CampoBaseCalculoValorPISCOFINS { get; set; }
        public string CampoBcIcmsMonofasico { get; set; }
        public string CampoAliquotaIcmsMonofasico { get; set; }
        public bool ConsiderarIcmsMonofasico { get; set; }
        public int? ApuracaoDIFALRegistroC101 { get; set; }
        /// <summary>
        /// ResponsavelIds and InscricaoSimplificada start empty, like Certificados, so enumerating
        /// them right after construction yields nothing instead of throwing.
        /// </summary>
        public List<string> ResponsavelIds { get; set; } = new List<string>();
        public List<string> InscricaoSimplificada { get; set; } = new List<string>();
        public string Sigla { get; set; }
        public bool NaoExecutarGeracaoDosBlocosEmParalelo { get; set; }

        public bool GerarCamposDECRED { get; set; }
        public bool NaoGerarCreditoICMSZFM { get; set; }
        public bool UsarBRONeNaFCI { get; set; }
        public bool NaoConsiderarContasReceberRegimeCaixa { get; set; }
        public bool? RegularizarParceiroDeNegocio { get; set; }
        public string CSC { get; set; }
        public string Chave_Ativacao { get; set; }
        public short Situacao { get; set; }
        public string EnderecoDeEmail { get; set; }

        /// <summary>
        /// NomeDeUsuario, Senha, Porta and Protocolo are kept apart from the UsuarioEmail,
        /// SenhaEmail and PortaSMTPEmail group above. The class neither links nor copies values
        /// between the two sets.
        /// </summary>
        public string NomeDeUsuario { get; set; }
        public string Senha { get; set; }
        public string Porta { get; set; }
        public string Protocolo { get; set; }

        /// <summary>
        /// This single certificate object is distinct from the Certificados list, and the class
        /// does not keep the two in step.
        /// </summary>
        public Certificado Certificado { get; set; }

        /// <summary>
        /// The list starts empty and uses the aliased type. The SubstitutoTributario flag is
        /// independent of whether this list has entries.
        /// </summary>
        public List<EntidadeSubstitutoTributario> SubstitutoTributarios { get; set; } = new List<EntidadeSubstitutoTributario>();

        public bool UsarTemplateDeEmailPadrao { get; set; }

        public string SituacaoReceitaFederal { get; set; }
    }

    /// <summary>
    /// Describes one certificate entry. The model and usage-mode ids are plain integers that are 0
    /// when unset, and nothing here checks them against a set of valid ids.
    /// </summary>
    public class Certificados
    {
        public int ModeloDoCertificadoId { get; set; }
        public int ModoDeUsoDoCertificadoId { get; set; }
        public string Password { get; set; }
    }
}
