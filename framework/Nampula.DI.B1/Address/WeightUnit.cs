/*
 * Maps the OWGT weight-unit table onto a TableAdapter. Each column is a TableAdapterField in a
 * readonly member, and the typed properties convert to and from those fields. The two constructors
 * differ only in whether a database name is handed to the base along with the table name.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Address
{
    // weight units (OWGT)
    public class WeightUnit : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OWGT";
        }

        public struct FieldsName
        {
            public static readonly String UnitCode = "UnitCode";
            public static readonly String UnitDisply = "UnitDisply";
            public static readonly String WightInMG = "WightInMG";
        }

        private struct FieldsDescription
        {
            public static readonly String UnitCode = "Código";
            public static readonly String UnitDisply = "Unidade";
            public static readonly String WightInMG = "Peso em mg";
        }

        /// <summary>
        /// UnitCode alone uses the extended form (DbType.Int32, 11, 0, true).
        /// </summary>
        private readonly TableAdapterField m_UnitCode = new TableAdapterField(FieldsName.UnitCode, FieldsDescription.UnitCode, DbType.Int32, 11, 0, true);
        /// <summary>
        /// Built with only a number after the label, unlike the typed fields, and read back through
        /// GetString.
        /// </summary>
        private readonly TableAdapterField m_UnitDisply = new TableAdapterField(FieldsName.UnitDisply, FieldsDescription.UnitDisply, 20);
        private readonly TableAdapterField m_WightInMG = new TableAdapterField(FieldsName.WightInMG, FieldsDescription.WightInMG, DbType.Decimal);

        public WeightUnit() : base(Definition.TableName)
        { }

        public WeightUnit(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 UnitCode { get => m_UnitCode.GetInt32(); set => m_UnitCode.Value = value; }
        public String UnitDisply { get => m_UnitDisply.GetString(); set => m_UnitDisply.Value = value; }
        /// <summary>
        /// Per its label, the value is the weight in milligrams; it is returned as a Decimal
        /// through GetDecimal.
        /// </summary>
        public Decimal WightInMG { get => m_WightInMG.GetDecimal(); set => m_WightInMG.Value = value; }
    }
}
