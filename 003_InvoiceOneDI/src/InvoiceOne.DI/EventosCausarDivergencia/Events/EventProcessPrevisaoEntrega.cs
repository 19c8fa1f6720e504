using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Events
{
    /// <summary>
    /// Classe Mapeadora da tabela EventProcessPrevisaoEntrega
    /// </summary>
    public class EventProcessPrevisaoEntrega : TableAdapter
    {
        #region Definição da Tabela

        /// <summary>
        /// Informação da definição da tabela
        /// </summary>
        public struct Definition
        {
            /// <summary>
            /// Nome da tabela
            /// </summary>
            public static readonly string TableName = "EventProcessPrevisaoEntrega";
        }

        /// <summary>
        /// Nomes dos campos da tabela
        /// </summary>
        public struct FieldsName
        {
            /// <summary>
            /// Campo Id
            /// </summary>
            public static readonly string Id = "Id";
            /// <summary>
            /// Campo EventId
            /// </summary>
            public static readonly string EventId = "EventId";
            /// <summary>
            /// Campo BatchId
            /// </summary>
            public static readonly string BatchId = "BatchId";
            /// <summary>
            /// Campo DPrevEntrega
            /// </summary>
            public static readonly string DPrevEntrega = "DPrevEntrega";
        }

        /// <summary>
        /// Descrições dos campos da tabela
        /// </summary>
        public struct FieldsDescription
        {
            /// <summary>
            /// Descrição do campo Id
            /// </summary>
            public static readonly string Id = "Código";
            /// <summary>
            /// Descrição do campo EventId
            /// </summary>
            public static readonly string EventId = "Código Evento";
            /// <summary>
            /// Descrição do campo BatchId
            /// </summary>
            public static readonly string BatchId = "BatchId";
            /// <summary>
            /// Descrição do campo DPrevEntrega
            /// </summary>
            public static readonly string DPrevEntrega = "Data previsão entrega";
        }

        /// <summary>
        /// Construtor principal da classe
        /// </summary>
        public EventProcessPrevisaoEntrega() : base(Definition.TableName, false) { }

        #endregion

        #region Campos da Tabela

        private readonly TableAdapterField m_Id = new TableAdapterField(
            FieldsName.Id,
            FieldsDescription.Id,
            DbType.Int64, 11, 0,
            true, true);

        private readonly TableAdapterField m_EventId = new TableAdapterField(
            FieldsName.EventId,
            FieldsDescription.EventId,
            DbType.Int32);

        private readonly TableAdapterField m_BatchId = new TableAdapterField(
            FieldsName.BatchId,
            FieldsDescription.BatchId,
            DbType.Int64);

        private readonly TableAdapterField m_DPrevEntrega = new TableAdapterField(
            FieldsName.DPrevEntrega,
            FieldsDescription.DPrevEntrega,
            DbType.DateTime);

        #endregion

        #region Abstração de Propriedades
        /// <summary>
        /// Id
        /// </summary>
        public Int64 Id
        {
            get { return m_Id.GetInt64(); }
            set { m_Id.Value = value; }
        }

        /// <summary>
        /// EventId
        /// </summary>
        public int EventId
        {
            get { return m_EventId.GetInt32(); }
            set { m_EventId.Value = value; }
        }

        /// <summary>
        /// BatchId
        /// </summary>
        public long BatchId
        {
            get { return m_BatchId.GetInt64(); }
            set { m_BatchId.Value = value; }
        }

        /// <summary>
        /// Data previsão entrega
        /// </summary>
        public DateTime DPrevEntrega
        {
            get { return m_DPrevEntrega.GetDateTime(); }
            set { m_DPrevEntrega.Value = value; }
        }
        #endregion
    }
}
