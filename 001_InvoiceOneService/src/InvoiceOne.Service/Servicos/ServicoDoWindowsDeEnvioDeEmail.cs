/*
 * Runs a Windows service whose background worker sends pending e-mails in repeated passes: e-mails
 * for events first, then for documents. OnStart starts the BackgroundWorker. Its DoWork handler
 * gives ExecutarEnvioDeEmail to ProcessoDoServico.ExecutarInfinitamente, together with the worker
 * and the static DefinicaoDeServico. OnStop requests cancellation and blocks until the worker has
 * finished. Each pass compares the service's consumption with ServiceConfig.LimiteDeConsumo before
 * the queries and before every item, and abandons the pass when the limit is exceeded. A failed
 * send is logged and the loop moves on, and a pass that reaches its end stamps UltimaExecucao on
 * the shared definition.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using TaxOne.Tipos.Log;
using System.ComponentModel;
using System.Threading;

namespace InvoiceOne.Service.Servicos
{
   internal class ServicoDoWindowsDeEnvioDeEmail : ServiceBase
   {
      /// <summary>
      /// Static, so every instance shares it. It holds the service name, command-line switch and
      /// display name, and names the monitor service as the dependency. ExecutarEnvioDeEmail writes
      /// UltimaExecucao on this same object at the end of each completed pass.
      /// </summary>
      public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
      {
         NomeDoServico = "TaxPlusNfeSendEmailService",
         ClasseDoServico = typeof(ServicoDoWindowsDeEnvioDeEmail),
         Commando = "--send_email_nfe",
         NomeDeExibicao = "TaxPlus NF-e [Envio de E-mail]",
         ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico,
      };

      private readonly SendMailService _sendMailService;

      private static readonly TaxOne.Tipos.Log.ILog Log = TaxOne.Tipos.Log.LogFactory.GetLog("ServicoDoWindowsDeEnvioDeEmail");

      private readonly BackgroundWorker _backgroundWorker;

      /// <summary>
      /// Status filter for the document query. It is a public mutable array, so changing its
      /// contents changes which documents a pass picks up.
      /// </summary>
      public EnvioDeEmailStatusEnum[] StatusDeEnvioDeEmail = { EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao, EnvioDeEmailStatusEnum.AguardandoEnvioDeCancelamento, EnvioDeEmailStatusEnum.AguardandoEnvioDeInutilizacao };
      /// <summary>
      /// Status filter for the event query, which runs before the document query in every pass.
      /// </summary>
      public EnvioDeEmailStatusEnum[] StatusEventoDeEnvioDeEmail = { EnvioDeEmailStatusEnum.AguardandoEnvioDaCartaDeCorrecao, EnvioDeEmailStatusEnum.AguardandoEnvioDaProrrogacao, EnvioDeEmailStatusEnum.AguardandoEnvioAtorInteressado, EnvioDeEmailStatusEnum.AguardandoEnvioInsucesso };
      private readonly ProcessService _processService;

      #region Construtor

      private System.ComponentModel.IContainer components;

      public ServicoDoWindowsDeEnvioDeEmail()
      {
         // InitializeComponent sets its own ServiceName. The assignment right after it overrides
         // that value, so the name from DefinicaoDeServico is the one that takes effect.
         InitializeComponent();
         ServiceName = DefinicaoDeServico.NomeDoServico;
         _sendMailService = new SendMailService();
         // Cancellation support must be enabled, because BackgroundWorker.CancelAsync in OnStop
         // throws InvalidOperationException otherwise.
         _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
         _processService = new ProcessService();
         _backgroundWorker.DoWork += _backgroundWorker_DoWork;
         _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
      }

      private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         try
         {
            Log.Info("Serviço de envio de e-mail [Completed]");

         }
         catch (Exception ex)
         {
            Log.Fatal("ERROR", ex);
         }
      }

      #endregion

      #region Controls Service

      protected override void OnStart(string[] args)
      {
         try
         {
            Log.Info("Serviço de envio de e-mail [INICIANDO]");
            // RunWorkerAsync returns at once and the send cycle runs on a thread-pool thread, so
            // OnStart does not wait for any e-mail. If starting fails, the exception is only
            // logged and base.OnStart still runs.
            _backgroundWorker.RunWorkerAsync();
            Log.Info("Serviço de envioa de e-mail [INICIADO]");
         }
         catch (Exception ex)
         {
            Log.Fatal("Erro ao iniciar serviço", ex);
         }

         base.OnStart(args);
      }


      private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
      {
         try
         {
            // If an exception escapes the endless cycle, it is logged here and DoWork returns. The
            // worker then stops being busy and RunWorkerCompleted logs the completion.
            ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico, ExecutarEnvioDeEmail);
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
            Log.Info("Serviço de envio de e-mail [PARANDO]");
            // CancelAsync only sets CancellationPending. The loops in ExecutarEnvioDeEmail test it
            // before each item, so an e-mail already being sent finishes first.
            _backgroundWorker.CancelAsync();

            // Polls every 200 ms, with no timeout, until DoWork has returned, so base.OnStop runs
            // only after the worker has stopped.
            do
            {
               Thread.Sleep(200);
            }
            while (_backgroundWorker.IsBusy);

            Log.Info("Serviço de envio de e-mail [PARADO]");
         }
         catch (Exception ex)
         {
            Log.Fatal("Erro ao iniciar serviço", ex);
         }

         base.OnStop();
      }

      #endregion

      private void ExecutarEnvioDeEmail()
      {
         // Returning here skips both queries and leaves UltimaExecucao unchanged for this pass.
         if (AtingiuConsumo())
         {
            Log.DebugFormat("Aguardando análise do Consumo de Memória");
            return;
         }

         var eventosAProcessar = _processService.ObterEventoParaEnvioDeEmail(StatusEventoDeEnvioDeEmail);

         if (eventosAProcessar.Count > 0)
         {
            Log.DebugFormat("Quantidade de e-mail de eventos à enviar [{0}].", eventosAProcessar.Count);
         }

         // A break leaves only this loop. The document query below still runs, and its own loop
         // breaks on its first item while cancellation is pending.
         foreach (var process in eventosAProcessar)
         {
            if (_backgroundWorker.CancellationPending)
            {
               Log.Debug("Parado envio de e-mail por que há um cancelamento.");
               break;
            }


            // Returning here also skips the whole document stage, GC.Collect and the
            // UltimaExecucao update.
            if (AtingiuConsumo())
            {
               Log.DebugFormat("Aguardando análise do Consumo de Memória");
               return;
            }

            // Each send has its own try, so one failing e-mail is logged and the rest of the batch
            // is still attempted.
            try
            {
               _sendMailService.SendMailEevent(process.Id, process.EmailStatusIdEnum);
               Log.Info(string.Format("E-mail do evento {0} encaminhado com sucesso.", process.BatchId));
            }
            catch (Exception ex)
            {
               Log.Error(string.Format("Houve um erro ao tentar enviar e-mail do evento {0}", process.BatchId), ex);
            }
         }


         var processosAProcessar = _processService.ObterParaEnvioDeEmail(StatusDeEnvioDeEmail);

         if (processosAProcessar.Count > 0)
         {
            Log.DebugFormat("Quantidade de e-mail à enviar [{0}].", processosAProcessar.Count);
         }

         foreach (var process in processosAProcessar)
         {
            if (_backgroundWorker.CancellationPending)
            {
               Log.Debug("Parado envio de e-mail por que há um cancelamento.");
               break;
            }


            if (AtingiuConsumo())
            {
               Log.DebugFormat("Aguardando análise do Consumo de Memória");
               return;
            }

            try
            {
               _sendMailService.SendMail(process.BatchId, false, true, process.EmailStatusIdEnum);
               Log.Info("E-mail do documento " + process.KeyNfe + " encaminhado com sucesso.");
            }
            catch (Exception ex)
            {
               Log.Error("Houve um erro ao tentar enviar e-mail do documento " + process.KeyNfe, ex);
            }
         }

         // Collects generation 0 only, once per completed pass.
         GC.Collect(0);
         DefinicaoDeServico.UltimaExecucao = DateTime.Now;
      }

      #region Consumo

      /// <summary>
      /// Recomputes on every call. It converts the configured limit to Int64, refreshes this
      /// service's consumption through ProcessoDoServico, reads it back, and reports true only when
      /// it is strictly above the limit. For example, a limit of 500 with consumption 500 gives
      /// false, and 501 gives true.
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
      /// Disposes the container created in InitializeComponent, and only when called from
      /// Dispose(), before ServiceBase does its own cleanup.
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
         components = new System.ComponentModel.Container();
         ServiceName = "ServicoDoWindowsDeEnvioDeEmail ";
      }
   }
}
