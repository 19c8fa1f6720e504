/*
 * Reads SEFAZ answers for an NF-e process and turns them into ProcessHist records. Both public
 * readers rebuild the note from the process's generated XML, load the company certificate and
 * query SEFAZ, either by access key or by receipt number with retries, then hand the answer to a
 * Tente... method. That method persists the status first. It then either requests retransmission
 * for an NFC-e 704 rejection, processes cancellation files, or processes the returned files, the
 * last only for authorized results. The other helpers map SEFAZ codes to ProcessStatusEnum values,
 * build cancellation histories, reformat XML text fields and save the simplified DANFE.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using TaxOne.Comum;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Impressao;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.ApiRest
{
    public partial class ServicoDeComunicacaoDaSefazWebService : IServicoDeComunicacaoDaSefaz
    {
        /// <summary>
        /// Queries SEFAZ by access key, since process.KeyNfe goes into the request constructor, and
        /// reads the answer. The note rebuilt from the process's generated XML supplies cUF, tpAmb,
        /// mod, emission type and versions. The signed batch XML stored zipped on the process is
        /// unzipped and attached.
        /// </summary>
        public ProcessHist LerORetornoProtocolo(Process process, SettingCompany setting, bool somenteDownload = false)
        {
            var invoiceMapper = _invoiceMapperFactory.CreatInvoiceMapper(process);
            string xml = invoiceMapper.GetCreatedXml(process, true);
            NotaFiscalEletronica nota = _servicoDeAutorizacao.ObterNotaFiscalDoXmlNaoAutorizado(xml, "CHVE_MOCK", setting.ConsiderarSchemasSefaz);

            X509Certificate2 certificado = _servicoDoCertificado.CarregarCertificadoMais(process.CompanyId);
            RequisicaoDaConsultaDoProtocolo requisicao = new RequisicaoDaConsultaDoProtocolo(process.KeyNfe, certificado) {
                LoteDaNotaFiscalEletronica = nota,
                // O xml que foi anexado ao processo na base, do lote enviado na autorização.
                XmlDoEnvioAssinado = process.XmlEnvAssinado.UnZipStr(),
                cUF = nota.ide_cUF,
                tpAmb = nota.ide_tpAmb,
                mod = nota.ide_mod,
                tipoDeEmissao = nota.ide_tpEmis,
                versao = nota.versao,
                versaoSchema = nota.versaoSchema
            };

            RetornoDaConsultaDeProtocolo retorno = _servicoDeAutorizacao.ConsultaProtocolo(requisicao);

            return TenteLerORetornoDaConsultaPelaChaveDaNota(retorno, process, setting);
        }

        /// <summary>
        /// Reads the answer to an authorization batch. The note is rebuilt with the process key,
        /// and the receipt number comes from ObterUltimoProtocolo for the batch under status
        /// AwaintingReturn. The query goes through ConsultaPedidoDeAutorizacao, so transient SEFAZ
        /// failures are written to history and only the last one is raised.
        /// </summary>
        public ProcessHist LerORetornoEnvio(Process process, SettingCompany setting, bool somenteDownload = false)
        {
            var invoiceMapper = _invoiceMapperFactory.CreatInvoiceMapper(process);
            string xml = invoiceMapper.GetCreatedXml(process, true);
            var nota = _servicoDeAutorizacao.ObterNotaFiscalDoXmlNaoAutorizado(xml, process.KeyNfe, setting.ConsiderarSchemasSefaz);
            X509Certificate2 certificado = _servicoDoCertificado.CarregarCertificadoMais(process.CompanyId);

            var receiptNumber = ObterUltimoProtocolo(process.BatchId, ProcessStatusEnum.AwaintingReturn);
            var requisicao = new RequisicaoNfeRetAutorizacao(nota, receiptNumber, certificado)
            {
                XmlDoEnvioAssinado = process.XmlEnvAssinado.UnZipStr(),
            };

            RetornoNfeRetAutorizacao retorno = ConsultaPedidoDeAutorizacao(process, setting, requisicao);

            return TenteLerORetornoDoEnvio(retorno, process, setting);
        }

        /// <summary>
        /// Calls SEFAZ up to four times (i = 0..3) and returns the first successful answer. Each
        /// failed attempt except the last calls process.GetByKey, increments TRetAuto, saves the
        /// process and adds an ErrorInternal history line with the exception message. The fourth
        /// failure is rethrown. Example: fail, fail, succeed raises TRetAuto by 2, writes two error
        /// lines and returns the third answer.
        /// </summary>
        private RetornoNfeRetAutorizacao ConsultaPedidoDeAutorizacao(Process process, SettingCompany setting, RequisicaoNfeRetAutorizacao requisicao)
        {
            RetornoNfeRetAutorizacao retorno = new RetornoNfeRetAutorizacao();
            for (int i = 0; i <= 3; i++)
            {
                try
                {
                    retorno = _servicoDeAutorizacao.ConsultaPedidoDeAutorizacao(requisicao);
                    break;
                }
                catch (Exception e)
                {
                    if (i == 3) { throw; }
                    process.GetByKey();
                    process.TRetAuto++;
                    process.Update();

                    string mensagem = $"Erro na comunicação com a SEFAZ. Erro: {e.Message}";
                    _processService.AddHistoric(setting, process.BatchId, ProcessStatusEnum.ErrorInternal, mensagem, false);
                }
            }

            return retorno;
        }

        /// <summary>
        /// Records the access key and its parts for a batch. The key, cNF (stored in cMDFe), cDV
        /// and emission type go into a new ProcessHist with a message naming the key, and
        /// AtualizarIdentificadoes persists it.
        /// </summary>
        private void AtualizarIdentificadorDaNfe(long batchId, ChaveDeAutorizacaoDaNotaFiscal chaveDeAutorizacaoDaNotaFiscal)
        {
            var statusHist = DBInvOne.CreateObject<ProcessHist>();
            statusHist.BatchId = batchId;
            statusHist.KeyNfe = chaveDeAutorizacaoDaNotaFiscal.ChaveDeAcesso;
            statusHist.cMDFe = chaveDeAutorizacaoDaNotaFiscal.ide_cNF.To<string>();
            statusHist.cDV = chaveDeAutorizacaoDaNotaFiscal.ide_cDV.To<string>();
            statusHist.tpEmis = chaveDeAutorizacaoDaNotaFiscal.ide_tpEmis;
            statusHist.Hist = $"Chave de acesso {statusHist.KeyNfe} gerada para a NF-e";
            _processService.AtualizarIdentificadoes(statusHist);
        }

        /// <summary>
        /// The status is persisted before any branch, so rejections are stored too. An NFC-e
        /// (MODELO_NFCE) rejected with code 704 while NaoEnviarDataNfce is set is queued for
        /// retransmission and returned without file handling. Any status other than Authorized or
        /// AuthorizedChargeBack returns at once. Only those two reach ProcessarArquivosDoRetorno,
        /// which gets the returned XMLProc and the history's key.
        /// </summary>
        private ProcessHist TenteLerORetornoDoEnvio(RetornoNfeRetAutorizacao retornoDaRequisicao, Process process, SettingCompany setting)
        {
            ProcessHist statusProcess = ObterHistorico(retornoDaRequisicao, process.IsChargeBack, setting.ProvedorSefazId, ObterTipoDeEmissao(setting, process.ModelId), EventTypeEnum.Autorizacao);
            statusProcess.BatchId = process.BatchId;

            // Atualiza o status da nota fiscal
            _processService.UpdateStatus(statusProcess, false, false);

            // Reenviar
            var returnId = statusProcess.ReturnId;
            if (process.ModelId == MODELO_NFCE && returnId == 704 && statusProcess.StatusIdEnum == ProcessStatusEnum.Rejected && setting.NaoEnviarDataNfce)
            {
                AtualizarParaReenvio(process);
                return statusProcess;
            }

            bool usadisponivel = statusProcess.StatusIdEnum == ProcessStatusEnum.Authorized || statusProcess.StatusIdEnum == ProcessStatusEnum.AuthorizedChargeBack;
            if (!usadisponivel)
            {
                return statusProcess;
            }

            // Processa os arquivos do retorno
            ProcessarArquivosDoRetorno(process, setting, retornoDaRequisicao.XMLProc, statusProcess.KeyNfe);

            return statusProcess;
        }

        /// <summary>
        /// Same flow as TenteLerORetornoDoEnvio, with one extra step. A Canceled status also
        /// processes cancellation files from the history's unzipped XmlProcEvento. That step runs
        /// before the authorized check. Canceled is neither authorized status, so the method then
        /// returns without processing authorization files.
        /// </summary>
        private ProcessHist TenteLerORetornoDaConsultaPelaChaveDaNota(RetornoDaConsultaDeProtocolo retornoDaRequisicao, Process process, SettingCompany setting)
        {
            ProcessHist statusProcess = ObterHistoricoDaConsultaPelaChave(retornoDaRequisicao, process, setting, process.IsChargeBack, setting.ProvedorSefazId, ObterTipoDeEmissao(setting, process.ModelId), EventTypeEnum.Autorizacao);
            statusProcess.BatchId = process.BatchId;

            // Atualiza o status da nota fiscal
            _processService.UpdateStatus(statusProcess, false, false);

            // Reenviar
            var returnId = statusProcess.ReturnId;
            if (process.ModelId == MODELO_NFCE && returnId == 704 && statusProcess.StatusIdEnum == ProcessStatusEnum.Rejected && setting.NaoEnviarDataNfce)
            {
                AtualizarParaReenvio(process);
                return statusProcess;
            }

            bool usadisponivel = statusProcess.StatusIdEnum == ProcessStatusEnum.Authorized || statusProcess.StatusIdEnum == ProcessStatusEnum.AuthorizedChargeBack;
            if (statusProcess.StatusIdEnum == ProcessStatusEnum.Canceled)
            {
                // Processa os arquivos do cancelamento
                ProcessarArquivosDoCancelamento(process, setting, statusProcess.XmlProcEvento.UnZipStr());
            }

            if (!usadisponivel)
            {
                return statusProcess;
            }

            // Processa os arquivos do retorno
            ProcessarArquivosDoRetorno(process, setting, retornoDaRequisicao.XMLProc, statusProcess.KeyNfe);
            return statusProcess;
        }

        /// <summary>
        /// Rewrites line breaks in every det's infAdProd and in the first infCpl and infAdFisco as
        /// a literal backslash-n and drops carriage returns. The edit is made on the raw string,
        /// not on the DOM. Parsing goes through the static _xmlDoc and _xmlItem, which each call
        /// overwrites. Example: &lt;infCpl&gt;A\r\nB&lt;/infCpl&gt; becomes
        /// &lt;infCpl&gt;A\nB&lt;/infCpl&gt;, where \n is two characters.
        /// </summary>
        public static string RemoverQuebraDeLinhas(string conteudo)
        {
            _xmlDoc.LoadXml(conteudo);

            if (_xmlDoc.GetElementsByTagName("det").Count > 0)
            {
                for (int i = 0; i < _xmlDoc.GetElementsByTagName("det").Count; i++)
                {
                    string det = _xmlDoc.GetElementsByTagName("det")[i]?.OuterXml;
                    _xmlItem.LoadXml(det);
                    if (_xmlItem.GetElementsByTagName("infAdProd").Count > 0)
                    {
                        string infProdXml = _xmlItem.GetElementsByTagName("infAdProd")[0]?.OuterXml;
                        if (!string.IsNullOrEmpty(infProdXml))
                        {
                            // The inherited namespace declaration is taken out of the serialized
                            // opening tag so the search text matches how the element appears
                            // inside the full document.
                            infProdXml = infProdXml.Replace("<infAdProd xmlns=\"http://www.portalfiscal.inf.br/nfe\">", "<infAdProd>");
                            // Replace changes every occurrence, so identical infAdProd texts in
                            // several items are rewritten together. If the serialized element
                            // differs from the raw text in any way, nothing is replaced.
                            conteudo = conteudo.Replace(infProdXml, infProdXml.Replace("\n", "\\n").Replace("\r", ""));
                        }
                    }

                }
            }

            if (_xmlDoc.GetElementsByTagName("infCpl").Count > 0)
            {
                string infCplXml = _xmlDoc.GetElementsByTagName("infCpl")[0]?.OuterXml;
                if (!string.IsNullOrEmpty(infCplXml))
                {
                    infCplXml = infCplXml.Replace("<infCpl xmlns=\"http://www.portalfiscal.inf.br/nfe\">", "<infCpl>");
                    conteudo = conteudo.Replace(infCplXml, infCplXml.Replace("\n", "\\n").Replace("\r", ""));
                }
            }

            if (_xmlDoc.GetElementsByTagName("infAdFisco").Count > 0)
            {
                string infAdcFiscoXml = _xmlDoc.GetElementsByTagName("infAdFisco")[0]?.OuterXml;
                if (!string.IsNullOrEmpty(infAdcFiscoXml))
                {
                    infAdcFiscoXml = infAdcFiscoXml.Replace("<infAdFisco xmlns=\"http://www.portalfiscal.inf.br/nfe\">", "<infAdFisco>");
                    conteudo = conteudo.Replace(infAdcFiscoXml, infAdcFiscoXml.Replace("\n", "\\n").Replace("\r", ""));
                }
            }

            return conteudo;
        }

        /// <summary>
        /// Does nothing unless HabilitarDanfeSimplificado is on. The target path is built from the
        /// authorization date and "&lt;key&gt;.pdf", and the printing service returns the path it
        /// used. Success or failure becomes a MaintenanceFile history line with no e-mail.
        /// Exceptions are caught and never reach the caller.
        /// </summary>
        private void SalvarDanfeSimplifcada(Process process, SettingCompany setting, string xml, string chaveAcesso)
        {
            if (!setting.HabilitarDanfeSimplificado)
            {
                return;
            }

            try
            {
                string caminhoArquivoPdf = _servicoDeImpressao.ObterPdfSimplificadoDefaultOuPaginado(
                    process,
                    setting,
                    xml,
                    setting.ObterDiretorioDoDanfeSimplificado(process.DataDeAutorizacao, chaveAcesso + ".pdf", true),
                    chaveAcesso
                );

                string logSucesso = $"Arquivo Danfe Simplificado salvo com sucesso no caminho {caminhoArquivoPdf}";
                _log.InfoFormat(logSucesso);

                _processService.AddHistoricBy(process.BatchId, logSucesso, ProcessStatusEnum.MaintenanceFile, EnvioDeEmailStatusEnum.Nenhum);
            }
            catch (Exception ex)
            {
                string mensagem = $"Não foi possível salvar o Danfe Simplificado para o documento {process.KeyNfe}. Erro: {ex.Message}.";
                _log.InfoFormat(mensagem);
                _processService.AddHistoricBy(process.BatchId, mensagem, ProcessStatusEnum.MaintenanceFile, EnvioDeEmailStatusEnum.Nenhum);
            }
        }

        /// <summary>
        /// Adds an AwaitingRetransmission history entry through UpdateStatus. This is how the 704
        /// NFC-e branches send the note back for resending.
        /// </summary>
        private void AtualizarParaReenvio(Process process)
        {
            var histProcess = DBInvOne.CreateObject<ProcessHist>();
            histProcess.BatchId = process.BatchId;
            histProcess.Hist = "Pedido de retransmissão devido a rejeição :: 704: NFC-e com Data-Hora de emissão atrasada";
            histProcess.StatusIdEnum = ProcessStatusEnum.AwaitingRetransmission;
            _processService.UpdateStatus(histProcess, false, false);
        }

        /// <summary>
        /// Only canceled processes are handled; any other process gets an exception.
        /// </summary>
        private ProcessHist ConverterRetornoDoCancelamentoEmHistorico(Process process, RetornoDoCancelamento retornoDoCancelamento, SettingCompany setting)
        {
            if (process.IsCanceled)
            {
                return ObterHistoricoDeCancelamento(process, setting.ProvedorSefazId, ObterTipoDeEmissao(setting, process.ModelId), retornoDoCancelamento);
            }
            throw new Exception("Tipo de Evento não foi tratado.");
        }

        /// <summary>
        /// Uses the first event result in the answer. When there is none, it uses a default event
        /// with cStat 0, "Erro no cancelamento", an empty key and protocol and the current time.
        /// The XMLs are zipped only when present. The status is mapped from cStat when the process
        /// is canceled, which is always the case when called from
        /// ConverterRetornoDoCancelamentoEmHistorico, and it is mirrored into StatusEventoIdEnum.
        /// </summary>
        private ProcessHist ObterHistoricoDeCancelamento(Process process, int provedorSefazId, int tipoDeEmissaoId, RetornoDoCancelamento retornoDoCancelamento)
        {
            var histProcess = DBInvOne.CreateObject<ProcessHist>();
            RetornoDoEvento retornoDoEvento = retornoDoCancelamento.RetornosDosEventos.FirstOrDefault() ?? new RetornoDoEvento
            {
                cStat = 0,
                xMotivo = "Erro no cancelamento",
                chNFe = string.Empty,
                dhRegEvento = DateTime.Now,
                nProt = string.Empty
            };

            histProcess.BatchId = process.BatchId;
            histProcess.ProvedorSefazId = provedorSefazId;
            histProcess.tpEmis = tipoDeEmissaoId;
            histProcess.ReturnId = retornoDoEvento.cStat;
            histProcess.Hist = $"{retornoDoEvento.xMotivo}\n{retornoDoCancelamento?.url}";
            histProcess.KeyNfe = retornoDoEvento.chNFe;
            histProcess.DateReturn = retornoDoEvento.dhRegEvento;
            histProcess.ProtocolNumber = retornoDoEvento.nProt;
            histProcess.EventTypeEnum = EventTypeEnum.Cancel;

            if (!string.IsNullOrEmpty(retornoDoCancelamento.XmlEnvio))
            {
                histProcess.XmlDeEnvio = retornoDoCancelamento.XmlEnvio.ZipStr();
            }

            if (!string.IsNullOrEmpty(retornoDoCancelamento.XmlRetorno))
            {
                histProcess.XmlDeRetorno = retornoDoCancelamento.XmlRetorno.ZipStr();
            }

            if (!string.IsNullOrEmpty(retornoDoCancelamento.XmlProcEvento))
            {
                histProcess.XmlProcEvento = retornoDoCancelamento.XmlProcEvento.ZipStr();
            }

            histProcess.StatusIdEnum = process.IsCanceled ?
               ObterRetornoDoStatusDoCancelamento(retornoDoEvento.cStat) :
               ProcessStatusEnum.Canceled;
            // o status do evento do processo: cancelada na SEFAZ, aguardando o cancelamento no SAP (ou rejeitada)
            histProcess.StatusEventoIdEnum = histProcess.StatusIdEnum;
            return histProcess;
        }

        /// <summary>
        /// Maps cStat through the effect code from ObterCodigoMensagemSefaz. INUT or VINC give
        /// Authorized; REJT and any other code give Rejected.
        /// </summary>
        private ProcessStatusEnum ObterRetornoDoStatusDaCartaDeCorrecao(short cStat)
        {
            var statusEfeito = ObterCodigoMensagemSefaz(cStat).CodigoStatusEfeito;

            switch (statusEfeito)
            {
                case "INUT":
                case "VINC":
                    return ProcessStatusEnum.Authorized;
                case "REJT":
                    return ProcessStatusEnum.Rejected;
                default:
                    return ProcessStatusEnum.Rejected;
            }
        }

        /// <summary>
        /// Only protocol presence matters here. A non-empty protocol gives Canceled when cancel is
        /// true and Authorized otherwise; a null or empty protocol gives Rejected.
        /// </summary>
        private ProcessStatusEnum ObterRetornoInsucessoDeEntrega(string nprot, bool cancel = false)
        {
            if (!string.IsNullOrEmpty(nprot))
            {
                return cancel ? ProcessStatusEnum.Canceled : ProcessStatusEnum.Authorized;
            }
            return ProcessStatusEnum.Rejected;
        }

        /// <summary>
        /// AEPC, VINC or EVRG give AuthorizedEpec; every other effect code, REJT included, gives
        /// RejectedEpec.
        /// </summary>
        private ProcessStatusEnum ObterRetornoDoStatusDoEpec(short cStat)
        {
            var statusEfeito = ObterCodigoMensagemSefaz(cStat).CodigoStatusEfeito;

            switch (statusEfeito)
            {
                case "AEPC":
                case "VINC":
                case "EVRG":
                    return ProcessStatusEnum.AuthorizedEpec;
                case "REJT":
                    return ProcessStatusEnum.RejectedEpec;
                default:
                    return ProcessStatusEnum.RejectedEpec;
            }
        }

        /// <summary>
        /// CANC or VINC give Canceled; REJT, CACF and any unknown effect code give CancelRejected.
        /// </summary>
        private ProcessStatusEnum ObterRetornoDoStatusDoCancelamento(short cStat)
        {
            var statusEfeito = ObterCodigoMensagemSefaz(cStat).CodigoStatusEfeito;

            switch (statusEfeito)
            {
                case "CANC":
                case "VINC":
                    return ProcessStatusEnum.Canceled;
                case "REJT":
                    return ProcessStatusEnum.CancelRejected;
                case "CACF":
                    return ProcessStatusEnum.CancelRejected;
                default:
                    return ProcessStatusEnum.CancelRejected;
            }
        }

        /// <summary>
        /// First picks the protocol source. When the asynchronous receipt number is set, a protocol
        /// is built from the top-level date, status and reason, with that receipt as nProt. When
        /// the answer has no protocol reason, the same fields are used with nRec. Otherwise the
        /// answer's own Protocolo is used. The chosen cStat and isChargeBack decide the status
        /// through ObterStatus.
        /// </summary>
        private ProcessHist ObterHistorico(RetornoNfeAutorizacao retornoNfeAutorizacao, bool isChargeBack, int provedorSefazId, int tipoDeEmissaoId, EventTypeEnum eventTypeEnum)
        {
            ProcessHist processHist = DBInvOne.CreateObject<ProcessHist>();

            var protocoloDeRecebimento = new ProtocoloDeRecebimento();

            //Retorno assincrono
            if (!string.IsNullOrEmpty(retornoNfeAutorizacao?.ProtocoloAssincrono?.infRec_nRec))
            {
                protocoloDeRecebimento.infProt_dhRecbto = retornoNfeAutorizacao.dhRecbto;
                protocoloDeRecebimento.infProt_cStat = retornoNfeAutorizacao.CodigoDeStatusDaAutorizacao;
                protocoloDeRecebimento.infProt_xMotivo = retornoNfeAutorizacao.xMotivo;
                protocoloDeRecebimento.infProt_nProt = retornoNfeAutorizacao?.ProtocoloAssincrono?.infRec_nRec;
                protocoloDeRecebimento.infProt_chNFe = string.Empty;
            }
            //retorno sincrono
            else if (string.IsNullOrEmpty(retornoNfeAutorizacao?.Protocolo?.infProt_xMotivo))
            {
                protocoloDeRecebimento.infProt_dhRecbto = retornoNfeAutorizacao.dhRecbto;
                protocoloDeRecebimento.infProt_cStat = retornoNfeAutorizacao.CodigoDeStatusDaAutorizacao;
                protocoloDeRecebimento.infProt_xMotivo = retornoNfeAutorizacao.xMotivo;
                protocoloDeRecebimento.infProt_nProt = retornoNfeAutorizacao.nRec;
                protocoloDeRecebimento.infProt_chNFe = string.Empty;
            }
            else
            {
                protocoloDeRecebimento = retornoNfeAutorizacao.Protocolo;
            }

            ProcessStatusEnum processStatus = ObterStatus(protocoloDeRecebimento.infProt_cStat, isChargeBack);

            processHist.ProvedorSefazId = provedorSefazId;
            processHist.tpEmis = tipoDeEmissaoId;

            // Only plain Authorized records the authorization date; AuthorizedChargeBack leaves it
            // unset.
            if (processStatus == ProcessStatusEnum.Authorized)
            {
                processHist.DataDeAutorizacao = retornoNfeAutorizacao.DataHoraAutorizacao;
            }

            processHist.EventTypeEnum = eventTypeEnum;

            // Example: cStat 100, reason "X" and a null url give "Cód. 100 - X" followed by a
            // newline.
            string mensagem = $"Cód. {protocoloDeRecebimento.infProt_cStat} - {protocoloDeRecebimento.infProt_xMotivo}\n{retornoNfeAutorizacao?.url}";

            processHist.ReturnId = protocoloDeRecebimento.infProt_cStat;
            processHist.StatusIdEnum = processStatus;
            processHist.Hist = mensagem;
            processHist.Autorizacao = true;

            if (!string.IsNullOrEmpty(retornoNfeAutorizacao.XmlEnvio))
            {
                processHist.XmlDeEnvio = retornoNfeAutorizacao.XmlEnvio.ZipStr();
            }

            if (!string.IsNullOrEmpty(retornoNfeAutorizacao.XmlRetorno))
            {
                processHist.XmlDeRetorno = retornoNfeAutorizacao.XmlRetorno.ZipStr();
            }

            if (!string.IsNullOrEmpty(retornoNfeAutorizacao.XMLProc))
            {
                processHist.XmlAutorizado = retornoNfeAutorizacao.XMLProc.ZipStr();
            }

            // An unknown cUF yields an empty StateIbgeCode, so State takes its default instead of
            // failing.
            var stateIbgeCode = DBInvOne.GetByKey<StateIbgeCode>(retornoNfeAutorizacao.cUF) ?? new StateIbgeCode();
            processHist.State = stateIbgeCode.State;

            if (!string.IsNullOrEmpty(protocoloDeRecebimento.infProt_nProt))
            {
                processHist.ProtocolNumber = protocoloDeRecebimento.infProt_nProt;
            }

            // The key always comes from the answer's Protocolo, even in the two built-protocol
            // branches, so it is null when there is no Protocolo. Callers pass this key on to file
            // processing.
            processHist.KeyNfe = retornoNfeAutorizacao.Protocolo?.infProt_chNFe;
            processHist.DateReturn = protocoloDeRecebimento.infProt_dhRecbto;

            return processHist;
        }
    }
}
