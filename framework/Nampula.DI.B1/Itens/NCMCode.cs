/*
 * Describes the ONCM table to the TableAdapter base: the constructors pass it the table name, and
 * three TableAdapterField instances hold the AbsEntry, NcmCode and Descrip columns. Each public
 * property reads and writes its value through the matching field.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Itens
{
    // NCM codes (ONCM)
    public class NCMCode : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "ONCM";
        }

        public struct FieldsName
        {
            public static readonly String AbsEntry = "AbsEntry";
            public static readonly String NcmCode = "NcmCode";
            public static readonly String Descrip = "Descrip";
        }

        /// <summary>
        /// Each description holds the same string as its column name in FieldsName.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly String AbsEntry = "AbsEntry";
            public static readonly String NcmCode = "NcmCode";
            public static readonly String Descrip = "Descrip";
        }

        /// <summary>
        /// AbsEntry is the only field given an explicit DbType.Int32; NcmCode and Descrip pass only
        /// a length, 20 and 254.
        /// </summary>
        private readonly TableAdapterField m_AbsEntry = new TableAdapterField(FieldsName.AbsEntry, FieldsDescription.AbsEntry, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_NcmCode = new TableAdapterField(FieldsName.NcmCode, FieldsDescription.NcmCode, 20);
        private readonly TableAdapterField m_Descrip = new TableAdapterField(FieldsName.Descrip, FieldsDescription.Descrip, 254);

        public NCMCode() : base(Definition.TableName)
        { }

        /// <summary>
        /// Passes the database name ahead of the table name to the base constructor.
        /// </summary>
        public NCMCode(string pDBName) : base(pDBName, Definition.TableName)
        { }

        /// <summary>
        /// Getters convert through GetInt32 or GetString, while setters assign the value to the
        /// field unchanged.
        /// </summary>
        public Int32 AbsEntry { get => m_AbsEntry.GetInt32(); set => m_AbsEntry.Value = value; }
        public String NcmCode { get => m_NcmCode.GetString(); set => m_NcmCode.Value = value; }
        public String Descrip { get => m_Descrip.GetString(); set => m_Descrip.Value = value; }
    }
}
