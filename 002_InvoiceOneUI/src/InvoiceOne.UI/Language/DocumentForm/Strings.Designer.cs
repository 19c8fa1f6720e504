namespace InvoiceOne.UI.Language.DocumentForm {
    /// <summary>
    ///   Uma classe de recurso de tipo de alta segurança, para pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Essa classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // por meio de uma ferramenta como ResGen ou o Visual Studio.
    // Para adicionar ou remover um associado, edite o arquivo .ResX e execute ResGen novamente,
    // ou recrie o projeto do VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Retorna a instância de ResourceManager armazenada em cache utilizada por essa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("InvoiceOne.UI.Language.DocumentForm.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Substitui a propriedade CurrentUICulture do thread atual para todas as
        ///   pesquisas de recursos que usam essa classe de recurso fortemente tipado.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Ambiente {
            get {
                return ResourceManager.GetString("Ambiente", resourceCulture);
            }
        }

        public static string Authorized {
            get {
                return ResourceManager.GetString("Authorized", resourceCulture);
            }
        }

        public static string AuthorizedCancel {
            get {
                return ResourceManager.GetString("AuthorizedCancel", resourceCulture);
            }
        }

        public static string AuthorizedChargeBack {
            get {
                return ResourceManager.GetString("AuthorizedChargeBack", resourceCulture);
            }
        }

        public static string AuthorizedEpec {
            get {
                return ResourceManager.GetString("AuthorizedEpec", resourceCulture);
            }
        }

        public static string AwaintingCancelRetransmission {
            get {
                return ResourceManager.GetString("AwaintingCancelRetransmission", resourceCulture);
            }
        }

        public static string AwaintingDisablingRetransmission {
            get {
                return ResourceManager.GetString("AwaintingDisablingRetransmission", resourceCulture);
            }
        }

        public static string AwaintingReturn {
            get {
                return ResourceManager.GetString("AwaintingReturn", resourceCulture);
            }
        }

        public static string AwaintingReturnEpec {
            get {
                return ResourceManager.GetString("AwaintingReturnEpec", resourceCulture);
            }
        }

        public static string AwaitingChargeBackRequest {
            get {
                return ResourceManager.GetString("AwaitingChargeBackRequest", resourceCulture);
            }
        }

        public static string AwaitingChargeBackRetransmission {
            get {
                return ResourceManager.GetString("AwaitingChargeBackRetransmission", resourceCulture);
            }
        }

        public static string AwaitingManualTransmission {
            get {
                return ResourceManager.GetString("AwaitingManualTransmission", resourceCulture);
            }
        }

        public static string AwaitingRetransmission {
            get {
                return ResourceManager.GetString("AwaitingRetransmission", resourceCulture);
            }
        }

        public static string CaminhoNaoInformado {
            get {
                return ResourceManager.GetString("CaminhoNaoInformado", resourceCulture);
            }
        }

        public static string CancelamentoDeferido {
            get {
                return ResourceManager.GetString("CancelamentoDeferido", resourceCulture);
            }
        }

        public static string CancelamentoIndeferido {
            get {
                return ResourceManager.GetString("CancelamentoIndeferido", resourceCulture);
            }
        }

        public static string CancelamentoRegistrado {
            get {
                return ResourceManager.GetString("CancelamentoRegistrado", resourceCulture);
            }
        }

        public static string CancelamentoRegistradoSEFAZ {
            get {
                return ResourceManager.GetString("CancelamentoRegistradoSEFAZ", resourceCulture);
            }
        }

        public static string Canceled {
            get {
                return ResourceManager.GetString("Canceled", resourceCulture);
            }
        }

        public static string CancelRejected {
            get {
                return ResourceManager.GetString("CancelRejected", resourceCulture);
            }
        }

        public static string CancelRetransmitted {
            get {
                return ResourceManager.GetString("CancelRetransmitted", resourceCulture);
            }
        }

        public static string ChargeBackRejected {
            get {
                return ResourceManager.GetString("ChargeBackRejected", resourceCulture);
            }
        }

        public static string ChargeBackRequest {
            get {
                return ResourceManager.GetString("ChargeBackRequest", resourceCulture);
            }
        }

        public static string ChaveNFe {
            get {
                return ResourceManager.GetString("ChaveNFe", resourceCulture);
            }
        }

        public static string ComboNenhum {
            get {
                return ResourceManager.GetString("ComboNenhum", resourceCulture);
            }
        }

        public static string ConfirmacaoCancelarDocumentoAtual {
            get {
                return ResourceManager.GetString("ConfirmacaoCancelarDocumentoAtual", resourceCulture);
            }
        }

        public static string ConfirmacaoEnvioEmail {
            get {
                return ResourceManager.GetString("ConfirmacaoEnvioEmail", resourceCulture);
            }
        }

        public static string Danfe {
            get {
                return ResourceManager.GetString("Danfe", resourceCulture);
            }
        }

        public static string Deferido {
            get {
                return ResourceManager.GetString("Deferido", resourceCulture);
            }
        }

        public static string Denegaded {
            get {
                return ResourceManager.GetString("Denegaded", resourceCulture);
            }
        }

        public static string DescricaoAtorInteressado {
            get {
                return ResourceManager.GetString("DescricaoAtorInteressado", resourceCulture);
            }
        }

        public static string DescricaoCanhotoDigital {
            get {
                return ResourceManager.GetString("DescricaoCanhotoDigital", resourceCulture);
            }
        }

        public static string DescricaoCartaCorrecao {
            get {
                return ResourceManager.GetString("DescricaoCartaCorrecao", resourceCulture);
            }
        }

        public static string DescricaoDeclaracaoExportacao {
            get {
                return ResourceManager.GetString("DescricaoDeclaracaoExportacao", resourceCulture);
            }
        }

        public static string DescricaoEconf {
            get {
                return ResourceManager.GetString("DescricaoEconf", resourceCulture);
            }
        }

        public static string DescricaoInsucessoEntrega {
            get {
                return ResourceManager.GetString("DescricaoInsucessoEntrega", resourceCulture);
            }
        }

        public static string DescricaoProrrogacao {
            get {
                return ResourceManager.GetString("DescricaoProrrogacao", resourceCulture);
            }
        }

        public static string DescricaoXmlCancelamento {
            get {
                return ResourceManager.GetString("DescricaoXmlCancelamento", resourceCulture);
            }
        }

        public static string DescricaoXmlEnvio {
            get {
                return ResourceManager.GetString("DescricaoXmlEnvio", resourceCulture);
            }
        }

        public static string DescricaoXmlEstorno {
            get {
                return ResourceManager.GetString("DescricaoXmlEstorno", resourceCulture);
            }
        }

        public static string DescricaoXmlInutilizacao {
            get {
                return ResourceManager.GetString("DescricaoXmlInutilizacao", resourceCulture);
            }
        }

        public static string DescricaoXmlSEFAZ {
            get {
                return ResourceManager.GetString("DescricaoXmlSEFAZ", resourceCulture);
            }
        }

        public static string DestinoOperacao {
            get {
                return ResourceManager.GetString("DestinoOperacao", resourceCulture);
            }
        }

        public static string DIDocumento {
            get {
                return ResourceManager.GetString("DIDocumento", resourceCulture);
            }
        }

        public static string DILinha {
            get {
                return ResourceManager.GetString("DILinha", resourceCulture);
            }
        }

        public static string Disabled {
            get {
                return ResourceManager.GetString("Disabled", resourceCulture);
            }
        }

        public static string DisablingRejected {
            get {
                return ResourceManager.GetString("DisablingRejected", resourceCulture);
            }
        }

        public static string DisablingRetransmitted {
            get {
                return ResourceManager.GetString("DisablingRetransmitted", resourceCulture);
            }
        }

        public static string DocComplementar {
            get {
                return ResourceManager.GetString("DocComplementar", resourceCulture);
            }
        }

        public static string EmailEnviadoSucesso {
            get {
                return ResourceManager.GetString("EmailEnviadoSucesso", resourceCulture);
            }
        }

        public static string EnderecoEntrega {
            get {
                return ResourceManager.GetString("EnderecoEntrega", resourceCulture);
            }
        }

        public static string EnderecoPN {
            get {
                return ResourceManager.GetString("EnderecoPN", resourceCulture);
            }
        }

        public static string EnviarEmail {
            get {
                return ResourceManager.GetString("EnviarEmail", resourceCulture);
            }
        }

        public static string ErrorInternal {
            get {
                return ResourceManager.GetString("ErrorInternal", resourceCulture);
            }
        }

        public static string Estornar {
            get {
                return ResourceManager.GetString("Estornar", resourceCulture);
            }
        }

        public static string Eventos {
            get {
                return ResourceManager.GetString("Eventos", resourceCulture);
            }
        }

        public static string ExceptionAlterarTipoEmissaoSemPermissao {
            get {
                return ResourceManager.GetString("ExceptionAlterarTipoEmissaoSemPermissao", resourceCulture);
            }
        }

        public static string ExceptionCodigoEmpresaNaoDefinido {
            get {
                return ResourceManager.GetString("ExceptionCodigoEmpresaNaoDefinido", resourceCulture);
            }
        }

        public static string ExceptionCodigoParceiroObrigatorio {
            get {
                return ResourceManager.GetString("ExceptionCodigoParceiroObrigatorio", resourceCulture);
            }
        }

        public static string ExceptionDiretorioVisualizarXmlNaoConfigurado {
            get {
                return ResourceManager.GetString("ExceptionDiretorioVisualizarXmlNaoConfigurado", resourceCulture);
            }
        }

        public static string ExceptionEnderecoNaoSelecionado {
            get {
                return ResourceManager.GetString("ExceptionEnderecoNaoSelecionado", resourceCulture);
            }
        }

        public static string ExceptionJustificativaMinCaracteres {
            get {
                return ResourceManager.GetString("ExceptionJustificativaMinCaracteres", resourceCulture);
            }
        }

        public static string ExceptionLinhaNaoSelecionada {
            get {
                return ResourceManager.GetString("ExceptionLinhaNaoSelecionada", resourceCulture);
            }
        }

        public static string ExceptionMetodoRetornouNuloGetItemMatrix {
            get {
                return ResourceManager.GetString("ExceptionMetodoRetornouNuloGetItemMatrix", resourceCulture);
            }
        }

        public static string ExceptionMetodoRetornouNuloGrid {
            get {
                return ResourceManager.GetString("ExceptionMetodoRetornouNuloGrid", resourceCulture);
            }
        }

        public static string ExceptionNotaFiscalSaidaNaoEncontrada {
            get {
                return ResourceManager.GetString("ExceptionNotaFiscalSaidaNaoEncontrada", resourceCulture);
            }
        }

        public static string ExceptionSelecioneParceiro {
            get {
                return ResourceManager.GetString("ExceptionSelecioneParceiro", resourceCulture);
            }
        }

        public static string Exportacao {
            get {
                return ResourceManager.GetString("Exportacao", resourceCulture);
            }
        }

        public static string FCI {
            get {
                return ResourceManager.GetString("FCI", resourceCulture);
            }
        }

        public static string FollowUpNFe {
            get {
                return ResourceManager.GetString("FollowUpNFe", resourceCulture);
            }
        }

        public static string GerandoXmlCaption {
            get {
                return ResourceManager.GetString("GerandoXmlCaption", resourceCulture);
            }
        }

        public static string HistNenhumExistente {
            get {
                return ResourceManager.GetString("HistNenhumExistente", resourceCulture);
            }
        }

        public static string Impressao {
            get {
                return ResourceManager.GetString("Impressao", resourceCulture);
            }
        }

        public static string Indeferido {
            get {
                return ResourceManager.GetString("Indeferido", resourceCulture);
            }
        }

        public static string Inutilizacao {
            get {
                return ResourceManager.GetString("Inutilizacao", resourceCulture);
            }
        }

        public static string LocalExportacao {
            get {
                return ResourceManager.GetString("LocalExportacao", resourceCulture);
            }
        }

        public static string LocalExpUF {
            get {
                return ResourceManager.GetString("LocalExpUF", resourceCulture);
            }
        }

        public static string LocalRetirada {
            get {
                return ResourceManager.GetString("LocalRetirada", resourceCulture);
            }
        }

        public static string MaintenanceFile {
            get {
                return ResourceManager.GetString("MaintenanceFile", resourceCulture);
            }
        }

        public static string MensagemAguardandoEnvioEmail {
            get {
                return ResourceManager.GetString("MensagemAguardandoEnvioEmail", resourceCulture);
            }
        }

        public static string MensagemConfirmacaoEstorno {
            get {
                return ResourceManager.GetString("MensagemConfirmacaoEstorno", resourceCulture);
            }
        }

        public static string MensagemConfirmacaoInutilizarDocumento {
            get {
                return ResourceManager.GetString("MensagemConfirmacaoInutilizarDocumento", resourceCulture);
            }
        }

        public static string MensagemProcessoInutilizacaoEmAndamento {
            get {
                return ResourceManager.GetString("MensagemProcessoInutilizacaoEmAndamento", resourceCulture);
            }
        }

        public static string MensagemSEFAZ {
            get {
                return ResourceManager.GetString("MensagemSEFAZ", resourceCulture);
            }
        }

        public static string MessageDesejaTransmitirDocAtual {
            get {
                return ResourceManager.GetString("MessageDesejaTransmitirDocAtual", resourceCulture);
            }
        }

        public static string MotivoCancelamentoExtemporaneo {
            get {
                return ResourceManager.GetString("MotivoCancelamentoExtemporaneo", resourceCulture);
            }
        }

        public static string Nao {
            get {
                return ResourceManager.GetString("Nao", resourceCulture);
            }
        }

        public static string NaoEhEstornoStatus {
            get {
                return ResourceManager.GetString("NaoEhEstornoStatus", resourceCulture);
            }
        }

        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }

        public static string NotaFiscalEletronica {
            get {
                return ResourceManager.GetString("NotaFiscalEletronica", resourceCulture);
            }
        }

        public static string NotaNaoCancelada {
            get {
                return ResourceManager.GetString("NotaNaoCancelada", resourceCulture);
            }
        }

        public static string NotaNaoInutilizada {
            get {
                return ResourceManager.GetString("NotaNaoInutilizada", resourceCulture);
            }
        }

        public static string NotProcessSefaz {
            get {
                return ResourceManager.GetString("NotProcessSefaz", resourceCulture);
            }
        }

        public static string NumeroLote {
            get {
                return ResourceManager.GetString("NumeroLote", resourceCulture);
            }
        }

        public static string OperacaoExterior {
            get {
                return ResourceManager.GetString("OperacaoExterior", resourceCulture);
            }
        }

        public static string OperacaoInterestadual {
            get {
                return ResourceManager.GetString("OperacaoInterestadual", resourceCulture);
            }
        }

        public static string OperacaoInterna {
            get {
                return ResourceManager.GetString("OperacaoInterna", resourceCulture);
            }
        }

        public static string PedidoCancelamento {
            get {
                return ResourceManager.GetString("PedidoCancelamento", resourceCulture);
            }
        }

        public static string PendingCancel {
            get {
                return ResourceManager.GetString("PendingCancel", resourceCulture);
            }
        }

        public static string Process {
            get {
                return ResourceManager.GetString("Process", resourceCulture);
            }
        }

        public static string Protocolo {
            get {
                return ResourceManager.GetString("Protocolo", resourceCulture);
            }
        }

        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }

        public static string Registrado {
            get {
                return ResourceManager.GetString("Registrado", resourceCulture);
            }
        }

        public static string Rejected {
            get {
                return ResourceManager.GetString("Rejected", resourceCulture);
            }
        }

        public static string RejectedEpec {
            get {
                return ResourceManager.GetString("RejectedEpec", resourceCulture);
            }
        }

        public static string RetornounuloitmItemSpecificasEditText {
            get {
                return ResourceManager.GetString("RetornounuloitmItemSpecificasEditText", resourceCulture);
            }
        }

        public static string Retransmitted {
            get {
                return ResourceManager.GetString("Retransmitted", resourceCulture);
            }
        }

        public static string Selecionar {
            get {
                return ResourceManager.GetString("Selecionar", resourceCulture);
            }
        }

        public static string SemXmlParaEmpresa {
            get {
                return ResourceManager.GetString("SemXmlParaEmpresa", resourceCulture);
            }
        }

        public static string SendCancel {
            get {
                return ResourceManager.GetString("SendCancel", resourceCulture);
            }
        }

        public static string SendDisabling {
            get {
                return ResourceManager.GetString("SendDisabling", resourceCulture);
            }
        }

        public static string Sending {
            get {
                return ResourceManager.GetString("Sending", resourceCulture);
            }
        }

        public static string Sim {
            get {
                return ResourceManager.GetString("Sim", resourceCulture);
            }
        }

        public static string StatusBarDocumentoNaoAdicionadoExportacao {
            get {
                return ResourceManager.GetString("StatusBarDocumentoNaoAdicionadoExportacao", resourceCulture);
            }
        }

        public static string StatusBarModoFormularioNaoEditavel {
            get {
                return ResourceManager.GetString("StatusBarModoFormularioNaoEditavel", resourceCulture);
            }
        }

        public static string StatusBarSemLinhasDocumento {
            get {
                return ResourceManager.GetString("StatusBarSemLinhasDocumento", resourceCulture);
            }
        }

        public static string StatusNFe {
            get {
                return ResourceManager.GetString("StatusNFe", resourceCulture);
            }
        }

        public static string TipoEmissao {
            get {
                return ResourceManager.GetString("TipoEmissao", resourceCulture);
            }
        }

        public static string TransmitirRetransmitir {
            get {
                return ResourceManager.GetString("TransmitirRetransmitir", resourceCulture);
            }
        }

        public static string VisualizarXml {
            get {
                return ResourceManager.GetString("VisualizarXml", resourceCulture);
            }
        }

        public static string VisualizarXmlCaptionOriginal {
            get {
                return ResourceManager.GetString("VisualizarXmlCaptionOriginal", resourceCulture);
            }
        }

        public static string WaitingCancel {
            get {
                return ResourceManager.GetString("WaitingCancel", resourceCulture);
            }
        }

        public static string WaitingDisabling {
            get {
                return ResourceManager.GetString("WaitingDisabling", resourceCulture);
            }
        }

        public static string XmlCancelamento {
            get {
                return ResourceManager.GetString("XmlCancelamento", resourceCulture);
            }
        }

        public static string XmlEnvio {
            get {
                return ResourceManager.GetString("XmlEnvio", resourceCulture);
            }
        }

        public static string XmlEstorno {
            get {
                return ResourceManager.GetString("XmlEstorno", resourceCulture);
            }
        }

        public static string XmlInutilizacao {
            get {
                return ResourceManager.GetString("XmlInutilizacao", resourceCulture);
            }
        }

        public static string XmlSEFAZ {
            get {
                return ResourceManager.GetString("XmlSEFAZ", resourceCulture);
            }
        }
        
        public static string XmlSEFAZ1 {
            get {
                return ResourceManager.GetString("XmlSEFAZ1", resourceCulture);
            }
        }
    }
}
