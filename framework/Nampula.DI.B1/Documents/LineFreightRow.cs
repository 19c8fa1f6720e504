/*
 * Maps one row of a document's per-line freight table to typed properties. Each property reads its
 * TableAdapterField through a typed getter and writes by assigning Value, so reads and writes go
 * to the same field object. One constructor addresses a fixed table name, and the other takes the
 * database name and document object type.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Documents
{
    // linhas de frete (despesa adicional) das linhas do documento (INV2, ...: sufixo + "2")
    public class LineFreightRow : DocumentTableAdapter
    {
        public struct FieldsName
        {
            public static readonly String DocEntry = "DocEntry";
            public static readonly String LineNum = "LineNum";
            public static readonly String ExpnsCode = "ExpnsCode";
            public static readonly String LineTotal = "LineTotal";
        }

        private struct FieldsDescription
        {
            public static readonly String DocEntry = "Nº Interno";
            public static readonly String LineNum = "Nº da Linha";
            public static readonly String ExpnsCode = "Despesa Adicional";
            public static readonly String LineTotal = "Valor";
        }

        /// <summary>
        /// DocEntry and LineNum are the only fields here built with the longer constructor ending
        /// in true. ExpnsCode and LineTotal pass only a DbType.
        /// </summary>
        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_LineNum = new TableAdapterField(FieldsName.LineNum, FieldsDescription.LineNum, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_ExpnsCode = new TableAdapterField(FieldsName.ExpnsCode, FieldsDescription.ExpnsCode, DbType.Int32);
        private readonly TableAdapterField m_LineTotal = new TableAdapterField(FieldsName.LineTotal, FieldsDescription.LineTotal, DbType.Decimal);

        /// <summary>
        /// The parameterless form is what generic helpers with a new() constraint call. Rows read
        /// through B1Helper.GetChildren get their TableName from the adapter that ran the query,
        /// whatever this constructor set.
        /// </summary>
        public LineFreightRow() : base("INV2")
        { }

        public LineFreightRow(string pDBName, eDocumentObjectType pObjType) : base(pDBName, pObjType, "2")
        { }

        public Int32 DocEntry { get => m_DocEntry.GetInt32(); set => m_DocEntry.Value = value; }
        public Int32 LineNum { get => m_LineNum.GetInt32(); set => m_LineNum.Value = value; }
        public Int32 ExpnsCode { get => m_ExpnsCode.GetInt32(); set => m_ExpnsCode.Value = value; }
        public Decimal LineTotal { get => m_LineTotal.GetDecimal(); set => m_LineTotal.Value = value; }
    }
}
