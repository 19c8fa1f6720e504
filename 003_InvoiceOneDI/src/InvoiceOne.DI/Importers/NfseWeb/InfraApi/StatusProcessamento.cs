namespace InvoiceOne.DI.Importers.NfseWeb.InfraApi
{
    // Objeto "status" da resposta de consulta da API de NFS-e (RetornoConsulta).
    public class StatusProcessamento
    {
        public string codigo { get; set; }
        public string mensagem { get; set; }
    }
}
