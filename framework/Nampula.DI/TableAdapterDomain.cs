/*
 * Gives an enum its own database table. The table has an integer key column that holds the enum's
 * numeric value and a text description column. The ID property converts between the stored integer
 * and the enum member, and the constructor turns InicialValue on.
 */
using System;
using System.Data;

namespace Nampula.DI
{
    /// <summary>Uma tabela de domínio de um enum: ID (o valor do enum, chave) e Description, semeada pelas InicialValues.</summary>
    public abstract class TableAdapterDomain<TEnum> : TableAdapter where TEnum : struct
    {
        public struct FieldsName
        {
            public static readonly string ID = "ID";
            public static readonly string Description = "Description";
        }

        /// <summary>
        /// The key column is Int32 with size 11 and is not an identity, so the caller assigns the
        /// ID instead of the database generating it.
        /// </summary>
        private TableAdapterField m_ID = new TableAdapterField(FieldsName.ID, "Código", DbType.Int32, 11, 0, true, false);
        private TableAdapterField m_Description = new TableAdapterField(FieldsName.Description, "Descrição", 254);

        protected TableAdapterDomain(string pTableName) : base(pTableName, false)
        {
            InicialValue = true;
        }

        public TEnum ID
        {
            // GetInt32 gives 0 for a null, DBNull or empty value, so an unset ID reads as
            // (TEnum)0.
            get { return (TEnum)Enum.ToObject(typeof(TEnum), m_ID.GetInt32()); }
            set { m_ID.Value = Convert.ToInt32(value); }
        }

        public string Description
        {
            get { return m_Description.GetString(); }
            set { m_Description.Value = value; }
        }
    }
}
