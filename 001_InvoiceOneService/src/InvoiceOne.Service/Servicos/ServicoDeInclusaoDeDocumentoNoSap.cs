/*
 * Windows service that repeatedly picks received documents marked for inclusion in SAP and pushes
 * each one through an inclusion routine inside its own transaction. OnStart starts a background
 * worker, and the worker hands ExecutarEnvioDeNota to ProcessoDoServico.ExecutarInfinitamente.
 * Each pass first checks the configured interval and a memory limit, then handles DataFound
 * documents and then DocReceivedApi documents. Candidate ids come from ObterPorStatus, which is
 * limited to the companies that ObterEntidadesConfiguradas returns. OnStop asks the worker to
 * cancel and blocks until it stops; the pass checks for cancellation between documents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using InvoiceOne.DI;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.Service.Configuration;
using Nampula.DI;
using TaxOne.DI.Sbo;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service.Servicos
{
    internal class ServicoDeInclusaoDeDocumentoNoSap : ServiceBase
    {
        #region PROPRIEDADES

        /// <summary>
        /// Time the last full pass ended; it starts at DateTime.MinValue. Passes that return early,
        /// whether because of the interval or the memory limit, leave it unchanged, so the next
        /// tick tries again.
        /// </summary>
        private DateTime _ultimaExecucao;

        private static readonly ILog Log = LogFactory.GetLog("ServicoDeInclusaoDeDocumentoNoSap");

        /// <summary>
        /// Its NomeDoServico is used as ServiceName, as the key for the worker loop and as the key
        /// for memory tracking. The service declares a dependency on the monitor service.
        /// </summary>
        public static readonly DefinicaoDeServico DefinicaoDeServico = new DefinicaoDeServico
        {
            NomeDoServico = "InvoiceOneDfeIncluirDocSap",
            ClasseDoServico = typeof(ServicoDeInclusaoDeDocumentoNoSap),
            Commando = "--incl_nfe_cte",
            NomeDeExibicao = "InvoiceOne DF-e [Serviço de Inclusão no SAP]",
            ServicoDependencia = InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico
        };

        #endregion

        #region Fields

        private IContainer components;
        private readonly DocReceivedStatusEnum[] _statusDeInclusaoNoSap = { DocReceivedStatusEnum.DataFound, DocReceivedStatusEnum.DocReceivedApi };
        /// <summary>
        /// WorkerSupportsCancellation must be true, or the CancelAsync call in OnStop throws
        /// instead of setting CancellationPending.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
        private readonly ServicoDistribuicaoDfeNfe _servicoDistribuicao = new ServicoDistribuicaoDfeNfe();
        private readonly ServicoDeRecebimento _servicoDeRecebimento = new ServicoDeRecebimento();

        #endregion

        #region Construtores

        public ServicoDeInclusaoDeDocumentoNoSap()
        {
            // InitializeComponent sets ServiceName to the class name, so the next line has to come
            // after it to overwrite that with the defined name.
            InitializeComponent();
            this.ServiceName = DefinicaoDeServico.NomeDoServico;
            _backgroundWorker.DoWork += BackgroundWorkerDoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }
        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Log.Info("Serviço de inclusão de documento no SAP [Completed]");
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
                Log.Info("Serviço de inclusão de documento no SAP [INICIANDO]");
                // RunWorkerAsync returns at once and DoWork runs on a thread-pool thread, so
                // OnStart does not block while the loop runs.
                _backgroundWorker.RunWorkerAsync();
                Log.Info("Serviço de inclusão de documento no SAP [INICIADO]");
            }
            catch (Exception exception)
            {
                Log.Fatal("Erro ao iniciar serviço", exception);
            }
            base.OnStart(args);
        }
        private void BackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Exceptions that escape the loop are logged here. Once DoWork ends,
                // RunWorkerCompleted logs completion.
                ProcessoDoServico.ExecutarInfinitamente(_backgroundWorker, DefinicaoDeServico.NomeDoServico, ExecutarEnvioDeNota);
            }
            catch (Exception exception)
            {
                Log.Fatal("Erro ao executar os processos", exception);
            }
        }
        protected override void OnStop()
        {
            try
            {
                Log.Info("Serviço de inclusão de documento no SAP [PARANDO]");
                _backgroundWorker.CancelAsync();
                // Polls every 200 ms until DoWork returns. A document that is already being
                // included runs to the end and commits before the loop sees the cancellation, so
                // OnStop can wait that long.
                do
                {
                    Thread.Sleep(200);
                }
                while (_backgroundWorker.IsBusy);
                Log.Info("Serviço de inclusão de documento no SAP [PARADO]");
            }
            catch (Exception exception)
            {
                Log.Fatal("Erro ao parar o serviço", exception);
            }
            base.OnStop();
        }

        #endregion

        #region METODOS

        private void ExecutarEnvioDeNota()
        {
            // Skips the pass until the configured interval has passed since _ultimaExecucao.
            if (!InvoiceOneServiceMonitor.EhHoraDeExecutar(ServiceConfig.TempoExecucaoServico, _ultimaExecucao)) return;

            // When usage is over the limit, the whole pass is skipped and _ultimaExecucao is not
            // updated, so usage is checked again on the next tick.
            if (AtingiuConsumo())
            {
                Log.DebugFormat("Aguardando análise do Consumo de Memória");
                return;
            }

            // DataFound documents go straight to TenteIncluirNoSap. DocReceivedApi documents go
            // through the routing method below, which picks a routine based on the XML type.
            ExecutarEnvioDeNota(DocReceivedStatusEnum.DataFound, _servicoDistribuicao.TenteIncluirNoSap);
            ExecutarEnvioDeNota(DocReceivedStatusEnum.DocReceivedApi, TenteIncluirNoSapRecebidoPelaApi);

            // Collects generation 0 only, and then records the end of the pass.
            GC.Collect(0);
            _ultimaExecucao = DateTime.Now;
        }
        private void ExecutarEnvioDeNota(DocReceivedStatusEnum status, Action<int> tenteIncluirNoSap)
        {
            var idDocsParaInclusaoNoSap = ObterPorStatus(status);
            if (idDocsParaInclusaoNoSap == null || !idDocsParaInclusaoNoSap.Any())
            {
                // The interpolation inserts the constant 0, so the log reads "[0]".
                Log.Debug($"Quantidade de Novos Docs [{0}]");
                return;
            }

            Log.Debug($"Quantidade de Novos Docs [{idDocsParaInclusaoNoSap.Count}]");

            foreach (var idDoc in idDocsParaInclusaoNoSap)
            {
                // Cancellation is checked before each document, so a stop request takes effect
                // between documents, never in the middle of one.
                if (_backgroundWorker.CancellationPending)
                {
                    Log.Debug("Serviço de inclusão parado por que há um cancelamento.");
                    return;
                }
                using (var trans = new ConnTrans())
                {
                    try
                    {
                        Log.DebugFormat($"Inserindo Documento [{idDoc}] No SAP.");
                        tenteIncluirNoSap(idDoc);
                    }
                    catch (Exception exception)
                    {
                        Log.Error($"Houve um erro ao tentar inserir o documento [{idDoc}] no SAP.", exception);
                        // sem o Commit, o using desfaz o que a inclusão gravou antes do erro
                        continue;
                    }
                    // Reached only when the inclusion returns without throwing. A failing document
                    // is logged and skipped, and the remaining documents are still processed.
                    trans.Commit();
                }
            }
        }
        // O documento recebido pela API vai ao SAP pela inclusão da API (que não pede a inclusão após a ciência); a NFS-e, pela da NFS-e.
        private void TenteIncluirNoSapRecebidoPelaApi(int idDoc)
        {
            // Loads the record by id again so its XML type can decide the route.
            if (DBInvOne.GetByKey<DocReceived>(idDoc).XmlTypeEnum == XmlTypeEnum.NfSe)
                _servicoDistribuicao.TenteIncluirNoSap(idDoc);
            else
                _servicoDistribuicao.TenteIncluirNoSapApi(idDoc);
        }
        /// <summary>
        /// Returns ids of DocReceived rows where IncludeDocument is true, CompanyId is among the
        /// configured entities and StatusId is one of the given statuses, converted to int. If no
        /// entity is configured, it returns an empty list without querying.
        /// </summary>
        public List<int> ObterPorStatus(params DocReceivedStatusEnum[] pStatus)
        {


            var entidades = ObterEntidadesConfiguradas().Select(c => c.EntityId).ToArray();
            if (!entidades.Any()) return new List<int>();


            var dt = DBInvOne.CreateObject<DocReceived>();
            var consulta = new TableQuery(dt, false, "T0");
            consulta.Fields.Add(new TableAdapterField(dt.Collumns[DocReceived.FieldsName.Id]));

            var status = pStatus.Select(x => x.To<int>()).ToArray();
            consulta.Where.Add(new QueryParam(dt.Collumns[DocReceived.FieldsName.IncludeDocument], true));
            consulta.Where.Add(new QueryParam(dt.Collumns[DocReceived.FieldsName.CompanyId], eCondition.In, entidades));
            consulta.Where.Add(new QueryParam(dt.Collumns[DocReceived.FieldsName.StatusId], eCondition.In, status));

            var dadosObtidos = dt.GetData(consulta);

            // Each result row carries only the Id field, and these are collected into the list.
            return dadosObtidos.AsEnumerable().Select(x => x.Field<int>(DocReceived.FieldsName.Id)).ToList();
        }
        /// <summary>
        /// Keeps each setting that has at least one of four flags on: SEFAZ, SEFAZ CT-e, inclusion
        /// after API receipt, or inclusion after NFS-e integration. Because of the else-if chain, a
        /// setting with several flags on is added only once.
        /// </summary>
        public List<ReceiptSetting> ObterEntidadesConfiguradas()
        {
            var retorno = new List<ReceiptSetting>();

            var confs = DBInvOne.GetAll<ReceiptSetting>().ToList();
            if (!confs.Any()) return retorno;

            foreach (var configuracao in confs)
            {
                if (configuracao.SefazEnabled)
                    retorno.Add(configuracao);
                else if (configuracao.SefazCteEnabled)
                    retorno.Add(configuracao);
                else if (configuracao.IncluirNoSapAposRecebimentoApi)
                    retorno.Add(configuracao);
                else if (configuracao.IncluirNoSapAposIntegracaoNfse)
                    retorno.Add(configuracao);
            }

            return retorno;
        }

        /// <summary>
        /// Converts the configured limit to Int64, refreshes the recorded usage for this service
        /// name, then reads it back. The check is strictly greater-than, so a usage of 500 against
        /// a limit of 500 does not count as reached.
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

        /// <summary>
        /// Disposes the container created in InitializeComponent, but only on an explicit dispose.
        /// </summary>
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
            this.ServiceName = "ServicoDeInclusaoDeDocumentoNoSap";
        }

        #endregion
    }
}
