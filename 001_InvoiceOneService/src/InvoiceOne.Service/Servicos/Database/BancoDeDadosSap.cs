namespace InvoiceOne.Service.Servicos.Database
{
    /// <summary>Um banco de empresa SAP de uma instalação hospedada (CCC), acessado pela API como {ambiente}.</summary>
    public class BancoDeDadosSap
    {
        /// <summary>Nome do ambiente usado nas rotas da API (/api/v3/{ambiente}/...).</summary>
        public string Embiente { get; set; }

        public string BancoDeDados { get; set; }
    }
}
