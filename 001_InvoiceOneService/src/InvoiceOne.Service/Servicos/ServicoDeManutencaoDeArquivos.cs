/*
 * Runs a Windows service whose single BackgroundWorker calls ExecutarEnvioDeNota to generate
 * return files. Each pass handles three lists in order: NF-e events flagged for file generation,
 * Fila00 notes, and offline NFC-e notes. Before each item, the pass checks for cancellation and
 * for the memory limit, and an exception on one item is logged without stopping the rest. The two
 * history lookups return the newest history row, or a placeholder, so callers can log its text
 * without checking for null.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Service.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    public class ServicoDeManutencaoDeArquivos : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog("ServicoDeManutencaoDeArquivos");

        /// <summary>
        /// This definition is static, so the UltimaExecucao stamped at the end of a pass is shared
        /// by the whole class.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxPlusNfeManutencaoArquivo",
            ClasseDoServico = typeof(ServicoDeManutencaoDeArquivos),
            Commando = "--manutencao_arquivo",
            NomeDeExibicao = "TaxPlus NF-e [Serviço de manutenção de arquivos]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };
        /// <summary>
        /// Static, so one PDF service is shared by all instances; it is used only for the offline
        /// NFC-e files.
        /// </summary>
        private static readonly DI.Impressao.ServicoDeImpressaoPdf _servicoDeImpressao = new DI.Impressao.ServicoDeImpressaoPdf();
        private IContainer components;
        private readonly BackgroundWorker _backGroundWork = new BackgroundWorker { WorkerSupportsCancellation = true };
        private readonly DI.Processes.ProcessService _processService = new DI.Processes.ProcessService();
        private readonly DI.ApiRest.FabricaDeServicosDaSefaz _fabricaDeServico = new DI.ApiRest.FabricaDeServicosDaSefaz();
        private readonly SettingService _settingService = new SettingService();
        private readonly DI.ApiRest.ServicoAuxiliarDoProcesso _servicoAuxiliar = new DI.ApiRest.ServicoAuxiliarDoProcesso();

        public ProcessStatusEnum[] StatusDeManutencao = new ProcessStatusEnum[] { ProcessStatusEnum.MaintenanceFile };

        public ServicoDeManutencaoDeArquivos()
        {
            InitializeComponent();

            ServiceName = DefinicaoDeServico.NomeDoServico;

            _backGroundWork.DoWork += _backgroundWorker_DoWork;
            _backGroundWork.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Only registers with the container and creates components. ServiceName and the worker
        /// handlers are set only by the parameterless constructor.
        /// </summary>
        public ServicoDeManutencaoDeArquivos(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }

        /// <summary>
        /// Unlike the print service's workers, this handler does not restart the worker; it only
        /// logs the display name.
        /// </summary>
        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info($"{DefinicaoDeServico.NomeDeExibicao}");
            }
            catch (Exception ex)
            {
                Log.Fatal("ERROR", ex);
            }
        }

        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // No interval is passed here, unlike the print service's workers.
                _backGroundWork.ExecutarInfinitamente(DefinicaoDeServico, ExecutarEnvioDeNota);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                Log.Info($"{DefinicaoDeServico.NomeDeExibicao} [INICIANDO]");
                _backGroundWork.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao iniciar serviço", ex);
            }

            base.OnStart(args);
        }

        protected override void OnStop()
        {
            try
            {
                Log.Info($"{DefinicaoDeServico.NomeDeExibicao} [PARANDO]");
                _backGroundWork.CancelAsync();

                // The do-while sleeps 200 ms at least once, then keeps polling IsBusy with no
                // upper bound on the wait.
                do { Thread.Sleep(200); } while (_backGroundWork.IsBusy);
                Log.Info($"{DefinicaoDeServico.NomeDeExibicao} [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao parar o serviço", ex);
            }

            base.OnStop();
        }

        /// <summary>
        /// Hitting the memory limit, either at the start or before any item, ends the whole pass at
        /// once, skipping the later lists, the GC call and the UltimaExecucao stamp. Cancellation
        /// only breaks the current loop, and each later loop stops at its own first cancellation
        /// check.
        /// </summary>
        private void ExecutarEnvioDeNota()
        {
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            // Enviar arquivo de eventos
            var processForSendEvents = _processService.ObterEventosParaGerarArquivos();

            // The count only controls the debug line; an empty list just skips the loop.
            if (processForSendEvents.Count != 0)
            {
                Log.DebugFormat("Quantidade de eventos para gerar arquivos [{0}].", processForSendEvents.Count);
            }

            foreach (var evento in processForSendEvents)
            {
                if (_backGroundWork.CancellationPending)
                {
                    Log.Debug("Parada geração dos arquivos por que há um cancelamento.");
                    break;
                }

                if (AtingiuConsumo())
                {
                    Log.DebugFormat("Aguardando análise do Consumo de Memória");
                    return;
                }

                try
                {
                    Log.DebugFormat($"Gerando arquivos do evento [{evento.BatchId}]");

                    // Obter processo
                    var setting = _settingService.GetSettingByCompanyId(evento.CompanyId);
                    // The flag is cleared on the setting object fetched for this item before that
                    // object is passed to the factory and to the SEFAZ call.
                    setting.EnvioViaServico = false;

                    _fabricaDeServico.ObterServicoDeComunicacaoDaSefaz(setting).ProcessarArquivosDeRetornoDosEventos(evento, setting);

                    // Event history is looked up by the event's Id, while the note loop below
                    // looks it up by BatchId.
                    var lastProcessHist = ObterUltimoHistoricoDoEvento(evento.Id.ToString(CultureInfo.InvariantCulture));
                    Log.DebugFormat($"Mensagem retornada ... [{lastProcessHist.Hist}] Lote [{evento.BatchId}]");

                    // GetByKey runs before GerarArquivos is cleared and Update is called. If the
                    // SEFAZ call throws, these lines are skipped and the flag stays set.
                    evento.GetByKey();
                    evento.GerarArquivos = false;
                    evento.Update();
                }
                catch (Exception ex)
                {
                    Log.Error($"Houve um erro ao tentar processar os arquivos do Lote {evento.BatchId}", ex);
                }
            }

            // Obter notas que não estão em contingência para gerar os arquivos
            var processForSendNotContingency = InvoiceOne.Service.Configuration.ServiceConfig.BalancearEnvio
                ? _servicoAuxiliar.ObterTodosParaGerarArquivos(DI.Settings.FilaDeAutorizacaoNfeEnum.Fila00)
                : _processService.ObterTodosParaGerarArquivos(DI.Settings.FilaDeAutorizacaoNfeEnum.Fila00);

            // BalancearEnvio decides which service supplies the Fila00 list. A null list ends the
            // pass here, so the offline NFC-e list is not read on this pass.
            if (processForSendNotContingency == null) // Verificado por conta do arquivo Config
                return;

            if (processForSendNotContingency.Count != 0)
            {
                Log.DebugFormat("Quantidade de notas para gerar arquivos [{0}].", processForSendNotContingency.Count);
            }

            // Enviar um por um
            foreach (var processo in processForSendNotContingency)
            {
                if (_backGroundWork.CancellationPending)
                {
                    Log.Debug("Parada geração dos arquivos por que há um cancelamento.");
                    break;
                }

                if (AtingiuConsumo())
                {
                    Log.DebugFormat("Aguardando análise do Consumo de Memória");
                    return;
                }

                try
                {
                    Log.DebugFormat($"Gerando arquivos do Lote [{processo.BatchId}]");

                    // Obter processo
                    var setting = _settingService.GetSettingByCompanyId(processo.CompanyId);
                    setting.EnvioViaServico = false;

                    _fabricaDeServico.ObterServicoDeComunicacaoDaSefaz(setting).ProcessarArquivosDeRetorno(processo, setting);

                    var lastProcessHist = ObterUltimoHistoricoDoProcesso(processo.BatchId.ToString(CultureInfo.InvariantCulture));
                    Log.DebugFormat($"Mensagem retornada ... [{lastProcessHist.Hist}] Lote [{processo.BatchId}]");

                    // Clears both GerarArquivos and RecriarDanfe. A failure earlier in the try
                    // leaves both flags set.
                    processo.GetByKey();
                    processo.GerarArquivos = false;
                    processo.RecriarDanfe = false;
                    processo.Update();
                }
                catch (Exception ex)
                {
                    Log.Error($"Houve um erro ao tentar processar os arquivos do Lote {processo.BatchId}", ex);
                }
            }

            var processForSendContingency = _processService.ObterNfcesOfflineParaGerarArquivos();

            // An empty list ends the pass before GC.Collect(0) and the UltimaExecucao stamp.
            if (processForSendContingency.IsEmpty())
                return;


            if (processForSendContingency.Count != 0)
            {
                Log.DebugFormat("Quantidade de notas para gerar arquivos [{0}].", processForSendContingency.Count);
            }

            foreach (var processo in processForSendContingency)
            {
                if (_backGroundWork.CancellationPending)
                {
                    Log.Debug("Parada geração dos arquivos por que há um cancelamento.");
                    break;
                }

                if (AtingiuConsumo())
                {
                    Log.DebugFormat("Aguardando análise do Consumo de Memória");
                    return;
                }

                try
                {
                    Log.DebugFormat($"Gerando arquivos do Lote [{processo.BatchId}]");

                    // Obter processo
                    var setting = _settingService.GetSettingByCompanyId(processo.CompanyId);

                    // Verificar se a geração de danfe em contingência está ativada nas configurações
                    if (setting.EmissionTypeNfceId != 9)
                    {
                        // Only settings whose EmissionTypeNfceId equals 9 get files generated
                        // here. Other notes are skipped with no log and no flag change.
                        continue;
                    }

                    // Sempre gerar o arquivo de danfe, independente da empresa estar configurada 
                    // para impressão automática ou manual
                    _servicoDeImpressao.GerarArquivosNfceOffline(processo, setting);
                    Log.DebugFormat($"Danfe em contigência gerada com sucesso - Lote [{processo.BatchId}]");
                }
                catch (Exception ex)
                {
                    Log.Error($"Houve um erro ao tentar processar os arquivos do Lote {processo.BatchId}", ex);
                }
            }

            // Collects generation 0 only, unlike the full collection in the print service.
            GC.Collect(0);
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }



        /// <summary>
        /// Reads all history rows for the batch, sorts them by DateAdd ascending and takes the last
        /// one, which is the newest. Example: rows dated t1 &lt; t2 &lt; t3 return the t3 row.
        /// OrderBy is stable, so among equal DateAdd values the last one read wins. With no rows,
        /// it returns a new ProcessHist with fixed text and an empty ProtocolNumber.
        /// </summary>
        public ProcessHist ObterUltimoHistoricoDoProcesso(string batch)
        {
            var lastHist = DI.DBInvOne.GetAll<ProcessHist>(
                new KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, batch))
                .OrderBy(c => c.DateAdd).LastOrDefault();

            if (lastHist == null)
            {
                lastHist = new ProcessHist();
                lastHist.Hist = "Não existe histórico";
                lastHist.ProtocolNumber = string.Empty;
            }

            return lastHist;
        }

        /// <summary>
        /// Same lookup for events, keyed by the Id field and returning an EventProcessHistNfe
        /// placeholder when no rows exist.
        /// </summary>
        public EventProcessHistNfe ObterUltimoHistoricoDoEvento(string eventId)
        {
            var lastHist = DI.DBInvOne.GetAll<EventProcessHistNfe>(
                new KeyValuePair<string, object>(EventProcessHistNfe.FieldsName.Id, eventId))
                .OrderBy(c => c.DateAdd).LastOrDefault();

            if (lastHist == null)
            {
                lastHist = new EventProcessHistNfe();
                lastHist.Hist = "Não existe histórico";
                lastHist.ProtocolNumber = string.Empty;
            }

            return lastHist;
        }

        /// <summary>
        /// Same check as the print service: it refreshes this service's measured consumption and
        /// returns true only when that value is strictly above LimiteDeConsumo converted to long.
        /// Example: with a limit of 500, a current value of 500 gives false.
        /// </summary>
        private static bool AtingiuConsumo()
        {
            var consumoServicoReal = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);

            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);

            var consumoAtual = (ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico));

            var teste = consumoAtual > consumoServicoReal;

            return teste;
        }

        /// <summary>
        /// Disposes components only when called from Dispose().
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both constructors call this, so components is set before Dispose can run.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
