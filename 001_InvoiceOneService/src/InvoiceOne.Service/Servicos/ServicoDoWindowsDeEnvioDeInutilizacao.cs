/*
 * Runs a Windows service that processes disablings in repeated cycles on a BackgroundWorker. Each
 * cycle runs two steps in a fixed order. ExecutarInutilizacao handles the items returned by
 * DisablingProcess.GetProcessPending. ExecutarProcessoDeInutilizacao handles the processes in the
 * SendDisabling or AwaintingDisablingRetransmission statuses from ProcessService. Both steps pass
 * every item to DisablingMapper.CreateXmlAndUpdateStatus, and both check the service's consumption
 * against the configured limit first. OnStop cancels the worker and waits until it is idle.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using LicenseControlLib;
using InvoiceOne.DI;
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.Service.Configuration;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
   internal class ServicoDoWindowsDeEnvioDeInutilizacao : ServiceBase
   {
      /// <summary>
      /// Shared static definition. Only the second step of a cycle writes UltimaExecucao on it.
      /// </summary>
      public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
      {
         NomeDoServico = "TaxPlusNfeSendDisablingService",
         ClasseDoServico = typeof(ServicoDoWindowsDeEnvioDeInutilizacao),
         Commando = "--send_disabling",
         NomeDeExibicao = "TaxPlus NF-e [Envio de Inutilização]",
         ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico,
      };

      private static readonly TaxOne.Tipos.Log.ILog Log = TaxOne.Tipos.Log.LogFactory.GetLog("ServicoDoWindowsDeEnvioDeInutilizacao");

      private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };

      /// <summary>
      /// Supplies the status-based list used by ExecutarProcessoDeInutilizacao.
      /// </summary>
      private readonly ProcessService _processService = new ProcessService();

      /// <summary>
      /// Supplies the pending list used by ExecutarInutilizacao.
      /// </summary>
      private readonly DisablingProcess _disablingProcess = new DisablingProcess();

      public ServicoDoWindowsDeEnvioDeInutilizacao()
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
            Log.Info("Serviço de envio de inutilização [Completed]");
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
            Log.Info("Serviço de envio de inutilização [INICIANDO]");
            _backgroundWorker.RunWorkerAsync();
            Log.Info("Serviço de envioa de inutilização [INICIADO]");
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
            // Both steps run in this order on every cycle. If the first returns early because of
            // consumption, the second still starts and checks consumption again on its own.
            ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico, () =>
            {
               ExecutarInutilizacao();
               ExecutarProcessoDeInutilizacao();
            });
         }
         catch (Exception ex)
         {
            Log.Fatal("Erro ao executar os processos de inutilização", ex);
         }
      }

      protected override void OnStop()
      {
         try
         {
            // Only ExecutarProcessoDeInutilizacao tests CancellationPending. ExecutarInutilizacao
            // works through its whole list before the worker can stop.
            _backgroundWorker.CancelAsync();

            // Blocks in 200 ms sleeps, with no timeout, until DoWork has returned, and only then
            // calls base.OnStop.
            do
            {
               Thread.Sleep(200);
            }
            while (_backgroundWorker.IsBusy);

            Log.Info("Serviço de envioa de inutilização [PARADO]");
         }
         catch (Exception ex)
         {
            Log.Fatal("Erro ao iniciar serviço", ex);
         }

         base.OnStop();
      }

      #endregion

      /// <summary>
      /// Second step of each cycle. It handles processes fetched by status and, unlike the first
      /// step, stops at a pending cancellation and stamps UltimaExecucao.
      /// </summary>
      private void ExecutarProcessoDeInutilizacao()
      {
         if (AtingiuConsumo())
         {
            Log.DebugFormat("Aguardando análise do Consumo de Memória");
            return;
         }

         // Both the first-time disabling status and its retransmission status are fetched, so a
         // retransmission is retried on every cycle.
         var processosAProcessar = _processService.GetByStatus(new[] { ProcessStatusEnum.SendDisabling, ProcessStatusEnum.AwaintingDisablingRetransmission });

         if (processosAProcessar.Count > 0)
         {
            Log.DebugFormat("Quantidade de notas à enviar [{0}].", processosAProcessar.Count);
         }

         foreach (var process in processosAProcessar)
         {
            if (_backgroundWorker.CancellationPending)
            {
               Log.Debug("Parado envio por que há um cancelamento.");
               break;
            }

            try
            {
               // Each process gets its own DisablingMapper, which builds the XML and updates the
               // status. A failure is logged as Fatal and the loop continues with the next
               // process.
               var teste = new DisablingMapper(process);
               teste.CreateXmlAndUpdateStatus();
            }
            catch (Exception ex)
            {
               Log.Fatal("Erro ao tentar executar tarefa.", ex);
            }
         }

         // Reached only when the consumption check above passed, so a cycle that stopped on the
         // limit leaves UltimaExecucao unchanged.
         GC.Collect(0);
         DefinicaoDeServico.UltimaExecucao = DateTime.Now;
      }

      /// <summary>
      /// First step of each cycle. It handles what DisablingProcess reports as pending, with no
      /// cancellation check and no per-item consumption check, so the whole list is processed once
      /// started.
      /// </summary>
      private void ExecutarInutilizacao()
      {
         if (AtingiuConsumo())
         {
            Log.DebugFormat("Aguardando análise do Consumo de Memória");
            return;
         }

         // This list comes from a separate source from the status query in
         // ExecutarProcessoDeInutilizacao, but it goes through the same DisablingMapper path.
         var processosAProcessar = _disablingProcess.GetProcessPending();

         if (processosAProcessar.Count > 0)
         {
            Log.DebugFormat("Quantidade de notas à enviar [{0}].", processosAProcessar.Count);
         }

         foreach (var process in processosAProcessar)
         {
            try
            {
               // Exceptions from building the mapper or from CreateXmlAndUpdateStatus are logged
               // per item, so one bad item does not stop the rest.
               var teste = new DisablingMapper(process);

               teste.CreateXmlAndUpdateStatus();
            }
            catch (Exception ex)
            {
               Log.Fatal("Erro ao tentar executar tarefa.", ex);
            }
         }
      }

      #region Consumo

      /// <summary>
      /// Refreshes and reads this service's consumption each time it is called, and returns true
      /// only when the value is strictly above the configured limit.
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
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.ServiceName = "ServicoDoWindowsDeEnvioDeInutilizacao";
      }

      private System.ComponentModel.IContainer components;

   }
}
