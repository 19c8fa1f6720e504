/*
 * Each call first exchanges the configured refresh token for a new access token; nothing is cached
 * between calls. EnviarEmail builds a MIME message from ConfiguracoesDeEmail and sends it.
 * ObterMensagens fetches unseen messages and returns their non-text parts as OpenPop MessageParts,
 * writing the fetched ids back into SeenUids. Both connect to EnderecoSmtp and PortaSmtp with the
 * same TLS choice, so for reading these fields must hold the POP3 server. The caller must keep
 * SeenUids between calls, or the same messages come back again.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using MailKit.Net.Pop3;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using Newtonsoft.Json.Linq;
using MessagePart = OpenPop.Mime.MessagePart;
using TaxOne.Comum.Email.Modelo;

namespace TaxOne.Comum.Email
{
    // Envia (SMTP) e lê (POP3) os e-mails de uma conta do Google ou da Microsoft autenticada por OAuth2 (XOAUTH2):
    // o refresh token da conta é trocado por um access token no endereço de token do provedor.
    // Os endereços de token vêm da configuração do programa (appSettings), com os dos provedores por padrão.
    public class ServicoDeEnvioDeEmailOAuth2
    {
        /// <summary>
        /// When these appSettings keys are present they replace the default token endpoints; the
        /// Microsoft value must keep a {0} placeholder, because the tenant is formatted into it.
        /// </summary>
        private const string CHAVE_URL_TOKEN_GOOGLE = "TaxOne.Email.Google.TokenUrl";
        private const string CHAVE_URL_TOKEN_MICROSOFT = "TaxOne.Email.Microsoft.TokenUrl";
        private const string URL_TOKEN_GOOGLE = "https://oauth2.googleapis.com/token";
        private const string URL_TOKEN_MICROSOFT = "https://login.microsoftonline.com/{0}/oauth2/v2.0/token";
        /// <summary>
        /// Sent as scope only for Microsoft, so one token covers both SMTP sending and POP reading;
        /// the Google request carries no scope.
        /// </summary>
        private const string ESCOPO_MICROSOFT = "https://outlook.office.com/SMTP.Send https://outlook.office.com/POP.AccessAsUser.All offline_access";

        public void EnviarEmail(ConfiguracoesDeEmail configuracoes)
        {
            var mensagem = new MimeMessage();
            // Remetente is required: Parse throws on a null or malformed address before any
            // connection is opened.
            mensagem.From.Add(MailboxAddress.Parse(configuracoes.Remetente));
            AdicionarEnderecos(mensagem.To, configuracoes.Destinatarios);
            AdicionarEnderecos(mensagem.Cc, configuracoes.DestinatariosCopia);
            mensagem.Subject = configuracoes.Assunto ?? string.Empty;

            // The body always goes as HTML, even when it holds plain text.
            var corpo = new BodyBuilder { HtmlBody = configuracoes.Body ?? string.Empty };
            foreach (var anexo in configuracoes.Anexos ?? new List<string>())
            {
                // Each entry is a file path that is read here, so a missing file throws before the
                // SMTP connection is opened.
                corpo.Attachments.Add(anexo);
            }

            mensagem.Body = corpo.ToMessageBody();

            using (var cliente = new SmtpClient())
            {
                cliente.Connect(configuracoes.EnderecoSmtp, configuracoes.PortaSmtp, OpcoesDeSeguranca(configuracoes));
                // The token is requested anew for every send; a failed refresh throws and nothing
                // is sent.
                cliente.Authenticate(new SaslMechanismOAuth2(configuracoes.Remetente, ObterTokenDeAcesso(configuracoes)));
                cliente.Send(mensagem);
                cliente.Disconnect(true);
            }
        }

        // Anexos das mensagens ainda não lidas (ids fora de SeenUids); os seus ids são incluídos em SeenUids.
        public List<MessagePart> ObterMensagens(ConfiguracoesDeEmail configuracoes)
        {
            var anexos = new List<MessagePart>();
            // A null list is replaced on the same object, so the caller reads the updated SeenUids
            // back from configuracoes.
            if (configuracoes.SeenUids == null)
            {
                configuracoes.SeenUids = new List<string>();
            }

            using (var cliente = new Pop3Client())
            {
                cliente.Connect(configuracoes.EnderecoSmtp, configuracoes.PortaSmtp, OpcoesDeSeguranca(configuracoes));
                cliente.Authenticate(new SaslMechanismOAuth2(configuracoes.Remetente, ObterTokenDeAcesso(configuracoes)));

                // Uids come in server message order, so the same index serves both this list and
                // GetMessage.
                var uids = cliente.GetMessageUids();
                var lidas = 0;
                for (var indice = 0; indice < uids.Count; indice++)
                {
                    // Messages already seen are skipped and do not count toward the limit.
                    if (configuracoes.SeenUids.Contains(uids[indice]))
                    {
                        continue;
                    }

                    // A MaxRegistroEmail of 0 or less means no limit; with 5 and 8 unseen
                    // messages, the first 5 are read and the other 3 wait for the next call.
                    if (configuracoes.MaxRegistroEmail > 0 && lidas >= configuracoes.MaxRegistroEmail)
                    {
                        break;
                    }

                    var mensagem = cliente.GetMessage(indice);
                    // Keeps parts flagged as attachments plus any non-text part, such as an inline
                    // image; text bodies not marked as attachments are dropped, and BodyParts also
                    // walks nested multiparts.
                    anexos.AddRange(mensagem.BodyParts.OfType<MimePart>()
                        .Where(p => p.IsAttachment || !(p is TextPart))
                        .Select(CriarParteDaMensagem));
                    // The uid is recorded even when the message had no attachments, so it is not
                    // fetched again.
                    configuracoes.SeenUids.Add(uids[indice]);
                    lidas++;
                }

                cliente.Disconnect(true);
            }

            return anexos;
        }

        private static SecureSocketOptions OpcoesDeSeguranca(ConfiguracoesDeEmail configuracoes)
        {
            // Auto lets MailKit choose SSL or STARTTLS from the port and the server; None keeps
            // the connection unencrypted even when the server offers STARTTLS.
            return configuracoes.MailSmtpSslEnabled ? SecureSocketOptions.Auto : SecureSocketOptions.None;
        }

        private static void AdicionarEnderecos(InternetAddressList lista, Dictionary<string, string> enderecos)
        {
            // Keys are addresses and values are display names; a null dictionary adds nothing,
            // blank keys are skipped, and each address is trimmed.
            foreach (var endereco in enderecos ?? new Dictionary<string, string>())
            {
                if (!string.IsNullOrWhiteSpace(endereco.Key))
                {
                    lista.Add(new MailboxAddress(endereco.Value ?? string.Empty, endereco.Key.Trim()));
                }
            }
        }

        private static string ObterTokenDeAcesso(ConfiguracoesDeEmail configuracoes)
        {
            // A refresh_token grant posted as a form body; Microsoft adds scope to the same
            // parameters.
            var parametros = new Dictionary<string, string>
            {
                { "client_id", configuracoes.ClientId },
                { "client_secret", configuracoes.ClientSecret },
                { "refresh_token", configuracoes.RefreshToken },
                { "grant_type", "refresh_token" }
            };

            string endereco;
            if (configuracoes.Provedor == ProvedorDeEmailEnum.MicrosoftOutlookApi)
            {
                parametros.Add("scope", ESCOPO_MICROSOFT);
                // An empty TenantId uses common as the tenant segment of the endpoint.
                var tenant = string.IsNullOrWhiteSpace(configuracoes.TenantId) ? "common" : configuracoes.TenantId;
                endereco = string.Format(ConfigurationManager.AppSettings[CHAVE_URL_TOKEN_MICROSOFT] ?? URL_TOKEN_MICROSOFT, tenant);
            }
            else if (configuracoes.Provedor == ProvedorDeEmailEnum.GoogleGmailApi)
            {
                endereco = ConfigurationManager.AppSettings[CHAVE_URL_TOKEN_GOOGLE] ?? URL_TOKEN_GOOGLE;
            }
            else
            {
                // An Smtp provider reaches this only after the SMTP or POP3 connection is open;
                // the using block in the caller disposes that connection.
                throw new InvalidOperationException("O provedor de e-mail " + configuracoes.Provedor + " não usa OAuth2.");
            }

            // Blocking on .Result makes network failures surface as AggregateException.
            using (var http = new HttpClient())
            using (var resposta = http.PostAsync(endereco, new FormUrlEncodedContent(parametros)).Result)
            {
                var conteudo = resposta.Content.ReadAsStringAsync().Result;
                // The body is read before the status check, so the provider's error text goes into
                // the exception message.
                if (!resposta.IsSuccessStatusCode)
                {
                    throw new InvalidOperationException(string.Format("Não foi possível obter o token de acesso do e-mail ({0}): {1}", (int)resposta.StatusCode, conteudo));
                }

                // A success body without access_token yields null here rather than throwing.
                return (string)JObject.Parse(conteudo)["access_token"];
            }
        }

        // O MessagePart do OpenPop (stubs/OpenPop) só é construído a partir de uma parte do MimeKit, pelo seu construtor não público.
        private static MessagePart CriarParteDaMensagem(MimePart parte)
        {
            // Throws MissingMethodException if MessagePart has no non-public constructor taking a
            // single MimePart.
            return (MessagePart)Activator.CreateInstance(typeof(MessagePart), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { parte }, null);
        }
    }
}
