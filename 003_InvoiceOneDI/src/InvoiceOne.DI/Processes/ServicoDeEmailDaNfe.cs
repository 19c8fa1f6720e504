/*
 * Builds the subject, body and attachment file list for e-mails about an electronic invoice
 * (NF-e): its authorization, its cancellation, or events such as correction letters. Derived
 * classes call the protected entry points; these load the e-mail template, collect emitter and
 * recipient data once, and fill the subject and body templates from the same placeholder
 * dictionary. Attachments are written to the temp folder. The authorization or event XML comes
 * from the process or from its stored history. For authorization and cancellation, the DANFE PDF
 * can be password-protected. Depending on company settings, files are sent one by one or packed
 * into one password-protected zip.
 */
using DevExpress.Compression;
using DevExpress.Pdf;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.CorrectionletterService;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    /// <summary>
    /// Holds no state of its own beyond the correction-letter service, so each call rebuilds its
    /// template, participant data and temp files from the arguments it receives.
    /// </summary>
    public abstract class ServicoDeEmailDaNfe
    {
        /// <summary>
        /// One instance per object, used only when a correction-letter event needs its PDF
        /// generated.
        /// </summary>
        private readonly LetterServices _servicoCartaDeCorrecao = new LetterServices();

        /// <summary>
        /// Entry point for event e-mails. It maps the status to the label that fills the Evento
        /// placeholder. The Enviado* statuses and any status not listed leave the label empty, so
        /// that placeholder renders blank.
        /// </summary>
        protected (string Assunto, string Mensagem, List<string> Anexos) ObterEmailDeEnvioDoEvento(SettingCompany setting, NotaFiscal notaFiscal, EventProcessNfe eventProcess, Process process, EnvioDeEmailStatusEnum envioDeEmailStatusEnum)
        {
            Participantes participantes = ObterDadosDosParticipantes(notaFiscal);
            var template = GetTemplateEmail(setting);

            string eventoFormatado = string.Empty;
            switch (envioDeEmailStatusEnum)
            {
                case EnvioDeEmailStatusEnum.AguardandoEnvioDaCartaDeCorrecao:
                    eventoFormatado = "Carta de Correção";
                    break;
                case EnvioDeEmailStatusEnum.AguardandoEnvioDaProrrogacao:
                    eventoFormatado = "Prorrogação do ICMS";
                    break;
                case EnvioDeEmailStatusEnum.AguardandoEnvioAtorInteressado:
                    eventoFormatado = "Ator Interessado";
                    break;
                case EnvioDeEmailStatusEnum.AguardandoEnvioInsucesso:
                    eventoFormatado = "Insucesso na Entrega";
                    break;
                case EnvioDeEmailStatusEnum.EnviadoProrrogacao:
                    break;
                case EnvioDeEmailStatusEnum.EnviadoAtorInteressado:
                    break;
            }

            return ObterEmailDeEventos(eventProcess, process, template, setting, participantes, notaFiscal, envioDeEmailStatusEnum, eventoFormatado);
        }

        /// <summary>
        /// For a correction letter, the dedicated Cce subject and body are used only when they are
        /// not blank; any other status, or a blank Cce text, falls back to the generic event
        /// templates.
        /// </summary>
        private (string Assunto, string Mensagem, List<string> Anexos) ObterEmailDeEventos(
            EventProcessNfe eventProcess, Process process, TemplateEmail template, SettingCompany setting, Participantes participantes,
            NotaFiscal notaFiscal, EnvioDeEmailStatusEnum envioDeEmailStatusEnum, string evento)
        {
            var modeloDoAssunto = envioDeEmailStatusEnum == EnvioDeEmailStatusEnum.AguardandoEnvioDaCartaDeCorrecao &&
                                  !string.IsNullOrWhiteSpace(template.TitleEmailEventCce)
                ? template.TitleEmailEventCce
                : template.TitleEmailEvent;

            var modeloDaMensagem = envioDeEmailStatusEnum == EnvioDeEmailStatusEnum.AguardandoEnvioDaCartaDeCorrecao &&
                                   !string.IsNullOrWhiteSpace(template.BodyEmailEventCce)
                ? template.BodyEmailEventCce
                : template.BodyEmailEvent;

            var assunto = ObterAssuntoDoEmail(notaFiscal, participantes, modeloDoAssunto, evento);
            // The body gets process.KeyNfe as the access key, while the subject builder reads
            // notaFiscal.ChaveNfe.
            var mensagem = ObterMensagemDoEmail(modeloDaMensagem, participantes, notaFiscal, envioDeEmailStatusEnum, process.KeyNfe);
            var anexos = ObterAnexosEvento(eventProcess, process, setting, notaFiscal, envioDeEmailStatusEnum);

            return (assunto, mensagem, anexos);
        }

        /// <summary>
        /// Writes the event XML into the temp folder named after the batch id. For a correction
        /// letter, it also generates its PDF.
        /// </summary>
        private List<string> ObterAnexosEvento(EventProcessNfe evento, Process process, SettingCompany setting, NotaFiscal notaFiscal, EnvioDeEmailStatusEnum envioDeEmailStatusEnum)
        {
            var anexos = new List<string>();
            var procXml = ObterProcXmlDoEvento(evento);

            // The interpolated string already holds the final name; string.Format only passes it
            // through unchanged.
            var filenameXml = string.Format($"procEventoNFe{evento.BatchId}.xml");
            filenameXml = Path.Combine(Path.GetTempPath(), filenameXml);

            // Removing any earlier file first lets WriteFile keep the exact name that was just
            // added to the list, instead of choosing a numbered variant.
            if (File.Exists(filenameXml))
            {
                File.Delete(filenameXml);
            }

            if (!setting.NaoEnviarXmlAutorizado)
            {
                anexos.Add(filenameXml);
            }

            // The XML is written even when the setting leaves it out of the list, so the file
            // exists either way.
            WriteFile(filenameXml, procXml);

            switch (envioDeEmailStatusEnum)
            {
                case EnvioDeEmailStatusEnum.AguardandoEnvioDaCartaDeCorrecao:
                    // The process is attached to the event before the event is handed to the PDF
                    // generator.
                    evento.Process = process;
                    var filenamePdf = Path.Combine(Path.GetTempPath(), string.Format($"procEventoNFe{evento.BatchId}.pdf"));
                    _servicoCartaDeCorrecao.GerarPdfCc(evento, filenamePdf);
                    anexos.Add(filenamePdf);
                    // Correction letters return here, so their XML and PDF are never packed into a
                    // zip even when zipping is enabled.
                    return anexos;
                case EnvioDeEmailStatusEnum.AguardandoEnvioDaProrrogacao:
                    break;
                case EnvioDeEmailStatusEnum.AguardandoEnvioInsucesso:
                    break;
                case EnvioDeEmailStatusEnum.EnviadoProrrogacao:
                    break;
                case EnvioDeEmailStatusEnum.AguardandoEnvioAtorInteressado:
                    break;
                case EnvioDeEmailStatusEnum.EnviadoAtorInteressado:
                    break;
            }

            // Every other status falls through to this point, where the settings decide whether
            // the list is sent as is or replaced by a single zip.
            if (!setting.EnviarArquivosEmFormatoZip)
            {
                return anexos;
            }

            var arquiveZipado = ObterArquivosZip(anexos, notaFiscal, setting.PathToDanfe);

            return new List<string> { arquiveZipado };
        }

        /// <summary>
        /// Reads the event history rows for this event id with Authorized status and a non-empty
        /// XML. It then takes the newest row by DateAdd and returns its XML unpacked with UnZipStr.
        /// With no matching row it returns an empty string, and an empty XML file is attached.
        /// </summary>
        private string ObterProcXmlDoEvento(EventProcessNfe evento)
        {
            var eventProcessHist = DBInvOne.CreateObject<EventProcessHistNfe>();
            var tPHQry = new TableQuery(eventProcessHist, true);
            tPHQry.Where.Add(new QueryParam(eventProcessHist.Collumns[EventProcessHistNfe.FieldsName.EventId], evento.Id));
            tPHQry.Where.Add(new QueryParam(eventProcessHist.Collumns[EventProcessHistNfe.FieldsName.StatusId], ProcessStatusEnum.Authorized));
            tPHQry.Where.Add(new QueryParam(eventProcessHist.Collumns[EventProcessHistNfe.FieldsName.XmlProcEvento], eCondition.NotEmpty));
            var historico = eventProcessHist.FillCollection<EventProcessHistNfe>(tPHQry);

            if (!historico.Any())
            {
                return string.Empty;
            }

            return historico.OrderByDescending(c => c.DateAdd).First().XmlProcEvento.UnZipStr();
        }

        /// <summary>
        /// Entry point for authorization and cancellation e-mails. An Unknown status is resolved
        /// from the process first, and any status other than cancellation is treated as
        /// authorization.
        /// </summary>
        protected (string Assunto, string Mensagem, List<string> Anexos) ObterEmailDeEnvio(SettingCompany setting, NotaFiscal notaFiscal, Process process, EnvioDeEmailStatusEnum envioDeEmailStatusEnum)
        {
            var participantes = ObterDadosDosParticipantes(notaFiscal);
            var template = GetTemplateEmail(setting);

            if (envioDeEmailStatusEnum == EnvioDeEmailStatusEnum.Unknown)
            {
                envioDeEmailStatusEnum = ObterStatusParaEnvioDeEmail(process);
            }

            switch (envioDeEmailStatusEnum)
            {
                case EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao:
                    return ObterEmailDeAutorizacao(process, template, setting, participantes, notaFiscal);
                case EnvioDeEmailStatusEnum.AguardandoEnvioDeCancelamento:
                    return ObterEmailDoCancelamento(process, template, setting, participantes, notaFiscal);
                default:
                    return ObterEmailDeAutorizacao(process, template, setting, participantes, notaFiscal);
            }
        }

        /// <summary>
        /// Only a Canceled process maps to the cancellation e-mail; every other process status
        /// yields the authorization e-mail.
        /// </summary>
        private EnvioDeEmailStatusEnum ObterStatusParaEnvioDeEmail(Process process)
        {
            if (process.StatusIdEnum == ProcessStatusEnum.Canceled)
            {
                return EnvioDeEmailStatusEnum.AguardandoEnvioDeCancelamento;
            }

            return EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao;
        }

        /// <summary>
        /// Loads the company's custom template when its id is positive and found by GetByKey. A
        /// zero, a negative id, or an id with no matching row all fall back to the default template
        /// filled in place.
        /// </summary>
        public TemplateEmail GetTemplateEmail(SettingCompany setting)
        {
            var template = DBInvOne.CreateObject<TemplateEmail>();
            int validador = setting.IdTemplatePersonalizado.To<int>();

            if (validador <= 0m)
            {
                template.FillTemplateDefault();
            }
            else
            {
                if (!template.GetByKey(validador))
                {
                    template.FillTemplateDefault();
                }
            }

            return template;
        }


        /// <summary>
        /// Authorization uses the main TitleEmail and BodyEmail templates with the label
        /// "Autorização".
        /// </summary>
        private (string Assunto, string Mensagem, List<string> Anexos) ObterEmailDeAutorizacao(Process process, TemplateEmail template, SettingCompany setting, Participantes participantes, NotaFiscal notaFiscal)
        {
            var assunto = ObterAssuntoDoEmail(notaFiscal, participantes, template.TitleEmail, "Autorização");
            var mensagem = ObterMensagemDoEmail(template.BodyEmail, participantes, notaFiscal, EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao, process.KeyNfe, "Autorização");
            var anexos = ObterAnexos(process, setting, notaFiscal, EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao);

            return (assunto, mensagem, anexos);
        }

        /// <summary>
        /// Cancellation reuses the generic event templates rather than the main ones, labeled
        /// "Cancelamento da nota".
        /// </summary>
        private (string Assunto, string Mensagem, List<string> Anexos) ObterEmailDoCancelamento(Process process, TemplateEmail template, SettingCompany setting, Participantes participantes, NotaFiscal notaFiscal)
        {
            var assunto = ObterAssuntoDoEmail(notaFiscal, participantes, template.TitleEmailEvent, "Cancelamento da nota");
            var mensagem = ObterMensagemDoEmail(template.BodyEmailEvent, participantes, notaFiscal, EnvioDeEmailStatusEnum.AguardandoEnvioDeCancelamento, process.KeyNfe, "Cancelamento da nota");
            var anexos = ObterAnexos(process, setting, notaFiscal, EnvioDeEmailStatusEnum.AguardandoEnvioDeCancelamento);

            return (assunto, mensagem, anexos);
        }

        private string ObterAssuntoDoEmail(NotaFiscal notaFiscal, Participantes participantes, string assunto, string evento)
        {
            return ObterTemplateDoAssunto(notaFiscal, participantes, assunto, evento);
        }

        /// <summary>
        /// The subject is filled from the same placeholder dictionary as the body, so any
        /// placeholder works in both.
        /// </summary>
        private string ObterTemplateDoAssunto(NotaFiscal notaFiscal, Participantes participantes, string assuntoEmailPersonalizado, string evento)
        {
            var assuntoTemplate = new StringTemplate(CamposCustomizados(notaFiscal, participantes.NomeEmitente, participantes.NomeDestinatario, participantes.CpfCnpjEmitente, participantes.CpfCnpjDestinatario, notaFiscal.ChaveNfe, evento), assuntoEmailPersonalizado);

            return assuntoTemplate.GetString();
        }

        private string ObterMensagemDoEmail(string mensagem, Participantes participantes, NotaFiscal notaFiscal, EnvioDeEmailStatusEnum envioDeEmailStatusEnum, string keyNfe, string TipoProcesso = "")
        {
            return ObterTemplate(mensagem, participantes, notaFiscal, envioDeEmailStatusEnum, keyNfe, TipoProcesso);
        }

        /// <summary>
        /// Obtém o(s) arquivo(s) que será(ão) enviado(s) como anexo do conteúdo do e-mail
        /// </summary>
        private List<string> ObterAnexos(Process process, SettingCompany setting, NotaFiscal notaFiscal, EnvioDeEmailStatusEnum envioDeEmailStatusEnum)
        {
            var anexos = new List<string>();

            string filenameXml;
            string filenamePdf;

            var isAutorizacao = envioDeEmailStatusEnum == EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao;

            var xml = ObterOXmlDoDocumento(process, envioDeEmailStatusEnum);

            // Line breaks are stripped only for authorization XML and only when the company
            // enables it; the non-short-circuit & makes no difference here because both operands
            // are plain booleans.
            if (setting.RemoverQuebraLinhaRetornoDoc & isAutorizacao)
            {
                xml = RemoverQuebraDeLinhaXml(process, xml);
            }

            // Both file names share the number_series stem, for example number 1500 and series "1"
            // give "procNFe1500_1.xml" and "1500_1.pdf".
            var nomeArquivo = $"{notaFiscal.NumeroNf}_{notaFiscal.Serie}";
            var nomeDoArquivo = isAutorizacao ?
                $"procNFe{nomeArquivo}.xml" :
                $"procEventoNFe{nomeArquivo}.xml";

            filenameXml = Path.Combine(Path.GetTempPath(), nomeDoArquivo);

            // Deleted first so WriteFile writes to this exact name and the path stored in the list
            // matches the file on disk.
            if (File.Exists(filenameXml))
            {
                File.Delete(filenameXml);
            }

            if (!setting.NaoEnviarXmlAutorizado)
            {
                anexos.Add(filenameXml);
            }

            WriteFile(filenameXml, xml);

            // The DANFE location is derived by the settings from the access key plus ".pdf" and
            // the authorization date.
            var caminhoDoDanfe = setting.ObterCaminhoDoDanfe(process.KeyNfe + ".pdf", process.DataDeAutorizacao);

            filenamePdf = ObterPdfEncriptado(caminhoDoDanfe, process.KeyNfe, setting, notaFiscal);

            // The possibly encrypted PDF is copied into the temp folder under the number_series
            // name, so the recipient never sees the access-key file name.
            filenamePdf = GetFilePdfToEmail(filenamePdf, nomeArquivo + ".pdf");

            if (!setting.NaoEnviarDanfeAutorizada)
            {
                anexos.Add(filenamePdf);
            }

            if (!setting.EnviarArquivosEmFormatoZip)
            {
                return anexos;
            }

            var arquiveZipado = ObterArquivosZip(anexos, notaFiscal, setting.PathToDanfe);

            return new List<string> { arquiveZipado };
        }

        /// <summary>
        /// Reads the whole PDF into memory and writes the bytes to the new temp path, producing a
        /// separate copy; the source file is left in place.
        /// </summary>
        private string GetFilePdfToEmail(string pathDanfe, string newName)
        {
            byte[] ArquivoBytes;

            string filenamePdfRenamed;
            ArquivoBytes = File.ReadAllBytes(pathDanfe);

            // FastReport não finaliza o processo então não consegue dar Move no arquivo, o File.Copy copiava o arquivo errado que ainda estava sendo gravado com FastReport Instalador 32 bits.
            filenamePdfRenamed = Path.Combine(Path.GetTempPath(), newName);

            if (File.Exists(newName))
            {
                File.Delete(newName);
            }

            File.WriteAllBytes(filenamePdfRenamed, ArquivoBytes);
            return filenamePdfRenamed;
        }

        /// <summary>
        /// Uses the API service when the process provider is anything other than Sefaz, and the
        /// web-service variant for Sefaz. A null result or any exception returns the XML untouched,
        /// so this step never stops the e-mail.
        /// </summary>
        private static string RemoverQuebraDeLinhaXml(Process process, string xml)
        {
            try
            {
                var xmlFormatado = (process.ProvedorSefazIdEnum != ProvedorSefazEnum.Sefaz) ?
                     ServicoDeComunicacaoDaSefazApi.RemoverQuebraDeLinhas(xml) :
                     ServicoDeComunicacaoDaSefazWebService.RemoverQuebraDeLinhas(xml);

                return xmlFormatado ?? xml;
            }
            catch
            {
                return xml;
            }
        }

        /// <summary>
        /// Returns the original DANFE path unchanged when the company does not require a password;
        /// otherwise saves an encrypted copy as NFe{number}_{series}.pdf in the temp folder.
        /// </summary>
        private string ObterPdfEncriptado(string caminhoDoPdf, string keyNfe, SettingCompany setting, NotaFiscal notaFiscal)
        {
            if (!setting.ExigirSenhaDoDanfe)
            {
                return caminhoDoPdf;
            }

            var nomeArquivo = $"NFe{notaFiscal.NumeroNf}_{notaFiscal.Serie}";
            var filenamePDFEncrypt = Path.Combine(Path.GetTempPath(), nomeArquivo + ".pdf");

            // The password joins a piece of the recipient's CNPJ/CPF digits with a piece of the
            // ZIP code digits. PadLeft then zero-fills it on the left to at least six characters,
            // for example "12345" becomes "012345". The zip file uses the same rule, so one
            // password opens both.
            var cnpj = notaFiscal.Destinatario.FiscalIds.GetCnpjOrCpf().SomenteNumeros().MaxLength(4);
            var zipCode = notaFiscal.Destinatario.Endereco.ZipCode.SomenteNumeros().MaxLengthRight(2);
            var passwordPdf = (cnpj + zipCode).PadLeft(6, '0');

            try
            {
                using (var processor = new PdfDocumentProcessor())
                {
                    processor.LoadDocument(caminhoDoPdf);
                    // The recipient may print and interact but not copy content; the only change
                    // allowed is document assembly, and owner and user share the same password.
                    var pdfEncryptionOptions = new PdfEncryptionOptions
                    {
                        PrintingPermissions = PdfDocumentPrintingPermissions.Allowed,
                        DataExtractionPermissions = PdfDocumentDataExtractionPermissions.NotAllowed,
                        ModificationPermissions = PdfDocumentModificationPermissions.DocumentAssembling,
                        InteractivityPermissions = PdfDocumentInteractivityPermissions.Allowed,
                        OwnerPasswordString = passwordPdf, //'Senha Mestre'
                        UserPasswordString = passwordPdf, //'Senha do Usuário'
                        Algorithm = PdfEncryptionAlgorithm.AES256
                    };

                    processor.SaveDocument(filenamePDFEncrypt, new PdfSaveOptions { EncryptionOptions = pdfEncryptionOptions });
                }

                return filenamePDFEncrypt;
            }
            catch (Exception)
            {
                return caminhoDoPdf;
            }
        }

        /// <summary>
        /// Packs the existing attachment files at the zip root with PKZip encryption and the same
        /// six-character password rule as the PDF. Paths that do not exist are skipped silently.
        /// </summary>
        public string ObterArquivosZip(List<string> anexos, NotaFiscal notaFiscal, string pathToDanfe = null)
        {
            try
            {
                var cnpj = notaFiscal.Destinatario.FiscalIds.GetCnpjOrCpf().SomenteNumeros().MaxLength(4);
                var zipCode = notaFiscal.Destinatario.Endereco.ZipCode.SomenteNumeros().MaxLengthRight(2);
                var passwordZip = (cnpj + zipCode).PadLeft(6, '0');

                var nomeArquivo = $"NFe{notaFiscal.NumeroNf}_{notaFiscal.Serie}";
                var filenameZip = Path.Combine(Path.GetTempPath(), nomeArquivo + ".zip");

                using (var zip = new ZipArchive())
                {
                    foreach (var item in anexos)
                    {
                        if (File.Exists(item))
                        {
                            zip.AddFile(item, "/");
                        }
                    }

                    // When no file was added, nothing is saved, yet the temp zip path is still
                    // returned.
                    if (zip.Count > 0)
                    {
                        zip.Password = passwordZip;
                        zip.EncryptionType = EncryptionType.PkZip;
                        zip.Save(filenameZip);
                        // When a DANFE folder is given, a second copy of the same zip is saved
                        // there under the same name.
                        if (!string.IsNullOrEmpty(pathToDanfe))
                        {
                            zip.Save(Path.Combine(pathToDanfe, nomeArquivo + ".zip"));
                        }
                    }
                }

                return filenameZip;
            }
            catch (Exception e)
            {
                throw new Exception("Erro ao obter arquivo .zip. Erro: " + e.Message);
            }
        }

        #region Métodos para Template

        /// <summary>
        /// Fills the body template; TipoProceso becomes the Evento placeholder, and keyNfe becomes
        /// ChaveAcesso.
        /// </summary>
        private string ObterTemplate(string mensagem, Participantes participantes, NotaFiscal notaFiscal, EnvioDeEmailStatusEnum envioDeEmailStatusEnum, string keyNfe, string TipoProceso = "")
        {
            var template = new StringTemplate(CamposCustomizados(notaFiscal, participantes.NomeEmitente, participantes.NomeDestinatario, participantes.CpfCnpjEmitente, participantes.CpfCnpjDestinatario, keyNfe, TipoProceso), mensagem);

            return template.GetString();
        }

        /// <summary>
        /// Placeholder names map to invoice values shared by subject and body templates. A key
        /// absent here cannot be filled by StringTemplate.
        /// </summary>
        private Dictionary<string, string> CamposCustomizados(NotaFiscal notaFiscal, string nameEmitente, string nomeDestinatario, string cpfCnpjEmitente, string cpfCnpjDestinatario, string keyNfe = "", string evento = "")
        {
            return new Dictionary<string, string>
            {
                { "Evento", evento },
                { "EmiCnpjCpf", cpfCnpjEmitente },
                { "EmiIEstadual", notaFiscal.Emitente.FiscalIds.InscricaoEstadual },
                { "EmiRazaoSocial",  nameEmitente},
                { "EmiTelefone", notaFiscal.Emitente.Telefone },
                { "EmiMunicipio", notaFiscal.Emitente.Endereco.CountyName },
                { "EmiUf", notaFiscal.Emitente.Endereco.State },
                { "DesCnpjCpf", cpfCnpjDestinatario },
                { "DesIEstadual", notaFiscal.Destinatario.FiscalIds.InscricaoEstadual },
                { "DesRazaoSocial", nomeDestinatario },
                { "DesTelefone", notaFiscal.Destinatario.Telefone },
                { "NumeroNfe", notaFiscal.NumeroNf.To<string>() },
                { "SerieNfe", notaFiscal.Serie },
                { "ChaveAcesso", keyNfe },
                { "DataVencimento", notaFiscal.DataVencimento.ToString("dd/MM/yyyy") },
                { "ValorTotalNfe", string.Format(CultureInfo.GetCultureInfo("en-US"), "{0:##0.00}", notaFiscal.ValorTotalNf) },
                { "DadosPedido", notaFiscal.Linhas.FirstOrDefault(c => !string.IsNullOrEmpty(c.xPed))?.xPed},
                { "DescCorrecao", notaFiscal?.MotivoCancelamento }
            };
        }

        #endregion Métodos para Template

        /// <summary>
        /// Computes names and formatted tax ids once so the subject and body builders read
        /// identical values.
        /// </summary>
        private Participantes ObterDadosDosParticipantes(NotaFiscal notaFiscal)
        {
            // The legal name is preferred; the trade name is used only when the legal name is null
            // or empty.
            var nameEmitente = !string.IsNullOrEmpty(notaFiscal.Emitente.RazaoSocial) ? notaFiscal.Emitente.RazaoSocial : notaFiscal.Emitente.NomeFantasia;
            var nomeDestinatario = !string.IsNullOrEmpty(notaFiscal.Destinatario.RazaoSocial) ? notaFiscal.Destinatario.RazaoSocial : notaFiscal.Destinatario.NomeFantasia;

            // IsCnpj chooses between the CNPJ and CPF field; the chosen value goes through
            // RemoverLetrasDoCnpj and then FormataCpfCnpj.
            var cpfCnpjEmitente = notaFiscal.Emitente.FiscalIds.IsCnpj() ? notaFiscal.Emitente.FiscalIds.Cnpj.RemoverLetrasDoCnpj().FormataCpfCnpj() : notaFiscal.Emitente.FiscalIds.Cpf.RemoverLetrasDoCnpj().FormataCpfCnpj();
            var cpfCnpjDestinatario = notaFiscal.Destinatario.FiscalIds.IsCnpj() ? notaFiscal.Destinatario.FiscalIds.Cnpj.RemoverLetrasDoCnpj().FormataCpfCnpj() : notaFiscal.Destinatario.FiscalIds.Cpf.RemoverLetrasDoCnpj().FormataCpfCnpj();

            var participantes = new Participantes
            {
                NomeEmitente = nameEmitente,
                CpfCnpjEmitente = cpfCnpjEmitente,
                NomeDestinatario = nomeDestinatario,
                CpfCnpjDestinatario = cpfCnpjDestinatario
            };

            return participantes;
        }

        /// <summary>
        /// Authorization, and any status not listed, take the XML stored on the process.
        /// Cancellation and disablement read the newest matching history record instead.
        /// </summary>
        private string ObterOXmlDoDocumento(Process process, EnvioDeEmailStatusEnum envioDeEmailStatusEnum)
        {
            switch (envioDeEmailStatusEnum)
            {
                case EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao:
                    return process.XmlSefaz.UnZipStr();
                case EnvioDeEmailStatusEnum.AguardandoEnvioDeCancelamento:
                    return ObterXml(process, ProcessStatusEnum.Canceled);
                case EnvioDeEmailStatusEnum.EnviadoInutilizacao:
                    return ObterXml(process, ProcessStatusEnum.Disabled);
                default:
                    return process.XmlSefaz.UnZipStr();
            }
        }

        /// <summary>
        /// Same lookup as the event history but keyed by the process batch id and the given status;
        /// only rows with non-empty return XML count. Returns an empty string when none exist.
        /// </summary>
        private string ObterXml(Process process, ProcessStatusEnum statusEnum)
        {
            var processoHist = DBInvOne.CreateObject<ProcessHist>();
            var tPHQry = new TableQuery(processoHist, true);
            tPHQry.Where.Add(new QueryParam(processoHist.Collumns[ProcessHist.FieldsName.BatchId], process.BatchId));
            tPHQry.Where.Add(new QueryParam(processoHist.Collumns[ProcessHist.FieldsName.StatusId], statusEnum));
            tPHQry.Where.Add(new QueryParam(processoHist.Collumns[ProcessHist.FieldsName.XmlDeRetorno], eCondition.NotEmpty));
            var historico = processoHist.FillCollection<ProcessHist>(tPHQry);

            if (!historico.Any())
            {
                return string.Empty;
            }

            return historico.OrderByDescending(c => c.DateAdd).First().XmlDeRetorno.UnZipStr();
        }

        /// <summary>
        /// Renders the body template with sample data: a 44-digit key of nines and the label "Email
        /// Teste" as the event. Subject and attachments are not built.
        /// </summary>
        protected string ObterMensagemDoEmailTeste(SettingCompany setting, NotaFiscal notaFiscal, TemplateEmail template)
        {
            var dadosParticipantes = ObterDadosDosParticipantes(notaFiscal);

            return ObterTemplate(template.BodyEmail, dadosParticipantes, notaFiscal, EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao, "99999999999999999999999999999999999999999999", "Email Teste");
        }

        /// <summary>
        /// Metodo responsável por gravar o arquivo no caminho informado (ou num nome livre derivado dele) e retornar o pathname do mesmo
        /// </summary>
        public string WriteFile(string pFileName, string pTextFile)
        {
            var pathName = ObterNovoNome(pFileName);

            File.WriteAllText(pathName, pTextFile);

            return pathName;
        }

        /// <summary>
        /// Returns the name unchanged when it is free. Otherwise tries "name_1.ext", "name_2.ext"
        /// and so on up to "_199" in the same folder, for example "procNFe10_1.xml" then
        /// "procNFe10_1_1.xml". The extension is stripped with Replace, so every occurrence of that
        /// text in the name is removed.
        /// </summary>
        private string ObterNovoNome(string pFileName)
        {
            var file = new FileInfo(pFileName);
            if (!file.Exists)
            {
                return pFileName;
            }

            var filename = string.Empty;
            for (int i = 1; i < 200; i++)
            {
                filename = string.Format("{0}_{1}{2}", file.Name.Replace(file.Extension, ""), i, file.Extension);
                filename = Path.Combine(file.DirectoryName, filename);
                if (!File.Exists(filename))
                {
                    break;
                }
            }

            return filename;
        }
    }

    /// <summary>
    /// Carrier for the display names and formatted CNPJ/CPF of emitter and recipient, filled by
    /// ObterDadosDosParticipantes and read by the template builders.
    /// </summary>
    public class Participantes
    {
        public string NomeEmitente { get; set; }
        public string CpfCnpjEmitente { get; set; }
        public string NomeDestinatario { get; set; }
        public string CpfCnpjDestinatario { get; set; }
    }
}
