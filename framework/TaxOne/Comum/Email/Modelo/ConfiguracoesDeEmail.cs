using System.Collections.Generic;

namespace TaxOne.Comum.Email.Modelo
{
    // How the company's mails are sent (SMTP) or read (POP3): server, account and, for OAuth2, the application
    // registered at the provider (client id/secret, tenant for Microsoft) and the refresh token of the account.
    public class ConfiguracoesDeEmail
    {
        public ProvedorDeEmailEnum Provedor { get; set; }
        public string TenantId { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string RefreshToken { get; set; }
        public string EnderecoSmtp { get; set; }
        public int PortaSmtp { get; set; }
        public bool MailSmtpSslEnabled { get; set; }
        public string Remetente { get; set; }

        // e-mail address -> name
        public Dictionary<string, string> Destinatarios { get; set; }
        public Dictionary<string, string> DestinatariosCopia { get; set; }
        public string Assunto { get; set; }
        public string Body { get; set; }
        public List<string> Anexos { get; set; }

        // Reading: at most this many new messages per call; the ids of the messages already read (new ones are added).
        public int MaxRegistroEmail { get; set; }
        public List<string> SeenUids { get; set; }
    }

    // Smtp is 0: the companies configured before OAuth2 existed keep sending by SMTP.
    public enum ProvedorDeEmailEnum
    {
        Smtp = 0,
        GoogleGmailApi = 1,
        MicrosoftOutlookApi = 2
    }
}
