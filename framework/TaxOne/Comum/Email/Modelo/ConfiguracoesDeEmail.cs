using System.Collections.Generic;

namespace TaxOne.Comum.Email.Modelo
{
    // Como os e-mails da empresa são enviados (SMTP) ou lidos (POP3): servidor, conta e, para OAuth2, a aplicação
    // registrada no provedor (client id/secret, tenant para a Microsoft) e o refresh token da conta.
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

        // Leitura: no máximo esta quantidade de mensagens novas por chamada; os ids das mensagens já lidas (os novos são incluídos).
        public int MaxRegistroEmail { get; set; }
        public List<string> SeenUids { get; set; }
    }

    // Smtp é 0: as empresas configuradas antes de existir o OAuth2 continuam enviando por SMTP.
    public enum ProvedorDeEmailEnum
    {
        Smtp = 0,
        GoogleGmailApi = 1,
        MicrosoftOutlookApi = 2,
        // Outro nome do SMTP
        SMTP = Smtp
    }
}
