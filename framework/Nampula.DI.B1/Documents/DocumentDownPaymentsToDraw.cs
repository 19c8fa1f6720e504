/*
 * Maps one row of the table, built from the document type's suffix plus "9", that records how much
 * of a down payment a document draws. The values live in private TableAdapterField objects behind
 * typed properties, and DocEntry has no field of its own.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Documents
{
    // adiantamentos baixados por um documento (INV9, ...: sufixo + "9"); DocEntry é o do adiantamento (BaseAbs)
    public class DocumentDownPaymentsToDraw : DocumentTableAdapter
    {
        public struct FieldsName
        {
            public static readonly String BaseAbs = "BaseAbs";
            public static readonly String BaseDocNum = "BaseDocNum";
            public static readonly String ObjType = "ObjType";
            public static readonly String DrawnSum = "DrawnSum";
        }

        private struct FieldsDescription
        {
            public static readonly String BaseAbs = "Adiantamento";
            public static readonly String BaseDocNum = "Nº do Adiantamento";
            public static readonly String ObjType = "Tipo de Objeto";
            public static readonly String DrawnSum = "Valor Utilizado";
        }

        private readonly TableAdapterField m_BaseAbs = new TableAdapterField(FieldsName.BaseAbs, FieldsDescription.BaseAbs, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_BaseDocNum = new TableAdapterField(FieldsName.BaseDocNum, FieldsDescription.BaseDocNum, DbType.Int32);
        private readonly TableAdapterField m_ObjType = new TableAdapterField(FieldsName.ObjType, FieldsDescription.ObjType, 20);
        private readonly TableAdapterField m_DrawnSum = new TableAdapterField(FieldsName.DrawnSum, FieldsDescription.DrawnSum, DbType.Decimal);

        public DocumentDownPaymentsToDraw() : base("INV9")
        { }

        public DocumentDownPaymentsToDraw(string pDBName, eDocumentObjectType pObjType) : base(pDBName, pObjType, "9")
        { }

        /// <summary>
        /// Getter and setter both go through BaseAbs, so code that addresses any adapter by
        /// DocEntry reads and writes the BaseAbs column here.
        /// </summary>
        public Int32 DocEntry { get => BaseAbs; set => BaseAbs = value; }

        public Int32 BaseAbs { get => m_BaseAbs.GetInt32(); set => m_BaseAbs.Value = value; }
        public Int32 BaseDocNum { get => m_BaseDocNum.GetInt32(); set => m_BaseDocNum.Value = value; }
        /// <summary>
        /// ObjType is kept as text: setting a type whose number is 17 stores "17". The getter reads
        /// it back with GetInt32 and casts without checking that the number names an enum member.
        /// </summary>
        public eDocumentObjectType ObjType { get => (eDocumentObjectType)m_ObjType.GetInt32(); set => m_ObjType.Value = ((Int32)value).ToString(); }
        public Decimal DrawnSum { get => m_DrawnSum.GetDecimal(); set => m_DrawnSum.Value = value; }
    }
}
