/*
 * Locates, generates, opens, prints, exports and zips DANFE PDFs for NF-e and NFC-e processes
 * loaded by batch id. Most entry points load the Process and the company settings, check the
 * status and the configured DANFE folder, and then resolve a PDF path of the form
 * <PathToDanfe>/<KeyNfe>.pdf. Where the company settings call for it, the file is generated first:
 * a customised layout, a locally built standard layout, a provider download, or a background
 * service. Files are opened through ViewXml.ViewfileName, printed through a DevExpress
 * PdfDocumentProcessor, or merged into one PDF per batch. During printing and export, a missing
 * file is logged as a process history row rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Impressao;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using DevExpress.Pdf;
using TaxOne.Tipos;

namespace InvoiceOne.UI
{
    public class ViewDanfe
    {
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();
        private readonly InvoiceMapper400 _invoiceMapper = new InvoiceMapper400(false);
        private readonly ProcessService _processService = new ProcessService();
        private readonly ServicoDeDanfeCustomizado _servicoDeDanfeCustomizado = new ServicoDeDanfeCustomizado();
        private readonly ServicoDeComunicacaoDaSefazApi _comunicadorApi = new ServicoDeComunicacaoDaSefazApi();
        private readonly ServicoDeComunicacaoDaSefazWebService _comunicadorSefaz = new ServicoDeComunicacaoDaSefazWebService();
        /// <summary>
        /// Minimum size, in whole kilobytes, that a DANFE PDF must exceed before
        /// ArquivoDeDanfeExiste treats it as present.
        /// </summary>
        private const int PDF_CORROMPIDO = 6;
        private const string MODELO_NFCE = "65";
        /// <summary>
        /// Emission type id that the company setting can force onto the process in VisualizeDanfe.
        /// </summary>
        private const int EMISSAO_CONTINGENCIA_OFFLINE_NFCE = 9;
        /// <summary>
        /// Static, so shared by every ViewDanfe instance, unlike the instance fields above.
        /// </summary>
        private static readonly SettingService SettingService = new SettingService();
        private static readonly ServicoDeImpressaoPdf _servicoDeImpressao = new ServicoDeImpressaoPdf();

        #region Biblioteca
        /// <summary>
        /// Reports whether the batch's DANFE PDF is on disk and large enough. When the company has
        /// no DANFE folder configured, it throws instead of returning false.
        /// </summary>
        public bool ArquivoDeDanfeExiste(long batchId)
        {
            var process = DBInvOne.GetByKey<Process>(batchId, "Processo de Nfe");
            var settingCompany = SettingService.GetSettingByCompanyId(process.CompanyId);

            CheckIfExistsPath(settingCompany);
            var fileName = GetFileName(settingCompany.GetPathToDanfe(), process.KeyNfe);

            if (!File.Exists(fileName))
                return false;

            var danfe = File.ReadAllBytes(fileName);
            // Integer division truncates: 7000 bytes gives 6, which is not above 6, so the result
            // is false; 7168 bytes gives 7 and the result is true. Smaller files count as absent,
            // so callers regenerate them.
            return danfe.Length / 1024 > PDF_CORROMPIDO;
        }

        /// <summary>
        /// Opens a batch's DANFE, checking these cases in order: offline NFC-e contingency,
        /// provider download, customised layout, API with no local file, and finally an existing
        /// file. The first case that matches returns. With recriarDanfe the old PDF is deleted
        /// first, and in the contingency and manual API cases the regenerated file is then not
        /// opened.
        /// </summary>
        public void VisualizeDanfe(long batchId, bool paisagem, bool recriarDanfe = false)
        {
            var process = DBInvOne.GetByKey<Process>(batchId, "Processo de Nfe");
            var settingCompany = _fabricaDeServicos.GetSettingByCompanyId(process.CompanyId);
            // The company-level override is applied to the in-memory process before the validation
            // and the contingency check that follow, so both see the forced emission type.
            if (settingCompany.EmissionTypeNfceId == EMISSAO_CONTINGENCIA_OFFLINE_NFCE)
                process.TipoDeEmissaoId = EMISSAO_CONTINGENCIA_OFFLINE_NFCE;
            ValidarParaVisualizarDanfe(process);
            CheckIfExistsPath(settingCompany);
            // Deletion must come before the existence checks below, so that they regenerate the
            // PDF instead of reusing the old one.
            if (recriarDanfe)
                RemoverDanfeExistente(process, settingCompany);
            // The provider download branch needs both the digital stub and download-based creation
            // to be enabled.
            var tecnospeedDownaoxml = settingCompany.UsarCanhotoDigital && settingCompany.CriarDanfeViaDownload;
            if (process.IsEmissaoContigenciaNfce())
            {
                string fileName;
                // Generates only when no usable file exists; otherwise the existing PDF is checked
                // and opened.
                if (!ArquivoDeDanfeExiste(process.BatchId))
                {
                    var xml = _invoiceMapper.ObterXmlParaImpressao(process);
                    if (settingCompany.UsarDanfeCustomizado)
                        fileName = _servicoDeDanfeCustomizado.ObterFileNameDanfeCustomizada(process, xml, settingCompany, false);
                    else
                    {
                        fileName = _servicoDeDanfeCustomizado.ObterFileNameDanfePadraoInvent(process, xml, settingCompany, paisagem);
                    }
                    // For providers other than SEFAZ, a canceled document also gets its canceled
                    // DANFE saved; the helper skips every other status.
                    if (settingCompany.ProvedorSefazIdEnum != ProvedorSefazEnum.Sefaz)
                        TenteSalvarDanfeCancelado(new List<long> { process.BatchId });

                    if (!recriarDanfe)
                        ViewXml.ViewfileName(fileName);

                    return;
                }
                
                var file = GetFileName(settingCompany.GetPathToDanfe(), process.KeyNfe);
                ChekcIfExistFieldName(file);
                ViewXml.ViewfileName(file);
                return;
            }

            if (tecnospeedDownaoxml)
            {
                if (!ArquivoDeDanfeExiste(process.BatchId))
                    _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(settingCompany).TenteObterODanfDaNfe(process, settingCompany);

                var file = GetFileName(settingCompany.GetPathToDanfe(), process.KeyNfe);
                ChekcIfExistFieldName(file);
                ViewXml.ViewfileName(file);
                return;
            }

            if (settingCompany.UsarDanfeCustomizado)
            {
                string xml;
                // Before authorization, with no access key yet, the submission XML comes from the
                // mapper; otherwise the authorized XML is loaded. This lets a customised DANFE be
                // produced at either stage.
                if (!process.IsAutorized() && string.IsNullOrEmpty(process.KeyNfe))
                    xml = _invoiceMapper.ObterXmlParaImpressao(process); //Obtém o Xml de envio para gerar o arquivo dosdanfe antes de autorizar
                else
                    xml = _servicoDeDanfeCustomizado.ObterXmlAutorizadoDaProcess(settingCompany, process);
                var file = _servicoDeDanfeCustomizado.ObterFileNameDanfeCustomizada(process, xml, settingCompany, false);
                ChekcIfExistFieldName(file);
                ViewXml.ViewfileName(file);
                return;
            }

            //Api -> Danfe criada no provedor
            if (settingCompany.ApiEnabled && !ArquivoDeDanfeExiste(process.BatchId))
            {
                // Providers other than SEFAZ produce the PDF remotely. It is fetched into the
                // DANFE folder and opened with no extra existence check, so ViewfileName throws if
                // the fetch wrote nothing.
                if (settingCompany.ProvedorSefazIdEnum != ProvedorSefazEnum.Sefaz)
                {
                    _comunicadorApi.TenteObterODanfDaNfe(process, settingCompany);

                    TenteSalvarDanfeCancelado(new List<long> { process.BatchId });

                    ViewXml.ViewfileName(GetFileName(settingCompany.GetPathToDanfe(), process.KeyNfe));

                    return;
                }

                //Sefaz e api, danfe pela api sefaz ou gerado pelo Invent
                if (!settingCompany.GerarDanfeManualmente)
                {
                    GerarPdfViaServico(settingCompany, process);
                    return;
                }

                string xml;
                // Authorized, EPEC-authorized and authorized-then-canceled documents use the
                // authorized XML; any other status falls back to the mapped XML.
                if (process.IsAutorized() || process.IsAutorizedEpec() || process.IsAutorizedCanceled())
                    xml = _servicoDeDanfeCustomizado.ObterXmlAutorizadoDaProcess(settingCompany, process);
                else
                    xml = _invoiceMapper.ObterXmlParaImpressao(process);

                var fileName = _servicoDeDanfeCustomizado.ObterFileNameDanfePadraoInvent(process, xml, settingCompany, paisagem);
                
                if (settingCompany.ProvedorSefazIdEnum != ProvedorSefazEnum.Sefaz)
                    TenteSalvarDanfeCancelado(new List<long> { process.BatchId });

                if (!recriarDanfe)
                    ViewXml.ViewfileName(fileName);

                return;
            }

            // Fallback for when the file already exists or neither the API nor the customised mode
            // applies: the PDF must already be in the DANFE folder.
            var arquivoPdf = GetFileName(settingCompany.GetPathToDanfe(), process.KeyNfe);
            ChekcIfExistFieldName(arquivoPdf);
            ViewXml.ViewfileName(arquivoPdf);
        }

        /// <summary>
        /// Flags the process for DANFE recreation, then polls for the PDF. Each of the three checks
        /// is followed by a 15-second sleep, so the calling thread can block for up to 45 seconds
        /// before the final check throws if the file is still missing.
        /// </summary>
        private void GerarPdfViaServico(SettingCompany settingCompany, Process process)
        {
            _processService.AtualizarRecriacaoDanfe(process.BatchId, true);

            var arquivoPdf = GetFileName(settingCompany.GetPathToDanfe(), process.KeyNfe);
            for (var i = 0; i < 3; i++)
            {
                if (File.Exists(arquivoPdf))
                    break;

                Thread.Sleep(15000);
            }

            ChekcIfExistFieldName(arquivoPdf);
            ViewXml.ViewfileName(arquivoPdf);
        }


        /// <summary>
        /// Deletes the current PDF so that it is regenerated. With no access key, the name is the
        /// batch id left-padded with zeros to 44 characters; for example, batch 123 becomes 41
        /// zeros followed by 123.
        /// </summary>
        private void RemoverDanfeExistente(Process process, SettingCompany settingCompany)
        {
            var fileName = string.IsNullOrEmpty(process.KeyNfe) ?
                process.BatchId.ToString().PadLeft(44, '0') : process.KeyNfe;
            var pdfToDelete = Path.Combine(settingCompany.PathToDanfe, fileName + ".pdf");
            if (File.Exists(pdfToDelete))
                File.Delete(pdfToDelete);
        }

        /// <summary>
        /// Throws a message that points at authorization, which is clearer than ViewfileName's
        /// generic missing-file exception.
        /// </summary>
        private void ChekcIfExistFieldName(string fileName)
        {
            if (!File.Exists(fileName))
                throw new Exception(string.Format("Arquivo do danfe não encontrado em [{0}].\nVerifique se o documento foi autorizado.", fileName));
        }

        /// <summary>
        /// Prints a batch's DANFE to the printer chosen in the dialog. The simplified path builds
        /// its PDF through ExportSimplificadoPadraoOrQntEmbalagem and returns true. The full path
        /// returns false, after logging history, when the PDF is missing, and it scales NFC-e
        /// output.
        /// </summary>
        public bool PrintDanfe(long batchId, PrintDialog dialogPrint, bool simplificada)
        {
            string fileName;
            var process = DBInvOne.GetByKey<Process>(batchId, "Processo de Nfe");
            ValidarParaVisualizarDanfe(process);
            var isNfce = process.ModelId == MODELO_NFCE;
            var settingCompany = SettingService.GetSettingByCompanyId(process.CompanyId);

            if (simplificada)
            {
                // The simplified export runs its own status and folder checks, so the
                // CheckIfExistsPath call below serves only the full DANFE.
                fileName = ExportSimplificadoPadraoOrQntEmbalagem(process.BatchId, settingCompany.GetPathToDanfe());

                ImprimirPdf(dialogPrint, fileName);

                return true;
            }

            CheckIfExistsPath(settingCompany);

            if (settingCompany.UsarDanfeCustomizado)
                fileName = GetDanfeCustomFileName(process, settingCompany);
            else
                fileName = GetFileName(settingCompany.GetPathToDanfe(), process.KeyNfe);

            if (!ValidarImpressao(fileName, batchId))
                return false;

            ImprimirPdf(dialogPrint, fileName, isNfce);
            return true;
        }

        /// <summary>
        /// Returns the existing PDF at the standard path when there is one. Otherwise it builds a
        /// customised DANFE from the mapper's XML, never from the authorized XML, and returns that
        /// file's name.
        /// </summary>
        string GetDanfeCustomFileName(Process process, SettingCompany company)
        {
            if (File.Exists(GetFileName(company.GetPathToDanfe(), process.KeyNfe)))
            {
                return GetFileName(company.GetPathToDanfe(), process.KeyNfe);
            }

            var serviceDanfeCustomizado = new ServicoDeDanfeCustomizado();
            var xml = _invoiceMapper.ObterXmlParaImpressao(process);

            return serviceDanfeCustomizado.ObterFileNameDanfeCustomizada(process, xml, company, false);
        }

        /// <summary>
        /// Only the printer name is taken from the dialog; other dialog settings, such as copies or
        /// page range, are not passed on. NFC-e pages are printed at a custom 91% scale.
        /// </summary>
        public void ImprimirPdf(PrintDialog dialogPrint, string fileName, bool isNfce = false)
        {
            PdfDocumentProcessor dp = new PdfDocumentProcessor();
            PdfPrinterSettings ps = new PdfPrinterSettings(new PrinterSettings() {PrinterName = dialogPrint.PrinterSettings.PrinterName});

            if (isNfce)
            {
                ps.ScaleMode = PdfPrintScaleMode.CustomScale;
                ps.Scale = 91f;
            }

            dp.AppendDocument(fileName);
            dp.Print(ps);
        }

        /// <summary>
        /// Returns true when the file exists. Otherwise it records a ProcessHist entry with status
        /// Impressao, the machine name and the connected user, and returns false so batch callers
        /// can skip the document.
        /// </summary>
        private bool ValidarImpressao(string fileName, long batchId)
        {
            if (File.Exists(fileName))
                return true;

            var processHist = DBInvOne.CreateObject<ProcessHist>();
            var message = "Arquivo para impressão não encontrado no caminho " + fileName;
            processHist.DateAdd = DateTime.Now;
            processHist.BatchId = batchId;
            processHist.Hist = message;
            processHist.StatusIdEnum = ProcessStatusEnum.Impressao;
            processHist.Machine = Environment.MachineName;
            processHist.UserName = Connection.Instance.ConnectionParameter.UserName;
            processHist.Add();
            return false;
        }

        /// <summary>
        /// Builds &lt;pathToDanfe&gt;/&lt;keyNfe&gt;.pdf; an empty key yields a file named just
        /// .pdf in that folder.
        /// </summary>
        public string GetFileName(string pathToDanfe, string keyNfe)
        {
            return Path.Combine(pathToDanfe, keyNfe + ".pdf");
        }

        /// <summary>
        /// Only the Rejected status throws; every other status passes.
        /// </summary>
        private void CheckIfStatusCodeIsDisabled(ProcessStatusEnum statusCode)
        {
            if (statusCode == ProcessStatusEnum.Rejected)
                throw new Exception("O documento não foi autorizado.");
        }

        /// <summary>
        /// Allows authorized, EPEC-authorized, authorized-then-canceled and NFC-e contingency
        /// documents; every other status throws with its description.
        /// </summary>
        void ValidarParaVisualizarDanfe(Process process)
        {
            if (process.IsAutorized() || process.IsAutorizedEpec() || process.IsAutorizedCanceled() || process.IsEmissaoContigenciaNfce())
                return;

            throw new Exception("Não é possível visualizar o DANFE para documentos com status [" + process.StatusIdEnum.GetDescription() + "].");
        }

        /// <summary>
        /// Throws, naming the company id and name, when no DANFE folder is configured, before any
        /// path is built from it.
        /// </summary>
        private void CheckIfExistsPath(SettingCompany settingCompany)
        {
            if (string.IsNullOrEmpty(settingCompany.GetPathToDanfe()))
                throw new Exception(string.Format("Diretório do DANFe não foi configurado nos parâmetros de configuração para a empresa [{0}-{1}].", settingCompany.CompanyId, settingCompany.CompanyName));
        }

        /// <summary>
        /// Merges the simplified PDFs of several batches into one file. A blank destination becomes
        /// a temp file named ddMMyyyyHHmmss.pdf from the current time, so two exports in the same
        /// second get the same name.
        /// </summary>
        public string ExportarSimplificadoEmLote(List<long> batchIds, string caminho = "")
        {
            if (string.IsNullOrEmpty(caminho))
            {
                caminho = Path.Combine(Path.GetTempPath(), string.Format("{0:ddMMyyyyHHmmss}.pdf", DateTime.Now));
            }
            using (var pdfProcessor = new PdfDocumentProcessor())
            {
                pdfProcessor.CreateEmptyDocument(caminho);

                foreach (var batchId in batchIds)
                {
                    // An empty folder is passed, so the printing service chooses where each single
                    // PDF goes. Exceptions from this call are not caught, so one rejected document
                    // aborts the whole merge.
                    var fileName = ExportSimplificadoPadraoOrQntEmbalagem(batchId, ""); 

                    // A missing PDF is logged and skipped instead of failing the batch.
                    if (!ValidarImpressao(fileName, batchId))
                        continue;

                    pdfProcessor.AppendDocument(fileName);
                }

                pdfProcessor.SaveDocument(caminho);
            }
            return caminho;
        }

        /// <summary>
        /// Builds the simplified DANFE for one batch and returns the PDF file name. The XML text is
        /// fetched before the status and folder checks, so an authorized document whose XML file is
        /// missing throws from ObterXmlPdf first.
        /// </summary>
        public string ExportSimplificadoPadraoOrQntEmbalagem(long batchId, string caminho = "")
        {
            var process = DBInvOne.GetByKey<Process>(batchId, "Processo de Nfe");
            var settingCompany = SettingService.GetSettingByCompanyId(process.CompanyId);
            var fileNameXml = ObterXmlPdf(process, settingCompany, true);

            CheckIfStatusCodeIsDisabled(process.StatusIdEnum);
            CheckIfExistsPath(settingCompany);

            return _servicoDeImpressao.ObterPdfSimplificadoDefaultOuPaginado(process, settingCompany, fileNameXml, caminho);
        }

        /// <summary>
        /// Merges the full DANFEs of several batches into one PDF, with the same temp naming as the
        /// simplified merge. A validation failure throws and stops the merge, while a missing file
        /// is logged and skipped.
        /// </summary>
        public string ExportarEmLote(List<long> batchIds, string caminho = "")
        {
            if (string.IsNullOrEmpty(caminho))
            {
                caminho = Path.Combine(Path.GetTempPath(), DateTime.Now.ToString("ddMMyyyyHHmmss") + ".pdf");
            }

            using (var pdfProcessor = new PdfDocumentProcessor())
            {
                pdfProcessor.CreateEmptyDocument(caminho);

                foreach (var batchId in batchIds)
                {
                    var process = DBInvOne.GetByKey<Process>(batchId, "Processo de Nfe");
                    ValidarParaVisualizarDanfe(process);

                    var settingCompany = SettingService.GetSettingByCompanyId(process.CompanyId);
                    CheckIfExistsPath(settingCompany);

                    var fileName = settingCompany.UsarDanfeCustomizado ?
                        GetDanfeCustomFileName(process, settingCompany) :
                        GetFileName(settingCompany.GetPathToDanfe(), process.KeyNfe);

                    if (!ValidarImpressao(fileName, batchId))
                        continue;

                    pdfProcessor.AppendDocument(fileName);
                }
                pdfProcessor.SaveDocument(caminho);
            }

            return caminho;
        }

        /// <summary>
        /// Returns XML text, not a path. For any status other than Authorized, the mapper builds
        /// it; for authorized documents it is read from the file named by
        /// ViewXml.ObterNomeDoArquivo. A missing file is recorded in history before the exception
        /// is thrown.
        /// </summary>
        public string ObterXmlPdf(Process process, SettingCompany settingCompany, bool simplificado = false)
        {
            var xml = string.Empty;
            if (process.StatusIdEnum != ProcessStatusEnum.Authorized)
            {
                xml = _invoiceMapper.ObterXmlParaImpressao(process); //rejeitada, denegada, inutilizada, contingência, adicionadas ao lote e xml de envio
                return xml;
            }

            var fileName = ViewXml.ObterNomeDoArquivo(process, settingCompany);

            if (!File.Exists(fileName))
            {
                var message = "Erro ao compactar o arquivo " + fileName + "\nVerifique se o documento foi autorizado, xml não encontrado na pasta configurada.";
                _processService.AddHistoricBy(process.BatchId, message, process.StatusIdEnum);
                throw new Exception(message);
            }

            xml = File.ReadAllText(fileName);

            return xml;
        }

        /// <summary>
        /// Hands each canceled batch's PDF path to SalvarDanfeCancelado and ignores other statuses.
        /// Errors are written to the process history and the loop continues; loading the process
        /// sits outside the try, so a failed lookup still propagates.
        /// </summary>
        public void TenteSalvarDanfeCancelado(List<long> btchIds)
        {
            foreach (var btchId in btchIds)
            {
                var process = DBInvOne.GetByKey<Process>(btchId, "Documento");
                try
                {
                    if (process.StatusIdEnum != ProcessStatusEnum.Canceled)
                        continue;

                    var settingCompany = _fabricaDeServicos.GetSettingByCompanyId(process.CompanyId);

                    _servicoDeImpressao.SalvarDanfeCancelado(Path.Combine(settingCompany.GetPathToDanfe(), process.KeyNfe + ".pdf"));
                }
                catch (Exception ex)
                {
                    var message = "Não foi possível salvar o Danfe Cancelado para o documento " + process.KeyNfe + ". Erro: " + ex.Message + ".";
                    _processService.AddHistoricBy(btchId, message, process.StatusIdEnum);
                }
            }
        }


        /// <summary>
        /// Previews the DANFE from mock XML, refusing only the Rejected status, then writes the PDF
        /// to caminhoPdf and opens it.
        /// </summary>
        public void PreVisualizeDanfe(long batchId, bool paisagem, string caminhoPdf)
        {
            var process = DBInvOne.GetByKey<Process>(batchId, "Processo de Nfe");
            var settingCompany = SettingService.GetSettingByCompanyId(process.CompanyId);

            CheckIfStatusCodeIsDisabled(process.StatusIdEnum);

            var fileNameXml = _invoiceMapper.ObterXmlMockParaPreVisualizacao(process);

            ViewXml.ViewfileName(_servicoDeImpressao.ObterArquivoPdfProcess(process, 
                                                                        settingCompany, 
                                                                        fileNameXml,
                                                                        "PL_009k_NT2023_001_v120", 
                                                                        paisagem, 
                                                                        caminhoPdf, 
                                                                        string.Empty,
                                                                        false, 
                                                                        false));
        }
        #endregion

        /// <summary>
        /// Zips each batch's XML and DANFE into caminhoDestino at the archive root, first trying to
        /// create either file when it is absent. A file that is still missing is logged for that
        /// batch and left out. The archive is saved only when at least one file was added, so
        /// otherwise nothing is written.
        /// </summary>
        public void CompressorNfe(IEnumerable<long> batches, string caminhoDestino)
        {
            using (var zip = new DevExpress.Compression.ZipArchive())
            {
                foreach (var batch in batches)
                {
                    var process = DBInvOne.GetByKey<Process>(batch, "Processo de Nfe");
                    var setting = SettingService.GetSettingByCompanyId(process.CompanyId);

                    string fileNameXml, fileNameDanfe;

                    TenteCriarArquivosCasoNaoExista(process, setting, out fileNameXml, out fileNameDanfe);

                    if (!File.Exists(fileNameXml))
                        _processService.AddHistoricBy(batch, string.Format("Erro ao compactar o arquivo " + fileNameXml + "\nVerifique se o documento foi autorizado.", fileNameXml), process.StatusIdEnum);

                    if (!File.Exists(fileNameDanfe))
                        _processService.AddHistoricBy(batch, string.Format("Erro ao compactar o arquivo " + fileNameDanfe + "\nVerifique se o documento foi autorizado.", fileNameDanfe), process.StatusIdEnum);

                    if (File.Exists(fileNameXml))
                        zip.AddFile(fileNameXml, "/");

                    if (File.Exists(fileNameDanfe))
                        zip.AddFile(fileNameDanfe, "/");
                }
                if (zip.Count > 0)
                {
                    zip.Save(caminhoDestino);
                }
            }
        }

        /// <summary>
        /// Makes sure the authorized XML and the DANFE exist and returns their paths. A missing XML
        /// is built and written to the SEFAZ XML folder when non-empty: the authorized XML for
        /// authorized states, the mapped XML otherwise. A missing DANFE is downloaded, built
        /// customised, or built in the standard layout in portrait; the last two replace
        /// fileNameDanfe with the generated file's name.
        /// </summary>
        private void TenteCriarArquivosCasoNaoExista(Process process, SettingCompany settingCompany, out string fileNameXml, out string fileNameDanfe)
        {
            var xml = string.Empty;
            var tecnospeedDownaoxml = settingCompany.UsarCanhotoDigital && settingCompany.CriarDanfeViaDownload;

            fileNameXml = ViewXml.ObterNomeDoArquivo(process, settingCompany);
            fileNameDanfe = GetFileName(settingCompany.GetPathToDanfe(), process.KeyNfe);
            //Se o xml em SETTINGS.PathToSefazXml não existir tentamos criar o mesmo
            if (!File.Exists(fileNameXml))
            {
                if (process.IsAutorized() || process.IsAutorizedEpec() || process.IsAutorizedCanceled())
                    xml = _servicoDeDanfeCustomizado.ObterXmlAutorizadoDaProcess(settingCompany, process);
                else
                    xml = _invoiceMapper.ObterXmlParaImpressao(process);
                if (!string.IsNullOrEmpty(xml))
                    File.WriteAllText(fileNameXml, xml);
            }
            else
                xml = File.ReadAllText(fileNameXml);

            //Se o danfe em SETTINGS.PathToDanfe não existir tentamos criar o mesmo
            if (!File.Exists(fileNameDanfe))
            {
                if (tecnospeedDownaoxml)
                {
                    if (!ArquivoDeDanfeExiste(process.BatchId))
                        _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(settingCompany).TenteObterODanfDaNfe(process, settingCompany);
                    // After a download attempt the standard path is kept, so the caller checks
                    // again whether the file arrived.
                    return;
                }

                if (settingCompany.UsarDanfeCustomizado)
                {
                    fileNameDanfe = _servicoDeDanfeCustomizado.ObterFileNameDanfeCustomizada(process, xml, settingCompany, false);
                    return;
                }

                fileNameDanfe = _servicoDeDanfeCustomizado.ObterFileNameDanfePadraoInvent(process, xml, settingCompany, false);
            }
        }
    }
}
