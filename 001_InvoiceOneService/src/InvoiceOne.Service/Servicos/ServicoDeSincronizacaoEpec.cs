/*
 * Runs as a Windows service that sends batches in the AuthorizedEpec status to SEFAZ. OnStart
 * launches a cancellable BackgroundWorker whose DoWork passes ExecutarEnvioDeNota to
 * ProcessoDoServico.ExecutarInfinitamente, and OnStop requests cancellation and blocks until the
 * worker is idle. ExecutarEnvioDeNota filters the batches, loads each company's settings, and
 * hands a batch to the communication service from FabricaDeServicosDaSefaz only when the company
 * uses the API with the SefazEmMassaSoap provider, emission type 0 and attempts left.
 * ObterUltimoHistoricoDoProcesso returns a batch's newest history entry or a placeholder.
 */
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using System;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDeSincronizacaoEpec : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog(nameof(ServicoDeSincronizacaoEpec));

        /// <summary>
        /// Shared static identity of the service: install name, command-line switch, display name
        /// and the monitor service it depends on; ExecutarEnvioDeNota also stamps UltimaExecucao on
        /// it.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxPlusNfeSincronizadorEpec",
            ClasseDoServico = typeof(ServicoDeSincronizacaoEpec),
            Commando = "--nfe_epec",
            NomeDeExibicao = "TaxPlus NF-e [Serviço de Sincronização EPEC]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private readonly ServicoDeValidacaoDeComunicacaoSefaz _servicoDeValidacao = new ServicoDeValidacaoDeComunicacaoSefaz();
        private System.ComponentModel.IContainer components = null;
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
        private readonly ProcessService _processService = new ProcessService();
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();
        private readonly SettingService _settingService = new SettingService();
        /// <summary>
        /// Public and mutable: this list both selects batches from the database and is rechecked
        /// per batch, so changing it alters both steps.
        /// </summary>
        public ProcessStatusEnum[] StatusDeEnvio = new[] { ProcessStatusEnum.AuthorizedEpec };

        public ServicoDeSincronizacaoEpec()
        {
            InitializeComponent();
            // Runs after InitializeComponent and overrides the name set there, so the service uses
            // the definition's name.
            ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de sincronização epec [Completed]");
            }
            catch (Exception ex)
            {
                Log.Fatal("ERROR", ex);
            }
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                Log.Info("Serviço de sincronização epec [INICIANDO]");
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de sincronização epec [INICIADO]");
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
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico, ExecutarEnvioDeNota);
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
                Log.Info("Serviço de sincronização epec [PARANDO]");
                _backgroundWorker.CancelAsync();

                // Polls every 200 ms until DoWork has returned, so OnStop blocks for as long as
                // the worker keeps running after the cancel request.
                do
                {
                    Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);

                Log.Info("Serviço de sincronização epec [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao parar o serviço", ex);
            }

            base.OnStop();
        }

        private void ExecutarEnvioDeNota()
        {
            // Pega os processos que atendem ao STATUS do filtro
            var processes = _processService.GetByStatusEpec(StatusDeEnvio);

            // A null list ends the pass before UltimaExecucao is updated, unlike an empty one.
            if (processes == null)
                return;

            // Batches flagged NaoEnviarAutomaticamente are left out of automatic sending.
            if (processes.Any())
                processes = processes.Where(c => !c.NaoEnviarAutomaticamente).ToList();

            if (processes.Any())
                Log.DebugFormat("Quantidade de notas à enviar [{0}].", processes.Count);

            foreach (var process in processes)
            {
                // Checked only between batches, so a send already in progress finishes before the
                // loop stops.
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado envio por que há um cancelamento.");
                    break;
                }

                try
                {
                    // Rechecks the status on the loaded object; a batch outside StatusDeEnvio is
                    // logged and skipped.
                    if (StatusDeEnvio.Contains(process.StatusIdEnum))
                    {
                        var setting = _settingService.GetSettingByCompanyId(process.CompanyId);

                        if (!setting.ApiEnabled || setting.ProvedorSefazIdEnum != ProvedorSefazEnum.SefazEmMassaSoap)
                            continue;

                        Log.DebugFormat($"Enviando sincronização epec do lote [{process.BatchId}]");

                        setting.EnvioViaServico = true;
                        // Model 65 (NFC-e) reads its own emission type and any other model the
                        // general one; a non-zero value skips the batch as not enabled for normal
                        // emission, e.g. EmissionTypeNfceId 1 on a model-65 batch.
                        var emiteNfce = process.ModelId == "65" ? setting.EmissionTypeNfceId : setting.EmissionTypeId;

                        if (emiteNfce != 0)
                        {
                            Log.DebugFormat($"Empresa [{setting.CompanyId}] - [{setting.CompanyName}] não habilitada para emissão normal.");
                            continue;
                        }

                        if (!_servicoDeValidacao.DentroDoLimiteDeTentativasDeComunicacao(process, setting, InteracaoSefazEnum.Envio))
                        {
                            Log.DebugFormat($"Documento [{process.KeyNfe}] atingiu o limite máximo de {setting.InteracaoSefaz} tentativas de comunicação com a SEFAZ.");
                            continue;
                        }

                        // The factory picks the communication service from the settings; any
                        // exception here is logged for this batch and the loop moves on to the
                        // next.
                        _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(setting).EnvioParaSefaz(process.BatchId, setting);
                    }
                    else
                    {
                        Log.DebugFormat($"Lote {process.BatchId} não possui Status de envio.");
                    }
                }
                catch (Exception ex)
                {
                    Log.Error($"Houve um erro ao tentar processar o Lote {process.BatchId}", ex);
                }
            }

            // Runs after every pass that got a list, even an empty one, collecting generation 0
            // before recording the pass time.
            GC.Collect(0);
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        /// <summary>
        /// Fetches every history row of the batch and keeps the one with the latest DateAdd; among
        /// equal dates the last fetched wins because OrderBy is stable. With no rows it returns a
        /// new entry with an explanatory Hist and empty ProtocolNumber, so callers never receive
        /// null.
        /// </summary>
        public ProcessHist ObterUltimoHistoricoDoProcesso(string batch)
        {
            var hist = InvoiceOne.DI
                .DBInvOne.GetAll<ProcessHist>(new[] { new System.Collections.Generic.KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, batch) })
                .OrderBy(c => c.DateAdd)
                .LastOrDefault();

            if (hist == null)
            {
                hist = new ProcessHist
                {
                    Hist = "Não existe histórico",
                    ProtocolNumber = string.Empty
                };
            }

            return hist;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called first in the constructor; the container it creates is released by Dispose(true).
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "ServicoDeSincronizacaoEpec";
        }
    }
}
