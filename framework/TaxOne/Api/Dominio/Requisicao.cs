namespace TaxOne.Api.Dominio
{
    // Requisição à API de documentos fiscais (módulo REST V3 do serviço), preenchida pela query ou pelo corpo;
    // o companyDb é definido pelo módulo a partir do ambiente da rota.
    public class Requisicao
    {
        public string companyDb { get; set; }
        public long? batchId { get; set; }
        public string chaveAcesso { get; set; }
    }

    // Resposta da API de documentos fiscais.
    public class RetornoDaRequisicao
    {
        public bool Sucesso { get; set; }
        public string Menssagem { get; set; }
        public byte[] pdf { get; set; }
        public string xml { get; set; }
    }
}
