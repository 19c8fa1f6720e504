/*
 * Maps the LogDoLayoutDfe header row (layout id, version text, creation date, user and machine)
 * and carries five lists of detail rows that point back to it through LogId. The constructor
 * creates the lists empty and hooks OnAfterSelect, so each time the header is selected the handler
 * reloads every list with DBInvOne.GetAll filtered on LogId equal to Id. The lists are plain
 * properties rather than TableAdapterFields. DeveSalvarLog reports whether any list holds at least
 * one entry.
 */
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace InvoiceOne.DI.Importers.LayoutDeImportacao.Log
{
    public class LogDoLayoutDfe : TableAdapter
    {
        /// <summary>
        /// The lists are created before anything can call DeveSalvarLog, so a fresh instance
        /// answers false rather than failing on null.
        /// </summary>
        public LogDoLayoutDfe() : base(Definition.TableName, false)
        {
            LogsDoCadastro = new List<LogDoCadastro>();
            IntegracaoLinha = new List<LayoutDeImportacaoCamposLogDfe>();
            IntegracaoTag = new List<LayoutDeImportacaoTagLogDfe>();
            IntegracaoMunicipio = new List<LayoutDeImportacaoMunicipiosLogDfe>();
            IntegracaoCamposDeUsuarios = new List<LayoutDeImportacaoCampoDeUsuarioLogDfe>();
            // One handler per instance; the copy constructor goes through this(), so copies get it
            // too.
            OnAfterSelect += LogXml_OnAfterSelect;
        }

        /// <summary>
        /// Uses the current Id as the filter value for all five loads; with Id 42, each list
        /// becomes the rows of its table whose LogId is 42. Each assignment replaces the list, so
        /// entries added before the select are dropped from it.
        /// </summary>
        private void LogXml_OnAfterSelect(object sender, TableAdapterEventArgs e)
        {
            LogsDoCadastro = DBInvOne.GetAll<LogDoCadastro>(new KeyValuePair<string, object>(LogDoCadastro.FieldsName.LogId, Id));
            IntegracaoLinha = DBInvOne.GetAll<LayoutDeImportacaoCamposLogDfe>(new KeyValuePair<string, object>(LayoutDeImportacaoCamposLogDfe.FieldsName.LogId, Id));
            IntegracaoTag = DBInvOne.GetAll<LayoutDeImportacaoTagLogDfe>(new KeyValuePair<string, object>(LayoutDeImportacaoTagLogDfe.FieldsName.LogId, Id));
            IntegracaoMunicipio = DBInvOne.GetAll<LayoutDeImportacaoMunicipiosLogDfe>(new KeyValuePair<string, object>(LayoutDeImportacaoMunicipiosLogDfe.FieldsName.LogId, Id));
            IntegracaoCamposDeUsuarios = DBInvOne.GetAll<LayoutDeImportacaoCampoDeUsuarioLogDfe>(new KeyValuePair<string, object>(LayoutDeImportacaoCampoDeUsuarioLogDfe.FieldsName.LogId, Id));
        }

        /// <summary>
        /// Public setters allow null; a null list makes DeveSalvarLog throw ArgumentNullException
        /// from Any.
        /// </summary>
        public List<LogDoCadastro> LogsDoCadastro { get; set; }

        public List<LayoutDeImportacaoCamposLogDfe> IntegracaoLinha { get; set; }

        public List<LayoutDeImportacaoTagLogDfe> IntegracaoTag { get; set; }

        public List<LayoutDeImportacaoMunicipiosLogDfe> IntegracaoMunicipio { get; set; }

        public List<LayoutDeImportacaoCampoDeUsuarioLogDfe> IntegracaoCamposDeUsuarios { get; set; }

        public struct Definition
        {
            public static readonly string TableName = "LogDoLayoutDfe";
        }

        /// <summary>
        /// No entry exists for the five lists; they come from the detail tables, not from this row.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string LayoutId = "LayoutId";
            public static readonly string Versao = "Versao";
            public static readonly string DateAdd = "DateAdd";
            public static readonly string Usuario = "Usuario";
            public static readonly string Maquina = "Maquina";
        }

        private struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string LayoutId = "Código do Layout";
            public static readonly string Versao = "Versão";
            public static readonly string DateAdd = "Data de Criação";
            public static readonly string Usuario = "Usuário";
            public static readonly string Maquina = "Máquina";
        }

        /// <summary>
        /// Id is both the key of this row and the LogId value the handler uses to load the details.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0,
                true, true);

        private readonly TableAdapterField m_LayoutId = new TableAdapterField(FieldsName.LayoutId, FieldsDescription.LayoutId,
            DbType.Int64);

        /// <summary>
        /// Versao is text, declared through the number overload with 100, not a numeric type.
        /// </summary>
        private readonly TableAdapterField m_Versao = new TableAdapterField(FieldsName.Versao, FieldsDescription.Versao, 100);

        /// <summary>
        /// DateAdd is the only DateTime column; its getter converts with GetDateTime.
        /// </summary>
        private readonly TableAdapterField m_DateAdd = new TableAdapterField(FieldsName.DateAdd, FieldsDescription.DateAdd,
            DbType.DateTime);

        private readonly TableAdapterField m_Usuario = new TableAdapterField(FieldsName.Usuario, FieldsDescription.Usuario, 100);

        private readonly TableAdapterField m_Maquina = new TableAdapterField(FieldsName.Maquina, FieldsDescription.Maquina, 100);

        /// <summary>
        /// this() runs before CopyBy, so the copy starts with empty lists and its own handler
        /// attached.
        /// </summary>
        public LogDoLayoutDfe(LogDoLayoutDfe pLogDeIntegracaoDfe) : this()
        {
            this.CopyBy(pLogDeIntegracaoDfe);
        }

        /// <summary>
		/// Identificador da tabela(Tipo: INT64)
		/// </summary>
		public long Id
        {
            get
            {
                return m_Id.GetInt64();
            }
            set
            {
                m_Id.Value = value;
            }
        }

        /// <summary>
        /// Identificador do layout(Tipo: INT64)
        /// </summary>
        public long LayoutId
        {
            get
            {
                return m_LayoutId.GetInt64();
            }
            set
            {
                m_LayoutId.Value = value;
            }
        }

        /// <summary>
        /// (Tipo: Varchar)
        /// </summary>
        public string Versao
        {
            get
            {
                return m_Versao.GetString();
            }
            set
            {
                m_Versao.Value = value;
            }
        }

        /// <summary>
        /// (Tipo: DATETIME)
        /// </summary>
        public DateTime DateAdd
        {
            get
            {
                return m_DateAdd.GetDateTime();
            }
            set
            {
                m_DateAdd.Value = value;
            }
        }

        /// <summary>
        /// (Tipo: Varchar)
        /// </summary>
        public string Usuario
        {
            get
            {
                return m_Usuario.GetString();
            }
            set
            {
                m_Usuario.Value = value;
            }
        }

        /// <summary>
		/// (Tipo: Varchar)
		/// </summary>
		public string Maquina
        {
            get
            {
                return m_Maquina.GetString();
            }
            set
            {
                m_Maquina.Value = value;
            }
        }

        /// <summary>
        /// Checks the lists in order and stops at the first non-empty one; e.g. no property changes
        /// but one tag row gives true, and all five empty gives false.
        /// </summary>
        internal bool DeveSalvarLog()
        {
            return LogsDoCadastro.Any() || IntegracaoLinha.Any() || IntegracaoTag.Any() || IntegracaoMunicipio.Any() || IntegracaoCamposDeUsuarios.Any();
        }
    }
}
