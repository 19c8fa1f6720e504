/*
 * Polls the SEFAZ extension query for each event of a batch, one event at a time, on a
 * BackgroundWorker supplied by the caller. IniciarConsultaProrrogacaoLote stores the event list in
 * _eventos and checks that the first event's company has a SettingCompany row. It then hands each
 * event to EnviarParaSefaz, which repeats the query about once a second until the event's
 * StatusEnum reaches a final value or cancellation is requested. AnuncieProgressso reports every
 * step through the worker, using the event's position in _eventos, so _eventos must be set before
 * the first report.
 */
namespace InvoiceOne.UI.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;

    using InvoiceOne.DI;
    using InvoiceOne.DI.ApiRest;
    using InvoiceOne.DI.Events;
    using InvoiceOne.DI.Processes;
    using InvoiceOne.DI.Settings;

    using Nampula.DI;

    /// <summary>
    ///     Controlador do processamento
    /// </summary>
    public class ServicoDeConsultaProrrogacao
    {
        #region Members

        /// <summary>
        /// One instance serves every event of the batch, and each query through it runs inside its
        /// own transaction.
        /// </summary>
        private readonly ServicoDeComunicacaoDaSefazWebService _servicoDeComunicacaoSefazWebService = new ServicoDeComunicacaoDaSefazWebService();

        /// <summary>
        ///     Worker do background process
        /// </summary>
        private readonly BackgroundWorker _controleDeEnvioManualWorker;

        /// <summary>
        ///     Eventos
        /// </summary>
        private List<EventProcessNfe> _eventos = new List<EventProcessNfe>();

        #endregion

        #region Constructors

        /// <summary>
        /// The worker is not started here; only its CancellationPending flag and ReportProgress are
        /// used, and ReportProgress throws InvalidOperationException unless WorkerReportsProgress
        /// is enabled on it.
        /// </summary>
        public ServicoDeConsultaProrrogacao(BackgroundWorker backgroundWorker)
        {
            this._controleDeEnvioManualWorker = backgroundWorker;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Inicio do envio para SEFAZ
        /// </summary>
        /// <param name="events">
        ///     The events.
        /// </param>
        public void IniciarConsultaProrrogacaoLote(List<EventProcessNfe> events)
        {
            try
            {
                // A cancel requested before the batch starts ends the call without any report.
                if (this._controleDeEnvioManualWorker.CancellationPending)
                {
                    return;
                }

                // This must be assigned before the first AnuncieProgressso call, which looks
                // events up in this list.
                this._eventos = events;
                // An empty list makes FirstOrDefault return null, so reading CompanyId throws a
                // NullReferenceException, which is not caught here.
                int companyId = this._eventos.FirstOrDefault().CompanyId;

                this.AnuncieProgressso("Iniciando Processo...", this._eventos.FirstOrDefault());

                // The loaded setting is not used afterwards; the lookup only stops the batch with
                // an exception when the first event's company has no configuration, and only that
                // company is checked.
                var setting = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, companyId)).FirstOrDefault();
                if (setting is null)
                {
                    throw new Exception(string.Format("Não encontrado Configuração da Empresa com o código [{0}]", companyId));
                }

                // Events are handled strictly one after another, and an exception from one stops
                // the rest, since only ThreadAbortException is caught below.
                foreach (EventProcessNfe evento in events)
                {
                    this.EnviarParaSefaz(evento);
                }
            }
            catch (ThreadAbortException)
            {
                // Thread do processo foi finalizada
            }
        }

        #endregion

        #region Methods

        private void EnviarParaSefaz(EventProcessNfe evento)
        {
            try
            {
                var tentativaEnvio = 0;
                // The loop below ends only when the event's StatusEnum is one of these values.
                // This method never sets StatusEnum itself, so unless the query call changes the
                // event, it repeats until cancellation.
                ProcessStatusEnum[] statusDosEventosPossiveis = new ProcessStatusEnum[] { ProcessStatusEnum.Processed, ProcessStatusEnum.Extension_Warning, ProcessStatusEnum.Extension_Expired, ProcessStatusEnum.Extension_Processed, ProcessStatusEnum.Extension_Rejected, ProcessStatusEnum.Warning };

                this.AnuncieProgressso("... Iniciando comunicação com a SEFAZ ...", evento);

                do
                {
                    // Each pass sleeps one second, so the attempt count doubles as the approximate
                    // number of seconds shown in the message.
                    tentativaEnvio++;

                    // Cancellation is checked both before and after the query, so a cancel takes
                    // effect within one pass.
                    if (this._controleDeEnvioManualWorker.CancellationPending)
                    {
                        return;
                    }

                    this.AnuncieProgressso($"[{tentativaEnvio} Segundos] Enviando para a SEFAZ ... ", evento);

                    // Complete is reached only if ConsultaDaProrrogacao returns; a thrown
                    // exception leaves the transaction uncompleted and escapes both the loop and
                    // the batch.
                    using (TransManager trans = TransManager.GetTrans())
                    {
                        this._servicoDeComunicacaoSefazWebService.ConsultaDaProrrogacao(evento);
                        trans.Complete();
                    }

                    // This paces the polling at about one query per second.
                    Thread.Sleep(1000);

                    if (this._controleDeEnvioManualWorker.CancellationPending)
                    {
                        return;
                    }

                    this.AnuncieProgressso($"[{tentativaEnvio}] Verificando retorno da nota na SEFAZ ... ", evento);

                    this.AnuncieProgressso($"[{tentativaEnvio}] Mensagem retornada ... [] ", evento);
                }
                while (statusDosEventosPossiveis.Contains(evento.StatusEnum) is false);

            }
            catch (Exception)
            {
                throw;
            }
        }

        private void AnuncieProgressso(string mensagem, EventProcessNfe evento)
        {
            // IndexOf is 0-based, so adding 1 gives the 1-based position: for three events, the
            // second reports 2 of 3, and an event not found in _eventos reports 0. The index also
            // goes as the worker's percentProgress argument.
            var indice = this._eventos.IndexOf(evento) + 1;
            var total = this._eventos.Count;
            this._controleDeEnvioManualWorker.ReportProgress(
                indice,
                new StatusDoProgressoDeEnvio
                {
                    LoteCorrente = evento.ProcessBatchId,
                    IndiceDoLoteCorrente = indice,
                    Mensagem = mensagem,
                    TotalDeLotes = total
                });
        }
        #endregion
    }
}
