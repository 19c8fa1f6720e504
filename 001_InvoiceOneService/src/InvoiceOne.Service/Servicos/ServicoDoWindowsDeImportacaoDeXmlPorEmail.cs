/*
 * Runs as a Windows service that downloads XML and PDF files from e-mail and sends daily NF-e
 * summary e-mails. A background worker started in OnStart hands ExecutarEnvioDeEmail to
 * ProcessoDoServico.ExecutarInfinitamente. Each call is gated by the configured run interval,
 * measured from the last successful pass, and by the memory-consumption limit. A pass downloads
 * mail for email-enabled receipt settings first, then sends summaries for companies that enable
 * them. OnStop requests cancellation and waits for the worker to go idle.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDoWindowsDeImportacaoDeXmlPorEmail : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog(nameof(ServicoDoWindowsDeImportacaoDeXmlPorEmail));

        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "InvoiceOneImportDocumentByEmail",
            ClasseDoServico = typeof(ServicoDoWindowsDeImportacaoDeXmlPorEmail),
            Commando = "--import_doc_by_email",
            NomeDeExibicao = "InvoiceOne [Importação de XML por E-mail]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        /// <summary>
        /// Holds the time of the last fully successful pass, and is DateTime.MinValue until the
        /// first one. EhHoraDeExecutar compares it with the configured interval.
        /// </summary>
        private DateTime _ultimaExecucao;
        private IContainer components;
        private readonly ServicoDoResumoNfe _servicoDoResumoNfe = new ServicoDoResumoNfe();
        /// <summary>
        /// Cancellation support must be on for CancelAsync in OnStop.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
        private readonly ImportServiceByEmail _importServiceByEmail = new ImportServiceByEmail();

        public ServicoDoWindowsDeImportacaoDeXmlPorEmail()
        {
            InitializeComponent();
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
                Log.Info("Serviço de importação de XML por e-mail [Completed]");
            }
            catch (Exception exception)
            {
                InvoiceOne.Service.Servicos.ServicoDoWindowsDeImportacaoDeXmlPorEmail.Log.Fatal("ERROR", exception);
            }
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                Log.Info("Serviço de importação de XML por e-mail [INICIANDO]");

                // Starts the loop without blocking OnStart, and start failures are only logged.
                _backgroundWorker.RunWorkerAsync();

                Log.Info("Serviço de importação de XML por e-mail [INICIADO]");

            }
            catch (Exception ex)
            {
                InvoiceOne.Service.Servicos.ServicoDoWindowsDeImportacaoDeXmlPorEmail.Log.Fatal("Erro ao iniciar serviço", ex);
            }

            base.OnStart(args);
        }

        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // o processo a "infinitude" e ele faz as checagens necessárias
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico.NomeDoServico, ExecutarEnvioDeEmail);
            }
            catch (Exception exception)
            {
                InvoiceOne.Service.Servicos.ServicoDoWindowsDeImportacaoDeXmlPorEmail.Log.Fatal("Erro ao executar os processos", exception);
            }
        }

        /// <summary>
        /// One gated pass. If downloading throws, the summary step is skipped for that pass,
        /// because they run in sequence inside one try block.
        /// </summary>
        private void ExecutarEnvioDeEmail()
        {
            try
            {
                if (InvoiceOneServiceMonitor.EhHoraDeExecutar(ServiceConfig.TempoExecucaoServico, _ultimaExecucao) == false) return;

                if (AtingiuConsumo())
                {
                    Log.Debug($"Aguardando análise do Consumo de Memória");
                    return;
                }

                BaixarArquivosPorEmail();
                NotificarMovimentoPorEmail();

                // Requests a generation-0 collection after each completed pass.
                GC.Collect(0);

                // Updated only after both steps succeed. After an exception the time stays the
                // same, so the next gate check is measured from the older success.
                _ultimaExecucao = DateTime.Now;

            }
            catch (Exception e)
            {
                // Only the exception message is logged, and the pass ends without rethrowing, so
                // the loop keeps running.
                Log.Error("Erro ao executar o serviço! Erro: " + e.Message);
            }
        }

        /// <summary>
        /// Sends each flagged company the previous day's summary unless its UltimoResumoNfe is
        /// already on the current server date. For example, with server date the 10th and
        /// UltimoResumoNfe the 9th, it sends the summary for the 9th as both start and end date.
        /// </summary>
        private void NotificarMovimentoPorEmail()
        {
            try
            {
                var empresas = InvoiceOne.DI.DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.EnviarResumoNfe, true));

                if (!empresas.Any()) return;

                foreach (var empresa in empresas)
                {
                    // The server date is read again for each company, not once per pass.
                    var dataAtual = DataBaseAdapter.GetServerDate();

                    if ((dataAtual.Date) == empresa.UltimoResumoNfe.Date)
                    {
                        continue;
                    }

                    var data = dataAtual.AddDays(-1);
                    _servicoDoResumoNfe.EnviarResumoNfe(empresa, data, data);
                }
            }
            catch (Exception exception)
            {
                // Rethrows only the message as a plain Exception, so the caller never sees the
                // original type or stack.
                throw new Exception(exception.Message);
            }
        }

        private void BaixarArquivosPorEmail()
        {
            try
            {
                var empresas = InvoiceOne.DI.DBInvOne.GetAll<ReceiptSetting>(new KeyValuePair<string, object>(ReceiptSetting.FieldsName.EmailEnabled, true));

                // With no email-enabled settings, no mailbox is contacted.
                if (empresas.Count == 0) return;

                // All email-enabled settings are handed over in one call.
                _importServiceByEmail.ReceiveXmlAndPdfByMail(empresas);
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }


        protected override void OnStop()
        {
            try
            {
                Log.Info("Serviço de importação de XML por e-mail [PARANDO]");

                // Sets the cancellation flag, then polls every 200 ms until the worker is idle.
                _backgroundWorker.CancelAsync();

                do
                {
                    System.Threading.Thread.Sleep(200);
                } while (_backgroundWorker.IsBusy);

                Log.Info("Serviço de importação de XML por e-mail [PARADO]");
            }
            catch (Exception ex)
            {
                InvoiceOne.Service.Servicos.ServicoDoWindowsDeImportacaoDeXmlPorEmail.Log.Fatal("Erro ao iniciar serviço", ex);
            }

            base.OnStop();
        }

        /// <summary>
        /// Static because it uses only static members. It parses the limit, refreshes the measured
        /// consumption and returns true only when that reading is strictly above the limit.
        /// </summary>
        private static bool AtingiuConsumo()
        {
            var consumo = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);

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
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "ServicoDoWindowsDeImportacaoDeXmlPorEmail";
        }
        #endregion
    }
}
