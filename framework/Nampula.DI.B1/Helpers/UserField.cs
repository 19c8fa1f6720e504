/*
 * Maps rows of the user-field definition table to typed properties, so a column's alias, caption
 * and subtype can be read back. The consumer shown is B1Helper.GetUserField, which queries through
 * GetAll on TableID and AliasID and throws when no row matches. Each property converts through its
 * TableAdapterField getter and writes by assigning Value.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Helpers
{
    // user field definitions (CUFD)
    public class UserField : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "CUFD";
        }

        public struct FieldsName
        {
            public static readonly String TableID = "TableID";
            public static readonly String FieldID = "FieldID";
            public static readonly String AliasID = "AliasID";
            public static readonly String Descr = "Descr";
            public static readonly String EditType = "EditType";
        }

        private struct FieldsDescription
        {
            public static readonly String TableID = "Tabela";
            public static readonly String FieldID = "Código";
            public static readonly String AliasID = "Nome";
            public static readonly String Descr = "Descrição";
            public static readonly String EditType = "Subtipo";
        }

        /// <summary>
        /// TableID and FieldID are the two fields built with the trailing true argument. AliasID,
        /// the column GetUserField searches, is not among them.
        /// </summary>
        private readonly TableAdapterField m_TableID = new TableAdapterField(FieldsName.TableID, FieldsDescription.TableID, DbType.String, 20, 0, true);
        private readonly TableAdapterField m_FieldID = new TableAdapterField(FieldsName.FieldID, FieldsDescription.FieldID, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_AliasID = new TableAdapterField(FieldsName.AliasID, FieldsDescription.AliasID, 50);
        private readonly TableAdapterField m_Descr = new TableAdapterField(FieldsName.Descr, FieldsDescription.Descr, 100);
        /// <summary>
        /// EditType is exposed as a raw string, with no enum conversion.
        /// </summary>
        private readonly TableAdapterField m_EditType = new TableAdapterField(FieldsName.EditType, FieldsDescription.EditType, 1);

        public UserField() : base(Definition.TableName)
        { }

        public UserField(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public String TableID { get => m_TableID.GetString(); set => m_TableID.Value = value; }
        public Int32 FieldID { get => m_FieldID.GetInt32(); set => m_FieldID.Value = value; }
        public String AliasID { get => m_AliasID.GetString(); set => m_AliasID.Value = value; }
        public String Descr { get => m_Descr.GetString(); set => m_Descr.Value = value; }
        public String EditType { get => m_EditType.GetString(); set => m_EditType.Value = value; }
    }
}
