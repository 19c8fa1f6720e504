/*
 * Runs a Windows service that synchronizes events and then documents with the WebClient
 * environment through SincronizadorCloudService, in repeated passes on a BackgroundWorker. In each
 * pass, items already in Error must first pass a connection test built from their company's
 * settings. A failed test, an Error status after the sync, or an exception counts as one failed
 * attempt for that item. After five failed attempts the item is skipped until the service instance
 * is recreated, and a success clears its count. Repetitive debug messages are capped at five per
 * counter. Consumption is checked before the queries and before every item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.ApiRest.WebClient;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using log4net.Appender;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
   internal class ServicoDoWindowsDeSincronizacaoCloud : ServiceBase
   {
      /// <summary>
      /// Shared static definition, whose UltimaExecucao is stamped after each pass that reaches its
      /// end.
      /// </summary>
      public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
      {
         NomeDoServico = "TaxPlusNfeSincCloudService",
         ClasseDoServico = typeof(ServicoDoWindowsDeSincronizacaoCloud),
         Commando = "--sinc_cloud_nfe",
         NomeDeExibicao = "TaxPlus NF-e [Sincronização WebClient]",
         ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico,
      };

      private static readonly TaxOne.Tipos.Log.ILog Log = TaxOne.Tipos.Log.LogFactory.GetLog("ServicoDoWindowsDeSincronizacaoCloud");
      private readonly BackgroundWorker _backgroundWorker;

      private readonly SettingService _settingService;
      private readonly ProcessService _processService;
      private readonly FabricaDeServicosDaSefaz _fabricaDeServicos;
      private readonly SincronizadorCloudService _servicoAuxiliar;

      /// <summary>
      /// The document query also takes items awaiting tax calculation, while the event query below
      /// takes only items awaiting synchronization.
      /// </summary>
      public StatusWebClientEnum[] StatusDeEnvioWebClient = { StatusWebClientEnum.AguardandoSincronizacao, StatusWebClientEnum.AguardandoCalculoDeImposto };
      public StatusWebClientEnum[] StatusDeEnvioEventoWebClient = { StatusWebClientEnum.AguardandoSincronizacao };

      /// <summary>
      /// Each of the four log counters allows at most this many debug messages. Nothing resets
      /// them, so after five messages that message stays silent for the life of the instance.
      /// </summary>
      private const int LimiteDeExecucaoDosLogs = 5;
      /// <summary>
      /// Number of failed attempts after which an event or document is skipped. Checked with &gt;=,
      /// so the fifth failure is the last attempt.
      /// </summary>
      private const int LimiteDeTentativasPorNota = 5;
      /// <summary>
      /// These counters are passed by ref to RegistrarLogLimitado, so each message type keeps its
      /// own separate budget.
      /// </summary>
      private int _quantidadeDeErrosDeEventosLogada;
      private int _quantidadeDeErrosDeDocumentosLogada;
      private int _falhaDeConexaoParaEventosLogada;
      private int _falhaDeConexaoParaDocumentosLogada;
      /// <summary>
      /// Failed-attempt counts held in memory. Events are keyed by their Id and documents by their
      /// BatchId, and both maps are empty again when a new service instance is created.
      /// </summary>
      private readonly Dictionary<long, int> _tentativasDeEventosPorId;
      private readonly Dictionary<long, int> _tentativasDeDocumentosPorLote;

      #region Construtor

      private System.ComponentModel.IContainer components;

      public ServicoDoWindowsDeSincronizacaoCloud()
      {
         InitializeComponent();
         ServiceName = DefinicaoDeServico.NomeDoServico;
         // Cancellation must be supported, because BackgroundWorker.CancelAsync in OnStop throws
         // InvalidOperationException otherwise.
         _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
         _settingService = new SettingService();
         _processService = new ProcessService();
         _fabricaDeServicos = new FabricaDeServicosDaSefaz();
         _servicoAuxiliar = new SincronizadorCloudService();
         _tentativasDeEventosPorId = new Dictionary<long, int>();
         _tentativasDeDocumentosPorLote = new Dictionary<long, int>();
         _backgroundWorker.DoWork += _backgroundWorker_DoWork;
         _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
      }

      private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         try
         {
            Log.Info("Serviço de sincronização WebClient [Completed]");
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
            Log.Info("Serviço de sincronização WebClient [INICIANDO]");
            _backgroundWorker.RunWorkerAsync();
            Log.Info("Serviço de sincronização WebClient [INICIADO]");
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
            ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico, SincronizarCloud);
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
            Log.Info("Serviço de sincronização WebClient [PARANDO]");
            // CancelAsync only flags the request. Both loops in SincronizarCloud test it before
            // each item, so the item in progress finishes first.
            _backgroundWorker.CancelAsync();

            // Blocks in 200 ms sleeps, with no timeout, until DoWork has returned.
            do
            {
               Thread.Sleep(200);
            }
            while (_backgroundWorker.IsBusy);

            Log.Info("Serviço de sincronização WebClient [PARADO]");
         }
         catch (Exception ex)
         {
            Log.Fatal("Erro ao iniciar serviço", ex);
         }

         base.OnStop();
      }

      #endregion

      /// <summary>
      /// The event stage always runs before the document stage in a pass. A consumption stop at any
      /// point returns from the whole method, which skips the document stage, GC.Collect and the
      /// UltimaExecucao stamp.
      /// </summary>
      private void SincronizarCloud()
      {
         if (AtingiuConsumo())
         {
            Log.DebugFormat("Aguardando análise do Consumo de Memória");
            return;
         }

         var eventosAProcessar = _processService.ObterEventoParaSincronizarWebClient(StatusDeEnvioEventoWebClient);

         if (eventosAProcessar.Count > 0)
         {
            Log.DebugFormat("Quantidade de eventos à sincronizar [{0}].", eventosAProcessar.Count);
         }

         // Counts only the entries whose status is Error in the returned list. Because of the
         // shared counter, this count is logged at most five times per instance.
         if (eventosAProcessar.Any(c => c.StatusWebClientIdEnum == StatusWebClientEnum.Error))
         {
            RegistrarLogLimitado(
               ref _quantidadeDeErrosDeEventosLogada,
               "Quantidade de eventos que tiveram erro para tentar sincronizar [{0}].",
               eventosAProcessar.Count(z => z.StatusWebClientIdEnum == StatusWebClientEnum.Error));
         }
         foreach (var process in eventosAProcessar)
         {
            // Reform-type events are handled before the attempt cap and the cancellation test.
            // Their WebClient status is reset to Create and saved, and they are never
            // synchronized.
            if (EventoReformaTributariaTipos.IgnoraSincronizacaoWebClient(process.EventTypeEnum))
            {
               LimparStatusWebClientEventoReforma(process);
              continue;
            }

            // An event that has used up its attempts is skipped without a connection test or sync.
            if (AtingiuLimiteDeTentativas(_tentativasDeEventosPorId, process.Id))
            {
               continue;
            }

            if (_backgroundWorker.CancellationPending)
            {
               Log.Debug("Parada sincronização WebClient por que há um cancelamento.");
               break;
            }


            if (AtingiuConsumo())
            {
               Log.DebugFormat("Aguardando análise do Consumo de Memória");
               return;
            }

               try
               {
                  // Items not in Error skip the connection test. For Error items, a failed test
                  // counts as an attempt without calling the synchronizer.
                  if (!VerificarConexaoSeForComErro(process.StatusWebClientIdEnum, process.CompanyId))
                  {
                     RegistrarLogLimitado(
                        ref _falhaDeConexaoParaEventosLogada,
                        "Erro ao tentar ressicronizar a nota [{0}]: Não foi possível realizar a conexão com o servidor.",
                        process.BatchId);
                     RegistrarTentativaDeEventoComFalha(process);
                     continue;
                  }

                  _servicoAuxiliar.SincronizarEventoComDocumento(process);

                  // The status is read again after the sync, so an Error left on the object by the
                  // synchronizer counts as a failed attempt, just as an exception does.
                  if (process.StatusWebClientIdEnum == StatusWebClientEnum.Error)
                  {
                     RegistrarTentativaDeEventoComFalha(process);
                     continue;
                  }

                  // A successful sync clears the event's count. For example, an event that failed
                  // four times and then succeeded starts again from zero.
                  LimparTentativasDoEvento(process);
               }
               catch (Exception ex)
               {
                  RegistrarTentativaDeEventoComFalha(process);
                  Log.Error($"Houve um erro ao tentar enviar o evento {process.BatchId} para o ambiente WebClient", ex);
               }
         }

         var processosAProcessar = _processService.ObterParaSincronizarWebClient(StatusDeEnvioWebClient);

         if (processosAProcessar.Count > 0)
         {
            Log.DebugFormat("Quantidade de documentos à sincronizar [{0}].", processosAProcessar.Count);
         }

         // Counted the same way as for events, with a separate counter and therefore its own
         // budget of five messages.
         if (processosAProcessar.Any(c => c.StatusWebClientIdEnum == StatusWebClientEnum.Error))
         {
            RegistrarLogLimitado(
               ref _quantidadeDeErrosDeDocumentosLogada,
               "Quantidade de eventos que tiveram erro para tentar sincronizar [{0}].",
               processosAProcessar.Count(z => z.StatusWebClientIdEnum == StatusWebClientEnum.Error));
         }
         foreach (var process in processosAProcessar)
         {
            // Document attempts are tracked per BatchId, not per Id.
            if (AtingiuLimiteDeTentativas(_tentativasDeDocumentosPorLote, process.BatchId))
            {
               continue;
            }

            if (_backgroundWorker.CancellationPending)
            {
               Log.Debug("Parada sincronização WebClient por que há um cancelamento.");
               break;
            }

            if (AtingiuConsumo())
            {
               Log.DebugFormat("Aguardando análise do Consumo de Memória");
               return;
            }

               try
               {
                   // Same rule as for events: the connection is tested only for documents already
                   // in Error, and a failed test uses up one attempt.
                   if (!VerificarConexaoSeForComErro(process.StatusWebClientIdEnum, process.CompanyId))
                   {
                      RegistrarLogLimitado(
                         ref _falhaDeConexaoParaDocumentosLogada,
                         "Erro ao tentar ressicronizar a nota [{0}]: Não foi possível realizar a conexão com o servidor.",
                        process.BatchId);
                      RegistrarTentativaDeDocumentoComFalha(process);
                      continue;
                  }

                  // The sync may change the document's status on the object, which the following
                  // check reads.
                  _servicoAuxiliar.SincronizarDocumentoComEventos(process);

                  if (process.StatusWebClientIdEnum == StatusWebClientEnum.Error)
                  {
                     RegistrarTentativaDeDocumentoComFalha(process);
                     continue;
                  }

                  LimparTentativasDoDocumento(process);
               }
               catch (Exception ex)
               {
                  RegistrarTentativaDeDocumentoComFalha(process);
                  Log.Error("Houve um erro ao tentar enviar o documento " + process.KeyNfe + " para o ambiente WebClient", ex);
               }
         }

         // Generation-0 collection and the timestamp also run after a cancellation break, but not
         // after a consumption return.
         GC.Collect(0);
         DefinicaoDeServico.UltimaExecucao = DateTime.Now;
      }


      #region Consumo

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

      /// <summary>
      /// Returns true immediately, without network access, for any status other than Error. For an
      /// Error item it loads the company settings by CompanyId, builds an ApiRestCloudInvent client
      /// from the URL, token and secret stored there, and returns the result of TestConnection.
      /// This happens once per Error item, not once per pass.
      /// </summary>
      private bool VerificarConexaoSeForComErro(StatusWebClientEnum statusWebClientIdEnum, int companyId)
      {
         if (statusWebClientIdEnum != StatusWebClientEnum.Error)
         {
            return true;
         }

         var company = _settingService.GetSettingByCompanyId(companyId);

         var apiRest = new ApiRestCloudInvent(company.UrlApiCanhotoDigital, company.TokenApiCanhotoDigital,
            company.SecretApiCanhotoDigital);

         return apiRest.TestConnection();
      }

      /// <summary>
      /// Uses up one unit of the given counter per message. For example, at 4 it logs and becomes
      /// 5, and from then on it returns without logging.
      /// </summary>
      private static void RegistrarLogLimitado(ref int contador, string mensagem, params object[] argumentos)
      {
         if (contador >= LimiteDeExecucaoDosLogs)
         {
            return;
         }

         contador++;
         Log.DebugFormat(mensagem, argumentos);
      }

      /// <summary>
      /// IncrementarTentativa returns true only on the call that reaches the limit. From then on,
      /// AtingiuLimiteDeTentativas makes the loop skip this event before any attempt, so this
      /// warning appears once per event.
      /// </summary>
      private void RegistrarTentativaDeEventoComFalha(EventProcessNfe process)
      {
         if (!IncrementarTentativa(_tentativasDeEventosPorId, process.Id))
         {
            return;
         }

         Log.Warn($"Evento [{process.Id}] do lote [{process.BatchId}] atingiu o limite de {LimiteDeTentativasPorNota} tentativas nesta execução do serviço e não será mais reprocessado até reiniciar o serviço.");
      }

      /// <summary>
      /// Same one-time warning rule as for events, keyed by the document's BatchId.
      /// </summary>
      private void RegistrarTentativaDeDocumentoComFalha(Process process)
      {
         if (!IncrementarTentativa(_tentativasDeDocumentosPorLote, process.BatchId))
         {
            return;
         }

         Log.Warn($"Documento [{process.BatchId}] atingiu o limite de {LimiteDeTentativasPorNota} tentativas nesta execução do serviço e não será mais reprocessado até reiniciar o serviço.");
      }

      /// <summary>
      /// A missing key reads as 0 from TryGetValue, so the first failure stores 1. Calls that store
      /// 1 through 4 return false, and the call that stores 5 returns true.
      /// </summary>
      private static bool IncrementarTentativa(IDictionary<long, int> tentativas, long chave)
      {
         var tentativasAtuais = 0;
         tentativas.TryGetValue(chave, out tentativasAtuais);
         tentativasAtuais++;
         tentativas[chave] = tentativasAtuais;

         return tentativasAtuais >= LimiteDeTentativasPorNota;
      }

      /// <summary>
      /// Read-only counterpart of IncrementarTentativa. A key that was never stored reads as 0 and
      /// is not over the limit.
      /// </summary>
      private static bool AtingiuLimiteDeTentativas(IDictionary<long, int> tentativas, long chave)
      {
         var tentativasAtuais = 0;
         tentativas.TryGetValue(chave, out tentativasAtuais);

         return tentativasAtuais >= LimiteDeTentativasPorNota;
      }

      /// <summary>
      /// Removing the entry makes the next failure of this event start counting from 1 again.
      /// </summary>
      private void LimparTentativasDoEvento(EventProcessNfe process)
      {
         if (_tentativasDeEventosPorId.ContainsKey(process.Id))
         {
            _tentativasDeEventosPorId.Remove(process.Id);
         }
      }

      private void LimparTentativasDoDocumento(Process process)
      {
         if (_tentativasDeDocumentosPorLote.ContainsKey(process.BatchId))
         {
            _tentativasDeDocumentosPorLote.Remove(process.BatchId);
         }
      }

      /// <summary>
      /// Does nothing for a null process or one already in Create status. Otherwise it sets Create
      /// and calls Update, so a save happens only when the status actually changes.
      /// </summary>
      private static void LimparStatusWebClientEventoReforma(EventProcessNfe process)
      {
         if (process == null
             || process.StatusWebClientIdEnum == StatusWebClientEnum.Create)
         {
            return;
         }

         process.StatusWebClientIdEnum = StatusWebClientEnum.Create;
         process.Update();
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
      /// The constructor overwrites this ServiceName with the name from DefinicaoDeServico.
      /// </summary>
      private void InitializeComponent()
      {
         components = new System.ComponentModel.Container();
         ServiceName = "ServicoDoWindowsDeSincronizacaoCloud ";
      }
   }
}
