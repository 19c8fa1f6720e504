#region Using
using System;
#endregion

namespace InvoiceOne.DI.Models
{
    /// <summary>
    ///     Modelo que armazena os dados da parcela da nota fiscal.
    /// </summary>
    public class NotaFiscalParcela
    {
        #region Public Properties
        /// <summary>
        ///     Numero da parcela.
        /// </summary>
        public int NumParcela { get; set; }

        /// <summary>
        ///     Data do vencimento.
        /// </summary>
        public DateTime DataVencimento { get; set; }

        /// <summary>
        ///     Valor da parcela.
        /// </summary>
        public decimal ValorParcela { get; set; }

        /// <summary>
        ///     Numero da duplicata.
        /// </summary>
        public string NumeroDuplicata { get; set; }

        /// <summary>
        ///     Valor da duplicata.
        /// </summary>
        public decimal ValorDuplicata { get; set; }

        /// <summary>
        ///     Valor do Desconto da Fatura.
        /// </summary>
        public decimal ValorDesconto { get; set; }
        #endregion
    }
}
