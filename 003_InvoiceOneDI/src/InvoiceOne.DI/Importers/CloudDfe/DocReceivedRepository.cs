/*
 * Reads and updates received documents for cloud upload. ObterCandidatosParaSincronizacao picks
 * documents whose status is in the policy's eligible set and whose upload status is still
 * Pendente. AtualizarStatusUpload persists the outcome on the document, and GravarHistorico
 * appends a history row. The parameterless constructor wires a new ServicoDeRecebimento and the
 * shared policy instance.
 */
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Importers.Xmls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InvoiceOne.DI.Importers.CloudDfe
{
    /// <summary>
    /// Implementação padrão de IDocReceivedRepository.
    /// </summary>
    public sealed class DocReceivedRepository : IDocReceivedRepository
    {
        private readonly ServicoDeRecebimento _servicoDeRecebimento;
        private readonly IStatusTecnicoFiscalPolicy _policy;

        public DocReceivedRepository()
            : this(new ServicoDeRecebimento(), StatusTecnicoFiscalPolicy.Instance)
        {
        }

        public DocReceivedRepository(ServicoDeRecebimento servicoDeRecebimento, IStatusTecnicoFiscalPolicy policy)
        {
            _servicoDeRecebimento = servicoDeRecebimento ?? throw new ArgumentNullException(nameof(servicoDeRecebimento));
            _policy               = policy ?? throw new ArgumentNullException(nameof(policy));
        }

        /// <summary>
        /// Filtering happens in two stages: the service narrows by document status, then the upload
        /// state is filtered in memory, so a document already sent or failed is dropped even when
        /// its status is eligible.
        /// </summary>
        public IList<DocReceived> ObterCandidatosParaSincronizacao(ReceiptSetting empresa)
        {
            // The policy's set is materialized once before it is passed to the service.
            var statusElegiveis = _policy.StatusElegiveisParaPipeline.ToArray();
            var docs = _servicoDeRecebimento.ObterDocumentosPorStatus(empresa, statusElegiveis);
            return docs.Where(d => d.StatusUploadDfeCloudEnum == StatusUploadDfeCloudEnum.Pendente).ToList();
        }

        public void AtualizarStatusUpload(DocReceived doc, StatusUploadDfeCloudEnum status)
        {
            doc.StatusUploadDfeCloudEnum = status;
            // The status is assigned before Update so that the persisted row carries the new
            // upload state.
            doc.Update();
        }

        public void GravarHistorico(DocReceived doc, string mensagem)
        {
            // The history row records the document's current StatusId, local time, the OS user and
            // the machine name. Call it after any status change it should reflect.
            var hist = DBInvOne.CreateObject<DocReceivedHist>();
            hist.DocReceivedId = doc.Id;
            hist.DateAdd       = DateTime.Now;
            hist.StatusId      = doc.StatusId;
            hist.Hist          = mensagem;
            hist.UserName      = Environment.UserName;
            hist.Machine       = Environment.MachineName;
            hist.Add();
        }
    }
}
