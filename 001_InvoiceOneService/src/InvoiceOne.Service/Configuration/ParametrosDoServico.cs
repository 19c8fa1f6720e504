namespace InvoiceOne.Service.Configuration
{
    /// <summary>Settings of one service kept in the configuration file (admin screen: Ativo, "Executar a Cada N Segundos").</summary>
    public class ParametrosDoServico
    {
        public string NomeDoServico { get; set; }

        /// <summary>Seconds between two passes of the service.</summary>
        public int? TempoExecucaoServico { get; set; }

        public bool Ativo { get; set; }
    }
}
