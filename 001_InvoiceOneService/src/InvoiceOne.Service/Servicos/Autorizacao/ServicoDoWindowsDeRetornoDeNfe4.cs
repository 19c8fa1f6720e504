/*
 * Runs as a Windows service that polls NF-e authorization queue 04 for documents awaiting a SEFAZ
 * return, reads each return, and then generates the document's files when it is flagged for that.
 * OnStart hands the work to a BackgroundWorker, whose DoWork passes ExecutarEnvioDeNota to
 * ProcessoDoServico.ExecutarInfinitamente; OnStop cancels the worker and blocks until it is idle.
 * Each pass first checks the service's resource consumption. It then fetches the documents either
 * from ProcessService or from the balancing helper, depending on ServiceConfig.BalancearEnvio. For
 * each document the SEFAZ return step runs before the file step, with GetByKey called between
 * them.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos.Autorizacao
{
    /// <summary>
    ///     Executa o retorno da nf-e.
    /// </summary>
    partial class ServicoDoWindowsDeRetornoDeNfe4 : ServiceBase
    {
        private static readonly ILog Log = LogFactory.GetLog(nameof(ServicoDoWindowsDeRetornoDeNfe4));
        /// <summary>
        /// Runs the polling loop off the service control thread. OnStop requests cancellation
        /// through it, and ExecutarEnvioDeNota checks that request for each document.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker;
        private readonly ServicoDeValidacaoDeComunicacaoSefaz _servicoDeValidacao;

        /// <summary>
        ///     Informações sobre o serviço.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "TaxPlusNfeReturnFila4",
            ClasseDoServico = typeof(ServicoDoWindowsDeRetornoDeNfe4),
            Commando = "--return4_nfe",
            NomeDeExibicao = "TaxPlus NF-e [Retorno de Notas - 04]",
            NomeDeUsuario = "Retorno de Notas - Fila 04",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico,
            ServicoDeAutorizacao = true
        };

        /// <summary>
        ///     Responsável em processar sefaz.
        /// </summary>
        private readonly ProcessService _processService;

        /// <summary>
        ///     Fabric retorna serviço sefaz.
        /// </summary>
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos;

        /// <summary>
        ///     Responsável em obter dados de configuração.
        /// </summary>
        private readonly SettingService _settingService;

        /// <summary>
        ///     Serviço auxiliar do processo.
        /// </summary>
        private readonly ServicoAuxiliarDoProcesso _servicoAuxiliar;

        /// <summary>
        ///     Última execução do processo.
        /// </summary>
        private DateTime _ultimaExecucao;

        /// <summary>
        ///     Status de Retorno.
        /// </summary>
        public ProcessStatusEnum[] StatusDeRetorno;

        /// <summary>
        /// Creates each collaborator once per service instance and wires the worker events; nothing
        /// runs until OnStart calls RunWorkerAsync. ServiceName takes
        /// DefinicaoDeServico.NomeDoServico, the same name AtingiuConsumo uses to look up
        /// consumption.
        /// </summary>
        public ServicoDoWindowsDeRetornoDeNfe4()
        {
            InitializeComponent();
            ServiceName = DefinicaoDeServico.NomeDoServico;
            // WorkerSupportsCancellation must stay true, because BackgroundWorker.CancelAsync in
            // OnStop throws InvalidOperationException otherwise.
            _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _servicoDeValidacao = new ServicoDeValidacaoDeComunicacaoSefaz();
            _processService = new ProcessService();
            _fabricaDeServicos = new FabricaDeServicosDaSefaz();
            _settingService = new SettingService();
            _servicoAuxiliar = new ServicoAuxiliarDoProcesso();
            // StatusDeRetorno is used twice: as the status filter when fetching documents, and
            // again per document, so only documents in AwaintingReturn get a SEFAZ query.
            StatusDeRetorno = new[] { ProcessStatusEnum.AwaintingReturn };
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        /// <summary>
        ///     Evento acionado quando o processo do Worker é completado/finalizado
        /// </summary>
        private void _backgroundWorker_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            // Raised after DoWork returns, which happens once ExecutarInfinitamente returns or
            // throws. DoWork catches its own exceptions, so this handler only logs completion.
            try
            {
                Log.Info("Serviço de retorno de notas 04 [Completed]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao finalizar", ex);
            }
        }

        /// <summary>
        ///     Método que inicia o processo do serviço.
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            // RunWorkerAsync returns at once and the loop runs on a thread-pool thread, so OnStart
            // does not block. If the worker is already busy, RunWorkerAsync throws
            // InvalidOperationException, which is logged here, and base.OnStart still runs.
            try
            {
                Log.Info("Serviço de retorno de notas 04 [INICIANDO]");

                //Executa processo assincrono
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de retorno de notas 04 [INICIADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao iniciar serviço", ex);
            }

            base.OnStart(args);
        }

        /// <summary>
        ///     Método que finaliza o processo do serviço.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                Log.Info("Serviço de retorno de notas 04 [PARANDO]");

                //Cancela o processo
                _backgroundWorker.CancelAsync();

                //Aguarda terminar o processo de envio caso esteja sendo processado
                do
                {
                    // The do-while sleeps 200 ms before its first IsBusy check and then polls
                    // every 200 ms. OnStop therefore blocks until the current document and
                    // ExecutarInfinitamente have returned, with no time limit on the wait.
                    System.Threading.Thread.Sleep(200);
                } while (_backgroundWorker.IsBusy);

                Log.Info("Serviço de retorno de notas 04 [PARADO]");
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao iniciar serviço", ex);
            }

            base.OnStop();
        }

        /// <summary>
        ///     Executar o processo do serviço.
        /// </summary>
        private void _backgroundWorker_DoWork(Object sender, DoWorkEventArgs e)
        {
            // Exceptions escaping the loop are caught and logged as fatal, so the worker ends
            // normally and RunWorkerCompleted still fires. Nothing in this class starts the loop
            // again afterwards.
            try
            {
                //Executa a função em loop
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico, ExecutarEnvioDeNota);
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao executar os processos", ex);
            }
        }

        /// <summary>
        ///     Obtê processos e executa o retorno.
        /// </summary>
        private void ExecutarEnvioDeNota()
        {
            // The consumption check runs first. When consumption is over the limit, the pass
            // returns without fetching documents and without updating UltimaExecucao.
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            // With BalancearEnvio false, documents come from ProcessService keyed by the queue
            // enum; otherwise the balancing helper is asked with the queue's integer value. Both
            // calls receive StatusDeRetorno as the status filter.
            var documentos =
                Service.Configuration.ServiceConfig.BalancearEnvio == false
                    ? _processService.ObterRetornoPorFilas(FilaDeAutorizacaoNfeEnum.Fila04, StatusDeRetorno)
                    : _servicoAuxiliar.ObterDocumentosDeRetorno(FilaDeAutorizacaoNfeEnum.Fila04.To<int>(), StatusDeRetorno);

            // A null result ends the pass early and leaves UltimaExecucao unchanged. An empty list
            // instead passes through the loop to the final GC call and the timestamp update.
            if (documentos == null)
            {
                return;
            }

            if (documentos.Count != 0)
            {
                Log.DebugFormat("Quantidade de notas à consultar [{0}].", documentos.Count);
                
            }

            // Necessário ser foreach fixo, pois durante as leituras dos retornos dos XMLs é inserido novos documentos para consultar (eventos e consulta de notas em lote)
            foreach (var doc in documentos)
            {
                // Cancellation is checked before each document, so a stop request lets the current
                // document finish both its return and file steps before the loop ends.
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Parado retorno por que há um cancelamento.");
                    break;
                }

                #region .Processar retorno .

                // Documents whose status is not in StatusDeRetorno skip the SEFAZ query but still
                // reach the file-generation block below.
                try
                {
                    //verifica se deve verificar com base no status atual
                    if (StatusDeRetorno.Contains(doc.StatusIdEnum))
                    {
                        Log.DebugFormat($"Verificando retorno da nota na SEFAZ ... Lote [{doc.BatchId}]");

                        //Obtêm configurações do documento
                        var empresaConfiguracao = _settingService.GetSettingByCompanyId(doc.CompanyId);
                        // EnvioViaServico is set to true only on the settings object used for the
                        // return read; the file block fetches its settings again and sets the flag
                        // to false.
                        empresaConfiguracao.EnvioViaServico = true;

                        //Verifica se o documento não excedeu o valor máximo de tentativas de comunicação com a sefaz
                        if (!_servicoDeValidacao.DentroDoLimiteDeTentativasDeComunicacao(doc, empresaConfiguracao, InteracaoSefazEnum.RetornoAutorizacao))
                        {
                            Log.DebugFormat($"Documento [{doc.KeyNfe}] atingiu o limite máximo de {empresaConfiguracao.InteracaoSefaz} tentativas de comunicação com a SEFAZ.");
                            // continue skips the rest of this document, including file generation,
                            // even if GerarArquivos or RecriarDanfe is set.
                            continue;
                        }

                        // The factory picks the SEFAZ communication service from the company
                        // settings, and LeiaORetornoDaSefaz takes the batch id. The newest history
                        // entry for that batch is then logged as the outcome.
                        _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(empresaConfiguracao).LeiaORetornoDaSefaz(doc.BatchId, empresaConfiguracao);
                        var historico = ObterUltimoHistoricoDoProcesso(doc.BatchId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        Log.DebugFormat($"Mensagem retornada ... [{historico.Hist}] Lote [{doc.BatchId}]");
                        // GetByKey is called before the file flags are tested below, so those
                        // checks see whatever it loads into doc after the return was read.
                        doc.GetByKey();
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged per batch and swallowed, so the file step and the
                    // remaining documents still run.
                    Log.Error($"Houve um erro ao tentar processar Retorno do Lote {doc.BatchId}", ex);
                }
                #endregion

                #region .Gerar PDF / Email .

                // This block runs for any listed document whose GerarArquivos or RecriarDanfe flag
                // is set, whether or not its return was read in this pass.
                if (doc.GerarArquivos || doc.RecriarDanfe)
                {
                    // This second cancellation check means that a stop request arriving during the
                    // return read leaves file generation undone for this document and all later
                    // ones.
                    if (_backgroundWorker.CancellationPending)
                    {
                        Log.Debug("Parada geração dos arquivos por que há um cancelamento.");
                        break;
                    }

                    try
                    {
                        Log.DebugFormat($"Gerando arquivos do Lote [{doc.BatchId}]");

                        //Obtêm configurações do documento
                        var empresaConfiguracao = _settingService.GetSettingByCompanyId(doc.CompanyId);
                        empresaConfiguracao.EnvioViaServico = false;

                        _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(empresaConfiguracao).ProcessarArquivosDeRetorno(doc, empresaConfiguracao);
                        var historico = ObterUltimoHistoricoDoProcesso(doc.BatchId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        Log.DebugFormat($"Mensagem retornada ... [{historico.Hist}] Lote [{doc.BatchId}]");

                        // GetByKey comes before the flag reset, so Update writes the cleared flags
                        // on top of whatever GetByKey loaded after ProcessarArquivosDeRetorno ran.
                        doc.GetByKey();

                        // Clearing both flags and saving with Update keeps the next pass from
                        // generating the files again. If any step above throws, the flags are not
                        // cleared here.
                        doc.GerarArquivos = false;
                        doc.RecriarDanfe = false;
                        doc.Update();
                    }
                    catch (Exception ex)
                    {
                        Log.Error($"Houve um erro ao tentar processar os arquivos do Lote {doc.BatchId}", ex);
                    }
                }
                #endregion
            }

            //Forca a limpeza de memória
            GC.Collect(0);
            // UltimaExecucao on the shared static definition is stamped with local time only when
            // a pass gets this far, which includes passes with an empty list.
            DefinicaoDeServico.UltimaExecucao = DateTime.Now;
        }

        /// <summary>
        /// Obtém o último histórico do processo.
        /// </summary>
        public ProcessHist ObterUltimoHistoricoDoProcesso(string batch)
        {
            // Filters ProcessHist rows by BatchId, sorts them ascending by DateAdd and takes the
            // last one, which is the newest. OrderBy is stable, so among entries with equal
            // DateAdd, the one GetAll returned last wins. For example, entries added at 10:00 and
            // 10:05 yield the 10:05 entry.
            var hist = DBInvOne.GetAll<ProcessHist>(new System.Collections.Generic.KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, batch))
                                            .OrderBy(c => c.DateAdd)
                                            .LastOrDefault();

            // When the batch has no history, a placeholder is returned instead of null, so callers
            // read Hist without a null check.
            if (hist is null)
            {
                hist = new ProcessHist
                {
                    Hist = "Não existe histórico",
                    ProtocolNumber = string.Empty
                };
            }

            return hist;
        }

        /// <summary>
        /// Verificar se o serviço atingiu os níveis de recursos entipulados na configuração
        /// </summary>
        private static bool AtingiuConsumo()
        {
            // The comparison is strictly greater than: with a limit of 500, a consumption of 500
            // keeps processing and 501 pauses the pass.
            var limiteDeConsumo = Convert.ToInt64(Service.Configuration.ServiceConfig.LimiteDeConsumo);
            // The consumption for this service name is updated before it is read, and the
            // comparison uses the value read afterwards.
            ProcessoDoServico.AtualizarConsumoDoServico(DefinicaoDeServico.NomeDoServico);
            return ProcessoDoServico.ObterConsumoDoServico(DefinicaoDeServico.NomeDoServico) > limiteDeConsumo;
        }
    }
}
