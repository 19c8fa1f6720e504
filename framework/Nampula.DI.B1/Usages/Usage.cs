/*
 * Maps OUSG through TableAdapter with an Int32 ID and two text columns, Usage and Descr. The
 * constructors pass the table name to the base, optionally with a database name, and each property
 * wraps one TableAdapterField.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Usages
{
    // utilizações das linhas dos documentos (OUSG)
    public class Usage : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OUSG";
        }

        public struct FieldsName
        {
            public static readonly String ID = "ID";
            public static readonly String Usage = "Usage";
            public static readonly String Descr = "Descr";
        }

        private struct FieldsDescription
        {
            public static readonly String ID = "Código";
            public static readonly String Usage = "Utilização";
            public static readonly String Descr = "Descrição";
        }

        private readonly TableAdapterField m_ID = new TableAdapterField(FieldsName.ID, FieldsDescription.ID, DbType.Int32, 11, 0, true);
        /// <summary>
        /// Usage holds up to 20 characters and Descr up to 100.
        /// </summary>
        private readonly TableAdapterField m_Usage = new TableAdapterField(FieldsName.Usage, FieldsDescription.Usage, 20);
        private readonly TableAdapterField m_Descr = new TableAdapterField(FieldsName.Descr, FieldsDescription.Descr, 100);

        public Usage() : base(Definition.TableName)
        { }

        public Usage(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 ID { get => m_ID.GetInt32(); set => m_ID.Value = value; }
        public String Descr { get => m_Descr.GetString(); set => m_Descr.Value = value; }
        /// <summary>
        /// The property is called UsageName, not Usage, because C# forbids a member with the same
        /// name as its enclosing class. The column name is still Usage through FieldsName.
        /// </summary>
        public String UsageName { get => m_Usage.GetString(); set => m_Usage.Value = value; }
    }
}
