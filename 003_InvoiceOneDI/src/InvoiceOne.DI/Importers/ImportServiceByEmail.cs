/*
 * Pulls invoice XML and PDF attachments out of mailboxes configured per company and writes them to
 * folders for later import. ReceiveXmlAndPdfByMail walks the receipt settings and, for each
 * account, either opens a POP3 session here or asks the OAuth2 mail service for messages; each run
 * is throttled by the setting's last download time. UIDs already handled are read from and
 * appended to the ImportByEmailSeenMessages table, and the seenUids list grows during fetching, so
 * its difference against the stored rows is the set to save. Each attachment goes through the PDF
 * path (DANFE folder) and the XML path, which parses the document, finds the owning company and
 * may write copies to several folders.
 */
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using OpenPop.Mime;
using OpenPop.Pop3;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using TaxOne.Comum.Email;
using TaxOne.Comum.Email.Modelo;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers
{
    /// <summary>
    /// Holds service objects created per instance and a flag set during XML handling; the POP3
    /// fetch helpers are static and need no instance.
    /// </summary>
    public class ImportServiceByEmail
    {
        /// <summary>
        /// Set from each XML attachment just parsed in SalvarXmlMultiplasEntidadesPorEmail and read
        /// only later in that same call, to choose between the NFS-e and the NF-e/CT-e services and
        /// folders.
        /// </summary>
        private bool _ehNfseNacional;

        /// <summary>
        /// Runs one import pass over the given receipt settings, in list order.
        /// </summary>
        public void ReceiveXmlAndPdfByMail(List<ReceiptSetting> receiptSettingWithEmail)
        {
            //Verificar se exite e-mail duplicado por múltiplas empresas.
            var duplicateEmail = receiptSettingWithEmail.GroupBy(c => c.EmailAdress)
                .Any(d => d.Count() > 1);

            // The duplicate flag is true when any two settings share an address, for example two
            // companies listing the same mailbox; it is computed once for the whole list and
            // passed to every account.
            foreach (var receiptSetting in receiptSettingWithEmail)
            {
                // The try wraps each account, so an exception from one mailbox (connection,
                // authentication, database) is logged and the loop moves on to the next setting.
                try
                {                    
                    // Settings marked SMTP are read through the POP3 client in TenteImportarEmail;
                    // every other provider value goes to the OAuth2 service.
                    if(receiptSetting.ProvedorDeEmailIdEnum == ProvedorDeEmailEnum.SMTP)
                    {
                        TenteImportarEmail(receiptSetting, duplicateEmail);
                    }
                    else
                    {
                        TenteImportarEmailOAuth2(receiptSetting, duplicateEmail);
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Erro na tentativa de receber os novos e-mail's", e);
                }
            }
        }

        /// <summary>
        /// OAuth2 counterpart of TenteImportarEmail: same throttle, seen-UID bookkeeping and date
        /// stamp, but messages come from ServicoDeEnvioDeEmailOAuth2, configured from the setting's
        /// tenant, client and refresh token fields.
        /// </summary>
        private void TenteImportarEmailOAuth2 (ReceiptSetting receiptSetting, bool duplicateEmail)
        {
            // Returns without work for SMTP settings, so only the non-SMTP branch of
            // ReceiveXmlAndPdfByMail gets past this point.
            if(receiptSetting.ProvedorDeEmailIdEnum == ProvedorDeEmailEnum.SMTP)
            {
                return;
            }

            var dataAtual = DateTime.Now;
            var diferencaMinutosDataUltimoDownload = dataAtual.Subtract(receiptSetting.DateLastDownload).TotalMinutes;

            // Throttle: with WaitingMinutesTryToCaptureFile at 10 and a last download 4 minutes
            // ago, 4 < 10 and the account is skipped this pass; at 12 minutes it proceeds. A wait
            // of zero or less lets any past download time through.
            if (diferencaMinutosDataUltimoDownload < receiptSetting.WaitingMinutesTryToCaptureFile)
            {
                Log.InfoFormat(string.Format("Aguardando tempo limite de [{0}] da conta [{1}] da empresa [{2}]", receiptSetting.WaitingMinutesTryToCaptureFile, receiptSetting.EmailPop3User, receiptSetting.EntityId));
                return;
            }

            // Loads every UID already recorded for this account address; the list built from it is
            // handed to the fetch so those messages are excluded.
            var seenMails = DBInvOne.GetAll<ImportByEmailSeenMessages>(new KeyValuePair<string, object>(ImportByEmailSeenMessages.FieldsName.EmailAddress, receiptSetting.EmailPop3User));
            var seenUids = seenMails.Select(c => c.UId).ToList();

            Log.InfoFormat("Recebendo mensagens da conta [{0}]", receiptSetting.EmailPop3User);

            var configuracoesDoEmail = new ConfiguracoesDeEmail()
            {
                Provedor = receiptSetting.ProvedorDeEmailIdEnum,
                TenantId = receiptSetting.TenantIdEmail,
                ClientId = receiptSetting.ClientIdEmail,
                ClientSecret = receiptSetting.SecretIdEmail,
                MailSmtpSslEnabled = receiptSetting.EnableSSL,
                RefreshToken = receiptSetting.RefreshTokenEmailTk,
                EnderecoSmtp = receiptSetting.EmailPop3Adress,
                PortaSmtp = receiptSetting.Port,
                Remetente = receiptSetting.EmailPop3User,
                MaxRegistroEmail = receiptSetting.MaxRegistroEmail,
                SeenUids = seenUids,
            };

            // The returned items are used directly as MessagePart attachments below, and whatever
            // UIDs the fetch adds to the SeenUids list are what the difference further down picks
            // up.
            var mensagens = _servicoDeEnvioDeEmailOAuth2.ObterMensagens(configuracoesDoEmail);

            foreach (var mensagem in mensagens)
            {
                Log.InfoFormat("Recebendo o arquivo [" + mensagem.FileName + "] com extensão [" + mensagem.ContentType.MediaType + "]");

                // A failure on one attachment is logged and the loop goes on with the next, so one
                // bad file does not stop the rest.
                try
                {
                    SaveAtachPdf(mensagem, receiptSetting.EmailAtachDanfePath);
                    SaveAtachXml(mensagem, receiptSetting.FolderXmlPath, receiptSetting.EmailAtachXmlPath, duplicateEmail);
                }
                catch (Exception e)
                {
                    Log.Error("Erro ao salvar arquivo no disco! Erro: " + e.Message);
                    continue;
                }
            }

            // New UIDs are those in seenUids but not among the rows loaded earlier; for example,
            // stored {a,b} and list {a,b,c,d} give rows for c and d only. They are saved even when
            // writing an attachment failed, so such messages are not fetched again.
            var uidsToAdd = seenUids.Except(seenMails.Select(c => c.UId))
                            .Select(c => new ImportByEmailSeenMessages { UId = c, EmailAddress = receiptSetting.EmailPop3User }).ToList();            

            Log.InfoFormat("Quantidade de novas mensagens no e-mail [{0}]", uidsToAdd.Count);

            DBInvOne.Save(uidsToAdd);

            // Without a positive wait time the last download date is never stamped, since the
            // throttle check would not hold the account back anyway.
            if (receiptSetting.WaitingMinutesTryToCaptureFile <= 0)
            {
                return;
            }

            // The setting is fetched again by key before the new time is set and written back with
            // Update.
            receiptSetting.GetByKey();
            receiptSetting.DateLastDownload = DateTime.Now;
            receiptSetting.Update();

            Log.InfoFormat("Atualizado a data do último download para [{0}] e deve aguardar [{1}] para próxima consulta.", receiptSetting.DateLastDownload, receiptSetting.WaitingMinutesTryToCaptureFile);
        }

        /// <summary>
        /// POP3 import for one account: checks the throttle, fetches messages not yet seen through
        /// FetchUnseenMessages, saves every attachment of each message, records the new UIDs and
        /// stamps the download time.
        /// </summary>
        private void TenteImportarEmail (ReceiptSetting receiptSetting, bool duplicateEmail)
        {
            var dataAtual = DateTime.Now;
            var diferencaMinutosDataUltimoDownload = dataAtual.Subtract(receiptSetting.DateLastDownload).TotalMinutes;

            if (diferencaMinutosDataUltimoDownload < receiptSetting.WaitingMinutesTryToCaptureFile)
            {
                Log.InfoFormat(string.Format("Aguardando tempo limite de [{0}] da conta [{1}] da empresa [{2}]", receiptSetting.WaitingMinutesTryToCaptureFile, receiptSetting.EmailPop3User, receiptSetting.EntityId));
                return;
            }

            var seenMails = DBInvOne.GetAll<ImportByEmailSeenMessages>(new KeyValuePair<string, object>(ImportByEmailSeenMessages.FieldsName.EmailAddress, receiptSetting.EmailPop3User));
            var seenUids = seenMails.Select(c => c.UId).ToList();

            Log.InfoFormat("Recebendo mensagens da conta [{0}]", receiptSetting.EmailPop3User);

            // FetchUnseenMessages appends each downloaded UID to seenUids, which is how the
            // difference after the loop finds the new ones.
            var mensagens = FetchUnseenMessages(receiptSetting.EmailPop3Adress, receiptSetting.Port, receiptSetting.EnableSSL,
                                                    receiptSetting.EmailPop3User, receiptSetting.EmailPop3Password, seenUids, receiptSetting.MaxRegistroEmail);

            foreach (var mensagem in mensagens)
            {
                // Every attachment of a message is tried; each goes through both save methods, and
                // each method decides on its own whether the part is a PDF or an XML.
                foreach (var anexo in mensagem.FindAllAttachments())
                {
                    Log.InfoFormat("Recebendo o arquivo [" + anexo.FileName + "] com extensão [" + anexo.ContentType.MediaType + "]");

                    try
                    {
                        SaveAtachPdf(anexo, receiptSetting.EmailAtachDanfePath);
                        SaveAtachXml(anexo, receiptSetting.FolderXmlPath, receiptSetting.EmailAtachXmlPath, duplicateEmail);
                    }
                    catch (Exception e)
                    {
                        Log.Error("Erro ao salvar arquivo no disco! Erro: " + e.Message);
                        continue;
                    }
                }
            }

            // Same difference as in the OAuth2 path: UIDs appended during the fetch become new
            // seen-message rows, whether or not their attachments were saved.
            var uidsToAdd = seenUids.Except(seenMails.Select(c => c.UId))
                            .Select(c => new ImportByEmailSeenMessages { UId = c, EmailAddress = receiptSetting.EmailPop3User }).ToList();

            Log.InfoFormat("Quantidade de novas mensagens no e-mail [{0}]", uidsToAdd.Count);

            DBInvOne.Save(uidsToAdd);

            if (receiptSetting.WaitingMinutesTryToCaptureFile <= 0)
            {
                return;
            }

            receiptSetting.GetByKey();
            receiptSetting.DateLastDownload = DateTime.Now;
            receiptSetting.Update();

            Log.InfoFormat("Atualizado a data do último download para [{0}] e deve aguardar [{1}] para próxima consulta.", receiptSetting.DateLastDownload, receiptSetting.WaitingMinutesTryToCaptureFile);
        }

        /// <summary>
        /// Writes the part to the DANFE folder only when that folder is set and the type detected
        /// from the body bytes is exactly "application/pdf"; the declared content type is not
        /// consulted here.
        /// </summary>
        private void SaveAtachPdf(MessagePart anexo, string caminhoDaPastaDoDanf)
        {
            if (string.IsNullOrEmpty(caminhoDaPastaDoDanf))
                return;

            var mediaType = Helpers.MediaTypeAttachHelper.GetMimeFromBytes(anexo.Body);

            if (!mediaType.Equals("application/pdf"))
                return;

            // No email-folder or downloader-folder arguments are passed, so SalvarNoDiretorio
            // performs only its main-folder write, with the DANFE folder in the XML-folder
            // parameter.
            SalvarNoDiretorio(anexo, "application/pdf", caminhoDaPastaDoDanf);
        }

        /// <summary>
        /// XML side of each attachment: parts whose bytes look like a PDF are left to SaveAtachPdf,
        /// and the others must be declared text/xml or parse with a recognised tag before being
        /// routed to the owning company's folders.
        /// </summary>
        private void SaveAtachXml(MessagePart anexo, string caminhoDaPastaDoXml, string caminhoDaPastaDoEmail, bool temMultiplasEntidadesPorEmail)
        {
            try
            {
                var mediaType = Helpers.MediaTypeAttachHelper.GetMimeFromBytes(anexo.Body);

                if (mediaType.Equals("application/pdf"))
                {
                    return;
                }

                // A part declared "text/xml" passes without the tag check; any other declared type
                // needs a parseable body containing nfeProc, cteProc or DPS. So an
                // "application/octet-stream" part holding an nfeProc document is accepted, while
                // one holding unrelated XML is logged and dropped.
                if (!anexo.ContentType.MediaType.Equals("text/xml") && !ExitemTagsValidasParaImportacao(anexo))
                {
                    Log.Error("Erro na tentativa de receber o arquivo: [" + anexo.FileName + "]\nExtensão do arquivo [" + anexo.ContentType.MediaType + "]" +
                        "Arquivo [" + anexo.FileName + "] não pôde ser recebido por não possuir extensão suportada,\nnão ser um xml válido\nou não possuir as tags <nfeProc> ou <cteProc>.");
                    return;
                }

                TenteSalvarAnexoNoDisco(anexo, caminhoDaPastaDoXml, caminhoDaPastaDoEmail,
                                                temMultiplasEntidadesPorEmail);
            }
            catch (Exception e)
            {
                // Also catches exceptions thrown by ObterXmlDoAnexo further down, since that parse
                // runs outside the inner try of SalvarXmlMultiplasEntidadesPorEmail.
                Log.Error("Erro na tentativa de receber o arquivo: [" +
                            anexo.FileName + "]\nExtensão do arquivo [" +
                            anexo.ContentType.MediaType + "]" +
                            "Arquivo [" + anexo.FileName + "] não pôde ser recebido por não possuir extensão suportada,\nnão ser um xml válido\nou não possuir as tags <nfeProc> ou <cteProc>.", e);
            }
        }

        /// <summary>
        /// Logs and hands off to SalvarXmlMultiplasEntidadesPorEmail, which does the entity lookup
        /// and the writing.
        /// </summary>
        private void TenteSalvarAnexoNoDisco(MessagePart anexo, string caminhoDaPastaDoXml, string caminhoDaPastaDoEmail,
            bool temMultiplasEntidadesPorEmail)
        {

            Log.InfoFormat("Verificando entidade do xml.");

            SalvarXmlMultiplasEntidadesPorEmail(caminhoDaPastaDoXml, caminhoDaPastaDoEmail, anexo);

        }

        /// <summary>
        /// Returns true only when the body parses as XML and contains at least one nfeProc, cteProc
        /// or DPS element anywhere in the document; parse or other errors are logged and yield
        /// false.
        /// </summary>
        private bool ExitemTagsValidasParaImportacao(MessagePart anexo)
        {
            Log.InfoFormat("Verificando se o arquivo [" + anexo.FileName + "] possui as tags <nfeProc> ou <cteProc>.");
            try
            {
                // EhUmArquvoXml parses the body once just to test it, and the document is then
                // parsed again below for the tag search.
                if (!EhUmArquvoXml(anexo))
                {
                    return false;
                }

                using (var ms = new MemoryStream(anexo.Body))
                {
                    var doc = new XmlDocument();
                    doc.Load(ms);
                    return doc.GetElementsByTagName("nfeProc").Count > 0 || doc.GetElementsByTagName("cteProc").Count > 0 || doc.GetElementsByTagName("DPS").Count > 0;
                }
            }
            catch (Exception e)
            {
                Log.Error("Erro na tentativa de receber os novos e-mail's.\n" +
                           "Arquivo: " + anexo.FileName + " não pôde ser recebido por não ser um xml válido ou não possuiras tags <nfeProc> ou <cteProc>.", e);
                return false;
            }
        }

        /// <summary>
        /// Decides where an XML goes: parses it, picks the NFS-e or NF-e/CT-e service by whether a
        /// DPS element is present, validates it, finds the company it belongs to and switches the
        /// target folders to that company's. The receiving account's email folder is kept for an
        /// extra copy.
        /// </summary>
        private void SalvarXmlMultiplasEntidadesPorEmail(string caminhoDaPastaDoXml, string caminhoDaPastaDoEmail, MessagePart anexo)
        {
            Log.InfoFormat("Procurando entidade relacionada ao " + anexo.FileName + ".");

            // Runs outside the try below, so a body that fails to parse throws up to SaveAtachXml
            // and is logged there.
            string xmlBaixado = ObterXmlDoAnexo(anexo);

            try
            {
                Log.InfoFormat("Verificando se o arquivo " + anexo.FileName + " é um xml válido.");

                var xmlVerificador = new XmlDocument();
                xmlVerificador.LoadXml(xmlBaixado);
                _ehNfseNacional = xmlVerificador.GetElementsByTagName("DPS").Count > 0;

                if (_ehNfseNacional)
                {
                    // Validation is left to the service; if it throws, the catch below logs the
                    // error and nothing is written.
                    _nfseImporterService.CheckIFXmlIsValidEmail(xmlBaixado);
                }
                else
                {
                    _importService.CheckIfXmlIsValidByEmail(xmlBaixado);
                }

                Log.InfoFormat("Procurando entidade do arquivo " + anexo.FileName + ".");

                // The service returns the key of the matching company, and the ReceiptSetting with
                // that key decides the folders; null means no company matched.
                var receiptSetting = DBInvOne.GetByKey<ReceiptSetting>(_ehNfseNacional ? _nfseImporterService.GetCompanyFoundByEmail(xmlBaixado) : _importService.GetCompanyFoundByEmail(xmlBaixado));
                // Keeps the email folder of the account that received the message before it may be
                // replaced by the matched company's, so SalvarNoDiretorio can also drop a copy
                // there.
                var caminhoEmailDaEntidadeQueBaixou = caminhoDaPastaDoEmail;

                if (receiptSetting != null)
                {
                    // A national NFS-e for a company that has not turned on NFS-e import by email
                    // is dropped entirely, with no copy in any folder.
                    if (_ehNfseNacional && !receiptSetting.ImportarNFSeViaEmail)
                    {
                        return;
                    }

                    if (_ehNfseNacional)
                    {
                        // NFS-e files go to the company's NFS-e entry folder and other documents
                        // to its general XML folder; both use the company's email attachment
                        // folder as the second target.
                        caminhoDaPastaDoXml = receiptSetting.FolderXmlNfsePathEntry;
                        caminhoDaPastaDoEmail = receiptSetting.EmailAtachXmlPath;
                    }
                    else
                    {
                        caminhoDaPastaDoXml = receiptSetting.FolderXmlPath;
                        caminhoDaPastaDoEmail = receiptSetting.EmailAtachXmlPath;
                    }
                }
                else
                {
                    // With no matching company the file is still written, using the folders of the
                    // receiving account that were passed in.
                    Log.Error("Erro na tentativa de receber o arquivo: " + anexo.FileName + ".\n" +
                           "Nenhuma Entidade Relacionada ao Arquivo: " + anexo.FileName);
                }

                // Example: an NF-e for company B arriving in company A's mailbox, with A's email
                // folder "A\mail" and B's folders "B\xml" and "B\mail", ends up written in all
                // three places.
                SalvarNoDiretorio(anexo, "text/xml", caminhoDaPastaDoXml, caminhoDaPastaDoEmail,
                    caminhoEmailDaEntidadeQueBaixou);
            }
            catch (Exception e)
            {
                Log.Error("Erro na tentativa de receber os novos e-mail's.\n" +
                           "Arquivo: " + anexo.FileName + " não pôde ser recebido por não ser um xml válido ou não possuiras tags <nfeProc> ou <cteProc>.", e);
            }            
        }

        /// <summary>
        /// Reports whether the body can be loaded as an XML document; any exception during the load
        /// counts as not XML and is logged at info level, not as an error.
        /// </summary>
        private bool EhUmArquvoXml(MessagePart anexo)
        {
            try
            {
                Log.InfoFormat("Verificando se o arquivo [" + anexo.FileName + "] é um xml.");

                using (var ms = new MemoryStream(anexo.Body))
                {
                    var doc = new XmlDocument();
                    doc.Load(ms);
                }
            }
            catch (Exception)
            {                
                Log.InfoFormat("Arquivo [" + anexo.FileName + "] não é um xml.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes an attachment to up to three folders in order: the receiving account's email
        /// folder, the main target folder, then, for XML only, the target email folder. An empty or
        /// null folder argument skips its write.
        /// </summary>
        private void SalvarNoDiretorio(MessagePart anexo, string midiaType, string caminhoDaPastaDoXml, string caminhoDaPastaDoEmail = "",
                                         string pastaDoEmailDaEntidadeQueBaixouOxml = null)
        {
            // The extra copy is made only when the receiving account's folder is known and differs
            // from the target email folder, so the same path is not written twice; a failure here
            // is logged and the other writes still run.
            if (!string.IsNullOrEmpty(pastaDoEmailDaEntidadeQueBaixouOxml) && pastaDoEmailDaEntidadeQueBaixouOxml != caminhoDaPastaDoEmail)
            {
                try
                {
                    var nomeDoAnexoPastadoEmail = ObterNomeDoArquivoDoAnexo(anexo);
                    var caminhoCompletoDoEmailDaEntidadeQueBaixouOxml = Path.Combine(pastaDoEmailDaEntidadeQueBaixouOxml, nomeDoAnexoPastadoEmail);

                    Log.InfoFormat("Gravando o novo anexo [{0}] em [{1}]", midiaType, nomeDoAnexoPastadoEmail);
                    _fileService.CreateFolderIfNotExists(pastaDoEmailDaEntidadeQueBaixouOxml);
                    _fileService.WriteFile(caminhoCompletoDoEmailDaEntidadeQueBaixouOxml, anexo.Body);
                }
                catch(Exception e)
                {
                    Log.Error("Erro na tentativa de salvar o xml na pasta de e-mail da entidade que baixou o arquivo.\n" +
                        "Caminho " + pastaDoEmailDaEntidadeQueBaixouOxml, e);
                }
            }

            var nomeDoAnexo = ObterNomeDoArquivoDoAnexo(anexo);

            if (!string.IsNullOrEmpty(caminhoDaPastaDoXml))
            {
                var caminhoCompleto = Path.Combine(caminhoDaPastaDoXml, nomeDoAnexo);

                Log.InfoFormat("Gravando o novo anexo [{0}] em [{1}]", midiaType, nomeDoAnexo);
                _fileService.CreateFolderIfNotExists(caminhoDaPastaDoXml);
                _fileService.WriteFile(caminhoCompleto, anexo.Body);
            }

            // Alteração para importar DFe no recebimento por e-mail
            if (midiaType != "text/xml")
                return;

            // Caso a empresa marque para importar xml na pasta do email
            if (string.IsNullOrEmpty(caminhoDaPastaDoEmail))
                return;

            // Only "text/xml" calls with a target email folder get here, so PDFs never receive
            // this second copy.
            var caminhoCompletoDoEmail = Path.Combine(caminhoDaPastaDoEmail, nomeDoAnexo);

            Log.InfoFormat("Gravando o novo anexo [{0}] em [{1}]", midiaType, nomeDoAnexo);
            _fileService.CreateFolderIfNotExists(caminhoDaPastaDoEmail);
            _fileService.WriteFile(caminhoCompletoDoEmail, anexo.Body);
        }

        /// <summary>
        /// Removes every "/" and then keeps only the file-name part, so "nfe/123.xml" becomes
        /// "nfe123.xml" and no directory portion of the attachment name can choose the folder.
        /// </summary>
        private static string ObterNomeDoArquivoDoAnexo(MessagePart anexo)
        {
            return Path.GetFileName(anexo.FileName.Replace("/", ""));
        }

        /// <summary>
        /// Parses the body bytes with XmlDocument, which reads the encoding declaration, and
        /// returns the document written back out as a string for the validation and lookup
        /// services.
        /// </summary>
        private string ObterXmlDoAnexo(MessagePart anexo)
        {
            string xmlBaixado;

            using (var ms = new MemoryStream(anexo.Body))
            {
                var doc = new XmlDocument();
                doc.Load(ms);
                xmlBaixado = doc.OuterXml;
            }

            return xmlBaixado;
        }

        /// <summary>
        /// These helpers are created with each instance and shared by all accounts processed
        /// through it.
        /// </summary>
        private readonly FileService _fileService = new FileService();
        private readonly ImportService _importService = new ImportService();
        private readonly NfseImporterService _nfseImporterService = new NfseImporterService();
        private readonly ServicoDeEnvioDeEmailOAuth2 _servicoDeEnvioDeEmailOAuth2 = new ServicoDeEnvioDeEmailOAuth2();

        // Download de e-mails para e-mails que possuem muitas mensagens
        public static List<Message> FetchUnseenMessages(string hostname, int port, bool useSsl, string username, string password, List<string> seenUids, int maxRegistroEmail)
        {
            // Zero means the default batch of 100, and a positive limit takes the bounded path
            // through ObterMensagens; only a negative value falls through to downloading every
            // unseen message.
            if (maxRegistroEmail == 0)
                maxRegistroEmail = 100;

            if (maxRegistroEmail > 0)
                return ObterMensagens(hostname, port, useSsl, username, password, seenUids, maxRegistroEmail);


            // Unbounded path for negative limits: lists every UID on the server and downloads each
            // one not yet seen.
            using (var client = new Pop3Client())
            {
                var unseenMessages = new List<Message>();

                client.Connect(hostname, port, useSsl);
                client.Authenticate(username, password);

                #region Background e Ideia
                // POP3 não suporta mensagens ainda não vistas, então precisamos baixar todas as mensagens e buscar 
                // somente as novas pelo UID (Eles são identificadores únicos que não se repetem).
                // GetMessageUids retorna todos os uids gerados pelo servidor, ou seja, se o servidor gerou 1000 uids para caixa entrada
                // e inicie o invoice, basicamente será carregado todos os o e-mail novos e lidos.
                // Logo vamos carregar apenas os uids que já viram.
                // Pega todos os uids e executa um 'left join' com todos os e-mails que já vistos
                // vai trazer tudo que não carregado igual a um 'Where not exists' 
                // (vai aumentar um pouco o processamento, mas é a forma que estamos utilizando para resolver o problema e que o pop3 não tem um recurso para analise) 
                #endregion

                // List os uids de todos os e-mal
                var allUids = client.GetMessageUids();
                var todosUids = allUids;
                // Example: server UIDs [a, b, c] with b already seen leave [a, c].
                allUids = allUids.Select(x => x).Where(x => !seenUids.Contains(x)).ToList();

                // With [a, b, c] and b seen, the positions give GetMessage(1) for a and
                // GetMessage(3) for c.
                for (int i = 0; i < allUids.Count; i++)
                {
                    var uid = allUids[i];

                    #region Background
                    // Precisamos do número do e-mail para baixa-lo via POP3, se carregarmos o id que é um sequencial de 1..N, não tem como
                    // Pegar apenas o e-mail a partir do UIDs gerados pelo servidor. Logo o número é a posição do uid na lista completa de GetMessageUids + 1.
                    // Pode dar ruim no meio do processamento a baixa na ordem do servidor POP3. Ideia é próximas melhorias analisar um PR de alguém e trocar o POP3 por IMAP
                    #endregion
                    var message = client.GetMessage(todosUids.IndexOf(uid) + 1);
                    // Each downloaded UID is added to the caller's seenUids list, which the
                    // importer later compares with the stored rows to save new seen records.
                    unseenMessages.Add(message);
                    seenUids.Add(uid);

                }

                return unseenMessages;
            }
        }

        // Criado rotina nova somente para baixar 100, considerando uma saída limpa, o UID sairia de 5 em 5 baixando 20 por cada para dar tempo do DFe ser processado do UIDL
        // Por isso estamos trabalhando com um MessageInfo com número da mensagem e UIDL para sempre baixar uma sequência de 5 em 5 até terminar
        // O código responsável para baixar o e-mail ao todo continua em Background de mensagem e ideia do FetchUnseenMessages
        private static List<Message> ObterMensagens(string hostname, int port, bool useSsl, string username, string password, List<string> seenUids, int maxRegistroEmail)
        {
            // Bounded path: uses the server's message number and UID pairs so each selected
            // message is fetched directly by its number.
            using (var client = new Pop3Client())
            {
                var unseenMessages = new List<Message>();

                client.Connect(hostname, port, useSsl);
                client.Authenticate(username, password);

                // GetMessageInfos yields number, UID and size for each message, passed whole to
                // ObterUids for filtering.
                var allUids = client.GetMessageInfos();

                // Carregas as mensagens a partir do Uid do passo anterior (ordenar descending trás os últimos emails primeiro)
                var uids = ObterUids(allUids, seenUids, maxRegistroEmail);

                foreach (var uid in uids)
                {
                    // Each fetched message's UID is appended to seenUids for the caller's
                    // bookkeeping.
                    var message = client.GetMessage(uid.Number);
                    unseenMessages.Add(message);
                    seenUids.Add(uid.Identifier);

                }

                return unseenMessages;
            }
        }

        // Resolvendo alguns problemas de distinct UIDs duplicados
        private static List<MessageInfo> ObterUids(List<MessageInfo> uidsInf, List<string> seenUids, int maxRegistroEmail)
        {
            // Collapses entries equal in number, UID and size, drops seen UIDs, keeps the
            // highest-numbered maxRegistroEmail of them, then sorts them ascending. Example: 250
            // unseen messages numbered 1..250 with a limit of 100 give 151..250, fetched from 151
            // upward; the lower ones wait for later passes.
            return uidsInf.GroupBy(c => new { c.Number, c.Identifier, c.Size })
                        .Select(d => new MessageInfo(d.Key.Number, d.Key.Identifier, d.Key.Size))
                            .Where(x => !seenUids.Contains(x.Identifier))
                            .OrderByDescending(c => c.Number)
                            .Take(maxRegistroEmail)
                        .ToList()
                        .Select(x => x)
                            .OrderBy(c => c.Number)
                        .ToList();
        }

        /// <summary>
        /// Marks every message now in a POP3 mailbox as already seen by storing its UID, so later
        /// imports for this user only pick up mail arriving afterwards. Required fields are checked
        /// first, and a missing one throws before any connection is made.
        /// </summary>
        public void AtualizarUserId(string hostname, int port, bool useSsl, string username, string password)
        {
            if (string.IsNullOrEmpty(hostname))
                throw new System.Exception("Informe o e-amil.");

            if (port == 0)
                throw new System.Exception("Informe porta.");

            if (string.IsNullOrEmpty(username))
                throw new System.Exception("Informe o usuário do e-amil.");

            if (string.IsNullOrEmpty(password))
                throw new System.Exception("Informe a senha do e-amil.");

            var uidsToAdd = new List<ImportByEmailSeenMessages>();
            using (var client = new Pop3Client())
            {
                client.Connect(hostname, port, useSsl);
                client.Authenticate(username, password);
                // List os uids de todos os e-mal
                var allUids = client.GetMessageUids();
                // Rows are collected in memory and saved in one call after the POP3 session
                // closes.
                foreach (var uid in allUids)
                {
                    var seenIdTable = DBInvOne.CreateObject<ImportByEmailSeenMessages>();
                    seenIdTable.UId = uid;
                    seenIdTable.EmailAddress = username;
                    uidsToAdd.Add(seenIdTable);
                }
            }
            DBInvOne.Save(uidsToAdd);
        }

        /// <summary>
        /// OAuth2 version of the seen-UID baseline: the service is asked for messages with the
        /// stored UIDs as the seen list, the messages themselves are discarded, and only the UIDs
        /// added to SeenUids during that call are stored. Unlike the POP3 overload, no password is
        /// checked here.
        /// </summary>
        public void AtualizarUserId(ConfiguracoesDeEmail configuracoesDoEmail)
        {
            if(configuracoesDoEmail == null || string.IsNullOrEmpty(configuracoesDoEmail.EnderecoSmtp))
                throw new System.Exception("Informe o e-amil.");

            if (configuracoesDoEmail.PortaSmtp == 0)
                throw new System.Exception("Informe porta.");

            if (string.IsNullOrEmpty(configuracoesDoEmail.Remetente))
                throw new System.Exception("Informe o usuário do e-amil.");


            // Existing rows are loaded first so that only UIDs new to the list are saved.
            var seenMails = DBInvOne.GetAll<ImportByEmailSeenMessages>(new KeyValuePair<string, object>(ImportByEmailSeenMessages.FieldsName.EmailAddress, configuracoesDoEmail.Remetente));
            var seenUids = seenMails.Select(c => c.UId).ToList();

            configuracoesDoEmail.SeenUids = seenUids;
            var mensagens = _servicoDeEnvioDeEmailOAuth2.ObterMensagens(configuracoesDoEmail);
              
            var uidsToAdd = new List<ImportByEmailSeenMessages>();
            foreach (var uid in configuracoesDoEmail.SeenUids.Except(seenMails.Select(c => c.UId)))
            {
                var seenIdTable = DBInvOne.CreateObject<ImportByEmailSeenMessages>();
                seenIdTable.UId = uid;
                seenIdTable.EmailAddress = configuracoesDoEmail.Remetente;
                uidsToAdd.Add(seenIdTable);
            }
            DBInvOne.Save(uidsToAdd);
        }

        /// <summary>
        /// Static, so one logger is shared by every instance.
        /// </summary>
        private static readonly ILog Log = LogFactory.GetLog<ImportServiceByEmail>();
    }
}
