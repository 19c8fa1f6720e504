namespace InvoiceOne.Service.Configuration
{
    /// <summary>Parâmetros de um serviço guardados no arquivo de configuração (tela de administração: Ativo, "Executar a Cada N Segundos").</summary>
    public class ParametrosDoServico
    {
        public string NomeDoServico { get; set; }

        /// <summary>Segundos entre duas execuções do serviço.</summary>
        public int? TempoExecucaoServico { get; set; }

        public bool Ativo { get; set; }
    }
}
