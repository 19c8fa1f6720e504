namespace InvoiceOne.UI.Language.FollowUpForm {
    /// <summary>
    ///   Uma classe de recurso de tipo de alta segurança, para pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Essa classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // através de uma ferramenta como ResGen ou Visual Studio.
    // Para adicionar ou remover um associado, edite o arquivo .ResX e execute ResGen novamente
    // com a opção /str, ou recrie o projeto do VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Retorna a instância armazenada em cache da ResourceManager utilizada por essa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("InvoiceOne.UI.Language.FollowUpForm.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Substitui a propriedade CurrentUICulture do thread atual para todas as
        ///   pesquisas de recursos que usam essa classe de recurso fortemente tipada.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Abater ICMS DESONERAÇÃO em item gratuito.
        /// </summary>
        internal static string AbaterDesonItemGratuito {
            get {
                return ResourceManager.GetString("AbaterDesonItemGratuito", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Envio (Ator Interessado).
        /// </summary>
        internal static string Aguardando_Envio__Ator_Interessado_ {
            get {
                return ResourceManager.GetString("Aguardando Envio (Ator Interessado)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Envio (Autorização).
        /// </summary>
        internal static string Aguardando_Envio__Autorização_ {
            get {
                return ResourceManager.GetString("Aguardando Envio (Autorização)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Envio (Cancelamento).
        /// </summary>
        internal static string Aguardando_Envio__Cancelamento_ {
            get {
                return ResourceManager.GetString("Aguardando Envio (Cancelamento)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Envio (Carta de Correção).
        /// </summary>
        internal static string Aguardando_Envio__Carta_de_Correção_ {
            get {
                return ResourceManager.GetString("Aguardando Envio (Carta de Correção)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Envio (Insucesso Entrega).
        /// </summary>
        internal static string Aguardando_Envio__Insucesso_Entrega_ {
            get {
                return ResourceManager.GetString("Aguardando Envio (Insucesso Entrega)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Envio (Inutilização).
        /// </summary>
        internal static string Aguardando_Envio__Inutilização_ {
            get {
                return ResourceManager.GetString("Aguardando Envio (Inutilização)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Envio (Prorrogação).
        /// </summary>
        internal static string Aguardando_Envio__Prorrogação_ {
            get {
                return ResourceManager.GetString("Aguardando Envio (Prorrogação)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retorno.
        /// </summary>
        internal static string Aguardando_Retorno {
            get {
                return ResourceManager.GetString("Aguardando Retorno", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retorno (Cancelamento).
        /// </summary>
        internal static string Aguardando_Retorno__Cancelamento_ {
            get {
                return ResourceManager.GetString("Aguardando Retorno (Cancelamento)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retorno (EPEC).
        /// </summary>
        internal static string Aguardando_Retorno__EPEC_ {
            get {
                return ResourceManager.GetString("Aguardando Retorno (EPEC)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retorno (Inutilização).
        /// </summary>
        internal static string Aguardando_Retorno__Inutilização_ {
            get {
                return ResourceManager.GetString("Aguardando Retorno (Inutilização)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retransmissão.
        /// </summary>
        internal static string Aguardando_Retransmissão {
            get {
                return ResourceManager.GetString("Aguardando Retransmissão", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retransmissão (Cancelamento).
        /// </summary>
        internal static string Aguardando_Retransmissão__Cancelamento_ {
            get {
                return ResourceManager.GetString("Aguardando Retransmissão (Cancelamento)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retransmissão (Estorno).
        /// </summary>
        internal static string Aguardando_Retransmissão__Estorno_ {
            get {
                return ResourceManager.GetString("Aguardando Retransmissão (Estorno)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retransmissão (Inutilização).
        /// </summary>
        internal static string Aguardando_Retransmissão__Inutilização_ {
            get {
                return ResourceManager.GetString("Aguardando Retransmissão (Inutilização)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Transmissão Manual.
        /// </summary>
        internal static string Aguardando_Transmissão_Manual {
            get {
                return ResourceManager.GetString("Aguardando Transmissão Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Ator Interessado.
        /// </summary>
        internal static string AtorInteressado {
            get {
                return ResourceManager.GetString("AtorInteressado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Atualizado via Trans.
        /// </summary>
        internal static string AtualizadoViaTrans {
            get {
                return ResourceManager.GetString("AtualizadoViaTrans", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Atualizar DANFE Cancelado.
        /// </summary>
        internal static string AtualizarDanfeCancelado {
            get {
                return ResourceManager.GetString("AtualizarDanfeCancelado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Atualizar exigibilidade.
        /// </summary>
        internal static string AtualizarExigibilidade {
            get {
                return ResourceManager.GetString("AtualizarExigibilidade", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Autorizado.
        /// </summary>
        internal static string Authorized {
            get {
                return ResourceManager.GetString("Authorized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelamento Autorizado.
        /// </summary>
        internal static string AuthorizedCancel {
            get {
                return ResourceManager.GetString("AuthorizedCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Estorno Autorizado.
        /// </summary>
        internal static string AuthorizedChargeBack {
            get {
                return ResourceManager.GetString("AuthorizedChargeBack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Autorizado (EPEC).
        /// </summary>
        internal static string AuthorizedEpec {
            get {
                return ResourceManager.GetString("AuthorizedEpec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Autorizado.
        /// </summary>
        internal static string Autorizado {
            get {
                return ResourceManager.GetString("Autorizado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Autorizado (EPEC).
        /// </summary>
        internal static string Autorizado__EPEC_ {
            get {
                return ResourceManager.GetString("Autorizado (EPEC)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a !ATENÇÃO DOCUMENTO CANCELADO POR PROBLEMA FISCAL!.
        /// </summary>
        internal static string AvisoCancelamentoFiscal {
            get {
                return ResourceManager.GetString("AvisoCancelamentoFiscal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retransmissão (Cancelamento).
        /// </summary>
        internal static string AwaintingCancelRetransmission {
            get {
                return ResourceManager.GetString("AwaintingCancelRetransmission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retransmissão (Inutilização).
        /// </summary>
        internal static string AwaintingDisablingRetransmission {
            get {
                return ResourceManager.GetString("AwaintingDisablingRetransmission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retorno.
        /// </summary>
        internal static string AwaintingReturn {
            get {
                return ResourceManager.GetString("AwaintingReturn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retorno EPEC.
        /// </summary>
        internal static string AwaintingReturnEpec {
            get {
                return ResourceManager.GetString("AwaintingReturnEpec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retorno (Estorno).
        /// </summary>
        internal static string AwaitingChargeBackRequest {
            get {
                return ResourceManager.GetString("AwaitingChargeBackRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retransmissão (Estorno).
        /// </summary>
        internal static string AwaitingChargeBackRetransmission {
            get {
                return ResourceManager.GetString("AwaitingChargeBackRetransmission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Transmissão Manual.
        /// </summary>
        internal static string AwaitingManualTransmission {
            get {
                return ResourceManager.GetString("AwaitingManualTransmission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retransmissão.
        /// </summary>
        internal static string AwaitingRetransmission {
            get {
                return ResourceManager.GetString("AwaitingRetransmission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a BatchId.
        /// </summary>
        internal static string BatchId {
            get {
                return ResourceManager.GetString("BatchId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelado.
        /// </summary>
        internal static string Cancelado {
            get {
                return ResourceManager.GetString("Cancelado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelamento Autorizado.
        /// </summary>
        internal static string Cancelamento_Autorizado {
            get {
                return ResourceManager.GetString("Cancelamento Autorizado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelamento Deferido.
        /// </summary>
        internal static string Cancelamento_Deferido {
            get {
                return ResourceManager.GetString("Cancelamento Deferido", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelamento Indeferido.
        /// </summary>
        internal static string Cancelamento_Indeferido {
            get {
                return ResourceManager.GetString("Cancelamento Indeferido", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelamento Registrado.
        /// </summary>
        internal static string Cancelamento_Registrado {
            get {
                return ResourceManager.GetString("Cancelamento Registrado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelamento Registrado SEFAZ.
        /// </summary>
        internal static string Cancelamento_Registrado_SEFAZ {
            get {
                return ResourceManager.GetString("Cancelamento Registrado SEFAZ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelamento Rejeitado.
        /// </summary>
        internal static string Cancelamento_Rejeitado {
            get {
                return ResourceManager.GetString("Cancelamento Rejeitado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelamento Deferido.
        /// </summary>
        internal static string CancelamentoDeferido {
            get {
                return ResourceManager.GetString("CancelamentoDeferido", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelamento Indeferido.
        /// </summary>
        internal static string CancelamentoIndeferido {
            get {
                return ResourceManager.GetString("CancelamentoIndeferido", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelamento Registrado.
        /// </summary>
        internal static string CancelamentoRegistrado {
            get {
                return ResourceManager.GetString("CancelamentoRegistrado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelamento Registrado SEFAZ.
        /// </summary>
        internal static string CancelamentoRegistradoSEFAZ {
            get {
                return ResourceManager.GetString("CancelamentoRegistradoSEFAZ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelar.
        /// </summary>
        internal static string cancelButton {
            get {
                return ResourceManager.GetString("cancelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelada.
        /// </summary>
        internal static string Canceled {
            get {
                return ResourceManager.GetString("Canceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelamento Rejeitado.
        /// </summary>
        internal static string CancelRejected {
            get {
                return ResourceManager.GetString("CancelRejected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelamento Retransmitido.
        /// </summary>
        internal static string CancelRetransmitted {
            get {
                return ResourceManager.GetString("CancelRetransmitted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Canhoto Digital.
        /// </summary>
        internal static string CanhotoDigital {
            get {
                return ResourceManager.GetString("CanhotoDigital", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a CardCode.
        /// </summary>
        internal static string CardCode {
            get {
                return ResourceManager.GetString("CardCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a CardFName.
        /// </summary>
        internal static string CardFName {
            get {
                return ResourceManager.GetString("CardFName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a CardName.
        /// </summary>
        internal static string CardName {
            get {
                return ResourceManager.GetString("CardName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Carta de Correção.
        /// </summary>
        internal static string CartaCorrecao {
            get {
                return ResourceManager.GetString("CartaCorrecao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Alterar Status Manualmente.
        /// </summary>
        internal static string changeStatusButton {
            get {
                return ResourceManager.GetString("changeStatusButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Estornar.
        /// </summary>
        internal static string chargeBackButton {
            get {
                return ResourceManager.GetString("chargeBackButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Estorno Rejeitado.
        /// </summary>
        internal static string ChargeBackRejected {
            get {
                return ResourceManager.GetString("ChargeBackRejected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Pedido de Estorno.
        /// </summary>
        internal static string ChargeBackRequest {
            get {
                return ResourceManager.GetString("ChargeBackRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Limpar filtro.
        /// </summary>
        internal static string cmdClearFilter {
            get {
                return ResourceManager.GetString("cmdClearFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Limpar lista.
        /// </summary>
        internal static string cmdClearList {
            get {
                return ResourceManager.GetString("cmdClearList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Listar.
        /// </summary>
        internal static string cmdList {
            get {
                return ResourceManager.GetString("cmdList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Ok.
        /// </summary>
        internal static string cmdOk {
            get {
                return ResourceManager.GetString("cmdOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Listar (UF).
        /// </summary>
        internal static string cmdUf {
            get {
                return ResourceManager.GetString("cmdUf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Colaboradores.
        /// </summary>
        internal static string Colaboradores {
            get {
                return ResourceManager.GetString("Colaboradores", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a CompanyId.
        /// </summary>
        internal static string CompanyId {
            get {
                return ResourceManager.GetString("CompanyId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Conciliação Financeira.
        /// </summary>
        internal static string ConciliacaoFinanceira {
            get {
                return ResourceManager.GetString("ConciliacaoFinanceira", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a O status Autorizado e a data de autorização serão alteradas na DFe do Documento e no iONE. Deseja continuar?.
        /// </summary>
        internal static string ConfirmarAlteracaoExigibilidade {
            get {
                return ResourceManager.GetString("ConfirmarAlteracaoExigibilidade", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a O status da NFe será alterada para &quot;Autorizada&quot; no SAP e no InvoiceOne. Deseja continuar?.
        /// </summary>
        internal static string ConfirmarAlteracaoStatusNfe {
            get {
                return ResourceManager.GetString("ConfirmarAlteracaoStatusNfe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Deseja realmente Atualizar o DANFE?.
        /// </summary>
        internal static string ConfirmarAtualizacaoDanfe {
            get {
                return ResourceManager.GetString("ConfirmarAtualizacaoDanfe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Deseja realmente cancelar este documento?.
        /// </summary>
        internal static string ConfirmarCancelamento {
            get {
                return ResourceManager.GetString("ConfirmarCancelamento", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Deseja realmente Consultar os Documentos?.
        /// </summary>
        internal static string ConfirmarConsultaDocumentos {
            get {
                return ResourceManager.GetString("ConfirmarConsultaDocumentos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Confirma o envio dos eventos de Cancelamento, Carta de Correção, Manifestação de Destinatário, Prorrogação e Inutilização?.
        /// </summary>
        internal static string ConfirmarEnvioResumo {
            get {
                return ResourceManager.GetString("ConfirmarEnvioResumo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Deseja realmente estornar este documento? Isso resultará no status &quot;Aguardando Retorno (Estorno)&quot;..
        /// </summary>
        internal static string ConfirmarEstorno {
            get {
                return ResourceManager.GetString("ConfirmarEstorno", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Deseja realmente imprimir as NFe selecionadas?.
        /// </summary>
        internal static string ConfirmarImpressaoNfe {
            get {
                return ResourceManager.GetString("ConfirmarImpressaoNfe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Serão imprimidas {0} cópias dos DANFEs selecionados. Deseja continuar?.
        /// </summary>
        internal static string ConfirmarImpressaoVariasCopias {
            get {
                return ResourceManager.GetString("ConfirmarImpressaoVariasCopias", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Deseja realmente inutilizar este documento?.
        /// </summary>
        internal static string ConfirmarInutilizacao {
            get {
                return ResourceManager.GetString("ConfirmarInutilizacao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Deseja realmente Sincronizar?.
        /// </summary>
        internal static string ConfirmarSincronizacao {
            get {
                return ResourceManager.GetString("ConfirmarSincronizacao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a DPEC.
        /// </summary>
        internal static string ContingenciaDPEC {
            get {
                return ResourceManager.GetString("ContingenciaDPEC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a FSDA (Segurança).
        /// </summary>
        internal static string ContingenciaFSDA {
            get {
                return ResourceManager.GetString("ContingenciaFSDA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a FSIA.
        /// </summary>
        internal static string ContingenciaFSIA {
            get {
                return ResourceManager.GetString("ContingenciaFSIA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Contingência Offline NFCe.
        /// </summary>
        internal static string ContingenciaOfflineNFCe {
            get {
                return ResourceManager.GetString("ContingenciaOfflineNFCe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a SVC-AN.
        /// </summary>
        internal static string ContingenciaSVCAN {
            get {
                return ResourceManager.GetString("ContingenciaSVCAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a SVC-RS.
        /// </summary>
        internal static string ContingenciaSVCRS {
            get {
                return ResourceManager.GetString("ContingenciaSVCRS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a CreateDate.
        /// </summary>
        internal static string CreateDate {
            get {
                return ResourceManager.GetString("CreateDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a DANFE.
        /// </summary>
        internal static string danfeButton {
            get {
                return ResourceManager.GetString("danfeButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a DataDeAutorizacao.
        /// </summary>
        internal static string DataDeAutorizacao {
            get {
                return ResourceManager.GetString("DataDeAutorizacao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a DateAdd.
        /// </summary>
        internal static string DateAdd {
            get {
                return ResourceManager.GetString("DateAdd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a DateReturn.
        /// </summary>
        internal static string DateReturn {
            get {
                return ResourceManager.GetString("DateReturn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Deferido.
        /// </summary>
        internal static string Deferido {
            get {
                return ResourceManager.GetString("Deferido", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a DeliveryAddress.
        /// </summary>
        internal static string DeliveryAddress {
            get {
                return ResourceManager.GetString("DeliveryAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Uso Denegado.
        /// </summary>
        internal static string Denegaded {
            get {
                return ResourceManager.GetString("Denegaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a A alteração do status será utilizada exclusivamente para NFes autorizadas que não geraram o Protocolo de Autorização originalmente e dessa forma não foram enviados ao Sefaz..
        /// </summary>
        internal static string DescricaoAlteracaoStatusManual {
            get {
                return ResourceManager.GetString("DescricaoAlteracaoStatusManual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Destacar IPI em Nota Sem Imposto PIS/COFINS.
        /// </summary>
        internal static string DestacarIpiNfeFutura {
            get {
                return ResourceManager.GetString("DestacarIpiNfeFutura", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a DestinoOperacao.
        /// </summary>
        internal static string DestinoOperacao {
            get {
                return ResourceManager.GetString("DestinoOperacao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Disabled.
        /// </summary>
        internal static string Disabled {
            get {
                return ResourceManager.GetString("Disabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Inutilizar.
        /// </summary>
        internal static string disablingButton {
            get {
                return ResourceManager.GetString("disablingButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Inutilização Rejeitada.
        /// </summary>
        internal static string DisablingRejected {
            get {
                return ResourceManager.GetString("DisablingRejected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Inutilização Retransmitida.
        /// </summary>
        internal static string DisablingRetransmitted {
            get {
                return ResourceManager.GetString("DisablingRetransmitted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a DocDate.
        /// </summary>
        internal static string DocDate {
            get {
                return ResourceManager.GetString("DocDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a DocEntry.
        /// </summary>
        internal static string DocEntry {
            get {
                return ResourceManager.GetString("DocEntry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a DocNum.
        /// </summary>
        internal static string DocNum {
            get {
                return ResourceManager.GetString("DocNum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a DocTotal.
        /// </summary>
        internal static string DocTotal {
            get {
                return ResourceManager.GetString("DocTotal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a DocType.
        /// </summary>
        internal static string DocType {
            get {
                return ResourceManager.GetString("DocType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Em Processamento.
        /// </summary>
        internal static string Em_Processamento {
            get {
                return ResourceManager.GetString("Em Processamento", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Enviar e-Mail.
        /// </summary>
        internal static string emailButton {
            get {
                return ResourceManager.GetString("emailButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a EmailCopia.
        /// </summary>
        internal static string EmailCopia {
            get {
                return ResourceManager.GetString("EmailCopia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a EmailParticipantes.
        /// </summary>
        internal static string EmailParticipantes {
            get {
                return ResourceManager.GetString("EmailParticipantes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a EmailStatusId.
        /// </summary>
        internal static string EmailStatusId {
            get {
                return ResourceManager.GetString("EmailStatusId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a EmissionTypeId.
        /// </summary>
        internal static string EmissionTypeId {
            get {
                return ResourceManager.GetString("EmissionTypeId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a A empresa selecionada está diferente da empresa do documento que está sendo cancelado..
        /// </summary>
        internal static string EmpresaDiferenteDoDocumento {
            get {
                return ResourceManager.GetString("EmpresaDiferenteDoDocumento", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Empresas.
        /// </summary>
        internal static string Empresas {
            get {
                return ResourceManager.GetString("Empresas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a EndEntregaPadrao.
        /// </summary>
        internal static string EndEntregaPadrao {
            get {
                return ResourceManager.GetString("EndEntregaPadrao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a EntidadeRetiradaId.
        /// </summary>
        internal static string EntidadeRetiradaId {
            get {
                return ResourceManager.GetString("EntidadeRetiradaId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Enviado (Ator Interessado).
        /// </summary>
        internal static string Enviado__Ator_Interessado_ {
            get {
                return ResourceManager.GetString("Enviado (Ator Interessado)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Enviado (Autorização).
        /// </summary>
        internal static string Enviado__Autorização_ {
            get {
                return ResourceManager.GetString("Enviado (Autorização)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Enviado (Cancelamento).
        /// </summary>
        internal static string Enviado__Cancelamento_ {
            get {
                return ResourceManager.GetString("Enviado (Cancelamento)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Enviado (Carta de Correção).
        /// </summary>
        internal static string Enviado__Carta_de_Correção_ {
            get {
                return ResourceManager.GetString("Enviado (Carta de Correção)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Enviado (Insucesso Entrega).
        /// </summary>
        internal static string Enviado__Insucesso_Entrega_ {
            get {
                return ResourceManager.GetString("Enviado (Insucesso Entrega)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Enviado (Inutilização).
        /// </summary>
        internal static string Enviado__Inutilização_ {
            get {
                return ResourceManager.GetString("Enviado (Inutilização)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Enviado (Prorrogação).
        /// </summary>
        internal static string Enviado__Prorrogação_ {
            get {
                return ResourceManager.GetString("Enviado (Prorrogação)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Enviando.
        /// </summary>
        internal static string Enviando {
            get {
                return ResourceManager.GetString("Enviando", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Consultar Eventos.
        /// </summary>
        internal static string EnviarConsultaApi {
            get {
                return ResourceManager.GetString("EnviarConsultaApi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Enviar Eventos.
        /// </summary>
        internal static string EnviarResumoNfe {
            get {
                return ResourceManager.GetString("EnviarResumoNfe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a EnviromentId.
        /// </summary>
        internal static string EnviromentId {
            get {
                return ResourceManager.GetString("EnviromentId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Erro.
        /// </summary>
        internal static string Erro {
            get {
                return ResourceManager.GetString("Erro", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Erro ao enviar e-mail.
        /// </summary>
        internal static string Erro_ao_enviar_e_mail {
            get {
                return ResourceManager.GetString("Erro ao enviar e-mail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Erro Interno.
        /// </summary>
        internal static string Erro_Interno {
            get {
                return ResourceManager.GetString("Erro Interno", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Api do Sefaz Desabilitada.
        ///Não será possível efetuar consultar de eventos no Sefaz..
        /// </summary>
        internal static string ErroApiSefazDesabilitada {
            get {
                return ResourceManager.GetString("ErroApiSefazDesabilitada", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Nenhum caminho de XML informado..
        /// </summary>
        internal static string ErroCaminhoXmlNaoInformado {
            get {
                return ResourceManager.GetString("ErroCaminhoXmlNaoInformado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Nenhum empresa selecionada..
        /// </summary>
        internal static string ErroEmpresaNaoSelecionada {
            get {
                return ResourceManager.GetString("ErroEmpresaNaoSelecionada", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Nenhuma linha selecionada..
        /// </summary>
        internal static string ErroLinhasNaoSelecionadas {
            get {
                return ResourceManager.GetString("ErroLinhasNaoSelecionadas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Atenção! Para efetuar uma consulta deve ser selecionado ao menos uma Nota Fiscal Eletrônica. 
        ///A mesma deve estar na lista..
        /// </summary>
        internal static string ErroNenhumaLinhaCarregada {
            get {
                return ResourceManager.GetString("ErroNenhumaLinhaCarregada", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Atenção! Para efetuar o envio de uma carta de correção, cancelamento, prorrogação ou inutilização da NFe, 
        ///deve ser selecionado ao menos uma Nota Fiscal Eletrônica.. .
        /// </summary>
        internal static string ErroNenhumaLinhaSelecionada {
            get {
                return ResourceManager.GetString("ErroNenhumaLinhaSelecionada", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Nenhum nome de arquivos informado..
        /// </summary>
        internal static string ErroNomeArquivoNaoInformado {
            get {
                return ResourceManager.GetString("ErroNomeArquivoNaoInformado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Erro Interno.
        /// </summary>
        internal static string ErrorInternal {
            get {
                return ResourceManager.GetString("ErrorInternal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Apenas 1 arquivo pode ser selecionado para retransmissão XML..
        /// </summary>
        internal static string ErroUmaNfePorVez {
            get {
                return ResourceManager.GetString("ErroUmaNfePorVez", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Nenhum arquivo XML importado..
        /// </summary>
        internal static string ErroXmlNaoInformado {
            get {
                return ResourceManager.GetString("ErroXmlNaoInformado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Estorno Autorizado.
        /// </summary>
        internal static string Estorno_Autorizado {
            get {
                return ResourceManager.GetString("Estorno Autorizado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Eventos.
        /// </summary>
        internal static string eventosButton {
            get {
                return ResourceManager.GetString("eventosButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a EventType.
        /// </summary>
        internal static string EventType {
            get {
                return ResourceManager.GetString("EventType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a ExigeImpressao.
        /// </summary>
        internal static string ExigeImpressao {
            get {
                return ResourceManager.GetString("ExigeImpressao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Exportar .Zip.
        /// </summary>
        internal static string ExportarZip {
            get {
                return ResourceManager.GetString("ExportarZip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a ARQUIVOS PDF (.pdf)| *.pdf.
        /// </summary>
        internal static string FiltroArquivoPdf {
            get {
                return ResourceManager.GetString("FiltroArquivoPdf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a ARQUIVOS XML (.xml)| *.xml.
        /// </summary>
        internal static string FiltroXml {
            get {
                return ResourceManager.GetString("FiltroXml", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a ARQUIVOS ZIP (.zip)| *.zip.
        /// </summary>
        internal static string FiltroZip {
            get {
                return ResourceManager.GetString("FiltroZip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Comunicação NF-e.
        /// </summary>
        internal static string FollowUpForm_Text {
            get {
                return ResourceManager.GetString("FollowUpForm.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Gerar tag Devolução de IPI.
        /// </summary>
        internal static string GenerateTagDevolutionIpi {
            get {
                return ResourceManager.GetString("GenerateTagDevolutionIpi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Gerar Arquivos.
        /// </summary>
        internal static string GerarArquivos {
            get {
                return ResourceManager.GetString("GerarArquivos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Arraste Aqui Filtros e Agrupamentos.
        /// </summary>
        internal static string GroupPanelTextViewHist {
            get {
                return ResourceManager.GetString("GroupPanelTextViewHist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Arraste Aqui Filtros e Agrupamentos.
        /// </summary>
        internal static string GroupPanelTextViewNfe {
            get {
                return ResourceManager.GetString("GroupPanelTextViewNfe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Impressão.
        /// </summary>
        internal static string Impressao {
            get {
                return ResourceManager.GetString("Impressao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Impressão.
        /// </summary>
        internal static string Impressão {
            get {
                return ResourceManager.GetString("Impressão", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Indeferido.
        /// </summary>
        internal static string Indeferido {
            get {
                return ResourceManager.GetString("Indeferido", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a InfComplementar.
        /// </summary>
        internal static string InfComplementar {
            get {
                return ResourceManager.GetString("InfComplementar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a InfFisco.
        /// </summary>
        internal static string InfFisco {
            get {
                return ResourceManager.GetString("InfFisco", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Insucesso na Entrega.
        /// </summary>
        internal static string InsucessoEntrega {
            get {
                return ResourceManager.GetString("InsucessoEntrega", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Inutilização Rejeitada.
        /// </summary>
        internal static string Inutilização_Rejeitada {
            get {
                return ResourceManager.GetString("Inutilização Rejeitada", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Inutilizada.
        /// </summary>
        internal static string Inutilizado {
            get {
                return ResourceManager.GetString("Inutilizado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a IsCanceled.
        /// </summary>
        internal static string IsCanceled {
            get {
                return ResourceManager.GetString("IsCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a IsChargeBack.
        /// </summary>
        internal static string IsChargeBack {
            get {
                return ResourceManager.GetString("IsChargeBack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a IsDisabling.
        /// </summary>
        internal static string IsDisabling {
            get {
                return ResourceManager.GetString("IsDisabling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a E-mail SPED.
        /// </summary>
        internal static string IsExtemporaneous {
            get {
                return ResourceManager.GetString("IsExtemporaneous", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a IsManual.
        /// </summary>
        internal static string IsManual {
            get {
                return ResourceManager.GetString("IsManual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a KeyNfe.
        /// </summary>
        internal static string KeyNfe {
            get {
                return ResourceManager.GetString("KeyNfe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a LayoutVersion.
        /// </summary>
        internal static string LayoutVersion {
            get {
                return ResourceManager.GetString("LayoutVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a LayoutVersionId.
        /// </summary>
        internal static string LayoutVersionId {
            get {
                return ResourceManager.GetString("LayoutVersionId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Protocolo envio lote.
        /// </summary>
        internal static string lblBatch {
            get {
                return ResourceManager.GetString("lblBatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Parceiro.
        /// </summary>
        internal static string lblBusinessPartner {
            get {
                return ResourceManager.GetString("lblBusinessPartner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Chave de acesso.
        /// </summary>
        internal static string lblChaveAcesso {
            get {
                return ResourceManager.GetString("lblChaveAcesso", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Empresa.
        /// </summary>
        internal static string lblCompany {
            get {
                return ResourceManager.GetString("lblCompany", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Data Faturamento.
        /// </summary>
        internal static string lblDate {
            get {
                return ResourceManager.GetString("lblDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Data Faturamento.
        /// </summary>
        internal static string lblDateEnd {
            get {
                return ResourceManager.GetString("lblDateEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Série.
        /// </summary>
        internal static string lblDocSerie {
            get {
                return ResourceManager.GetString("lblDocSerie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Série.
        /// </summary>
        internal static string lblSerieStr {
            get {
                return ResourceManager.GetString("lblSerieStr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Status.
        /// </summary>
        internal static string lblStatus {
            get {
                return ResourceManager.GetString("lblStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a CNPJ do titular.
        /// </summary>
        internal static string lblTitular {
            get {
                return ResourceManager.GetString("lblTitular", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Estado.
        /// </summary>
        internal static string lblUF {
            get {
                return ResourceManager.GetString("lblUF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Valor total do documento (Máx).
        /// </summary>
        internal static string lblValorTotalMax {
            get {
                return ResourceManager.GetString("lblValorTotalMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Valor total do documento (Min).
        /// </summary>
        internal static string lblValorTotalMin {
            get {
                return ResourceManager.GetString("lblValorTotalMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Nenhuma linha selecionada..
        /// </summary>
        internal static string LinhaNaoSelecionada {
            get {
                return ResourceManager.GetString("LinhaNaoSelecionada", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Linhas.
        /// </summary>
        internal static string Linhas {
            get {
                return ResourceManager.GetString("Linhas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Machine.
        /// </summary>
        internal static string Machine {
            get {
                return ResourceManager.GetString("Machine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a MaintenanceFile.
        /// </summary>
        internal static string MaintenanceFile {
            get {
                return ResourceManager.GetString("MaintenanceFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Mais Ações.
        /// </summary>
        internal static string maisAcoesButton {
            get {
                return ResourceManager.GetString("maisAcoesButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Manutenção de Arquivos.
        /// </summary>
        internal static string Manutenção_de_Arquivos {
            get {
                return ResourceManager.GetString("Manutenção de Arquivos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Arquivo salvo {0}.
        /// </summary>
        internal static string MensagemArquivoSalvo {
            get {
                return ResourceManager.GetString("MensagemArquivoSalvo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Arquivo salvo em {0}\{1}.
        /// </summary>
        internal static string MensagemArquivoSalvoEm {
            get {
                return ResourceManager.GetString("MensagemArquivoSalvoEm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Exportar Lote (.pdf).
        /// </summary>
        internal static string MenuDanfeExportarLote {
            get {
                return ResourceManager.GetString("MenuDanfeExportarLote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Imprimir.
        /// </summary>
        internal static string MenuDanfeImprimir {
            get {
                return ResourceManager.GetString("MenuDanfeImprimir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Pré-Visualizar.
        /// </summary>
        internal static string MenuDanfePreVisualizar {
            get {
                return ResourceManager.GetString("MenuDanfePreVisualizar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Recriar.
        /// </summary>
        internal static string MenuDanfeRecriar {
            get {
                return ResourceManager.GetString("MenuDanfeRecriar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Recriar Por Serviço.
        /// </summary>
        internal static string MenuDanfeRecriarPorServico {
            get {
                return ResourceManager.GetString("MenuDanfeRecriarPorServico", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Recriar Por Usuário.
        /// </summary>
        internal static string MenuDanfeRecriarPorUsuario {
            get {
                return ResourceManager.GetString("MenuDanfeRecriarPorUsuario", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a DANFE Simplificado.
        /// </summary>
        internal static string MenuDanfeSimplificada {
            get {
                return ResourceManager.GetString("MenuDanfeSimplificada", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Exportar Lote (.pdf).
        /// </summary>
        internal static string MenuDanfeSimplificadaExportarLote {
            get {
                return ResourceManager.GetString("MenuDanfeSimplificadaExportarLote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Imprimir.
        /// </summary>
        internal static string MenuDanfeSimplificadaImprimir {
            get {
                return ResourceManager.GetString("MenuDanfeSimplificadaImprimir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Pré-Visualizar.
        /// </summary>
        internal static string MenuDanfeSimplificadaVisualizar {
            get {
                return ResourceManager.GetString("MenuDanfeSimplificadaVisualizar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Visualizar (Paisagem).
        /// </summary>
        internal static string MenuDanfeVisualizarPaisagem {
            get {
                return ResourceManager.GetString("MenuDanfeVisualizarPaisagem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Visualizar (Retrato).
        /// </summary>
        internal static string MenuDanfeVisualizarRetrato {
            get {
                return ResourceManager.GetString("MenuDanfeVisualizarRetrato", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a ModelId.
        /// </summary>
        internal static string ModelId {
            get {
                return ResourceManager.GetString("ModelId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Não Informado.
        /// </summary>
        internal static string Não_informado {
            get {
                return ResourceManager.GetString("Não informado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Não Processada na SEFAZ.
        /// </summary>
        internal static string Não_Processada_na_SEFAZ {
            get {
                return ResourceManager.GetString("Não Processada na SEFAZ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Alterações de status para autorizado somente serão aceitas enquanto a NFe estiver com status de &quot;Não Processada na SEFAZ&quot; ou &quot;Aguardando Retransmissão&quot;..
        /// </summary>
        internal static string NaoAlterarStatusFinalizado {
            get {
                return ResourceManager.GetString("NaoAlterarStatusFinalizado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Não destacar PC e VC no documento de IPI presumido.
        /// </summary>
        internal static string NaoDestacarTagPcVcPresumido {
            get {
                return ResourceManager.GetString("NaoDestacarTagPcVcPresumido", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Não enviar Automaticamente.
        /// </summary>
        internal static string NaoEnviarAutomaticamente {
            get {
                return ResourceManager.GetString("NaoEnviarAutomaticamente", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Nenhum.
        /// </summary>
        internal static string Nenhum {
            get {
                return ResourceManager.GetString("Nenhum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a NfeValue.
        /// </summary>
        internal static string NfeValue {
            get {
                return ResourceManager.GetString("NfeValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Nome Fantasia.
        /// </summary>
        internal static string NomeFantasia {
            get {
                return ResourceManager.GetString("NomeFantasia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a None.
        /// </summary>
        internal static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Normal.
        /// </summary>
        internal static string Normal {
            get {
                return ResourceManager.GetString("Normal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a NotPrintFooterDisc.
        /// </summary>
        internal static string NotPrintFooterDisc {
            get {
                return ResourceManager.GetString("NotPrintFooterDisc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a NotProcessSefaz.
        /// </summary>
        internal static string NotProcessSefaz {
            get {
                return ResourceManager.GetString("NotProcessSefaz", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Número da Rota.
        /// </summary>
        internal static string NumeroDaRota {
            get {
                return ResourceManager.GetString("NumeroDaRota", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a oCreditNotes.
        /// </summary>
        internal static string oCreditNotes {
            get {
                return ResourceManager.GetString("oCreditNotes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a oDeliveryNotes.
        /// </summary>
        internal static string oDeliveryNotes {
            get {
                return ResourceManager.GetString("oDeliveryNotes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a oInvoices.
        /// </summary>
        internal static string oInvoices {
            get {
                return ResourceManager.GetString("oInvoices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a oInvoicesReserve.
        /// </summary>
        internal static string oInvoicesReserve {
            get {
                return ResourceManager.GetString("oInvoicesReserve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a oOrders.
        /// </summary>
        internal static string oOrders {
            get {
                return ResourceManager.GetString("oOrders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a oPurchaseCreditNotes.
        /// </summary>
        internal static string oPurchaseCreditNotes {
            get {
                return ResourceManager.GetString("oPurchaseCreditNotes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a oPurchaseDeliveryNotes.
        /// </summary>
        internal static string oPurchaseDeliveryNotes {
            get {
                return ResourceManager.GetString("oPurchaseDeliveryNotes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a oPurchaseInvoices.
        /// </summary>
        internal static string oPurchaseInvoices {
            get {
                return ResourceManager.GetString("oPurchaseInvoices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a oPurchaseInvoicesReserve.
        /// </summary>
        internal static string oPurchaseInvoicesReserve {
            get {
                return ResourceManager.GetString("oPurchaseInvoicesReserve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a oPurchaseOrders.
        /// </summary>
        internal static string oPurchaseOrders {
            get {
                return ResourceManager.GetString("oPurchaseOrders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a oPurchaseReturns.
        /// </summary>
        internal static string oPurchaseReturns {
            get {
                return ResourceManager.GetString("oPurchaseReturns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a oReturns.
        /// </summary>
        internal static string oReturns {
            get {
                return ResourceManager.GetString("oReturns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Parceiros.
        /// </summary>
        internal static string Parceiros {
            get {
                return ResourceManager.GetString("Parceiros", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Pedido de Cancelamento.
        /// </summary>
        internal static string Pedido_de_Cancelamento {
            get {
                return ResourceManager.GetString("Pedido de Cancelamento", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Pedido de Estorno.
        /// </summary>
        internal static string Pedido_de_Estorno {
            get {
                return ResourceManager.GetString("Pedido de Estorno", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Pedido de Estorno (Aguardando Estorno).
        /// </summary>
        internal static string Pedido_de_Estorno__Aguardando_Estorno_ {
            get {
                return ResourceManager.GetString("Pedido de Estorno (Aguardando Estorno)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Pedido de Inutilização.
        /// </summary>
        internal static string Pedido_de_Inutilização {
            get {
                return ResourceManager.GetString("Pedido de Inutilização", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Prorrogação Autorizada.
        /// </summary>
        internal static string PedidoProrrogacao {
            get {
                return ResourceManager.GetString("PedidoProrrogacao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Pendente, Ator Interessado.
        /// </summary>
        internal static string PendenteAtorInteressado {
            get {
                return ResourceManager.GetString("PendenteAtorInteressado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Pendente, Pedido de Autorização.
        /// </summary>
        internal static string PendenteAutorizacao {
            get {
                return ResourceManager.GetString("PendenteAutorizacao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Pendente, Pedido de Cancelamento.
        /// </summary>
        internal static string PendenteCancelamento {
            get {
                return ResourceManager.GetString("PendenteCancelamento", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Pendente, Pedido de Carta De Correção.
        /// </summary>
        internal static string PendenteCartaDeCorrecao {
            get {
                return ResourceManager.GetString("PendenteCartaDeCorrecao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Pendente Evento de Insucesso na Entrega.
        /// </summary>
        internal static string PendenteInsucessoEntrega {
            get {
                return ResourceManager.GetString("PendenteInsucessoEntrega", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Pendente, Pedido de Inutilização.
        /// </summary>
        internal static string PendenteInutilizacao {
            get {
                return ResourceManager.GetString("PendenteInutilizacao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Pendente Solicitação de Prorrogação.
        /// </summary>
        internal static string PendenteProrrogacao {
            get {
                return ResourceManager.GetString("PendenteProrrogacao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Pendente,Pedido de Cancelamento,Pedido de Inutilização.
        /// </summary>
        internal static string PendingCancel {
            get {
                return ResourceManager.GetString("PendingCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a PeyMethod.
        /// </summary>
        internal static string PeyMethod {
            get {
                return ResourceManager.GetString("PeyMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Processo.
        /// </summary>
        internal static string Process {
            get {
                return ResourceManager.GetString("Process", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Processo.
        /// </summary>
        internal static string Processo {
            get {
                return ResourceManager.GetString("Processo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Protocolo de Autorização.
        /// </summary>
        internal static string ProtocolNumber {
            get {
                return ResourceManager.GetString("ProtocolNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a ProvedorSefazId.
        /// </summary>
        internal static string ProvedorSefazId {
            get {
                return ResourceManager.GetString("ProvedorSefazId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Razão do cancelamento extemporâneo.
        /// </summary>
        internal static string RazaoCancelamentoExtemporaneo {
            get {
                return ResourceManager.GetString("RazaoCancelamentoExtemporaneo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Recriar DANFE.
        /// </summary>
        internal static string RecriarDanfe {
            get {
                return ResourceManager.GetString("RecriarDanfe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Registrado.
        /// </summary>
        internal static string Registrado {
            get {
                return ResourceManager.GetString("Registrado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Rejeitada.
        /// </summary>
        internal static string Rejected {
            get {
                return ResourceManager.GetString("Rejected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Rejeitado (EPEC).
        /// </summary>
        internal static string RejectedEpec {
            get {
                return ResourceManager.GetString("RejectedEpec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Rejeitado.
        /// </summary>
        internal static string Rejeitado {
            get {
                return ResourceManager.GetString("Rejeitado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Rejeitado (EPEC).
        /// </summary>
        internal static string Rejeitado__EPEC_ {
            get {
                return ResourceManager.GetString("Rejeitado (EPEC)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Rejeitado (Estorno).
        /// </summary>
        internal static string Rejeitado__Estorno_ {
            get {
                return ResourceManager.GetString("Rejeitado (Estorno)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Resumo.
        /// </summary>
        internal static string Resumo {
            get {
                return ResourceManager.GetString("Resumo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Retransmitir.
        /// </summary>
        internal static string retransmitButton {
            get {
                return ResourceManager.GetString("retransmitButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Retransmitido.
        /// </summary>
        internal static string Retransmitido {
            get {
                return ResourceManager.GetString("Retransmitido", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Retransmitido (Cancelamento).
        /// </summary>
        internal static string Retransmitido__Cancelamento_ {
            get {
                return ResourceManager.GetString("Retransmitido (Cancelamento)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Retransmitido (Inutilização).
        /// </summary>
        internal static string Retransmitido__Inutilização_ {
            get {
                return ResourceManager.GetString("Retransmitido (Inutilização)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Retransmitir XML.
        /// </summary>
        internal static string RetransmitirXml {
            get {
                return ResourceManager.GetString("RetransmitirXml", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Retransmitida.
        /// </summary>
        internal static string Retransmitted {
            get {
                return ResourceManager.GetString("Retransmitted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a ReturnId.
        /// </summary>
        internal static string ReturnId {
            get {
                return ResourceManager.GetString("ReturnId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Selecione a empresa.
        /// </summary>
        internal static string SelecioneEmpresa {
            get {
                return ResourceManager.GetString("SelecioneEmpresa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a SendCancel.
        /// </summary>
        internal static string SendCancel {
            get {
                return ResourceManager.GetString("SendCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a SendDisabling.
        /// </summary>
        internal static string SendDisabling {
            get {
                return ResourceManager.GetString("SendDisabling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Enviando.
        /// </summary>
        internal static string Sending {
            get {
                return ResourceManager.GetString("Sending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Número de Série.
        /// </summary>
        internal static string Serial {
            get {
                return ResourceManager.GetString("Serial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a SeriesStr.
        /// </summary>
        internal static string SeriesStr {
            get {
                return ResourceManager.GetString("SeriesStr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Sincronizado, Ator Interessado.
        /// </summary>
        internal static string SincronizadoAtorInteressado {
            get {
                return ResourceManager.GetString("SincronizadoAtorInteressado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Sincronizado, Aguardando Aprovação.
        /// </summary>
        internal static string SincronizadoAutorizacao {
            get {
                return ResourceManager.GetString("SincronizadoAutorizacao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Sincronizado, Cancelamento.
        /// </summary>
        internal static string SincronizadoCancelamento {
            get {
                return ResourceManager.GetString("SincronizadoCancelamento", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Sincronizado, Carta de Correção.
        /// </summary>
        internal static string SincronizadoCartaDeCorrecao {
            get {
                return ResourceManager.GetString("SincronizadoCartaDeCorrecao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Sincronizado Evento de Insucesso na Entrega, Integrando TSS-SEFAZ.
        /// </summary>
        internal static string SincronizadoInsucessoEntrega {
            get {
                return ResourceManager.GetString("SincronizadoInsucessoEntrega", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Sincronizado, Inutilização.
        /// </summary>
        internal static string SincronizadoInutilizacao {
            get {
                return ResourceManager.GetString("SincronizadoInutilizacao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Sincronizado Solicitação de Prorrogação, Integrando TSS-SEFAZ.
        /// </summary>
        internal static string SincronizadoProrrogacao {
            get {
                return ResourceManager.GetString("SincronizadoProrrogacao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Sincronizar.
        /// </summary>
        internal static string SincronizarWebClient {
            get {
                return ResourceManager.GetString("SincronizarWebClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Estado.
        /// </summary>
        internal static string State {
            get {
                return ResourceManager.GetString("State", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Período Start.
        /// </summary>
        internal static string staticText1 {
            get {
                return ResourceManager.GetString("staticText1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a StatusEpecId.
        /// </summary>
        internal static string StatusEpecId {
            get {
                return ResourceManager.GetString("StatusEpecId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a StatusEventoId.
        /// </summary>
        internal static string StatusEventoId {
            get {
                return ResourceManager.GetString("StatusEventoId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a StatusId.
        /// </summary>
        internal static string StatusId {
            get {
                return ResourceManager.GetString("StatusId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Status Impressão.
        /// </summary>
        internal static string StatusImpressao {
            get {
                return ResourceManager.GetString("StatusImpressao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a StatusImpressaoDaNfe.
        /// </summary>
        internal static string StatusImpressaoDaNfe {
            get {
                return ResourceManager.GetString("StatusImpressaoDaNfe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a StatusWebClientId.
        /// </summary>
        internal static string StatusWebClientId {
            get {
                return ResourceManager.GetString("StatusWebClientId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Número da rota informado pelo cliente.
        /// </summary>
        internal static string strRota {
            get {
                return ResourceManager.GetString("strRota", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a TipoDeEmissaoId.
        /// </summary>
        internal static string TipoDeEmissaoId {
            get {
                return ResourceManager.GetString("TipoDeEmissaoId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a UserName.
        /// </summary>
        internal static string UserName {
            get {
                return ResourceManager.GetString("UserName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Uso Denegado.
        /// </summary>
        internal static string Uso_Denegado {
            get {
                return ResourceManager.GetString("Uso Denegado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Provedor.
        /// </summary>
        internal static string ViewHist_Provedor {
            get {
                return ResourceManager.GetString("ViewHist_Provedor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a TipoEmissão.
        /// </summary>
        internal static string ViewHist_TipoEmissao {
            get {
                return ResourceManager.GetString("ViewHist_TipoEmissao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Visualizar XML.
        /// </summary>
        internal static string viewXmlButton {
            get {
                return ResourceManager.GetString("viewXmlButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Visualizar XML de Eventos.
        /// </summary>
        internal static string VisualizarXmlBomCancelamento {
            get {
                return ResourceManager.GetString("VisualizarXmlBomCancelamento", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retorno (Cancelamento).
        /// </summary>
        internal static string WaitingCancel {
            get {
                return ResourceManager.GetString("WaitingCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Aguardando Retorno (Inutilização).
        /// </summary>
        internal static string WaitingDisabling {
            get {
                return ResourceManager.GetString("WaitingDisabling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Assinado.
        /// </summary>
        internal static string XmlAssinado {
            get {
                return ResourceManager.GetString("XmlAssinado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Cancelamento.
        /// </summary>
        internal static string XmlCancelamento {
            get {
                return ResourceManager.GetString("XmlCancelamento", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Envio Assinado.
        /// </summary>
        internal static string XmlEnvAssinado {
            get {
                return ResourceManager.GetString("XmlEnvAssinado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Envio.
        /// </summary>
        internal static string XmlEnvio {
            get {
                return ResourceManager.GetString("XmlEnvio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Estorno.
        /// </summary>
        internal static string XmlEstorno {
            get {
                return ResourceManager.GetString("XmlEstorno", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Inutilização.
        /// </summary>
        internal static string XmlInutilizacao {
            get {
                return ResourceManager.GetString("XmlInutilizacao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Xml não encontrado..
        /// </summary>
        internal static string XmlNaoEncontrado {
            get {
                return ResourceManager.GetString("XmlNaoEncontrado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a Retorno.
        /// </summary>
        internal static string XmlRetorno {
            get {
                return ResourceManager.GetString("XmlRetorno", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Procura uma cadeia de caracteres localizada semelhante a SEFAZ.
        /// </summary>
        internal static string XmlSefaz {
            get {
                return ResourceManager.GetString("XmlSefaz", resourceCulture);
            }
        }
    }
}
