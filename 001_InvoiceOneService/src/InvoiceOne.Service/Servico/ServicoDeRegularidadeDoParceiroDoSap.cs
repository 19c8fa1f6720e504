/*
 * Runs as a Windows service that repeatedly processes business-partner regularity, on a background
 * worker, for every entity enabled for it. OnStart launches the worker, and its DoWork hands
 * ExecutarRegularizacao to ProcessoDoServico.ExecutarInfinitamente; OnStop requests cancellation
 * and then blocks until the worker finishes. Each pass sets the company connection and resolves
 * its collaborators from the container. Then, for each entity whose regularity user fields exist,
 * it starts a session, gets partners from orders and has the providers consulted. AtingiuConsumo
 * is checked before the pass, passed into the provider consultation and checked after each entity,
 * and it ends the pass early once memory use is over the configured limit.
 */
using InvoiceOne.Service.Configuration;
using Nampula.DI;
using Nampula.UI.Inject;
using System;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using TaxOne.Dominio.ConfiguracoesGerais.Entidades;
using TaxOne.Dominio.Regularidade;
using TaxOne.Dominio.Sbo.Empresas;
using TaxOne.Dominio.Sbo.Parceiros;
using TaxOne.Dominio.Services.Parceiros;
using TaxOne.Infra.Empresas.Entidades;
using TaxOne.Infra.Regularidade.Configuracoes;
using TaxOne.Infra.Regularidade.Execucoes;
using TaxOne.Infra.Sbo.Parceiros;
using TaxOne.Tipos.Log;
using RegularidadeServicos = TaxOne.Infra.Regularidade;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDeRegularidadeDoParceiroDoSap : ServiceBase
    {
        /// <summary>
        /// Static description of the service: its name, class, command-line switch, display name
        /// and the monitor service it depends on.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico()
        {
            NomeDoServico = "InvoiceOneRegularidadeDoParceiroDoSap",
            ClasseDoServico = typeof(ServicoDeRegularidadeDoParceiroDoSap),
            Commando = "--rfp_sap",
            NomeDeExibicao = "InvoiceOne [Serviço de Regularização de Parceiro do SAP]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        /// <summary>
        /// Fully qualified because the simple name would resolve to this containing class.
        /// Reassigned for each entity processed.
        /// </summary>
        private TaxOne.Infra.Regularidade.Execucoes.ServicoDeRegularidadeDoParceiroDoSap _servicoDeRegularidadeDoParceiroDoSap;
        /// <summary>
        /// Without WorkerSupportsCancellation, the CancelAsync call in OnStop would throw
        /// InvalidOperationException.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
        private ServicoDeCriacaoDeCamposDeUsuariosDeRegularidade _servicoDeCamposDaRegularidade;
        private TaxOne.Dominio.ConfiguracoesGerais.Entidades.ITodasAsEntidades _todasAsEntidades;
        private static readonly ILog Log = LogFactory.GetLog("ServicoDeRegularidadeDoParceiroDoSap");
        private ISetStartup _setStartup;
        private IContainer components;

        public ServicoDeRegularidadeDoParceiroDoSap()
        {
            _setStartup = this.Resolve<ISetStartup>();
            // InitializeComponent sets a ServiceName of its own, so the assignment below must come
            // after it for the DefinicaoDeServico name to take effect.
            InitializeComponent();
            this.ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de Regularização de Parceiro do SAP [Completed]");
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
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de Regularização de Parceiro do SAP [INICIADO]");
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
                // The loop and the use of the 600000 argument are inside ProcessoDoServico. An
                // exception escaping it is logged here, so DoWork ends normally and
                // RunWorkerCompleted logs completion.
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico.NomeDoServico, ExecutarRegularizacao, 600000);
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
                Log.Info("Serviço de Regularização de Parceiro do SAP [PARANDO]");
                _backgroundWorker.CancelAsync();

                // Polls every 200 ms until DoWork returns, so OnStop can block for as long as the
                // running pass takes. It sleeps at least once even if the worker had already
                // stopped.
                do
                {
                    Thread.Sleep(200);
                } while (_backgroundWorker.IsBusy);
                Log.Info("Serviço de Regularização de Parceiro do SAP [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao parar o serviço", ex);
            }
            base.OnStop();
        }

        private void ExecutarRegularizacao()
        {
            // When over the limit, the call returns before touching the connection or any entity.
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }
            _setStartup.SetConnectionString(ServiceConfig.CompanyDb);

            _todasAsEntidades = this.Resolve<TaxOne.Dominio.ConfiguracoesGerais.Entidades.ITodasAsEntidades>();
            _servicoDeCamposDaRegularidade = this.Resolve<ServicoDeCriacaoDeCamposDeUsuariosDeRegularidade>();
            var entidades = _todasAsEntidades.ObterHabilitadosParaRegularizacaoDeParceiroDeNegocio();
            Log.Info($"{entidades.Count} entidades habilitadas");

            foreach (var tEntidade in entidades)
            {
                try
                {
                    Log.Info($"Iniciando entidade {tEntidade.ID}");
                    // Entities whose regularity user fields are not created yet are only logged
                    // and skipped. The check runs again on every pass.
                    if (_servicoDeCamposDaRegularidade.CamposJaForamCriados(tEntidade))
                    {
                        _setStartup.Start(tEntidade.CompanyDb, tEntidade.UserId, tEntidade.UserName, tEntidade);
                        
                        // Queried with a filter of a single empty card code; the return value is
                        // not kept.
                        this.Resolve<ITodosOsParceirosDoSapComCamposDeUsuario>().ObterPorFiltro(tEntidade,
                            new FiltroDeParceiroParaRegularidade {CardCodes = new[] {string.Empty}});

                        _servicoDeRegularidadeDoParceiroDoSap = this.Resolve<TaxOne.Infra.Regularidade.Execucoes.ServicoDeRegularidadeDoParceiroDoSap>();
                        var parceiros = _servicoDeRegularidadeDoParceiroDoSap.ObterParceirosPorPedidos(tEntidade);
                        // Only Adicionado and Modificado provider changes are passed.
                        // AtingiuConsumo goes in as a delegate that the consultation can call.
                        _servicoDeRegularidadeDoParceiroDoSap.ConsulteOsProvedoresCasoNecessario(tEntidade, parceiros,
                            new[] { TaxOne.Dominio.Regularidade.Enums.TipoDeModificacaoDoProvedorEnum.Adicionado, TaxOne.Dominio.Regularidade.Enums.TipoDeModificacaoDoProvedorEnum.Modificado },
                            AtingiuConsumo);

                        if (AtingiuConsumo())
                        {
                            Log.DebugFormat("Aguardando análise do Consumo de Memória");
                            // This return ends the whole pass, not just this entity, so the
                            // remaining entities wait for a later pass.
                            return;
                        }
                        Log.Info($"Entidade {tEntidade.ID} finalizada");
                    }
                    else
                    {
                        Log.Info($"Entidade {tEntidade.ID} não executou a criação dos campos de usuario");
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged per entity, and the loop goes on to the next one.
                    Log.Fatal($"Erro ao executar o consulta para entidade {tEntidade.ID}", ex);
                }
            }
        }

        private bool AtingiuConsumo()
        {
            // Refreshes the stored figure before reading it. Example: with LimiteDeConsumo 500, a
            // reading of 501 returns true and a reading of 500 returns false, because the test is
            // strictly greater.
            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);
            var memoria = ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico);
            return memoria > Convert.ToInt64(ServiceConfig.LimiteDeConsumo);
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
            this.ServiceName = "ServicoDeRegularidadeDoParceiroDoSap";
        }
    }
}
