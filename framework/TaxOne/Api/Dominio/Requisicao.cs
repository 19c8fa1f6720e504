namespace TaxOne.Api.Dominio
{
    // Request to the fiscal documents API (V3 REST module of the service), bound from the query or body;
    // companyDb is set by the module from the environment of the route.
    public class Requisicao
    {
        public string companyDb { get; set; }
        public long? batchId { get; set; }
        public string chaveAcesso { get; set; }
    }

    // Answer of the fiscal documents API.
    public class RetornoDaRequisicao
    {
        public bool Sucesso { get; set; }
        public string Menssagem { get; set; }
        public byte[] pdf { get; set; }
        public string xml { get; set; }
    }
}
