/*
 * Maps an OBPL row to three typed properties, each forwarding its get and set to its
 * TableAdapterField, using the same declaration pattern as the other adapters.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Documents
{
    // filiais da empresa (OBPL)
    public class BusinessPlace : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OBPL";
        }

        public struct FieldsName
        {
            public static readonly String BPLId = "BPLId";
            public static readonly String Disabled = "Disabled";
            public static readonly String State = "State";
        }

        private struct FieldsDescription
        {
            public static readonly String BPLId = "Filial";
            public static readonly String Disabled = "Inativa";
            public static readonly String State = "UF";
        }

        /// <summary>
        /// BPLId is the Int32 field built with the longer constructor and a trailing true; it
        /// carries the same label, Filial, as Document.BPLId.
        /// </summary>
        private readonly TableAdapterField m_BPLId = new TableAdapterField(FieldsName.BPLId, FieldsDescription.BPLId, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_Disabled = new TableAdapterField(FieldsName.Disabled, FieldsDescription.Disabled, 1);
        private readonly TableAdapterField m_State = new TableAdapterField(FieldsName.State, FieldsDescription.State, 3);

        public BusinessPlace() : base(Definition.TableName)
        { }

        public BusinessPlace(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 BPLId { get => m_BPLId.GetInt32(); set => m_BPLId.Value = value; }
        /// <summary>
        /// Disabled is exposed as the raw one-character code rather than as eYesNo, so callers
        /// compare the text themselves.
        /// </summary>
        public String Disabled { get => m_Disabled.GetString(); set => m_Disabled.Value = value; }
        public String State { get => m_State.GetString(); set => m_State.Value = value; }
    }
}
