/*
 * Downloads CT-e documents and events from the tax authority's distribution service by NSU, stores
 * them as received documents, and registers or cancels the "Prestação de Serviço em Desacordo"
 * event for a received CT-e. DownloadDeEventosPorNsu sends one NSU request, may dump the raw files
 * to disk, imports each document, applies cancellation events to matching records, and then
 * advances the stored NSU. The event methods build a signed request and send it through the
 * kernel-resolved communicator. They then record the outcome through UpdateStatus, which writes a
 * history row and then saves the new status. ReceiptSetting rows are re-read from the database at
 * several points, so changes to the settings object passed in are not relied upon.
 */
using TaxOne.Cte.Sefaz;
using Nampula.DI;
using Ninject;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using TaxOne.Dominio.CTe.ReconhecimentoDeTranspoteEletronico.Auxiliares;
using TaxOne.Dominio.CTe.ReconhecimentoDeTranspoteEletronico.Sefaz;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Sefaz;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Companies;
using System.Security.Cryptography.X509Certificates;
using InvoiceOne.DI.Impressao;

namespace InvoiceOne.DI.Importers.DFe
{
    public class ServicoDistribuicaoDfeCte
    {
        private static readonly ILog Log = LogFactory.GetLog<ServicoDistribuicaoDfeCte>();
        /// <summary>
        /// Built per instance by LoadServices and only used in the constructor to resolve the
        /// communicator.
        /// </summary>
        private IKernel _kernel;
        private readonly IComunicadorDaSefazDoCte _servicoDeComunicacao;
        private readonly XmlProcService _xmlService = new XmlProcService();
        private readonly ReceivedHistStore _histStore = new ReceivedHistStore();
        /// <summary>
        /// Static, so one cancellation service instance is shared by every instance of this class.
        /// </summary>
        private static readonly ServicoDeCancelamentoDfe _servicoDeCancelamentoDfe = new ServicoDeCancelamentoDfe();
        private static readonly ServicoDeImpressaoPdf _servicoDeImpressao = new ServicoDeImpressaoPdf();
        private readonly ServicoDoCertificado _servicoDoCertificado = new ServicoDoCertificado();
        private readonly ImportService _importDocumentService = new ImportService();
        private readonly ServicoDeRecebimento _servicoDeRecebimento = new ServicoDeRecebimento();
        private readonly CompanySourceService _companyService = new CompanySourceService();

        /// <summary>
        /// Event type compared against IXml.TipoEvento to decide whether a distributed event
        /// cancels the CT-e; any other event type is ignored by the import path.
        /// </summary>
        private const string EVENTO_CANCELAMENTO = "110111"; // Cancelamento
        /// <summary>
        /// Fallback model returned by ObterModeloPelaChave when the key is too short to hold a
        /// model.
        /// </summary>
        private const string MODELO_CTE = "57"; // CT-e

        public ServicoDistribuicaoDfeCte()
        {
            // LoadServices must run first: it creates _kernel, and calling Get on a null kernel
            // would throw.
            LoadServices();
            _servicoDeComunicacao = _kernel.Get<IComunicadorDaSefazDoCte>();
        }

        private ReceiptSetting ObterConfiguracoes(int companyId)
        {
            // Loaded by company id; SalvarXlmNoDisco and SalvarPdfNoDisco use the result without
            // checking it for null.
            return DBInvOne.GetByKey<ReceiptSetting>(companyId);
        }

        public RetornoDoEventoDoDfe RegistrarDesacordoCte(int docReceivedId, string motivo)
        {
            // Loaded outside the try, so a failure to find the document propagates to the caller
            // instead of producing an error result.
            DocReceived doc = ObterDocReceived(docReceivedId);
            try
            {
                Entidade entidade = ObterEntidade(doc.CompanyId);
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(entidade.ID);

                var registroDeDesacordo = new RequisicaoDoDesacordoDoCte(ObterRequisicaoManifesto(doc, entidade, motivo), certificado);

                var retornoDoCte = _servicoDeComunicacao.RegistrarDesacordoDoCte(registroDeDesacordo);
                // Return codes 135 and 631 are both treated as acceptance; any other code marks
                // the document RejectDisagreement. The protocol and code are stored only on
                // acceptance, because ObterProtocoloDoEventoDeDesacordo reads them later.
                if (retornoDoCte.cStat == 135 || retornoDoCte.cStat == 631)
                {
                    UpdateStatus(doc, DocReceivedStatusEnum.Disagreement, retornoDoCte.xMotivo, string.Empty, DocReceivedEventEnum.DesacordoDoCte, retornoDoCte.XmlEnvio, retornoDoCte.XmlRetorno, retornoDoCte.nProt, retornoDoCte.cStat.To<string>());
                    return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.DesacordoDoCte, DocReceivedStatusEnum.Disagreement, true, retornoDoCte.cStat, retornoDoCte.xMotivo, retornoDoCte.nProt);
                }
                else
                {
                    UpdateStatus(doc, DocReceivedStatusEnum.RejectDisagreement, retornoDoCte.xMotivo, string.Empty, DocReceivedEventEnum.DesacordoDoCte, retornoDoCte.XmlEnvio, retornoDoCte.XmlRetorno);
                    return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.DesacordoDoCte, DocReceivedStatusEnum.RejectDisagreement, false, retornoDoCte.cStat, retornoDoCte.xMotivo, retornoDoCte.nProt);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Erro ao registrar Desacordo do CT-e.\n" + ex.Message, ex);
                if (doc != null)
                {
                    // On an exception the status is left unchanged and only the full exception
                    // text is recorded as a history entry, with no XML attached.
                    UpdateStatus(doc, doc.StatusEnum, ex.ToString(), string.Empty, DocReceivedEventEnum.DesacordoDoCte, string.Empty, string.Empty);
                }

                // cStat 0 in the returned result signals that no answer came back from the
                // service.
                return RetornoDoEventoDoDfe.Criar(DocReceivedEventEnum.DesacordoDoCte, doc == null ? DocReceivedStatusEnum.Error : doc.StatusEnum, false, 0, ex.Message);
            }
        }

        /// <summary>
        /// Builds the disagreement event body. The taxpayer id is the entity CNPJ with symbols
        /// removed when one exists, otherwise the CPF, and IsCnpj tells the serializer which of the
        /// two was used. The UF comes from the access key, not from the entity.
        /// </summary>
        private EventoDoDesacordoDoCte ObterRequisicaoManifesto(DocReceived doc, Entidade entidade, string motivo)
        {
            var ufChave = ObterUf(doc.KeyNfe);

            return new EventoDoDesacordoDoCte()
            {
                versao = "4.00",
                cUF = ufChave.To<short>(),
                tpAmb = doc.EnvironmentId.To<short>(),
                versaoSchema = "PL_009",
                mdeloCte = doc.Modelo,
                IsCnpj = !string.IsNullOrEmpty(entidade.CNPJ),
                CpfCnpj = string.IsNullOrEmpty(entidade.CNPJ) ? entidade.CPF.NoSimbols() : entidade.CNPJ.NoSimbols(),
                chCTe = doc.KeyNfe,
                dhEvento = DateTime.Now.ParseToUtcDateFomart(),
                tpEvento = "610110", // Desacordo
                nSeqEvento = "1",
                xOBS = motivo
            };
        }

        /// <summary>
        /// Takes the first two characters of the access key and passes them through an int
        /// conversion and back to text; a null or empty key gives an empty string, which the
        /// callers then convert to short.
        /// </summary>
        private string ObterUf(string chaveNfe)
        {
            if (!string.IsNullOrEmpty(chaveNfe))
            {
                return chaveNfe.Substring(0, 2).To<int>().To<string>();
            }

            return string.Empty;
        }

        /// <summary>
        /// Método por documento CT-e
        /// </summary>
        /// <param name="docReceivedId"></param>
        public void RegistrarCancelamentoDesacordoCte(int docReceivedId)
        {
            // The status checks below throw before the try block, so these precondition failures
            // reach the caller. Errors after that point are only logged and written to history.
            DocReceived doc = ObterDocReceived(docReceivedId);

            if (doc.StatusEnum == DocReceivedStatusEnum.DisagreementCanceled)
                throw new Exception($"CT-e {doc.KeyNfe}: o evento de Prestação de Serviço em Desacordo já foi cancelado.");

            // Only a document whose disagreement was accepted (status Disagreement) may be
            // cancelled; every other status is refused here.
            if (doc.StatusEnum != DocReceivedStatusEnum.Disagreement)
                throw new Exception($"CT-e {doc.KeyNfe}: não há evento de Prestação de Serviço em Desacordo homologado para cancelar.");

            var protocoloDoEventoDeDesacordo = ObterProtocoloDoEventoDeDesacordo(doc);

            if (string.IsNullOrEmpty(protocoloDoEventoDeDesacordo))
                throw new Exception($"CT-e {doc.KeyNfe}: protocolo de autorização do evento de Prestação de Serviço em Desacordo não localizado. O evento de cancelamento não pode ser gerado.");

            try
            {
                Entidade entidade = ObterEntidade(doc.CompanyId);
                var certificado = _servicoDoCertificado.CarregarCertificadoMais(entidade.ID);

                var cancelamento = new RequisicaoDoCancelamentoDoDesacordoDoCte(ObterRequisicaoDoCancelamentoDoDesacordo(doc, entidade, protocoloDoEventoDeDesacordo), certificado);

                var retornoDoEvento = _servicoDeComunicacao.RegistrarCancelamentoDoDesacordoDoCte(cancelamento);
                // Same acceptance codes as the disagreement event. On success the status becomes
                // DisagreementCanceled; on rejection the status is kept and the history message is
                // prefixed with the return code, for example "573 - ...".
                if (retornoDoEvento.cStat == 135 || retornoDoEvento.cStat == 631)
                {
                    UpdateStatus(doc, DocReceivedStatusEnum.DisagreementCanceled, retornoDoEvento.xMotivo, string.Empty, DocReceivedEventEnum.CancelamentoDoDesacordoDoCte, retornoDoEvento.XmlEnvio, retornoDoEvento.XmlRetorno, retornoDoEvento.nProt, retornoDoEvento.cStat.To<string>());
                    return;
                }
                else
                {
                    UpdateStatus(doc, doc.StatusEnum, $"{retornoDoEvento.cStat} - {retornoDoEvento.xMotivo}", string.Empty, DocReceivedEventEnum.CancelamentoDoDesacordoDoCte, retornoDoEvento.XmlEnvio, retornoDoEvento.XmlRetorno);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Erro ao registrar o Cancelamento do Desacordo do CT-e.\n" + ex.Message, ex);
                if (doc != null)
                {
                    UpdateStatus(doc, doc.StatusEnum, ex.ToString(), string.Empty, DocReceivedEventEnum.CancelamentoDoDesacordoDoCte, string.Empty, string.Empty);
                }
            }
        }

        /// <summary>
        /// Looks up the protocol of the accepted disagreement event for this document. It reads
        /// history rows with the DesacordoDoCte event and Disagreement status, newest first. For
        /// each row it prefers the stored ProtocoloEvento and falls back to the nProt element
        /// inside that row's zipped return XML. If no row yields one, it returns an empty string.
        /// </summary>
        private string ObterProtocoloDoEventoDeDesacordo(DocReceived doc)
        {
            var obj = DBInvOne.CreateObject<DocReceivedEventHist>();

            var query = new TableQuery(obj);
            query.Where.Add(new QueryParam(obj.Collumns[DocReceivedEventHist.FieldsName.DocReceivedId], doc.Id));
            query.Where.Add(new QueryParam(obj.Collumns[DocReceivedEventHist.FieldsName.EventId], DocReceivedEventEnum.DesacordoDoCte));

            var consultas = obj.FillCollection(query)
                .Where(c => c.StatusIdEnum == DocReceivedStatusEnum.Disagreement)
                .OrderByDescending(c => c.DateAdd)
                .ToList();

            foreach (var consulta in consultas)
            {
                if (!string.IsNullOrEmpty(consulta.ProtocoloEvento))
                {
                    return consulta.ProtocoloEvento;
                }

                var protocoloDoXmlDeRetorno = ObterProtocoloDoXmlDeRetorno(consulta.XmlFileRet);
                if (!string.IsNullOrEmpty(protocoloDoXmlDeRetorno))
                {
                    return protocoloDoXmlDeRetorno;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns an empty string for missing bytes, empty unzipped text, a document with no nProt
        /// element or any parse error. Otherwise it returns the text of the first nProt element
        /// found anywhere in the XML.
        /// </summary>
        private string ObterProtocoloDoXmlDeRetorno(byte[] xmlFileRet)
        {
            if (xmlFileRet == null || xmlFileRet.Length == 0)
            {
                return string.Empty;
            }

            try
            {
                var xmlRetorno = xmlFileRet.UnZipStr();
                if (string.IsNullOrEmpty(xmlRetorno))
                {
                    return string.Empty;
                }

                var xml = new XmlDocument();
                xml.LoadXml(xmlRetorno);

                var nProt = xml.GetElementsByTagName("nProt");
                return nProt.Count > 0 ? nProt[0].InnerText : string.Empty;
            }
            catch (Exception ex)
            {
                Log.Error("Erro ao obter o protocolo do evento de Desacordo do CT-e no XML de retorno.\n" + ex.Message, ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Mirrors ObterRequisicaoManifesto field for field except for the event type and the
        /// referenced disagreement protocol, so changes to one builder usually need the same change
        /// in the other.
        /// </summary>
        private EventoDoCancelamentoDoDesacordoDoCte ObterRequisicaoDoCancelamentoDoDesacordo(DocReceived doc, Entidade entidade, string protocoloDoDesacordo)
        {
            var ufChave = ObterUf(doc.KeyNfe);

            return new EventoDoCancelamentoDoDesacordoDoCte()
            {
                // Versões e schema fixos conforme MOC CT-e do evento de cancelamento do Desacordo da Prestação em Serviço
                versao = "4.00",
                cUF = ufChave.To<short>(),
                tpAmb = doc.EnvironmentId.To<short>(),
                versaoSchema = "PL_009",
                mdeloCte = doc.Modelo,
                IsCnpj = !string.IsNullOrEmpty(entidade.CNPJ),
                CpfCnpj = string.IsNullOrEmpty(entidade.CNPJ) ? entidade.CPF.NoSimbols() : entidade.CNPJ.NoSimbols(),
                chCTe = doc.KeyNfe,
                dhEvento = DateTime.Now.ParseToUtcDateFomart(),
                tpEvento = "610111", // Cancelamento do Desacordo
                nSeqEvento = "1",
                nProtEvPrestDes = protocoloDoDesacordo
            };
        }

        public RetornoDaConsultaDfe DownloadDeEventosPorNsu(ReceiptSetting receiptSetting)
        {
            // The passed object is only used for its EntityId; a fresh copy is read from the
            // database so the NSU and flags are current.
            receiptSetting = ObterConfiguracoes(receiptSetting.EntityId);

            var retornoDaConsulta = new RetornoDaConsultaDfe();
            // Loaded before the try, so an error here propagates and the finally block does not
            // run.
            Entidade entidade = ObterEntidade(receiptSetting.EntityId);

            try
            {
                if (NaoEstaLicenciadoParaBaixarDaSefaz(receiptSetting, entidade, retornoDaConsulta))
                {
                    return retornoDaConsulta;
                }

                var requisicaoDaDistribuicaoDfe = ObterRequisicaoDaDistribuicaoDfe(receiptSetting, entidade);

                var retornoDaRequisicao = _servicoDeComunicacao.ConsultaDFe(requisicaoDaDistribuicaoDfe);

                // Captured before SalvarUltimoNsu can change it, so history entries for this batch
                // record the NSU that was sent in the request.
                var nsuBanco = receiptSetting.CodigoNsuCte;

                if (retornoDaRequisicao.docZip.IsEmpty())
                {
                    // With no documents returned, only code 137 counts as success. Passing true to
                    // AtualizarTempoDeConsulta also stamps DataDoUltimoDocCte.
                    var sucesso = retornoDaRequisicao.cStat == 137;

                    retornoDaConsulta.Erro = !sucesso;
                    retornoDaConsulta.Menssagem = $"[{entidade.ID}] - [{entidade.NomeFantasia}]" +
                        $"\n{retornoDaRequisicao.cStat} - {retornoDaRequisicao.xMotivo}";

                    AtualizarTempoDeConsulta(receiptSetting, sucesso);
                    if (sucesso)
                    {
                        Log.Info($"Retorno do processo de download por NSU: {retornoDaConsulta.Menssagem}");
                    }
                    else
                    {
                        Log.Error($"Falha no processo de download por NSU: {retornoDaConsulta.Menssagem}");
                    }

                    return retornoDaConsulta;
                }

                // Reached only when documents came back; codes other than 137 and 138 abort before
                // anything is saved or the NSU moves.
                if (!SucessoSolicitacao(retornoDaRequisicao))
                {
                    retornoDaConsulta.Erro = true;
                    retornoDaConsulta.Menssagem = $"[{entidade.ID}] - [{entidade.NomeFantasia}]" +
                         $"\n{retornoDaRequisicao.cStat} - {retornoDaRequisicao.xMotivo}";
                    AtualizarTempoDeConsulta(receiptSetting);

                    Log.InfoFormat("Nenhum evento encontrado para empresa : [{0}] - [{1}].", entidade.ID, entidade.NomeFantasia);

                    return retornoDaConsulta;
                }

                // Raw files are written before import. An exception here or in AddPorSchema skips
                // SalvarUltimoNsu, so the same NSU range is requested again on the next run.
                SalvarXmlNoDisco(receiptSetting, retornoDaRequisicao, entidade);

                var documentos = AddPorSchema(receiptSetting, retornoDaRequisicao, entidade, nsuBanco);

                // Records that could not be parsed, were already present or failed entity
                // validation come back as empty objects without a key and are dropped here.
                retornoDaConsulta.DocReceiveds = documentos.Where(c => !string.IsNullOrEmpty(c.KeyNfe)).ToList();

                SalvarUltimoNsu(receiptSetting, retornoDaRequisicao);
            }
            catch (Exception ex)
            {
                Log.Error("Erro ao realizar download NSU.\n " + ex.Message, ex);

                AtualizarTempoDeConsulta(receiptSetting);

                retornoDaConsulta.Erro = true;
                retornoDaConsulta.Menssagem = $"[{entidade.ID}] - [{entidade.NomeFantasia}]" +
                       $"\n{ex.Message}";
            }
            finally
            {
                // Runs on every path, including the early returns, so the last-query timestamp is
                // written even when an earlier call already set it. The default argument here
                // never touches DataDoUltimoDocCte.
                AtualizarTempoDeConsulta(receiptSetting);
            }

            return retornoDaConsulta;
        }

        private bool NaoEstaLicenciadoParaBaixarDaSefaz(ReceiptSetting receiptSetting, Entidade entidade, RetornoDaConsultaDfe retornoDaConsulta)
        {
            // Any message from the license check is logged even when the entity is licensed. The
            // method returns true, after filling the error result, only when the check fails.
            var licenciado = receiptSetting.VerificarLicenciamentoDfe(out string msg);
            if (!string.IsNullOrEmpty(msg))
            {
                Log.Error("Licenciamento do TaxPlus - DF-e: " + msg);
            }

            if (licenciado)
                return false;

            retornoDaConsulta.Erro = true;
            retornoDaConsulta.Menssagem = $"[{entidade.ID}] - [{entidade.NomeFantasia}]\n{msg}";
            return true;
        }

        /// <summary>
        /// Runs only when zip saving is enabled and a directory is set. It groups the batch by six
        /// known schema names; files with any other schema are not written. Any failure is logged
        /// and rethrown as a plain exception carrying only the message.
        /// </summary>
        private void SalvarXmlNoDisco(ReceiptSetting receiptSetting, RetornoDistribuicaoCte retornoDaRequisicao, Entidade entidade)
        {
            if (!receiptSetting.SalvarArquivoZip || string.IsNullOrEmpty(receiptSetting.DiretorioArquivoZip))
            {
                return;
            }

            try
            {
                var deiretorio = receiptSetting.DiretorioArquivoZip;

                var docZip = retornoDaRequisicao.docZip.Where(c => c.schema.Equals("procCTe_v3.00.xsd")).ToList();
                var docZip400 = retornoDaRequisicao.docZip.Where(c => c.schema.Equals("procCTe_v4.00.xsd")).ToList();
                var docZipOS = retornoDaRequisicao.docZip.Where(c => c.schema.Equals("procCTeOS_v3.00.xsd")).ToList();
                var docZipOS400 = retornoDaRequisicao.docZip.Where(c => c.schema.Equals("procCTeOS_v4.00.xsd")).ToList();
                var docZipEvento = retornoDaRequisicao.docZip.Where(c => c.schema.Equals("procEventoCTe_v3.00.xsd")).ToList();
                var docZipEvento400 = retornoDaRequisicao.docZip.Where(c => c.schema.Equals("procEventoCTe_v4.00.xsd")).ToList();

                Savar(docZip, entidade, deiretorio, "procCTe_v3");
                Savar(docZip400, entidade, deiretorio, "procCTe_v4");
                Savar(docZipOS, entidade, deiretorio, "procCTeOS_v3");
                Savar(docZipOS400, entidade, deiretorio, "procCTeOS_v4");
                Savar(docZipEvento, entidade, deiretorio, "procEventoCTe_v3");
                Savar(docZipEvento400, entidade, deiretorio, "procEventoCTe_v4");
            }
            catch (Exception ex)
            {
                var msg = "Erro ao adicionar por schema.\n" + ex.Message;
                Log.Error(msg, ex);
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Writes each file to
        /// &lt;dir&gt;/ENTIDADE_&lt;id&gt;/CT-e/&lt;tipo&gt;/&lt;tipo&gt;_NSU_&lt;nsu&gt;.xml. For
        /// example, entity 7, type "procCTe_v4" and NSU 000000000000123 give
        /// ENTIDADE_7/CT-e/procCTe_v4/procCTe_v4_NSU_000000000000123.xml. The folders are created
        /// even when the list is empty, and an existing file with the same name is overwritten.
        /// </summary>
        private void Savar(List<ArquivoZipDoCte> arquivos, Entidade entidade, string deiretorio, string tipo)
        {
            var direetorio = Path.Combine(deiretorio, $"ENTIDADE_{entidade.ID}");
            var direetorioDaNota = Path.Combine(direetorio, "CT-e");
            if (!Directory.Exists(direetorioDaNota))
            {
                Directory.CreateDirectory(direetorioDaNota);
            }

            var direetorioDoTipo = Path.Combine(direetorioDaNota, tipo);
            if (!Directory.Exists(direetorioDoTipo))
            {
                Directory.CreateDirectory(direetorioDoTipo);
            }

            foreach (var arquivo in arquivos)
            {
                File.WriteAllText(Path.Combine(direetorioDoTipo, $"{tipo}_NSU_" + arquivo.NSU + ".xml"), arquivo.ArquivoDescompactado);
            }
        }

        /// <summary>
        /// Exceptions are logged and swallowed, because this is called from both the catch and the
        /// finally of DownloadDeEventosPorNsu and must not replace the result.
        /// </summary>
        private void AtualizarTempoDeConsulta(ReceiptSetting receiptSetting, bool nehumDocEncontrado = false)
        {
            try
            {
                var dateNow = DateTime.Now;
                // GetByKey is called on the setting before the timestamp fields are set and saved.
                receiptSetting.GetByKey();
                receiptSetting.SetAutoLog(false);
                receiptSetting.UltimaConsultaCtePorNsu = dateNow;
                if (nehumDocEncontrado)
                {
                    receiptSetting.DataDoUltimoDocCte = dateNow;
                }
                receiptSetting.Update();
            }
            catch (Exception ex)
            {
                Log.Error("Erro ao realizar atualização do tempo de consulta.\n " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Splits the batch into documents (CT-e and CT-e OS, versions 3.00 and 4.00) and events.
        /// Documents are imported first, so a cancellation event in the same batch finds the record
        /// just created.
        /// </summary>
        private List<DocReceived> AddPorSchema(ReceiptSetting receiptSetting, RetornoDistribuicaoCte retornoDaRequisicao, Entidade entidade, string cdNsu)
        {
            var documentos = new List<DocReceived>();
            try
            {
                var procs = retornoDaRequisicao.docZip
                 .Where(c => (c.schema.Equals("procCTe_v3.00.xsd") || c.schema.Equals("procCTe_v4.00.xsd")
                 || c.schema.Equals("procCTeOS_v3.00.xsd") || c.schema.Equals("procCTeOS_v4.00.xsd"))).ToList();

                var eventos = retornoDaRequisicao.docZip
                    .Where(c => (c.schema.Equals("procEventoCTe_v3.00.xsd") || c.schema.Equals("procEventoCTe_v4.00.xsd"))).ToList();

                var documentoDoProcCTe = procs.Select(cte => AddProcCTe(receiptSetting, cte, retornoDaRequisicao, entidade, cdNsu)).ToList();
                documentos.AddRange(documentoDoProcCTe);

                // The results are discarded; ToList is what forces the lazy Select to run, and
                // without it no event would be processed.
                eventos.Select(cte => AddProcEvento(cte, entidade, cdNsu, retornoDaRequisicao, receiptSetting)).ToList();
            }
            catch (Exception ex)
            {
                var msg = "Erro ao adicionar por schema.\n" + ex.Message;
                Log.Error(msg, ex);
                throw new Exception(msg);
            }

            return documentos;
        }

        private DocReceived AddProcEvento(ArquivoZipDoCte docZip, Entidade entidade, string cdNsu,
           RetornoDistribuicaoCte retornoDaRequisicao, ReceiptSetting receiptSetting)
        {
            // Pipe characters are removed from the XML before parsing; the same cleaned text is
            // what gets stored and logged.
            var xmlRetorno = docZip.ArquivoDescompactado.Replace("|", "");
            try
            {
                IXml cteProc = _xmlService.GetXml(xmlRetorno);
                // An unparseable event yields an empty record, which the download result filters
                // out.
                if (cteProc == null) return DBInvOne.CreateObject<DocReceived>();

                var nsu = docZip.NSU;

                var docReceived = ObterDocumentoPorChave(cteProc.ChNFe, cteProc.TpAmb.To<short>(), entidade.ID);

                // When no record exists for the key, environment and entity, only a cancellation
                // event creates one; other events for unknown documents are ignored.
                if (string.IsNullOrEmpty(docReceived.KeyNfe))
                {
                    if (cteProc.TipoEvento.Equals(EVENTO_CANCELAMENTO))
                    {
                        return CriarDocumentoPorEventoDeCancelamento(docZip, entidade, nsu, retornoDaRequisicao, cteProc, receiptSetting, xmlRetorno);
                    }

                    return docReceived;
                }

                AtualizarPorEvento(docReceived, nsu, xmlRetorno, retornoDaRequisicao, cteProc, receiptSetting);
                return docReceived;
            }
            catch (Exception ex)
            {
                var msg = $"Erro ao adicionar Evento: {xmlRetorno}.\n{ex.Message}";
                Log.Error(msg, ex);
                // Rethrown after logging the whole event XML; AddPorSchema then wraps it and the
                // batch aborts before the NSU is saved.
                throw;
            }

            return DBInvOne.CreateObject<DocReceived>();
        }

        /// <summary>
        /// Creates a placeholder record for a CT-e known only from its cancellation event. It is
        /// already Canceled, excluded from inclusion, and holds the zipped event XML as its file.
        /// AddProcCTe later completes it if the CT-e itself arrives.
        /// </summary>
        private DocReceived CriarDocumentoPorEventoDeCancelamento(ArquivoZipDoCte docZip, Entidade entidade, string nsuDoEvento,
           RetornoDistribuicaoCte retornoDaRequisicao, IXml evento, ReceiptSetting receiptSetting, string xmlRetorno)
        {
            var received = DBInvOne.CreateObject<DocReceived>();
            received.KeyNfe = evento.ChNFe;
            received.CompanyId = entidade.ID;
            received.EnvironmentId = evento.TpAmb.To<short>();
            received.Modelo = ObterModeloPelaChave(evento.ChNFe);
            received.ImportSource = ImportSourceEnum.Sefaz;
            received.XmlFile = xmlRetorno.ZipStr();
            received.CodigoNsu = docZip.NSU;
            received.DateAdd = DateTime.Now;
            received.StatusEnum = DocReceivedStatusEnum.Canceled;
            received.SefazId = evento.Stat;
            received.IncludeDocument = false;
            // Add must come before UpdateStatus, which needs the record id for the history entry
            // and then saves again.
            received.Add();

            UpdateStatus(received, DocReceivedStatusEnum.Canceled, "CT-e Cancelada na Sefaz.",
                    nsuDoEvento, DocReceivedEventEnum.DowloadNsu, retornoDaRequisicao.XmlEnvio, xmlRetorno);

            // The SAP-side cancellation runs only when DeveCanelarCteNoSapViaEventoSefaz is set;
            // the local record is cancelled either way.
            if (!receiptSetting.DeveCanelarCteNoSapViaEventoSefaz)
            {
                return received;
            }

            _servicoDeCancelamentoDfe.CancelarNfeNoSap(received, false);

            return received;
        }

        private static string ObterModeloPelaChave(string chave)
        {
            // Posições 21-22 da chave (índice 20-21) = modelo do documento
            // 57 = CT-e, 65 = NFC-e, 55 = NF-e
            if (!string.IsNullOrEmpty(chave) && chave.Length >= 22)
            {
                // For a 44-digit key with "57" in those positions this returns "57"; a null key or
                // one shorter than 22 characters falls back to MODELO_CTE.
                return chave.Substring(20, 2);
            }
            return MODELO_CTE; // default CT-e
        }

        private void AtualizarPorEvento(DocReceived docReceived, string cdNsu, string xmlRetorno,
            RetornoDistribuicaoCte retornoDaRequisicao, IXml evento, ReceiptSetting receiptSetting)
        {
            // An already cancelled record is skipped, so re-downloading the same cancellation
            // event adds no second history entry or SAP cancellation.
            if (docReceived.StatusEnum == DocReceivedStatusEnum.Canceled) return;

            if (!evento.TipoEvento.Equals(EVENTO_CANCELAMENTO)) return;

            // Set before UpdateStatus because the Update inside it is what saves this value.
            docReceived.SefazId = evento.Stat;
            UpdateStatus(docReceived, DocReceivedStatusEnum.Canceled, "CT-e Cancelada na Sefaz.",
                cdNsu, DocReceivedEventEnum.DowloadNsu, retornoDaRequisicao.XmlEnvio, xmlRetorno);

            if (!receiptSetting.DeveCanelarCteNoSapViaEventoSefaz) return;

            _servicoDeCancelamentoDfe.CancelarNfeNoSap(docReceived, false);
        }

        /// <summary>
        /// Imports one CT-e. A record already present with any status other than Canceled is left
        /// alone, and an empty object is returned so it drops from the result. A Canceled record
        /// came from an earlier cancellation event and gets completed from this XML. A new key goes
        /// through entity validation and import.
        /// </summary>
        private DocReceived AddProcCTe(ReceiptSetting receiptSetting, ArquivoZipDoCte docZip, RetornoDistribuicaoCte retornoDaRequisicao,
                   Entidade entidade, string cdNsu)
        {
            var docReceived = DBInvOne.CreateObject<DocReceived>();
            var xmlDeRetorno = docZip.ArquivoDescompactado.Replace("|", "");
            var cteProc = _xmlService.GetXml(xmlDeRetorno);
            if (cteProc == null) return docReceived;

            var documentoExistente = ObterDocumentoPorChave(cteProc.ChNFe, cteProc.TpAmb.To<short>(), entidade.ID);
            if (!string.IsNullOrEmpty(documentoExistente.KeyNfe))
            {
                if (documentoExistente.StatusEnum == DocReceivedStatusEnum.Canceled)
                {
                    return AtualizarProcCteDeDocumentoCancelado(documentoExistente, receiptSetting, docZip, retornoDaRequisicao,
                        entidade, cdNsu, xmlDeRetorno, cteProc);
                }

                return docReceived;
            }

            docReceived = DBInvOne.CreateObject<DocReceived>();
            try
            {
                // CompanyDb is taken from the entity that made the request before the parameters
                // are used for both the redirect lookup and the XML entity check.
                var parametros = _importDocumentService.ObterDadosEmpresa(xmlDeRetorno, InOrOutEnum.Entrada);
                parametros.CompanyDb = entidade.CompanyDb;
                var validado = ValidarEntidade(parametros, entidade);

                // When the XML's parties do not match the entity, nothing is imported and an empty
                // object is returned.
                if (!_importDocumentService.ValidaEntidadeDoXml(parametros, entidade.ID)) //Non Valid company 
                    return docReceived; ;

                if (validado.DeveAtualizaDocumento)
                {
                    docReceived = _importDocumentService.AddBySefaz(xmlDeRetorno, InOrOutEnum.Entrada, validado.Entidade.ID);

                    // The destination entity's settings replace the original ones, so
                    // DeveInserirDocumento below follows the destination's configuration.
                    receiptSetting = validado.ReceiptSetting;
                    AddHistEntidade(docReceived, validado, entidade);
                }
                else
                {
                    docReceived = _importDocumentService.AddBySefaz(xmlDeRetorno, InOrOutEnum.Entrada, entidade.ID);
                }

                SalvarXlmNoDisco(docReceived);
                SalvarPdfNoDisco(docReceived);
                // The history entry is written before the status is changed below, so it records
                // the status AddBySefaz left on the record.
                AddHistoricoEvento(docReceived, "O documento xml recebido com sucesso.", DocReceivedEventEnum.DowloadNsu,
                    cdNsu, retornoDaRequisicao.XmlEnvio, xmlDeRetorno);

                docReceived.StatusEnum = DocReceivedStatusEnum.DocFoundSefaz;
                docReceived.IncludeDocument = _importDocumentService.DeveInserirDocumento(docReceived, receiptSetting);
                docReceived.Update();

                return docReceived;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                throw;
            }

            return docReceived;
        }

        /// <summary>
        /// Fills a cancellation-created placeholder with the CT-e data while keeping it Canceled
        /// and excluded from inclusion. The comments field joins InfAdFisco and InfCpl with a
        /// newline, is capped at 4000 characters and is trimmed. Errors are logged and swallowed,
        /// returning an empty object.
        /// </summary>
        private DocReceived AtualizarProcCteDeDocumentoCancelado(DocReceived docReceived, ReceiptSetting receiptSetting, ArquivoZipDoCte docZip, RetornoDistribuicaoCte retornoDaRequisicao,
            Entidade entidade, string cdNsu, string xmlDeRetorno, IXml cteProc)
        {
            try
            {
                var parametros = _importDocumentService.ObterDadosEmpresa(xmlDeRetorno, InOrOutEnum.Entrada);
                parametros.CompanyDb = entidade.CompanyDb;
                // Same entity check as a new import; a mismatch leaves the placeholder untouched.
                if (!_importDocumentService.ValidaEntidadeDoXml(parametros, entidade.ID)) //Non Valid company 
                    return DBInvOne.CreateObject<DocReceived>();

                docReceived.XmlFile = xmlDeRetorno.ZipStr();
                docReceived.DateReceived = cteProc.DhEmi;
                docReceived.DocDateReceived = cteProc.DhRecbto;
                docReceived.Serial = cteProc.Nf;
                docReceived.Serie = cteProc.SeriesStr;
                docReceived.Modelo = cteProc.Model.To<string>();
                docReceived.DocTotal = cteProc.TotalNf;
                docReceived.ProtocolNumber = cteProc.Prot;
                docReceived.XmlTypeEnum = cteProc.XmlType;
                docReceived.CodigoNsu = docZip.NSU;
                docReceived.Comments = (cteProc.InfAdFisco + "\n" + cteProc.InfCpl).MaxLength(4000).SafeTrim();
                docReceived.StatusEnum = DocReceivedStatusEnum.Canceled;
                docReceived.IncludeDocument = false;
                docReceived.Update();

                SalvarXlmNoDisco(docReceived);
                SalvarPdfNoDisco(docReceived);
                // The history entry uses the NSU of the file itself rather than the batch NSU
                // passed in.
                AddHistoricoEvento(docReceived, "O documento xml recebido com sucesso.", DocReceivedEventEnum.DowloadNsu,
                    docZip.NSU, retornoDaRequisicao.XmlEnvio, xmlDeRetorno);

                return docReceived;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }

            return DBInvOne.CreateObject<DocReceived>();
        }

        /// <summary>
        /// Writes a history note naming both the requesting entity and the entity the document was
        /// moved to.
        /// </summary>
        private void AddHistEntidade(DocReceived doc, DadosDeValidacao dadosDeValidacao, Entidade entidadeDeOrigem)
        {
            var entidade = dadosDeValidacao.Entidade;
            var hist = "Alterada Entidade do documento devido à Validação CNPJ/CPF/IE. " +
                $"Entidade de origem [{entidadeDeOrigem.ID}] - [{entidadeDeOrigem.RazaoSocial}] " +
                $"destino [{entidade.ID}] - [{entidade.RazaoSocial}].";

            _histStore.AddHistoricBy(doc.Id, hist, doc.StatusEnum);
        }

        private DadosDeValidacao ValidarEntidade(ParametrosDeConsultaEntidade parametros, Entidade entidade)
        {
            var dadosDeValidacao = new DadosDeValidacao { DeveAtualizaDocumento = false };
            return ValidarInscricaoEstadual(parametros, entidade, dadosDeValidacao);
        }

        /// <summary>
        /// The document is moved only when the lookup finds exactly one matching entity. That
        /// entity must also differ from the requesting one and have a ReceiptSetting row. Zero
        /// matches, two or more matches or a missing setting all keep the original entity.
        /// </summary>
        private DadosDeValidacao ValidarInscricaoEstadual(ParametrosDeConsultaEntidade parametros, Entidade entidade, DadosDeValidacao dadosDeValidacao)
        {
            var entidades = _companyService.ObterEntidadesPorCpfCnpjIeCompanyDb(parametros);
            if (entidades.Count > 1) return dadosDeValidacao;

            var entidadeOrigem = entidades.FirstOrDefault();

            if (entidadeOrigem == null) return dadosDeValidacao;

            var entidadeDestino = ObterEntidade(entidadeOrigem.Id);

            if (entidade.ID == entidadeDestino.ID) return dadosDeValidacao;

            var receiptSetting = ObterConfiguracoes(entidadeDestino.ID);
            if (receiptSetting == null) return dadosDeValidacao;

            return new DadosDeValidacao { DeveAtualizaDocumento = true, Entidade = entidadeDestino, ReceiptSetting = receiptSetting };
        }

        /// <summary>
        /// Writes the XML as Cte&lt;key&gt;.xml in UTF-8 without a byte-order mark when archiving
        /// is enabled. Directory creation sits outside the try, so a bad path propagates. Write
        /// errors are only logged. When AttachAuthorizedXml is set, the path is then registered as
        /// an attachment.
        /// </summary>
        public void SalvarXlmNoDisco(DocReceived doc)
        {
            ReceiptSetting receiptSetting = ObterConfiguracoes(doc.CompanyId);
            if (!receiptSetting.ArquivarXmlNsuCte)
            {
                return;
            }

            CriarDiretorio(receiptSetting.ArquivoXmlNsuCtePath);

            var fileName = Path.Combine(receiptSetting.ArquivoXmlNsuCtePath, "Cte" + doc.KeyNfe + ".xml");

            try
            {
                var xml = doc.XmlFile.UnZipStr();
                File.WriteAllText(fileName, xml, new UTF8Encoding(false));
            }
            catch (Exception ex)
            {
                Log.Error("Erro ao inserir documento no disco.\n " + ex.Message, ex);
            }

            if (!receiptSetting.AttachAuthorizedXml)
            {
                return;
            }

            SalvarAnexo(doc, fileName);
        }

        /// <summary>
        /// Failures while creating the folder or rendering the PDF go to the document's history
        /// rather than the log and skip the attachment.
        /// </summary>
        private void SalvarPdfNoDisco(DocReceived doc)
        {
            ReceiptSetting receiptSetting = ObterConfiguracoes(doc.CompanyId);
            if (!receiptSetting.ArquivarPdfNsu)
            {
                return;
            }

            string fileName;

            try
            {
                CriarDiretorio(receiptSetting.ArquivoPdfNsuPath);

                fileName = Path.Combine(receiptSetting.ArquivoPdfNsuPath, "Cte" + doc.KeyNfe + ".pdf");
                // The path returned by the print service replaces the one built above and is the
                // one attached.
                fileName = _servicoDeImpressao.ObterArquivoPdf(doc, false, fileName);
            }
            catch (Exception ex)
            {
                var errorMessage = "Erro ao inserir arquivo PDF do documento no disco.\n " + ex.Message;
                _histStore.AddHistoricBy(doc.Id, errorMessage, doc.StatusEnum);
                return;
            }

            if (!receiptSetting.AttachAuthorizedPdf)
            {
                return;
            }

            SalvarAnexo(doc, fileName);
        }

        /// <summary>
        /// Stores the directory, the name without extension and the extension with its dot
        /// separately, so C:\pdf\Cte123.pdf becomes "C:\pdf", "Cte123" and ".pdf". The date is
        /// stored without the time, and errors are logged and swallowed.
        /// </summary>
        private static void SalvarAnexo(DocReceived doc, string nomeArquivo)
        {
            if (string.IsNullOrEmpty(nomeArquivo))
            {
                return;
            }

            var obj = DBInvOne.CreateObject<DocReceivedAttach>();
            try
            {
                var finF = new FileInfo(nomeArquivo);

                obj.DocReceivedId = doc.Id;
                obj.CompanyId = doc.CompanyId;
                obj.FilePath = finF.DirectoryName;
                obj.FileName = Path.GetFileNameWithoutExtension(finF.Name);
                obj.FileExt = finF.Extension;
                obj.DateAdd = DateTime.Now.Date;
                obj.Add();
            }
            catch (Exception ex)
            {
                Log.Error("Erro ao anexar documento.\n " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Records an event in history with the document's current status, without changing or
        /// saving the status.
        /// </summary>
        private void AddHistoricoEvento(DocReceived docReceved, string messageHist,
            DocReceivedEventEnum eventEnum, string cdNsu, string xmlEnvio, string xmlRetorno)
        {
            _histStore.AddHistoricEventBy(docReceved.Id, messageHist, docReceved.StatusEnum, eventEnum, cdNsu, xmlEnvio, xmlRetorno);
        }

        /// <summary>
        /// Writes the history row first and then saves the new status. The optional protocol and
        /// event code are passed only on accepted events, and ObterProtocoloDoEventoDeDesacordo
        /// reads them back later.
        /// </summary>
        private void UpdateStatus(DocReceived docReceved, DocReceivedStatusEnum receivedStatusEnum, string messageHist, string cdNsu,
                                  DocReceivedEventEnum eventEnum, string xmlEnv, string xmlRet, string protocoloEvento = "", string codigoEvento = "")
        {
            _histStore.AddHistoricEventBy(docReceved.Id, messageHist, receivedStatusEnum, eventEnum, cdNsu, xmlEnv, xmlRet, protocoloEvento, codigoEvento);
            docReceved.StatusEnum = receivedStatusEnum;
            docReceved.Update();
        }

        /// <summary>
        /// Also stamps the query time. The stored NSU moves only when the returned ultNSU differs
        /// from it and is not fifteen zeros. For example, a stored 000000000000120 with a returned
        /// 000000000000150 saves 150, while a returned all-zero value keeps 120.
        /// </summary>
        private void SalvarUltimoNsu(ReceiptSetting receiptSetting, RetornoDistribuicaoCte retornoDaRequisicao)
        {
            receiptSetting.GetByKey();
            receiptSetting.SetAutoLog(false);
            receiptSetting.UltimaConsultaCtePorNsu = DateTime.Now;

            if (!receiptSetting.CodigoNsuCte.Equals(retornoDaRequisicao.ultNSU) &&
                 !retornoDaRequisicao.ultNSU.Equals("000000000000000"))
            {
                receiptSetting.CodigoNsuCte = retornoDaRequisicao.ultNSU;
            }

            receiptSetting.Update();
        }

        private bool SucessoSolicitacao(RetornoDistribuicaoCte retornoDaRequisicao)
        {
            // Codes 137 and 138 are the only ones accepted as a valid distribution answer.
            return retornoDaRequisicao.cStat == 138 || retornoDaRequisicao.cStat == 137;
        }

        private RequisicaoDaDistribuicaoDfe ObterRequisicaoDaDistribuicaoDfe(ReceiptSetting receiptSetting, Entidade entidade)
        {
            // First throws if the entity's UF is not in the state-code table. The certificate is
            // loaded for the requesting entity.
            var envioDfe = new RequisicaoDaDistribuicaoDfe(_servicoDoCertificado.CarregarCertificadoMais(entidade.ID))
            {
                cUFAutor = CodigoDoEstado.codigosESiglas.First(c => c.Value == entidade.UF).Key.To<short>(),
                CNPJInteressado = entidade.CNPJ.NoSimbols(),
                CPFInteressado = entidade.CPF.NoSimbols()
            };

            // A non-empty CPF selects CPF even when a CNPJ is also filled, the opposite precedence
            // from the event builders above.
            envioDfe.CnpjOrCpf = !string.IsNullOrEmpty(entidade.CPF) ? "CPF" : "CNPJ";

            envioDfe.TipoDeConsulta = "dist_NSU";
            // Asks for everything after the stored NSU; the service answer carries the new ultNSU
            // that SalvarUltimoNsu persists.
            envioDfe.ultNSU = receiptSetting.CodigoNsuCte;

            envioDfe.versao = "1.00";
            envioDfe.cUF = CodigoDoEstado.codigosESiglas.First(c => c.Value == entidade.UF).Key.To<short>();
            envioDfe.tpAmb = receiptSetting.AmbienteCteDaSefaz.To<short>();

            envioDfe.versaoSchema = "PL_009";

            return envioDfe;
        }

        /// <summary>
        /// Atualizar ultimo Nsu Cte
        /// </summary>
        /// <param name="entityId"></param>
        public string AtualizarUltimoNsu(int entityId)
        {
            // Builds the same request as ObterRequisicaoDaDistribuicaoDfe and keeps it in step by
            // hand. It only reads the service's maxNSU, returning it, or the stored NSU when it is
            // empty; nothing is saved, and a non-success code throws.
            ReceiptSetting receiptSetting = DBInvOne.GetByKey<ReceiptSetting>(entityId);
            var entidade = ObterEntidade(receiptSetting.EntityId);

            var envioDfe = new RequisicaoDaDistribuicaoDfe(_servicoDoCertificado.CarregarCertificadoMais(entidade.ID))
            {
                cUFAutor = CodigoDoEstado.codigosESiglas.First(c => c.Value == entidade.UF).Key.To<short>(),
                CNPJInteressado = entidade.CNPJ.NoSimbols(),
                CPFInteressado = entidade.CPF.NoSimbols()
            };

            envioDfe.CnpjOrCpf = !string.IsNullOrEmpty(entidade.CPF) ? "CPF" : "CNPJ";

            envioDfe.TipoDeConsulta = "dist_NSU";
            envioDfe.ultNSU = receiptSetting.CodigoNsuCte;

            envioDfe.versao = "1.00";
            envioDfe.cUF = CodigoDoEstado.codigosESiglas.First(c => c.Value == entidade.UF).Key.To<short>();
            envioDfe.tpAmb = receiptSetting.AmbienteCteDaSefaz.To<short>();

            envioDfe.versaoSchema = "PL_009";

            var retornoDaRequisicao = _servicoDeComunicacao.ConsultaDFe(envioDfe);

            if (!SucessoSolicitacao(retornoDaRequisicao))
            {
                throw new Exception($"Errro: {retornoDaRequisicao.cStat} - {retornoDaRequisicao.xMotivo}");
            }

            if (!string.IsNullOrEmpty(retornoDaRequisicao.maxNSU))
            {
                return retornoDaRequisicao.maxNSU;
            }

            return receiptSetting.CodigoNsuCte;
        }

        /// <summary>
        /// Finds a document by key, environment and entity. When none exists it returns a new empty
        /// object instead of null, so callers test KeyNfe for emptiness; with several matches the
        /// first one returned is used.
        /// </summary>
        private DocReceived ObterDocumentoPorChave(string keyCte, short ambiente, int entidadeId)
        {
            var invoice = DBInvOne.CreateObject<DocReceived>();
            var tableAdapter = DBInvOne.CreateObject<DocReceived>();
            var query = new TableQuery(tableAdapter);
            query.Where.Add(new QueryParam(tableAdapter.Collumns[DocReceived.FieldsName.KeyNfe], keyCte));
            query.Where.Add(new QueryParam(tableAdapter.Collumns[DocReceived.FieldsName.EnvironmentId], ambiente));
            query.Where.Add(new QueryParam(tableAdapter.Collumns[DocReceived.FieldsName.CompanyId], entidadeId));

            var invoices = tableAdapter.FillCollection(query);

            if (!invoices.Any())
            {
                return invoice;
            }

            invoice = invoices.First();

            return invoice;
        }

        public Entidade ObterEntidade(int entidadeId)
        {
            // Entities come from the TaxOne database, while received documents and settings come
            // from DBInvOne.
            var entidade = TaxOne.DI.DBTaxOne.GetByKey<Entidade>(entidadeId, "Entidade");
            return entidade;
        }

        public void CriarDiretorio(string diretorio)
        {
            if (!Directory.Exists(diretorio))
            {
                Directory.CreateDirectory(diretorio);
            }
        }

        public List<DocReceived> ObterDocumentosCte(int[] receivedIds)
        {
            // Delegates to ServicoDeRecebimento with the given ids.
            return _servicoDeRecebimento.ObterDocumentosPorModeloCte(receivedIds);
        }

        public DocReceived ObterDocReceived(long docId)
        {
            return DBInvOne.GetByKey<DocReceived>(docId, "Documento de Importação de XML");
        }

        private void LoadServices()
        {
            // The kernel starts with ModuloDeConversorDeXml and adds five bindings. Only the
            // communicator is resolved directly here; the other bindings are there for whatever
            // the kernel builds when resolving it.
            _kernel = new StandardKernel(new ModuloDeConversorDeXml());

            _kernel.Bind<IUrlDosServicos>().To<UrlDoServicos>();
            _kernel.Bind<IAssinador>().To<Assinador>();
            _kernel.Bind<IValidadorDeSchema>().To<ValidadorDeSchema>();
            _kernel.Bind<IValidadorDeXmlDoCte>().To<ValidadorDeXmlDoCte>();
            _kernel.Bind<IComunicadorDaSefazDoCte>().To<ComunicadorDaSefazDoCte>();
        }
    }
}
