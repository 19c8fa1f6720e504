#region Usings

#endregion

namespace InvoiceOne.DI.Models
{
    /// <summary>
    /// Classe que representa o contato do parceiro.
    /// </summary>
    public class PartnerContact
    {
        #region Public Properties

        /// <summary>
        /// Pega ou define o nome do contato.
        /// </summary>
        public string Nome { get; set; }

        /// <summary>
        /// Pega ou define o email do contato.
        /// </summary>
        public string EMail { get; set; }

        /// <summary>
        /// Pega ou define o email do envio automatico.
        /// </summary>
        public string EmailEnv { get; set; }

        #endregion
    }
}
