/*
 * Exposes one item group row as two typed properties over TableAdapter. Each getter reads its
 * TableAdapterField through the typed Get method, and each setter stores into that field's Value.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Itens
{
    // Item groups (OITB)
    public class ItemGroup : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OITB";
        }

        public struct FieldsName
        {
            public static readonly String ItmsGrpCod = "ItmsGrpCod";
            public static readonly String ItmsGrpNam = "ItmsGrpNam";
        }

        /// <summary>
        /// The code is built with DbType.Int32, 11, 0 and a final true. The name uses the shorter
        /// overload, which takes only a number, 20, after a literal label, because this class has
        /// no FieldsDescription struct.
        /// </summary>
        private readonly TableAdapterField m_ItmsGrpCod = new TableAdapterField(FieldsName.ItmsGrpCod, "Código", DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_ItmsGrpNam = new TableAdapterField(FieldsName.ItmsGrpNam, "Grupo de Itens", 20);

        public ItemGroup() : base(Definition.TableName)
        { }

        public ItemGroup(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 ItmsGrpCod { get => m_ItmsGrpCod.GetInt32(); set => m_ItmsGrpCod.Value = value; }
        public String ItmsGrpNam { get => m_ItmsGrpNam.GetString(); set => m_ItmsGrpNam.Value = value; }
    }
}
