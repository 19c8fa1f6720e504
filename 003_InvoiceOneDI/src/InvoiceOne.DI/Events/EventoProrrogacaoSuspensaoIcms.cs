/*
 * Holds one row of the EventoProrrogacaoSuspensaoIcms table over TableAdapter and adds a small
 * status workflow on top of the column properties. Status is kept as an int column, StatusEnum
 * views it as a StatusEventoSuspension, and every new instance starts as Registrado. Three methods
 * set a fixed status (RegistradoSEFAZ, Rejeitado or Deferido) and call Update at once.
 * UptadeStatusEvento only changes the value in memory and leaves saving to the caller. The row
 * also tracks a 64-bit batch id, item code, line and quantity, an event sequence number, a cancel
 * flag and a query counter.
 */
using Nampula.DI;
using System;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Events
{
    public class EventoProrrogacaoSuspensaoIcms : TableAdapter
    {
        /// <summary>
        /// Only Id uses the longer constructor form, with 11, 0 and two true flags after name,
        /// label and type.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_IdProrrogacao = new TableAdapterField(FieldsName.IdProrrogacao, FieldsDescription.IdProrrogacao, System.Data.DbType.Int32);
        private readonly TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, System.Data.DbType.Int32);
        /// <summary>
        /// LoteId is the only Int64 column, read through GetInt64 and exposed as long.
        /// </summary>
        private readonly TableAdapterField m_LoteId = new TableAdapterField(FieldsName.LoteId, FieldsDescription.LoteId, System.Data.DbType.Int64);
        /// <summary>
        /// The field is named m_Evento, but it maps to the EventoId column and backs the EventoId
        /// property.
        /// </summary>
        private readonly TableAdapterField m_Evento = new TableAdapterField(FieldsName.EventoId, FieldsDescription.EventoId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_Status = new TableAdapterField(FieldsName.Status, FieldsDescription.Status, System.Data.DbType.Int32);
        private readonly TableAdapterField m_DataInclusao = new TableAdapterField(FieldsName.DataInclusao, FieldsDescription.DataInclusao, System.Data.DbType.DateTime);
        private readonly TableAdapterField m_CodigoItem = new TableAdapterField(FieldsName.CodigoItem, FieldsDescription.CodigoItem, 50);
        private readonly TableAdapterField m_NumeroLinha = new TableAdapterField(FieldsName.NumeroLinha, FieldsDescription.NumeroLinha, System.Data.DbType.Int32);
        private readonly TableAdapterField m_Quantidade = new TableAdapterField(FieldsName.Quantidade, FieldsDescription.Quantidade, System.Data.DbType.Decimal);
        private readonly TableAdapterField m_NumSeqEvento = new TableAdapterField(FieldsName.NumSeqEvento, FieldsDescription.NumSeqEvento, System.Data.DbType.Int32);
        /// <summary>
        /// Boolean column read through GetBool; NumConsultas below is a plain int, and nothing in
        /// this class increments it.
        /// </summary>
        private readonly TableAdapterField m_EhEnvioCancel = new TableAdapterField(FieldsName.EhEnvioCancel, FieldsDescription.EhEnvioCancel, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_NumConsultas = new TableAdapterField(FieldsName.NumConsultas, FieldsDescription.NumConsultas, System.Data.DbType.Int32);
        private readonly TableAdapterField m_IdDoEvento = new TableAdapterField(FieldsName.IdDoEvento, FieldsDescription.IdDoEvento, 100);

        public EventoProrrogacaoSuspensaoIcms() : base(Definition.TableName, false)
        {
            // Sets the starting status through StatusEnum, which writes the int form into
            // m_Status, so a freshly built row already holds Registrado before anything is saved.
            StatusEnum = StatusEventoSuspension.Registrado;
        }

        public EventoProrrogacaoSuspensaoIcms(EventoProrrogacaoSuspensaoIcms pExtensionSuspension) : this()
        {
            // this() has already set Registrado and CopyBy runs afterwards, so any Status value it
            // writes replaces that default.
            CopyBy(pExtensionSuspension);
        }

        public int Id
        {
            get => m_Id.GetInt32();
            set => m_Id.Value = value;
        }

        public int IdProrrogacao
        {
            get => m_IdProrrogacao.GetInt32();
            set => m_IdProrrogacao.Value = value;
        }

        public int CompanyId
        {
            get => m_CompanyId.GetInt32();
            set => m_CompanyId.Value = value;
        }

        public int DocEntry
        {
            get => m_DocEntry.GetInt32();
            set => m_DocEntry.Value = value;
        }

        public long LoteId
        {
            get => m_LoteId.GetInt64();
            set => m_LoteId.Value = value;
        }

        public int EventoId
        {
            get => m_Evento.GetInt32();
            set => m_Evento.Value = value;
        }

        public int Status
        {
            get => m_Status.GetInt32();
            set => m_Status.Value = value;
        }

        public DateTime DataInclusao
        {
            get => m_DataInclusao.GetDateTime();
            set => m_DataInclusao.Value = value;
        }

        public string CodigoItem
        {
            get => m_CodigoItem.GetString();
            set => m_CodigoItem.Value = value;
        }

        public int NumeroLinha
        {
            get => m_NumeroLinha.GetInt32();
            set => m_NumeroLinha.Value = value;
        }

        public decimal Quantidade
        {
            // GetDecimal reads the Decimal column; unlike the text columns, no size is given when
            // the field is declared.
            get => m_Quantidade.GetDecimal();
            set => m_Quantidade.Value = value;
        }

        public StatusEventoSuspension StatusEnum
        {
            // The int is cast straight to the enum, so a stored number with no matching member
            // still comes back as that raw enum value without an error; a Status of 99 reads as
            // (StatusEventoSuspension)99.
            get => (StatusEventoSuspension)Status;
            // To<int>() turns the enum into the integer stored in Status, so Status and StatusEnum
            // always agree because both go through m_Status.
            set => Status = value.To<int>();
        }

        public int NumSeqEvento
        {
            get => m_NumSeqEvento.GetInt32();
            set => m_NumSeqEvento.Value = value;
        }

        public bool EhEnvioCancel
        {
            get => m_EhEnvioCancel.GetBool();
            set => m_EhEnvioCancel.Value = value;
        }

        public int NumConsultas
        {
            get => m_NumConsultas.GetInt32();
            set => m_NumConsultas.Value = value;
        }

        public string IdDoEvento
        {
            get => m_IdDoEvento.GetString();
            set => m_IdDoEvento.Value = value;
        }

        /// <summary>
        /// The new status is written and saved through Update in the same call, so callers need no
        /// separate save.
        /// </summary>
        public void SetWaitForReturn()
        {
            StatusEnum = StatusEventoSuspension.RegistradoSEFAZ;
            Update();
        }

        /// <summary>
        /// Accepts any int and casts it to the enum without a range check. Unlike the other status
        /// methods it does not call Update, so the change is kept only in memory until the caller
        /// saves the row.
        /// </summary>
        public void UptadeStatusEvento(int status)
        {
            StatusEnum = (StatusEventoSuspension)status;
        }

        /// <summary>
        /// Sets Rejeitado and saves it through Update in the same call.
        /// </summary>
        public void SetStatusReturn()
        {
            StatusEnum = StatusEventoSuspension.Rejeitado;
            Update();
        }

        /// <summary>
        /// Sets Deferido and saves it through Update in the same call.
        /// </summary>
        public void SetStatusSucess()
        {
            StatusEnum = StatusEventoSuspension.Deferido;
            Update();
        }

        public struct Definition
        {
            /// <summary>
            /// Table name passed to TableAdapter by the parameterless constructor.
            /// </summary>
            public static readonly string TableName = "EventoProrrogacaoSuspensaoIcms";
        }

        public struct FieldsName
        {
            /// <summary>
            /// Column names used by the field declarations above; EventoId is the column behind
            /// m_Evento.
            /// </summary>
            public static readonly string Id = "Id";
            public static readonly string IdProrrogacao = "IdProrrogacao";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string DocEntry = "DocEntry";
            public static readonly string LoteId = "LoteId";
            public static readonly string EventoId = "EventoId";
            public static readonly string Status = "Status";
            public static readonly string DataInclusao = "DataInclusao";
            public static readonly string CodigoItem = "CodigoItem";
            public static readonly string NumeroLinha = "NumeroLinha";
            public static readonly string Quantidade = "Quantidade";
            public static readonly string NumSeqEvento = "NumSeqEvento";
            public static readonly string EhEnvioCancel = "EhEnvioCancel";
            public static readonly string NumConsultas = "NumConsultas";
            public static readonly string IdDoEvento = "IdDoEvento";
        }

        public struct FieldsDescription
        {
            /// <summary>
            /// Display labels: the row's own Id is labelled "Id Interno", while IdProrrogacao is
            /// shown simply as "Id".
            /// </summary>
            public static readonly string Id = "Id Interno";
            public static readonly string IdProrrogacao = "Id";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string DocEntry = "DocEntry";
            public static readonly string LoteId = "LoteId";
            public static readonly string EventoId = "Evento";
            public static readonly string Status = "Status";
            public static readonly string DataInclusao = "Data de Inclusão";
            public static readonly string CodigoItem = "Código do Item";
            public static readonly string NumeroLinha = "Nº da linhda documento";
            public static readonly string Quantidade = "Quantidade";
            public static readonly string NumSeqEvento = "Sequencial Evento";
            public static readonly string EhEnvioCancel = "Cancelamento";
            public static readonly string NumConsultas = "Número de Consultas";
            public static readonly string IdDoEvento = "IdDoEvento";
        }
    }
}
