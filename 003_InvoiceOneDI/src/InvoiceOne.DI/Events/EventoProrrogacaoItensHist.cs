/*
 * Holds one row of the EventoProrrogacaoItensHist table as typed properties over TableAdapter.
 * Each column has a private TableAdapterField built from a name in FieldsName and a label in
 * FieldsDescription. Its property reads through a typed getter and writes Value. Beyond the
 * IdProrrogacao, DocEntry and EventId columns, a row keeps an item code, a description, an item
 * number and three integer codes. It also has a 275-sized text column, JustStaOutra, and an
 * inclusion date. The class has no binary columns and no methods beyond its constructors and
 * properties.
 */
using Nampula.DI;
using System;

namespace InvoiceOne.DI.Events
{
    public class EventoProrrogacaoItensHist : TableAdapter
    {
        /// <summary>
        /// Only Id uses the longer constructor with 11, 0 and two true flags; every other column is
        /// a plain typed field or a sized text field.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_IdProrrogacao = new TableAdapterField(FieldsName.IdProrrogacao, FieldsDescription.IdProrrogacao, System.Data.DbType.Int32);
        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, System.Data.DbType.Int32);
        private readonly TableAdapterField m_EventId = new TableAdapterField(FieldsName.EventId, FieldsDescription.EventId, System.Data.DbType.Int32);
        /// <summary>
        /// For string columns the integer after the label is the size: 50 for ItemCode, 100 for
        /// Descricao and 275 for JustStaOutra.
        /// </summary>
        private readonly TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, FieldsDescription.ItemCode, 50);
        private readonly TableAdapterField m_Descricao = new TableAdapterField(FieldsName.Descricao, FieldsDescription.Descricao, 100);
        private readonly TableAdapterField m_ItemNum = new TableAdapterField(FieldsName.ItemNum, FieldsDescription.ItemNum, System.Data.DbType.Int32);
        private readonly TableAdapterField m_StatPedido = new TableAdapterField(FieldsName.StatPedido, FieldsDescription.StatPedido, System.Data.DbType.Int32);
        private readonly TableAdapterField m_JustStatus = new TableAdapterField(FieldsName.JustStatus, FieldsDescription.JustStatus, System.Data.DbType.Int32);
        private readonly TableAdapterField m_JustificativaCancel = new TableAdapterField(FieldsName.JustificativaCancel, FieldsDescription.JustificativaCancel, System.Data.DbType.Int32);
        private readonly TableAdapterField m_JustStaOutra = new TableAdapterField(FieldsName.JustStaOutra, FieldsDescription.JustStaOutra, 275);
        /// <summary>
        /// This column is spelled DateInclusao, unlike DataInclusao in the two other tables, and
        /// FieldsName keeps that spelling so the field maps to the right column.
        /// </summary>
        private readonly TableAdapterField m_DateInclusao = new TableAdapterField(FieldsName.DateInclusao, FieldsDescription.DateInclusao, System.Data.DbType.DateTime);

        /// <summary>
        /// Binds to Definition.TableName and passes false to TableAdapter unchanged.
        /// </summary>
        public EventoProrrogacaoItensHist() : base(Definition.TableName, false) { }

        /// <summary>
        /// The parameterless constructor runs first, so every field object exists before CopyBy is
        /// given the source row.
        /// </summary>
        public EventoProrrogacaoItensHist(EventoProrrogacaoItensHist pExtensionSuspensionHist) : this()
        {
            CopyBy(pExtensionSuspensionHist);
        }

        public int Id
        {
            // Reads convert through GetInt32 and writes store the int unchanged; the string and
            // DateTime properties below follow the same pattern.
            get => m_Id.GetInt32();
            set => m_Id.Value = value;
        }

        public int IdProrrogacao
        {
            get => m_IdProrrogacao.GetInt32();
            set => m_IdProrrogacao.Value = value;
        }

        public int DocEntry
        {
            get => m_DocEntry.GetInt32();
            set => m_DocEntry.Value = value;
        }

        public int EventId
        {
            get => m_EventId.GetInt32();
            set => m_EventId.Value = value;
        }

        public string ItemCode
        {
            get => m_ItemCode.GetString();
            set => m_ItemCode.Value = value;
        }

        public string Descricao
        {
            get => m_Descricao.GetString();
            set => m_Descricao.Value = value;
        }

        public int ItemNum
        {
            get => m_ItemNum.GetInt32();
            set => m_ItemNum.Value = value;
        }

        public int StatPedido
        {
            get => m_StatPedido.GetInt32();
            set => m_StatPedido.Value = value;
        }

        public int JustStatus
        {
            get => m_JustStatus.GetInt32();
            set => m_JustStatus.Value = value;
        }

        /// <summary>
        /// JustificativaCancel is stored as an Int32 code, not text; the only wide text column in
        /// this row is JustStaOutra.
        /// </summary>
        public int JustificativaCancel
        {
            get => m_JustificativaCancel.GetInt32();
            set => m_JustificativaCancel.Value = value;
        }

        public string JustStaOutra
        {
            get => m_JustStaOutra.GetString();
            set => m_JustStaOutra.Value = value;
        }

        public DateTime DateInclusao
        {
            get => m_DateInclusao.GetDateTime();
            set => m_DateInclusao.Value = value;
        }

        /// <summary>
        /// Static string holders; these structs carry no instance data.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "EventoProrrogacaoItensHist";
        }

        public struct FieldsName
        {
            /// <summary>
            /// Column names, each passed to exactly one field constructor, so changing a value here
            /// changes the column that field maps to.
            /// </summary>
            public static readonly string Id = "Id";
            public static readonly string IdProrrogacao = "IdProrrogacao";
            public static readonly string DocEntry = "DocEntry";
            public static readonly string EventId = "EventId";
            public static readonly string ItemCode = "ItemCode";
            public static readonly string Descricao = "Descricao";
            public static readonly string ItemNum = "ItemNum";
            public static readonly string StatPedido = "StatPedido";
            public static readonly string JustStatus = "JustStatus";
            public static readonly string JustificativaCancel = "JustificativaCancel";
            public static readonly string JustStaOutra = "JustStaOutra";
            public static readonly string DateInclusao = "DateInclusao";
        }

        public struct FieldsDescription
        {
            /// <summary>
            /// Portuguese display labels paired with the columns above.
            /// </summary>
            public static readonly string Id = "Id";
            public static readonly string IdProrrogacao = "IdProrrogacao";
            public static readonly string DocEntry = "Nº Documento";
            public static readonly string EventId = "Evento";
            public static readonly string ItemCode = "Cód. do Item";
            public static readonly string Descricao = "Descrição";
            public static readonly string ItemNum = "Número do Item";
            public static readonly string StatPedido = "Status do Pedido";
            public static readonly string JustStatus = "Justificativa";
            public static readonly string JustificativaCancel = "Justificativa Cancelamento";
            public static readonly string JustStaOutra = "Justifivativa Outra";
            public static readonly string DateInclusao = "Data de Inclusao";
        }
    }
}
