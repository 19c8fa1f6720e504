/*
 * Maps rows of the OWHT table, one per withholding tax code, onto a TableAdapter whose columns are
 * its two TableAdapterField members, which the DataObject constructor collects in declaration
 * order. The properties read and write those fields. WTTypeId holds the same-named number that
 * identifies a row of OWTT in WithholdingTaxType.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.WithholdingTaxes
{
    // withholding tax codes (OWHT)
    public class WithholdingTax : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OWHT";
        }

        public struct FieldsName
        {
            public static readonly String WTCode = "WTCode";
            public static readonly String WTTypeId = "WTTypeId";
        }

        private struct FieldsDescription
        {
            public static readonly String WTCode = "Código";
            public static readonly String WTTypeId = "Tipo de Imposto Retido";
        }

        private readonly TableAdapterField m_WTCode = new TableAdapterField(FieldsName.WTCode, FieldsDescription.WTCode, DbType.String, 4, 0, true);
        private readonly TableAdapterField m_WTTypeId = new TableAdapterField(FieldsName.WTTypeId, FieldsDescription.WTTypeId, DbType.Int32);

        public WithholdingTax() : base(Definition.TableName)
        { }

        /// <summary>
        /// With pDBName the table lives in that database (a schema on HANA). The parameterless
        /// constructor leaves DBName empty, which means the connection's own database.
        /// </summary>
        public WithholdingTax(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public String WTCode { get => m_WTCode.GetString(); set => m_WTCode.Value = value; }
        public Int32 WTTypeId { get => m_WTTypeId.GetInt32(); set => m_WTTypeId.Value = value; }
    }
}
