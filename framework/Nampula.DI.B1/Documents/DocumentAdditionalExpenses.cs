/*
 * Maps one row of a document's additional-expenses table, named from the document type's suffix
 * plus "3", to typed properties. Each property reads its value from a private TableAdapterField
 * and writes back into it, so the object holds one row's values at a time. Column names from
 * FieldsName and Portuguese labels from FieldsDescription are paired as each field is built.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Documents
{
    // despesas adicionais de um documento (INV3, ...: sufixo + "3")
    public class DocumentAdditionalExpenses : DocumentTableAdapter
    {
        public struct FieldsName
        {
            public static readonly String DocEntry = "DocEntry";
            public static readonly String LineNum = "LineNum";
            public static readonly String ExpnsCode = "ExpnsCode";
            public static readonly String LineTotal = "LineTotal";
            public static readonly String TaxCode = "TaxCode";
        }

        private struct FieldsDescription
        {
            public static readonly String DocEntry = "Nº Interno";
            public static readonly String LineNum = "Nº da Linha";
            public static readonly String ExpnsCode = "Despesa Adicional";
            public static readonly String LineTotal = "Valor";
            public static readonly String TaxCode = "Código de Imposto";
        }

        /// <summary>
        /// DocEntry and LineNum are the only fields here built with the extra arguments 11, 0 and
        /// true; the other three take just a DbType or a number.
        /// </summary>
        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_LineNum = new TableAdapterField(FieldsName.LineNum, FieldsDescription.LineNum, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_ExpnsCode = new TableAdapterField(FieldsName.ExpnsCode, FieldsDescription.ExpnsCode, DbType.Int32);
        private readonly TableAdapterField m_LineTotal = new TableAdapterField(FieldsName.LineTotal, FieldsDescription.LineTotal, DbType.Decimal);
        private readonly TableAdapterField m_TaxCode = new TableAdapterField(FieldsName.TaxCode, FieldsDescription.TaxCode, 8);

        public DocumentAdditionalExpenses() : base("INV3")
        { }

        /// <summary>
        /// The base class builds the name as suffix plus "3": a purchase-invoice type gives "PCH3",
        /// and a type missing from the suffix map gives just "3".
        /// </summary>
        public DocumentAdditionalExpenses(string pDBName, eDocumentObjectType pObjType) : base(pDBName, pObjType, "3")
        { }

        public Int32 DocEntry { get => m_DocEntry.GetInt32(); set => m_DocEntry.Value = value; }
        public Int32 LineNum { get => m_LineNum.GetInt32(); set => m_LineNum.Value = value; }
        public Int32 ExpnsCode { get => m_ExpnsCode.GetInt32(); set => m_ExpnsCode.Value = value; }
        public Decimal LineTotal { get => m_LineTotal.GetDecimal(); set => m_LineTotal.Value = value; }
        public String TaxCode { get => m_TaxCode.GetString(); set => m_TaxCode.Value = value; }
    }
}
