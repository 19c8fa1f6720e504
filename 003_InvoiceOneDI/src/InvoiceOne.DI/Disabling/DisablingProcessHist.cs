namespace InvoiceOne.DI.Disabling
{
    using InvoiceOne.DI.Events;
    using InvoiceOne.DI.Processes;
    using InvoiceOne.DI.Settings;
    using Nampula.DI;
    using Nampula.DI.SqlDialects;
    using System;
    using System.Data;
    using TaxOne.Tipos;

    /// <summary>
    /// Histório de atualiza;cao dp processamento de sainutilizações
    /// </summary>
    public class DisablingProcessHist : TableAdapter
    {
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_DisablingId = new TableAdapterField(FieldsName.DisablingId, FieldsDescription.DisablingId, DbType.Int32);
        private TableAdapterField m_EnviromentId = new TableAdapterField(FieldsName.EnviromentId, FieldsDescription.EnviromentId, DbType.Int32);
        private TableAdapterField m_StatusId = new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, DbType.Int32);
        private TableAdapterField m_DateReturn = new TableAdapterField(FieldsName.DateReturn, FieldsDescription.DateReturn, DbType.DateTime);
        private TableAdapterField m_ReturnId = new TableAdapterField(FieldsName.ReturnId, FieldsDescription.ReturnId, DbType.Int32);
        private TableAdapterField m_Hist = new TableAdapterField(FieldsName.Hist, FieldsDescription.Hist, 4000);
        private TableAdapterField m_DateAdd = new TableAdapterField(FieldsName.DateAdd, FieldsDescription.DateAdd, DbType.DateTime);
        private TableAdapterField m_UserName = new TableAdapterField(FieldsName.UserName, FieldsDescription.UserName, 200);
        private TableAdapterField m_Machine = new TableAdapterField(FieldsName.Machine, FieldsDescription.Machine, 200);
        private TableAdapterField m_State = new TableAdapterField(FieldsName.State, FieldsDescription.State, 10);
        private TableAdapterField m_ProtocolNumber = new TableAdapterField(FieldsName.ProtocolNumber, FieldsDescription.ProtocolNumber, 200);
        private TableAdapterField m_XmlDeEnvio = new TableAdapterField(FieldsName.XmlDeEnvio, FieldsDescription.XmlDeEnvio, DbType.Binary);
        private TableAdapterField m_XmlDeRetorno = new TableAdapterField(FieldsName.XmlDeRetorno, FieldsDescription.XmlDeRetorno, DbType.Binary);
        private TableAdapterField m_EventType = new TableAdapterField(FieldsName.EventType, FieldsDescription.EventType, DbType.Int32);
        private TableAdapterField m_StatusWebClientId = new TableAdapterField(FieldsName.StatusWebClientId, FieldsDescription.StatusWebClientId, DbType.Int32);

        public DisablingProcessHist()
            : base(Definition.TableName, false)
        {
        }

        public DisablingProcessHist(DisablingProcessHist pDisablingProcessHist)
           : this()
        {
            CopyBy(pDisablingProcessHist);
        }

        /// <summary>
        /// Campo chave
        /// </summary>
        public int Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        /// <summary>
        /// DisablingId - Código da inutilização a que este histórico pertence
        /// </summary>
        public int DisablingId
        {
            get { return m_DisablingId.GetInt32(); }
            set { m_DisablingId.Value = value; }
        }

        /// <summary>
        /// EnviromentId - Identificação do Ambiente para envio NFe. 1 = Produção 2 = Homologação
        /// </summary>
        public int EnviromentId
        {
            get { return m_EnviromentId.GetInt32(); }
            set { m_EnviromentId.Value = value; }
        }

        /// <summary>
        /// Campo StatusId do tipo System.Int32
        /// </summary>
        public int StatusId
        {
            get { return m_StatusId.GetInt32(); }
            set { m_StatusId.Value = value; }
        }

        /// <summary>
        /// Campo enum do campo StatusId
        /// </summary>
        public ProcessStatusEnum StatusIdEnum
        {
            get { return (ProcessStatusEnum)StatusId; }
            set { StatusId = value.To<int>(); }
        }

        /// <summary>
        /// Data do retorno da operação
        /// </summary>
        public DateTime DateReturn
        {
            get { return m_DateReturn.GetDateTime(); }
            set { m_DateReturn.Value = value; }
        }

        /// <summary>
        /// Campo ReturnId do tipo System.Int32
        /// </summary>
        public int ReturnId
        {
            get { return m_ReturnId.GetInt32(); }
            set { m_ReturnId.Value = value; }
        }

        /// <summary>
        /// Campo Hist do tipo System.String
        /// </summary>
        public string Hist
        {
            get { return m_Hist.GetString(); }
            set { m_Hist.Value = value; }
        }

        /// <summary>
        /// Data da inclusão desse registro 
        /// </summary>
        public DateTime DateAdd
        {
            get { return m_DateAdd.GetDateTime(); }
            set { m_DateAdd.Value = value; }
        }

        /// <summary>
        /// Campo UserName do tipo System.String
        /// </summary>
        public string UserName
        {
            get { return m_UserName.GetString(); }
            set { m_UserName.Value = value; }
        }

        /// <summary>
        /// Campo Machine do tipo System.String
        /// </summary>
        public string Machine
        {
            get { return m_Machine.GetString(); }
            set { m_Machine.Value = value; }
        }

        /// <summary>
        /// Campo State do tipo System.String
        /// </summary>
        public string State
        {
            get { return m_State.GetString(); }
            set { m_State.Value = value; }
        }

        /// <summary>
        /// Campo ProtocolNumber do tipo System.String
        /// </summary>
        public string ProtocolNumber
        {
            get { return m_ProtocolNumber.GetString(); }
            set { m_ProtocolNumber.Value = value; }
        }

        /// <summary>
        /// Campo XmlDeEnvio do tipo System.Byte[]
        /// </summary>
        public Byte[] XmlDeEnvio
        {
            get { return m_XmlDeEnvio.Value as Byte[] ?? new Byte[0]; }
            set { m_XmlDeEnvio.Value = value; }
        }

        /// <summary>
        /// Campo XmlDeRetorno do tipo System.Byte[]
        /// </summary>
        public Byte[] XmlDeRetorno
        {
            get { return m_XmlDeRetorno.Value as Byte[] ?? new Byte[0]; }
            set { m_XmlDeRetorno.Value = value; }
        }

        /// <summary>
        /// Campo EventType do tipo System.Int32
        /// </summary>
        public int EventType
        {
            get { return m_EventType.GetInt32(); }
            set { m_EventType.Value = value; }
        }

        /// <summary>
        /// Campo EventType do tipo System.Int32 em enum
        /// </summary>
        public EventTypeEnum EventTypeEnum
        {
            get { return (EventTypeEnum)EventType; }
            set { EventType = TaxOne.Tipos.ConvertExtentions.To<int>((Enum)value); }
        }

        /// <summary>
        /// Campo relacionado com o numero da tag verProc da nota, utilizado para habilitar o Cloud Computing no reenvio
        /// </summary>
        public int StatusWebClientId
        {
            get { return m_StatusWebClientId.GetInt32(); }
            set { m_StatusWebClientId.Value = value; }
        }

        /// <summary>
        /// Campo relacionado com o enum do campo StatusWebClientId
        /// </summary>
        public StatusWebClientEnum StatusWebClientIdEnum
        {
            get { return (StatusWebClientEnum)StatusWebClientId; }
            set { StatusWebClientId = value.To<int>(); }
        }

        public struct Definition
        {
            /// <summary>
            /// Nome da tabela
            /// </summary>
            public static readonly string TableName = "DisablingProcessHist";
        }

        public struct FieldsName
        {
            /// <summary>
            /// Descrição para Id
            /// </summary>
            public static readonly string Id = "Id";

            /// <summary>
            /// Descrição para DisablingId
            /// </summary>
            public static readonly string DisablingId = "DisablingId";

            /// <summary>
            /// Descrição para EnviromentId
            /// </summary>
            public static readonly string EnviromentId = "EnviromentId";

            /// <summary>
            /// Descrição para StatusId
            /// </summary>
            public static readonly string StatusId = "StatusId";

            /// <summary>
            /// Descrição para DateAdd
            /// </summary>
            public static readonly string DateAdd = "DateAdd";

            /// <summary>
            /// Descrição para DateReturn
            /// </summary>
            public static readonly string DateReturn = "DateReturn";

            /// <summary>
            /// Descrição para ReturnId
            /// </summary>
            public static readonly string ReturnId = "ReturnId";

            /// <summary>
            /// Descrição para Hist
            /// </summary>
            public static readonly string Hist = "Hist";

            /// <summary>
            /// Descrição para UserName
            /// </summary>
            public static readonly string UserName = "UserName";

            /// <summary>
            /// Descrição para Machine
            /// </summary>
            public static readonly string Machine = "Machine";

            /// <summary>
            /// Descrição para State
            /// </summary>
            public static readonly string State = "State";

            /// <summary>
            /// Descrição para ProtocolNumber
            /// </summary>
            public static readonly string ProtocolNumber = "ProtocolNumber";

            /// <summary>
            /// Descrição para XmlDeEnvio
            /// </summary>
            public static readonly string XmlDeEnvio = "XmlDeEnvio";

            /// <summary>
            /// Descrição para XmlDeRetorno
            /// </summary>
            public static readonly string XmlDeRetorno = "XmlDeRetorno";

            /// <summary>
            /// Descrição para EventType
            /// </summary>
            public static readonly string EventType = "EventType";

            /// <summary>
            /// Descrição para StautsWebClientId
            /// </summary>
            public static readonly string StatusWebClientId = "StatusWebClientId";
        }

        public struct FieldsDescription
        {
            /// <summary>
            /// Descrição para Id
            /// </summary>
            public static readonly string Id = "Código";

            /// <summary>
            /// Descrição para DisablingId
            /// </summary>
            public static readonly string DisablingId = "N° da Inutilização";

            /// <summary>
            /// Descrição para EnviromentId
            /// </summary>
            public static readonly string EnviromentId = "Ambiente";

            /// <summary>
            /// Descrição para StatusId
            /// </summary>
            public static readonly string StatusId = "Status";

            /// <summary>
            /// Descrição para DateAdd
            /// </summary>
            public static readonly string DateAdd = "Data de Adição";

            /// <summary>
            /// Descrição para DateReturn
            /// </summary>
            public static readonly string DateReturn = "Data de Retorno";

            /// <summary>
            /// Descrição para ReturnId
            /// </summary>
            public static readonly string ReturnId = "Código do Retorno";

            /// <summary>
            /// Descrição para Hist
            /// </summary>
            public static readonly string Hist = "Histórico";

            /// <summary>
            /// Descrição para UserName
            /// </summary>
            public static readonly string UserName = "Usuário";

            /// <summary>
            /// Descrição para Machine
            /// </summary>
            public static readonly string Machine = "Máquina";

            /// <summary>
            /// Descrição para State
            /// </summary>
            public static readonly string State = "Estado";

            /// <summary>
            /// Descrição para ProtocolNumber
            /// </summary>
            public static readonly string ProtocolNumber = "Protocolo";

            /// <summary>
            /// Descrição para XmlDeEnvio
            /// </summary>
            public static readonly string XmlDeEnvio = "Xml de Envio";

            /// <summary>
            /// Descrição para XmlDeRetorno
            /// </summary>
            public static readonly string XmlDeRetorno = "XML de Retorno";

            /// <summary>
            /// Descrição para EventType
            /// </summary>
            public static readonly string EventType = "Tipo de Evento";

            /// <summary>
            /// Descrição para StautsWebClientId
            /// </summary>
            public static readonly string StatusWebClientId = "StatusWebClientId";
        }

        /// <summary>
        /// Nome do Arquivo que o xml gerado desse documento
        /// Essa propriedade não esta no DataSource da tabela por isso ela esta 
        /// fora dos Fields
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Batch da inutlização
        /// </summary>
        public Int64 BatchId { get; set; }

        /// <summary>
        /// Provedor NFe
        /// </summary>
        public int ProvedorSefazId { get; set; }

        public int EmissionTypeId { get; set; }

        public System.Data.DataTable GetDocHist(int pDisablingId)
        {
            var disablingProcessHist = DBInvOne.CreateObject<DisablingProcessHist>();
            var query = new TableQuery(disablingProcessHist, false);
            query.Where.Add(new QueryParam(disablingProcessHist.Collumns[FieldsName.DisablingId], pDisablingId));
            query.OrderBy.Add(new OrderBy(new QueryParam(disablingProcessHist.Collumns[FieldsName.DateAdd]), eOrder.Desc));
            return disablingProcessHist.GetData(query);
        }

    }
}
