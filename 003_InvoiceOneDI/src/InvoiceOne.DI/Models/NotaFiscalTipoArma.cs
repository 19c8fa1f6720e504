#region Using

#endregion

namespace InvoiceOne.DI.Models
{
    /// <summary>
    ///     Modelo que armazena os dados do tipo de arma da linha da nota fiscal.
    /// </summary>
    public class NotaFiscalTipoArma
    {
        #region Public Properties
        /// <summary>
        ///     Pega ou define o tipo da arma.
        /// </summary>
        public string TipoArma { get; set; }

        /// <summary>
        ///     Pega ou define o numero serial da arma.
        /// </summary>
        public string NumeroSerieArma { get; set; }

        /// <summary>
        ///     Pega ou define o numero serial do cano principal.
        /// </summary>
        public string NumeroSerieCano { get; set; }

        /// <summary>
        ///     Pega ou define a descricao da arma.
        /// </summary>
        public string DescricaoArma { get; set; }
        #endregion
    }
}
