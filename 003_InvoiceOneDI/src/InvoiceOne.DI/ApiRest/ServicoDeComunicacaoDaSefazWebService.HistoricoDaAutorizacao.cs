/*
 * Turns SEFAZ replies into ProcessHist rows and drives the follow-up of a batch after its protocol
 * is read. Replies from a protocol query or an authorization result are turned into one receipt.
 * Its cStat goes through ObterStatus and the status-code table, and the request, reply and
 * authorized XML are stored zipped. LeiaORetornoDaSefazApi is the public entry point. It first
 * looks for a history row with ReturnId 102; if one exists it only records that row again and
 * cancels the SBO document. Otherwise it reads the protocol and reconciles cancellation from the
 * reloaded process status.
 */
using NfeEventoCancel.Schemas;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using TaxOne.Comum;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;

namespace InvoiceOne.DI.ApiRest
{
    /// <summary>
    /// Serviço para comunicação da Sefaz via API InvoiceOne
    /// </summary>
    public partial class ServicoDeComunicacaoDaSefazWebService : IServicoDeComunicacaoDaSefaz
    {
        /// <summary>
        /// Builds an unsaved history row from a protocol-query reply, so the caller must persist
        /// it. The four branches choose where the receipt fields come from. A cStat other than 100
        /// uses the envelope values. 100 with a protocol number copies the protocol's own cStat and
        /// key. 100 with neither protocol number nor protocol reason uses the receipt number nRec
        /// as the protocol number. Any other case reuses the reply's Protocolo object as it is.
        /// </summary>
        private ProcessHist ObterHistoricoDaConsultaPelaChave(RetornoDaConsultaDeProtocolo retornoNfeAutorizacao, Process process, SettingCompany setting, bool isChargeBack, int provedorSefazId, int tipoDeEmissaoId, EventTypeEnum eventTypeEnum)
        {
            var historico = DBInvOne.CreateObject<ProcessHist>();
            var protocolDeRecebimento = new ProtocoloDeRecebimento();
            if (retornoNfeAutorizacao.cStat != 100) //erro na consulta
            {
                protocolDeRecebimento.infProt_dhRecbto = retornoNfeAutorizacao.dhRecbto;
                protocolDeRecebimento.infProt_cStat = retornoNfeAutorizacao.cStat;
                protocolDeRecebimento.infProt_xMotivo = retornoNfeAutorizacao.xMotivo;
                protocolDeRecebimento.infProt_nProt = retornoNfeAutorizacao?.Protocolo?.infProt_nProt;
                protocolDeRecebimento.infProt_chNFe = retornoNfeAutorizacao.chNFe;
            }
            else if (!string.IsNullOrEmpty(retornoNfeAutorizacao?.Protocolo?.infProt_nProt)) //encontrou
            {
                protocolDeRecebimento.infProt_dhRecbto = retornoNfeAutorizacao.dhRecbto;
                protocolDeRecebimento.infProt_cStat = retornoNfeAutorizacao.Protocolo.infProt_cStat;
                protocolDeRecebimento.infProt_xMotivo = retornoNfeAutorizacao.xMotivo;
                protocolDeRecebimento.infProt_nProt = retornoNfeAutorizacao?.Protocolo?.infProt_nProt;
                protocolDeRecebimento.infProt_chNFe = retornoNfeAutorizacao?.Protocolo?.infProt_chNFe;
            }
            else if (string.IsNullOrEmpty(retornoNfeAutorizacao?.Protocolo?.infProt_xMotivo)) // rejeitada total na sefaz
            {
                protocolDeRecebimento.infProt_dhRecbto = retornoNfeAutorizacao.dhRecbto;
                protocolDeRecebimento.infProt_cStat = retornoNfeAutorizacao.cStat;
                protocolDeRecebimento.infProt_xMotivo = retornoNfeAutorizacao.xMotivo;
                protocolDeRecebimento.infProt_nProt = retornoNfeAutorizacao.nRec;
                protocolDeRecebimento.infProt_chNFe = retornoNfeAutorizacao?.Protocolo?.infProt_chNFe;
            }
            else
            {
                // This is the reply's own Protocolo object, not a copy, so if the event branch
                // below also runs, its writes land in the reply itself.
                protocolDeRecebimento = retornoNfeAutorizacao.Protocolo;
            }

            // caso criado nos eventos de cancelamento por exemplo, ele deve criar o historico normalmente.
            if (retornoNfeAutorizacao.ProtocolosDosEventos != null && retornoNfeAutorizacao.ProtocolosDosEventos.Any())
            {
                protocolDeRecebimento.infProt_dhRecbto = retornoNfeAutorizacao.dhRecbto;
                protocolDeRecebimento.infProt_cStat = retornoNfeAutorizacao.cStat;
                protocolDeRecebimento.infProt_xMotivo = retornoNfeAutorizacao.xMotivo;
                protocolDeRecebimento.infProt_nProt = retornoNfeAutorizacao?.Protocolo?.infProt_nProt;
                protocolDeRecebimento.infProt_chNFe = retornoNfeAutorizacao?.Protocolo?.infProt_chNFe;
            }

            // The status drives two later steps: only Authorized sets the authorization date, and
            // Canceled forces the event type to Cancel whatever eventTypeEnum was passed in.
            ProcessStatusEnum status = ObterStatus(protocolDeRecebimento.infProt_cStat, isChargeBack);
            historico.ProvedorSefazId = provedorSefazId;
            historico.tpEmis = tipoDeEmissaoId;

            if (status == ProcessStatusEnum.Authorized)
                historico.DataDeAutorizacao = ObterDataDeAutorizacao(retornoNfeAutorizacao);

            historico.EventTypeEnum = eventTypeEnum;
            if (status == ProcessStatusEnum.Canceled)
                historico.EventTypeEnum = EventTypeEnum.Cancel;

            // The text is the code and reason, then the service URL on a new line, e.g. "Cód. 100
            // - <reason>" followed by the URL.
            var hist = $"Cód. {protocolDeRecebimento.infProt_cStat} - {protocolDeRecebimento.infProt_xMotivo}\n{retornoNfeAutorizacao.url}";
            historico.ReturnId = protocolDeRecebimento.infProt_cStat;
            historico.StatusIdEnum = status;
            historico.Hist = hist;

            if (!string.IsNullOrEmpty(retornoNfeAutorizacao.XmlEnvio))
                historico.XmlDeEnvio = retornoNfeAutorizacao.XmlEnvio.ZipStr();

            if (!string.IsNullOrEmpty(retornoNfeAutorizacao.XmlRetorno))
                historico.XmlDeRetorno = retornoNfeAutorizacao.XmlRetorno.ZipStr();

            if (!string.IsNullOrEmpty(retornoNfeAutorizacao.XMLProc))
                historico.XmlAutorizado = retornoNfeAutorizacao.XMLProc.ZipStr();

            // The proc-event XML is not stored as received: it is rebuilt with the cancellation
            // request, and that call throws when the batch has no SendCancel history, which aborts
            // building this row.
            if (!string.IsNullOrEmpty(retornoNfeAutorizacao.XmlProcEvento))
                historico.XmlProcEvento = ObterXmlProcEventConsulta(process, setting, retornoNfeAutorizacao.XmlProcEvento);

            // A cUF with no StateIbgeCode row falls back to an empty object, so State takes that
            // object's default instead of failing.
            var stateCode = DBInvOne.GetByKey<StateIbgeCode>(retornoNfeAutorizacao.cUF) ?? new StateIbgeCode();
            historico.State = stateCode.State;

            if (!string.IsNullOrEmpty(protocolDeRecebimento.infProt_nProt))
                historico.ProtocolNumber = protocolDeRecebimento.infProt_nProt;

            // KeyNfe is read from the reply's Protocolo, not from the chosen receipt, so the
            // envelope chNFe used by the error branch is not used here; with no protocol it is an
            // empty string.
            historico.KeyNfe = retornoNfeAutorizacao?.Protocolo?.infProt_chNFe ?? string.Empty;
            historico.DateReturn = protocolDeRecebimento?.infProt_dhRecbto ?? DateTime.Now;
            return historico;
        }


        /// <summary>
        /// Rebuilds the cancellation request for the batch and merges its XML with the proc-event
        /// XML of the reply, returning the result zipped. Organ, justification, key and protocol
        /// come from the process's cancellation mapper, while series and number come from the
        /// invoice mapper's key.
        /// </summary>
        private byte[] ObterXmlProcEventConsulta(Process process, SettingCompany setting, string xmlProcEvento)
        {
            var autorizacaoCancelEvent = DBInvOne
                .GetAll<ProcessHist>
                (
                    new KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, process.BatchId),
                    new KeyValuePair<string, object>(ProcessHist.FieldsName.StatusId, ProcessStatusEnum.SendCancel)
                )
                .FirstOrDefault();

            // This lookup is a guard: only whether the row exists is checked, and without it the
            // whole history build fails.
            if (autorizacaoCancelEvent == null) throw new Exception("Evento de Cancelamento não Encontrado");

            var comp = _compService.GetByKey(process.CompanyId);
            var cert = _servicoDoCertificado.CarregarCertificadoMais(process.CompanyId);

            var invoiceMapperEventCancel = new InvoiceMapperEventCancel(process);
            var eventoSchema = invoiceMapperEventCancel.ObterEventoDeCancelaneto();
            var infoEvento = eventoSchema.evento[0];
            var invoiceMapper = _invoiceMapperFactory.CreatInvoiceMapper(process);
            var chaveDaNfe = invoiceMapper.GetChaveNfe(process, true);

            // CNPJ or CPF is chosen by whether the company is a natural person, tpAmb is 1 in
            // production and 2 otherwise, and the single invoice number is both start and end of
            // the range.
            var requisicaoDoCancelamento = new RequisicaoDoCancelamento(new EventoDeCancelamento
            {
                cUF = infoEvento.infEvento.cOrgao.ParseEnumTo<short>(),
                CNPJ = comp.PessoaFisica ? null : comp.TaxId1,
                CPF = comp.PessoaFisica ? comp.TaxIdCpf : null,
                mod = process.ModelId.To<short>(),
                serie = chaveDaNfe.SerieNfe.To<short>(),
                numeroInicial = chaveDaNfe.NumeroNfe,
                numeroFinal = chaveDaNfe.NumeroNfe,
                tpAmb = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production ? (short)1 : (short)2,
                xJust = infoEvento.infEvento.detEvento.xJust,
                DataInclusao = DateTime.Now,
                versao = "4.00",
                versaoSchema = "PL_009k_NT2023_001_v120",

                ChaveDeAcesso = infoEvento.infEvento.chNFe,
                nProt = infoEvento.infEvento.detEvento.nProt,
                IdLote = process.BatchId.To<ulong>(),
            }, cert);

            requisicaoDoCancelamento.tipoDeEmissao = ObterTipoDeEmissao(setting, process.ModelId).To<short>();

            var requisicaoCancelamento = requisicaoDoCancelamento;

            // The converter is chosen by the same schema version string that is set on the
            // request, so the two must change together.
            var cancel = _conversoresDeXmlParaEventos
                .ObterConversorPara("PL_009k_NT2023_001_v120")
                .ObterXmlDoCancelamento(requisicaoCancelamento)
                .OuterXml;

            return ObterXmlProcEvent(cancel, xmlProcEvento).ZipStr();
        }

        /// <summary>
        /// Picks the authorization date in this order: the first dhRecbto element inside XMLProc,
        /// then the reply's own dhRecbto when that element is absent or gives no value, then the
        /// current time. The current time is also used when the result is DateTime.MinValue,
        /// XMLProc is empty or loading fails. Errors are logged, not thrown.
        /// </summary>
        private DateTime ObterDataDeAutorizacao(RetornoDaConsultaDeProtocolo emitirDfe)
        {
            if (string.IsNullOrEmpty(emitirDfe?.XMLProc)) return DateTime.Now;

            try
            {
                var xml = new XmlDocument();
                xml.LoadXml(emitirDfe.XMLProc);
                var dhRecbto = xml.GetElementsByTagName("dhRecbto");
                var dataDeAutorizacao = emitirDfe.dhRecbto;
                if (dhRecbto.Count > 0)
                {
                    dataDeAutorizacao = dhRecbto.Item(0)?.InnerText?.ParseToDateTimeIgnoreUtc() ?? dataDeAutorizacao;
                }
                dataDeAutorizacao = dataDeAutorizacao == DateTime.MinValue ? DateTime.Now : dataDeAutorizacao;
                return dataDeAutorizacao;
            }
            catch (Exception ex)
            {
                _log.InfoFormat("Erro Ao obter data de autorização {0}", ex);
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Builds an unsaved, authorization-flagged history row from an authorization result. Only
        /// the first protocol is used; with none, a receipt is built from the envelope, with nRec
        /// as the protocol number and an empty key. Unlike the query variant, the authorization
        /// date is the receipt's dhRecbto, the text carries no URL and the event type is never
        /// overridden.
        /// </summary>
        private ProcessHist ObterHistorico(RetornoNfeRetAutorizacao retornoNfeRetAutorizacao, bool isChargeBack, int provedorSefazId, int tipoDeEmissaoId, EventTypeEnum eventTypeEnum)
        {
            ProcessHist historico = DBInvOne.CreateObject<ProcessHist>();
            var protocoloDeRecebimento = retornoNfeRetAutorizacao.Protocolos.FirstOrDefault();
            if (protocoloDeRecebimento == null)
            {
                protocoloDeRecebimento = new ProtocoloDeRecebimento();
                protocoloDeRecebimento.infProt_dhRecbto = retornoNfeRetAutorizacao.dhRecbto;
                protocoloDeRecebimento.infProt_cStat = retornoNfeRetAutorizacao.cStat;
                protocoloDeRecebimento.infProt_xMotivo = retornoNfeRetAutorizacao.xMotivo;
                protocoloDeRecebimento.infProt_nProt = retornoNfeRetAutorizacao.nRec;
                protocoloDeRecebimento.infProt_chNFe = string.Empty;
            }
            var protocolDeRecebimento = protocoloDeRecebimento;
            ProcessStatusEnum status = ObterStatus(protocolDeRecebimento.infProt_cStat, isChargeBack);
            historico.ProvedorSefazId = provedorSefazId;
            historico.tpEmis = tipoDeEmissaoId;

            if (status == ProcessStatusEnum.Authorized)
                historico.DataDeAutorizacao = protocolDeRecebimento.infProt_dhRecbto;

            historico.EventTypeEnum = eventTypeEnum;
            historico.Autorizacao = true;

            string hist = $"Cód. {protocolDeRecebimento.infProt_cStat} - {protocolDeRecebimento.infProt_xMotivo}";

            historico.ReturnId = protocolDeRecebimento.infProt_cStat;
            historico.StatusIdEnum = status;
            historico.Hist = hist;

            if (!string.IsNullOrEmpty(retornoNfeRetAutorizacao.XmlEnvio))
                historico.XmlDeEnvio = retornoNfeRetAutorizacao.XmlEnvio.ZipStr();

            if (!string.IsNullOrEmpty(retornoNfeRetAutorizacao.XmlRetorno))
                historico.XmlDeRetorno = retornoNfeRetAutorizacao.XmlRetorno.ZipStr();

            if (!string.IsNullOrEmpty(retornoNfeRetAutorizacao.XMLProc))
                historico.XmlAutorizado = retornoNfeRetAutorizacao.XMLProc.ZipStr();

            var stateCode = DBInvOne.GetByKey<StateIbgeCode>(retornoNfeRetAutorizacao.cUF) ?? new StateIbgeCode();
            historico.State = stateCode.State;

            if (!string.IsNullOrEmpty(protocolDeRecebimento.infProt_nProt))
                historico.ProtocolNumber = protocolDeRecebimento.infProt_nProt;

            historico.KeyNfe = protocolDeRecebimento.infProt_chNFe;
            historico.DateReturn = protocolDeRecebimento.infProt_dhRecbto;
            return historico;
        }

        /// <summary>
        /// Maps a cStat to a process status through the effect code stored in the status-code
        /// table, with isChargeBack choosing the charge-back variant where there is one. 217 is
        /// handled before the lookup. A code with no table row comes back as REJT, so it gives
        /// Rejected, or ChargeBackRejected for a charge-back. An effect outside the listed ones
        /// gives ErrorInternal.
        /// </summary>
        private ProcessStatusEnum ObterStatus(short cSat, bool isChargeBack)
        {
            if (cSat == 217)
                return ProcessStatusEnum.NotProcessSefaz;
            switch (ObterCodigoMensagemSefaz(cSat).CodigoStatusEfeito) // REJT, AUTR, SUBS, EMPR, CANC, DENG,LRRC
            {
                case "REJT":
                    return isChargeBack ? ProcessStatusEnum.ChargeBackRejected : ProcessStatusEnum.Rejected;

                case "AUTR":
                    return isChargeBack ? ProcessStatusEnum.AuthorizedChargeBack : ProcessStatusEnum.Authorized;

                case "DENG":
                    return ProcessStatusEnum.Denegaded;

                case "SUBS":
                    // SUBS and EMPR map to the same waiting states.
                    return isChargeBack ? ProcessStatusEnum.AwaitingChargeBackRequest : ProcessStatusEnum.AwaintingReturn;

                case "EMPR":
                    return isChargeBack ? ProcessStatusEnum.AwaitingChargeBackRequest : ProcessStatusEnum.AwaintingReturn;

                case "CANC":
                    return ProcessStatusEnum.Canceled;

                case "LRRC":
                    return isChargeBack ? ProcessStatusEnum.WaitingDisabling : ProcessStatusEnum.AwaintingReturn;

                default:
                    return ProcessStatusEnum.ErrorInternal;
            }
        }

        /// <summary>
        /// Any exception sets the batch to ErrorInternal with the message and is rethrown. The
        /// exception is swallowed instead when the stored batch is already Authorized, so a later
        /// failure does not overwrite that status.
        /// </summary>
        public void LeiaORetornoDaSefazApi(long processBatchId, SettingCompany setting)
        {
            try
            {
                _log.InfoFormat("Executando o lote [{0}]", processBatchId);
                var process = DBInvOne.GetByKey<Process>(processBatchId, "Processo");
                _log.InfoFormat("Status do Lote [{0}]", process.StatusIdEnum);
                // A history row with ReturnId 102 short-circuits the whole read; the returned
                // value and histInut are the same object.
                var historico = ObterHistInutAutorizada(processBatchId, out var histInut);
                if (historico != null)
                {
                    AtualizarInutAutorizada(histInut, processBatchId, setting);
                    return;
                }

                var notas = LerORetornoProtocolo(process, setting);

                // The process is read again so the status check below sees what was stored after
                // the protocol read, not the status loaded at the start.
                process = DBInvOne.GetByKey<Process>(processBatchId, "Processo");
                // For a canceled or disabled batch, the SBO document is canceled unless it already
                // was; for any other status the batch's cancellation record is removed.
                if (process.StatusIdEnum == ProcessStatusEnum.Canceled || process.StatusIdEnum == ProcessStatusEnum.Disabled)
                {
                    if (!_processService.DocWasCanceled(notas))
                        _processService.CancelSboDocument(notas, true);
                }
                else
                {
                    _processService.RemoverCancelamento(process.BatchId);
                }
            }
            catch (Exception e)
            {
                var processNow = DBInvOne.GetByKey<Process>(processBatchId, "Processo");
                if (processNow.StatusIdEnum == ProcessStatusEnum.Authorized) return;
                _processService.UpdateStatus(processBatchId, ProcessStatusEnum.ErrorInternal, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Records the 102 history again as a new row dated now. Copying it, zeroing Id and marking
        /// it Insert leave the original row untouched. The SBO document is then canceled if needed,
        /// and the process is synced to the cloud.
        /// </summary>
        private void AtualizarInutAutorizada(ProcessHist processHist, long processBatchId, SettingCompany setting)
        {
            var ph = DBInvOne.CreateObject<ProcessHist>();
            var process = DBInvOne.GetByKey<Process>(processBatchId, "Processo");
            ph.CopyBy(processHist);
            ph.Id = 0;
            ph.DateReturn = DateTime.Now;
            ph.StateRecord = Nampula.DI.eState.Insert;
            _processService.UpdateStatus(ph);
            if (!_processService.DocWasCanceled(processHist))
                _processService.CancelSboDocument(processHist, true);

            AtualizarProcessParaSincCloud(process, setting);
        }

        /// <summary>
        /// Returns the first history row of the batch with ReturnId 102, or null, and writes the
        /// same reference to histInut.
        /// </summary>
        private static ProcessHist ObterHistInutAutorizada(long processBatchId, out ProcessHist histInut)
        {
            var history = DBInvOne.CreateObject<ProcessHist>();
            var tableQuery = new TableQuery(history);
            tableQuery.Where.Add(new QueryParam(history.Collumns[ProcessHist.FieldsName.BatchId], processBatchId));
            tableQuery.Where.Add(new QueryParam(history.Collumns[ProcessHist.FieldsName.ReturnId], (short)102));// libera lote para inutilização
            histInut = history.FillCollection<ProcessHist>(tableQuery).FirstOrDefault();
            return histInut;
        }

        /// <summary>
        /// Looks up the status-code row for a cStat. With no row it returns a placeholder with
        /// cStat 0 and effect REJT, so callers always get an object and unknown codes read as
        /// rejections.
        /// </summary>
        public CodigoSituacaoDaNfeNaSefaz ObterCodigoMensagemSefaz(int cSat)
        {
            var code = DBInvOne.CreateObject<CodigoSituacaoDaNfeNaSefaz>();
            var tableQuery = new TableQuery(code);
            tableQuery.Where.Add(new QueryParam(code.Collumns[CodigoSituacaoDaNfeNaSefaz.FieldsName.cStat], cSat));
            var status = code.FillCollection<CodigoSituacaoDaNfeNaSefaz>(tableQuery).FirstOrDefault();
            if (status == null)
            {
                status = new CodigoSituacaoDaNfeNaSefaz { cStat = 0, CodigoStatusEfeito = "REJT" };
            }
            return status;
        }

        /// <summary>
        /// Update runs whether or not mail is enabled, so other pending changes on the process are
        /// saved either way; only the e-mail status depends on the setting.
        /// </summary>
        public void AtualizarSituacaoEmail(Process process, SettingCompany setting, EnvioDeEmailStatusEnum envioDeEmailStatusEnum)
        {
            if (setting.MailEnabled) process.EmailStatusIdEnum = envioDeEmailStatusEnum;
            process.Update();
        }

        public void AtualizarProcessamentoDeArquivos(Process process, bool processar)
        {
            process.GerarArquivos = processar;
            process.Update();
        }

        public void AtualizarProcessamentoDeArquivosDoEvento(EventProcessNfe eventProcessNfe, bool processar)
        {
            eventProcessNfe.GerarArquivos = processar;
            eventProcessNfe.Update();
        }

        /// <summary>
        /// Returns false when the batch has no Authorized history with both protocol number and
        /// key. Otherwise it flags that row as an authorization, then saves the row and returns
        /// true. When the process has no stored SEFAZ XML, it first builds the authorized XML from
        /// the zipped request: the enviNFe envelope becomes nfeProc and a protNFe block is appended
        /// after the NFe element.
        /// </summary>
        private bool ExisteHistoricoDeAutorizacao(Process process, SettingCompany setting)
        {
            var history = ObterUltimoHistorico(process.BatchId, ProcessStatusEnum.Authorized);

            if (string.IsNullOrEmpty(history.KeyNfe))
                return false;
            //atualiza o history
            history.Autorizacao = true;
            history.StatusEventoIdEnum = ProcessStatusEnum.Authorized;

            //Monta o xml autorizado
            //Busca o lote do Xml de envio da nota
            var nBatch = string.Format("{0}", history.BatchId).PadLeft(15, '0');
            var xml = history.XmlDeEnvio.UnZipStr();

            if (string.IsNullOrEmpty(process.XmlSefaz.UnZipStr()))
            {
                var iDig = xml.IndexOf("<DigestValue>");
                // 13 is the length of "<DigestValue>", so the substring is the text between the
                // first opening tag and its closing tag; with no tag, digVal is empty.
                var digVal = iDig < 0 ? string.Empty : xml.Substring(iDig + 13, xml.IndexOf("</DigestValue>", iDig) - iDig - 13);
                // The protNFe block is written by hand with cStat 100. The date uses the invariant
                // yyyy-MM-ddTHH:mm:sszzz format, and the history text is XML-escaped before it
                // becomes xMotivo.
                string xmlUlt = string.Format("<protNFe versao=\"4.00\">\r\n\t\t                                <infProt>\r\n\t\t\t                                <tpAmb>{0}</tpAmb>\r\n\t\t\t                                <verAplic>GO4.0</verAplic>\r\n\t\t\t                                <chNFe>{1}</chNFe>\r\n\t\t\t                                <dhRecbto>{2}</dhRecbto>\r\n\t\t\t                                <nProt>{3}</nProt>\r\n\t\t\t                                <digVal>{5}</digVal>\r\n\t\t\t                                <cStat>100</cStat>\r\n\t\t\t                                <xMotivo>{4}</xMotivo>\r\n\t\t                                </infProt>\r\n\t                                </protNFe>"

                    , history.EnviromentId, history.KeyNfe, history.DateReturn.ToString("yyyy-MM-ddTHH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture), history.ProtocolNumber, System.Security.SecurityElement.Escape(history.Hist), digVal);

                // The opening envelope, including idLote and indSinc, is swapped first, then the
                // closing tag, and then the protNFe block is inserted right after </NFe>.
                xml = xml.Replace("<enviNFe versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\"><idLote>" + nBatch + "</idLote><indSinc>1</indSinc>", "<nfeProc versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">").Replace("</enviNFe>", "</nfeProc>").Replace("</NFe>", "</NFe>" + xmlUlt);
                history.XmlAutorizado = xml.ZipStr();
            }
            _processService.UpdateStatus(history, true);
            return true;
        }
    }
}
