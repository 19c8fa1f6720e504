/*
 * Runs as a Windows service that repeatedly imports XML files from folders set up for each
 * company. OnStart launches a background worker, which hands ProcessAutomaticImport to
 * ProcessoDoServico.ExecutarInfinitamente as the repeated pass. Each pass loads the folder-enabled
 * ReceiptSetting rows and sends each *.xml file in the input and output folders to ImportService.
 * It checks for cancellation and the memory-consumption limit between steps, and stops early when
 * either applies. OnStop requests cancellation and blocks until the worker has finished.
 */
using InvoiceOne.DI.Importers;
using InvoiceOne.Service.Servicos;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDoWindowsDeImportacaoDeXml : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog(nameof(ServicoDoWindowsDeImportacaoDeXml));

        /// <summary>
        /// Service identity: its name, its command-line switch, its display name, and a dependency
        /// on the monitor service by that service's name.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "InvoiceOneImportDocument",
            ClasseDoServico = typeof(ServicoDoWindowsDeImportacaoDeXml),
            Commando = "--import_doc_by_xml",
            NomeDeExibicao = "InvoiceOne [Importação de XML por Arquivo]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private IContainer components;
        /// <summary>
        /// Cancellation support must be on, or CancelAsync in OnStop throws
        /// InvalidOperationException.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
        private readonly ImportService _importService = new ImportService();

        public ServicoDoWindowsDeImportacaoDeXml()
        {
            InitializeComponent();
            // Set after InitializeComponent so this name replaces the designer-assigned one.
            ServiceName = DefinicaoDeServico.NomeDoServico;

            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(
            object sender,
            RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de importação de XML por arquivo [Completed]");
            }
            catch (Exception exception)
            {
                InvoiceOne.Service.Servicos.ServicoDoWindowsDeImportacaoDeXml.Log.Fatal("ERROR", exception);
            }
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                Log.Info($"Serviço de importação de XML por arquivo [INICIANDO]");

                // RunWorkerAsync returns at once, so OnStart does not block the service control
                // manager while imports run.
                _backgroundWorker.RunWorkerAsync();


                Log.Info($"Serviço de importação de XML por arquivo [INICIADO]");

            }
            catch (Exception ex)
            {
                // Start failures are only logged, not rethrown, and base.OnStart still runs.
                InvoiceOne.Service.Servicos.ServicoDoWindowsDeImportacaoDeXml.Log.Fatal("Erro ao iniciar serviço", ex);
            }

            base.OnStart(args);
        }

        /// <summary>
        /// Runs on a worker thread. Any exception escaping the endless loop is logged here, so
        /// RunWorkerCompleted only logs completion.
        /// </summary>
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // o processo a "infinitude" e ele faz as checagens necessárias
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico.NomeDoServico, ProcessAutomaticImport);
            }
            catch (Exception exception)
            {
                InvoiceOne.Service.Servicos.ServicoDoWindowsDeImportacaoDeXml.Log.Fatal("Erro ao executar os processos", exception);
            }
        }

        /// <summary>
        /// One import pass. A failure in one company's folder is kept and the other folders still
        /// run, and all failures are raised together at the end.
        /// </summary>
        private void ProcessAutomaticImport()
        {

            bool NoEmpty(string path) => !string.IsNullOrWhiteSpace(path);

            if (AtingiuConsumo())
            {
                Log.Debug($"Aguardando análise do Consumo de Memória");
                return;
            }

            Log.Info($@"Inicio de captura automatica de importação de Xml");

            var settings = InvoiceOne.DI.DBInvOne.GetAll<ReceiptSetting>(new KeyValuePair<string, object>(ReceiptSetting.FieldsName.FolderEnabled, true));

            // With no settings the loop runs zero times and the pass ends normally after logging.
            if (settings.Any() == false)
            {
                Log.Info($@"Não há nenhum empresa configuração para capturar através de pasta");
            }

            var exceptions = new List<Exception>();

            foreach (var setting in settings)
            {
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado importação por que há um cancelamento de execução de serviços.");
                    break;
                }
                try
                {
                    // Input and output folders sit in separate try blocks, so a failing input
                    // folder does not skip that company's output folder.
                    if (NoEmpty(setting.FolderXmlPath)) AddBy(setting.FolderXmlPath, InOrOutEnum.Entrada, setting);
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }

                try
                {
                    if (NoEmpty(setting.FolderXmlPathOutPut)) AddBy(setting.FolderXmlPathOutPut, InOrOutEnum.Saida, setting);
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }


                if (AtingiuConsumo())
                {
                    Log.Debug($"Aguardando análise do Consumo de Memória");
                    // Returning here skips the final log and the AggregateException, so exceptions
                    // already collected in this pass are not raised.
                    return;
                }

            }


            Log.Info($@"Importação finalizada");

            // Failures reach ExecutarInfinitamente only as one AggregateException, and only after
            // all settings have been visited.
            if (exceptions.Any()) throw new AggregateException(exceptions);


        }


        /// <summary>
        /// Imports the *.xml files in one folder's top level, not its subfolders. A missing folder
        /// is logged as an error and skipped, not thrown.
        /// </summary>
        private void AddBy(string folder, InOrOutEnum isOutput, ReceiptSetting recepitSetting)
        {

            if (AtingiuConsumo())
            {
                Log.Debug($"Aguardando análise do Consumo de Memória");
                return;
            }

            var directoryInfo = new DirectoryInfo(folder);

            if (directoryInfo.Exists == false)
            {
                Log.Error($"Pasta [{folder}] presente na configuração de recebimento não existe");
                return;
            }

            var files = directoryInfo.GetFiles("*.xml");

            Log.Info($"[{isOutput}:{folder}] Quantidade de arquivos a serem processados : [{files.Length}]");


            // One counter starts at 1 for each folder and is passed by reference to every
            // ProcessXmlFile call in that folder.
            var index = 1;
            foreach (var fileInfo in files)
            {
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado envio por que há um cancelamento.");
                    return;
                }

                _importService.ProcessXmlFile(isOutput, recepitSetting, fileInfo, ref index, "Serviço", true);

                // Returns with no log entry, and the remaining files wait for a later pass.
                if (AtingiuConsumo())
                {
                    return;
                }


            }

        }
        protected override void OnStop()
        {
            try
            {
                Log.Info($"Serviço de importação de XML por arquivo [PARANDO]");

                // CancelAsync only sets CancellationPending. The loops in ProcessAutomaticImport
                // and AddBy must see that flag before the worker stops.
                _backgroundWorker.CancelAsync();

                // Polls every 200 ms, sleeping at least once, until the worker is idle. OnStop
                // therefore waits for the file being processed to finish.
                do
                {
                    System.Threading.Thread.Sleep(200);
                } while (_backgroundWorker.IsBusy);

                Log.Info($"Serviço de importação de XML por arquivo [PARADO]");
            }
            catch (Exception ex)
            {
                InvoiceOne.Service.Servicos.ServicoDoWindowsDeImportacaoDeXml.Log.Fatal("Erro ao iniciar serviço", ex);
            }

            base.OnStop();
        }

        /// <summary>
        /// Parses the limit on every call, so a non-numeric setting throws. It refreshes the
        /// service's measured consumption, then checks it against the limit. The comparison is
        /// strict: with a limit of 600, a reading of 601 returns true and 600 returns false.
        /// </summary>
        private bool AtingiuConsumo()
        {
            var consumo = Convert.ToInt64(InvoiceOne.Service.Configuration.ServiceConfig.LimiteDeConsumo);

            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);

            return consumo < ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region [Component Designer generated code]

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ServiceName = "ServicoDoWindowsDeImportacaoDeXml";
        }

        #endregion
    }
}
