/*
 * Maps OCNA onto a TableAdapter with two fields, an Int32 AbsId and a text Descrip, each exposed
 * through a pass-through property. The table name from Definition is given to the base in both
 * constructors.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Administrations
{
    // CNAE codes (OCNA)
    public class CNAE : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OCNA";
        }

        public struct FieldsName
        {
            public static readonly String AbsId = "AbsId";
            public static readonly String Descrip = "Descrip";
        }

        private struct FieldsDescription
        {
            public static readonly String AbsId = "Código Interno";
            public static readonly String Descrip = "Descrição";
        }

        /// <summary>
        /// AbsId alone uses the extended form (DbType.Int32, 11, 0, true); no separate code column
        /// is mapped here.
        /// </summary>
        private readonly TableAdapterField m_AbsId = new TableAdapterField(FieldsName.AbsId, FieldsDescription.AbsId, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_Descrip = new TableAdapterField(FieldsName.Descrip, FieldsDescription.Descrip, 254);

        public CNAE() : base(Definition.TableName)
        { }

        public CNAE(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 AbsId { get => m_AbsId.GetInt32(); set => m_AbsId.Value = value; }
        public String Descrip { get => m_Descrip.GetString(); set => m_Descrip.Value = value; }
    }
}
