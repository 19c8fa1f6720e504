/*
 * Runs a Windows service that watches the other services in Program.ListaDeServicos from a
 * BackgroundWorker loop. Each pass refreshes memory data through ProcessoDoServico and then checks
 * every listed service except this one. A service is restarted if its consumption is above the
 * configured limit, or if a restart flag file exists for it. The log directory is also cleared
 * when it grows past 100. OnStart starts the loop and OnStop asks it to cancel. The worker checks
 * for cancellation between services and at the end of each pass.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using InvoiceOne.Service.Servicos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service
{
    /// <summary>
    /// Esse é o serviço que monitora os outros serviços
    /// </summary>
	internal partial class InvoiceOneServiceMonitor : ServiceBase
    {
        public static int TempoDeEsperaEmMilisegundos = 600;    
        /// <summary>
        /// Its NomeDoServico becomes this service's ServiceName, and the monitoring loop uses it to
        /// skip itself.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxPlusNfeMonitorService",
            ClasseDoServico = typeof(InvoiceOneServiceMonitor),
            Commando = "--monitor",
            NomeDeExibicao = "TaxPlus NF-e [Monitor de Serviço]",
            NaoPararParaBancoDeDados = true
        };

        private static readonly ILog Log = LogFactory.GetLog("InvoiceOneServiceMonitor"); 
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker{WorkerSupportsCancellation = true};        
        public const int TempoMinimoExecucaoServico = 15000;
                        
        public InvoiceOneServiceMonitor()
        {
            InitializeComponent();
            // Set after InitializeComponent so it replaces the "InvoiceOneServiceMonitor" name
            // assigned there.
            ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;                    
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de Monitor [Completed]");                
            }
            catch (Exception ex)
            {                
                Log.Fatal("ERROR",ex);
            }            
        }

        /// <summary>
        /// Start failures are logged and not rethrown, so the service still reports as started if
        /// RunWorkerAsync throws, for example when the worker is already busy.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                Log.Info("Serviço de monitoramento [INICIANDO]");                
                _backgroundWorker.RunWorkerAsync();                                
                Log.Info("Serviço de monitoramento [INICIADO]");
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
                Log.Info("Serviço de monitoramento [PARANDO]");
                // CancelAsync only sets CancellationPending and returns at once. The loop sees the
                // flag at its next check, which can be after the current three-minute sleep.
                _backgroundWorker.CancelAsync();
                Log.Info("Serviço de monitoramento [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao parar serviço", ex);
            }
            base.OnStop();
        }

        /// <summary>
        /// This handler runs on a worker thread. An exception escaping Executar ends the monitoring
        /// for good, and RunWorkerCompleted then logs completion.
        /// </summary>
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Executar();
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        private void Executar()
        {
            // A do-while always makes at least one pass, even if cancellation was requested before
            // the worker began. The flag is tested only after the sleep.
            do
            {
                Log.Info("<<<< Avaliando Consumo de Memória >>>>>");

                try
                {
                    ExecutarAnaliseDeConsumo();
                }
                catch (Exception ex)
                {
                    Log.Fatal("Erro ao executar os processos", ex);
                }
                                
                Log.Info("<<<< Serviços foram analisados, aguardando mais 3 minutos >>>>>");
                // The sleep is not interrupted by cancellation, so stopping can wait up to three
                // minutes here.
                Thread.Sleep(TimeSpan.FromMinutes(3));

            } while (_backgroundWorker.CancellationPending == false);
        }

        private void ExecutarAnaliseDeConsumo()
        {           
            ProcessoDoServico.AtualizarMoemoria();

            var servicesList = Program.ListaDeServicos;
            foreach(var service in servicesList)
            {
                if (service.NomeDoServico == DefinicaoDeServico.NomeDoServico)
                    continue;

                // Checked before each service so a stop request ends the pass early instead of
                // restarting more services.
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado monitoramento.");
                    break;
                }

                try
                {
                    ReniciarServicoCasoNecessario(service);
                    ReniciarServicoPorException(service);
                    // This runs once per monitored service in each pass, inside the per-service
                    // try. A failure here is therefore logged under that service's display name.
                    RemoverDiretoriosDeLogsCasoNecessario();
                }
                catch (Exception ex)
                {
                    Log.Error("Houve um erro ao tentar analisar o consumo do serviço [" + service.NomeDeExibicao + "]", ex);
                }
            }
        }

        private static void RemoverDiretoriosDeLogsCasoNecessario()
        {
            // 100 * 1024 = 102400 is used only for the message, where 102400 / 1024 prints 100.
            // The threshold actually compared is the literal 100.
            int megabites = 100 * 1024;
            if (ProcessoDoServico.ObterConsumoInMegaBiteDoDiretorioDeLog() <= 100)
                return;

            Log.Info($"Removendo todos os arquivos de LOGS pois o diretório de logs está superior a [{megabites / 1024} MB]");                                    
            ProcessoDoServico.RemoverLogsDe();                            
        }

        private static void ReniciarServicoCasoNecessario(DefinicaoDeServico source)
        {
            // A value that Convert.ToInt64 can't convert throws here, and the caller's per-service
            // catch logs it.
            long megabites = Convert.ToInt64(InvoiceOne.Service.Configuration.ServiceConfig.LimiteDeConsumo);

            Log.Info(ProcessoDoServico.ObterTextoCompletoDoServico(source));

            // The comparison is strict, so consumption equal to the limit does not trigger a
            // restart.
            if (ProcessoDoServico.ObterConsumoDoServico(source.NomeDoServico) > megabites)
            {
                Log.Info($"Reiniciando o serviço [{source.NomeDeExibicao}] pois o consumo está superior a [{megabites} MB]");
                ProcessoDoServico.Reiniciar(source.NomeDoServico, true);                
            }
        }

        private static void ReniciarServicoPorException(DefinicaoDeServico source)
        {           
            Log.Info(ProcessoDoServico.ObterTextoCompletoDoServico(source));

            // The flag file's name comes from Program for each service, so each service has its
            // own restart flag.
            string nomeArquivoFlag = Program.ObterNomeDoArquivoDeReinicio(source.NomeDoServico);

            if (File.Exists(nomeArquivoFlag))
            {
                Log.Info("Reiniciando o serviço [" + source.NomeDeExibicao + "] pois foi encontrado arquivo com exceção.");
                // The file is deleted before the restart, so one flag causes one restart. If
                // Delete throws, no restart happens and the file stays for the next pass.
                File.Delete(nomeArquivoFlag);
                ProcessoDoServico.Reiniciar(source.NomeDoServico, true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// CanShutdown = true lets the service receive the system shutdown notification.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // InvoiceOneServiceMonitor
            // 
            this.CanShutdown = true;
            this.ServiceName = "InvoiceOneServiceMonitor";
        }
        
    }
}
