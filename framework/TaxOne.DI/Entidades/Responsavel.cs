/*
 * Maps one row of the Responsavel table to typed properties: an ID, the text Nome, and the two
 * text columns CPF and CNPJ. Each property reads its TableAdapterField with GetInt32 or GetString,
 * writes by assigning Value, and takes its column name from FieldsName.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.Entidades
{
    public class Responsavel : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "Responsavel";
        }

        public struct FieldsName
        {
            public static readonly String ID = "ID";
            public static readonly String Nome = "Nome";
            public static readonly String CPF = "CPF";
            public static readonly String CNPJ = "CNPJ";
        }

        private TableAdapterField m_ID = new TableAdapterField(FieldsName.ID, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_Nome = new TableAdapterField(FieldsName.Nome, "Nome", 254);
        /// <summary>
        /// CPF and CNPJ are independent columns of the same declared size; nothing here requires
        /// that only one of them be filled, nor checks their digits.
        /// </summary>
        private TableAdapterField m_CPF = new TableAdapterField(FieldsName.CPF, "CPF", 20);
        private TableAdapterField m_CNPJ = new TableAdapterField(FieldsName.CNPJ, "CNPJ", 20);

        public Responsavel() : base(Definition.TableName, false)
        {
        }

        public Int32 ID { get => m_ID.GetInt32(); set => m_ID.Value = value; }
        public String Nome { get => m_Nome.GetString(); set => m_Nome.Value = value; }
        public String CPF { get => m_CPF.GetString(); set => m_CPF.Value = value; }
        public String CNPJ { get => m_CNPJ.GetString(); set => m_CNPJ.Value = value; }
    }
}
