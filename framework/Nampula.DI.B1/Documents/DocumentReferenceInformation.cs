/*
 * Maps one row of the referenced-documents table, named from the document type's suffix plus "21",
 * to typed properties backed by private TableAdapterField objects. A reference either points to a
 * document identified by RefDocEntr and RefObjType, or is entered by hand with its number, access
 * key and issuer data. RefType reads and writes the two-character LinkRefTyp column rather than a
 * field of its own.
 */
using System;
using System.Data;
using Nampula.DI.B1.Helpers;

namespace Nampula.DI.B1.Documents
{
    // documentos referenciados por um documento (INV21, ...: sufixo + "21")
    public class DocumentReferenceInformation : DocumentTableAdapter
    {
        public struct FieldsName
        {
            public static readonly String DocEntry = "DocEntry";
            public static readonly String LineNum = "LineNum";
            public static readonly String RefDocEntr = "RefDocEntr";
            public static readonly String RefDocNum = "RefDocNum";
            public static readonly String RefObjType = "RefObjType";
            public static readonly String LinkRefTyp = "LinkRefTyp";
            public static readonly String AccessKey = "AccessKey";
            public static readonly String IssuerCNPJ = "IssuerCNPJ";
            public static readonly String IssuerCode = "IssuerCode";
        }

        private struct FieldsDescription
        {
            public static readonly String DocEntry = "Nº Interno";
            public static readonly String LineNum = "Nº da Linha";
            public static readonly String RefDocEntr = "Nº Interno do Documento Referenciado";
            public static readonly String RefDocNum = "Nº do Documento Referenciado";
            public static readonly String RefObjType = "Tipo do Documento Referenciado";
            public static readonly String LinkRefTyp = "Tipo de Referência";
            public static readonly String AccessKey = "Chave de Acesso";
            public static readonly String IssuerCNPJ = "CNPJ do Emitente";
            public static readonly String IssuerCode = "UF do Emitente";
        }

        /// <summary>
        /// DocEntry and LineNum again are the only fields built with the extra arguments 11, 0 and
        /// true.
        /// </summary>
        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_LineNum = new TableAdapterField(FieldsName.LineNum, FieldsDescription.LineNum, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_RefDocEntr = new TableAdapterField(FieldsName.RefDocEntr, FieldsDescription.RefDocEntr, DbType.Int32);
        private readonly TableAdapterField m_RefDocNum = new TableAdapterField(FieldsName.RefDocNum, FieldsDescription.RefDocNum, DbType.Int32);
        /// <summary>
        /// Unlike the ObjType columns of the expense and down-payment adapters, RefObjType is
        /// declared as Int32 and stored as a number, not as text.
        /// </summary>
        private readonly TableAdapterField m_RefObjType = new TableAdapterField(FieldsName.RefObjType, FieldsDescription.RefObjType, DbType.Int32);
        /// <summary>
        /// These text fields take a number in place of a DbType and are read back with GetString.
        /// </summary>
        private readonly TableAdapterField m_LinkRefTyp = new TableAdapterField(FieldsName.LinkRefTyp, FieldsDescription.LinkRefTyp, 2);
        private readonly TableAdapterField m_AccessKey = new TableAdapterField(FieldsName.AccessKey, FieldsDescription.AccessKey, 44);
        private readonly TableAdapterField m_IssuerCNPJ = new TableAdapterField(FieldsName.IssuerCNPJ, FieldsDescription.IssuerCNPJ, 14);
        private readonly TableAdapterField m_IssuerCode = new TableAdapterField(FieldsName.IssuerCode, FieldsDescription.IssuerCode, 2);

        public DocumentReferenceInformation() : base("INV21")
        { }

        /// <summary>
        /// The base class prepends the type's suffix, so a purchase-invoice type gives "PCH21".
        /// </summary>
        public DocumentReferenceInformation(string pDBName, eDocumentObjectType pObjType) : base(pDBName, pObjType, "21")
        { }

        // rtEntry: um documento da empresa (RefDocEntr); rtManually: digitado à mão (RefDocNum, AccessKey)
        public eRefType RefType { get => LinkRefTyp == "01" ? eRefType.rtManually : eRefType.rtEntry; set => LinkRefTyp = value == eRefType.rtManually ? "01" : "00"; }

        public Int32 DocEntry { get => m_DocEntry.GetInt32(); set => m_DocEntry.Value = value; }
        public Int32 LineNum { get => m_LineNum.GetInt32(); set => m_LineNum.Value = value; }
        public Int32 RefDocEntr { get => m_RefDocEntr.GetInt32(); set => m_RefDocEntr.Value = value; }
        public Int32 RefDocNum { get => m_RefDocNum.GetInt32(); set => m_RefDocNum.Value = value; }
        /// <summary>
        /// Stored as (Int32)value; the getter casts back without checking that the number is a
        /// member.
        /// </summary>
        public eDocumentObjectType RefObjType { get => (eDocumentObjectType)m_RefObjType.GetInt32(); set => m_RefObjType.Value = (Int32)value; }
        /// <summary>
        /// Only the exact text "01" reads as rtManually through RefType. Any other content,
        /// including empty text, reads as rtEntry, and setting RefType writes only "01" or "00".
        /// </summary>
        public String LinkRefTyp { get => m_LinkRefTyp.GetString(); set => m_LinkRefTyp.Value = value; }
        /// <summary>
        /// AccessKey, IssuerCNPJ and IssuerCode pass through as text with no format checks in this
        /// class.
        /// </summary>
        public String AccessKey { get => m_AccessKey.GetString(); set => m_AccessKey.Value = value; }
        public String IssuerCNPJ { get => m_IssuerCNPJ.GetString(); set => m_IssuerCNPJ.Value = value; }
        public String IssuerCode { get => m_IssuerCode.GetString(); set => m_IssuerCode.Value = value; }
    }
}
