/*
 * Maps IBT1, the batch rows moved by document lines, and adds FillFields, which copies a DataRow
 * into the adapter's fields by matching column names. After FillFields runs, the typed properties
 * return the copied row's values. Unlike BatchNumber, none of the fields here uses the extended
 * argument form.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.BatchNumbers
{
    // lotes movimentados pelas linhas dos documentos (IBT1; lidos pelo log de transações de item OITL/ITL1/OBTN)
    public class BatchNumberTrans : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "IBT1";
        }

        public struct FieldsName
        {
            public static readonly String ItemCode = "ItemCode";
            public static readonly String BatchNum = "BatchNum";
            public static readonly String Quantity = "Quantity";
            public static readonly String ExpDate = "ExpDate";
            public static readonly String MnfDate = "MnfDate";
        }

        private struct FieldsDescription
        {
            public static readonly String ItemCode = "Código do Item";
            public static readonly String BatchNum = "Lote";
            public static readonly String Quantity = "Quantidade";
            public static readonly String ExpDate = "Data de Validade";
            public static readonly String MnfDate = "Data de Fabricação";
        }

        /// <summary>
        /// ItemCode and BatchNum use the short form with only a number here; the same columns in
        /// BatchNumber carry the extended (DbType.String, size, 0, true) form.
        /// </summary>
        private readonly TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, FieldsDescription.ItemCode, 50);
        private readonly TableAdapterField m_BatchNum = new TableAdapterField(FieldsName.BatchNum, FieldsDescription.BatchNum, 36);
        private readonly TableAdapterField m_Quantity = new TableAdapterField(FieldsName.Quantity, FieldsDescription.Quantity, DbType.Decimal);
        private readonly TableAdapterField m_ExpDate = new TableAdapterField(FieldsName.ExpDate, FieldsDescription.ExpDate, DbType.DateTime);
        private readonly TableAdapterField m_MnfDate = new TableAdapterField(FieldsName.MnfDate, FieldsDescription.MnfDate, DbType.DateTime);

        public BatchNumberTrans() : base(Definition.TableName)
        { }

        public BatchNumberTrans(string pDBName) : base(pDBName, Definition.TableName)
        { }

        // recebe os valores das colunas de mesmo nome da linha; pIgnoreMissing: as colunas que a linha não tem ficam como estão
        public void FillFields(DataRow pRow, bool pIgnoreMissing)
        {
            // Walks every field the base class lists in Collumns, so any row column that matches
            // no field is ignored.
            foreach (var field in Collumns)
            {
                // Matching compares field.Name with the columns of the row's table. With
                // pIgnoreMissing false, the first missing column throws an ArgumentException
                // naming it, and fields assigned earlier in the loop keep their new values.
                if (!pRow.Table.Columns.Contains(field.Name))
                {
                    if (pIgnoreMissing)
                        continue;
                    throw new ArgumentException(string.Format("Coluna [{0}] não encontrada.", field.Name));
                }
                // DBNull becomes null rather than DBNull.Value. Example: a row with ItemCode 'A1'
                // and a null ExpDate sets ItemCode to 'A1' and ExpDate's value to null.
                field.Value = pRow.IsNull(field.Name) ? null : pRow[field.Name];
            }
        }

        public String ItemCode { get => m_ItemCode.GetString(); set => m_ItemCode.Value = value; }
        public String BatchNum { get => m_BatchNum.GetString(); set => m_BatchNum.Value = value; }
        public Decimal Quantity { get => m_Quantity.GetDecimal(); set => m_Quantity.Value = value; }
        public DateTime ExpDate { get => m_ExpDate.GetDateTime(); set => m_ExpDate.Value = value; }
        /// <summary>
        /// MnfDate returns whatever FillFields or the setter stored; the column is named MnfDate
        /// here, where OIBT's adapter uses PrdDate.
        /// </summary>
        public DateTime MnfDate { get => m_MnfDate.GetDateTime(); set => m_MnfDate.Value = value; }
    }
}
