/*
 * Sends e-mails for fiscal documents and their events, either through SmtpClient and MailMessage
 * or through an OAuth2 mail service picked from the company's ProvedorDeEmailIdEnum. A send loads
 * or receives a Process and its SettingCompany and maps it to a NotaFiscal. It then builds the
 * subject, body and attachments, and collects recipients through GetToMails and GetToMailsCopy,
 * both normalised by FormatarEmails. The document and event sends try up to four times and report
 * the outcome through the shared ProcessService: an error status and history entry on failure, or
 * a status from ObterStatusDoEmail and a history entry listing the addresses on success. When
 * EnviarEmailSeparadoTransp is set, the carrier's address is left out of the main mail and gets
 * its own mail after the main one succeeds, while SendTest sends a sample message without touching
 * any process.
 */
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using InvoiceOne.DI.Events;

namespace InvoiceOne.DI.Processes
{
    /// <summary>
    /// Keeps no per-call data in fields, only the logger and the three service instances below.
    /// Each public method loads, sends and records history on its own, so the methods can be called
    /// in any order.
    /// </summary>
    public class SendMailService : ServicoDeEmailDaNfe
    {
        /// <summary>
        /// Number of send attempts per message. There is a 3000 ms pause between attempts and none
        /// after the last, so a mail that keeps failing costs four tries and about 9 seconds of
        /// waiting before the error is recorded.
        /// </summary>
        private const int TENTATIVAS_DE_ENVIO = 4;
        private static readonly ILog Log = LogFactory.GetLog(nameof(SendMailService));
        /// <summary>
        /// Writes the history entries and e-mail status of processes and events. Every document and
        /// event send reports its result through this instance.
        /// </summary>
        private ProcessService _processService = new ProcessService();
        /// <summary>
        /// Sends through the Outlook or Gmail APIs. Each call gets its provider, credentials,
        /// recipients and content in a ConfiguracoesDeEmail built by the caller.
        /// </summary>
        private readonly TaxOne.Comum.Email.ServicoDeEnvioDeEmailOAuth2 _servicoDeEmailOAuth2 = new TaxOne.Comum.Email.ServicoDeEnvioDeEmailOAuth2();
        /// <summary>
        /// Decides whether an automatic send or a retransmission must be skipped. It is consulted
        /// only when the matching flag is true.
        /// </summary>
        private readonly PoliticaEnvioDeEmail _politicaEnvioDeEmail = new PoliticaEnvioDeEmail();

        /// <summary>
        /// Sends a test message to addressTo with the company's mail settings, attaching each of
        /// the two files whose path is not blank. Any failure, including while rendering the
        /// template, is rethrown wrapped in an exception whose message starts with the test-send
        /// prefix, and the original is kept as the inner exception. No process status or history is
        /// written.
        /// </summary>
        public void SendTest(SettingCompany settingCompany, string addressTo, string filetestNFe, string filetestXML)
        {
            try
            {
                // addressTo may hold several addresses; when it contains ';' it is split on ';'
                // and ',' into separate recipients.
                Dictionary<string, string> emailTeste = this.ObterEmailTeste(addressTo);
                // The entity's RazaoSocial becomes the sender's display name in the SMTP branch.
                Entidade entity = GetEntity((int)settingCompany.CompanyId);
                string subject = string.Format("{0}", "[Teste de Envio de E-Mail]");
                string attachFileNameNFe = filetestNFe;
                string attachFileNameXML = filetestXML;

                // A fixed sample invoice lets the company's template be rendered with filled-in
                // issuer, recipient, number, series, due date, total, access key and one line with
                // an order reference, without reading any real document.
                var nota = new NotaFiscal()
                {
                    Emitente = new Partner()
                    {
                        RazaoSocial = "Emitente Teste",
                        Telefone = "99 999999999",
                        FiscalIds = new PartnerFiscalIds()
                        {
                            Cnpj = "99999999999999",
                            InscricaoEstadual = "99999",
                        },
                        Endereco = new PartnerAddress()
                        {
                            State = "GO",
                            CountyName = "Goiânia",
                        },
                    },
                    Destinatario = new Partner()
                    {
                        RazaoSocial = "Destinatario Teste",
                        Telefone = "99 999999999",
                        FiscalIds = new PartnerFiscalIds()
                        {
                            Cnpj = "99999999999999",
                            InscricaoEstadual = "99999",
                        }
                    },
                    NumeroNf = 999,
                    Serie = "52",
                    DataVencimento = DateTime.Now,
                    ValorTotalNf = 100,
                    ChaveNfe = "99999999999999999999999999999999999999999999",
                    Linhas = new List<NotaFiscalLinha>()
                    {
                        new NotaFiscalLinha()
                        {
                            xPed = "PEDIDO 123",
                        }
                    }
                };
                // The template is chosen from the company settings and filled with the sample
                // invoice to give the HTML body used by both branches.
                var templateEmail = GetTemplateEmail(settingCompany);
                var BodyMessage = ObterMensagemDoEmailTeste(settingCompany, nota, templateEmail);

                // Outlook and Gmail go through the OAuth2 service. Every other provider value,
                // Smtp included, falls to the SmtpClient branch, whereas SendMail by batch id
                // throws for providers it does not list.
                switch (settingCompany.ProvedorDeEmailIdEnum)
                {
                    case TaxOne.Comum.Email.Modelo.ProvedorDeEmailEnum.MicrosoftOutlookApi:
                        this.SendTestOAuth2(settingCompany, emailTeste, subject, BodyMessage, attachFileNameNFe, attachFileNameXML, TaxOne.Comum.Email.Modelo.ProvedorDeEmailEnum.MicrosoftOutlookApi);
                        break;
                    case TaxOne.Comum.Email.Modelo.ProvedorDeEmailEnum.GoogleGmailApi:
                        this.SendTestOAuth2(settingCompany, emailTeste, subject, BodyMessage, attachFileNameNFe, attachFileNameXML, TaxOne.Comum.Email.Modelo.ProvedorDeEmailEnum.GoogleGmailApi);
                        break;
                    default:
                        using (var messageSend = new MailMessage())
                        {
                            messageSend.From = GetFrom(settingCompany, entity);

                            messageSend.Subject = subject;
                            // Para simular o NFe e XML:
                            AddAtachIfNeeded(attachFileNameNFe, messageSend);
                            // Para simular o NFe e XML:
                            AddAtachIfNeeded(attachFileNameXML, messageSend);

                            // Copy addresses from the settings are added as CC, so the test also
                            // reaches them.
                            AddCopyIfNeeded(messageSend, settingCompany);
                            AddAddressTo(messageSend, emailTeste);


                            messageSend.Body = BodyMessage;


                            // The rendered template is sent as HTML.
                            messageSend.IsBodyHtml = true;
                            var smtp = GetSmtpClient(settingCompany);
                            // SSL follows the company setting; GetSmtpClient does not set it.
                            smtp.EnableSsl = settingCompany.MailSmtpSslEnabled;
                            smtp.Send(messageSend);
                        }
                        break;
                }

            }
            catch (Exception err)
            {
                throw new Exception(string.Format("Erro ao enviar o e-mail de teste: [{0}]", err.Message), err);
            }
        }

        /// <summary>
        /// Builds a ConfiguracoesDeEmail from the company's OAuth2 and SMTP settings and sends it
        /// once. There is no retry, so any error reaches SendTest's wrapper directly. Blank
        /// attachment paths are skipped, so the list may hold zero, one or two files.
        /// </summary>
        private void SendTestOAuth2(SettingCompany settingCompany, Dictionary<string, string> emailTeste, string subject, string body, string atachFileNameNFe, string atachFileNameXML, TaxOne.Comum.Email.Modelo.ProvedorDeEmailEnum provedor)
        {
            // Copy recipients come from the same settings as in the SMTP branch, so both branches
            // reach the same CC list.
            Dictionary<string, string> CCEmails = this.GetToMailsCopy(settingCompany);

            List<string> listaDeAnexos = new List<string>();
            if (!string.IsNullOrWhiteSpace(atachFileNameNFe))
            {
                listaDeAnexos.Add(atachFileNameNFe);
            }
            if (!string.IsNullOrWhiteSpace(atachFileNameXML))
            {
                listaDeAnexos.Add(atachFileNameXML);
            }
            var configuracaoEmail = new TaxOne.Comum.Email.Modelo.ConfiguracoesDeEmail()
            {
                Provedor = provedor,
                TenantId = settingCompany.TenantIdEmail,
                ClientId = settingCompany.ClientIdEmail,
                ClientSecret = settingCompany.SecretIdEmail,
                MailSmtpSslEnabled = settingCompany.MailSmtpSslEnabled,
                RefreshToken = settingCompany.RefreshTokenEmailTk,
                EnderecoSmtp = settingCompany.MailSmtpAddress,
                PortaSmtp = settingCompany.MailSmtpPort,
                Remetente = settingCompany.MailSmtpMail,
                Destinatarios = emailTeste,
                DestinatariosCopia = CCEmails,
                Assunto = subject,
                Body = body,
                Anexos = listaDeAnexos,
            };

            this._servicoDeEmailOAuth2.EnviarEmail(configuracaoEmail);
        }

        /// <summary>
        /// Entry point by batch id. It loads the process and the first SettingCompany with the same
        /// CompanyId, then dispatches on the provider: Smtp goes to the SmtpClient overload,
        /// Outlook and Gmail to SendMailOAuth2, and anything else throws. This signature takes
        /// retransmissao before automatico, while both callees take automatico first, so the calls
        /// below reorder them.
        /// </summary>
        public void SendMail(long bathId, bool retransmissao = false, bool automatico = false, EnvioDeEmailStatusEnum envioDeEmailStatusEnum = EnvioDeEmailStatusEnum.Nenhum)
        {
            var process = DBInvOne.GetByKey<Process>(bathId, "Documentos");
            var setting = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, process.CompanyId)).FirstOrDefault();
            switch (setting.ProvedorDeEmailIdEnum)
            {
                case TaxOne.Comum.Email.Modelo.ProvedorDeEmailEnum.Smtp:
                    this.SendMail(process, setting, envioDeEmailStatusEnum, automatico, retransmissao);
                    break;
                case TaxOne.Comum.Email.Modelo.ProvedorDeEmailEnum.MicrosoftOutlookApi:
                    this.SendMailOAuth2(process, setting, envioDeEmailStatusEnum, TaxOne.Comum.Email.Modelo.ProvedorDeEmailEnum.MicrosoftOutlookApi, automatico, retransmissao);
                    break;
                case TaxOne.Comum.Email.Modelo.ProvedorDeEmailEnum.GoogleGmailApi:
                    this.SendMailOAuth2(process, setting, envioDeEmailStatusEnum, TaxOne.Comum.Email.Modelo.ProvedorDeEmailEnum.GoogleGmailApi, automatico, retransmissao);
                    break;
                default:
                    // código em caso de todos os outros casos não listados acima.
                    throw new Exception("Tipo de autenticação do e-mail não encontrada!");
            }
        }

        /// <summary>
        /// OAuth2 counterpart of the SMTP SendMail. It checks the suppression policy, builds the
        /// content, stores the recipient list on the process and tries the send up to
        /// TENTATIVAS_DE_ENVIO times. Unlike the SMTP path, it builds the recipients once outside
        /// the retry loop and does not stop on a blank subject or body. On success it may send the
        /// carrier mail inline, then writes the status and history.
        /// </summary>
        private void SendMailOAuth2(Process process, SettingCompany setting, EnvioDeEmailStatusEnum envioDeEmailStatusEnum, TaxOne.Comum.Email.Modelo.ProvedorDeEmailEnum provedor, bool automatico = false, bool retransmissao = false)
        {
            bool foiEnviado = false;
            string message = string.Empty;
            var nfeMapper = new NotaFiscalMapper(process);
            var notaFiscal = nfeMapper.GetNotaFiscal(montagemMinimaCanhoto: false);
            Entidade entity = GetEntity((int)setting.CompanyId);

            // Envio automático suprimido quando a política de envio assim determinar (devolução)
            if (automatico && this._politicaEnvioDeEmail.DeveSuprirAutomatico(process, setting, notaFiscal, process.EmailStatusIdEnum))
            {
                // A suppressed send leaves the process's e-mail status as it was and only adds a
                // history entry with status Nenhum.
                this._processService.AddHistoricBy(process.BatchId, "Envio automático suprimido (devolução).",
                    statusEnum: process.StatusIdEnum, envioDeEmailStatusEnum: EnvioDeEmailStatusEnum.Nenhum, emailsEnviados: null);
                return;
            }
            // Mesma proteção para retransmissão
            if (retransmissao && this._politicaEnvioDeEmail.DeveSuprirRetransmissao(process, setting, notaFiscal, process.EmailStatusIdEnum))
            {
                this._processService.AddHistoricBy(process.BatchId, "Envio suprimido (retransmissão de devolução).",
                    statusEnum: process.StatusIdEnum, envioDeEmailStatusEnum: EnvioDeEmailStatusEnum.Nenhum, emailsEnviados: null);
                return;
            }

            // The tuple holds the subject in Item1, the body in Item2 and the attachment paths in
            // Item3, as used in the configuration below.
            var dadosDeEnvio = this.ObterEmailDeEnvio(setting, notaFiscal, process, envioDeEmailStatusEnum);

            // With EnviarEmailSeparadoTransp on, the carrier is left out of this list and handled
            // by the separate send further down.
            Dictionary<string, string> toMails = GetToMails(notaFiscal, setting);
            Dictionary<string, string> toMailsCopy = this.GetToMailsCopy(setting);

            // The intended recipients are stored on the process before any attempt, so they are
            // kept even when every attempt fails.
            AtualizarEmailEnvio(process.BatchId, toMails);

            var configuracaoEmail = new TaxOne.Comum.Email.Modelo.ConfiguracoesDeEmail()
            {
                Provedor = provedor,
                TenantId = setting.TenantIdEmail,
                ClientId = setting.ClientIdEmail,
                ClientSecret = setting.SecretIdEmail,
                MailSmtpSslEnabled = setting.MailSmtpSslEnabled,
                RefreshToken = setting.RefreshTokenEmailTk,
                EnderecoSmtp = setting.MailSmtpAddress,
                PortaSmtp = setting.MailSmtpPort,
                Remetente = setting.MailSmtpMail,
                Destinatarios = toMails,
                DestinatariosCopia = toMailsCopy,
                Assunto = dadosDeEnvio.Item1,
                Body = dadosDeEnvio.Item2,
                Anexos = dadosDeEnvio.Item3,
            };

            // Stops at the first send that returns. After each failure, message keeps only the
            // latest error text.
            for (int tentativas = 0; tentativas < TENTATIVAS_DE_ENVIO; tentativas++)
            {
                try
                {
                    this._servicoDeEmailOAuth2.EnviarEmail(configuracaoEmail);

                    foiEnviado = true;
                    break;
                }
                catch (Exception err)
                {
                    // deu exceção, aguarda 3 seg e vai tentar o envio novamente
                    if (tentativas < (TENTATIVAS_DE_ENVIO - 1))
                    {
                        // No pause after the last attempt: four attempts give at most three pauses
                        // of 3000 ms.
                        Thread.Sleep(3000);
                    }

                    message = string.Format("Erro ao enviar o e-mail: [{0}] [{1}] \n [{2}]", err.Message, err.InnerException, err.StackTrace);
                }
            }

            // message is set only in the catch block and foiEnviado only after a send returns, so
            // this branch runs only when all attempts threw.
            if (!string.IsNullOrEmpty(message) && !foiEnviado)
            {
                // atualiza o processo falando que deu erro no envio (mesmo se o documento tiver sido autorizado, ou seja, seguindo o fluxo)
                this._processService.AtualizarPedidoParaGerarArquivos(process.BatchId, geraPdf: false, envioDeEmailStatusEnum: EnvioDeEmailStatusEnum.Erro, statusWebClientEnum: StatusWebClientEnum.Nenhum);
                // salva o historico falando que deu erro no envio (mesmo se o documento tiver sido autorizado)
                this._processService.AddHistoricBy(process.BatchId, message, statusEnum: process.StatusIdEnum, envioDeEmailStatusEnum: EnvioDeEmailStatusEnum.Nenhum, emailsEnviados: null);

                return;
            }

            string emailsEnviados = string.Empty;
            foreach (var addressTo in toMails)
            {
                emailsEnviados += addressTo.Key + ";";
            }

            var statusDoEmail = this.ObterStatusDoEmail(process.StatusIdEnum);

            string messageHistoric = "E-mail referente ao documento " + process.KeyNfe + " enviado com sucesso para o(s) e-mail(s): " + emailsEnviados + ".";

            // The carrier mail goes out only after the main mail succeeded and only when a carrier
            // address exists. It is tried once, and a failure is recorded in history without
            // changing the main result.
            if (setting.EnviarEmailSeparadoTransp && this.VerificarEmailsOnly(notaFiscal, setting))
            {
                try
                {
                    // Passes the process's stored EmailStatusIdEnum to the content builder, not
                    // the envioDeEmailStatusEnum argument.
                    var dadosSeparado = this.ObterEmailDeEnvio(setting, notaFiscal, process, process.EmailStatusIdEnum);
                    var toMailsOnly = GetToMailsOnly(notaFiscal, setting);
                    // The same configuration object is reused, so the copy recipients in
                    // DestinatariosCopia also receive the carrier mail.
                    configuracaoEmail.Destinatarios = toMailsOnly;
                    configuracaoEmail.Assunto = dadosSeparado.Item1;
                    configuracaoEmail.Body = dadosSeparado.Item2;
                    configuracaoEmail.Anexos = dadosSeparado.Item3;
                    this._servicoDeEmailOAuth2.EnviarEmail(configuracaoEmail);

                    string emailsSeparados = string.Empty;
                    foreach (var addressTo in toMailsOnly)
                    {
                        emailsSeparados += addressTo.Key + ";";
                    }
                    this._processService.AddHistoricBy(process.BatchId, "E-mail separado foi disparado referente ao documento " + process.KeyNfe + " enviado com sucesso para o(s) e-mail(s): " + emailsSeparados + ".", statusEnum: process.StatusIdEnum, envioDeEmailStatusEnum: statusDoEmail, emailsEnviados: emailsSeparados);
                }
                catch (Exception err)
                {
                    this._processService.AddHistoricBy(process.BatchId, string.Format("Erro ao enviar o e-mail: [{0}] [{1}] \n [{2}]", err.Message, err.InnerException, err.StackTrace), statusEnum: process.StatusIdEnum, envioDeEmailStatusEnum: EnvioDeEmailStatusEnum.Nenhum, emailsEnviados: null);
                }
            }

            // atualiza o retorno para webClient com o PDF gerado         
            this._processService.AtualizarPedidoParaGerarArquivos(process.BatchId, geraPdf: false, envioDeEmailStatusEnum: statusDoEmail, statusWebClientEnum: StatusWebClientEnum.Nenhum);
            // The success entry is written after any carrier entry, so it comes later in the
            // process history.
            this._processService.AddHistoricBy(process.BatchId, messageHistoric, statusEnum: process.StatusIdEnum, envioDeEmailStatusEnum: statusDoEmail, emailsEnviados: emailsEnviados);
        }

        /// <summary>
        /// Sends the document mail over SMTP for a process and settings already loaded. The steps
        /// run in this order: log the origin, apply the suppression policy, build the content and
        /// stop on a blank subject or body, try the send up to four times, then record failure or
        /// success. On success with EnviarEmailSeparadoTransp on, SendMailOnlyTo sends the carrier
        /// mail before the status is updated.
        /// </summary>
        public void SendMail(Process process, SettingCompany setting, EnvioDeEmailStatusEnum envioDeEmailStatusEnum = EnvioDeEmailStatusEnum.Nenhum, bool automatico = false, bool retransmissao = false)
        {
            bool foiEnviado = false;
            string message = string.Empty;
            var nfeMapper = new NotaFiscalMapper(process);
            var notaFiscal = nfeMapper.GetNotaFiscal(montagemMinimaCanhoto: false);
            Entidade entity = GetEntity((int)setting.CompanyId);

            // diagnóstico da origem de cada envio (automático, retransmissão ou manual)
            string origem = automatico ? "AUTOMÁTICO" : (retransmissao ? "RETRANSMISSÃO" : "MANUAL");
            Log.Info($"[SendMail] Determinado tipo de envio: {origem} BatchId={process.BatchId}");

            // Envio automático suprimido quando a política de envio assim determinar (devolução)
            if (automatico && this._politicaEnvioDeEmail.DeveSuprirAutomatico(process, setting, notaFiscal, process.EmailStatusIdEnum))
            {
                this._processService.AddHistoricBy(process.BatchId, "Envio automático suprimido (devolução).",
                    statusEnum: process.StatusIdEnum, envioDeEmailStatusEnum: EnvioDeEmailStatusEnum.Nenhum, emailsEnviados: null);
                return;
            }
            // Mesma proteção para retransmissão
            if (retransmissao && this._politicaEnvioDeEmail.DeveSuprirRetransmissao(process, setting, notaFiscal, process.EmailStatusIdEnum))
            {
                this._processService.AddHistoricBy(process.BatchId, "Envio suprimido (retransmissão de devolução).",
                    statusEnum: process.StatusIdEnum, envioDeEmailStatusEnum: EnvioDeEmailStatusEnum.Nenhum, emailsEnviados: null);
                return;
            }

            // The same tuple layout as in SendMailOAuth2: subject, body, attachment paths.
            var dadosDeEnvio = this.ObterEmailDeEnvio(setting, notaFiscal, process, envioDeEmailStatusEnum);

            // Assunto ou mensagem vazios: o envio é abortado
            if (string.IsNullOrWhiteSpace(dadosDeEnvio.Item1) || string.IsNullOrWhiteSpace(dadosDeEnvio.Item2))
            {
                // A null part is shown as "<null>", so the history tells a missing value from an
                // empty one.
                var tmplDiag = $"Assunto={dadosDeEnvio.Item1 ?? "<null>"}; Mensagem={dadosDeEnvio.Item2 ?? "<null>"}";
                this._processService.AddHistoricBy(process.BatchId, $"E-mail não montado (dados incompletos). {tmplDiag}",
                    statusEnum: process.StatusIdEnum, envioDeEmailStatusEnum: EnvioDeEmailStatusEnum.Nenhum, emailsEnviados: null);
                Log.Warn($"[SendMail] Abortado montagem incompleta do e-mail BatchId={process.BatchId} {tmplDiag}");
                return;
            }

            for (int tentativas = 0; tentativas < TENTATIVAS_DE_ENVIO; tentativas++)
            {
                try
                {
                    // Recipients are rebuilt on every attempt inside the try, so an error while
                    // collecting them is retried like a send error.
                    Dictionary<string, string> toMails = GetToMails(notaFiscal, setting);

                    // Verifica se existe algum endereco de email solicitado para enviar o email
                    // && verifica se a empresa dessa nota ativou o envio de email de transportadora separado da nfe (caso sim, entao o parceiro nao vai ser adicionado no array de emails)
                    if (!toMails.Any() && this.VerificarEmailsOnly(notaFiscal, setting))
                        break;

                    // Stored on every attempt, before the send, so the process keeps the addresses
                    // even if this attempt fails.
                    AtualizarEmailEnvio(process.BatchId, toMails);

                    using (var messageSend = new MailMessage())
                    {
                        messageSend.From = GetFrom(setting, entity);

                        messageSend.Subject = dadosDeEnvio.Item1;

                        // AddAnexos skips blank paths in the list.
                        AddAnexos(dadosDeEnvio.Item3, messageSend);

                        // Copy addresses go to CC and are not part of toMails.
                        AddCopyIfNeeded(messageSend, setting);

                        AddAddressTo(messageSend, toMails);


                        messageSend.Body = dadosDeEnvio.Item2;

                        messageSend.IsBodyHtml = true;
                        var smtp = GetSmtpClient(setting);
                        smtp.EnableSsl = setting.MailSmtpSslEnabled;
                        smtp.Send(messageSend);

                        foiEnviado = true;
                        break;
                    }
                }
                catch (Exception err)
                {
                    // deu exceção, aguarda 3 seg e vai tentar o envio novamente
                    if (tentativas < (TENTATIVAS_DE_ENVIO - 1))
                    {
                        Thread.Sleep(3000);
                    }

                    message = string.Format("Erro ao enviar o e-mail: [{0}] [{1}] \n [{2}]", err.Message, err.InnerException, err.StackTrace);
                }
            }

            // Reached only when every attempt threw; an early break for carrier-only mail leaves
            // message empty and skips this branch.
            if (!string.IsNullOrEmpty(message) && !foiEnviado)
            {
                // atualiza o processo falando que deu erro no envio (mesmo se o documento tiver sido autorizado, ou seja, seguindo o fluxo)
                this._processService.AtualizarPedidoParaGerarArquivos(process.BatchId, geraPdf: false, envioDeEmailStatusEnum: EnvioDeEmailStatusEnum.Erro, statusWebClientEnum: StatusWebClientEnum.Nenhum);
                // salva o historico falando que deu erro no envio (mesmo se o documento tiver sido autorizado)
                this._processService.AddHistoricBy(process.BatchId, message, statusEnum: process.StatusIdEnum, envioDeEmailStatusEnum: EnvioDeEmailStatusEnum.Nenhum, emailsEnviados: null);

                return;
            }

            string emailsEnviados, messageHistoric;

            // Passing true adds the copy addresses, so the history lists To and CC recipients
            // together.
            Dictionary<string, string> toMailsSend = GetToMails(notaFiscal, setting, true);

            emailsEnviados = string.Empty;
            foreach (var addressTo in toMailsSend)
            {
                emailsEnviados += addressTo.Key + ";";
            }

            var statusDoEmail = this.ObterStatusDoEmail(process.StatusIdEnum);

            messageHistoric = "E-mail referente ao documento " + process.KeyNfe + " enviado com sucesso para o(s) e-mail(s): " + emailsEnviados + ".";

            // SendMailOnlyTo checks for a carrier address itself and returns when there is none.
            // Its own failures go to history and do not change the status set below.
            if (setting.EnviarEmailSeparadoTransp)
            {
                SendMailOnlyTo(process, setting, notaFiscal, entity, process.BatchId, process.EmailStatusIdEnum);
            }

            // atualiza o retorno para webClient com o PDF gerado
            this._processService.AtualizarPedidoParaGerarArquivos(process.BatchId, geraPdf: false, envioDeEmailStatusEnum: statusDoEmail, statusWebClientEnum: StatusWebClientEnum.Nenhum);

            // Salvar o email que foi enviado e se ocorrer outro envio em flupy o email fica salvo no historico
            if (emailsEnviados.Any())
                this._processService.AddHistoricBy(process.BatchId, messageHistoric, statusEnum: process.StatusIdEnum, envioDeEmailStatusEnum: statusDoEmail, emailsEnviados: emailsEnviados);
        }

        /// <summary>
        /// Sends the mail for a document event over SMTP, whatever provider the company has set.
        /// There is no suppression policy and no blank-content check here. Results go to the
        /// event's own status and history through AtualizarPedidoParaGerarArquivosDoEvento and
        /// AddHistoryEvent, not to the process.
        /// </summary>
        public void SendMailEevent(long eventId, EnvioDeEmailStatusEnum envioDeEmailStatusEnum = EnvioDeEmailStatusEnum.Nenhum)
        {
            bool foiEnviado = false;
            string message = string.Empty;

            // The event is loaded first because its ProcessBatchId locates the owning process,
            // whose invoice supplies recipients and content.
            EventProcessNfe eventProcess = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Processo");
            Process process = DBInvOne.GetByKey<Process>(eventProcess.ProcessBatchId, "Processo");

            var setting = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, process.CompanyId)).FirstOrDefault();
            var nfeMapper = new NotaFiscalMapper(process);
            var notaFiscal = nfeMapper.GetNotaFiscal(montagemMinimaCanhoto: false);
            Entidade entity = GetEntity((int)setting.CompanyId);
            // Content comes from the event-specific builder, with the same tuple layout as the
            // document mail.
            var dadosDeEnvio = this.ObterEmailDeEnvioDoEvento(setting, notaFiscal, eventProcess, process, envioDeEmailStatusEnum);

            for (int tentativas = 0; tentativas < TENTATIVAS_DE_ENVIO; tentativas++)
            {
                try
                {
                    // Uses the same recipient rules as the document mail, carrier exclusion
                    // included, and there is no separate carrier send for events.
                    Dictionary<string, string> toMails = GetToMails(notaFiscal, setting);
                    using (var messageSend = new MailMessage())
                    {
                        messageSend.From = GetFrom(setting, entity);

                        messageSend.Subject = dadosDeEnvio.Item1;

                        AddAnexos(dadosDeEnvio.Item3, messageSend);

                        AddCopyIfNeeded(messageSend, setting);

                        AddAddressTo(messageSend, toMails);


                        messageSend.Body = dadosDeEnvio.Item2;

                        messageSend.IsBodyHtml = true;
                        var smtp = GetSmtpClient(setting);
                        smtp.EnableSsl = setting.MailSmtpSslEnabled;
                        smtp.Send(messageSend);

                        foiEnviado = true;
                        break;
                    }
                }
                catch (Exception err)
                {
                    // deu exceção, aguarda 3 seg e vai tentar o envio novamente
                    if (tentativas < (TENTATIVAS_DE_ENVIO - 1))
                    {
                        Thread.Sleep(3000);
                    }

                    message = string.Format("Erro ao enviar o e-mail: [{0}] [{1}] \n [{2}]", err.Message, err.InnerException, err.StackTrace);
                }
            }

            // Runs only when every attempt threw; the error status is written to the event, not to
            // the process.
            if (!string.IsNullOrEmpty(message) && !foiEnviado)
            {
                // atualiza o processo falando que deu erro no envio (mesmo se o documento tiver sido autorizado, ou seja, seguindo o fluxo)
                this._processService.AtualizarPedidoParaGerarArquivosDoEvento(eventProcess.Id, geraPdf: false, envioDeEmailStatusEnum: EnvioDeEmailStatusEnum.Erro, statusWebClientEnum: StatusWebClientEnum.Nenhum);
                // salva o historico falando que deu erro no envio (mesmo se o documento tiver sido autorizado)
                this._processService.AddHistoryEvent(eventProcess.Id, message, eventProcess.StatusEnum, EnvioDeEmailStatusEnum.Nenhum, null);

                return;
            }

            string emailsEnviados, messageHistoric;

            // Passing true adds the copy addresses to the list written to the event history.
            Dictionary<string, string> toMailsSend = GetToMails(notaFiscal, setting, true);

            emailsEnviados = string.Empty;
            foreach (var addressTo in toMailsSend)
            {
                emailsEnviados += addressTo.Key + ";";
            }

            // The stored status depends on the event type, not on the process status.
            var statusDoEmail = this.ObterStatusDoEmailEvento(eventProcess);

            // The event is named by its own BatchId rather than by the document key.
            messageHistoric = $"E-mail referente ao evento {eventProcess.BatchId} enviado com sucesso para o(s) e-mail(s):" + " " + emailsEnviados + ".";

            // atualiza o retorno para webClient com o PDF gerado
            this._processService.AtualizarPedidoParaGerarArquivosDoEvento(eventProcess.Id, geraPdf: false, envioDeEmailStatusEnum: statusDoEmail, statusWebClientEnum: StatusWebClientEnum.Nenhum);
            // Salvar o email que foi enviado e se ocorrer outro envio em flupy o email fica salvo no historico
            this._processService.AddHistoryEvent(eventProcess.Id, messageHistoric, eventProcess.StatusEnum, statusDoEmail, emailsEnviados);
        }

        /// <summary>
        /// Maps the event type to the e-mail status to store. Both extension-request types share
        /// EnviadoProrrogacao. Types listed in EventoReformaTributariaTipos get EnviadoEvento, and
        /// any other type not named in a case is treated as a correction letter.
        /// </summary>
        private EnvioDeEmailStatusEnum ObterStatusDoEmailEvento(EventProcessNfe eventProcess)
        {
            switch (eventProcess.EventTypeEnum)
            {
                case EventTypeEnum.PedidoProrrogacao1Prazo:
                case EventTypeEnum.PedidoProrrogacao2Prazo:
                    return EnvioDeEmailStatusEnum.EnviadoProrrogacao;
                case EventTypeEnum.AtorInteressadoNfe:
                    return EnvioDeEmailStatusEnum.EnviadoAtorInteressado;
                case EventTypeEnum.FailureDelivery:
                    return EnvioDeEmailStatusEnum.EnviadoInsucesso;
                case EventTypeEnum.CancelamentoDeEvento:
                    return EnvioDeEmailStatusEnum.EnviadoCancelamento;
                default:
                    if (EventoReformaTributariaTipos.Contem(eventProcess.EventTypeEnum))
                        return EnvioDeEmailStatusEnum.EnviadoEvento;

                    // correção de documentos
                    return EnvioDeEmailStatusEnum.EnviadoCartaDeCorrecao;
            }
        }

        private void AtualizarEmailEnvio(long batchId, Dictionary<string, string> addressTo)
        {
            var process = DBInvOne.GetByKey<Process>(batchId, "Documentos");

            try
            {
                string emailsEnviados = string.Empty;
                foreach (var emailTo in addressTo)
                {
                    emailsEnviados += emailTo.Key + ";";
                }
                process.EmailsEnviados = emailsEnviados;
                process.Update();
            }
            catch (Exception err)
            {
                var message = "Erro ao atualizar e-mail de envio. Erro: " + err.Message;
                this._processService.AddHistoricBy(process.BatchId, message, process.StatusIdEnum, EnvioDeEmailStatusEnum.Nenhum, null);
            }
        }

        /// <summary>
        /// Canceled maps to EnviadoCancelamento and Disabled to EnviadoInutilizacao. Every other
        /// status maps to EnviadoAutorizacao.
        /// </summary>
        public EnvioDeEmailStatusEnum ObterStatusDoEmail(ProcessStatusEnum statusEnum)
        {
            switch (statusEnum)
            {
                case ProcessStatusEnum.Canceled:
                    return EnvioDeEmailStatusEnum.EnviadoCancelamento;
                case ProcessStatusEnum.Disabled:
                    return EnvioDeEmailStatusEnum.EnviadoInutilizacao;
                default:
                    return EnvioDeEmailStatusEnum.EnviadoAutorizacao;
            }
        }

        /// <summary>
        /// Adds each non-blank path as a file attachment. A path that cannot be opened throws, and
        /// in the retry loops that counts as a failed attempt.
        /// </summary>
        private static void AddAnexos(List<string> anexos, MailMessage message)
        {
            foreach (var atachFileName in anexos)
            {
                if (!string.IsNullOrWhiteSpace(atachFileName))
                {
                    message.Attachments.Add(new Attachment(atachFileName));
                }
            }
        }

        /// <summary>
        /// Single-path form used by SendTest; a blank path adds nothing.
        /// </summary>
        private static void AddAtachIfNeeded(string atachFileName, MailMessage message)
        {
            if (!string.IsNullOrWhiteSpace(atachFileName))
            {
                message.Attachments.Add(new Attachment(atachFileName));
            }
        }

        /// <summary>
        /// Creates a new client on each call, authenticated with the company's SMTP user and
        /// password. EnableSsl is set by each caller.
        /// </summary>
        private static SmtpClient GetSmtpClient(SettingCompany SettingCompany)
        {
            return new SmtpClient(SettingCompany.MailSmtpAddress, SettingCompany.MailSmtpPort)
            {
                UseDefaultCredentials = false,
                Credentials = new NetworkCredential(SettingCompany.MailSmtpUser, SettingCompany.MailSmtpPassword),
            };
        }

        /// <summary>
        /// Only the keys are added; the display names stored in the values are not put on the
        /// message.
        /// </summary>
        private void AddAddressTo(MailMessage message, Dictionary<string, string> addressTo)
        {
            foreach (var email in addressTo)
            {
                message.To.Add(email.Key);
            }
        }

        /// <summary>
        /// Sender address from MailSmtpMail, shown under the entity's RazaoSocial.
        /// </summary>
        private MailAddress GetFrom(SettingCompany SettingCompany, Entidade entidade)
        {
            return this.GetMailAddress(SettingCompany.MailSmtpMail, entidade.RazaoSocial);
        }

        private MailAddress GetMailAddress(string email, string displayName)
        {
            return new MailAddress(email, displayName);
        }

        /// <summary>
        /// Looks the entity up in the TaxOne database by company id.
        /// </summary>
        private Entidade GetEntity(int entityId)
        {
            return TaxOne.DI.DBTaxOne.GetByKey<Entidade>(entityId, "Entidade");
        }

        /// <summary>
        /// The typed address is both key and name. copia is true, so each piece left after
        /// splitting is named by itself.
        /// </summary>
        private Dictionary<string, string> ObterEmailTeste(string addressTo)
        {
            Dictionary<string, string> emailTeste = new Dictionary<string, string>()
            {
                { addressTo, addressTo },
            };

            return FormatarEmails(emailTeste, true);
        }

        private Dictionary<string, string> GetToMails(NotaFiscal notaFiscal, SettingCompany setting, bool addressTo = false)
        {
            var toEMails = new Dictionary<string, string>();

            //Destinatario
            if (!string.IsNullOrWhiteSpace(notaFiscal.Destinatario.EmailEnv) && !toEMails.ContainsKey(notaFiscal.Destinatario.EmailEnv))
            {
                toEMails.Add(notaFiscal.Destinatario.EmailEnv, notaFiscal.Destinatario.EmailEnv);
            }

            //Contatos do Destinatario
            foreach (var contato in notaFiscal.Destinatario.Contatos.Where(c => !string.IsNullOrWhiteSpace(c.EmailEnv) && !toEMails.ContainsKey(c.EmailEnv)))
            {
                if (!toEMails.ContainsKey(contato.EmailEnv))
                    toEMails.Add(contato.EmailEnv, contato.Nome);
            }

            //Transportadora
            if (notaFiscal.Transportadora != null && !string.IsNullOrEmpty(notaFiscal.Transportadora.EmailEnv) && !toEMails.ContainsKey(notaFiscal.Transportadora.EmailEnv) && !setting.EnviarEmailSeparadoTransp)
            {
                toEMails.Add(notaFiscal.Transportadora.EmailEnv, notaFiscal.Transportadora.RazaoSocial);
            }

            //E-mails de vendedores da(s) nota(s) fiscal(is)
            if ((notaFiscal.ListaEmailsVendedores != null && (notaFiscal.ListaEmailsVendedores.Any()))
                || (notaFiscal.ListaEmailsVendedoresForms != null && (notaFiscal.ListaEmailsVendedoresForms.Any())))
            {
                // ListaEmailsVendedores is used when it has items. Otherwise
                // ListaEmailsVendedoresForms is used, which the outer check then guarantees to be
                // non-empty.
                var emailVendedor = notaFiscal?.ListaEmailsVendedores?.Any() == true ? notaFiscal.ListaEmailsVendedores : notaFiscal.ListaEmailsVendedoresForms;
                foreach (var email in emailVendedor)
                {
                    if (!toEMails.ContainsKey(email))
                        toEMails.Add(email, email);
                }
            }

            // Only the history lists pass true here; the lists used for sending leave copies out,
            // since those go to CC.
            if (setting != null && addressTo)
            {
                foreach (var email in this.GetToMailsCopy(setting))
                {
                    if (!toEMails.ContainsKey(email.Key))
                        toEMails.Add(email.Key, email.Value);
                }
            }

            // Without copia, the pieces of a split address keep the original display name, for
            // example a contact's name.
            return FormatarEmails(toEMails);
        }

        private void AddCopyIfNeeded(MailMessage message, SettingCompany SettingCompany)
        {
            foreach (var email in this.GetToMailsCopy(SettingCompany))
            {
                message.CC.Add(email.Key);
            }
        }

        /// <summary>
        /// Copy list from two settings, MailCco and EmailCopiaEmitente. A value found in both is
        /// added once, and each value is split into separate addresses named by themselves.
        /// </summary>
        private Dictionary<string, string> GetToMailsCopy(SettingCompany SettingCompany)
        {
            var CCEmails = new Dictionary<string, string>();

            if (!string.IsNullOrWhiteSpace(SettingCompany.MailCco) && !CCEmails.ContainsKey(SettingCompany.MailCco))
            {
                CCEmails.Add(SettingCompany.MailCco, SettingCompany.MailCco);
            }

            if (!string.IsNullOrEmpty(SettingCompany.EmailCopiaEmitente) && !CCEmails.ContainsKey(SettingCompany.EmailCopiaEmitente))
            {
                CCEmails.Add(SettingCompany.EmailCopiaEmitente, SettingCompany.EmailCopiaEmitente);
            }

            return FormatarEmails(CCEmails, true); ;
        }

        private Dictionary<string, string> FormatarEmails(Dictionary<string, string> emails, bool copia = false)
        {
            /* -------------------
            Formata os endereço de EMail 
            Objetivo é solucionar o problema de onde tem emails separados por vírgula. 
            Vai separar os EMails e contabilizar em même de toMail (dicionario).
            Esse método resolve o problema de email do parceiro poder receber EMails separados por vírgula. 
            Pois estava dando erro ao enviar o EMail Ex: teste@email.com, teste2@email.com
            ------------------- */
            var toMailsFormated = new Dictionary<string, string>();
            foreach (var email in emails)
            {
                if (email.Key.Contains(';'))
                {
                    var emailSplit = email.Key.Replace(';', ',');
                    //Separa os EMails em lista 
                    foreach (string emailSeparated in emailSplit.Split(',').ToList())
                    {
                        if (!string.IsNullOrWhiteSpace(emailSeparated) && !toMailsFormated.ContainsKey(emailSeparated))
                        {
                            // Caso seja cópia, nome e e-mail são iguais
                            var displayName = copia ? emailSeparated : email.Value;
                            // Adiciona email no toMail
                            toMailsFormated.Add(emailSeparated, displayName);
                        }
                    }
                }
                else if (!toMailsFormated.ContainsKey(email.Key))
                {
                    // Adiciona email no toMail
                    toMailsFormated.Add(email.Key, email.Value);
                }
            }

            return toMailsFormated;
        }

        /// <summary>
        /// Sends the document mail to the carrier alone, when VerificarEmailsOnly finds a carrier
        /// address and the separate-send setting on. It retries like the main send. On failure it
        /// only writes history and leaves the e-mail status as it was; on success it writes history
        /// with the status from ObterStatusDoEmail.
        /// </summary>
        public void SendMailOnlyTo(Process process, SettingCompany setting, NotaFiscal notaFiscal, Entidade entity, long bathId, EnvioDeEmailStatusEnum envioDeEmailStatusEnum = EnvioDeEmailStatusEnum.Nenhum)
        {
            bool foiEnviado = false;
            string message = string.Empty;

            // Verifica se existe email de transportadora e a propriedade envio de email separado da nota esta ativada
            if (!VerificarEmailsOnly(notaFiscal, setting))
            {
                return;
            }

            // Content is built from the status the caller passes, which SendMail gives as the
            // process's stored EmailStatusIdEnum.
            var dadosDeEnvio = this.ObterEmailDeEnvio(setting, notaFiscal, process, envioDeEmailStatusEnum);

            for (int tentativas = 0; tentativas < TENTATIVAS_DE_ENVIO; tentativas++)
            {
                try
                {
                    Dictionary<string, string> toMails = GetToMailsOnly(notaFiscal, setting);

                    using (var messageSend = new MailMessage())
                    {
                        messageSend.From = GetFrom(setting, entity);

                        messageSend.Subject = dadosDeEnvio.Item1;

                        AddAnexos(dadosDeEnvio.Item3, messageSend);

                        // Copy addresses receive the carrier mail as well.
                        AddCopyIfNeeded(messageSend, setting);

                        AddAddressTo(messageSend, toMails);


                        messageSend.Body = dadosDeEnvio.Item2;

                        messageSend.IsBodyHtml = true;
                        var smtp = GetSmtpClient(setting);
                        smtp.EnableSsl = setting.MailSmtpSslEnabled;
                        smtp.Send(messageSend);

                        foiEnviado = true;
                        break;
                    }
                }
                catch (Exception err)
                {
                    // deu exceção, aguarda 3 seg e vai tentar o envio novamente
                    if (tentativas < (TENTATIVAS_DE_ENVIO - 1))
                    {
                        Thread.Sleep(3000);
                    }

                    message = string.Format("Erro ao enviar o e-mail: [{0}] [{1}] \n [{2}]", err.Message, err.InnerException, err.StackTrace);
                }
            }

            // Runs only when all attempts threw; unlike the main send, no error status is stored.
            if (!string.IsNullOrEmpty(message) && !foiEnviado)
            {
                this._processService.AddHistoricBy(process.BatchId, message, statusEnum: process.StatusIdEnum, envioDeEmailStatusEnum: EnvioDeEmailStatusEnum.Nenhum, emailsEnviados: null);

                return;
            }

            string emailsEnviados, messageHistoric;

            // The history lists only the carrier's addresses, without the copies.
            Dictionary<string, string> toMailsSend = GetToMailsOnly(notaFiscal, setting);

            emailsEnviados = string.Empty;
            foreach (var addressTo in toMailsSend)
            {
                emailsEnviados += addressTo.Key + ";";
            }

            var statusDoEmail = this.ObterStatusDoEmail(process.StatusIdEnum);

            messageHistoric = "E-mail separado foi disparado referente ao documento " + process.KeyNfe + " enviado com sucesso para o(s) e-mail(s): " + emailsEnviados + ".";

            this._processService.AddHistoricBy(process.BatchId, messageHistoric, statusEnum: process.StatusIdEnum, envioDeEmailStatusEnum: statusDoEmail, emailsEnviados: emailsEnviados);
        }

        /// <summary>
        /// True only when the invoice has a carrier with a non-empty EmailEnv and the company sends
        /// carrier mail separately. GetToMailsOnly depends on callers checking this first.
        /// </summary>
        private bool VerificarEmailsOnly(NotaFiscal notaFiscal, SettingCompany setting)
        {
            return notaFiscal.Transportadora != null && !string.IsNullOrEmpty(notaFiscal.Transportadora.EmailEnv) && setting.EnviarEmailSeparadoTransp;
        }

        /// <summary>
        /// Builds the carrier-only list, named by the carrier's RazaoSocial. Several addresses
        /// joined with ';' become separate entries through FormatarEmails.
        /// </summary>
        private Dictionary<string, string> GetToMailsOnly(NotaFiscal notaFiscal, SettingCompany setting)
        {
            var toMails = new Dictionary<string, string>();

            // Verifica se a propriedade de enviar email separado da nota esta ativado
            if (setting.EnviarEmailSeparadoTransp)
            {
                toMails.Add(notaFiscal.Transportadora.EmailEnv, notaFiscal.Transportadora.RazaoSocial);
            }

            return FormatarEmails(toMails);
        }
    }
}
