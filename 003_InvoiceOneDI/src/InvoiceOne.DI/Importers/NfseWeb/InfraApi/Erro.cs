/*
 * Two error shapes: one with a message and fields, the other with a message only.
 */
namespace InvoiceOne.DI.Importers.NfseWeb.InfraApi
{
    public class Erro
    {
        public string mensagem { get; set; }
        public string campos { get; set; }
    }

    public class ErroConsulta
    {
        public string mensagem { get; set; }
    }
}
