/*
 * Runs as a Windows service that periodically downloads point-of-sale fiscal movement for each
 * entity with automatic download enabled. The background worker hands IniciarIntegracaoPdv to
 * ProcessoDoServico.ExecutarInfinitamente, and each call does nothing until EhHoraDeExecutar
 * allows a pass based on _ultimaExecucao. For each entity, ObterDadosDaIntegracao decides from the
 * entity's dates and service hour whether it runs now, and it builds or reuses an IntegracaoPdv
 * record. IniciarDownload then drives ServicoIntegracaoMVarandas through registering, URL lookup,
 * download, extraction and moving of files, and it reloads the record from the database between
 * stages. Cancellation is checked between entities and between stages, and errors from all
 * entities are gathered and thrown together.
 */
using InvoiceOne.Service.Configuration;
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.ImpressoraFiscal.IntegracaoMVarandas;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDoWindowsDeIntegracaoPdvMVarandas : ServiceBase
    {
        /// <summary>
        /// Static description of the service: its name, class, command-line switch, display name
        /// and the monitor service it depends on.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico()
        {
            NomeDoServico = "TaxOneIntegracaoPdv",
            ClasseDoServico = typeof(ServicoDoWindowsDeIntegracaoPdvMVarandas),
            Commando = "--integracao_pdv",
            NomeDeExibicao = $"InvoiceOne [TaxOne Integração PDV]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        private static readonly ILog Log = LogFactory.GetLog("ServicoDoWindowsDeIntegracaoPdvMVarandas");
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
        /// <summary>
        /// One instance is kept for the service's lifetime and used by every stage of every
        /// entity's download.
        /// </summary>
        private readonly ServicoIntegracaoMVarandas _servicoDeIntegracao = new ServicoIntegracaoMVarandas();
        /// <summary>
        /// Starts at DateTime.MinValue. It is set at the end of every pass that got past the time
        /// gate, whether that pass succeeded, failed or found no entities.
        /// </summary>
        private DateTime _ultimaExecucao;
        private IContainer components;

        public ServicoDoWindowsDeIntegracaoPdvMVarandas()
        {
            // InitializeComponent sets a ServiceName of its own, so the assignment below must
            // follow it.
            InitializeComponent();
            this.ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de integração PDV [Completed]");
            }
            catch (Exception exception)
            {
                Log.Fatal("ERROR", exception);
            }
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                Log.Info("Serviço de iintegração PDV [INICIANDO]");
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de integração PDV [INICIADO]");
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
                Log.Info("Serviço de integração PDV [PARANDO]");
                _backgroundWorker.CancelAsync();

                do
                {
                    Thread.Sleep(200);
                } while (_backgroundWorker.IsBusy);
                Log.Info("Serviço de integração PDV [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao iniciar serviço", ex);
            }
            base.OnStop();
        }

        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico.NomeDoServico, IniciarIntegracaoPdv);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        private void IniciarIntegracaoPdv()
        {
            // Calls that EhHoraDeExecutar turns away return here without updating _ultimaExecucao.
            if (!InvoiceOneServiceMonitor.EhHoraDeExecutar(ServiceConfig.TempoExecucaoServico, _ultimaExecucao))
            {
                return;
            }

            // Only entities whose UsarDownloadAutomaticoEcf field equals true are loaded.
            var entidades = DBTaxOne.GetAll<Entidade>(new KeyValuePair<string, object>(Entidade.FieldsName.UsarDownloadAutomaticoEcf, true));

            if (!entidades.Any())
            {
                Log.InfoFormat("Não existe entidade configrada para integração PDV.");
                GC.Collect(0);
                _ultimaExecucao = DateTime.Now;
                return;
            }

            // Collects one exception per failing entity, so a failure in one entity does not stop
            // the others.
            var ex = new System.Collections.Generic.List<Exception>();

            foreach (var entidade in entidades)
            {
                // Once OnStop has called CancelAsync, the loop stops before the next entity;
                // entities already processed keep their results.
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parada integração por que há um cancelamento de execução de serviços.");
                    break;
                }
                try
                {
                    var horaDeExecucao = false;
                    // Server time is read per entity. It drives the eligibility tests, and
                    // ObterDataHoraDownload turns it into a download date one day earlier.
                    var dataHoraCorrente = DBTaxOne.GetServerDate();
                    var dataDownloadApi = ObterDataHoraDownload(dataHoraCorrente);
                    var integracaoPdv = ObterDadosDaIntegracao(entidade, dataHoraCorrente, dataDownloadApi, out horaDeExecucao);
                    // ObterDadosDaIntegracao returns null whenever this flag is false, so skipping
                    // here keeps IniciarDownload from getting a null record.
                    if (!horaDeExecucao)
                    {
                        continue;
                    }
                    IniciarDownload(integracaoPdv, entidade, dataHoraCorrente);
                }
                catch (Exception exception)
                {
                    ex.Add(exception);
                }
            }
            Log.InfoFormat("Integração finalizada");

            // _ultimaExecucao is stamped before the throw, so a failing pass still waits out the
            // next interval. The AggregateException then propagates out of this call.
            if (ex.Any())
            {
                GC.Collect(0);
                _ultimaExecucao = DateTime.Now;
                throw new AggregateException(ex);
            }
            GC.Collect(0);
            _ultimaExecucao = DateTime.Now;
        }

        private DateTime ObterDataHoraDownload(DateTime dataHoraCorrente)
        {
            return dataHoraCorrente.AddDays(-1);
        }
        private IntegracaoPdv ObterDadosDaIntegracao(Entidade entidade, DateTime dataHoraCorrente, DateTime dataDownloadApi, out bool horaDeExecucao)
        {
            horaDeExecucao = false;
            // An entity is not eligible when no start date is set, when the start date is after
            // today, or when a query already ran on today's date. AtualizarDatHoraConsulta stores
            // that date, which limits an entity to one download per server day once the save
            // succeeds.
            if (entidade.DataInicioServicoEcf == DateTime.MinValue
                || entidade.DataInicioServicoEcf.Date > dataHoraCorrente.Date
                || entidade.UltimaConsultaEcf.Date == dataHoraCorrente.Date)
            {
                return null;
            }

            if (entidade.UltimaConsultaEcf == DateTime.MinValue)
            {
                entidade.UltimaConsultaEcf = dataHoraCorrente;
            }

            // Example: HoraServicoEcf "14:30" gives 14, so the entity runs from 14:00 server time
            // onward. An empty value gives 0, which allows any hour.
            var horaServico = ObterHoraServico(entidade.HoraServicoEcf);
            if (dataHoraCorrente.Hour >= horaServico)
            {
                horaDeExecucao = true;
            }
            else
            {
                horaDeExecucao = false;
                return null;
            }

            var integracaoPdv = DBTaxOne.CreateObject<IntegracaoPdv>();
            integracaoPdv.EntidadeId = entidade.ID;
            integracaoPdv.CdEmpresa = entidade.CodigoEmpresaEcf;
            integracaoPdv.Usuario = entidade.UsuarioEcf;
            integracaoPdv.Senha = entidade.SenhaEcf;
            integracaoPdv.Periodo = entidade.PeriodoPesquisaEcf;
            // Periodo must already be set, because ObterDataFormatada reads it to choose between
            // month and day format.
            integracaoPdv.DataFormatada = ObterDataFormatada(dataDownloadApi, integracaoPdv);
            integracaoPdv.DataConsulta = ObterData(dataDownloadApi);
            integracaoPdv.Situacao = entidade.SituacaoEcf.To<int>();
            integracaoPdv.Caminho = entidade.CaminhoDownloadEcf;
            integracaoPdv.FiltrarDocMvPorDataDeSaida = entidade.FiltrarDocMvPorDataDeSaida;
            // Returns a stored record when one matches; otherwise it returns the new, unsaved
            // object built above.
            return ObterIntegracao(integracaoPdv);
        }

        private IntegracaoPdv ObterIntegracao(IntegracaoPdv integracaoPdv)
        {
            var ip = DBTaxOne.CreateObject<IntegracaoPdv>();
            var tq = new TableQuery(ip, false);
            // Matches on entity, company, user, password, period and formatted date, so a repeat
            // for the same date reuses the existing record. When several records match, the one
            // with the latest DateAdd is chosen.
            tq.Where.Add(new QueryParam(ip.Collumns[IntegracaoPdv.FieldsName.EntidadeId], integracaoPdv.EntidadeId));
            tq.Where.Add(new QueryParam(ip.Collumns[IntegracaoPdv.FieldsName.CdEmpresa], integracaoPdv.CdEmpresa));
            tq.Where.Add(new QueryParam(ip.Collumns[IntegracaoPdv.FieldsName.Usuario], integracaoPdv.Usuario));
            tq.Where.Add(new QueryParam(ip.Collumns[IntegracaoPdv.FieldsName.Senha], integracaoPdv.Senha));
            tq.Where.Add(new QueryParam(ip.Collumns[IntegracaoPdv.FieldsName.Periodo], integracaoPdv.Periodo));
            tq.Where.Add(new QueryParam(ip.Collumns[IntegracaoPdv.FieldsName.DataFormatada], integracaoPdv.DataFormatada));
            var listaIp = ip.FillCollection<IntegracaoPdv>(tq);
            if (!listaIp.Any())
            {
                return integracaoPdv;
            }
            return listaIp.OrderByDescending(c => c.DateAdd).First();
        }

        private int ObterHoraServico(string horaServicoEcf)
        {
            if (string.IsNullOrEmpty(horaServicoEcf))
            {
                return 0;
            }
            // Colons are removed and the first two characters are read as the hour, so the value
            // must start with a two-digit hour. A single remaining character makes Substring
            // throw.
            var hora = horaServicoEcf.Replace(":", "");
            if (string.IsNullOrEmpty(hora))
            {
                return 0;
            }
            return hora.Substring(0, 2).To<int>();
        }

        public void IniciarDownload(IntegracaoPdv integracaoPdv, Entidade entidade, DateTime dataHoraCorrente)
        {
            if (_backgroundWorker.CancellationPending)
            {
                Log.Debug("Parada integração por que há um cancelamento de execução de serviços.");
                return;
            }
            Log.InfoFormat($"Obtendo dados para download ...");
            // The query date is saved before any stage runs, so a failure in a later stage still
            // counts as today's attempt.
            AtualizarDatHoraConsulta(entidade, dataHoraCorrente);
            try
            {
                integracaoPdv = _servicoDeIntegracao.AdcionarInfDownload(integracaoPdv);
            }
            catch (Exception ex)
            {
                // Each stage wraps its failure with a message naming the stage. The exception then
                // reaches the entity loop, which collects it.
                throw new Exception("Erro ao obter dados para download.", ex);
            }

            if (_backgroundWorker.CancellationPending)
            {
                Log.Debug("Parada integração por que há um cancelamento de execução de serviços.");
                return;
            }
            // Each stage reloads the record by Id so that it sees the state the previous
            // ServicoIntegracaoMVarandas call stored.
            integracaoPdv = ObterInfDownlad(integracaoPdv.Id);
            Log.InfoFormat($"Consultando URL para download ...");
            try
            {
                _servicoDeIntegracao.ObterUrlDeDownloadEcf(integracaoPdv);
            }
            catch (Exception ex)
            {
                throw new Exception("Erro ao consultar URL para download.", ex);
            }

            if (_backgroundWorker.CancellationPending)
            {
                Log.Debug("Parada integração por que há um cancelamento de execução de serviços.");
                return;
            }
            integracaoPdv = ObterInfDownlad(integracaoPdv.Id);
            Log.InfoFormat($"Realizando download do movimento ...");
            // A download that completed with no movement ends here, with no download, extraction
            // or move.
            if (integracaoPdv.StatusEnum == IntegracaoPdvStatusEnum.COMPLETED_NO_MOVEMENT)
            {
                Log.InfoFormat($"Não encontrado movimento ...");
                return;
            }

            var caminho = string.Empty;

            try
            {
                // The returned path is handed to both the extraction and the move stages.
                caminho = _servicoDeIntegracao.RealizarDownloadDoEcf(integracaoPdv);
            }
            catch (Exception ex)
            {
                throw new Exception("Erro ao realizar download.", ex);
            }

            if (_backgroundWorker.CancellationPending)
            {
                Log.Debug("Parada integração por que há um cancelamento de execução de serviços.");
                return;
            }

            integracaoPdv = ObterInfDownlad(integracaoPdv.Id);
            Log.InfoFormat($"Extraíndo arquivos do movimento ...");
            try
            {
                _servicoDeIntegracao.ExtrairArquivos(integracaoPdv, caminho);
            }
            catch (Exception ex)
            {
                throw new Exception("Erro ao extrair arquivos.", ex);
            }

            if (_backgroundWorker.CancellationPending)
            {
                Log.Debug("Parada integração por que há um cancelamento de execução de serviços.");
                return;
            }

            integracaoPdv = ObterInfDownlad(integracaoPdv.Id);
            Log.InfoFormat($"Movendo arquivos do movimento ...");
            try
            {
                _servicoDeIntegracao.MoverArquivos(integracaoPdv, caminho);
            }
            catch (Exception ex)
            {
                throw new Exception("Erro ao mover arquivos do download.", ex);
            }
        }

        private void AtualizarDatHoraConsulta(Entidade entidade, DateTime dataHoraCorrente)
        {
            // FillLines runs before the field is changed, and Update then saves the entity.
            entidade.FillLines();
            entidade.UltimaConsultaEcf = dataHoraCorrente;
            entidade.Update();
        }

        private IntegracaoPdv ObterInfDownlad(long downloadId)
        {
            return DBTaxOne.GetByKey<IntegracaoPdv>(downloadId, "Integracao PDV");
        }

        private string ObterDataFormatada(object data, IntegracaoPdv integracaoPdv)
        {
            if (data == null || string.IsNullOrWhiteSpace(data.ToString()))
            {
                throw new Exception("Data deve ser informada!");
            }
            // Any Periodo other than 0 falls through to the day format.
            var dataTime = data.To<DateTime>();
            //Periodo eCF: 0-m, 1-d
            if (integracaoPdv.Periodo == 0)
            {
                return dataTime.ToString("yyyy-MM");
            }

            return dataTime.ToString("yyyy-MM-dd");
        }

        private DateTime ObterData(object data)
        {
            if (data == null || string.IsNullOrWhiteSpace(data.ToString()))
            {
                throw new Exception("Data deve ser informada!");
            }
            return data.To<DateTime>();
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
            this.ServiceName = "ServicoDoWindowsDeIntegracaoPdvMVarandas";
        }
    }
}
