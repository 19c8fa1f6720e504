#region Using
using InvoiceOne.DI.Settings;
#endregion

namespace InvoiceOne.DI.Models
{
    /// <summary>
    ///     Modelo que armazena os dados de volume da nota fiscal.
    /// </summary>
    public class NotaFiscalVolume
    {
        #region Public Properties
        /// <summary>
        ///     Pega ou define a quantidade de volumes.
        /// </summary>
        public string QuantidadeVolumes { get; set; }

        /// <summary>
        ///     Pega ou define a especie.
        /// </summary>
        public string Especie { get; set; }

        /// <summary>
        ///     Pega ou define a marca.
        /// </summary>
        public string Marca { get; set; }

        /// <summary>
        ///     Pega ou define a numeracao dos volumes.
        /// </summary>
        public string NumeracaoVolumes { get; set; }

        /// <summary>
        ///     Pega ou define o peso liquido.
        /// </summary>
        public decimal PesoLiquido { get; set; }

        /// <summary>
        ///     Pega ou define o peso bruto.
        /// </summary>
        public decimal PesoBruto { get; set; }

        #endregion
    }
}
