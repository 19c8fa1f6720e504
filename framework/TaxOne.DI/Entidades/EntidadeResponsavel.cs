/*
 * Maps one row of the EntidadeResponsavel table to typed properties. Each property reads its
 * TableAdapterField with GetInt32, writes by assigning Value, and takes its column name from
 * FieldsName. The row holds only its own ID and the two integers Entidade and Responsavel.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.Entidades
{
    public class EntidadeResponsavel : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "EntidadeResponsavel";
        }

        /// <summary>
        /// These strings are the database column names, and the properties below only wrap them.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String ID = "ID";
            public static readonly String Entidade = "Entidade";
            public static readonly String Responsavel = "Responsavel";
        }

        private TableAdapterField m_ID = new TableAdapterField(FieldsName.ID, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_Entidade = new TableAdapterField(FieldsName.Entidade, "Entidade", DbType.Int32);
        private TableAdapterField m_Responsavel = new TableAdapterField(FieldsName.Responsavel, "Responsável", DbType.Int32);

        public EntidadeResponsavel() : base(Definition.TableName, false)
        {
        }

        public Int32 ID { get => m_ID.GetInt32(); set => m_ID.Value = value; }
        public Int32 Entidade { get => m_Entidade.GetInt32(); set => m_Entidade.Value = value; }
        public Int32 Responsavel { get => m_Responsavel.GetInt32(); set => m_Responsavel.Value = value; }
    }
}
