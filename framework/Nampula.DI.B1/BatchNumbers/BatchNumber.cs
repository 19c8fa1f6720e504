/*
 * Maps OIBT, the batches of an item in a warehouse, onto a TableAdapter. Unlike the other adapters
 * here, three string fields (ItemCode, BatchNum and WhsCode) are all built with the extended form,
 * with 50, 36 and 8 as their numbers. Quantity is a Decimal and the two dates are DateTime, all
 * read through the typed getters.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.BatchNumbers
{
    // lotes de um item num depósito (OIBT); uma linha de documento leva os lotes que movimenta
    public class BatchNumber : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OIBT";
        }

        public struct FieldsName
        {
            public static readonly String ItemCode = "ItemCode";
            public static readonly String BatchNum = "BatchNum";
            public static readonly String WhsCode = "WhsCode";
            public static readonly String Quantity = "Quantity";
            public static readonly String ExpDate = "ExpDate";
            public static readonly String PrdDate = "PrdDate";
            public static readonly String Notes = "Notes";
        }

        private struct FieldsDescription
        {
            public static readonly String ItemCode = "Código do Item";
            public static readonly String BatchNum = "Lote";
            public static readonly String WhsCode = "Depósito";
            public static readonly String Quantity = "Quantidade";
            public static readonly String ExpDate = "Data de Validade";
            public static readonly String PrdDate = "Data de Fabricação";
            public static readonly String Notes = "Observações";
        }

        /// <summary>
        /// ItemCode, BatchNum and WhsCode all use DbType.String with the trailing 0 and true,
        /// whereas most other adapters give this form to a single Int32 field.
        /// </summary>
        private readonly TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, FieldsDescription.ItemCode, DbType.String, 50, 0, true);
        private readonly TableAdapterField m_BatchNum = new TableAdapterField(FieldsName.BatchNum, FieldsDescription.BatchNum, DbType.String, 36, 0, true);
        private readonly TableAdapterField m_WhsCode = new TableAdapterField(FieldsName.WhsCode, FieldsDescription.WhsCode, DbType.String, 8, 0, true);
        /// <summary>
        /// Quantity is a Decimal field; BatchNumberTrans declares a field with the same name and
        /// type for IBT1.
        /// </summary>
        private readonly TableAdapterField m_Quantity = new TableAdapterField(FieldsName.Quantity, FieldsDescription.Quantity, DbType.Decimal);
        /// <summary>
        /// ExpDate and PrdDate are DateTime fields, and PrdDate carries the same label as MnfDate
        /// in BatchNumberTrans.
        /// </summary>
        private readonly TableAdapterField m_ExpDate = new TableAdapterField(FieldsName.ExpDate, FieldsDescription.ExpDate, DbType.DateTime);
        private readonly TableAdapterField m_PrdDate = new TableAdapterField(FieldsName.PrdDate, FieldsDescription.PrdDate, DbType.DateTime);
        /// <summary>
        /// Notes is free text built with 254, the same number the other adapters use for their
        /// description columns.
        /// </summary>
        private readonly TableAdapterField m_Notes = new TableAdapterField(FieldsName.Notes, FieldsDescription.Notes, 254);

        public BatchNumber() : base(Definition.TableName)
        { }

        public BatchNumber(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public String ItemCode { get => m_ItemCode.GetString(); set => m_ItemCode.Value = value; }
        public String BatchNum { get => m_BatchNum.GetString(); set => m_BatchNum.Value = value; }
        public String WhsCode { get => m_WhsCode.GetString(); set => m_WhsCode.Value = value; }
        public Decimal Quantity { get => m_Quantity.GetDecimal(); set => m_Quantity.Value = value; }
        /// <summary>
        /// Dates come back as non-nullable DateTime, so what an empty column yields is decided by
        /// GetDateTime in the field class.
        /// </summary>
        public DateTime ExpDate { get => m_ExpDate.GetDateTime(); set => m_ExpDate.Value = value; }
        public DateTime PrdDate { get => m_PrdDate.GetDateTime(); set => m_PrdDate.Value = value; }
        public String Notes { get => m_Notes.GetString(); set => m_Notes.Value = value; }
    }
}
