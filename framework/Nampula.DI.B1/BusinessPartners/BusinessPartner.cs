/*
 * Maps OCRD onto a TableAdapter with seventeen fields. CardCode is the single field built with the
 * extended form (DbType.String, 15, 0, true), and each of the rest uses either a DbType or a
 * number. Most properties pass values straight to and from their field. CardType and validFor
 * convert text declared with 1 into eCardType and eYesNo on read, and back on write. Both
 * constructors hand Definition.TableName to the base, and one also passes a database name.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.BusinessPartners
{
    // parceiro de negócios do SAP Business One (OCRD)
    public class BusinessPartner : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OCRD";
        }

        public struct FieldsName
        {
            public static readonly String CardCode = "CardCode";
            public static readonly String CardName = "CardName";
            public static readonly String CardFName = "CardFName";
            public static readonly String CardType = "CardType";
            public static readonly String GroupCode = "GroupCode";
            public static readonly String GroupNum = "GroupNum";
            public static readonly String PymCode = "PymCode";
            public static readonly String SlpCode = "SlpCode";
            public static readonly String Currency = "Currency";
            public static readonly String Phone1 = "Phone1";
            public static readonly String Phone2 = "Phone2";
            public static readonly String E_Mail = "E_Mail";
            public static readonly String BillToDef = "BillToDef";
            public static readonly String ShipToDef = "ShipToDef";
            public static readonly String validFor = "validFor";
            public static readonly String validFrom = "validFrom";
            public static readonly String validTo = "validTo";
        }

        private struct FieldsDescription
        {
            public static readonly String CardCode = "Código";
            public static readonly String CardName = "Nome";
            public static readonly String CardFName = "Nome Fantasia";
            public static readonly String CardType = "Tipo";
            public static readonly String GroupCode = "Grupo";
            public static readonly String GroupNum = "Condição de Pagamento";
            public static readonly String PymCode = "Forma de Pagamento";
            public static readonly String SlpCode = "Vendedor";
            public static readonly String Currency = "Moeda";
            public static readonly String Phone1 = "Telefone 1";
            public static readonly String Phone2 = "Telefone 2";
            public static readonly String E_Mail = "E-mail";
            public static readonly String BillToDef = "Endereço de Cobrança Padrão";
            public static readonly String ShipToDef = "Endereço de Entrega Padrão";
            public static readonly String validFor = "Ativo";
            public static readonly String validFrom = "Ativo de";
            public static readonly String validTo = "Ativo até";
        }

        /// <summary>
        /// CardCode alone is built with the extended form, and it is text, whereas most other
        /// adapters give that form to an integer.
        /// </summary>
        private readonly TableAdapterField m_CardCode = new TableAdapterField(FieldsName.CardCode, FieldsDescription.CardCode, DbType.String, 15, 0, true);
        private readonly TableAdapterField m_CardName = new TableAdapterField(FieldsName.CardName, FieldsDescription.CardName, 100);
        private readonly TableAdapterField m_CardFName = new TableAdapterField(FieldsName.CardFName, FieldsDescription.CardFName, 100);
        /// <summary>
        /// CardType is declared with 1 and holds the text code that ToeCardType and ToCode
        /// translate.
        /// </summary>
        private readonly TableAdapterField m_CardType = new TableAdapterField(FieldsName.CardType, FieldsDescription.CardType, 1);
        /// <summary>
        /// GroupCode and GroupNum are distinct Int32 columns: per the labels, GroupCode is the
        /// partner group and GroupNum is the payment terms.
        /// </summary>
        private readonly TableAdapterField m_GroupCode = new TableAdapterField(FieldsName.GroupCode, FieldsDescription.GroupCode, DbType.Int32);
        private readonly TableAdapterField m_GroupNum = new TableAdapterField(FieldsName.GroupNum, FieldsDescription.GroupNum, DbType.Int32);
        /// <summary>
        /// PymCode is text while the payment-terms GroupNum is an integer; the two are independent
        /// fields.
        /// </summary>
        private readonly TableAdapterField m_PymCode = new TableAdapterField(FieldsName.PymCode, FieldsDescription.PymCode, 15);
        /// <summary>
        /// SlpCode is an Int32 that holds the salesperson number, per its label.
        /// </summary>
        private readonly TableAdapterField m_SlpCode = new TableAdapterField(FieldsName.SlpCode, FieldsDescription.SlpCode, DbType.Int32);
        /// <summary>
        /// Currency is text declared with 3.
        /// </summary>
        private readonly TableAdapterField m_Currency = new TableAdapterField(FieldsName.Currency, FieldsDescription.Currency, 3);
        private readonly TableAdapterField m_Phone1 = new TableAdapterField(FieldsName.Phone1, FieldsDescription.Phone1, 20);
        private readonly TableAdapterField m_Phone2 = new TableAdapterField(FieldsName.Phone2, FieldsDescription.Phone2, 20);
        private readonly TableAdapterField m_E_Mail = new TableAdapterField(FieldsName.E_Mail, FieldsDescription.E_Mail, 100);
        /// <summary>
        /// BillToDef and ShipToDef hold the default billing and shipping address as text declared
        /// with 50, not as numeric references.
        /// </summary>
        private readonly TableAdapterField m_BillToDef = new TableAdapterField(FieldsName.BillToDef, FieldsDescription.BillToDef, 50);
        private readonly TableAdapterField m_ShipToDef = new TableAdapterField(FieldsName.ShipToDef, FieldsDescription.ShipToDef, 50);
        /// <summary>
        /// validFor is declared with 1 and read as eYesNo. validFrom and validTo are separate
        /// DateTime fields, and nothing in this class checks one against the others.
        /// </summary>
        private readonly TableAdapterField m_validFor = new TableAdapterField(FieldsName.validFor, FieldsDescription.validFor, 1);
        private readonly TableAdapterField m_validFrom = new TableAdapterField(FieldsName.validFrom, FieldsDescription.validFrom, DbType.DateTime);
        private readonly TableAdapterField m_validTo = new TableAdapterField(FieldsName.validTo, FieldsDescription.validTo, DbType.DateTime);

        public BusinessPartner() : base(Definition.TableName)
        { }

        public BusinessPartner(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public String CardCode { get => m_CardCode.GetString(); set => m_CardCode.Value = value; }
        public String CardName { get => m_CardName.GetString(); set => m_CardName.Value = value; }
        public String CardFName { get => m_CardFName.GetString(); set => m_CardFName.Value = value; }
        /// <summary>
        /// Reads convert the stored text with ToeCardType, and writes store value.ToCode(), so
        /// values set through this property pass through that pair of conversions.
        /// </summary>
        public eCardType CardType { get => m_CardType.GetString().ToeCardType(); set => m_CardType.Value = value.ToCode(); }
        public Int32 GroupCode { get => m_GroupCode.GetInt32(); set => m_GroupCode.Value = value; }
        public Int32 GroupNum { get => m_GroupNum.GetInt32(); set => m_GroupNum.Value = value; }
        public String PymCode { get => m_PymCode.GetString(); set => m_PymCode.Value = value; }
        public Int32 SlpCode { get => m_SlpCode.GetInt32(); set => m_SlpCode.Value = value; }
        public String Currency { get => m_Currency.GetString(); set => m_Currency.Value = value; }
        public String Phone1 { get => m_Phone1.GetString(); set => m_Phone1.Value = value; }
        public String Phone2 { get => m_Phone2.GetString(); set => m_Phone2.Value = value; }
        public String E_Mail { get => m_E_Mail.GetString(); set => m_E_Mail.Value = value; }
        public String BillToDef { get => m_BillToDef.GetString(); set => m_BillToDef.Value = value; }
        public String ShipToDef { get => m_ShipToDef.GetString(); set => m_ShipToDef.Value = value; }
        /// <summary>
        /// Uses the same ToYesNo and ToYesNoString pair as Administration.MltpBrnchs.
        /// </summary>
        public eYesNo validFor { get => m_validFor.GetString().ToYesNo(); set => m_validFor.Value = value.ToYesNoString(); }
        /// <summary>
        /// Returned as non-nullable DateTime, so what an empty column yields depends on
        /// GetDateTime.
        /// </summary>
        public DateTime validFrom { get => m_validFrom.GetDateTime(); set => m_validFrom.Value = value; }
        public DateTime validTo { get => m_validTo.GetDateTime(); set => m_validTo.Value = value; }
    }
}
