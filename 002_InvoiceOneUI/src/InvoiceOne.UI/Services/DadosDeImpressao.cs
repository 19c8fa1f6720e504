namespace InvoiceOne.UI.Services
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// Dados para impressão
    /// </summary>
    public class DadosDeImpressao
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

        /// <summary>
        ///     Gets or sets Impressora
        /// </summary>
        public PrintDialog PrintDialog
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether simplificada.
        ///     verdadeiro para DANFE simplificada
        /// </summary>
        public bool Simplificada
        {
            get;
            set;
        }

        #endregion
    }
}
