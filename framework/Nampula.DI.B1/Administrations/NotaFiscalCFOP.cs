/*
 * Maps OCFP onto a TableAdapter, pairing an Int32 AbsEntry with the text CFOP code and its
 * description. The properties read and write the fields directly, and the base receives the table
 * name from Definition.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Administrations
{
    // CFOP codes (OCFP)
    public class NotaFiscalCFOP : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OCFP";
        }

        public struct FieldsName
        {
            public static readonly String AbsEntry = "AbsEntry";
            public static readonly String Code = "Code";
            public static readonly String Descrip = "Descrip";
        }

        private struct FieldsDescription
        {
            public static readonly String AbsEntry = "Código Interno";
            public static readonly String Code = "CFOP";
            public static readonly String Descrip = "Descrição";
        }

        /// <summary>
        /// AbsEntry, not the CFOP Code, is the field given the extended form (11, 0, true).
        /// </summary>
        private readonly TableAdapterField m_AbsEntry = new TableAdapterField(FieldsName.AbsEntry, FieldsDescription.AbsEntry, DbType.Int32, 11, 0, true);
        /// <summary>
        /// The CFOP value itself is built with the number 6 and read back with GetString, so it is
        /// text, not a number.
        /// </summary>
        private readonly TableAdapterField m_Code = new TableAdapterField(FieldsName.Code, FieldsDescription.Code, 6);
        private readonly TableAdapterField m_Descrip = new TableAdapterField(FieldsName.Descrip, FieldsDescription.Descrip, 254);

        public NotaFiscalCFOP() : base(Definition.TableName)
        { }

        public NotaFiscalCFOP(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 AbsEntry { get => m_AbsEntry.GetInt32(); set => m_AbsEntry.Value = value; }
        public String Code { get => m_Code.GetString(); set => m_Code.Value = value; }
        public String Descrip { get => m_Descrip.GetString(); set => m_Descrip.Value = value; }
    }
}
