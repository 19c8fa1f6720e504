/*
 * Maps one row of EntidadeSubstitutoTributario to typed properties over TableAdapterFields, one
 * per FieldsName constant: the integer Entidade, the texts UF and IE, and the flag
 * ConsiderarOpInterno. Reads go through GetInt32, GetString or GetBoolean, and writes assign the
 * field's Value.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.Entidades
{
    public class EntidadeSubstitutoTributario : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "EntidadeSubstitutoTributario";
        }

        /// <summary>
        /// Column names, each passed as the first argument of its field below. The second argument
        /// is a separate text, so a column can be renamed without touching that text.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String ID = "ID";
            public static readonly String Entidade = "Entidade";
            public static readonly String UF = "UF";
            public static readonly String IE = "IE";
            public static readonly String ConsiderarOpInterno = "ConsiderarOpInterno";
        }

        private TableAdapterField m_ID = new TableAdapterField(FieldsName.ID, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_Entidade = new TableAdapterField(FieldsName.Entidade, "Entidade", DbType.Int32);
        private TableAdapterField m_UF = new TableAdapterField(FieldsName.UF, "UF", 2);
        private TableAdapterField m_IE = new TableAdapterField(FieldsName.IE, "Inscrição Estadual", 30);
        private TableAdapterField m_ConsiderarOpInterno = new TableAdapterField(FieldsName.ConsiderarOpInterno, "Considerar Operação Interna", DbType.Boolean);

        public EntidadeSubstitutoTributario() : base(Definition.TableName, false)
        {
        }

        public Int32 ID { get => m_ID.GetInt32(); set => m_ID.Value = value; }
        public Int32 Entidade { get => m_Entidade.GetInt32(); set => m_Entidade.Value = value; }
        public String UF { get => m_UF.GetString(); set => m_UF.Value = value; }
        public String IE { get => m_IE.GetString(); set => m_IE.Value = value; }
        public Boolean ConsiderarOpInterno { get => m_ConsiderarOpInterno.GetBoolean(); set => m_ConsiderarOpInterno.Value = value; }
    }
}
