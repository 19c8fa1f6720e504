namespace InvoiceOne.DI.Importers.NfseWeb.InfraApi
{
    // "status" object of the NFS-e API's consultation answer (RetornoConsulta).
    public class StatusProcessamento
    {
        public string codigo { get; set; }
        public string mensagem { get; set; }
    }
}
