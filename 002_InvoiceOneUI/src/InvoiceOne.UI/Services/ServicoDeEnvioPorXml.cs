/*
 * Sends one NF-e XML file for a single batch to SEFAZ, then polls the batch's process status until
 * it reaches a final state, reporting each step through the BackgroundWorker. IniciarEnvioPorXml
 * reads the file and passes its text to SendManualApi. That method checks the stored status,
 * validates the XML against the batch and gets a SEFAZ communication service from the factory. It
 * then loops: emit while the status allows it, wait, read the SEFAZ return while the status is an
 * awaiting one, reload, and stop on a final status. Progress is reported against a one-element
 * list holding the batch id.
 */
namespace InvoiceOne.UI.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Xml;

    using InvoiceOne.DI;
    using InvoiceOne.DI.ApiRest;
    using InvoiceOne.DI.Processes;
    using InvoiceOne.DI.Settings;

    using TaxOne.DI.Sbo;
    using TaxOne.Tipos;

    using ProcessStatusEnum = InvoiceOne.DI.Processes.ProcessStatusEnum;

    public class ServicoDeEnvioPorXml
    {
        #region Constants and Fields

        /// <summary>
        ///     Worker do background process
        /// </summary>
        private readonly BackgroundWorker _controleDeEnvioXml;

        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();

        private readonly ProcessService _procService = new ProcessService();

        #endregion

        #region Constructors and Destructors

        public ServicoDeEnvioPorXml(BackgroundWorker controleDeEnvioXml)
        {
            this._controleDeEnvioXml = controleDeEnvioXml;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Inicio do envio para SEFAZ
        /// </summary>
        /// <param name="dadosDeEnvioXml">
        /// The dados De Envio Xml.
        /// </param>
        public void IniciarEnvioPorXml(DadosDeEnvioXml dadosDeEnvioXml)
        {
            // The file is read before SendManualApi's try block, so IO errors reach the caller
            // with their original type.
            string xml = File.ReadAllText(dadosDeEnvioXml.CaminhoXml);
            this.SendManualApi(dadosDeEnvioXml, xml);
        }

        /// <summary>
        ///     Envio manual usando API
        /// </summary>
        /// <param name="dadosDeEnvioXml">
        /// The dados De Envio Xml.
        /// </param>
        /// <param name="xml">
        ///     Xml de envio
        /// </param>
        public void SendManualApi(DadosDeEnvioXml dadosDeEnvioXml, string xml)
        {
            long process = dadosDeEnvioXml.BatchId;
            // A one-element list lets the progress helpers report this batch as index 1 of 1.
            var todosOsLotes = new List<long> { process };
            try
            {
                var tentativaEnvio = 0;
                // Only these stored statuses let an emission be attempted; the gate below rejects
                // any other status before anything is sent.
                var statusPermitidosDeRetornoBasico = new[]
                { ProcessStatusEnum.Waiting, ProcessStatusEnum.Sent_Doubt, ProcessStatusEnum.Sent_In_Doubt, ProcessStatusEnum.Processed, ProcessStatusEnum.Warning, ProcessStatusEnum.Error_DateExpired };
                // On each pass, a reloaded status in this set makes the loop read the SEFAZ
                // return.
                var statusPermitidosDeRetornoNfe = new[] { ProcessStatusEnum.Waiting_Sefaz_Return, ProcessStatusEnum.Processing_Pipeline, ProcessStatusEnum.Numbering, ProcessStatusEnum.Automatic_Cancellation, ProcessStatusEnum.Numbering, ProcessStatusEnum.Reduced_Invoice, ProcessStatusEnum.Validation, ProcessStatusEnum.Validation_Error };
                // Sent_Doubt, Processed, Warning and Error_DateExpired are also in the emission
                // set. A batch stored in one of them is emitted once and, if the status stays put,
                // the loop ends after the first pass. Waiting and Sent_In_Doubt are not final, so
                // each pass emits again while they persist.
                var statusDeFinalizacao = new[]
                {
                    ProcessStatusEnum.Canceled, ProcessStatusEnum.Automatic_Cancellation, ProcessStatusEnum.Rejected, ProcessStatusEnum.Send_Error, ProcessStatusEnum.Processed, ProcessStatusEnum.Warning,
                    ProcessStatusEnum.Cancellation_Error, ProcessStatusEnum.VoucherError, ProcessStatusEnum.Voucher, ProcessStatusEnum.Reduced_Invoice, ProcessStatusEnum.CancelRejected,
                    ProcessStatusEnum.Disabled, ProcessStatusEnum.Contingency, ProcessStatusEnum.Sent_Doubt, ProcessStatusEnum.Disabled_Error, ProcessStatusEnum.Error_DateExpired
                };

                Process process2 = this._procService.GetProcess(process);
                if (statusPermitidosDeRetornoBasico.Contains(process2.StatusIdEnum) is false)
                {
                    throw new Exception("Status da NF-e não permite envio por Xml.");
                }

                // The XML is validated before the factory and API checks, so a malformed or
                // mismatched file fails before any emission.
                this.ValidarXml(process2, xml);

                // The Setting from the input picks the service the factory returns, and the same
                // Setting is passed again to every emission and return read.
                IServicoDeComunicacaoDaSefaz sefazManual = this._fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(dadosDeEnvioXml.Setting);

                //Valida se o Envio para a API esta Habilitado para a empresa
                this._fabricaDeServicos.VerificaSeEnviarApiEstaHabilitado(process);

                // There is no attempt limit. The loop ends only on a final status, a pending
                // cancellation or an exception escaping the inner handlers.
                while (true)
                {
                    // The counter grows twice per pass, here and after the emission. The first
                    // pass shows [1] on its start messages and [2] on its return messages; the
                    // second pass shows [3] and [4].
                    tentativaEnvio++;

                    this.AnuncieProgressso($"[{tentativaEnvio}] Iniciando comunicação com a SEFAZ ...", process, todosOsLotes);

                    // process2 holds the status reloaded at the end of the previous pass, so
                    // emission repeats only while that status stays in the emission set.
                    if (statusPermitidosDeRetornoBasico.Contains(process2.StatusIdEnum))
                    {
                        try
                        {
                            this.AnuncieProgressso($"[{tentativaEnvio} Segundos] Enviando para a SEFAZ ... ", process, todosOsLotes);
                            sefazManual.EmitirNotaNaSefaz(process2, dadosDeEnvioXml.Setting, xml, ProcessStatusEnum.Waiting_Sefaz_Return);
                        }
                        catch (Exception exception)
                        {
                            // Emission errors are reported and swallowed, so the loop still waits
                            // and re-reads the status.
                            this.AnunceProgressso(exception, process, todosOsLotes);
                        }
                    }

                    tentativaEnvio++;
                    Thread.Sleep(1000);

                    // The status is reloaded after the one-second wait, so the return check uses
                    // the status as stored after the emission attempt.
                    Process currentProcess = this._procService.GetProcess(process2.BatchId);

                    // Cancellation is checked after the wait and reload but before the return is
                    // read. A pending cancel therefore stops without reading the SEFAZ return.
                    if (this._controleDeEnvioXml.CancellationPending)
                    {
                        return;
                    }

                    // Verifica se nota foi enviada na primeira tentiva e lê o retorno da mesma
                    if (statusPermitidosDeRetornoNfe.Contains(currentProcess.StatusIdEnum))
                    {

                        // The ConnTrans scope is committed whether or not reading the return
                        // failed, because the inner catch absorbs the error.
                        using (ConnTrans conn = new ConnTrans())
                        {
                            try
                            {
                                this.AnuncieProgressso($"[{tentativaEnvio}] Verificando retorno da nota na SEFAZ ... ", process, todosOsLotes);
                                sefazManual.LeiaORetornoDaSefaz(currentProcess.BatchId, dadosDeEnvioXml.Setting);
                            }
                            catch (Exception exception)
                            {
                                this.AnunceProgressso(exception, process, todosOsLotes);
                            }

                            conn.Commit();
                        }

                        // The newest history entry for the batch supplies the message shown; the
                        // lookup never returns null.
                        ProcessHist ultimoHist = this.ObterUltimoHistoricoDoProcesso(process2.BatchId.ToString(CultureInfo.InvariantCulture));
                        this.AnuncieProgressso($"[{tentativaEnvio}] Mensagem retornada ... [{ultimoHist.Hist}] ", process, todosOsLotes);
                    }

                    // The status is reloaded again after the return read. This value decides both
                    // the loop exit and whether the next pass emits.
                    process2 = this._procService.GetProcess(process2.BatchId);

                    if (statusDeFinalizacao.Contains(process2.StatusIdEnum))
                    {
                        break;
                    }

                    Thread.Sleep(1000);
                }
            }
            catch (ThreadAbortException)
            {
                // Thread do processo foi finalizada
            }
            catch (Exception ex)
            {
                // Only the message survives: setup failures such as the status gate, XML
                // validation or the API check reach the caller as a plain Exception.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// LoadXml throws on malformed text, and SendManualApi's handler rewraps that error. The
        /// XML is also rejected unless it has an enviNFe element and its first idLote matches the
        /// process's BatchId.
        /// </summary>
        private void ValidarXml(Process process, string xml)
        {
            var xmlDoc = new XmlDocument();
            // A null XmlResolver stops the document from resolving external resources such as DTDs
            // while loading.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xml);

            if (xmlDoc.GetElementsByTagName("enviNFe").Count <= 0)
            {
                throw new Exception("Arquivo informado não é um Xml de envio NF-e válido.");
            }

            // Only the first idLote element is read. A missing one yields an empty string rather
            // than null.
            var idLoteDoXml = xmlDoc.GetElementsByTagName("idLote").Item(0)?.InnerText ?? string.Empty;

            // The XML's idLote text is converted to long and back to string before it is compared
            // with the BatchId rendered as string.
            if (process.BatchId.To<string>() != idLoteDoXml.To<long>().To<string>())
            {
                throw new Exception($"Lote Id do documento [{process.BatchId}] não é o mesmo do Xml [{idLoteDoXml}].");
            }
        }

        private void AnuncieProgressso(string mensagem, long process, List<long> todosOsLotes)
        {
            // With the one-element list this always reports index 1 of 1.
            var indice = todosOsLotes.IndexOf(process) + 1;
            var total = todosOsLotes.Count;
            this._controleDeEnvioXml.ReportProgress(indice, new StatusDoProgressoDeEnvio { LoteCorrente = process, IndiceDoLoteCorrente = indice, Mensagem = mensagem, TotalDeLotes = total });
        }

        private void AnunceProgressso(Exception exception, long process, List<long> todosOsLotes)
        {
            // Without the added one, errors for this batch report index 0.
            var indice = todosOsLotes.IndexOf(process);
            var total = todosOsLotes.Count;
            this._controleDeEnvioXml.ReportProgress(indice, new StatusDoProgressoDeEnvio { LoteCorrente = process, IndiceDoLoteCorrente = indice, Mensagem = exception.Message, Excecao = exception, TotalDeLotes = total });
        }

        public ProcessHist ObterUltimoHistoricoDoProcesso(string batch)
        {
            // GetAll filters on the BatchId field. OrderBy on DateAdd is stable, so LastOrDefault
            // takes the newest entry, or the last returned among equal dates.
            ProcessHist ret = DBInvOne
                .GetAll<ProcessHist>(new KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, batch))
                .OrderBy(c => c.DateAdd)
                .LastOrDefault();

            // With no history, a placeholder with a fixed text and an empty protocol number is
            // returned, so callers can read Hist without a null check.
            if (ret is null)
            {
                ret = new ProcessHist();
                ret.Hist = "Não existe histórico";
                ret.ProtocolNumber = string.Empty;
            }

            return ret;
        }
        #endregion
    }
}
