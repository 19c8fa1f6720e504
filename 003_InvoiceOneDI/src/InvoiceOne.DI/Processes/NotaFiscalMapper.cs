/*
 * Builds a NotaFiscal object from a business document so that an NF-e XML can be generated from it
 * later. The constructor only stores the Process, which gives the company, document key, document
 * type and fiscal model. ObterChaveDaNotaFiscal is a light path: it reads the settings and the
 * document header and fills series, number, model and emission dates. GetNotaFiscal is the full
 * path: FillDoc loads the document with its lines and related data and runs a fixed chain of
 * loaders into shared fields, an optional accounting-period check follows, and then FillNotaFiscal
 * fills the nota from those fields. Both paths write into the same lazily created _notaFiscal
 * instance.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Scripts;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Administrations;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Itens;
using Nampula.DI.B1.Usages;
using Nampula.DI.B1.Version;
using System;
using System.Collections.Generic;
using System.Data;
using TaxOne.Tipos;
using System.Linq;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Processes.RegrasDeTributo;
using TaxOne.DI;
using TaxOne.DI.Cest;
using TaxOne.DI.Entidades;
using TaxOne.DI.Helpers;
using TaxOne.DI.Impostos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Processes
{
    /// <summary>
    /// Classe que faz todo o processo de preencher o objeto de NotaFiscal
    /// que futuramente irá gerar um xml de uma nfe de modelo 55.
    /// </summary>
    public partial class NotaFiscalMapper
    {
        /// <summary>
        /// Source of CompanyId, DocEntry, DocType, ModelId and DestacarIpiNfeFutura; every loader
        /// below keys its queries off these values.
        /// </summary>
        private readonly Process _process;

        // Injeções
        readonly SettingService _settService = new SettingService();
        /// <summary>
        /// These services are created when each field is initialised, so every mapper instance gets
        /// its own set rather than sharing injected ones.
        /// </summary>
        readonly CompanySourceService _compService = new CompanySourceService();
        readonly CodigoCestService _codigoCestService = new CodigoCestService();
        readonly ImpostoRetidoNaFonteService _impostoRetidoNaFonteService = new ImpostoRetidoNaFonteService();
        private readonly ServicoDoFci _servicoDoFci = new ServicoDoFci();
        private readonly SevicoDosLotesDaNotaFiscal _sevicoDosLotesDaNotaFiscal = new SevicoDosLotesDaNotaFiscal();
        private readonly ServicoDoIndicadorDaEscalaRelevante _servicoDoIndicadorDaEscalaRelevante = new ServicoDoIndicadorDaEscalaRelevante();
        private readonly ServicoDoPeriodoContabil _servicoDoPeriodoContabil = new ServicoDoPeriodoContabil();
        private readonly DeterminadorCclassTrib _determinadorCclassTrib = new DeterminadorCclassTrib();
        private readonly ServicoDoCalculoDeImpostos _servicoDoCalculoDeImpostos = new ServicoDoCalculoDeImpostos();
        private readonly ProcessService _processService = new ProcessService();
        private FichaDeImportacao _fichaDeImportacao = new FichaDeImportacao();
        /// <summary>
        /// Only the array reference is readonly; the elements of these literal code lists could
        /// still be reassigned at run time.
        /// </summary>
        readonly string[] _estadosPelaLeiNaoDestacarIcms = { "PR", "SP" };
        readonly string[] _cfopsIsentosNfFutura = { "5922", "6922" };
        readonly string[] _cfopsIsentosEntrega = { "5116", "6116", "5117", "6117" };
        /// <summary>
        /// Starts empty so that code reading it before FillDoc finds no entries instead of null;
        /// FillDoc replaces it with the rows for the company of _settingCompany.
        /// </summary>
        private List<SettingPattern> _pattern = new List<SettingPattern>();
        private List<SettingCompanyCatalogObjType> _catalogObjTypes = new List<SettingCompanyCatalogObjType>();

        // Campos para tela de produto
        private readonly TableAdapterField _fieldExpIpi = new TableAdapterField("U_TX_ExIpi", "EX PIP", 10);
        /// <summary>
        /// Each descriptor pairs a user-field column name with a caption and either a maximum text
        /// length (for example 20) or a DbType for numeric columns such as U_TX_FatorTrib.
        /// </summary>
        private readonly TableAdapterField _fieldCodAnvi = new TableAdapterField("U_TX_CodAnvi", "Código Anvisa", 20);
        private readonly TableAdapterField _fieldMotIsencaoAnvisa = new TableAdapterField("U_TX_MotAnvi", "Código Anvisa", 254);
        private readonly TableAdapterField _fieldUnTrib = new TableAdapterField("U_TX_UTrib", "Unidade Tributável", 6);
        private readonly TableAdapterField _fieldFatorTrib = new TableAdapterField("U_TX_FatorTrib", "Fator de Tributação", DbType.Double);
        private readonly TableAdapterField _fieldPermiteUnTrib = new TableAdapterField("U_TX_PerUnTrib", "Permitir Unidade Tributável", 1);
        private readonly TableAdapterField _fieldCodEanTrib = new TableAdapterField("U_TX_CodEANTrib", "Código CEAN Tributável", 20);
        private readonly TableAdapterField _fieldUnTribEx = new TableAdapterField("U_TX_UTribEx", "UN Tributável Exterior", 6);
        private readonly TableAdapterField _fieldFatorTribEx = new TableAdapterField("U_TX_FtTribEx", "Fator de Tributação Exterior", DbType.Double);
        private readonly TableAdapterField _fieldCodEanTribEx = new TableAdapterField("U_TX_CEANTribEx", "Código CEAN Tributável Exterior", 20);
        private readonly TableAdapterField _fieldCodBarra = new TableAdapterField("U_TX_cBarra", "Cód. Barras (Não GTIN)", 50);
        private readonly TableAdapterField _fieldCodBarraTrib = new TableAdapterField("U_TX_cBarraTrib", "Cód. Barras Trib. (Não GTIN)", 50);
        private readonly TableAdapterField _fieldIndicadorIe = new TableAdapterField("U_TX_IndIEDest", "Indicador de Insc. Estadual", 1);
        private readonly TableAdapterField _fieldIndicadorFinal = new TableAdapterField("U_TX_IndFinal", "Indicador final", 1);
        private readonly TableAdapterField _fieldIeEndEntrega = new TableAdapterField("U_TX_IEEntrega", "I.E End. Entrega (SAP)", 20);
        private readonly TableAdapterField _fieldArmaDeFogo = new TableAdapterField("U_TX_TpArma", "Tipo de arma de fogo", 2);
        private readonly TableAdapterField _fieldDescrArmaFogo = new TableAdapterField("U_TX_DescrArma", "Descrição da Arma de Fogo", 254);
        private readonly TableAdapterField _fieldReducaoAliquotaGoverno = new TableAdapterField("U_TX_prop", "U_TX_prop", DbType.Double);
        private readonly TableAdapterField _fieldReducao2 = new TableAdapterField("U_Reducao2", "U_Reducao2", DbType.Double);
        private readonly TableAdapterField _fieldTipoEnteGovernamental = new TableAdapterField("U_TX_TpEnteGov", "U_TX_TpEnteGov", DbType.Double);
        private readonly TableAdapterField _fieldTipoOperacaoGovernamental = new TableAdapterField("U_TX_tpOperGov", "U_TX_tpOperGov", DbType.Double);
        private readonly TableAdapterField _fieldChaveDFeAnteriorCompraGov = new TableAdapterField("U_TX_refDFeAnt", "U_TX_refDFeAnt", 254);
        private readonly TableAdapterField _fieldCClasRegular = new TableAdapterField("U_TX_clasR", "U_TX_clasR", 30);
        private readonly TableAdapterField _fieldTribRegular = new TableAdapterField("U_TX_vTRL", "Tributação Regular CBS", DbType.Double);
        private readonly TableAdapterField _fieldPerOpPropria = new TableAdapterField("U_TX_pBCOp", "% da BC operação própria", DbType.Double);
        private readonly TableAdapterField _fieldValoBaseOutras = new TableAdapterField("U_OthAmtL", "Valor Base Outras", DbType.Double);
        private readonly TableAdapterField _fieldCodigoCredPresOper = new TableAdapterField(Consts.CodigoCredPresOper, "Cód. Crédito Presumido da Operação", 2);
        private readonly TableAdapterField _fieldPercentualCredPresOper = new TableAdapterField(Consts.PercentualCredPresOper, "% Crédito Presumido da Operação", DbType.Double);
        private TableAdapterField _fieldValorCredPresOper = new TableAdapterField(Consts.ValorCredPresOper, "Valor Crédito Presumido da Operação", DbType.Double);
        private readonly TableAdapterField _fieldCodigoCreditoPresumidoImposto = new TableAdapterField(Consts.CodigoCreditoPresumidoImposto, "Código de crédito presumido", 20);
        private readonly TableAdapterField _fieldCodigoBeneficioRbcImposto = new TableAdapterField(Consts.CodigoBeneficioRbcImposto, "Código do benefício RBC", 20);
        private readonly TableAdapterField _campoUsuarioItemCstCbsIbsIs = new TableAdapterField("U_TX_cclasstr", "U_TX_cclasstr", 10);
        private readonly TableAdapterField _campoUsuarioItemCstCbsIbsIsRegular = new TableAdapterField("U_TX_cclasstrreg", "U_TX_cclasstrreg", 10);
        private TableAdapterField _fieldCClasReforma = new TableAdapterField("U_TX_cclas", "U_TX_cclas", 30);
        private TableAdapterField _fieldPercentualAliqReduzida = new TableAdapterField("U_TX_pef", "% Alíquota Reduzida", DbType.Double);

        // Campos de configuração de relevancia
        private readonly List<SettingRelevanceIndicator> _relevanciaItems = new List<SettingRelevanceIndicator>();
        private readonly List<BeneficioFiscalGrupo> _beneficioFiscalGrup = new List<BeneficioFiscalGrupo>();

        /// <summary>
        /// Loaded only by FillDoc, from DBTaxOne by the process CompanyId; stays null on the
        /// ObterChaveDaNotaFiscal path, so anything that dereferences it needs FillDoc to have run
        /// first.
        /// </summary>
        private Entidade _entidade;
        private SettingCompany _settingCompany;
        private CompanySource _companySource;

        /// <summary>
        /// Maps each tax type to the list of category ids configured for the entity; built by
        /// CarregarCategorias.
        /// </summary>
        private Dictionary<TipoImpostoEnum, List<int>> _taxCategories;

        /// <summary>
        /// Store for the document's tax amounts, created per document by CarregarImpostoRetido.
        /// </summary>
        private TaxAmountStore _taxSum;

        /// <summary>
        /// Assigned by both public paths: ObterChaveDaNotaFiscal leaves it header-only, while
        /// FillDoc also fills lines, expenses, tax extension and installments.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// Created once and reused, so calling ObterChaveDaNotaFiscal and then GetNotaFiscal on one
        /// mapper fills the same instance and keeps values from the first call.
        /// </summary>
        private NotaFiscal _notaFiscal;
        private BusinessPartner _partner;
        private List<UtilizacaoProcesso> _UtilizacoesRegimeEspecial;
        private List<Item> _items;
        private List<Usage> _usages;
        private List<NotaFiscalCFOP> _cfops;
        private List<DocumentTaxAmount> _taxAmounts;
        private List<DocumentAdditionalExpenses> _docAdditionalExpenseses;
        private List<DocumentAdditionalExpenses> _docAdditionalExpensesesAux;
        private List<LineFreightRow> _lineAdditionalExpenseses;
        private List<Nampula.DI.B1.SalesTaxCode.TaxAuthoritiesType> _taxAutorithies;
        private Administration _adm;
        private List<NotaFiscalItemSerie> _notaFiscalItemSerie;
        private List<NotaFiscalItemKit> _notaFiscalItemKit;
        private List<CamposDeUsuarioDaLinha> _camposDeUsuarioDaLinha;
        private List<NotaFiscalTipoArma> _notaFiscalTipoArma;
        private List<EnderecoPadrao> _enderecoPadrao;
        private List<NotaFiscalCamposLinha> _notaFiscalCamposLinha;
        private List<IndTotalLinha> _notaFiscalIndTotalLinha;
        private string _chaveIbpt = string.Empty;
        private string _ncmCodeDefault;
        private string _campoValorIcmsDiferimento;
        private CommentService CommService = new CommentService();
        private const string CST_ICMS_NACIONAL_ISENTA = "0.40";
        private const int DESTINO_OPERACAO_INTERESTADUAL = 2;
        private const int DESTINO_OPERACAO_EXTERIOR = 3;
        private const int DESTINO_OPERACAO_INTERNA = 1;
        private const int IMPOSTO_DA_LINHA = 1;
        private string _motivoDesoneracaoPadrao = string.Empty;
        private const string CST_ALIQUOTA_UN_MEDIDA = "03";
        private const string DEDUCAO_DESONERACAO = "1";
        private decimal _totalDesoneradoPadrao;
        private decimal _totalTribFedIbpt;
        private decimal _totalTribEstIbpt;
        private decimal _totalTribMunIbpt;
        private string _indicadorDesoneracaoXml = string.Empty;
        private bool _temDesoneracaoDeIcmsPadrao;
        private bool _temDesoneracaoDeIcms;
        private bool _temCampoValorDesonecaoSt;
        private bool _temCampoIndicadorDeson;
        private bool _temDesoneracaoDeIcmsPorImpostoRetido;
        private bool _temDesoneracaoPorCodigoDeImposto;
        private bool _temFatorExterior;
        private bool _temTipoArma;
        /// <summary>
        /// Static, unlike the neighbouring flags: these five values are shared by every
        /// NotaFiscalMapper instance in the process and keep their value from one document to the
        /// next.
        /// </summary>
        private static bool _temModalidadeBc;
        private static bool _temValorPorUnTrib;
        private static bool _temFcpEfetivo;
        private static bool _temFcpAliquota;
        private static bool _temConfiguracaoMonofasico;

        private bool _considerarTagsDeCombustivel;
        private bool _considerarUfConsumidoraLinha;
        private bool _considerarMeioDePagamento;
        private bool _considerarDescDePagamento;
        private HashSet<string> _utilizacoesSemRastro = new HashSet<string>();
        private bool _deveConsiderarFatorDoItem;
        private bool _existeFieldUnNcm;
        private bool _existeFieldFatorNcm;
        private bool _deveConsiderarGtin;
        private bool _existeFieldNatOperacao;
        private bool _existeFieldIndPres;
        private bool _existeFieldIndIntermediador;
        private bool _existeFieldSetEnd;
        private bool _existeFieldSetIndFisc;
        private bool _existeConfiguracaoGtin;
        private bool _deveGerarParametrosNfe400;
        private bool _existeCampoPcm;
        /// <summary>
        /// Evaluated when each mapper is constructed, so every new instance queries the SBO version
        /// helpers again; the results then stay fixed for that instance.
        /// </summary>
        private readonly bool _equalOrMoreThenSap9Pl4 = SboVersion.EqualOrMoreThenSap9Pl4();
        private readonly bool _equalOrMoreThenSap92Pl4 = SboVersion.EqualOrMoreThenSap92Pl04();
        private bool _existeConfiguracaoCdBarras;
        private readonly bool _existeFieldFreeChrgBp = SboVersion.EqualOrMoreThenVersion("910000");
        private readonly bool _versaoMiorIgualSap10Pl4 = SboVersion.EqualOrMoreThenSap10PL04();
        private readonly bool _existeCampoCclasPadrao = SboVersion.EqualOrMoreThenVersion("1000291");
        private bool _existeConfiguracaoNt;
        private bool _ExisteConfiguracaoCreditoPresumido;
        private bool _existeCampoCredPresRTC;
        private bool _existeCampoIndDoacao;
        private bool _existeFatorTribNaLinha;
        private bool _considerarConfiguracaoIsencaoAnvisa;
        private bool _existeIndPagmento;
        private bool _existeFinalidadeCfop;
        private bool _existeCampoSigilo;
        private bool _existeCampoCompetenciaApuracaoRetroativa;
        private bool _existeCampoDespesasAduaneiras;
        private bool _existeCampoBaseCalculoQtCst3;
        private bool _existeCampoConsiderarNcmRastro;
        private bool _existeCampoGerarRastroUtilizacao;
        private bool _existeCampoCClasReforma;
        private bool _existeCampoReducaoAliquotaGoverno;
        private bool _existeCampoReducao2;
        private bool _existeCampoAliquotaEfetiva;
        private bool _existeCampoTipoEnteGovernamental;
        private bool _existeCampoTipoOperacaoGovernamental;
        private bool _existeCampoChaveDFeAnteriorCompraGov;
        private bool _existeCampoCClassRegular;
        private bool _existeCampoTribRegular;
        private bool _existeCampoValorBaseOutras;
        private bool _existeCampoCodigoCredPresOper;
        private bool _existeCampoPercentualCredPresOper;
        private bool _existeCampoValorCredPresOper;
        private bool _existeCampoCodigoCreditoPresumidoImposto;
        private bool _existeCampoCodigoBeneficioRbcImposto;
        private bool _existeCampoUsuarioItemCstCbsIbsIs;
        private bool _existeCampoUsuarioLinhaCstCbsIbsIs;
        private bool _existeCampoUsuarioLinhaCstCbsIbsIsRegular;
        private bool _existeCamposDebitoCredito;
        private bool _existeCamposDebitoCreditoNaUtilizacao;
        private bool _existeCampoNaoReferenciarDocumentoNoXml;
        private bool _existeCamposNfeReferenciada;
        private bool _existeCampoDataEntrega;
        private bool _existeCampoPerOpPropria;
        private bool _processoDeAutorizacao;
        private bool _ehItemGratuito;
        private bool _existeCampoValorServico;

        /// <summary>
        /// Keys are compared ignoring case, so "abc" and "ABC" address the same entry.
        /// </summary>
        private readonly Dictionary<string, string> _camposChaveAcessoPorTabela = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Rounding precision in decimal places: 4 for quantities, 10 for unit prices, 2 for
        /// totals.
        /// </summary>
        public const int SEFAZ_DECIMAL_FOR_QUANTITY = 4;
        public const int SEFAZ_DECIMAL_FOR_PRICE = 10;
        public const int SEFAZ_DECIMAIAS_FOR_TOTAL = 2;

        /// <summary>
        /// Only the process and the serial-number list are set here; every other collection field
        /// stays null until its loader runs.
        /// </summary>
        public NotaFiscalMapper(Process pProcess)
        {
            _process = pProcess;
            _notaFiscalItemSerie = new List<NotaFiscalItemSerie>();
        }

        /// <summary>
        /// Fills just the header data needed to identify the nota, without loading lines, the
        /// partner or _entidade.
        /// </summary>
        public NotaFiscal ObterChaveDaNotaFiscal(bool autorizacao = false)
        {
            if (_notaFiscal == null)
            {
                _notaFiscal = new NotaFiscal();
            }

            // The company setting is read by company id, while Validate checks the global setting
            // returned by GetSetting.
            _settingCompany = _settService.GetSettingByCompanyId(_process.CompanyId);
            _settService.Validate(_settService.GetSetting());

            LOG.Debug("Obtendo documento do banco de dados.");

            _companySource = _compService.GetByKey(_process.CompanyId);

            _doc = Nampula.DI.B1.Helpers.B1Helper.GetDocument(_process.DocEntry, (eDocumentObjectType)_process.DocType, _companySource.CompanyDb);

            _notaFiscal.ModeloFiscal = _process.ModelId;
            // IsNfce is true only when the model is exactly "65"; any other model, including 55,
            // leaves it false.
            _notaFiscal.Opcoes.IsNfce = _notaFiscal.ModeloFiscal == "65";
            _notaFiscal.Opcoes.NaoEnviarDataNfce = _settingCompany.NaoEnviarDataNfce;
            _notaFiscal.Serie = _doc.SeriesStr.MaxLength(3);
            _notaFiscal.NumeroNf = _doc.Serial;
            _notaFiscal.DataEmissaoNfe = _doc.DocDate;
            // The NF-e emission date combines DocDate with the document's own DocTime, cast to
            // short for the helper, whereas the NFC-e date below is built from DocDate alone.
            _notaFiscal.DataEmissaoNfe = AdicionaHoraDoSapEmUmaData(_notaFiscal.DataEmissaoNfe, (short)_doc.DocTime);

            _notaFiscal.DataEmissaoNfce = _doc.DocDate;
            _notaFiscal.DataEmissaoNfce = AdicionarDataDoSapComHoraDoServidor(_doc.DocDate);
            _notaFiscal.ProvedorSefazIdEnum = _settingCompany.ProvedorSefazIdEnum;
            return _notaFiscal;
        }

        // A nota é montada por inteiro também quando pedida a montagem mínima para o canhoto (montagemMinimaCanhoto).
        public NotaFiscal GetNotaFiscal(bool autorizacao = false, bool montagemMinimaCanhoto = false)
        {
            // Created lazily, just as in ObterChaveDaNotaFiscal.
            if (_notaFiscal == null)
                _notaFiscal = new NotaFiscal();

            // Kept in a field so that the fill methods called later can see whether this run is an
            // authorization.
            _processoDeAutorizacao = autorizacao;

            _settService.Validate(_settService.GetSetting());

            LOG.Debug("Obtendo documento do banco de dados.");

            // Has to come first: it sets _entidade and _doc, which the period check below
            // dereferences.
            FillDoc();

            // The period check runs only when authorizing and the entity has BloquearDocPorPeriodo
            // set. A non-empty message becomes an exception that aborts before FillNotaFiscal,
            // although FillDoc has already written some options and time-zone data into
            // _notaFiscal.
            if (_processoDeAutorizacao && _entidade.BloquearDocPorPeriodo)
            {
                string validator = _servicoDoPeriodoContabil.ValidarPeriodoContabil(_doc.DocDate, _doc.DBName);

                if (!string.IsNullOrEmpty(validator))
                    throw new Exception(validator);
            }

            LOG.Debug("Preparando a nota fiscal para geração de XML.");

            FillNotaFiscal();

            return _notaFiscal;
        }

        /// <summary>
        /// Order matters here: _entidade must exist before the administration lookup uses its
        /// CompanyDb, and _doc with its lines must be loaded before the Carregar and Set steps that
        /// read it.
        /// </summary>
        private void FillDoc()
        {
            _settingCompany = _settService.GetSettingByCompanyId(_process.CompanyId);
            _entidade = DBTaxOne.GetByKey<Entidade>(_process.CompanyId, "Entidade");
            _adm = Nampula.DI.B1.Helpers.B1Helper.GetAdministration(_entidade.CompanyDb);
            _settService.Validate(_settService.GetSetting());

            _companySource = _compService.GetByKey(_process.CompanyId);

            // The document is read from the company source's CompanyDb, while the administration
            // above comes from _entidade.CompanyDb.
            _doc = Nampula.DI.B1.Helpers.B1Helper.GetDocument(_process.DocEntry, (eDocumentObjectType)_process.DocType, _companySource.CompanyDb);
            _doc.FillLines();
            _doc.FillExpenses();
            _doc.FillTaxExtension();
            _doc.FillInstallments();
            CarregarFusoHorario();
            CarregarParametrosNfe400();
            CarregarParametrosDeExportacao();
            CarregarParametrosGtin();
            CarregarImpostoRetido();
            CarregarCamposDeUsuario();
            CarregarParceiro();
            CarregarItens();
            CarregarCfops();
            CarregarRelevanciItens();
            CarregarBeneficioFiscal();
            CarregarUtilizacoes();
            SetReverseInvoice(_doc);
            SetDeliveryByReverseInvoice(_doc);
            SetNfeConjugada(_doc);
            // Reads Opcoes.IsReservedInvoice and IsEntregaVinculadaNfFutura as they stand after
            // the reverse-invoice and delivery steps just above, so it has to stay after them.
            CarregarIpiOutros();
            // Both lookups filter on the CompanyId of the loaded company setting, which is why
            // they come after _settingCompany is assigned.
            _pattern = DBInvOne.GetAll<SettingPattern>(new KeyValuePair<string, object>(SettingPattern.FieldsName.CompanyId, _settingCompany.CompanyId));
            _catalogObjTypes = DBInvOne.GetAll<SettingCompanyCatalogObjType>(new KeyValuePair<string, object>(SettingCompanyCatalogObjType.FieldsName.CompanyId, _settingCompany.CompanyId));
            CarregarCategorias();
            SetTaxCompl(_doc);
        }

        /// <summary>
        /// Chooses the IPI flag for a future-delivery NF-e in three cases. For a reserved invoice
        /// it takes the flag from the process. For a delivery linked to a future-delivery nota it
        /// reads U_TX_DesctNfFut from the document. Any other document gets true.
        /// </summary>
        private void CarregarIpiOutros()
        {
            if (_notaFiscal.Opcoes.IsReservedInvoice)
            {
                _notaFiscal.Opcoes.DestacarIpiNaNfeFutura = _process.DestacarIpiNfeFutura;
                return;
            }
            if (_notaFiscal.Opcoes.IsEntregaVinculadaNfFutura)
            {
                _notaFiscal.Opcoes.DestacarIpiNaNfeFutura = DeveDestacarIpiNoDocumentoTransmitido();
                return;
            }

            _notaFiscal.Opcoes.DestacarIpiNaNfeFutura = true;
        }

        /// <summary>
        /// Returns false when the document table has no U_TX_DesctNfFut column, so the user-field
        /// query never runs against a missing column; otherwise only the exact value "Y" counts, so
        /// "N", "y" or an empty value all give false.
        /// </summary>
        private bool DeveDestacarIpiNoDocumentoTransmitido()
        {
            if (!ExistColumnInSboTable(_doc.TableName, "U_TX_DesctNfFut"))
            {
                return false;
            }

            return _settService.GetUserFieldValue("U_TX_DesctNfFut", _doc.DBName, _doc.TableName, _doc.DocEntry) == "Y";
        }

        /// <summary>
        /// Copies the entity's time-zone settings onto the nota; it relies on _entidade, which
        /// FillDoc loads earlier.
        /// </summary>
        private void CarregarFusoHorario()
        {
            _notaFiscal.FusoHorarioPersonalizado = _entidade.FusoHorarioPersonalizado;
            _notaFiscal.FusoHorarioId = _entidade.FusoHorarioId;
            _notaFiscal.FusoHorarioDeVerao = _entidade.FusoHorarioVerao;
            _notaFiscal.DataHoraUsuarilLogado = _entidade.DataHoraUsuarioLogado;
        }
        private void CarregarImpostoRetido()
        {
            // The store is keyed by the document's database, DocEntry and ObjType, so it must be
            // rebuilt whenever _doc changes.
            _taxSum = new TaxAmountStore(_doc.DBName, _doc.DocEntry, _doc.ObjType, false);
        }

        private void CarregarParceiro()
        {
            // The partner is looked up by the document's CardCode in the document's own database.
            _partner = Nampula.DI.B1.Helpers.B1Helper.GetBusinessPartner(_doc.CardCode, _doc.DBName);
        }

        /// <summary>
        /// Groups the entity's category rows by tax type. For example, rows (A,10), (A,12) and
        /// (B,7) give {A: [10, 12], B: [7]}. A tax type with no rows gets no key at all, so reading
        /// it through the indexer throws instead of returning an empty list. Note that the filter
        /// passes the setting's CompanyId as EntidadeId.
        /// </summary>
        private void CarregarCategorias()
        {
            _taxCategories = DBTaxOne.GetAll<EntidadeCategoriaImposto>(new KeyValuePair<string, object>(EntidadeCategoriaImposto.FieldsName.EntidadeId, _settingCompany.CompanyId))
                .GroupBy(c => c.TipoImpostoEnum)
                .ToDictionary(c => c.Key, d => d.Select(c => c.CategoriaImpostoId)
                .ToList());
        }
    }
}
