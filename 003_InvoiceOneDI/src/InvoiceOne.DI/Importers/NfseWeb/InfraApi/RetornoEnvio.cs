/*
 * RetornoDownloadXml carries XML text with an error flag and message. RetornoEnvio nests an error,
 * actions and a response alongside a message, protocol and fields.
 */
namespace InvoiceOne.DI.Importers.NfseWeb.InfraApi
{
    public class RetornoDownloadXml
    {
        public string xml { get; set; }
        public bool erro { get; set; }
        public string mensagem { get; set; }
    }
    public class RetornoEnvio
    {
        public string mensagem { get; set; }
        public string protocolo { get; set; }
        public string campos { get; set; }
        public Erro erro { get; set; }
        public Acoes acoes { get; set; }
        public Resposta resposta { get; set; }
    }
}
