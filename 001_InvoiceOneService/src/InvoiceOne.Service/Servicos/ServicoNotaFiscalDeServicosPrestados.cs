/*
 * Runs as a Windows service that queries NFS-e for services rendered, for each receipt setting
 * with NFS-e output and the services-rendered query both enabled. OnStart launches a
 * BackgroundWorker whose DoWork passes IniciarConsultaNaPrefeitura to
 * ProcessoDoServico.ExecutarInfinitamente. Each pass checks the execution interval and memory use,
 * then loads the settings. For each setting it derives the number after UltimoNumeroConsultado and
 * asks ServicoDeNotasFiscaisPrestadas for a range of 51 numbers. Per-entity exceptions are
 * collected and logged together at the end, and OnStop cancels the worker and waits until it is
 * idle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using InvoiceOne.DI;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Importers.NfseWeb;
using InvoiceOne.DI.Importers.NfseWeb.Infra;
using InvoiceOne.Service.Configuration;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDoWindowsDeServicosPrestados : ServiceBase
    {
        #region PROPRIEDADES

        /// <summary>
        /// Stamped when a pass ends or finds no settings. Until then it is DateTime.MinValue, which
        /// EhHoraDeExecutar compares against.
        /// </summary>
        private DateTime _ultimaExecucao;

        private static readonly ILog Log = LogFactory.GetLog("ServicoDoWindowsDeServicosPrestados");

        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "InvoiceOneServicosPrestados",
            ClasseDoServico = typeof(ServicoDoWindowsDeServicosPrestados),
            Commando = "--nfse_servprestados",
            NomeDeExibicao = "InvoiceOne [Serviços Prestados]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        #endregion

        #region Fields

        private IContainer components;
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
        private readonly ServicoDeNotasFiscaisPrestadas _servicosPrestados = new ServicoDeNotasFiscaisPrestadas();

        #endregion

        #region Construtores

        public ServicoDoWindowsDeServicosPrestados()
        {
            InitializeComponent();
            // Set after InitializeComponent so the registered name overrides the one assigned
            // there.
            this.ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }
        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de Nota Fiscal de Serviços Prestados [Completed]");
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
                Log.Info("Serviço de Nota Fiscal de Serviços Prestados [INICIANDO]");
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de Nota Fiscal de Serviços Prestados [INICIADO]");
            }
            catch (Exception exception)
            {
                Log.Fatal("Erro ao iniciar serviço", exception);
            }
            base.OnStart(args);
        }
        protected override void OnStop()
        {
            try
            {
                Log.Info("Serviço de Nota Fiscal de Serviços Prestados [PARANDO]");
                // Sets CancellationPending, which the settings loop checks between entities. The
                // polling loop then blocks OnStop until the current query finishes and the worker
                // is idle.
                _backgroundWorker.CancelAsync();
                do
                {
                    Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);
                Log.Info("Serviço de Nota Fiscal de Serviços Prestados [PARADO]");
            }
            catch (Exception exception)
            {
                Log.Fatal("Erro ao iniciar serviço", exception);
            }
            base.OnStop();
        }
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico.NomeDoServico, IniciarConsultaNaPrefeitura);
            }
            catch (Exception exception)
            {
                Log.Fatal("Erro ao executar os processos", exception);
            }
        }

        #endregion

        #region METODOS

        private void IniciarConsultaNaPrefeitura()
        {
            // An early return here, or for the memory limit below, does not stamp _ultimaExecucao,
            // so both checks repeat on the next call.
            if (!InvoiceOneServiceMonitor.EhHoraDeExecutar(ServiceConfig.TempoExecucaoServico, _ultimaExecucao)) return;

            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            // Only settings with both DocNfseOutputEnabled and HabilitarConsultaSevPrestados set
            // to true are loaded.
            var configuracoes = DBInvOne.GetAll<ReceiptSetting>(new KeyValuePair<string, object>(ReceiptSetting.FieldsName.DocNfseOutputEnabled, true),
                                                                       new KeyValuePair<string, object>(ReceiptSetting.FieldsName.HabilitarConsultaSevPrestados, true));

            // With no settings the time is still stamped, so the next check waits a full interval.
            if (!configuracoes.Any())
            {
                Log.InfoFormat("Não existe entidade configrada para consulta de serviços prestados.");
                GC.Collect(0);
                _ultimaExecucao = DateTime.Now;
                return;
            }

            var erros = new List<Exception>();
            foreach (var configuracao in configuracoes)
            {
                // Uses break rather than return so the collected errors are still logged and the
                // time is stamped.
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parada consulta por que há um cancelamento de execução de serviços.");
                    break;
                }

                try
                {
                    // A null or empty last number, or one that converts to zero, yields 0 and
                    // skips the entity.
                    var numeroNfseObtido = ObterNumeroNfse(configuracao.UltimoNumeroConsultado).To<long>();

                    if (numeroNfseObtido == 0)
                    {
                        Log.Debug("Último número consultado não foi informado.");
                        continue;
                    }

                    // If less than an hour has passed since the last NFS-e date, or reading that
                    // date fails, this entity is skipped for this pass.
                    if (AguardarTempoPorDocNaoEncontrado(configuracao.DataDoUltimoDocNfse))
                    {
                        if (configuracao.InformarLogDfe)
                            Log.Debug("Aguardando tempo limite de consulta para NFS-e na Prefeitura.\nDevido ao retorno: [Código: L40 Menssagem: Número inicial da faixa de NFS-e's não foi encontrado.]");
                        continue;
                    }

                    // Queries start one past the last number already consulted.
                    var parametosConsulta = ObterParametrosDeConsulta(configuracao, numeroNfseObtido + 1);

                    var retorno = _servicosPrestados.ConsultarDocumentos(parametosConsulta);

                    if (retorno.Erro)
                    {
                        Log.Error("Erro ao consultar data para consulta! Erro: " + retorno.Menssagem);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from any step, including building the parameters, are kept so the
                    // remaining entities are still queried.
                    erros.Add(e);
                }
            }

            Log.InfoFormat("Consulta finalizada");

            if (erros.Any())
            {
                GC.Collect(0);
                _ultimaExecucao = DateTime.Now;
                string erro = string.Empty;

                // Each message gets a trailing newline, and all are logged as one error entry.
                foreach (var exception in erros)
                {
                    erro += exception.Message + "\n";
                }

                Log.Error("Erro: " + erro);
            }

            GC.Collect(0);
            _ultimaExecucao = DateTime.Now;
        }
        /// <summary>
        /// True while under 60 minutes have passed since the date, including future dates, which
        /// give a negative span. An exception is logged and returns true, holding the entity back.
        /// </summary>
        private bool AguardarTempoPorDocNaoEncontrado(DateTime dataDoUltimoDocumento)
        {
            try
            {
                var dataAtual = DateTime.Now;
                var tempo = dataAtual.Subtract(dataDoUltimoDocumento);

                return tempo.TotalMinutes < 60;
            }
            catch (Exception e)
            {
                Log.Error("Erro ao consultar data para consulta! Erro: " + e.Message);
                return true;
            }
        }
        /// <summary>
        /// Loads the entity, its county and its certificate data, then builds the query range. The
        /// first four characters of UltimoNumeroConsultado become the prefix, so a stored value
        /// shorter than four characters throws here and is collected by the caller.
        /// </summary>
        private ParametosDeConsultaNfsp ObterParametrosDeConsulta(ReceiptSetting configuracao, long proximoNumero)
        {
            var entidadeConfigurada = TaxOne.DI.DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(configuracao.EntityId);
            var prefeitura = Nampula.DI.B1.Helpers.B1Helper.GetCounty(entidadeConfigurada.Municipio, entidadeConfigurada.CompanyDb);
            var dadosDoCertificado = _servicosPrestados.ObterDadosDoCertificado(entidadeConfigurada.ID);

            var ano = configuracao.UltimoNumeroConsultado.Remove(4);

            // The number is padded on the left with zeros to 11 digits; longer numbers are not
            // cut. Example: prefix 2024 and proximoNumero 124 give 202400000000124, and the final
            // number is 202400000000174, a span of 51 numbers inclusive.
            var numeroInicial = ano + $"{proximoNumero}".PadLeft(11, '0');

            var numeroFinal = ano + $"{proximoNumero + 50}".PadLeft(11, '0');

            return new ParametosDeConsultaNfsp
            {
                EntidadeId = entidadeConfigurada.ID,
                Entidade = entidadeConfigurada,
                Configuracoes = configuracao,
                CodigoIbge = prefeitura.IbgeCode.To<int>(),
                Certificado = dadosDoCertificado.Certificado,
                NumeroInicial = numeroInicial,
                NumeroFinal = numeroFinal,
                DeveAtualizarNumero = true
            };
        }
        /// <summary>
        /// Returns "0" for null or empty input. Otherwise it takes what BeforeIndexOrEmpty(4)
        /// returns and strips leading zeros.
        /// </summary>
        private string ObterNumeroNfse(string numeroNota)
        {
            if (string.IsNullOrEmpty(numeroNota)) return "0";

            var nTemp = numeroNota.BeforeIndexOrEmpty(4);
            var regex = new Regex(@"^0+(\d+)$");
            // The pattern needs at least one digit after the zeros, so 000123 becomes 123 and 0000
            // becomes 0. Text with any non-digit character is returned unchanged.
            nTemp = regex.Replace(nTemp, "$1");
            return nTemp;
        }
        /// <summary>
        /// Refreshes this service's recorded consumption, then reports the limit as reached only
        /// when consumption is strictly greater than the configured limit.
        /// </summary>
        private static bool AtingiuConsumo()
        {
            var limiteConsumoDeMemoria = Convert.ToInt64(ServiceConfig.LimiteDeConsumo);

            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);

            var consumoAtual = ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico);

            return consumoAtual > limiteConsumoDeMemoria;
        }

        #endregion

        #region Dispose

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
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "ServicoDoWindowsDeServicosPrestados";
        }

        #endregion
    }
}
