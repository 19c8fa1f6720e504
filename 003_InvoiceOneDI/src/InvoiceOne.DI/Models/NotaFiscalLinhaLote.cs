#region Using
using System;
#endregion

namespace InvoiceOne.DI.Models
{
    /// <summary>
    ///     Modelo que armazena os dados de lote da linha da nota fiscal.
    /// </summary>
    public class NotaFiscalLinhaLote
    {
        #region Public Properties
        /// <summary>
        ///     Numero do lote.
        /// </summary>
        public string NumeroLote { get; set; }

        /// <summary>
        ///     Quantidade do lote.
        /// </summary>
        public decimal Quantidade { get; set; }

        /// <summary>
        ///     Data da fabricacao.
        /// </summary>
        public DateTime DataFabricacao { get; set; }

        /// <summary>
        ///     Data de validade.
        /// </summary>
        public DateTime DataValidade { get; set; }

        /// <summary>
        ///     Preco maximo consumidor.
        /// </summary>
        public decimal PrecoMaximoConsumidor { get; set; }

        public string CdAgregacao { get; set; }
        


        #endregion
    }
}
