/*
 * Maps an OCPR row to typed properties using the same pattern as the other adapters: column names,
 * labels and TableAdapterField members are declared side by side, and getters and setters forward
 * to the fields. IsActive is a shortcut over the Active property, which converts the one-character
 * stored code to eYesNo.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.BusinessPartners
{
    // pessoas de contato de um parceiro de negócios (OCPR)
    public class BusinessPartnerContact : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OCPR";
        }

        public struct FieldsName
        {
            public static readonly String CntctCode = "CntctCode";
            public static readonly String CardCode = "CardCode";
            public static readonly String Name = "Name";
            public static readonly String E_MailL = "E_MailL";
            public static readonly String Active = "Active";
        }

        private struct FieldsDescription
        {
            public static readonly String CntctCode = "Código";
            public static readonly String CardCode = "Código do Parceiro";
            public static readonly String Name = "Nome";
            public static readonly String E_MailL = "E-mail";
            public static readonly String Active = "Ativo";
        }

        /// <summary>
        /// CntctCode is the only field declared as Int32 with the longer constructor and a trailing
        /// true; CardCode holds the partner code as plain text of up to 15 characters.
        /// </summary>
        private readonly TableAdapterField m_CntctCode = new TableAdapterField(FieldsName.CntctCode, FieldsDescription.CntctCode, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_CardCode = new TableAdapterField(FieldsName.CardCode, FieldsDescription.CardCode, 15);
        private readonly TableAdapterField m_Name = new TableAdapterField(FieldsName.Name, FieldsDescription.Name, 50);
        private readonly TableAdapterField m_E_MailL = new TableAdapterField(FieldsName.E_MailL, FieldsDescription.E_MailL, 100);
        private readonly TableAdapterField m_Active = new TableAdapterField(FieldsName.Active, FieldsDescription.Active, 1);

        public BusinessPartnerContact() : base(Definition.TableName)
        { }

        public BusinessPartnerContact(string pDBName) : base(pDBName, Definition.TableName)
        { }

        /// <summary>
        /// True only when Active converts to eYesNo.Yes; every other result of the conversion gives
        /// false.
        /// </summary>
        public Boolean IsActive()
        {
            return Active == eYesNo.Yes;
        }

        public Int32 CntctCode { get => m_CntctCode.GetInt32(); set => m_CntctCode.Value = value; }
        public String CardCode { get => m_CardCode.GetString(); set => m_CardCode.Value = value; }
        public String Name { get => m_Name.GetString(); set => m_Name.Value = value; }
        public String E_MailL { get => m_E_MailL.GetString(); set => m_E_MailL.Value = value; }
        /// <summary>
        /// Reads the stored text through ToYesNo and writes the enum back through ToYesNoString, so
        /// callers never handle the raw code.
        /// </summary>
        public eYesNo Active { get => m_Active.GetString().ToYesNo(); set => m_Active.Value = value.ToYesNoString(); }
    }
}
