/*
 * Maps one row of the IntegracaoPdv table. Each column is a private TableAdapterField, each public
 * property reads or writes one of them, and StatusEnum adds a typed view over StatusId. The class
 * itself never reads the path, the URL or the credentials; it only holds these values.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.ImpressoraFiscal.IntegracaoMVarandas
{
    public class IntegracaoPdv : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "IntegracaoPdv";
        }

        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String EntidadeId = "EntidadeId";
            /// <summary>
            /// CdEmpresa, Usuario and Senha are text columns that pass 50, 100 and 100 where other
            /// columns pass a DbType.
            /// </summary>
            public static readonly String CdEmpresa = "CdEmpresa";
            public static readonly String Usuario = "Usuario";
            public static readonly String Senha = "Senha";
            public static readonly String Periodo = "Periodo";
            public static readonly String DataFormatada = "DataFormatada";
            public static readonly String DataConsulta = "DataConsulta";
            public static readonly String Situacao = "Situacao";
            public static readonly String Caminho = "Caminho";
            public static readonly String FiltrarDocMvPorDataDeSaida = "FiltrarDocMvPorDataDeSaida";
            public static readonly String StatusId = "StatusId";
            public static readonly String Url = "Url";
            public static readonly String DateAdd = "DateAdd";
        }

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_EntidadeId = new TableAdapterField(FieldsName.EntidadeId, "Entidade", DbType.Int32);
        private TableAdapterField m_CdEmpresa = new TableAdapterField(FieldsName.CdEmpresa, "Código da Empresa", 50);
        private TableAdapterField m_Usuario = new TableAdapterField(FieldsName.Usuario, "Usuário", 100);
        private TableAdapterField m_Senha = new TableAdapterField(FieldsName.Senha, "Senha", 100);
        private TableAdapterField m_Periodo = new TableAdapterField(FieldsName.Periodo, "Período", DbType.Int32);
        /// <summary>
        /// DataFormatada is a text column while DataConsulta is a DateTime; setting one does not
        /// update the other.
        /// </summary>
        private TableAdapterField m_DataFormatada = new TableAdapterField(FieldsName.DataFormatada, "Data Consultada", 20);
        private TableAdapterField m_DataConsulta = new TableAdapterField(FieldsName.DataConsulta, "Data da Consulta", DbType.DateTime);
        /// <summary>
        /// Situacao and StatusId are both Int32 columns; StatusEnum reads and writes only StatusId,
        /// never Situacao.
        /// </summary>
        private TableAdapterField m_Situacao = new TableAdapterField(FieldsName.Situacao, "Situação", DbType.Int32);
        private TableAdapterField m_Caminho = new TableAdapterField(FieldsName.Caminho, "Caminho", 254);
        private TableAdapterField m_FiltrarDocMvPorDataDeSaida = new TableAdapterField(FieldsName.FiltrarDocMvPorDataDeSaida, "Filtrar por Data de Saída", DbType.Boolean);
        private TableAdapterField m_StatusId = new TableAdapterField(FieldsName.StatusId, "Status", DbType.Int32);
        /// <summary>
        /// Url passes 1000 where Caminho passes 254, the largest number in this class.
        /// </summary>
        private TableAdapterField m_Url = new TableAdapterField(FieldsName.Url, "URL do Movimento", 1000);
        private TableAdapterField m_DateAdd = new TableAdapterField(FieldsName.DateAdd, "Data de Inclusão", DbType.DateTime);

        public IntegracaoPdv() : base(Definition.TableName, false)
        {
        }

        /// <summary>
        /// The cast is unchecked, so a StatusId that matches no IntegracaoPdvStatusEnum member
        /// comes back as an unnamed value without error; the setter stores the enum's number.
        /// </summary>
        public IntegracaoPdvStatusEnum StatusEnum
        {
            get { return (IntegracaoPdvStatusEnum)StatusId; }
            set { StatusId = (int)value; }
        }

        /// <summary>
        /// Getters return whatever GetInt32, GetString, GetDateTime or GetBoolean gives for the
        /// field; setters assign Value directly, with no checks in this class.
        /// </summary>
        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public Int32 EntidadeId { get => m_EntidadeId.GetInt32(); set => m_EntidadeId.Value = value; }
        public String CdEmpresa { get => m_CdEmpresa.GetString(); set => m_CdEmpresa.Value = value; }
        public String Usuario { get => m_Usuario.GetString(); set => m_Usuario.Value = value; }
        public String Senha { get => m_Senha.GetString(); set => m_Senha.Value = value; }
        public Int32 Periodo { get => m_Periodo.GetInt32(); set => m_Periodo.Value = value; }
        public String DataFormatada { get => m_DataFormatada.GetString(); set => m_DataFormatada.Value = value; }
        public DateTime DataConsulta { get => m_DataConsulta.GetDateTime(); set => m_DataConsulta.Value = value; }
        public Int32 Situacao { get => m_Situacao.GetInt32(); set => m_Situacao.Value = value; }
        public String Caminho { get => m_Caminho.GetString(); set => m_Caminho.Value = value; }
        /// <summary>
        /// A Boolean column built with DbType.Boolean, the same way as
        /// DocumentoImpressoraFiscal.Cancelado.
        /// </summary>
        public Boolean FiltrarDocMvPorDataDeSaida { get => m_FiltrarDocMvPorDataDeSaida.GetBoolean(); set => m_FiltrarDocMvPorDataDeSaida.Value = value; }
        public Int32 StatusId { get => m_StatusId.GetInt32(); set => m_StatusId.Value = value; }
        public String Url { get => m_Url.GetString(); set => m_Url.Value = value; }
        /// <summary>
        /// DateAdd is a DateTime column like DataConsulta; this class never sets either one itself.
        /// </summary>
        public DateTime DateAdd { get => m_DateAdd.GetDateTime(); set => m_DateAdd.Value = value; }
    }
}
