/*
 * Defines the status domain for received documents and a few status checks on DocReceived.
 * DocReceivedStatus is a TableAdapterDomain keyed by DocReceivedStatusEnum. Its constructor
 * subscribes a handler that, when OnBeforeLoadValues fires, replaces InicialValues with one entry
 * per status, each pairing an enum member with a Portuguese description. The extension class reads
 * StatusEnum for the first three checks and StatusIntegracaoIdEnum for SincValido, which are two
 * separate properties of DocReceived.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers
{
    /// <summary>
    /// The generic argument ties the domain's ID to DocReceivedStatusEnum, so each entry below sets
    /// ID with an enum member rather than a raw number.
    /// </summary>
    public class DocReceivedStatus : TableAdapterDomain<DocReceivedStatusEnum>
    {
        public DocReceivedStatus() : base(Definition.TableName)
        {
            // Without this subscription this class would never set InicialValues, and the status
            // descriptions below would not be supplied.
            OnBeforeLoadValues += ReceivedStatus_OnBeforeLoadValues;
        }

        private void ReceivedStatus_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // Assigning a new list each time the event fires replaces whatever InicialValues held,
            // so repeated loads do not pile up duplicates. A status added to the enum also needs a
            // line here, or it gets no description entry.
            InicialValues = new List<TableAdapter>
            {
                new DocReceivedStatus{ID = DocReceivedStatusEnum.None, Description = "Não Definido"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.Received, Description = "Recebido"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.DataNotFound, Description = "Registro não encontrado"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.DataFound, Description = "Registro encontrado"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.Imported, Description = "Importado"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.Error, Description = "Erro Interno"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.DraftImported, Description = "Importado - Rascunho"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.PendingManifest, Description = "Pendente de Manifesto"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.Canceled, Description = "Cancelado (Sefaz)"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.LinkedManifestCiencia, Description = "Manifesto Vinculado (Ciência da Operação)"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.RejectManifestCiencia, Description = "Manifesto Rejeitado (Ciência da Operação)"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.DocFoundSefaz, Description = "Documento Encontrado na Sefaz"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.DocNotFoundSefaz, Description = "Documento não Encontrado na Sefaz"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.LinkedManifestConfirmacao, Description = "Manifesto Vinculado (Confirmação da Operação)"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.RejectManifestConfirmacao, Description = "Manifesto Rejeitado (Confirmação da Operação)"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.LinkedManifestDesconhecimento, Description = "Manifesto Vinculado (Desconhecimento da Operação)"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.RejectManifestDesconhecimento, Description = "Manifesto Rejeitado (Desconhecimento da Operação)"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.LinkedManifestOpNaoRealizada, Description = "Manifesto Vinculado (Operação não Realizada)"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.RejectManifestOpNaoRealizada, Description = "Manifesto Rejeitado (Operação não Realizada)"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.DocReceivedApi, Description = "Documento Recebido (API)"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.Disagreement, Description = "Desacordo do CT-e Homologado"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.RejectDisagreement, Description = "Desacordo do CT-e Rejeitado"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.EventoApresentadoApOsOPrazoPermitido, Description = "Evento Apresentado Após o Prazo Permitido"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.AwaitingProcessManifest, Description = "Aguardando Processamento do Manifesto"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.AwaitingReturnManifest, Description = "Aguardando Retorno do Manifesto"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.LinkedManifestRejeicaoTomador, Description = "Manifesto Vinculado (Rejeição do Tomador)"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.RejectManifestRejeicaoTomador, Description = "Manifesto Rejeitado (Rejeição do Tomador)"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.LinkedManifestConfirmacaoTomador, Description = "Manifesto Vinculado (Confirmação do Tomador)"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.RejectManifestConfirmacaoTomador, Description = "Manifesto Rejeitado (Confirmação do Tomador)"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.LinkedManifestDesconhecimentoTomador, Description = "Manifesto Vinculado (Desconhecimento do Tomador)"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.RejectManifestDesconhecimentoTomador, Description = "Manifesto Rejeitado (Desconhecimento do Tomador)"},
                new DocReceivedStatus{ID = DocReceivedStatusEnum.DisagreementCanceled, Description = "Desacordo do CT-e Cancelado"}
            };
        }

        /// <summary>
        /// Holds the table name passed to the base constructor.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "DocReceivedStatus";
        }
    }

    /// <summary>
    /// These methods take DocReceived as this, so callers write them as if they were members of it,
    /// e.g. doc.IsCanceled().
    /// </summary>
    public static class DocReceivedStatusExtentions
    {
        /// <summary>
        /// Imported and DraftImported are distinct members, so a document in DraftImported gives
        /// false here. A caller that treats both as done must also call IsDraftImported.
        /// </summary>
        public static bool IsImported(this DocReceived docReceived)
        {
            return docReceived.StatusEnum == DocReceivedStatusEnum.Imported;
        }

        public static bool IsDraftImported(this DocReceived docReceived)
        {
            return docReceived.StatusEnum == DocReceivedStatusEnum.DraftImported;
        }

        /// <summary>
        /// True only for the Canceled member, whose description marks a cancellation reported by
        /// Sefaz.
        /// </summary>
        public static bool IsCanceled(this DocReceived docReceived)
        {
            return docReceived.StatusEnum == DocReceivedStatusEnum.Canceled;
        }

        /// <summary>
        /// Looks at the integration status, not the document status. Returns true when it is
        /// AguardandoConfirmacaoDaIntegracao or ErroAoConfirmarOperacao, and false for every other
        /// value.
        /// </summary>
        public static bool SincValido(this DocReceived docReceived)
        {
            return docReceived.StatusIntegracaoIdEnum == DocReceivedStatusIntegracaoEnum.AguardandoConfirmacaoDaIntegracao ||
                   docReceived.StatusIntegracaoIdEnum == DocReceivedStatusIntegracaoEnum.ErroAoConfirmarOperacao;
        }
    }
}
