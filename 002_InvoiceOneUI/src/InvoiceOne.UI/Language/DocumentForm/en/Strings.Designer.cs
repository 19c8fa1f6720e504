#pragma warning disable 1591

namespace InvoiceOne.UI.Language.DocumentForm.en {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("InvoiceOne.UI.Language.DocumentForm.en.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Ambiente {
            get {
                return ResourceManager.GetString("Ambiente", resourceCulture);
            }
        }
        
        internal static string CaminhoNaoInformado {
            get {
                return ResourceManager.GetString("CaminhoNaoInformado", resourceCulture);
            }
        }
        
        internal static string ChaveNFe {
            get {
                return ResourceManager.GetString("ChaveNFe", resourceCulture);
            }
        }
        
        internal static string ComboNenhum {
            get {
                return ResourceManager.GetString("ComboNenhum", resourceCulture);
            }
        }
        
        internal static string ConfirmacaoEnvioEmail {
            get {
                return ResourceManager.GetString("ConfirmacaoEnvioEmail", resourceCulture);
            }
        }
        
        internal static string Danfe {
            get {
                return ResourceManager.GetString("Danfe", resourceCulture);
            }
        }
        
        internal static string DescricaoDeclaracaoExportacao {
            get {
                return ResourceManager.GetString("DescricaoDeclaracaoExportacao", resourceCulture);
            }
        }
        
        internal static string DescricaoXmlCancelamento {
            get {
                return ResourceManager.GetString("DescricaoXmlCancelamento", resourceCulture);
            }
        }
        
        internal static string DescricaoXmlEnvio {
            get {
                return ResourceManager.GetString("DescricaoXmlEnvio", resourceCulture);
            }
        }
        
        internal static string DescricaoXmlEstorno {
            get {
                return ResourceManager.GetString("DescricaoXmlEstorno", resourceCulture);
            }
        }
        
        internal static string DescricaoXmlInutilizacao {
            get {
                return ResourceManager.GetString("DescricaoXmlInutilizacao", resourceCulture);
            }
        }
        
        internal static string DescricaoXmlSEFAZ {
            get {
                return ResourceManager.GetString("DescricaoXmlSEFAZ", resourceCulture);
            }
        }
        
        internal static string DestinoOperacao {
            get {
                return ResourceManager.GetString("DestinoOperacao", resourceCulture);
            }
        }
        
        internal static string DIDocumento {
            get {
                return ResourceManager.GetString("DIDocumento", resourceCulture);
            }
        }
        
        internal static string DILinha {
            get {
                return ResourceManager.GetString("DILinha", resourceCulture);
            }
        }
        
        internal static string DocComplementar {
            get {
                return ResourceManager.GetString("DocComplementar", resourceCulture);
            }
        }
        
        internal static string EmailEnviadoSucesso {
            get {
                return ResourceManager.GetString("EmailEnviadoSucesso", resourceCulture);
            }
        }
        
        internal static string EnderecoEntrega {
            get {
                return ResourceManager.GetString("EnderecoEntrega", resourceCulture);
            }
        }
        
        internal static string EnderecoPN {
            get {
                return ResourceManager.GetString("EnderecoPN", resourceCulture);
            }
        }
        
        internal static string EnviarEmail {
            get {
                return ResourceManager.GetString("EnviarEmail", resourceCulture);
            }
        }
        
        internal static string Estornar {
            get {
                return ResourceManager.GetString("Estornar", resourceCulture);
            }
        }
        
        internal static string Eventos {
            get {
                return ResourceManager.GetString("Eventos", resourceCulture);
            }
        }
        
        internal static string ExceptionAlterarTipoEmissaoSemPermissao {
            get {
                return ResourceManager.GetString("ExceptionAlterarTipoEmissaoSemPermissao", resourceCulture);
            }
        }
        
        internal static string ExceptionCodigoEmpresaNaoDefinido {
            get {
                return ResourceManager.GetString("ExceptionCodigoEmpresaNaoDefinido", resourceCulture);
            }
        }
        
        internal static string ExceptionCodigoParceiroObrigatorio {
            get {
                return ResourceManager.GetString("ExceptionCodigoParceiroObrigatorio", resourceCulture);
            }
        }
        
        internal static string ExceptionDiretorioVisualizarXmlNaoConfigurado {
            get {
                return ResourceManager.GetString("ExceptionDiretorioVisualizarXmlNaoConfigurado", resourceCulture);
            }
        }
        
        internal static string ExceptionEnderecoNaoSelecionado {
            get {
                return ResourceManager.GetString("ExceptionEnderecoNaoSelecionado", resourceCulture);
            }
        }
        
        internal static string ExceptionJustificativaMinCaracteres {
            get {
                return ResourceManager.GetString("ExceptionJustificativaMinCaracteres", resourceCulture);
            }
        }
        
        internal static string ExceptionLinhaNaoSelecionada {
            get {
                return ResourceManager.GetString("ExceptionLinhaNaoSelecionada", resourceCulture);
            }
        }
        
        internal static string ExceptionMetodoRetornouNuloGetItemMatrix {
            get {
                return ResourceManager.GetString("ExceptionMetodoRetornouNuloGetItemMatrix", resourceCulture);
            }
        }
        
        internal static string ExceptionMetodoRetornouNuloGrid {
            get {
                return ResourceManager.GetString("ExceptionMetodoRetornouNuloGrid", resourceCulture);
            }
        }
        
        internal static string ExceptionNotaFiscalSaidaNaoEncontrada {
            get {
                return ResourceManager.GetString("ExceptionNotaFiscalSaidaNaoEncontrada", resourceCulture);
            }
        }
        
        internal static string ExceptionSelecioneParceiro {
            get {
                return ResourceManager.GetString("ExceptionSelecioneParceiro", resourceCulture);
            }
        }
        
        internal static string Exportacao {
            get {
                return ResourceManager.GetString("Exportacao", resourceCulture);
            }
        }
        
        internal static string FCI {
            get {
                return ResourceManager.GetString("FCI", resourceCulture);
            }
        }
        
        internal static string FollowUpNFe {
            get {
                return ResourceManager.GetString("FollowUpNFe", resourceCulture);
            }
        }
        
        internal static string GerandoXmlCaption {
            get {
                return ResourceManager.GetString("GerandoXmlCaption", resourceCulture);
            }
        }
        
        internal static string HistNenhumExistente {
            get {
                return ResourceManager.GetString("HistNenhumExistente", resourceCulture);
            }
        }
        
        internal static string Inutilizacao {
            get {
                return ResourceManager.GetString("Inutilizacao", resourceCulture);
            }
        }
        
        internal static string LocalExportacao {
            get {
                return ResourceManager.GetString("LocalExportacao", resourceCulture);
            }
        }
        
        internal static string LocalExpUF {
            get {
                return ResourceManager.GetString("LocalExpUF", resourceCulture);
            }
        }
        
        internal static string LocalRetirada {
            get {
                return ResourceManager.GetString("LocalRetirada", resourceCulture);
            }
        }
        
        internal static string MensagemAguardandoEnvioEmail {
            get {
                return ResourceManager.GetString("MensagemAguardandoEnvioEmail", resourceCulture);
            }
        }
        
        internal static string MensagemConfirmacaoEstorno {
            get {
                return ResourceManager.GetString("MensagemConfirmacaoEstorno", resourceCulture);
            }
        }
        
        internal static string MensagemConfirmacaoInutilizarDocumento {
            get {
                return ResourceManager.GetString("MensagemConfirmacaoInutilizarDocumento", resourceCulture);
            }
        }
        
        internal static string MensagemProcessoInutilizacaoEmAndamento {
            get {
                return ResourceManager.GetString("MensagemProcessoInutilizacaoEmAndamento", resourceCulture);
            }
        }
        
        internal static string MensagemSEFAZ {
            get {
                return ResourceManager.GetString("MensagemSEFAZ", resourceCulture);
            }
        }
        
        internal static string MessageDesejaTransmitirDocAtual {
            get {
                return ResourceManager.GetString("MessageDesejaTransmitirDocAtual", resourceCulture);
            }
        }
        
        internal static string MotivoCancelamentoExtemporaneo {
            get {
                return ResourceManager.GetString("MotivoCancelamentoExtemporaneo", resourceCulture);
            }
        }
        
        internal static string Nao {
            get {
                return ResourceManager.GetString("Nao", resourceCulture);
            }
        }
        
        internal static string NaoEhEstornoStatus {
            get {
                return ResourceManager.GetString("NaoEhEstornoStatus", resourceCulture);
            }
        }
        
        internal static string NotaFiscalEletronica {
            get {
                return ResourceManager.GetString("NotaFiscalEletronica", resourceCulture);
            }
        }
        
        internal static string NotaNaoCancelada {
            get {
                return ResourceManager.GetString("NotaNaoCancelada", resourceCulture);
            }
        }
        
        internal static string NotaNaoInutilizada {
            get {
                return ResourceManager.GetString("NotaNaoInutilizada", resourceCulture);
            }
        }
        
        internal static string NumeroLote {
            get {
                return ResourceManager.GetString("NumeroLote", resourceCulture);
            }
        }
        
        internal static string OperacaoExterior {
            get {
                return ResourceManager.GetString("OperacaoExterior", resourceCulture);
            }
        }
        
        internal static string OperacaoInterestadual {
            get {
                return ResourceManager.GetString("OperacaoInterestadual", resourceCulture);
            }
        }
        
        internal static string OperacaoInterna {
            get {
                return ResourceManager.GetString("OperacaoInterna", resourceCulture);
            }
        }
        
        internal static string PedidoCancelamento {
            get {
                return ResourceManager.GetString("PedidoCancelamento", resourceCulture);
            }
        }
        
        internal static string Protocolo {
            get {
                return ResourceManager.GetString("Protocolo", resourceCulture);
            }
        }
        
        internal static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        internal static string RetornounuloitmItemSpecificasEditText {
            get {
                return ResourceManager.GetString("RetornounuloitmItemSpecificasEditText", resourceCulture);
            }
        }
        
        internal static string Selecionar {
            get {
                return ResourceManager.GetString("Selecionar", resourceCulture);
            }
        }
        
        internal static string SemXmlParaEmpresa {
            get {
                return ResourceManager.GetString("SemXmlParaEmpresa", resourceCulture);
            }
        }
        
        internal static string Sim {
            get {
                return ResourceManager.GetString("Sim", resourceCulture);
            }
        }
        
        internal static string StatusBarDocumentoNaoAdicionadoExportacao {
            get {
                return ResourceManager.GetString("StatusBarDocumentoNaoAdicionadoExportacao", resourceCulture);
            }
        }
        
        internal static string StatusBarModoFormularioNaoEditavel {
            get {
                return ResourceManager.GetString("StatusBarModoFormularioNaoEditavel", resourceCulture);
            }
        }
        
        internal static string StatusBarSemLinhasDocumento {
            get {
                return ResourceManager.GetString("StatusBarSemLinhasDocumento", resourceCulture);
            }
        }
        
        internal static string StatusFormularioAberto {
            get {
                return ResourceManager.GetString("StatusFormularioAberto", resourceCulture);
            }
        }
        
        internal static string StatusNFe {
            get {
                return ResourceManager.GetString("StatusNFe", resourceCulture);
            }
        }
        
        internal static string TipoEmissao {
            get {
                return ResourceManager.GetString("TipoEmissao", resourceCulture);
            }
        }
        
        internal static string TransmitirRetransmitir {
            get {
                return ResourceManager.GetString("TransmitirRetransmitir", resourceCulture);
            }
        }
        
        internal static string VisualizarXml {
            get {
                return ResourceManager.GetString("VisualizarXml", resourceCulture);
            }
        }
        
        internal static string VisualizarXmlCaptionOriginal {
            get {
                return ResourceManager.GetString("VisualizarXmlCaptionOriginal", resourceCulture);
            }
        }
        
        internal static string XmlCancelamento {
            get {
                return ResourceManager.GetString("XmlCancelamento", resourceCulture);
            }
        }
        
        internal static string XmlEnvio {
            get {
                return ResourceManager.GetString("XmlEnvio", resourceCulture);
            }
        }
        
        internal static string XmlEstorno {
            get {
                return ResourceManager.GetString("XmlEstorno", resourceCulture);
            }
        }
        
        internal static string XmlInutilizacao {
            get {
                return ResourceManager.GetString("XmlInutilizacao", resourceCulture);
            }
        }
        
        internal static string XmlSEFAZ {
            get {
                return ResourceManager.GetString("XmlSEFAZ", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
