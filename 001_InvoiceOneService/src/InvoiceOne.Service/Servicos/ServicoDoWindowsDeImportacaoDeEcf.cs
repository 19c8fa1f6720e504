/*
 * Runs a Windows service that imports fiscal printer (ECF) data from folders on disk. OnStart
 * starts a BackgroundWorker, which passes ProcessAutomaticImport, the worker and the service name
 * to ProcessoDoServico.ExecutarInfinitamente. Each ProcessAutomaticImport call loads the ECFs
 * flagged for service import. For each one it imports Cat52 files from one folder and zipped or
 * XML NFC-e SAT files from another, then throws the collected errors together. OnStop requests
 * cancellation, which is checked between ECFs and between files, and blocks until the worker is no
 * longer busy. One SAT import service instance is shared by all imports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ServiceProcess;
using System.IO;
using InvoiceOne.Service.Configuration;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Entidades.Helpers;
using TaxOne.DI.ImpressoraFiscal;
using TaxOne.DI.ImpressoraFiscal.DataImport;
using TaxOne.DI.ImpressoraFiscal.IntegracaoWelmeLor;
using TaxOne.Tipos.Log;
using System.ComponentModel;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDoWindowsDeImportacaoDeEcf : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog("ServicoDoWindowsDeImportacaoDeEcf");

        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxOneImportEcf",
            ClasseDoServico = typeof(ServicoDoWindowsDeImportacaoDeEcf),
            Commando = "--import_doc_ecf",
            NomeDeExibicao = "InvoiceOne [TaxOne Importação de ECF]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private IContainer components;

        private readonly ServicoIntegracaoWelmeLor _servicoIntegracao = new ServicoIntegracaoWelmeLor();
        /// <summary>
        /// Cancellation support must stay enabled, because BackgroundWorker.CancelAsync in OnStop
        /// throws InvalidOperationException when WorkerSupportsCancellation is false.
        /// </summary>
        private BackgroundWorker _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };

        /// <summary>
        /// Shared by the Cat52 and NFC-e imports. Its _xmlCaList fills up while XML files are
        /// imported and is drained and reset at the end of ImportarNfceSat.
        /// </summary>
        readonly ServicoDeImportacaoSat _importServiceSat = new ServicoDeImportacaoSat();
        public ServicoDoWindowsDeImportacaoDeEcf()
        {
            // InitializeComponent assigns a literal ServiceName, so the next line must come after
            // it for the name to end up as "TaxOneImportEcf".
            InitializeComponent();
            this.ServiceName = DefinicaoDeServico.NomeDoServico;

            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;

        }


        void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de importação de ECF [Completed]");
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
                Log.Info("Serviço de importação de ECF [INICIANDO]");
                // RunWorkerAsync returns at once, so OnStart hands control back to the service
                // manager while the import runs on a worker thread. If it throws, the error is
                // only logged and base.OnStart still runs.
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de importação de ECF [INICIADO]");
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
                // Any exception that reaches here is logged as fatal and ends DoWork, after which
                // RunWorkerCompleted logs the completion.
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico.NomeDoServico, ProcessAutomaticImport);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        private void ProcessAutomaticImport()
        {
            // Null, empty and whitespace-only paths all count as not configured, so that import is
            // skipped.
            Func<string, bool> NoEmpty = path => !string.IsNullOrWhiteSpace(path);

            if (ServiceConfig.InfLogProcesso)
                Log.InfoFormat("Inicio de captura automatica de importação ECF");

            var ecfList = DBTaxOne.GetAll<ECF>(new KeyValuePair<string, object>(ECF.FieldsName.ImportarViaServico, true));
            if(!ecfList.Any() && ServiceConfig.InfLogProcesso)
                Log.InfoFormat("Não há nenhum ECF configurado para capturar através de pasta");

            var exceptions = new List<Exception>();
            // The two imports of each ECF have separate try blocks, so a failing Cat52 folder does
            // not block the NFC-e import, and one failing ECF does not stop the others. For
            // example, if ECF A's Cat52 folder is missing and ECF B is fine, B is still imported
            // and one AggregateException holding A's error is thrown after the loop.
            foreach (var ecf in ecfList)
            {
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado importação por que há um cancelamento de execução de serviços.");
                    break;
                }

                // This lookup sits outside the try blocks, so an exception from it leaves the
                // method at once instead of being collected.
                var entidade = DBTaxOne.GetByKey<Entidade>(ecf.Entidade, "Cadastro de Entidades");
                try
                {
                    if (NoEmpty(ecf.CaminhoCat52))
                        ImportarCat52(ecf.CaminhoCat52, ecf);
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }

                try
                {
                    if (NoEmpty(ecf.CaminhoNfceSat))
                        ImportarNfceSat(ecf.CaminhoNfceSat, ecf, entidade);
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            if (ServiceConfig.InfLogProcesso)
                Log.InfoFormat("Importação finalizada");
            if (exceptions.Any())
                throw new AggregateException(exceptions);
        }

        /// <summary>
        /// Opens the file for writing and closes it straight away to release the handle. Only an
        /// IOException counts as "in use"; any other exception propagates to the caller.
        /// </summary>
        public bool ArquivoEmUso(string caminho)
        {
            var retorno = false;
            try
            {

                FileStream testStream = File.OpenWrite(caminho);
                testStream.Close();

            }
            catch (IOException)
            {
                retorno = true;
            }
            return retorno;

        }


        private void ImportarNfceSat(string folder, ECF ecf, Entidade entidade)
        {
            var diretorio = new DirectoryInfo(folder);
            if (!diretorio.Exists)
                throw new Exception($"Pasta [{folder}] presente na configuração de recebimento não existe");

            // Each zip that is not in use is given six seconds, then checked again for existence
            // before extraction, since it may have been removed in the meantime. An extraction
            // error is logged only when InfLogProcesso is set, and the next zip is still tried.
            var arquivosCompactados = diretorio.GetFiles("*.zip");
            if (arquivosCompactados != null && arquivosCompactados.Any())
            {
                foreach (var file in arquivosCompactados)
                {
                    try
                    {
                        if (!ArquivoEmUso(file.FullName))
                        {
                            Thread.Sleep(6000);
                            if (!File.Exists(file.FullName))
                                continue;

                            ExtrairArquivos(file.FullName);
                        }


                    }
                    catch (Exception ex)
                    {
                        if (ServiceConfig.InfLogProcesso)
                            Log.InfoFormat("Erro ao extrair arquivos! Erro:: " + ex.Message);
                    }
                }
            }

            // The XML list is taken after the zip step, so XML files written into the folder by
            // the extraction are included.
            var files = diretorio.GetFiles("*.xml");

            if (ServiceConfig.InfLogProcesso)
                Log.InfoFormat("[{0}] Quantidade de arquivos a serem processados : [{1}]", folder, files.Length);

            // Passed by ref so the import service can advance the counter from file to file; it
            // restarts at 1 for each folder.
            var sequencia = 1;
            foreach (var file in files)
            {
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado envio por que há um cancelamento.");
                    break;
                }

                _importServiceSat.ImportarNfceSat(ecf, file.FullName, entidade.CompanyDb, ServiceConfig.InfLogProcesso, ref sequencia);
            }

            // Status updates run only after every XML file has been imported. The first failure is
            // rethrown with the entry's ChNFe in the message, which skips the remaining entries
            // and the reset below.
            if (_importServiceSat._xmlCaList != null && _importServiceSat._xmlCaList.Any())
                foreach (var xmlt in _importServiceSat._xmlCaList)
                {
                    try
                    {
                        _importServiceSat.TryUpdateStatusDoc(xmlt, entidade.CompanyDb);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception($"Erro ao tentar ler o arquivo : [{xmlt.ChNFe}]\n{ex.Message}", ex);
                    }


                }

            // Resets the shared list so the next call starts without entries from this folder.
            _importServiceSat._xmlCaList = null;
        }

        private void ExtrairArquivos(string caminhoMovimento)
        {

            _servicoIntegracao.ExtrairRemoverArquivos(caminhoMovimento);
        }

        private void ImportarCat52(string folder, ECF ecf)
        {
            var diretorio = new DirectoryInfo(folder);
            if (!diretorio.Exists)
                throw new Exception($"Pasta [{folder}] presente na configuração de recebimento não existe");

            // Every file in the folder is taken, whatever its extension.
            var files = diretorio.GetFiles("*");

            if (ServiceConfig.InfLogProcesso)
                Log.InfoFormat("[{0}] Quantidade de arquivos a serem processados : [{1}]", folder, files.Length);

            var sequencia = 1;
            foreach (var file in files)
            {
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado envio por que há um cancelamento.");
                    // Returns at once on cancellation, leaving the rest of the folder for a later
                    // import.
                    return;
                }

                _importServiceSat.ImportarCat52(ecf, file.FullName, ServiceConfig.InfLogProcesso, ref sequencia);
            }
        }

        protected override void OnStop()
        {
            try
            {
                Log.Info("Serviço de importação de XML por arquivo [PARANDO]");
                // CancelAsync only sets CancellationPending. The worker stops when the running
                // import reaches one of its cancellation checks, and this loop polls every 200 ms
                // (at least once) until IsBusy is false, holding up the stop request until then.
                _backgroundWorker.CancelAsync();
                do
                    Thread.Sleep(200);
                while (_backgroundWorker.IsBusy);
                Log.Info("Serviço de importação de XML por arquivo [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao iniciar serviço", ex);
            }
            base.OnStop();
        }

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
            components = new Container();
            this.ServiceName = "ServicoDoWindowsDeImportacaoDeEcf";
        }
    }
}
