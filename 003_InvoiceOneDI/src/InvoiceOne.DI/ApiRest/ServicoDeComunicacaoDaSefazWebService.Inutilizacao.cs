/*
 * Handles SBO document attachments, line-break removal in returned XML, and the SEFAZ requests for
 * number disabling, correction letters and ICMS extension events. Each request follows the same
 * path. The stored process or event is mapped into a request with the company certificate and sent
 * through the authorization service. The reply becomes a history, and the outcome decides whether
 * the status is updated, the document is synced to the cloud or files are generated. Each request
 * sends tpAmb 1 for production and 2 otherwise, with version 4.00 and one fixed schema version.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Collections.Concurrent;
using System.Drawing.Printing;
using System.IO;
using System.Xml.Schema;
using System.Xml.Serialization;
using InvoiceOne.DI;
using InvoiceOne.DI.Settings;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Events.Schemes.CCe;
using InvoiceOne.DI.Importers;
using NfeOobj400;
using DevExpress.Pdf;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using System.Net;
using System.Security.Policy;
using FastReport;
using sentNfe = global::NfeOobj400;
using InvoiceOne.DI.ApiRest.WebClient;
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Importers.DFe;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using TaxOne.DI;
using TaxOne.DI.ModelosFiscais;
using TaxOne.DI.Sbo;
using TaxOne.Tipos;
using NfeNs = NfeOobj400;
using TEnviNFe = NfeOobj400.TEnviNFe;
using TProtNFe = NfeOobj400.TProtNFe;

namespace InvoiceOne.DI.ApiRest
{
    public partial class ServicoDeComunicacaoDaSefazWebService : IServicoDeComunicacaoDaSefaz
    {
        /// <summary>
        /// Attaches the saved XML and/or DANFE to the SBO document when the settings ask for them.
        /// A file counts only when its own flag is on and its name is non-empty. For example, the
        /// XML flag on with an empty XML name and the DANFE flag off returns without touching SBO.
        /// Failures go to the batch history with MaintenanceFile status instead of being thrown.
        /// </summary>
        private void TenteSalvarAnexoNoDocumento(SettingCompany setting, Process process, string fileNameXml, string fileNameDanfe)
        {

            if (!setting.ImportarXmlParaAnexo && !setting.ImportarDanfeParaAnexo)
                return;

            var fnXml = setting.ImportarXmlParaAnexo && !string.IsNullOrEmpty(fileNameXml) ? fileNameXml : null;
            var fnDanfe = setting.ImportarDanfeParaAnexo && !string.IsNullOrEmpty(fileNameDanfe) ? fileNameDanfe : null;

            if (string.IsNullOrEmpty(fnXml) && string.IsNullOrEmpty(fnDanfe))
                return;

            string strMsg;
            try
            {
                AddAttachments(process, fnDanfe, fnXml);
                strMsg = string.Format("O(s) Anexo(s) foram atríbuido(s) com sucesso ao documento: {0}.", process.BatchId);
                _processService.AddHistoricBy(process.BatchId, strMsg, ProcessStatusEnum.MaintenanceFile, EnvioDeEmailStatusEnum.Nenhum);
            }
            catch (Exception e)
            {
                strMsg = string.Format("Erro ao atribuir os anexos para o documento  {0}. Erro: [{1}] [{2}] \n [{3}]", process.BatchId, e.Message, e.InnerException, e.StackTrace);
                _log.InfoFormat(strMsg);
                _processService.AddHistoricBy(process.BatchId, strMsg, ProcessStatusEnum.MaintenanceFile, EnvioDeEmailStatusEnum.Nenhum);
            }
        }

        /// <summary>
        /// Adds an attachment record and points the document at it inside one ConnTrans. Commit
        /// runs only after both Add and Update succeed, so a failure in either one never reaches
        /// Commit. Errors are logged and written to history, not thrown, and the two COM objects
        /// are released in every case.
        /// </summary>
        private void AddAttachments(Process process, string fileNameDanfe, string fileNameXml)
        {
            var cmp = process.CompanyId.Connect();
            var sboAttach = cmp.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oAttachments2) as SAPbobsCOM.Attachments2;
            var sboDoc = cmp.GetSboDoc(process.DocType, false, process.DocEntry);
            try
            {
                using (var connTrans = new ConnTrans())
                {
                    AdicionarLinhasDeAnexo(sboAttach, fileNameDanfe, fileNameXml);

                    if (sboAttach.Add() != 0)
                        cmp.ThrowLastError("Erro ao inserir o anexo");

                    // GetNewObjectKey returns the key of the attachment just added, and that key
                    // becomes the document's AttachmentEntry.
                    var entry = cmp.GetNewObjectKey().To<int>();
                    sboDoc.AttachmentEntry = entry;


                    if (sboDoc.Update() != 0)
                        cmp.ThrowLastError("Erro ao atualizar documento com anexo");

                    connTrans.Commit();
                }
            }
            catch (Exception e)
            {
                var strMsg = string.Format("Erro ao adicionar os Anexo ao documento. Erro: [{0}] [{1}] \n [{2}]", e.Message, e.InnerException, e.StackTrace);
                this._log.InfoFormat(strMsg);
                _processService.AddHistoricBy(process.BatchId, strMsg, ProcessStatusEnum.MaintenanceFile, EnvioDeEmailStatusEnum.Nenhum);
            }
            finally
            {
                if (sboAttach != null && System.Runtime.InteropServices.Marshal.IsComObject(sboAttach))
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(sboAttach);

                if (sboDoc != null && System.Runtime.InteropServices.Marshal.IsComObject(sboDoc))
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(sboDoc);
            }
        }

        /// <summary>
        /// The DANFE line is added before the XML line; an empty name adds no line.
        /// </summary>
        private static void AdicionarLinhasDeAnexo(SAPbobsCOM.Attachments2 sboAttach, string fileNameDanfe, string fileNameXml)
        {
            if (!string.IsNullOrEmpty(fileNameDanfe))
            {
                AdicionarLinhaDeAnexo(sboAttach, fileNameDanfe);
            }

            if (!string.IsNullOrEmpty(fileNameXml))
            {
                AdicionarLinhaDeAnexo(sboAttach, fileNameXml);
            }
        }

        /// <summary>
        /// Splits the path into the three parts SBO takes, e.g. C:\out\nota.xml gives SourcePath
        /// C:\out, FileName nota and FileExtension xml.
        /// </summary>
        private static void AdicionarLinhaDeAnexo(SAPbobsCOM.Attachments2 sboAttach, string fileName)
        {
            sboAttach.Lines.SourcePath = Path.GetDirectoryName(fileName);
            sboAttach.Lines.FileName = Path.GetFileNameWithoutExtension(fileName);
            sboAttach.Lines.FileExtension = Path.GetExtension(fileName).Replace(".", string.Empty);
            sboAttach.Lines.Override = SAPbobsCOM.BoYesNoEnum.tYES;
            sboAttach.Lines.Add();
        }

        /// <summary>
        /// Removes line breaks only when the setting asks for it. If removal throws, the error is
        /// logged and written to the batch history, and the original is returned. An empty result
        /// also falls back to the original, so the result is empty only when the input was.
        /// </summary>
        private string TenteRemoverQuebraDeLinhas(SettingCompany setting, Process process, string conteudo, string chaveAcesso)
        {
            if (!setting.RemoverQuebraLinhaRetornoDoc)
                return conteudo;

            var conteudoOrig = conteudo;
            string strMsg;
            try
            {
                conteudo = RemoverQuebraDeLinhas(conteudo);

                strMsg = "Removida quebra de linhas do documento " + chaveAcesso;
                _log.InfoFormat(strMsg);
            }
            catch (Exception e)
            {
                strMsg = string.Format("Erro ao remover quebra de linhas do xml. Erro: [{0}] [{1}] \n [{2}]", e.Message, e.InnerException, e.StackTrace);
                _log.InfoFormat(strMsg, process.BatchId);
                _processService.AddHistoricBy(process.BatchId, strMsg, ProcessStatusEnum.MaintenanceFile, EnvioDeEmailStatusEnum.Nenhum);
                conteudo = conteudoOrig;
            }

            if (string.IsNullOrEmpty(conteudo))
            {
                conteudo = conteudoOrig;
            }
            return conteudo;
        }

        /// <summary>
        /// Sends a number-disabling request for a standalone DisablingProcess. The state code comes
        /// from the mapped cUF and the model from GetModel, and CPF is sent only when the mapped
        /// CNPJ is empty. The return XML is saved before the optional cloud sync, and the history
        /// goes to DisablingMapperReturn last.
        /// </summary>
        public void EnvioInutilizacaoParaSefaz(DisablingProcess disabling, SettingCompany setting)
        {
            this._log.InfoFormat("Executando o lote [{0}]", disabling.Id);
            var processoDeInutilizacaoMapeado = new DisablingMapper(disabling);
            TInutNFe nFeToDisabling = processoDeInutilizacaoMapeado.GetNFeToDisabling();

            var ibgeCode = DBInvOne.GetByKey<StateIbgeCode>(nFeToDisabling.infInut.cUF.ParseEnumToString()) ?? new StateIbgeCode();

            var cert = _servicoDoCertificado.CarregarCertificadoMais(disabling.CompanyId);

            string model = GetModel(disabling, setting);
            var cnpj = !string.IsNullOrEmpty(nFeToDisabling.infInut.CNPJ);
            var servicoParametros = new RequisicaoDaInutilizacao(new EventoDeInutilizacaoDeLote()
            {
                cUF = ibgeCode.IbgeCode.To<short>(),
                CNPJ = cnpj ? nFeToDisabling.infInut.CNPJ : null,
                CPF = cnpj ? null : nFeToDisabling.infInut.CPF,
                mod = model.To<short>(),
                serie = nFeToDisabling.infInut.serie.To<short>(),
                numeroInicial = nFeToDisabling.infInut.nNFIni.To<long>(),
                numeroFinal = nFeToDisabling.infInut.nNFFin.To<long>(),
                tpAmb = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production ? (short)1 : (short)2,
                xJust = nFeToDisabling.infInut.xJust,
                DataInclusao = DateTime.Now,
                versao = "4.00",
                versaoSchema = "PL_009k_NT2023_001_v120"
            }, cert);

            var retorno = _servicoDeAutorizacao.PedidoDeInutilizacao(servicoParametros);

            DisablingProcessHist processReturn = ConverterRetornoEmProcessoDeInutilizacao(disabling, retorno,
                EventTypeEnum.Inutilizacao, setting);

            SalvarXmlRetornoInultilzacao(disabling, model, setting, retorno.XmlRetorno, processReturn);                                     

            // Only cStat 102, the same code ObterHistInutAutorizada looks for, triggers the cloud
            // sync.
            if (retorno.cStat == 102)
            {
                this.EnviarInutilizacaoParaWebClient(disabling, setting);
            }

            DisablingMapperReturn.ProcessReturn(processReturn);
        }

        /// <summary>
        /// Finds the fiscal model code for the disabling's sequence. ModeloFiscalReferencia (T0) is
        /// joined to NotaFiscalSequence (T1) on Referencia = Model, and T1 to DisablingProcess (T2)
        /// on SeqCode = ModelId. Rows are filtered by the disabling's ModelId, and with no match
        /// the result is an empty string.
        /// </summary>
        string GetModel(DisablingProcess disabling, SettingCompany setting)
        {
            var model = DBTaxOne.CreateObject<ModeloFiscalReferencia>();
            TableQuery queryModel = new TableQuery(model, true, "T0");

            var notaFiscalSequence = new NotaFiscalSequence(setting.CompanyDb);
            TableQuery queryNFSeqCode = new TableQuery(notaFiscalSequence, true, "T1");

            var processInutilizacion = DBInvOne.CreateObject<DisablingProcess>();
            TableQuery querryProcessInutilizacion = new TableQuery(processInutilizacion, true, "T2");

            queryNFSeqCode.Joins.Add(new Join(querryProcessInutilizacion, new WhereCollection(new QueryParam(notaFiscalSequence.Collumns[NotaFiscalSequence.FieldsName.SeqCode])
            {
                Value1Column = new QueryParam(processInutilizacion.Collumns[DisablingProcess.FieldsName.ModelId])
            })));

            queryModel.Joins.Add(new Join(queryNFSeqCode, new WhereCollection(
                new QueryParam(notaFiscalSequence.Collumns[NotaFiscalSequence.FieldsName.Model])
                {
                    Value1Column = new QueryParam(model.Collumns[ModeloFiscalReferencia.FieldsName.Referencia])
                }
                )));
            queryNFSeqCode.Where.Add(new QueryParam(
                processInutilizacion.Collumns[DisablingProcess.FieldsName.ModelId], disabling.ModelId));

            var modelEntity = model.FillCollection<ModeloFiscalReferencia>(queryModel).FirstOrDefault();
            if (modelEntity == null)
            {
                modelEntity = new ModeloFiscalReferencia();
                modelEntity.ModeloFiscal = string.Empty;
            }

            return modelEntity.ModeloFiscal;
        }

        /// <summary>
        /// Disabling path for an invoice Process. Unlike EnvioInutilizacaoParaSefaz, it sends the
        /// process ModelId directly as mod. It hands the history to DisablingMapperReturn before
        /// the cloud sync and saves the return XML last.
        /// </summary>
        private void EmitirEventoDeInutilizacaoDaNotaNaSefaz(long pBatchId, Process process, SettingCompany setting)
        {
            this._log.InfoFormat("Executando o lote [{0}]", pBatchId);
            var processoDeInutilizacaoMapeado = new DisablingMapper(process);
            TInutNFe nFeToDisabling = processoDeInutilizacaoMapeado.GetNFeToDisabling();

            var ibgeCode = DBInvOne.GetByKey<StateIbgeCode>(nFeToDisabling.infInut.cUF.ParseEnumToString()) ?? new StateIbgeCode();

            var cert = _servicoDoCertificado.CarregarCertificadoMais(process.CompanyId);

            var cnpj = !string.IsNullOrEmpty(nFeToDisabling.infInut.CNPJ);
            var servicoParametros = new RequisicaoDaInutilizacao(new EventoDeInutilizacaoDeLote()
            {
                cUF = ibgeCode.IbgeCode.To<short>(),
                CNPJ = cnpj ? nFeToDisabling.infInut.CNPJ : null,
                CPF = cnpj ? null : nFeToDisabling.infInut.CPF,
                mod = process.ModelId.To<short>(),
                serie = nFeToDisabling.infInut.serie.To<short>(),
                numeroInicial = nFeToDisabling.infInut.nNFIni.To<long>(),
                numeroFinal = nFeToDisabling.infInut.nNFFin.To<long>(),
                tpAmb = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production ? (short)1 : (short)2,
                xJust = nFeToDisabling.infInut.xJust,
                DataInclusao = DateTime.Now,
                versao = "4.00",
                versaoSchema = "PL_009k_NT2023_001_v120"
            }, cert);

            // The flag is set before the request, so it is already true if the call throws.
            TENTOU_COMUNICAR_COM_A_SEFAZ = true;

            var retorno = _servicoDeAutorizacao.PedidoDeInutilizacao(servicoParametros);

            var processReturn = ConverterRetornoEmProcessoDeInutilizacao(
                process, retorno, EventTypeEnum.Inutilizacao, setting);

            DisablingMapperReturn.ProcessReturn(processReturn);

            if (retorno.cStat == 102)
            {
                this.EnviarInutilizacaoParaWebClient(process, setting);
            }

            SalvarXmlRetornoInultilzacao(process, setting, retorno.XmlRetorno, processReturn);
        }

        /// <summary>
        /// This overload lets sync errors reach the caller, while the DisablingProcess overload
        /// catches them.
        /// </summary>
        private void EnviarInutilizacaoParaWebClient(Process process, SettingCompany setting)
        {
            if (!setting.UsarCanhotoDigital) return;

            _servicoAuxiliarCloud.SincronizarDocumentoComEventos(process);
        }

        /// <summary>
        /// A sync failure is recorded as an Erro WebClient history for the disabling instead of
        /// being thrown.
        /// </summary>
        private void EnviarInutilizacaoParaWebClient(DisablingProcess processInutilizacao, SettingCompany setting)
        {
            if (!setting.UsarCanhotoDigital) return;
            try
            {
                this._servicoAuxiliarCloud.SincronizarInutilizacao(processInutilizacao, null);
            }
            catch (Exception)
            {
                AtualizarHist(processInutilizacao, StatusWebClientEnum.Erro);
            }
        }

        /// <summary>
        /// Adds a disabling history row. Its text is the success message only for
        /// SincronizadoInutilizacao; any other status gets the error text plus the exception
        /// message, which is empty when no exception is passed.
        /// </summary>
        private static void AtualizarHist(DisablingProcess processInutilizacao, StatusWebClientEnum statusWebClient, Exception exception = null)
        {
            var histIinutilizacao = DBInvOne.CreateObject<DisablingProcessHist>();
            histIinutilizacao.DisablingId = processInutilizacao.Id;
            histIinutilizacao.StatusWebClientIdEnum = statusWebClient;
            histIinutilizacao.Hist = statusWebClient == StatusWebClientEnum.SincronizadoInutilizacao ?
                "Documento Sincronizado ao WebClient com sucesso." :
                "Erro ao sincronizar documento ao WebClient. -  " + exception?.Message;
            histIinutilizacao.Add();
        }

        /// <summary>
        /// Sends a correction letter for an event and records the result. On the processed status,
        /// the return XML is replaced by the merged proc-event XML before the history is built, so
        /// the merged document is what gets stored. The history is saved and the event status
        /// updated. Event files are generated only for Authorized. Errors mark the event
        /// ErrorInternal and are not rethrown.
        /// </summary>
        public void EnvioDeCartaDeCorrecaoParaSefaz(long pBatchId, int eventId, SettingCompany setting)
        {
            try
            {
                this._log.InfoFormat("Executando o lote [{0}]", pBatchId);
                var evento = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Processo");
                var process = DBInvOne.GetByKey<Process>(evento.ProcessBatchId, "Processo");
                _invoiceMapperFactory.CreatInvoiceMapper(process);
                Events.Schemes.CCe.TEnvEvento eventoCCe = _eventProcessService.ObterEventoDaCartaDeCorrecao(eventId);
                var empresa = _compService.GetByKey(evento.CompanyId);
                // Both CNPJ and CPF are filled from the company, and the correction text travels
                // in xJust.
                var parametros = new EventoDeCartaDeCorrecao()
                {
                    IdLote = eventoCCe.idLote.To<ulong>(),
                    cUF = eventoCCe.evento.infEvento.cOrgao.ParseEnumTo<short>(),
                    tpAmb = setting.EnviromentIdEnum == ProcessEnviromentEnum.Production ? (short)1 : (short)2,
                    versao = "4.00",
                    versaoSchema = "PL_009k_NT2023_001_v120",
                    CNPJ = empresa.TaxId1,
                    CPF = empresa.TaxIdCpf,
                    ChaveDeAcesso = eventoCCe.evento.infEvento.chNFe,
                    xJust = eventoCCe.evento.infEvento.detEvento.xCorrecao,
                    nSeqEvento = eventoCCe.evento.infEvento.nSeqEvento,
                    mod = process.ModelId.To<short>()
                };

                var cert = _servicoDoCertificado.CarregarCertificadoMais(process.CompanyId);
                var servicoParametros = new RequisicaoDaCartaDeCorrecao(parametros, cert);

                var retorno = _servicoDeAutorizacao.PedidoDeCartaDeCorrecao(servicoParametros);
                if (retorno.cStat == StatusEventoProcessado)
                {
                    retorno.XmlRetorno = ObterXmlProcEvent(retorno.XmlEnvio, retorno.XmlRetorno);
                }
                EventProcessHistNfe hist = ObterHistoricoDaCartaDeCorrecao(evento, setting, retorno);
                hist.Add();
                this._letterCorrentironReturnXml.UpdateEventStatus(hist.EventId, hist.ReturnId, hist.Hist);

                if (hist.StatusIdEnum != ProcessStatusEnum.Authorized)
                    return;

                // XmlProcEvento is stored zipped, so it is unzipped before files are generated
                // from it.
                var descompacting = hist.XmlProcEvento.UnZipStr();
                ProcessarArquivosDeEventos(evento, setting, descompacting);
            }
            catch (Exception e)
            {
                _eventProcessService.UpdateStatus(pBatchId, eventId, InvoiceOne.DI.Processes.ProcessStatusEnum.ErrorInternal, e.Message);
            }
        }

        /// <summary>
        /// Sends an ICMS extension event. The event is reloaded first, and the data come from the
        /// extension mapper and the invoice key. The history and status are handled by the
        /// extension service, and files are generated only for Authorized. Errors set the internal
        /// status and are rethrown, unlike in the correction-letter path.
        /// </summary>
        public void EmitirEventoDeProrrogacaoIcms(EventProcessNfe pEvento)
        {
            try
            {
                pEvento.GetByKey();
                var empresa = _compService.GetByKey(pEvento.CompanyId);
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(empresa.Id);
                var eventoProrrogacaoDados = new InvoiceMapperEventProrrogacao(pEvento).ObterEvento();
                var configuracao = _settingService.GetSettingByCompanyId(pEvento.CompanyId);
                var process = DBInvOne.GetByKey<Process>(pEvento.ProcessBatchId, "Processo");
                var chave = _invoiceMapperFactory.CreatInvoiceMapper(process).GetChaveNfe(process, true);
                var servicoParams = new RequisicaoDaProrrogacao(new EventoDeProrrogacaoIcms()
                {
                    cUF = eventoProrrogacaoDados.Uf,
                    CNPJ = empresa.PessoaFisica ? empresa.TaxIdCpf : empresa.TaxId1,
                    mod = process.ModelId.To<short>(),
                    serie = chave.SerieNfe.To<short>(),
                    numeroInicial =chave.NumeroNfe ,
                    numeroFinal = chave.NumeroNfe,
                    tpAmb = configuracao.EnviromentIdEnum == ProcessEnviromentEnum.Production ? (short)1 : (short)2,
                    DataInclusao = DateTime.Now,
                    versao = "4.00",
                    versaoSchema = "PL_009k_NT2023_001_v120",
                    ChaveDeAcesso = process.KeyNfe,
                    nProt = eventoProrrogacaoDados.Protocolo,
                    IdLote = process.BatchId.To<ulong>(),
                    IdPedido = eventoProrrogacaoDados.IdDoPedido,
                    ItensProrrogacaoIcms = eventoProrrogacaoDados.ItensProrrogacaoIcms,
                    IdPedidoCancelamento = eventoProrrogacaoDados.IdDoPedidoCancelamento,
                    TipoEvento = eventoProrrogacaoDados.TipoEvento,
                    DescEvento = eventoProrrogacaoDados.DescEvento,
                    nSeqEvento = eventoProrrogacaoDados.NumSeqEvento.To<string>(),
                    EhEnvioCancel = eventoProrrogacaoDados.EhEnvioCancel
                }, certificado)
                {
                    // The emission type is set on the request after construction, from the
                    // settings and the process model.
                    tipoDeEmissao = ObterTipoDeEmissao(configuracao, process.ModelId).To<short>()
                };

                var resultadoDoEvento = _servicoDeAutorizacao.PedidoDeProrrogacaoIcms(servicoParams);
                var hist = this._eventoProrrogacaoService.AdicionarHistoricoDeRetorno(pEvento, resultadoDoEvento,
                    configuracao);
                this._eventoProrrogacaoService.UpdateStatusByHist(hist, pEvento);
                if (hist.StatusIdEnum != ProcessStatusEnum.Authorized)
                    return;
                var descompacting = hist.XmlProcEvento.UnZipStr();
                ProcessarArquivosDeEventos(pEvento, configuracao, descompacting);

            }
            catch (Exception e)
            {
                this._eventoProrrogacaoService.UpdateStatusInternal(pEvento, e.Message);
                throw;
            }
        }


    }
}
