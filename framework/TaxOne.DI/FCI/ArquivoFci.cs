/*
 * Maps one row of the ArquivoFci table onto a TableAdapter. The nested structs give the table and
 * column names, and each private TableAdapterField holds one column's value. Each public property
 * reads and writes through its field, so the entity keeps no state of its own beyond those fields.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.FCI
{
    public class ArquivoFci : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "ArquivoFci";
        }

        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String EntidadeId = "EntidadeId";
            public static readonly String DataCriacao = "DataCriacao";
        }

        /// <summary>
        /// Only Id passes the extra 11, 0, true, true arguments; the other columns give just a
        /// name, a label and a DbType.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_EntidadeId = new TableAdapterField(FieldsName.EntidadeId, "Entidade", DbType.Int32);
        private TableAdapterField m_DataCriacao = new TableAdapterField(FieldsName.DataCriacao, "Data de Criação", DbType.DateTime);

        public ArquivoFci() : base(Definition.TableName, false)
        {
        }

        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public Int32 EntidadeId { get => m_EntidadeId.GetInt32(); set => m_EntidadeId.Value = value; }
        public DateTime DataCriacao { get => m_DataCriacao.GetDateTime(); set => m_DataCriacao.Value = value; }
    }
}
