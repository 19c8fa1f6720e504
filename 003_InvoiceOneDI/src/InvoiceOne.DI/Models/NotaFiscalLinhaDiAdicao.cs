#region Usings

#endregion

namespace InvoiceOne.DI.Models
{
    /// <summary>
    /// Adicao da declaracao de importacao.
    /// </summary>
    public class NotaFiscalLinhaDiAdicao
    {
        /// <summary>
        /// Pega ou define o numero da adicao.
        /// </summary>
        public int NumeroAdicao { get; set; }

        /// <summary>
        /// Pega ou define o numero sequencial do item.
        /// </summary>
        public int NumeroSequencialItem { get; set; }

        /// <summary>
        /// Pega ou define o numero do fabricante.
        /// </summary>
        public string CodigoFabricante { get; set; }

        /// <summary>
        /// Pega ou define o valor do desconto
        /// </summary>
        public decimal ValorDescontoDi { get; set; }

        /// <summary>
        /// Pega ou define o numero do drawback.
        /// </summary>
        public string NumeroDrawback { get; set; }
    }
}
