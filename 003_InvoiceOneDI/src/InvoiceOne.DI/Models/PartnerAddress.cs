#region Usings
using TaxOne.Tipos;
#endregion

namespace InvoiceOne.DI.Models
{
    /// <summary>
    /// Endereco do parceiro.
    /// </summary>
    public class PartnerAddress
    {
        #region Constructor
        /// <summary>
        /// Contrutor do PartnerAddress
        /// </summary>
        public PartnerAddress()
        {
            CountyName = string.Empty;
            CountryName = string.Empty;
        }
        #endregion 
        #region Public Fields

        /// <summary>
        /// Tipo de endereco.
        /// </summary>
        public string Type;

        /// <summary>
        /// Rua da empresa. AddrTypeB1
        /// </summary>
        public string Street;

        /// <summary>
        /// Numero do endereco. StreetNoB1
        /// </summary>
        public string StreetNo;

        /// <summary>
        /// Bairro do endereco. BlockB1
        /// </summary>
        public string Block;

        /// <summary>
        /// Cep do endereco. ZipCodeB1
        /// </summary>
        public string ZipCode;

        /// <summary>
        /// Cidade do endereco. CountyB1
        /// </summary>
        public string CountyName;

        /// <summary>
        /// Complemento do endereco. BuildingB1
        /// </summary>
        public string Building;

        /// <summary>
        /// Estado do endereco. StateB1
        /// </summary>
        public string State;

        /// <summary>
        /// Pais do endereco
        /// </summary>
        public string CountryName;

        public string IbgeCode;

        public int SiafiCode;

        public int IbgeCodeCountry;

        public int CountyId;

        public string BacenCountry;
        #endregion

        #region Internal methods
        internal void RemoveSimbols()
        {
            Block = Block.NoSimbols().NoAccents();
            Building = Building.NoSimbols().NoAccents();
            CountyName = CountyName.NoSimbols().NoAccents();
            CountryName = CountryName.NoSimbols().NoAccents();
            State = State.NoSimbols().NoAccents();
            Street = Street.NoSimbols().NoAccents();
            StreetNo = StreetNo.NoSimbols().NoAccents();
            Type = Type.NoSimbols().NoAccents();
            ZipCode = ZipCode.NoSimbols().NoSpaces().NoAccents();
        }
        #endregion

    }
}
