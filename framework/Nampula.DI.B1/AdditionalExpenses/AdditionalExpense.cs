/*
 * Maps the OEXD additional-expense table onto a TableAdapter. The table name from Definition goes
 * to the base constructor. Each column is a TableAdapterField held in a readonly member, and the
 * typed properties read and write those fields.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.AdditionalExpenses
{
    // despesas adicionais (OEXD); ExpnsType é o tipo da despesa na nota fiscal (frete, seguro, outras)
    public class AdditionalExpense : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OEXD";
        }

        public struct FieldsName
        {
            public static readonly String ExpnsCode = "ExpnsCode";
            public static readonly String ExpnsType = "ExpnsType";
        }

        private struct FieldsDescription
        {
            public static readonly String ExpnsCode = "Código";
            public static readonly String ExpnsType = "Tipo";
        }

        /// <summary>
        /// ExpnsCode is the only field here built with the longer argument form (DbType.Int32, 11,
        /// 0, true); ExpnsType passes only its DbType.
        /// </summary>
        private readonly TableAdapterField m_ExpnsCode = new TableAdapterField(FieldsName.ExpnsCode, FieldsDescription.ExpnsCode, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_ExpnsType = new TableAdapterField(FieldsName.ExpnsType, FieldsDescription.ExpnsType, DbType.Int32);

        public AdditionalExpense() : base(Definition.TableName)
        { }

        public AdditionalExpense(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 ExpnsCode { get => m_ExpnsCode.GetInt32(); set => m_ExpnsCode.Value = value; }
        /// <summary>
        /// Returned as a plain Int32, not cast to ExpensesFreightTypeEnum, whose members are
        /// numbered 1 to 4.
        /// </summary>
        public Int32 ExpnsType { get => m_ExpnsType.GetInt32(); set => m_ExpnsType.Value = value; }
    }
}
