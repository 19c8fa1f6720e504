/*
 * Maps rows recording down payments drawn against a document: which down payment (BaseAbs and its
 * object type), the amount taken, and a one-character flag saying whether its balance was used up.
 * Rows are keyed by the document's DocEntry and LineNum. The properties follow the same
 * field-backed accessor pattern as the other document tables.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Documents
{
    // detalhes dos adiantamentos baixados por um documento (INV11, ...: sufixo + "11")
    public class DrawnDpmDetailDocuments : DocumentTableAdapter
    {
        public struct FieldsName
        {
            public static readonly String DocEntry = "DocEntry";
            public static readonly String LineNum = "LineNum";
            public static readonly String BaseAbs = "BaseAbs";
            public static readonly String BaseType = "BaseType";
            public static readonly String LineTotal = "LineTotal";
            public static readonly String IsAllDrawn = "IsAllDrawn";
        }

        private struct FieldsDescription
        {
            public static readonly String DocEntry = "Nº Interno";
            public static readonly String LineNum = "Nº da Linha";
            public static readonly String BaseAbs = "Adiantamento";
            public static readonly String BaseType = "Tipo do Adiantamento";
            public static readonly String LineTotal = "Valor";
            public static readonly String IsAllDrawn = "Saldo Utilizado";
        }

        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_LineNum = new TableAdapterField(FieldsName.LineNum, FieldsDescription.LineNum, DbType.Int32, 11, 0, true);
        /// <summary>
        /// Key of the down payment document that was drawn.
        /// </summary>
        private readonly TableAdapterField m_BaseAbs = new TableAdapterField(FieldsName.BaseAbs, FieldsDescription.BaseAbs, DbType.Int32);
        /// <summary>
        /// Stored as a plain integer. The BaseType property casts it to eDocumentObjectType, and
        /// because C# enum casts are unchecked, any stored number comes back, even one with no
        /// named member.
        /// </summary>
        private readonly TableAdapterField m_BaseType = new TableAdapterField(FieldsName.BaseType, FieldsDescription.BaseType, DbType.Int32);
        private readonly TableAdapterField m_LineTotal = new TableAdapterField(FieldsName.LineTotal, FieldsDescription.LineTotal, DbType.Decimal);
        /// <summary>
        /// Single character kept as raw text, unlike Line's yes/no flags, which convert through
        /// ToYesNo.
        /// </summary>
        private readonly TableAdapterField m_IsAllDrawn = new TableAdapterField(FieldsName.IsAllDrawn, FieldsDescription.IsAllDrawn, 1);

        public DrawnDpmDetailDocuments() : base("INV11")
        { }

        public DrawnDpmDetailDocuments(string pDBName, eDocumentObjectType pObjType) : base(pDBName, pObjType, "11")
        { }

        public Int32 DocEntry { get => m_DocEntry.GetInt32(); set => m_DocEntry.Value = value; }
        public Int32 LineNum { get => m_LineNum.GetInt32(); set => m_LineNum.Value = value; }
        public Int32 BaseAbs { get => m_BaseAbs.GetInt32(); set => m_BaseAbs.Value = value; }
        /// <summary>
        /// The setter writes the enum's underlying integer, so the field holds numbers, not names.
        /// </summary>
        public eDocumentObjectType BaseType { get => (eDocumentObjectType)m_BaseType.GetInt32(); set => m_BaseType.Value = (Int32)value; }
        public Decimal LineTotal { get => m_LineTotal.GetDecimal(); set => m_LineTotal.Value = value; }
        /// <summary>
        /// Returned exactly as stored; no conversion to a yes/no enum happens here.
        /// </summary>
        public String IsAllDrawn { get => m_IsAllDrawn.GetString(); set => m_IsAllDrawn.Value = value; }
    }
}
