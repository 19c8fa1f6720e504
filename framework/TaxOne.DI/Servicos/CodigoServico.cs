/*
 * Stores, per entity and municipality (CountyId), the service code, activity code and description
 * that go with an item code. Each property reads its TableAdapterField through the typed getter
 * and writes by assigning Value; the FieldsName strings are the column names and can be used as
 * filter keys.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.Servicos
{
    public class CodigoServico : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "CodigoServico";
        }

        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String EntidadeId = "EntidadeId";
            public static readonly String CountyId = "CountyId";
            public static readonly String ItemCode = "ItemCode";
            public static readonly String NumeroCodigoServico = "NumeroCodigoServico";
            public static readonly String NumeroCodigoAtividade = "NumeroCodigoAtividade";
            public static readonly String DescricaoServico = "DescricaoServico";
        }

        /// <summary>
        /// Id is the only field built with the extra size and flag arguments.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_EntidadeId = new TableAdapterField(FieldsName.EntidadeId, "Entidade", DbType.Int32);
        /// <summary>
        /// EntidadeId and CountyId are integer keys; ItemCode is text of up to 50 characters.
        /// </summary>
        private TableAdapterField m_CountyId = new TableAdapterField(FieldsName.CountyId, "Município", DbType.Int32);
        private TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, "Item", 50);
        /// <summary>
        /// Both codes are text of up to 20 characters, so separators and leading zeros in them are
        /// kept as entered.
        /// </summary>
        private TableAdapterField m_NumeroCodigoServico = new TableAdapterField(FieldsName.NumeroCodigoServico, "Código do Serviço", 20);
        private TableAdapterField m_NumeroCodigoAtividade = new TableAdapterField(FieldsName.NumeroCodigoAtividade, "Código da Atividade", 20);
        /// <summary>
        /// The description allows up to 254 characters.
        /// </summary>
        private TableAdapterField m_DescricaoServico = new TableAdapterField(FieldsName.DescricaoServico, "Descrição do Serviço", 254);

        /// <summary>
        /// Only the table name is passed; no initial rows are declared.
        /// </summary>
        public CodigoServico() : base(Definition.TableName, false)
        {
        }

        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public Int32 EntidadeId { get => m_EntidadeId.GetInt32(); set => m_EntidadeId.Value = value; }
        public Int32 CountyId { get => m_CountyId.GetInt32(); set => m_CountyId.Value = value; }
        public String ItemCode { get => m_ItemCode.GetString(); set => m_ItemCode.Value = value; }
        public String NumeroCodigoServico { get => m_NumeroCodigoServico.GetString(); set => m_NumeroCodigoServico.Value = value; }
        public String NumeroCodigoAtividade { get => m_NumeroCodigoAtividade.GetString(); set => m_NumeroCodigoAtividade.Value = value; }
        public String DescricaoServico { get => m_DescricaoServico.GetString(); set => m_DescricaoServico.Value = value; }
    }
}
