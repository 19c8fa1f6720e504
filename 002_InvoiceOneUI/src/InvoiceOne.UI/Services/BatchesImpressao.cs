namespace InvoiceOne.UI.Services
{
    using System.Collections.Generic;

    /// <summary>
    /// Dados para impressão
    /// </summary>
    public class BatchesImpressao
    {
        #region Properties

        /// <summary>
        ///     Gets or sets Processos a serem impressos
        /// </summary>
        public List<long> Batches
        {
            get;
            set;
        }

        #endregion
    }
}
