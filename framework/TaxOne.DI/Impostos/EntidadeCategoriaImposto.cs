/*
 * Stores, per row, an entity Id, a tax type number and a tax category Id as Int32 columns, with
 * TipoImpostoEnum as a typed view over TipoImpostoId.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.Impostos
{
    public class EntidadeCategoriaImposto : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "EntidadeCategoriaImposto";
        }

        public struct FieldsName
        {
            public static readonly String ID = "ID";
            public static readonly String EntidadeId = "EntidadeId";
            public static readonly String TipoImpostoId = "TipoImpostoId";
            public static readonly String CategoriaImpostoId = "CategoriaImpostoId";
        }

        private TableAdapterField m_ID = new TableAdapterField(FieldsName.ID, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_EntidadeId = new TableAdapterField(FieldsName.EntidadeId, "Entidade", DbType.Int32);
        private TableAdapterField m_TipoImpostoId = new TableAdapterField(FieldsName.TipoImpostoId, "Tipo de Imposto", DbType.Int32);
        private TableAdapterField m_CategoriaImpostoId = new TableAdapterField(FieldsName.CategoriaImpostoId, "Categoria de Imposto", DbType.Int32);

        public EntidadeCategoriaImposto() : base(Definition.TableName, false)
        {
        }

        /// <summary>
        /// The enum property has no storage of its own: the getter casts TipoImpostoId and the
        /// setter writes back through it, so both always agree. The cast is unchecked, so an unset
        /// 0 or a stored 35 comes back as an enum value with no named member rather than as an
        /// error.
        /// </summary>
        public TipoImpostoEnum TipoImpostoEnum
        {
            get { return (TipoImpostoEnum)TipoImpostoId; }
            set { TipoImpostoId = (int)value; }
        }

        public Int32 ID { get => m_ID.GetInt32(); set => m_ID.Value = value; }
        public Int32 EntidadeId { get => m_EntidadeId.GetInt32(); set => m_EntidadeId.Value = value; }
        public Int32 TipoImpostoId { get => m_TipoImpostoId.GetInt32(); set => m_TipoImpostoId.Value = value; }
        public Int32 CategoriaImpostoId { get => m_CategoriaImpostoId.GetInt32(); set => m_CategoriaImpostoId.Value = value; }
    }
}
