#region Usings

#endregion

namespace InvoiceOne.DI.Models
{
    /// <summary>
    ///  Objeto que representa a origem de combustiveis conforme especificado na NTE2020002 v1.20      
    /// </summary>
    public class NotaFiscalOrigemCombustivel
    {
        /// <summary>
        /// Pega ou define o IndImport
        /// </summary>
        public string IndImport { get; set; }

        /// <summary>
        /// Pega ou define a UfOrig
        /// </summary>
        public string UfOrig { get; set; }

        /// <summary>
        /// Pega ou define a PercOrig
        /// </summary>
        public decimal PercOrig { get; set; }
    }
}
