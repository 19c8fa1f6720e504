/*
 * Builds NF-e and NFC-e authorization requests and handles what follows a SEFAZ answer: status
 * history, authorized XML, the DANFE PDF, printing, e-mail and cloud sync.
 * ObterChaveDeAutorizacaoNoXml decides whether a document keeps its stored access key or gets a
 * new one. LerORetornoDaRequisicao records the status and, for authorized documents, calls
 * ProcessarArquivosDoRetorno. That method either only flags the process for later file generation
 * or saves the files here. Most file steps catch their own exceptions and log them to the process
 * history as MaintenanceFile, so one failure does not stop the steps after it.
 */
using InvoiceOne.DI.Events;
using InvoiceOne.DI.ApiRest.WebClient;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Exceptions;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Impressao;
using InvoiceOne.DI.Impressao.Impressora;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.ApiRest
{
    public partial class ServicoDeComunicacaoDaSefazWebService : IServicoDeComunicacaoDaSefaz
    {
        /// <summary>
        /// For an asynchronous send the answer is only written to the history; no files are
        /// produced and the EPEC state is not touched here.
        /// </summary>
        private void LerORetornoDaRequisicaoAssincrona(Process process, SettingCompany setting, TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoNfeAutorizacao retornoNfeAutorizacao, ProcessStatusEnum processStatusEnum)
        {
            ProcessHist processStatus = ObterHistorico(retornoNfeAutorizacao, process.IsChargeBack, setting.ProvedorSefazId, ObterTipoDeEmissao(setting, process.ModelId), EventTypeEnum.Autorizacao);
            processStatus.BatchId = process.BatchId;
            _processService.UpdateStatus(processStatus, false, false);
        }

        /// <summary>
        /// Returns IndSincNfce for the NFC-e model and IndSinc for every other model.
        /// </summary>
        private bool EnvioAssincrono(SettingCompany setting, Process process)
        {
            return  process.ModelId == MODELO_NFCE ? setting.IndSincNfce : setting.IndSinc;
        }

        /// <summary>
        /// Schema validation is turned on only when this method generated the XML itself; XML
        /// passed in by the caller is not validated.
        /// </summary>
        private RequisicaoDeAutorizacaoDaNotaFiscal ObterRequisicaoDeAutorizacao(Process process, SettingCompany setting, string xml = "")
        {
            var mapper = _invoiceMapperFactory.CreatInvoiceMapper(process);

            bool gerouXml = false;
            if (string.IsNullOrEmpty(xml))
            {
                xml = mapper.GetCreatedXml(process, true);
                gerouXml = true;
            }
            var dadosAutorizacao = ObterChaveDeAutorizacao(process, setting, xml);
            X509Certificate2 certificado = _servicoDoCertificado.CarregarCertificadoMais(process.CompanyId);
            var chaveDeAutorizacaoDaNotaFiscal = new RequisicaoDeAutorizacaoDaNotaFiscal(dadosAutorizacao, certificado)
            {
                tipoDeEmissao = ObterTipoDeEmissao(setting, process.ModelId).To<short>(),
                ValidarSchema = gerouXml,
                CscId = setting.CscId,
                Csc = setting.CodigoCsc,
                DevePreencherRespCSRT = setting.CsrtResponsavelTec,
                NotaTecnica2025_001_v100 = setting.QrCodeNfceEnum == QrCodeNfceEnum.QrCode3,
                AjustarCabecalhoXmlAutorizado = setting.ConsiderarCabecalhoXmlOobj,
                AtualizarQrCodeComAssinatura = setting.QrCodeNfceEnum != QrCodeNfceEnum.QrCode2 && process.IsEmissaoContigenciaNfce()
            };
            // Built last because ObterDadosDeEnvio reads the request, so every flag above must
            // already be set.
            chaveDeAutorizacaoDaNotaFiscal.dadosDeEnvio = _servicoDeAutorizacao.ObterDadosDeEnvio(chaveDeAutorizacaoDaNotaFiscal, setting.ConsiderarSchemasSefaz);
            return chaveDeAutorizacaoDaNotaFiscal;
        }

        /// <summary>
        /// Builds the same request as for sending, but with validation off and the preview flag
        /// passed down, so no new identifier is saved. The SEFAZ header is added only when
        /// configured and the XML has no declaration yet.
        /// </summary>
        public string VisualizarXmlDeEnvio(Process process, string xml, SettingCompany setting, string caminhoXml, bool somenteVisualizarXml)
        {
            var dadosAutorizacao = ObterChaveDeAutorizacao(process, setting, xml, somenteVisualizarXml);
            X509Certificate2 certificado = _servicoDoCertificado.CarregarCertificadoMais(process.CompanyId);
            var chaveDeAutorizacaoDaNotaFiscal = new RequisicaoDeAutorizacaoDaNotaFiscal(dadosAutorizacao, certificado)
            {
                tipoDeEmissao = ObterTipoDeEmissao(setting, process.ModelId).To<short>(),
                ValidarSchema = false,
                CscId = setting.CscId,
                Csc = setting.CodigoCsc,
                DevePreencherRespCSRT = setting.CsrtResponsavelTec,
                NotaTecnica2025_001_v100 = setting.QrCodeNfceEnum == QrCodeNfceEnum.QrCode3,
                AtualizarQrCodeComAssinatura = setting.QrCodeNfceEnum != QrCodeNfceEnum.QrCode2 && process.IsEmissaoContigenciaNfce()
            };
            XmlDocument documentoXml = _servicoDeAutorizacao.ObterDadosDeEnvio(chaveDeAutorizacaoDaNotaFiscal, setting.ConsiderarSchemasSefaz);
            if (setting.ConsiderarCabecalhoXmlOobj && !documentoXml.OuterXml.Contains("<?xml version="))
                return documentoXml.OuterXml.AtualizarCabecalhoSefaz();
            return documentoXml.OuterXml;
        }

        private ChaveDeAutorizacaoDaNotaFiscal ObterChaveDeAutorizacao(Process process, SettingCompany setting, string xml, bool somenteVisualizarXml = false)
        {
            int tipoEmissao = ObterTipoDeEmissao(setting, process.ModelId);
            return ObterChaveDeAutorizacaoNoXml(process, tipoEmissao, xml, setting, somenteVisualizarXml);
        }

        public ChaveDeAutorizacaoDaNotaFiscal ObterChaveDeAutorizacaoNoXml(Process process, int tipoEmissao, string xml, SettingCompany setting, bool somenteVisualizarXml)
        {
            // True only when the XML uses the portalfiscal namespace and does not contain the
            // other namespace tested here.
            bool considerarSchemaSefaz = xml.Contains("xmlns=\"http://www.portalfiscal.inf.br/nfe\"") && !xml.Contains("xmlns=\"http://www.oobj.com.br/nfe\"");
            bool gerarNovaChave = false;
            // An NFC-e in contingency that already has a key always keeps it, whatever the
            // emission type says.
            bool processaEmissaoContingencia = process.IsEmissaoContigenciaNfce() && !string.IsNullOrEmpty(process.KeyNfe);
            
            // With no key on the process, key data are taken from the send document, but only when
            // that document has a key.
            if (string.IsNullOrEmpty(process.KeyNfe))
            {
                var documentoEnvio = _servicoAuxiliarDoProcesso.ObterDocumentoDeEnvio(process);
                if (!string.IsNullOrEmpty(documentoEnvio.KeyNfe))
                {
                    process.KeyNfe = documentoEnvio.KeyNfe;
                    process.cDV = documentoEnvio.cDV;
                    process.cMDFe = documentoEnvio.cMDFe;
                    process.TipoDeEmissaoId = documentoEnvio.TipoDeEmissaoId;
                    process.xJust = documentoEnvio.xJust;
                    process.dhCont = documentoEnvio.dhCont;
                }
            }

            bool keyNfeIsEmpty = string.IsNullOrEmpty(process.KeyNfe);
            // && binds tighter than ||, so this is (configured type differs AND stored type is
            // Normal) OR stored type is zero or less. A stored type of 0 therefore always asks for
            // a new key.
            bool alterouTipoDeEmissao = tipoEmissao != process.TipoDeEmissaoId && process.TipoDeEmissaoId == (int) TipoDeEmissaoDaNfe.Normal || process.TipoDeEmissaoId <= 0;
            if (!processaEmissaoContingencia && (keyNfeIsEmpty || alterouTipoDeEmissao))
            {
                process.KeyNfe = string.Empty;
                gerarNovaChave = true;
            }

            // When a new key is needed, KeyNfe was emptied above, so an empty key is passed in.
            var chaveDeAutorizacaoDaNotaFiscal = _servicoDeAutorizacao.ObterChaveDeAutorizacaoDaNotaFiscal(xml, process.KeyNfe, considerarSchemaSefaz, setting.ConsiderarSchemasSefaz);
            chaveDeAutorizacaoDaNotaFiscal.Xml = xml;
            // When the key is kept, the check digit, cNF (taken from cMDFe) and tpEmis come from
            // the process so the request matches the stored key.
            if (!gerarNovaChave)
            {
                chaveDeAutorizacaoDaNotaFiscal.ide_cDV = process.cDV.To<short>();
                chaveDeAutorizacaoDaNotaFiscal.ide_cNF = process.cMDFe.To<long>();
                chaveDeAutorizacaoDaNotaFiscal.ide_tpEmis = process.tpEmis.To<short>();
                if (TipoDeEmissaoDaNfe.StatusDeContingencia.Contains(process.TipoDeEmissaoId))
                {
                    // For contingency emission types, justification and contingency time are
                    // filled from the process only when the XML did not set them.
                    if (string.IsNullOrEmpty(chaveDeAutorizacaoDaNotaFiscal.ide_xJust))
                    {
                        chaveDeAutorizacaoDaNotaFiscal.ide_xJust = process.xJust;
                    }
                    if (chaveDeAutorizacaoDaNotaFiscal.ide_dhCont == DateTime.MinValue)
                    {
                        chaveDeAutorizacaoDaNotaFiscal.ide_dhCont = process.dhCont;
                    }
                }

                return chaveDeAutorizacaoDaNotaFiscal;
            }

            // A new identifier is saved against the batch only for a real send, never for a
            // preview.
            if (!somenteVisualizarXml)
            {
                AtualizarIdentificadorDaNfe(process.BatchId, chaveDeAutorizacaoDaNotaFiscal);
            }
            return chaveDeAutorizacaoDaNotaFiscal;
        }
        /// <summary>
        /// Copies issuer, recipient, totals and issue time from the authorization request into the
        /// prior contingency event; ehEpecNfce is true only for the NFC-e model.
        /// </summary>
        private EventoPrevioDeEmissaoEmContingencia CriarEventoPrevioDeEmissaoEmContingencia(ChaveDeAutorizacaoDaNotaFiscal chaveDeAutorizacao, string modelId)
        {
            return new EventoPrevioDeEmissaoEmContingencia {
                IdLote = chaveDeAutorizacao.IdLote,
                versao = chaveDeAutorizacao.versao,
                cUF = chaveDeAutorizacao.ide_cUF,
                tpAmb = chaveDeAutorizacao.ide_tpAmb,
                versaoSchema = chaveDeAutorizacao.versaoSchema,
                ChaveDeAcesso = chaveDeAutorizacao.ChaveDeAcesso,
                CNPJ = chaveDeAutorizacao.emit_CNPJ,
                detEvento_IE = chaveDeAutorizacao.emit_IE,
                detEvento_tpNF = chaveDeAutorizacao.ide_tpNF,
                detEvento_dest_UF = chaveDeAutorizacao.dest_enderDest_UF,
                detEvento_dest_CNPJ = chaveDeAutorizacao.dest_CNPJ,
                detEvento_dest_CPF = chaveDeAutorizacao.dest_CPF,
                detEvento_dest_idEstrangeiro = chaveDeAutorizacao.dest_idEstrangeiro,
                detEvento_dest_vST = chaveDeAutorizacao.total_ICMSTot_vST,
                detEvento_dest_vICMS = chaveDeAutorizacao.total_ICMSTot_vICMS,
                detEvento_dest_vNF = chaveDeAutorizacao.total_ICMSTot_vNF,
                detEvento_dest_IE = chaveDeAutorizacao.dest_IE,
                detEvento_dhEmi = chaveDeAutorizacao.ide_dhEmi,
                TipoDoProcesso = "110140",
                mod = chaveDeAutorizacao.ide_mod,
                ehEpecNfce = modelId == MODELO_NFCE
            };
        }
        private void LerORetornoDaRequisicao(Process process, SettingCompany setting, TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoNfeAutorizacao retornoNfeAutorizacao)
        {
            var statusRetorno = retornoNfeAutorizacao.CodigoDeStatusDaAutorizacao;
            ProcessHist processStatus = ObterHistorico(retornoNfeAutorizacao, process.IsChargeBack, setting.ProvedorSefazId, ObterTipoDeEmissao(setting, process.ModelId), EventTypeEnum.Autorizacao);
            processStatus.BatchId = process.BatchId;
            processStatus.SituacaoEpec = process.StatusEpecIdEnum;
            // A document pending EPEC reconciliation that is now authorized is recorded as
            // reconciled.
            if (process.StatusEpecIdEnum == StatusEpecEnum.PendenteDeConciliacaoEPEC && processStatus.StatusIdEnum == ProcessStatusEnum.Authorized)
            {
                processStatus.SituacaoEpec = StatusEpecEnum.ConciliadoEPEC;
            }
            _processService.UpdateStatus(processStatus, true, false);

            // An NFC-e rejected with return code 704, when NaoEnviarDataNfce is on, is set up to
            // be sent again and skips files and cloud sync.
            if (process.ModelId == MODELO_NFCE && statusRetorno == 704 && processStatus.StatusIdEnum == ProcessStatusEnum.Rejected && setting.NaoEnviarDataNfce)
            {
                AtualizarParaReenvio(process);
                return;
            }
            
            if (processStatus.StatusIdEnum == ProcessStatusEnum.Authorized || processStatus.StatusIdEnum == ProcessStatusEnum.AuthorizedChargeBack)
            {
                ProcessarArquivosDoRetorno(process, setting, retornoNfeAutorizacao.XMLProc, retornoNfeAutorizacao.Protocolo.infProt_chNFe);
            }
            // Copied onto the in-memory process so the cloud sync step sees the new status.
            process.StatusIdEnum = processStatus.StatusIdEnum;
            AtualizarProcessParaSincCloud(process, setting);
        }

        /// <summary>
        /// Rebuilds the DANFE from the zipped XML stored on the process and then clears the batch's
        /// recreation flag; the XML file is not written again.
        /// </summary>
        private void RecriarDanfe(Process process, SettingCompany setting)
        {
            process.GetByKey();
            string conteudo = process.XmlSefaz.UnZipStr();
            conteudo = TenteRemoverQuebraDeLinhas(setting, process, conteudo, process.KeyNfe);
            TenteSalvarOArquivoDanfe(setting, process, conteudo, process.KeyNfe, out var fileNameDanfe);
            _processService.AtualizarRecriacaoDanfe(process.BatchId, false);
        }

        /// <summary>
        /// Runs the file output again from the stored XML. The web-client status is Processo only
        /// with digital receipt on and the process not already in a sync status.
        /// </summary>
        public void ProcessarArquivosDeRetorno(Process process, SettingCompany setting)
        {
            process.GetByKey();
            string conteudo = process.XmlSefaz.UnZipStr();
            conteudo = TenteRemoverQuebraDeLinhas(setting, process, conteudo, process.KeyNfe);
            var statusWebClient = setting.UsarCanhotoDigital ? StatusWebClientEnum.Processo : StatusWebClientEnum.Nenhum;
            if (StatusDeSincronizacao.Contains(process.StatusWebClientIdEnum))
            {
                statusWebClient = StatusWebClientEnum.Nenhum;
            }

            TenteSalvarOArquivoXmlAutorizado(setting, process, conteudo, process.KeyNfe, out var fileNameXml);
            TenteSalvarOArquivoDanfe(setting, process, conteudo, process.KeyNfe, out var fileNameDanfe);
            AtualizarProcessamentoDosArquivos(process, setting, false, EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao, statusWebClient);
            TenteSalvarAnexoNoDocumento(setting, process, fileNameXml, fileNameDanfe);
        }

        private void AtualizarProcessamentoDosArquivos(Process process, SettingCompany setting, bool gerarArquivo, EnvioDeEmailStatusEnum envioDeEmailStatusEnum, StatusWebClientEnum statusWebClientEnum)
        {
            string mensagem;
            try
            {
                // When e-mail is disabled the e-mail status is passed as 0.
                var envioEmail = setting.MailEnabled ? envioDeEmailStatusEnum : 0;
                _processService.AtualizarPedidoParaGerarArquivos(process.BatchId, gerarArquivo, envioEmail, statusWebClientEnum);
            }
            catch (Exception ex)
            {
                mensagem = string.Format("Erro ao atualizar processamento dos arquivos do documento {0}. Erro: [{1}] [{2}] \n [{3}]", process.KeyNfe, ex.Message, ex.InnerException, ex.StackTrace);
                _log.InfoFormat(mensagem);
                _processService.AddHistoricBy(process.BatchId, mensagem, ProcessStatusEnum.MaintenanceFile);
            }
        }

        /// <summary>
        /// Credit tracking reads the XML before line breaks are removed. When sending runs in the
        /// service or the DANFE is not manual, the files are only flagged for generation and
        /// nothing is saved here.
        /// </summary>
        private void ProcessarArquivosDoRetorno(Process process, SettingCompany setting, string conteudo, string chaveNfe)
        {
            process.GetByKey();
            AtualizarRastreioCreditoPresumidoAutorizado(process, setting, conteudo);
            conteudo = TenteRemoverQuebraDeLinhas(setting, process, conteudo, chaveNfe);
            if (setting.EnvioViaServico || !setting.GerarDanfeManualmente)
            {
                AtualizarProcessamentoDeArquivos(process, true);
                AtualizarProcessParaSincCloud(process, setting);
                return;
            }
            
            TenteSalvarOArquivoXmlAutorizado(setting, process, conteudo, chaveNfe, out var fileNameXml);
            TenteSalvarOArquivoDanfe(setting, process, conteudo, chaveNfe, out var fileNameDanfe);
            TenteEnviarOEmail(process, setting, EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao);
            AtualizarProcessParaSincCloud(process, setting);
            TenteSalvarAnexoNoDocumento(setting, process, fileNameXml, fileNameDanfe);
        }
         
        /// <summary>
        /// Does nothing without digital receipt. Outside the service it syncs directly, unless the
        /// process is already in a sync status; in the service it hands the process to
        /// AuxiliarCloud.
        /// </summary>
        private void AtualizarProcessParaSincCloud(Process process, SettingCompany setting)
        {
            if (!setting.UsarCanhotoDigital) return;
            if (!setting.EnvioViaServico)
            {
                DBInvOne.GetByKey<Process>(process.BatchId, null);
                if (StatusDeSincronizacao.Contains(process.StatusWebClientIdEnum)) return;
                _servicoAuxiliarCloud.SincronizarDocumentoComEventos(process);
            }
            else
            {
                _servicoAuxiliarCloud.AuxiliarCloud.AtualizarProcessParaSincCloud(process);
            }
        }
        
        private void AtualizarEventProcessParaSincCloud(EventProcessNfe eventProcess, SettingCompany setting)
        {
            // Event types listed by IgnoraSincronizacaoWebClient are never synced, even with
            // digital receipt on.
            if (EventoReformaTributariaTipos.IgnoraSincronizacaoWebClient(eventProcess.EventTypeEnum))
            {
                return;
            }

            if (!setting.UsarCanhotoDigital) return;
            if (!setting.EnvioViaServico)
            {
                _servicoAuxiliarCloud.SincronizarEventoComDocumento(eventProcess);
            }
            else
            {
                _servicoAuxiliarCloud.AuxiliarCloud.AtualizarEventProcessParaSincCloud(eventProcess);
            }
        }

        /// <summary>
        /// Marks the process only when the setting is on and the XML has at least one gCred
        /// element; parse errors are logged, not thrown.
        /// </summary>
        private void AtualizarRastreioCreditoPresumidoAutorizado(Process process, SettingCompany setting, string conteudo)
        {
            try
            {
                XmlDocument documento = new XmlDocument();
                documento.LoadXml(conteudo);

                if (!setting.GerarInformacoesCreditoPresumido || documento.GetElementsByTagName("gCred").Count <= 0)
                    return;

                process.CreditoPresumidoAutorizado = true;
                process.Update();
            }
            catch (Exception ex)
            {
                string mensagem = string.Format("Erro ao atualizar rastreio de crédito presumido para o documento {0}. Erro: [{1}] [{2}] \n [{3}]", process.KeyNfe, ex.Message, ex.InnerException, ex.StackTrace);
                _log.InfoFormat(mensagem);
                _processService.AddHistoricBy(process.BatchId, mensagem, ProcessStatusEnum.MaintenanceFile);
            }
        }
        
        /// <summary>
        /// A failure sets FALHOU_NO_ENVIO_DO_EMAIL, marks the batch's e-mail status as Erro and
        /// logs the error; it does not throw.
        /// </summary>
        private void TenteEnviarOEmail(Process process, SettingCompany setting, EnvioDeEmailStatusEnum envioDeEmailStatusEnum)
        {
            if (!setting.MailEnabled) return;
            try
            {
                _servicoDeEmail.SendMail(process.BatchId, false, true, envioDeEmailStatusEnum);
            }
            catch (Exception ex)
            {
                FALHOU_NO_ENVIO_DO_EMAIL = true;
                string mensagem = string.Format("Erro ao enviar o e-mail do documento {0}. Erro: [{1}] [{2}] \n [{3}]", process.KeyNfe, ex.Message, ex.InnerException, ex.StackTrace);
                _log.InfoFormat(mensagem);
                _processService.AtualizarPedidoParaGerarArquivos(process.BatchId, false, EnvioDeEmailStatusEnum.Erro,
                    StatusWebClientEnum.Nenhum);
                _processService.AddHistoricBy(process.BatchId, mensagem, ProcessStatusEnum.MaintenanceFile);
            }
        }
        /// <summary>
        /// A configured value of 0 means none was chosen, so Normal is used.
        /// </summary>
        private int ObterTipoDeEmissao(SettingCompany setting, string modelo)
        {
            int tipoDeEmissao = modelo == MODELO_NFCE ? setting.EmissionTypeNfceId : setting.EmissionTypeId;
            if (tipoDeEmissao != 0)
                return tipoDeEmissao;
            return (int) TipoDeEmissaoDaNfe.Normal;
        }
        /// <summary>
        /// Produces the regular DANFE first when its PDF is missing, then passes that path to
        /// SalvarDanfeCancelado.
        /// </summary>
        private void TesteSalvarOArquivoDanfeCancelado(SettingCompany setting, Process process)
        {
            string mensagem;
            try
            {
                var filePath = setting.ObterCaminhoDoDanfe(process.KeyNfe + ".pdf", process.DataDeAutorizacao, false);
                if (!File.Exists(filePath))
                {
                    TenteObterODanfDaNfe(process, setting);
                }
                _servicoDeImpressao.SalvarDanfeCancelado(filePath);
                mensagem = "Arquivo DANFe cancelado salvo no diretório " + filePath + ".";
                _processService.AddHistoricBy(process.BatchId, mensagem, ProcessStatusEnum.MaintenanceFile);
            }
            catch (Exception ex)
            {
                mensagem = $"Não foi possível salvar o Danfe para o documento {process.KeyNfe}. Erro: [{ex.Message}] [{ex.InnerException}] \n [{ex.StackTrace}]";
                _log.InfoFormat(mensagem);
                _processService.AddHistoricBy(process.BatchId, mensagem, ProcessStatusEnum.MaintenanceFile);
            }
        }
        /// <summary>
        /// Uses the stored XML and skips the simplified DANFE; somenteDownload is not read.
        /// </summary>
        public void TenteObterODanfDaNfe(Process process, SettingCompany setting, bool somenteDownload = false)
        {
            string conteudo = process.XmlSefaz.UnZipStr();
            TenteSalvarOArquivoDanfe(setting, process, conteudo, process.KeyNfe, out var fileNameDanfe, false);
        }

        /// <summary>
        /// The simplified DANFE runs outside the try, so its exceptions reach the caller. After
        /// that, download mode wins, then an existing valid file, then the custom layout, then the
        /// standard PDF. fileNameDanfe stays empty in download mode and on errors.
        /// </summary>
        private void TenteSalvarOArquivoDanfe(SettingCompany setting, Process process, string conteudo, string chaveAcesso, out string fileNameDanfe, bool tenteSalvarSimplificado = true)
        {
            if (tenteSalvarSimplificado)
                this.SalvarDanfeSimplifcada(process, setting, conteudo, chaveAcesso);
            string mensagem;
            string filePath = string.Empty;
            fileNameDanfe = string.Empty;
            try
            {
                if (setting.UsarCanhotoDigital && setting.CriarDanfeViaDownload)
                {
                    this.RealizarDownloadDoDanfe(process, conteudo, setting);
                    return;
                }
                if (!this.ArquivoDeDanfeExiste(process, setting))
                {
                    if (setting.UsarDanfeCustomizado)
                    {
                        filePath = this._servicoDeDanfeCustomizado.ObterFileNameDanfeCustomizada(process, conteudo, setting, false);
                        mensagem = "Arquivo DANFe salvo no diretório " + filePath + ".";
                        this._processService.AddHistoricBy(process.BatchId, mensagem, ProcessStatusEnum.MaintenanceFile);
                        fileNameDanfe = filePath;
                        this.GerarImpressao(setting, process, filePath);
                        return;
                    }
                    filePath = this._servicoDeImpressao.ObterArquivoPdfProcess(process, setting, conteudo, "PL_009k_NT2023_001_v120", false, setting.ObterDiretorioDoDanfe(process.DataDeAutorizacao, chaveAcesso + ".pdf", true), chaveAcesso, true, setting.LayoutLateralQrCode);
                    mensagem = "Arquivo DANFe salvo no diretório " + filePath + ".";
                    this._processService.AddHistoricBy(process.BatchId, mensagem, ProcessStatusEnum.MaintenanceFile);
                    fileNameDanfe = filePath;
                    this.GerarImpressao(setting, process, filePath);
                    return;
                }
                mensagem = "Arquivo DANFe já encontrada no caminho " + this.GetFileName(setting, process) + ".";
                fileNameDanfe = this.GetFileName(setting, process);
                this._processService.AddHistoricBy(process.BatchId, mensagem, ProcessStatusEnum.MaintenanceFile);
            }
            catch (Exception ex)
            {
                mensagem = $"Não foi possível salvar o DANFe para o documento {process.KeyNfe}. Erro: [{ex.Message}] [{ex.InnerException}] \n [{ex.StackTrace}]";
                _log.InfoFormat(mensagem);
                _processService.AddHistoricBy(process.BatchId, mensagem, ProcessStatusEnum.MaintenanceFile);
            }
        }

        /// <summary>
        /// Throws when no DANFE directory is set. A file counts only above 6 KB after integer
        /// division, so 7168 bytes gives 7 and passes while 7167 gives 6 and fails.
        /// </summary>
        private bool ArquivoDeDanfeExiste(Process process, SettingCompany setting)
        {
            CheckIfExistsPath(setting);
            var filePath = GetFileName(setting, process);

            if (!File.Exists(filePath))
                return false;
            else
            {
                var file = File.ReadAllBytes(filePath);
                return (file.Length / 1024 > 6);

            }
        }
        private string GetFileName(SettingCompany setting, Process process)
        {
            return setting.ObterCaminhoDoDanfe(process.KeyNfe + ".pdf", process.DataDeAutorizacao, false);
        }
        private void CheckIfExistsPath(SettingCompany settingCompany)
        {
            if (string.IsNullOrEmpty(settingCompany.GetPathToDanfe(null)))
                throw new Exception("Diretório do DANFe não foi configurado nos parâmetros de configuração para a empresa [{0}-{1}].".Fmt(settingCompany.CompanyId, settingCompany.CompanyName));
        }
        /// <summary>
        /// The PDF comes from the cloud service and is written over the target path; failures are
        /// logged, not thrown.
        /// </summary>
        private void RealizarDownloadDoDanfe(Process process, string conteudo, SettingCompany setting)
        {
            var bytes = new byte[0];
            var filename = setting.ObterCaminhoDoDanfe(process.KeyNfe + ".pdf", process.DataDeAutorizacao, true);

            try
            {
                bytes = _servicoAuxiliarCloud.ObterDanfePorDownload(process, conteudo, setting);
                File.WriteAllBytes(filename, bytes);
                var mensagem = "[Invent Apps] Arquivo salvo com sucesso no caminho " + filename;
                _log.InfoFormat(mensagem);
                _processService.AddHistoricBy(process.BatchId, mensagem, ProcessStatusEnum.MaintenanceFile);

            }
            catch (Exception ex)
            {
                var mensagem = "Erro ao salvar o arquivo PDF no diretório " + filename + ". Erro: " + ex.Message;
                _log.InfoFormat(mensagem);
                _processService.AddHistoricBy(process.BatchId, mensagem, ProcessStatusEnum.MaintenanceFile);
            }
        }
        /// <summary>
        /// Nothing happens unless automatic printing is on. A manual DANFE outside the service is
        /// printed at once; otherwise the process is queued as awaiting printing.
        /// </summary>
        private void GerarImpressao(SettingCompany setting, Process process, string caminhoDoArquivo)
        {
            if (setting.ImpressaoAutomatica)
            {
                if (setting.GerarDanfeManualmente && !setting.EnvioViaServico)
                {
                    _servicoDeImpressora.ImprimirDocumentoManualmente(process, caminhoDoArquivo);
                }
                else
                {
                    _servicoDeImpressora.AtualizarStatusProcesso(process.BatchId, StatusImpressaoEnum.AguardandoImpressao, "Arquivo aguardando impressão");
                }
            }
        }
        /// <summary>
        /// An existing XML is never overwritten, but its path is still reported as saved and
        /// returned; cancelamento is not read.
        /// </summary>
        private void TenteSalvarOArquivoXmlAutorizado(SettingCompany setting, Process process, string conteudo, string chaveAcesso, out string fileNameXml, bool cancelamento = false)
        {
            string filePath = setting.ObterCaminhoDoXmlSefaz("procNFe" + chaveAcesso + ".xml", process.DataDeAutorizacao, true);
            fileNameXml = string.Empty;
            string mensagem;
            try
            {
                if (!File.Exists(filePath))
                    File.WriteAllText(filePath, conteudo);

                mensagem = "Arquivo XML salvo no diretório " + filePath + ".";
                _processService.AddHistoricBy(process.BatchId, mensagem, ProcessStatusEnum.MaintenanceFile);
                fileNameXml = filePath;
            }
            catch (Exception ex)
            {
                mensagem = $"Erro ao salvar o arquivo XML no diretório {filePath}. Erro: [{ex.Message}] [{ex.InnerException}] \n [{ex.StackTrace}]";
                _log.InfoFormat(mensagem);
                _processService.AddHistoricBy(process.BatchId, mensagem, ProcessStatusEnum.MaintenanceFile);
            }
        }
    }
}
