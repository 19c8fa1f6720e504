/*
 * Maps a CRD7 row, a set of tax identifiers tied to a partner address, to typed properties. Column
 * names and labels are declared as static strings, each TableAdapterField member is built from
 * them, and each property forwards its get and set to its field. Partner code, address name and
 * address type are the three fields declared with an explicit DbType and a trailing true. The six
 * TaxId columns are plain text, and this class does no formatting of them.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.BusinessPartners
{
    // identificadores fiscais de um parceiro de negócios (CRD7): TaxId0 CNPJ, TaxId1 IE, TaxId2 IE ST, TaxId3 IM, TaxId4 CPF, TaxId5 SUFRAMA
    public class BusinessPartnerFiscalID : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "CRD7";
        }

        public struct FieldsName
        {
            public static readonly String CardCode = "CardCode";
            public static readonly String Address = "Address";
            public static readonly String AddrType = "AddrType";
            public static readonly String TaxId0 = "TaxId0";
            public static readonly String TaxId1 = "TaxId1";
            public static readonly String TaxId2 = "TaxId2";
            public static readonly String TaxId3 = "TaxId3";
            public static readonly String TaxId4 = "TaxId4";
            public static readonly String TaxId5 = "TaxId5";
        }

        /// <summary>
        /// The labels are what give each TaxId column its meaning; the property names stay as the
        /// numbered column names.
        /// </summary>
        private struct FieldsDescription
        {
            public static readonly String CardCode = "Código do Parceiro";
            public static readonly String Address = "Endereço";
            public static readonly String AddrType = "Tipo de Endereço";
            public static readonly String TaxId0 = "CNPJ";
            public static readonly String TaxId1 = "Inscrição Estadual";
            public static readonly String TaxId2 = "Inscrição Estadual ST";
            public static readonly String TaxId3 = "Inscrição Municipal";
            public static readonly String TaxId4 = "CPF";
            public static readonly String TaxId5 = "SUFRAMA";
        }

        private readonly TableAdapterField m_CardCode = new TableAdapterField(FieldsName.CardCode, FieldsDescription.CardCode, DbType.String, 15, 0, true);
        private readonly TableAdapterField m_Address = new TableAdapterField(FieldsName.Address, FieldsDescription.Address, DbType.String, 50, 0, true);
        /// <summary>
        /// In this table AddrType is a one-character address-kind column labelled "Tipo de
        /// Endereço", unlike the 100-character street-type AddrType of BusinessPartnerAddress. It
        /// is exposed as a raw String, so callers must supply the code themselves rather than an
        /// eAdresType value.
        /// </summary>
        private readonly TableAdapterField m_AddrType = new TableAdapterField(FieldsName.AddrType, FieldsDescription.AddrType, DbType.String, 1, 0, true);
        /// <summary>
        /// Every TaxId field has the same declared length of 32, and their properties pass values
        /// through without formatting or validation.
        /// </summary>
        private readonly TableAdapterField m_TaxId0 = new TableAdapterField(FieldsName.TaxId0, FieldsDescription.TaxId0, 32);
        private readonly TableAdapterField m_TaxId1 = new TableAdapterField(FieldsName.TaxId1, FieldsDescription.TaxId1, 32);
        private readonly TableAdapterField m_TaxId2 = new TableAdapterField(FieldsName.TaxId2, FieldsDescription.TaxId2, 32);
        private readonly TableAdapterField m_TaxId3 = new TableAdapterField(FieldsName.TaxId3, FieldsDescription.TaxId3, 32);
        private readonly TableAdapterField m_TaxId4 = new TableAdapterField(FieldsName.TaxId4, FieldsDescription.TaxId4, 32);
        private readonly TableAdapterField m_TaxId5 = new TableAdapterField(FieldsName.TaxId5, FieldsDescription.TaxId5, 32);

        public BusinessPartnerFiscalID() : base(Definition.TableName)
        { }

        public BusinessPartnerFiscalID(string pDBName) : base(pDBName, Definition.TableName)
        { }

        /// <summary>
        /// As in the other adapters, getters go through GetString and no property here converts its
        /// text.
        /// </summary>
        public String CardCode { get => m_CardCode.GetString(); set => m_CardCode.Value = value; }
        public String Address { get => m_Address.GetString(); set => m_Address.Value = value; }
        public String AddrType { get => m_AddrType.GetString(); set => m_AddrType.Value = value; }
        public String TaxId0 { get => m_TaxId0.GetString(); set => m_TaxId0.Value = value; }
        public String TaxId1 { get => m_TaxId1.GetString(); set => m_TaxId1.Value = value; }
        public String TaxId2 { get => m_TaxId2.GetString(); set => m_TaxId2.Value = value; }
        public String TaxId3 { get => m_TaxId3.GetString(); set => m_TaxId3.Value = value; }
        public String TaxId4 { get => m_TaxId4.GetString(); set => m_TaxId4.Value = value; }
        public String TaxId5 { get => m_TaxId5.GetString(); set => m_TaxId5.Value = value; }
    }
}
