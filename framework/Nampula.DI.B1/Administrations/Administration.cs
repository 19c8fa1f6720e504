/*
 * Maps the company-settings table OADM into a TableAdapter. The field members carry the column
 * name, a Portuguese label and a type or number. The properties turn the MltpBrnchs text column
 * into eYesNo and return the three decimal-place columns as Int32. Both constructors give
 * Definition.TableName to the base, and one also gives a database name.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Administrations
{
    // dados e parâmetros da empresa (OADM)
    public class Administration : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OADM";
        }

        public struct FieldsName
        {
            public static readonly String Code = "Code";
            public static readonly String MltpBrnchs = "MltpBrnchs";
            public static readonly String SumDec = "SumDec";
            public static readonly String PriceDec = "PriceDec";
            public static readonly String QtyDec = "QtyDec";
        }

        private struct FieldsDescription
        {
            public static readonly String Code = "Código";
            public static readonly String MltpBrnchs = "Múltiplas Filiais";
            public static readonly String SumDec = "Casas Decimais de Valores";
            public static readonly String PriceDec = "Casas Decimais de Preços";
            public static readonly String QtyDec = "Casas Decimais de Quantidades";
        }

        /// <summary>
        /// Code is the one field given the longer form (DbType.Int32, 11, 0, true); the others pass
        /// only a DbType or a number.
        /// </summary>
        private readonly TableAdapterField m_Code = new TableAdapterField(FieldsName.Code, FieldsDescription.Code, DbType.Int32, 11, 0, true);
        /// <summary>
        /// Declared with 1 and read as a string, then converted to eYesNo by the MltpBrnchs
        /// property.
        /// </summary>
        private readonly TableAdapterField m_MltpBrnchs = new TableAdapterField(FieldsName.MltpBrnchs, FieldsDescription.MltpBrnchs, 1);
        private readonly TableAdapterField m_SumDec = new TableAdapterField(FieldsName.SumDec, FieldsDescription.SumDec, DbType.Int32);
        private readonly TableAdapterField m_PriceDec = new TableAdapterField(FieldsName.PriceDec, FieldsDescription.PriceDec, DbType.Int32);
        private readonly TableAdapterField m_QtyDec = new TableAdapterField(FieldsName.QtyDec, FieldsDescription.QtyDec, DbType.Int32);

        public Administration() : base(Definition.TableName)
        { }

        public Administration(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 Code { get => m_Code.GetInt32(); set => m_Code.Value = value; }
        /// <summary>
        /// The getter converts the stored string with ToYesNo, and the setter writes ToYesNoString,
        /// so writes through this property store the text that conversion produces from an eYesNo.
        /// </summary>
        public eYesNo MltpBrnchs { get => m_MltpBrnchs.GetString().ToYesNo(); set => m_MltpBrnchs.Value = value.ToYesNoString(); }
        /// <summary>
        /// SumDec, PriceDec and QtyDec hold counts of decimal places, per their labels; nothing in
        /// this class applies them to any value.
        /// </summary>
        public Int32 SumDec { get => m_SumDec.GetInt32(); set => m_SumDec.Value = value; }
        public Int32 PriceDec { get => m_PriceDec.GetInt32(); set => m_PriceDec.Value = value; }
        public Int32 QtyDec { get => m_QtyDec.GetInt32(); set => m_QtyDec.Value = value; }
    }
}
