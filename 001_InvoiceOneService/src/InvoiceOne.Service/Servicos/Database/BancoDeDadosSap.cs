namespace InvoiceOne.Service.Servicos.Database
{
    /// <summary>A SAP company database of a hosted (CCC) installation, reached by the API as {ambiente}.</summary>
    public class BancoDeDadosSap
    {
        /// <summary>Environment name used in the API routes (/api/v3/{ambiente}/...).</summary>
        public string Embiente { get; set; }

        public string BancoDeDados { get; set; }
    }
}
