/*
 * Holds a business partner's names, phone, e-mail addresses, contacts, address and fiscal ids, and
 * can rewrite the name, phone, address and fiscal-id text without accents or symbols.
 */
#region Usings
using System.Collections.Generic;
using TaxOne.Tipos;
#endregion

namespace InvoiceOne.DI.Models
{
    public class Partner
    {
        #region Constructor
        /// <summary>
        /// Creates the address, fiscal-id and contact objects up front, so NoSimbolsAndNoSpaces can
        /// reach Endereco and FiscalIds while these public fields keep those instances; the string
        /// properties start unset.
        /// </summary>
        public Partner()
        {
            Endereco = new PartnerAddress();
            FiscalIds = new PartnerFiscalIds();
            Contatos = new List<PartnerContact>();
        }
        #endregion 
        #region Public Properties
        public string RazaoSocial { get; set; }
        public string NomeFantasia { get; set; }
        public string Telefone { get; set; }
        public string DddTelefone { get; set; }
        public string Email { get; set; }
        public string EmailEnv { get; set; }
        public bool PessoaFisica { get; set; }
        public List<PartnerContact> Contatos { get; set; }
        #endregion

        #region Public Fields
        public PartnerAddress Endereco;
        public PartnerFiscalIds FiscalIds;
        #endregion

        #region Public Method
        /// <summary>
        /// Hands address and fiscal-id cleanup to their own RemoveSimbols, then replaces the names
        /// and phone pair in place; Email, EmailEnv and Contatos are left as they are.
        /// </summary>
        public void NoSimbolsAndNoSpaces()
        {
            Endereco.RemoveSimbols();
            FiscalIds.RemoveSimbols();
            NomeFantasia = NomeFantasia.NoAccents().NoSimbols();
            RazaoSocial = RazaoSocial.NoAccents().NoSimbols();
            Telefone = Telefone.NoAccents().NoSimbols();
            DddTelefone = DddTelefone.NoAccents().NoSimbols();
        }
        #endregion
    }
}
