/*
 * Presents one settings row as typed C# properties. Each property reads its backing column object
 * through a typed accessor (GetBoolean, GetBool, GetString, GetInt32, GetInt16 or GetDateTime) and
 * writes by assigning that object's Value. The enum-typed properties keep no state of their own:
 * they cast to and from an integer id property, so the id and the enum view always agree. A few
 * methods at the end combine several settings into one yes/no answer: whether a catalog-based
 * product lookup applies for a given direction, whether ConsiderarCstIcmsDoXml applies to a given
 * model, and whether either SEFAZ flag is on. The setters do no range, format or null checks
 * before assigning Value.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Nampula.DI;
using System.Xml.Serialization;
using TaxOne.Tipos;
using InvoiceOne.DI.Processes;
using System.Data.SqlTypes;

namespace InvoiceOne.DI.Importers
{
    public partial class ReceiptSetting : TableAdapter
    {
        /// <summary>
        /// Holds table-level metadata. TableName is static readonly rather than const, so other
        /// assemblies read the value at run time instead of compiling a copy of it into themselves.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "ReceiptSetting";
        }
        /// <summary>
        /// Every property below follows the same pattern. The getter converts the column object's
        /// value through a typed accessor, and the setter assigns the given value to Value. The
        /// property keeps no copy of its own, so a read right after a write goes back through the
        /// accessor.
        /// </summary>
        public bool PreencherProjetoPn
        {
            get
            {
                return m_PreencherProjetoPn.GetBoolean();
            }
            set
            {
                m_PreencherProjetoPn.Value = value;
            }
        }
        /// <summary>
        /// HabilitarParceiroGenerico and ParceiroGenerico are separate columns and nothing here
        /// links them. Setting the flag does not require a partner string, and clearing it does not
        /// clear the string, so readers must check both.
        /// </summary>
        public bool HabilitarParceiroGenerico
        {
            get
            {
                return m_HabilitarParceiroGenerico.GetBoolean();
            }
            set
            {
                m_HabilitarParceiroGenerico.Value = value;
            }
        }
        /// <summary>
        /// Stored as a string and assigned as given; an empty or null assignment is passed straight
        /// to Value.
        /// </summary>
        public string ParceiroGenerico
        {
            get
            {
                return m_ParceiroGenerico.GetString();
            }
            set
            {
                m_ParceiroGenerico.Value = value;
            }
        }
        /// <summary>
        /// Independent of UltimoNumeroConsultado below; turning this flag off leaves the stored
        /// string untouched.
        /// </summary>
        public bool HabilitarConsultaSevPrestados
        {
            get
            {
                return m_HabilitarConsultaSevPrestados.GetBoolean();
            }
            set
            {
                m_HabilitarConsultaSevPrestados.Value = value;
            }
        }
        /// <summary>
        /// Kept as a string rather than a number, so the caller has to parse it before any
        /// arithmetic or numeric ordering.
        /// </summary>
        public string UltimoNumeroConsultado
        {
            get
            {
                return m_UltimoNumeroConsultado.GetString();
            }
            set
            {
                m_UltimoNumeroConsultado.Value = value;
            }
        }
        /// <summary>
        /// HabilitarInclusaoItemSaida, ItemSaidaGrupo and the three Item*Saida flags are five
        /// independent columns. Writing one never updates another, so any consistency between them
        /// is up to the caller.
        /// </summary>
        public bool HabilitarInclusaoItemSaida
        {
            get
            {
                return m_HabilitarInclusaoItemSaida.GetBoolean();
            }
            set
            {
                m_HabilitarInclusaoItemSaida.Value = value;
            }
        }
        /// <summary>
        /// Read through GetInt32. The setter accepts any int, including zero and negatives, without
        /// checking it against any list of groups.
        /// </summary>
        public int ItemSaidaGrupo
        {
            get
            {
                return m_ItemSaidaGrupo.GetInt32();
            }
            set
            {
                m_ItemSaidaGrupo.Value = value;
            }
        }
        /// <summary>
        /// One of three separate Saida flags. Several can be true at once, because nothing here
        /// makes them exclusive.
        /// </summary>
        public bool ItemEstoqueSaida
        {
            get
            {
                return m_ItemEstoqueSaida.GetBoolean();
            }
            set
            {
                m_ItemEstoqueSaida.Value = value;
            }
        }
        public bool ItemVendaSaida
        {
            get
            {
                return m_ItemVendaSaida.GetBoolean();
            }
            set
            {
                m_ItemVendaSaida.Value = value;
            }
        }
        public bool ItemCompraSaida
        {
            get
            {
                return m_ItemCompraSaida.GetBoolean();
            }
            set
            {
                m_ItemCompraSaida.Value = value;
            }
        }
        /// <summary>
        /// A single flag read through GetBoolean; it is not tied to any of the item-inclusion
        /// settings around it.
        /// </summary>
        public bool IncluirFormasDePagamentoNoPn
        {
            get
            {
                return m_IncluirFormasDePagamentoNoPn.GetBoolean();
            }
            set
            {
                m_IncluirFormasDePagamentoNoPn.Value = value;
            }
        }
        /// <summary>
        /// Mirrors the Saida set above with its own columns, so the Entrada and Saida values can
        /// differ freely.
        /// </summary>
        public bool HabilitarInclusaoItemEntrada
        {
            get
            {
                return m_HabilitarInclusaoItemEntrada.GetBoolean();
            }
            set
            {
                m_HabilitarInclusaoItemEntrada.Value = value;
            }
        }
        /// <summary>
        /// Integer column like ItemSaidaGrupo, with no range check on assignment.
        /// </summary>
        public int ItemEntradaGrupo
        {
            get
            {
                return m_ItemEntradaGrupo.GetInt32();
            }
            set
            {
                m_ItemEntradaGrupo.Value = value;
            }
        }
        public bool ItemEstoqueEntrada
        {
            get
            {
                return m_ItemEstoqueEntrada.GetBoolean();
            }
            set
            {
                m_ItemEstoqueEntrada.Value = value;
            }
        }
        public bool ItemVendaEntrada
        {
            get
            {
                return m_ItemVendaEntrada.GetBoolean();
            }
            set
            {
                m_ItemVendaEntrada.Value = value;
            }
        }
        public bool ItemCompraEntrada
        {
            get
            {
                return m_ItemCompraEntrada.GetBoolean();
            }
            set
            {
                m_ItemCompraEntrada.Value = value;
            }
        }
        /// <summary>
        /// Plain integer read through GetInt32; any value is stored as given.
        /// </summary>
        public int SerieItem
        {
            get
            {
                return m_SerieItem.GetInt32();
            }
            set
            {
                m_SerieItem.Value = value;
            }
        }
        /// <summary>
        /// A single flag read through GetBoolean, independent of the Entrada and Saida item
        /// settings.
        /// </summary>
        public bool CadastrarItemNoCatalogDoPn
        {
            get
            {
                return m_CadastrarItemNoCatalogDoPn.GetBoolean();
            }
            set
            {
                m_CadastrarItemNoCatalogDoPn.Value = value;
            }
        }
        /// <summary>
        /// Held as a plain int rather than an enum, so callers see the raw number and no cast
        /// restricts it.
        /// </summary>
        public int TipoMaterialSaida
        {
            get
            {
                return m_TipoMaterialSaida.GetInt32();
            }
            set
            {
                m_TipoMaterialSaida.Value = value;
            }
        }
        /// <summary>
        /// Separate column from TipoMaterialSaida; the two can hold different values.
        /// </summary>
        public int TipoMaterialEntrada
        {
            get
            {
                return m_TipoMaterialEntrada.GetInt32();
            }
            set
            {
                m_TipoMaterialEntrada.Value = value;
            }
        }
        public bool ConsiderarDocumentoDeReferencia
        {
            get
            {
                return m_ConsiderarDocumentoDeReferencia.GetBoolean();
            }
            set
            {
                m_ConsiderarDocumentoDeReferencia.Value = value;
            }
        }
        /// <summary>
        /// Wraps the integer MaisDeUmPedidoDeVendaUsarId. Both this property and that id read and
        /// write the same stored value, so changing either one changes the other's next read.
        /// </summary>
        public MaisDeUmPedidoDeCompraUsarEnum MaisDeUmPedidoDeVendaUsarEnum
        {
            get
            {
                // A C# enum cast does not check membership. An id of 99 with no named member still
                // comes back as an enum value holding 99 instead of throwing.
                return (MaisDeUmPedidoDeCompraUsarEnum)this.MaisDeUmPedidoDeVendaUsarId;
            }
            set
            {
                // Stores the enum's underlying integer, so the column only ever sees the numeric
                // form.
                this.MaisDeUmPedidoDeVendaUsarId = (int)value;
            }
        }
        public bool ValidarPosicaoNcm
        {
            get
            {
                return m_ValidarPosicaoNcm.GetBoolean();
            }
            set
            {
                m_ValidarPosicaoNcm.Value = value;
            }
        }
        public bool NaoConsiderarUtilizacaoDoPedido
        {
            get
            {
                return m_NaoConsiderarUtilizacaoDoPedido.GetBoolean();
            }
            set
            {
                m_NaoConsiderarUtilizacaoDoPedido.Value = value;
            }
        }
        public bool AtribuirDocBaseTagXTexto
        {
            get
            {
                return m_AtribuirDocBaseTagXTexto.GetBoolean();
            }
            set
            {
                m_AtribuirDocBaseTagXTexto.Value = value;
            }
        }
        public bool NroRefClienteVendas
        {
            get
            {
                return m_NroRefClienteVendas.GetBoolean();
            }
            set
            {
                m_NroRefClienteVendas.Value = value;
            }
        }
        public bool AtribuirAdiantamentoPedidoVenda
        {
            get
            {
                return m_AtribuirAdiantamentoPedidoVenda.GetBoolean();
            }
            set
            {
                m_AtribuirAdiantamentoPedidoVenda.Value = value;
            }
        }
        public bool UsarChaveAcessoRefNfSaida
        {
            get
            {
                return m_UsarChaveAcessoRefNfSaida.GetBoolean();
            }
            set
            {
                m_UsarChaveAcessoRefNfSaida.Value = value;
            }
        }
        public bool ValidarQtdParcelaPedidoVenda
        {
            get
            {
                return m_ValidarQtdParcelaPedidoVenda.GetBoolean();
            }
            set
            {
                m_ValidarQtdParcelaPedidoVenda.Value = value;
            }
        }
        public bool ConsiderarConfigFeriadoSap
        {
            get
            {
                return m_ConsiderarConfigFeriadoSap.GetBoolean();
            }
            set
            {
                m_ConsiderarConfigFeriadoSap.Value = value;
            }
        }
        public bool SelecaoManualFornecedorDuplicado
        {
            get
            {
                return m_SelecaoManualFornecedorDuplicado.GetBoolean();
            }
            set
            {
                m_SelecaoManualFornecedorDuplicado.Value = value;
            }
        }
        public bool BloquearEnvioDeEventosParaImportados
        {
            get
            {
                return m_BloquearEnvioDeEventosParaImportados.GetBoolean();
            }
            set
            {
                m_BloquearEnvioDeEventosParaImportados.Value = value;
            }
        }
        /// <summary>
        /// DateTime read through GetDateTime. Nothing here moves it forward; whatever code runs a
        /// query has to assign the new value.
        /// </summary>
        public DateTime DataDoUltimoDocNfse
        {
            get
            {
                return m_DataDoUltimoDocNfse.GetDateTime();
            }
            set
            {
                m_DataDoUltimoDocNfse.Value = value;
            }
        }
        /// <summary>
        /// From here on many flags are read with GetBool instead of GetBoolean. Both return bool,
        /// and the setter side is the same.
        /// </summary>
        public bool ConsiderarDespesaDocBase
        {
            get
            {
                return m_ConsiderarDespesaDocBase.GetBool();
            }
            set
            {
                m_ConsiderarDespesaDocBase.Value = value;
            }
        }
        public bool HabilitarNftsAdn
        {
            get
            {
                return m_HabilitarNftsAdn.GetBool();
            }
            set
            {
                m_HabilitarNftsAdn.Value = value;
            }
        }
        /// <summary>
        /// Integer read through GetInt32, with no set of allowed values enforced on assignment.
        /// </summary>
        public int AmbienteAdnNfse
        {
            get
            {
                return m_AmbienteAdnNfse.GetInt32();
            }
            set
            {
                m_AmbienteAdnNfse.Value = value;
            }
        }
        /// <summary>
        /// Kept as a string, so ordinal string order is not numeric order. For example, "9" sorts
        /// after "10", so parse the value before comparing successive values.
        /// </summary>
        public string UltimoNsuAdn
        {
            get
            {
                return m_UltimoNsuAdn.GetString();
            }
            set
            {
                m_UltimoNsuAdn.Value = value;
            }
        }
        /// <summary>
        /// Separate DateTime column from DataDoUltimoDocAdnNfse below; updating one does not touch
        /// the other.
        /// </summary>
        public DateTime UltimaConsultaAdnPorNsu
        {
            get
            {
                return m_UltimaConsultaAdnPorNsu.GetDateTime();
            }
            set
            {
                m_UltimaConsultaAdnPorNsu.Value = value;
            }
        }
        public DateTime DataDoUltimoDocAdnNfse
        {
            get
            {
                return m_DataDoUltimoDocAdnNfse.GetDateTime();
            }
            set
            {
                m_DataDoUltimoDocAdnNfse.Value = value;
            }
        }
        /// <summary>
        /// A string path or location stored as given; the property itself never checks it.
        /// </summary>
        public string CaminhoXmlNsu
        {
            get
            {
                return m_CaminhoXmlNsu.GetString();
            }
            set
            {
                m_CaminhoXmlNsu.Value = value;
            }
        }
        /// <summary>
        /// One of several independent DateTime settings in this class; each must be assigned on its
        /// own.
        /// </summary>
        public DateTime UltimaConsultaNfsePorNsu
        {
            get
            {
                return m_UltimaConsultaNfsePorNsu.GetDateTime();
            }
            set
            {
                m_UltimaConsultaNfsePorNsu.Value = value;
            }
        }
        public bool DesconsiderarPnInativo
        {
            get
            {
                return m_DesconsiderarPnInativo.GetBool();
            }
            set
            {
                m_DesconsiderarPnInativo.Value = value;
            }
        }
        /// <summary>
        /// Flag that stands apart from the item code and name columns below; setting it does not
        /// fill them.
        /// </summary>
        public bool ReembolsoNfse
        {
            get
            {
                return m_ReembolsoNfse.GetBool();
            }
            set
            {
                m_ReembolsoNfse.Value = value;
            }
        }
        /// <summary>
        /// ItemCodeReembolsoNfse and ItemNameReembolsoNfse are separate strings, so the code and
        /// the name can drift apart unless the caller writes them together.
        /// </summary>
        public string ItemCodeReembolsoNfse
        {
            get
            {
                return m_ItemCodeReembolsoNfse.GetString();
            }
            set
            {
                m_ItemCodeReembolsoNfse.Value = value;
            }
        }
        public string ItemNameReembolsoNfse
        {
            get
            {
                return m_ItemNameReembolsoNfse.GetString();
            }
            set
            {
                m_ItemNameReembolsoNfse.Value = value;
            }
        }
        /// <summary>
        /// Integer id that backs ProvedorExternoEnum below.
        /// </summary>
        public int ProvedorExternoId
        {
            get
            {
                return m_ProvedorExternoId.GetInt32();
            }
            set
            {
                m_ProvedorExternoId.Value = value;
            }
        }
        /// <summary>
        /// The getter casts ProvedorExternoId to the enum and the setter converts back through
        /// To&lt;int&gt;(). Both views therefore share one stored integer, and an unnamed id still
        /// casts without error.
        /// </summary>
        public ProvedorExternoEnum ProvedorExternoEnum
        {
            get
            {
                return (ProvedorExternoEnum)this.ProvedorExternoId;
            }
            set
            {
                this.ProvedorExternoId = value.To<int>();
            }
        }
        /// <summary>
        /// The production and test URLs are separate columns. Which one is used is decided by
        /// whoever reads HabilitarProvedorExternoTeste, not by these properties.
        /// </summary>
        public string UrlDeProducaoDoProvedorExterno
        {
            get
            {
                return m_UrlDeProducaoDoProvedorExterno.GetString();
            }
            set
            {
                m_UrlDeProducaoDoProvedorExterno.Value = value;
            }
        }
        public string UrlDeTesteDoProvedorExterno
        {
            get
            {
                return m_UrlDeTesteDoProvedorExterno.GetString();
            }
            set
            {
                m_UrlDeTesteDoProvedorExterno.Value = value;
            }
        }
        /// <summary>
        /// Credentials are held like every other string setting; this property adds no masking or
        /// encoding of its own.
        /// </summary>
        public string TokenDoProvedorExterno
        {
            get
            {
                return m_TokenDoProvedorExterno.GetString();
            }
            set
            {
                m_TokenDoProvedorExterno.Value = value;
            }
        }
        public string SecretDoProvedorExterno
        {
            get
            {
                return m_SecretDoProvedorExterno.GetString();
            }
            set
            {
                m_SecretDoProvedorExterno.Value = value;
            }
        }
        /// <summary>
        /// Despite the Id suffix this is a string column, unlike the int ProvedorExternoId.
        /// </summary>
        public string PermicaoApiExternaId
        {
            get
            {
                return m_PermicaoApiExternaId.GetString();
            }
            set
            {
                m_PermicaoApiExternaId.Value = value;
            }
        }
        public string DiretorioProvedorExterno
        {
            get
            {
                return m_DiretorioProvedorExterno.GetString();
            }
            set
            {
                m_DiretorioProvedorExterno.Value = value;
            }
        }
        /// <summary>
        /// Only a flag. Choosing between UrlDeProducaoDoProvedorExterno and
        /// UrlDeTesteDoProvedorExterno happens where it is read.
        /// </summary>
        public bool HabilitarProvedorExternoTeste
        {
            get
            {
                return m_HabilitarProvedorExternoTeste.GetBool();
            }
            set
            {
                m_HabilitarProvedorExternoTeste.Value = value;
            }
        }
        /// <summary>
        /// Integer read through GetInt32. No unit or minimum is enforced here, so zero or negative
        /// values are stored as given.
        /// </summary>
        public int TempoDeEsperaConsultaExterna
        {
            get
            {
                return m_TempoDeEsperaConsultaExterna.GetInt32();
            }
            set
            {
                m_TempoDeEsperaConsultaExterna.Value = value;
            }
        }
        /// <summary>
        /// HabilitarDownloadDanfeExterno and HabilitarDownloadXmlNfseExterno are independent flags,
        /// so both, either or neither can be on.
        /// </summary>
        public bool HabilitarDownloadDanfeExterno
        {
            get
            {
                return m_HabilitarDownloadDanfeExterno.GetBool();
            }
            set
            {
                m_HabilitarDownloadDanfeExterno.Value = value;
            }
        }
        public bool HabilitarDownloadXmlNfseExterno
        {
            get
            {
                return m_HabilitarDownloadXmlNfseExterno.GetBool();
            }
            set
            {
                m_HabilitarDownloadXmlNfseExterno.Value = value;
            }
        }
        public bool HabilitaInclusaoDeDocumentosDeMarketing
        {
            get
            {
                return m_HabilitaInclusaoDeDocumentosDeMarketing.GetBool();
            }
            set
            {
                m_HabilitaInclusaoDeDocumentosDeMarketing.Value = value;
            }
        }
        /// <summary>
        /// AdicionarDocumentoNFeQive and the three flags after it form one switch per document
        /// type, each in its own column and read through GetBool.
        /// </summary>
        public bool AdicionarDocumentoNFeQive
        {
            get
            {
                return m_AdicionarDocumentoNFeQive.GetBool();
            }
            set
            {
                m_AdicionarDocumentoNFeQive.Value = value;
            }
        }
        public bool AdicionarDocumentoNFSeQive
        {
            get
            {
                return m_AdicionarDocumentoNFSeQive.GetBool();
            }
            set
            {
                m_AdicionarDocumentoNFSeQive.Value = value;
            }
        }
        public bool AdicionarDocumentoCTeQive
        {
            get
            {
                return m_AdicionarDocumentoCTeQive.GetBool();
            }
            set
            {
                m_AdicionarDocumentoCTeQive.Value = value;
            }
        }
        public bool AdicionarDocumentoNFComQive
        {
            get
            {
                return m_AdicionarDocumentoNFComQive.GetBool();
            }
            set
            {
                m_AdicionarDocumentoNFComQive.Value = value;
            }
        }
        /// <summary>
        /// A single flag read through GetBool, unrelated to the Qive flags above it.
        /// </summary>
        public bool ImportarNFSeViaEmail
        {
            get
            {
                return m_ImportarNFSeViaEmail.GetBool();
            }
            set
            {
                m_ImportarNFSeViaEmail.Value = value;
            }
        }
        public bool AtivarCampoUsuarioPerfilPn
        {
            get
            {
                return m_AtivarCampoUsuarioPerfilPn.GetBool();
            }
            set
            {
                m_AtivarCampoUsuarioPerfilPn.Value = value;
            }
        }
        /// <summary>
        /// ConsiderarValorLiquidoNfseSp and ConsiderarValorLiqNfseExcel, together with
        /// ConsiderarValorLiqNfseAdn further down, are separate flags. Turning one on does not
        /// affect the others.
        /// </summary>
        public bool ConsiderarValorLiquidoNfseSp
        {
            get
            {
                return m_ConsiderarValorLiquidoNfseSp.GetBool();
            }
            set
            {
                m_ConsiderarValorLiquidoNfseSp.Value = value;
            }
        }
        public bool ConsiderarValorLiqNfseExcel
        {
            get
            {
                return m_ConsiderarValorLiqNfseExcel.GetBool();
            }
            set
            {
                m_ConsiderarValorLiqNfseExcel.Value = value;
            }
        }
        /// <summary>
        /// Reads through GetBoolean, while most flags around it use GetBool; both yield bool.
        /// </summary>
        public bool AjustarDpiNoPdf
        {
            get
            {
                return m_AjustarDpiNoPdf.GetBoolean();
            }
            set
            {
                m_AjustarDpiNoPdf.Value = value;
            }
        }
        /// <summary>
        /// CadastrarItemManualEntrada and CadastrarItemManualSaida are separate columns, matching
        /// the Entrada/Saida split used by the item settings earlier in the class.
        /// </summary>
        public bool CadastrarItemManualEntrada
        {
            get
            {
                return m_CadastrarItemManualEntrada.GetBool();
            }
            set
            {
                m_CadastrarItemManualEntrada.Value = value;
            }
        }
        public bool CadastrarItemManualSaida
        {
            get
            {
                return m_CadastrarItemManualSaida.GetBool();
            }
            set
            {
                m_CadastrarItemManualSaida.Value = value;
            }
        }
        public bool ValidarExistenciaDocBase
        {
            get
            {
                return m_ValidarExistenciaDocBase.GetBool();
            }
            set
            {
                m_ValidarExistenciaDocBase.Value = value;
            }
        }
        public bool ConsiderarValorLiqNfseAdn
        {
            get
            {
                return m_ConsiderarValorLiqNfseAdn.GetBool();
            }
            set
            {
                m_ConsiderarValorLiqNfseAdn.Value = value;
            }
        }
        /// <summary>
        /// Independent of ConsiderarValorLiqNfseAdn just above it; the two flags do not depend on
        /// each other here.
        /// </summary>
        public bool ConsidarVliqNfseImpostoRetido
        {
            get
            {
                return m_ConsidarVliqNfseImpostoRetido.GetBool();
            }
            set
            {
                m_ConsidarVliqNfseImpostoRetido.Value = value;
            }
        }
        public bool AtivarItensAdmLoteAutomatico
        {
            get
            {
                return m_AtivarItensAdmLoteAutomatico.GetBool();
            }
            set
            {
                m_AtivarItensAdmLoteAutomatico.Value = value;
            }
        }
        /// <summary>
        /// The value is stored through a full int setter but read back through GetInt16.
        /// </summary>
        public int MetodoAdminItemPorLote
        {
            get
            {
                // The short returned by GetInt16 is widened to int implicitly. A value that fits
                // in Int16, such as 2, reads back unchanged as 2.
                return m_MetodoAdminItemPorLote.GetInt16();
            }
            set
            {
                m_MetodoAdminItemPorLote.Value = value;
            }
        }
        public bool DesconsiderarGrupoRastro
        {
            get
            {
                return m_DesconsiderarGrupoRastro.GetBoolean();
            }
            set
            {
                m_DesconsiderarGrupoRastro.Value = value;
            }
        }
        /// <summary>
        /// A single flag read through GetBoolean, independent of ValidarManifesto below.
        /// </summary>
        public bool HabilitarConfirmacaoOpercaoAutomatico
        {
            get
            {
                return m_HabilitarConfirmacaoOpercaoAutomatico.GetBoolean();
            }
            set
            {
                m_HabilitarConfirmacaoOpercaoAutomatico.Value = value;
            }
        }
        public bool ProcurarPnPorTagTexto
        {
            get
            {
                return m_ProcurarPnPorTagTexto.GetBoolean();
            }
            set
            {
                m_ProcurarPnPorTagTexto.Value = value;
            }
        }
        /// <summary>
        /// A single flag read through GetBoolean; no other property reads it here.
        /// </summary>
        public bool SalvarXmlMultiEmpresasXml
        {
            get
            {
                return m_SalvarXmlMultiEmpresasXml.GetBoolean();
            }
            set
            {
                m_SalvarXmlMultiEmpresasXml.Value = value;
            }
        }
        public bool ValidarManifesto
        {
            get
            {
                return m_ValidarManifesto.GetBoolean();
            }
            set
            {
                m_ValidarManifesto.Value = value;
            }
        }
        public bool HabilitarInventApps
        {
            get
            {
                return m_HabilitarInventApps.GetBoolean();
            }
            set
            {
                m_HabilitarInventApps.Value = value;
            }
        }
        /// <summary>
        /// UrlCloudDfe, TokenCloudDfe and SecretCloudDfe are three independent strings. Nothing
        /// checks that all three are present together.
        /// </summary>
        public string UrlCloudDfe
        {
            get
            {
                return m_UrlCloudDfe.GetString();
            }
            set
            {
                m_UrlCloudDfe.Value = value;
            }
        }
        public string TokenCloudDfe
        {
            get
            {
                return m_TokenCloudDfe.GetString();
            }
            set
            {
                m_TokenCloudDfe.Value = value;
            }
        }
        public string SecretCloudDfe
        {
            get
            {
                return m_SecretCloudDfe.GetString();
            }
            set
            {
                m_SecretCloudDfe.Value = value;
            }
        }
        /// <summary>
        /// Separate from ConsiderarConfigFeriadoSap earlier; each flag is read on its own.
        /// </summary>
        public bool ConsiderarDataPgtFixaSap
        {
            get
            {
                return m_ConsiderarDataPgtFixaSap.GetBoolean();
            }
            set
            {
                m_ConsiderarDataPgtFixaSap.Value = value;
            }
        }
        /// <summary>
        /// Flag read through GetBool. The filtering itself happens wherever the flag is read.
        /// </summary>
        public bool ListarSomenteNotasImportadasPeloUsuarioLogado
        {
            get
            {
                return m_ListarSomenteNotasImportadasPeloUsuarioLogado.GetBool();
            }
            set
            {
                m_ListarSomenteNotasImportadasPeloUsuarioLogado.Value = value;
            }
        }
        public bool DesconsiderarDescontoNaLinhaDoItem
        {
            get
            {
                return m_DesconsiderarDescontoNaLinhaDoItem.GetBool();
            }
            set
            {
                m_DesconsiderarDescontoNaLinhaDoItem.Value = value;
            }
        }
        public bool ConsiderarMoedaCorrente
        {
            get
            {
                return m_ConsiderarMoedaCorrente.GetBool();
            }
            set
            {
                m_ConsiderarMoedaCorrente.Value = value;
            }
        }
        /// <summary>
        /// LicenciamentoAtivo, UltimaConsultaLicenciamento, DtLc and MensagemLicenciamento are four
        /// independent columns. Writing one does not update the others.
        /// </summary>
        public bool LicenciamentoAtivo
        {
            get
            {
                return m_LicenciamentoAtivo.GetBoolean();
            }
            set
            {
                m_LicenciamentoAtivo.Value = value;
            }
        }
        public DateTime UltimaConsultaLicenciamento
        {
            get
            {
                return m_UltimaConsultaLicenciamento.GetDateTime();
            }
            set
            {
                m_UltimaConsultaLicenciamento.Value = value;
            }
        }
        /// <summary>
        /// Stored as a string, unlike the DateTime properties beside it, so any parsing is left to
        /// the caller.
        /// </summary>
        public string DtLc
        {
            get
            {
                return m_DtLc.GetString();
            }
            set
            {
                m_DtLc.Value = value;
            }
        }
        public string MensagemLicenciamento
        {
            get
            {
                return m_MensagemLicenciamento.GetString();
            }
            set
            {
                m_MensagemLicenciamento.Value = value;
            }
        }
        public bool ConsiderarDataDoDocumentoNfseEntrada
        {
            get
            {
                return m_ConsiderarDataDoDocumentoNfseEntrada.GetBoolean();
            }
            set
            {
                m_ConsiderarDataDoDocumentoNfseEntrada.Value = value;
            }
        }
        /// <summary>
        /// Decides whether a partner-catalog lookup applies for the given direction. Which rule is
        /// used depends on ProductFoundByAdvanced.
        /// </summary>
        public bool ProductByCatalogPartnerEnabled(InOrOutEnum inOrOut)
        {
            // Advanced mode ignores ProductByCatalogPartner entirely and uses only the
            // per-direction entries in ListsOfFoundBy.
            if (this.ProductFoundByAdvanced)
            {
                // True when at least one entry matches the direction, is ByPartnerCatalog and is
                // Enabled. If the list is empty or nothing matches, Any returns false. For
                // example, a single enabled ByPartnerCatalog entry for the other direction gives
                // false.
                return this.ListsOfFoundBy.Any(c => c.InOrOutEnum == inOrOut && c.FoundByEnum == FoundByEnum.ByPartnerCatalog && c.Enabled);
            }

            // Non-advanced result is the negation of the stored flag: with ProductFoundByAdvanced
            // false, ProductByCatalogPartner false gives true, and true gives false.
            return !this.ProductByCatalogPartner;
        }


        /// <summary>
        /// Integer id that backs ProvedorIntegracaoIdEnum below.
        /// </summary>
        public int ProvedorIntegracaoId
        {
            get
            {
                return m_ProvedorIntegracaoId.GetInt32();
            }
            set
            {
                m_ProvedorIntegracaoId.Value = value;
            }
        }
        /// <summary>
        /// Same pairing as ProvedorExternoEnum: the getter casts ProvedorIntegracaoId and the
        /// setter converts through To&lt;int&gt;(), so both views share one stored integer.
        /// </summary>
        public ProvedorIntegracaoEnum ProvedorIntegracaoIdEnum
        {
            get
            {
                return (ProvedorIntegracaoEnum)this.ProvedorIntegracaoId;
            }
            set
            {
                this.ProvedorIntegracaoId = value.To<int>();
            }
        }
        public string UrlDeProducaoIntegracao
        {
            get
            {
                return m_UrlDeProducaoIntegracao.GetString();
            }
            set
            {
                m_UrlDeProducaoIntegracao.Value = value;
            }
        }
        public string UrlDeTesteIntegracao
        {
            get
            {
                return m_UrlDeTesteIntegracao.GetString();
            }
            set
            {
                m_UrlDeTesteIntegracao.Value = value;
            }
        }
        public string UsuarioIntegracao
        {
            get
            {
                return m_UsuarioIntegracao.GetString();
            }
            set
            {
                m_UsuarioIntegracao.Value = value;
            }
        }
        /// <summary>
        /// Held as a string like the other integration settings; this property adds no masking or
        /// encoding.
        /// </summary>
        public string SenhaIntegracao
        {
            get
            {
                return m_SenhaIntegracao.GetString();
            }
            set
            {
                m_SenhaIntegracao.Value = value;
            }
        }
        /// <summary>
        /// Only a flag. Choosing between UrlDeProducaoIntegracao and UrlDeTesteIntegracao happens
        /// where it is read.
        /// </summary>
        public bool UsarUrlDeTesteParaIntegracao
        {
            get
            {
                return m_UsarUrlDeTesteParaIntegracao.GetBool();
            }
            set
            {
                m_UsarUrlDeTesteParaIntegracao.Value = value;
            }
        }
        public string DiretorioParaIntegracao
        {
            get
            {
                return m_DiretorioParaIntegracao.GetString();
            }
            set
            {
                m_DiretorioParaIntegracao.Value = value;
            }
        }
        /// <summary>
        /// Integer read through GetInt32. No minimum is enforced, so zero is stored as given.
        /// </summary>
        public int ConsultarIntegracaoMinuto
        {
            get
            {
                return m_ConsultarIntegracaoMinuto.GetInt32();
            }
            set
            {
                m_ConsultarIntegracaoMinuto.Value = value;
            }
        }
        /// <summary>
        /// Integer read through GetInt32. It changes only when a caller assigns it; nothing here
        /// increments it.
        /// </summary>
        public int PaginaDaIntegracao
        {
            get
            {
                return m_PaginaDaIntegracao.GetInt32();
            }
            set
            {
                m_PaginaDaIntegracao.Value = value;
            }
        }

        /// <summary>
        /// Same structure as ProductByCatalogPartnerEnabled, but it checks BySuppCatNum entries and
        /// the ProductByCatalogManufacturer flag.
        /// </summary>
        public bool ProductByCatalogManufactureEnabled(InOrOutEnum inOrOut)
        {
            if (this.ProductFoundByAdvanced)
            {
                // True only when some entry matches the direction, is BySuppCatNum and is Enabled;
                // an empty ListsOfFoundBy yields false.
                return this.ListsOfFoundBy.Any(c => c.InOrOutEnum == inOrOut && c.FoundByEnum == FoundByEnum.BySuppCatNum && c.Enabled);
            }

            // Negated like the partner case: ProductByCatalogManufacturer false gives true.
            return !this.ProductByCatalogManufacturer;
        }
        /// <summary>
        /// Both conditions must hold. If ConsiderarCstIcmsDoXml is false, &amp;&amp; short-circuits
        /// and ModelosFiscaisParaCst is never enumerated. For example, with the flag true and
        /// entries whose ModelXml values are A and B, passing B gives true and passing C gives
        /// false. The comparison uses string ==, so it is case-sensitive, and a null modelo matches
        /// only entries whose ModelXml is null.
        /// </summary>
        public bool DeveConsiderarCstIcmsDoXml(string modelo)
        {
            return this.ConsiderarCstIcmsDoXml && this.ModelosFiscaisParaCst.Any(c => c.ModelXml == modelo);
        }
        /// <summary>
        /// True if either SefazEnabled or SefazCteEnabled is set. Because || short-circuits,
        /// SefazCteEnabled is read only when SefazEnabled is false.
        /// </summary>
        public bool SefazDfe()
        {
            return this.SefazEnabled || this.SefazCteEnabled;
        }
    }
}
