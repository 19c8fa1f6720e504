/*
 * Maps one withholding-tax row of a document: the tax code, rate, taxable and withheld amounts, a
 * one-character category, and the document line the row belongs to. Line.FillDetails loads these
 * rows by matching AbsEntry to the line's DocEntry and Doc1LineNo to the line's LineNum. Those two
 * fields, not this table's LineNum, tie a row to its line. Category is exposed twice: as raw text,
 * and as WTCategoryEnum through WTCategory's converters.
 */
using System;
using System.Data;
using Nampula.DI.B1.PaymentMethods;

namespace Nampula.DI.B1.Documents
{
    // impostos retidos de um documento (INV5, ...: sufixo + "5")
    public class DocumentWithholdingTax : DocumentTableAdapter
    {
        /// <summary>
        /// Public because Line.FillDetails names AbsEntry and Doc1LineNo from here as its filter
        /// columns.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String AbsEntry = "AbsEntry";
            public static readonly String LineNum = "LineNum";
            public static readonly String WTCode = "WTCode";
            public static readonly String Rate = "Rate";
            public static readonly String TaxbleAmnt = "TaxbleAmnt";
            public static readonly String WTAmnt = "WTAmnt";
            public static readonly String Category = "Category";
            public static readonly String Doc1LineNo = "Doc1LineNo";
        }

        private struct FieldsDescription
        {
            public static readonly String AbsEntry = "Nº Interno";
            public static readonly String LineNum = "Nº da Linha";
            public static readonly String WTCode = "Código do Imposto Retido";
            public static readonly String Rate = "Alíquota";
            public static readonly String TaxbleAmnt = "Valor Tributável";
            public static readonly String WTAmnt = "Valor Retido";
            public static readonly String Category = "Categoria";
            public static readonly String Doc1LineNo = "Linha do Documento";
        }

        /// <summary>
        /// Holds the parent document's key in a column named AbsEntry, where the other document
        /// tables here use DocEntry.
        /// </summary>
        private readonly TableAdapterField m_AbsEntry = new TableAdapterField(FieldsName.AbsEntry, FieldsDescription.AbsEntry, DbType.Int32, 11, 0, true);
        /// <summary>
        /// Row number within this table, separate from Doc1LineNo, which names the document line
        /// the tax applies to.
        /// </summary>
        private readonly TableAdapterField m_LineNum = new TableAdapterField(FieldsName.LineNum, FieldsDescription.LineNum, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_WTCode = new TableAdapterField(FieldsName.WTCode, FieldsDescription.WTCode, 4);
        private readonly TableAdapterField m_Rate = new TableAdapterField(FieldsName.Rate, FieldsDescription.Rate, DbType.Decimal);
        private readonly TableAdapterField m_TaxbleAmnt = new TableAdapterField(FieldsName.TaxbleAmnt, FieldsDescription.TaxbleAmnt, DbType.Decimal);
        private readonly TableAdapterField m_WTAmnt = new TableAdapterField(FieldsName.WTAmnt, FieldsDescription.WTAmnt, DbType.Decimal);
        private readonly TableAdapterField m_Category = new TableAdapterField(FieldsName.Category, FieldsDescription.Category, 1);
        /// <summary>
        /// The document line number that Line.FillDetails matches against the line's LineNum.
        /// </summary>
        private readonly TableAdapterField m_Doc1LineNo = new TableAdapterField(FieldsName.Doc1LineNo, FieldsDescription.Doc1LineNo, DbType.Int32);

        public DocumentWithholdingTax() : base("INV5")
        { }

        /// <summary>
        /// Same constructor pattern as the sibling tables, with the suffix "5".
        /// </summary>
        public DocumentWithholdingTax(string pDBName, eDocumentObjectType pObjType) : base(pDBName, pObjType, "5")
        { }

        /// <summary>
        /// Goes through the Category property, so both views share m_Category. Setting the enum
        /// stores WTCategory.ToCatString's text, and reading converts whatever text is stored via
        /// WTCategory.ToCategory.
        /// </summary>
        public WTCategoryEnum CategoryEnum { get => WTCategory.ToCategory(Category); set => Category = WTCategory.ToCatString(value); }

        public Int32 AbsEntry { get => m_AbsEntry.GetInt32(); set => m_AbsEntry.Value = value; }
        public Int32 LineNum { get => m_LineNum.GetInt32(); set => m_LineNum.Value = value; }
        public String WTCode { get => m_WTCode.GetString(); set => m_WTCode.Value = value; }
        public Decimal Rate { get => m_Rate.GetDecimal(); set => m_Rate.Value = value; }
        public Decimal TaxbleAmnt { get => m_TaxbleAmnt.GetDecimal(); set => m_TaxbleAmnt.Value = value; }
        public Decimal WTAmnt { get => m_WTAmnt.GetDecimal(); set => m_WTAmnt.Value = value; }
        public String Category { get => m_Category.GetString(); set => m_Category.Value = value; }
        public Int32 Doc1LineNo { get => m_Doc1LineNo.GetInt32(); set => m_Doc1LineNo.Value = value; }
    }
}
