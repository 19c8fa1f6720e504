/*
 * Sends every note waiting for sending or resending, one batch at a time through SendXml. It does
 * nothing while AtingiuConsumo reports the memory limit, stops on a cancel request, and records
 * the run time afterward.
 */
using InvoiceOne.DI.Processes;
using System;

namespace InvoiceOne.Service.Servicos
{
    internal partial class ServicoDoWindowsDeEnvioDeNotas
    {
        /// <summary>Envia as NF-e aguardando envio ou reenvio (como o serviço de cancelamento faz com as suas).</summary>
        private void ExecutarEnvioDeNota()
        {
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            var processos = _processService.GetByStatus(ProcessStatusEnum.Process, ProcessStatusEnum.AwaitingRetransmission);
            if (processos.Count != 0)
            {
                Log.DebugFormat("Quantidade de notas à enviar [{0}].", processos.Count);
            }

            foreach (var processo in processos)
            {
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado envio por que há um cancelamento.");
                    break;
                }

                // Flagged notes are skipped, and SendXml is not called for them.
                if (processo.NaoEnviarAutomaticamente)
                {
                    continue;
                }

                // An error on one batch is logged and the remaining batches are still sent.
                try
                {
                    _processService.SendXml(processo.BatchId);
                }
                catch (Exception e)
                {
                    Log.Error($@"Houve um erro ao tentar processar o Id do Lote {processo.BatchId}", e);
                }
            }

            GC.Collect(0);
            // The time is updated even after a cancel or errors, but not when AtingiuConsumo made
            // the run return early.
            _ultimaExecucao = DateTime.Now;
            DefinicaoDeServico.UltimaExecucao = _ultimaExecucao;
        }
    }
}
