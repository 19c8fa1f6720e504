/*
 * Maps a document's instalment rows to typed properties, each backed by a TableAdapterField that
 * converts on read and stores on write. DocEntry and InstlmntID are the two fields built with the
 * longer constructor ending in true; the amounts are Decimal and the due date is DateTime. The
 * second constructor takes the database and document object type, so one class serves documents of
 * different object types. The parameterless one satisfies the new() constraints of generic
 * helpers.
 */
using System;
using System.Data;
using Nampula.DI.B1.Documents;

namespace Nampula.DI.B1
{
    // parcelas de um documento (INV6, ...: sufixo + "6")
    public class Installment : DocumentTableAdapter
    {
        public struct FieldsName
        {
            public static readonly String DocEntry = "DocEntry";
            public static readonly String InstlmntID = "InstlmntID";
            public static readonly String DueDate = "DueDate";
            public static readonly String InsTotal = "InsTotal";
            public static readonly String InstPrcnt = "InstPrcnt";
            public static readonly String PaidToDate = "PaidToDate";
        }

        private struct FieldsDescription
        {
            public static readonly String DocEntry = "Nº Interno";
            public static readonly String InstlmntID = "Parcela";
            public static readonly String DueDate = "Vencimento";
            public static readonly String InsTotal = "Valor";
            public static readonly String InstPrcnt = "% da Parcela";
            public static readonly String PaidToDate = "Valor Pago";
        }

        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_InstlmntID = new TableAdapterField(FieldsName.InstlmntID, FieldsDescription.InstlmntID, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_DueDate = new TableAdapterField(FieldsName.DueDate, FieldsDescription.DueDate, DbType.DateTime);
        private readonly TableAdapterField m_InsTotal = new TableAdapterField(FieldsName.InsTotal, FieldsDescription.InsTotal, DbType.Decimal);
        private readonly TableAdapterField m_InstPrcnt = new TableAdapterField(FieldsName.InstPrcnt, FieldsDescription.InstPrcnt, DbType.Decimal);
        private readonly TableAdapterField m_PaidToDate = new TableAdapterField(FieldsName.PaidToDate, FieldsDescription.PaidToDate, DbType.Decimal);

        /// <summary>
        /// Rows returned by B1Helper.GetChildren get their TableName from the queried adapter,
        /// whatever this constructor set.
        /// </summary>
        public Installment() : base("INV6")
        { }

        public Installment(string pDBName, eDocumentObjectType pObjType) : base(pDBName, pObjType, "6")
        { }

        /// <summary>
        /// Paid is a second name for PaidToDate: both read and write m_PaidToDate, so setting one
        /// changes the other.
        /// </summary>
        public Decimal Paid { get => PaidToDate; set => PaidToDate = value; }

        public Int32 DocEntry { get => m_DocEntry.GetInt32(); set => m_DocEntry.Value = value; }
        public Int32 InstlmntID { get => m_InstlmntID.GetInt32(); set => m_InstlmntID.Value = value; }
        public DateTime DueDate { get => m_DueDate.GetDateTime(); set => m_DueDate.Value = value; }
        public Decimal InsTotal { get => m_InsTotal.GetDecimal(); set => m_InsTotal.Value = value; }
        public Decimal InstPrcnt { get => m_InstPrcnt.GetDecimal(); set => m_InstPrcnt.Value = value; }
        /// <summary>
        /// PaidToDate is stored independently of InsTotal; nothing here derives one from the other
        /// or computes an open balance.
        /// </summary>
        public Decimal PaidToDate { get => m_PaidToDate.GetDecimal(); set => m_PaidToDate.Value = value; }
    }
}
