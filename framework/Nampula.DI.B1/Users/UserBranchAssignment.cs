/*
 * Maps USR6 through TableAdapter with two typed columns, the user code string and the Int32 BPLId.
 * Each property reads and writes its own TableAdapterField, and the second constructor passes a
 * database name to the base.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Users
{
    // filiais em que um usuário pode trabalhar (USR6)
    public class UserBranchAssignment : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "USR6";
        }

        public struct FieldsName
        {
            public static readonly String UserCode = "UserCode";
            public static readonly String BPLId = "BPLId";
        }

        private struct FieldsDescription
        {
            public static readonly String UserCode = "Usuário";
            public static readonly String BPLId = "Filial";
        }

        private readonly TableAdapterField m_UserCode = new TableAdapterField(FieldsName.UserCode, FieldsDescription.UserCode, DbType.String, 25, 0, true);
        /// <summary>
        /// Both fields carry the trailing true, whereas single-code adapters such as SalesPerson
        /// have only one field. UserCode allows 25 characters.
        /// </summary>
        private readonly TableAdapterField m_BPLId = new TableAdapterField(FieldsName.BPLId, FieldsDescription.BPLId, DbType.Int32, 11, 0, true);

        public UserBranchAssignment() : base(Definition.TableName)
        { }

        public UserBranchAssignment(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public String UserCode { get => m_UserCode.GetString(); set => m_UserCode.Value = value; }
        public Int32 BPLId { get => m_BPLId.GetInt32(); set => m_BPLId.Value = value; }
    }
}
