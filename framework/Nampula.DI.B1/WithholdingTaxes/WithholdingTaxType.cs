/*
 * Maps rows of OWTT, the withholding tax types, onto a TableAdapter with an Int32 WTTypeId and a
 * WTType text of length 20. WithholdingTax rows point here through their WTTypeId. The columns
 * come from the TableAdapterField members in declaration order, and the properties read and write
 * them.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.WithholdingTaxes
{
    // withholding tax types (OWTT)
    public class WithholdingTaxType : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OWTT";
        }

        public struct FieldsName
        {
            public static readonly String WTTypeId = "WTTypeId";
            public static readonly String WTType = "WTType";
        }

        private struct FieldsDescription
        {
            public static readonly String WTTypeId = "Código";
            public static readonly String WTType = "Tipo";
        }

        private readonly TableAdapterField m_WTTypeId = new TableAdapterField(FieldsName.WTTypeId, FieldsDescription.WTTypeId, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_WTType = new TableAdapterField(FieldsName.WTType, FieldsDescription.WTType, 20);

        public WithholdingTaxType() : base(Definition.TableName)
        { }

        /// <summary>
        /// With pDBName the table is read in that database (a schema on HANA). Without it, DBName
        /// stays empty, which means the connection's own database.
        /// </summary>
        public WithholdingTaxType(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 WTTypeId { get => m_WTTypeId.GetInt32(); set => m_WTTypeId.Value = value; }
        public String WTType { get => m_WTType.GetString(); set => m_WTType.Value = value; }
    }
}
