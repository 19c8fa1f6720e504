/*
 * Runs a Windows service that imports NFS-e XML files from the folders set up in each receipt
 * setting, on a schedule. OnStart starts a BackgroundWorker. Its DoWork passes
 * ProcessAutomaticImport and the worker to ProcessoDoServico.ExecutarInfinitamente. Each pass
 * checks the schedule against _ultimaExecucao and a memory limit, loads the settings that have
 * input or output folder import enabled, and calls AddBy for each usable folder. AddBy sends the
 * folder's *.xml files to NfseImporterService one at a time. OnStop asks the worker to cancel and
 * blocks until it is done; the loops see the request through CancellationPending.
 */
using Nampula.DI;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using TaxOne.Tipos.Log;
using InvoiceOne.DI;
using InvoiceOne.Service.Configuration;
using InvoiceOne.DI.Importers;
using System.Threading;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDoWindowsDeImportacaoDeXmlNfse : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog(nameof(ServicoDoWindowsDeImportacaoDeXmlNfse));

        /// <summary>
        /// Registration data for this service. ServicoDependencia names the monitor service, taken
        /// from that service's own definition.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "InvoiceOneImportDocumentNfse",
            ClasseDoServico = typeof(ServicoDoWindowsDeImportacaoDeXmlNfse),
            Commando = "--import_doc_nfse_by_xml",
            NomeDeExibicao = "InvoiceOne [Importação de XML NFS-e por Arquivo]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private IContainer components = null;

        /// <summary>
        /// WorkerSupportsCancellation must be true, or CancelAsync in OnStop throws
        /// InvalidOperationException instead of setting CancellationPending.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
        private readonly NfseImporterService _importService = new NfseImporterService();
        /// <summary>
        /// Holds the end time of the last finished pass and is compared by EhHoraDeExecutar. It
        /// keeps its default DateTime.MinValue until a pass first stamps it.
        /// </summary>
        private DateTime _ultimaExecucao;

        public ServicoDoWindowsDeImportacaoDeXmlNfse()
        {
            InitializeComponent();

            // This runs after InitializeComponent, so this name replaces the one set there.
            ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info(string.Format("Serviço de importação de XML NFS-e por arquivo [Completed]"));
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
                Log.Info("Serviço de importação de XML NFS-e por arquivo [INICIANDO]");
                // The import runs on a thread-pool thread so that OnStart can return. If the
                // worker is already busy, RunWorkerAsync throws, and that is only logged below.
                _backgroundWorker.RunWorkerAsync();

                Log.Info("Serviço de importação de XML NFS-e por arquivo [INICIADO]");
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
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico.NomeDoServico, ProcessAutomaticImport);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        private void ProcessAutomaticImport()
        {
            // Neither this early return nor the memory check below updates _ultimaExecucao, so the
            // next call tests both conditions again.
            if (!InvoiceOneServiceMonitor.EhHoraDeExecutar(ServiceConfig.TempoExecucaoServico, _ultimaExecucao)) return;

            //validando o limite de consumo de memória na comparação com o consumo atual
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            Log.InfoFormat($"Inicio de captura automatica de importação de Xml NFS-e");

            try
            {
                // Keeps only the settings with at least one of the two folder flags on; a setting
                // with both flags off is never visited.
                var recepitSettings = DBInvOne.GetAll<ReceiptSetting>()
                    .Where(c => c.FolderNfseInputEnabled || c.FolderNfseOutputEnabled)
                    .ToList();

                if (!recepitSettings.Any())
                {
                    Log.InfoFormat($"Não há nenhum empresa configuração para capturar Xml NFS-e através de pasta");
                    GC.Collect(0);
                    // Stamping the time here makes an empty configuration wait a full interval
                    // before the settings are queried again.
                    _ultimaExecucao = DateTime.Now;
                    return;
                }

                // Rejects only null, empty or blank paths; AddBy checks whether the folder really
                // exists.
                var ExistsDirectory = new Func<string, bool>(path => !string.IsNullOrWhiteSpace(path));

                foreach (var recepitSetting in recepitSettings)
                {
                    if(_backgroundWorker.CancellationPending)
                    {
                        Log.Debug("Parado importação por que há um cancelamento de execução de serviços.");
                        break;
                    }

                    // For each setting, the Entrada folder is imported before the Saida folder.
                    if (recepitSetting.FolderNfseInputEnabled && ExistsDirectory(recepitSetting.FolderXmlNfsePathEntry))
                    {
                        AddBy(recepitSetting.FolderXmlNfsePathEntry, InOrOutEnum.Entrada, recepitSetting);
                    }
                    if (recepitSetting.FolderNfseOutputEnabled && ExistsDirectory(recepitSetting.FolderXmlNfsePathOutPut))
                    {
                        AddBy(recepitSetting.FolderXmlNfsePathOutPut, InOrOutEnum.Saida, recepitSetting);
                    }
                    //validando o limite de consumo de memória na comparação com o consumo atual
                    if (AtingiuConsumo()) return;
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("ERROR", ex);
                GC.Collect(0);
                _ultimaExecucao = DateTime.Now;
            }

            // These lines run when the loop ends or breaks on cancellation, and also after a
            // caught exception. A memory-limit return inside the loop skips them and leaves
            // _ultimaExecucao unchanged.
            Log.InfoFormat($"Importação finalizada");
            GC.Collect(0);
            _ultimaExecucao = DateTime.Now;
        }

        private void AddBy(string folder, InOrOutEnum isOutput, ReceiptSetting recepitSetting)
        {
            //validando o limite de consumo de memória na comparação com o consumo atual
            if (AtingiuConsumo())
            {
                Log.DebugFormat($"Aguardando análise do Consumo de Memória");
                return;
            }

            var directoryInfo = new DirectoryInfo(folder);

            // A configured folder that does not exist is logged and skipped; the other folder and
            // the remaining settings still run.
            if (!directoryInfo.Exists)
            {
                Log.Error($"Pasta [{folder}] presente na configuração de recebimento não existe");
                return;
            }

            // Takes only *.xml files directly in the folder, not in subfolders. The list is read
            // once, so files added later wait for a later pass.
            var fileInfos = directoryInfo.GetFiles("*.xml");

            Log.InfoFormat("[{0}:{1}] Quantidade de arquivos a serem processados : [{2}]", isOutput, folder, fileInfos.Length);

            // The counter starts at 1 for each folder and is passed by ref, so any change
            // ProcessXmlFile makes carries over to the next file.
            var countRegister = 1;
            foreach (var fileInfo in fileInfos)
            {
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado envio por que há um cancelamento.");
                    break;
                }

                _importService.ProcessXmlFile(isOutput, recepitSetting, fileInfo, "Serviço", ref countRegister);

                //validando o limite de consumo de memória na comparação com o consumo atual
                if (AtingiuConsumo()) break;
            }
        }

        protected override void OnStop()
        {
            try
            {
                Log.Info("Serviço de importação de XML por arquivo [PARANDO]");
                // CancelAsync only sets CancellationPending. A file already inside ProcessXmlFile
                // finishes before the loop sees the request.
                _backgroundWorker.CancelAsync();
                // Sleeps at least once, then polls every 200 ms until the worker is no longer
                // busy, so OnStop blocks until the current file is done.
                do
                {
                    Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);
                Log.Info("Serviço de importação de XML por arquivo [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao iniciar serviço", ex);
            }
            base.OnStop();
        }

        private bool AtingiuConsumo()
        {
            long limiteDeConsumoDeMemoria = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);
            //fazer a atualização do consumo de memória
            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);

            var consumoAtual = ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico);
            // The usage is refreshed before it is read. The comparison is strict: with a limit of
            // 500, usage of 500 gives false and 501 gives true.
            return consumoAtual > limiteDeConsumoDeMemoria;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "ServicoDoWindowsDeImportacaoDeXmlNfse";
        }
    }
}
