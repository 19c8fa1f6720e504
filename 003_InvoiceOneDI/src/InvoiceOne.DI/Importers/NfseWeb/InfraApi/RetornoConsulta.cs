/*
 * Wraps a query reply: response body, error object, processing status and message.
 */
using InvoiceOne.DI.Importers.NfseWeb.Infra;

namespace InvoiceOne.DI.Importers.NfseWeb.InfraApi
{
    public class RetornoConsulta
    {
        public RespostaConsulta resposta { get; set; }       
        public ErroConsulta erro { get; set; }
        public StatusProcessamento status { get; set; }
        public string mensagem { get; set; }

    }
}
