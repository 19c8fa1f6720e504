/*
 * Runs a Windows service that sends pending events in repeated passes on a BackgroundWorker.
 * OnStart launches the worker, and DoWork hands ExecutarEnvioDeEvento to
 * ProcessoDoServico.ExecutarInfinitamente together with the worker and the static
 * DefinicaoDeServico. Each pass fetches events with the statuses Process or AwaitingRetransmission
 * through EventProcessNfe. It skips tax-reform event types and sends every other event through
 * EventProcessService.TrySendEvent. OnStop cancels the worker and waits until it is idle, and a
 * pass that reaches its end records UltimaExecucao on the shared definition.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using LicenseControlLib;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.Service.Configuration;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
   internal class ServicoDoWindowsDeEnvioDeEvento : ServiceBase
   {
      /// <summary>
      /// Shared static definition. UltimaExecucao on it is updated at the end of every completed
      /// pass.
      /// </summary>
      public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
      {
         NomeDoServico = "TaxPlusNfeSendEventService",
         ClasseDoServico = typeof(ServicoDoWindowsDeEnvioDeEvento),
         Commando = "--send_event",
         NomeDeExibicao = "TaxPlus NF-e [Envio de Eventos]",
         ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico,
      };

      private static readonly TaxOne.Tipos.Log.ILog Log = TaxOne.Tipos.Log.LogFactory.GetLog("ServicoDoWindowsDeEnvioDeEvento");

      private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };

      /// <summary>
      /// Only used to query events by status; the sending goes through _eventoProcessService.
      /// </summary>
      private readonly EventProcessNfe _processService = new EventProcessNfe();
      private readonly EventProcessService _eventoProcessService = new EventProcessService();

      public ServicoDoWindowsDeEnvioDeEvento()
      {
         InitializeComponent();

         ServiceName = DefinicaoDeServico.NomeDoServico;
         _backgroundWorker.DoWork += _backgroundWorker_DoWork;
         _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
      }

      private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         try
         {
            Log.Info("Serviço de envio de evento [Completed]");
         }
         catch (Exception ex)
         {
            Log.Fatal("ERROR", ex);
         }
      }

      #region Controls Service

      protected override void OnStart(string[] args)
      {
         try
         {
            Log.Info("Serviço de envio de evento [INICIANDO]");
            // Returns immediately, and the send cycle continues on a pool thread. A start failure
            // is logged without stopping base.OnStart.
            _backgroundWorker.RunWorkerAsync();
            Log.Info("Serviço de envioa de evento [INICIADO]");
         }
         catch (Exception ex)
         {
            Log.Fatal("Erro ao iniciar serviço", ex);
         }

         base.OnStart(args);
      }


      void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
      {
         try
         {
            ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico, ExecutarEnvioDeEvento);
         }
         catch (Exception ex)
         {
            Log.Fatal("Erro ao executar os processos", ex);
         }
      }

      protected override void OnStop()
      {
         try
         {
            Log.Info("Serviço de envio de evento [PARANDO]");
            // CancellationPending is tested before each event, so the event currently being sent
            // is allowed to finish.
            _backgroundWorker.CancelAsync();

            // Blocks in 200 ms sleeps, with no timeout, until DoWork has returned.
            do
            {
               Thread.Sleep(200);
            }
            while (_backgroundWorker.IsBusy);

            Log.Info("Serviço de envioa de evento [PARADO]");
         }
         catch (Exception ex)
         {
            Log.Fatal("Erro ao iniciar serviço", ex);
         }

         base.OnStop();
      }

      #endregion

      private void ExecutarEnvioDeEvento()
      {
         // Consumption is checked once here, at the start of the pass; the loop below does not
         // check it again.
         if (AtingiuConsumo())
         {
            Log.DebugFormat("Aguardando análise do Consumo de Memória");
            return;
         }

         // New events (Process) and events marked for retransmission are fetched together, so
         // retransmissions are retried on every pass.
         var processosAProcessar = _processService.GetByStatus(new[] { ProcessStatusEnum.Process, ProcessStatusEnum.AwaitingRetransmission });

         if (processosAProcessar.Count > 0)
         {
            Log.DebugFormat("Quantidade de eventos à enviar [{0}].", processosAProcessar.Count);
         }

         #region [ Ciclo de processamento ] 
         
         foreach (var process in processosAProcessar)
         {
            // The reform-type test comes before the cancellation test, so skipped events are never
            // sent and never trigger the break.
            if (EventoReformaTributariaTipos.Contem(process.EventTypeEnum))
            {
               continue;
            }

            if (_backgroundWorker.CancellationPending)
            {
               Log.Debug("Parado envio por que há um cancelamento.");
               break;
            }

            try
            {
               // TrySendEvent takes both the event Id and its BatchId. A thrown exception is
               // logged with the batch id and the next event is tried.
               _eventoProcessService.TrySendEvent(process.Id, process.BatchId);
            }
            catch (Exception ex)
            {
               Log.Error($"Houve um erro ao tentar processar o Id do Lote {process.BatchId}", ex);
            }
         }

         #endregion

         // Generation-0 collection and the UltimaExecucao stamp run even when the loop ended early
         // through cancellation.
         GC.Collect(0);
         DefinicaoDeServico.UltimaExecucao = DateTime.Now;
      }

      #region Consumo

      /// <summary>
      /// True only when the refreshed consumption for this service is strictly greater than the
      /// configured limit. Equal values let the pass go ahead.
      /// </summary>
      private static bool AtingiuConsumo()
      {
         var limiteConsumo = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);
         ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);
         var consumo = ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico);

         if (consumo > limiteConsumo)
         {
            return true;
         }

         return false;
      }

      #endregion


      /// <summary>
      /// Disposes the designer container before the ServiceBase cleanup.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }
      /// <summary>
      /// The ServiceName set here is overwritten by the constructor with the name from
      /// DefinicaoDeServico.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.ServiceName = "ServicoDoWindowsDeEnvioDeEvento";
      }

      private System.ComponentModel.IContainer components;

   }
}
