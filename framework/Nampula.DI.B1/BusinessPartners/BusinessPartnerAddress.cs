/*
 * Maps one CRD1 row to a typed object. Each column is declared three times: as a name in
 * FieldsName, as a label in FieldsDescription, and as a TableAdapterField member built from both
 * with its type and length. Each public property reads its field through a typed getter and writes
 * by assigning the field's Value. The two constructors differ only in whether a database name is
 * passed to the TableAdapter base. AdresType is the one property that converts between an enum and
 * a stored code; the others pass text through unchanged.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.BusinessPartners
{
    // endereços de um parceiro de negócios (CRD1)
    public class BusinessPartnerAddress : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "CRD1";
        }

        /// <summary>
        /// Public column names that other code can use in queries; the field members below take
        /// their column names from these entries, so renaming one here changes the column its field
        /// maps to.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String CardCode = "CardCode";
            public static readonly String Address = "Address";
            public static readonly String AdresType = "AdresType";
            public static readonly String AddrType = "AddrType";
            public static readonly String Street = "Street";
            public static readonly String StreetNo = "StreetNo";
            public static readonly String Block = "Block";
            public static readonly String Building = "Building";
            public static readonly String ZipCode = "ZipCode";
            public static readonly String City = "City";
            public static readonly String County = "County";
            public static readonly String State = "State";
            public static readonly String Country = "Country";
            public static readonly String Address2 = "Address2";
        }

        /// <summary>
        /// Labels, one per column, passed as the second argument of each field constructor and kept
        /// private to this class.
        /// </summary>
        private struct FieldsDescription
        {
            public static readonly String CardCode = "Código do Parceiro";
            public static readonly String Address = "Endereço";
            public static readonly String AdresType = "Tipo de Endereço";
            public static readonly String AddrType = "Tipo de Logradouro";
            public static readonly String Street = "Rua";
            public static readonly String StreetNo = "Número";
            public static readonly String Block = "Bairro";
            public static readonly String Building = "Complemento";
            public static readonly String ZipCode = "CEP";
            public static readonly String City = "Cidade";
            public static readonly String County = "Município";
            public static readonly String State = "UF";
            public static readonly String Country = "País";
            public static readonly String Address2 = "Endereço 2";
        }

        /// <summary>
        /// CardCode, Address and AdresType are the only fields built with an explicit DbType, a
        /// zero and a trailing true; the rest use the shorter overload that takes just a length,
        /// such as 100 for Street or 3 for State and Country.
        /// </summary>
        private readonly TableAdapterField m_CardCode = new TableAdapterField(FieldsName.CardCode, FieldsDescription.CardCode, DbType.String, 15, 0, true);
        private readonly TableAdapterField m_Address = new TableAdapterField(FieldsName.Address, FieldsDescription.Address, DbType.String, 50, 0, true);
        private readonly TableAdapterField m_AdresType = new TableAdapterField(FieldsName.AdresType, FieldsDescription.AdresType, DbType.String, 1, 0, true);
        /// <summary>
        /// AddrType here is free text of up to 100 characters labelled as the street type; the
        /// billing or shipping kind of the address is held in AdresType instead, despite the
        /// similar names.
        /// </summary>
        private readonly TableAdapterField m_AddrType = new TableAdapterField(FieldsName.AddrType, FieldsDescription.AddrType, 100);
        private readonly TableAdapterField m_Street = new TableAdapterField(FieldsName.Street, FieldsDescription.Street, 100);
        private readonly TableAdapterField m_StreetNo = new TableAdapterField(FieldsName.StreetNo, FieldsDescription.StreetNo, 100);
        private readonly TableAdapterField m_Block = new TableAdapterField(FieldsName.Block, FieldsDescription.Block, 100);
        private readonly TableAdapterField m_Building = new TableAdapterField(FieldsName.Building, FieldsDescription.Building, 254);
        private readonly TableAdapterField m_ZipCode = new TableAdapterField(FieldsName.ZipCode, FieldsDescription.ZipCode, 20);
        private readonly TableAdapterField m_City = new TableAdapterField(FieldsName.City, FieldsDescription.City, 100);
        private readonly TableAdapterField m_County = new TableAdapterField(FieldsName.County, FieldsDescription.County, 100);
        private readonly TableAdapterField m_State = new TableAdapterField(FieldsName.State, FieldsDescription.State, 3);
        private readonly TableAdapterField m_Country = new TableAdapterField(FieldsName.Country, FieldsDescription.Country, 3);
        private readonly TableAdapterField m_Address2 = new TableAdapterField(FieldsName.Address2, FieldsDescription.Address2, 50);

        public BusinessPartnerAddress() : base(Definition.TableName)
        { }

        public BusinessPartnerAddress(string pDBName) : base(pDBName, Definition.TableName)
        { }

        /// <summary>
        /// Getters go through GetString and setters store the value as given; these properties do
        /// no trimming or length check against the declared sizes.
        /// </summary>
        public String CardCode { get => m_CardCode.GetString(); set => m_CardCode.Value = value; }
        public String Address { get => m_Address.GetString(); set => m_Address.Value = value; }
        /// <summary>
        /// Converts through the helpers in eAdresType: a stored "S" reads as atShipTo and any other
        /// code, empty included, reads as atBillTo; on write atShipTo becomes "S" and every other
        /// member, None included, becomes "B".
        /// </summary>
        public eAdresType AdresType { get => m_AdresType.GetString().ToeAdresType(); set => m_AdresType.Value = value.ToCode(); }
        public String AddrType { get => m_AddrType.GetString(); set => m_AddrType.Value = value; }
        public String Street { get => m_Street.GetString(); set => m_Street.Value = value; }
        public String StreetNo { get => m_StreetNo.GetString(); set => m_StreetNo.Value = value; }
        public String Block { get => m_Block.GetString(); set => m_Block.Value = value; }
        public String Building { get => m_Building.GetString(); set => m_Building.Value = value; }
        public String ZipCode { get => m_ZipCode.GetString(); set => m_ZipCode.Value = value; }
        public String City { get => m_City.GetString(); set => m_City.Value = value; }
        public String County { get => m_County.GetString(); set => m_County.Value = value; }
        public String State { get => m_State.GetString(); set => m_State.Value = value; }
        public String Country { get => m_Country.GetString(); set => m_Country.Value = value; }
        public String Address2 { get => m_Address2.GetString(); set => m_Address2.Value = value; }
    }
}
