/*
 * Defines data-access records for import layouts: a plain holder of conversion data, a row type
 * for user fields tied to a layout, and a layout header row built on TableAdapter. Each row class
 * declares its table name, column names and display descriptions, then backs each typed property
 * with a TableAdapterField. The layout header also keeps four child collections. Its OnAfterSelect
 * handler reloads them from the database by the header's Id. Its OnBeforeRemove handler refuses
 * removal while any DocReceived row still carries the header's CodigoLayout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Nampula.DI;

namespace InvoiceOne.DI.Importers.LayoutDeImportacao
{
    /// <summary>
    /// Plain data holder with no table binding; it pairs a layout's numeric id and code with an XML
    /// text.
    /// </summary>
    public class DadoDaConversao
    {
        public long IdLayout { get; set; }
        public string CodigoLayout { get; set; }
        public string Xml { get; set; }
    }

	/// <summary>
	/// Row of the LayoutDeImportacaoCampoDeUsuario table; each row belongs to one layout through
	/// LayoutId, and LayoutDeImportacaoDfe loads all rows whose LayoutId equals its own Id.
	/// </summary>
	public class LayoutDeImportacaoCampoDeUsuario : TableAdapter
	{
		#region Constructors

		/// <summary>
		/// Passes the table name and false to the base TableAdapter; both constructors end up here,
		/// so every instance is bound to the same table.
		/// </summary>
		public LayoutDeImportacaoCampoDeUsuario()
			: base(LayoutDeImportacaoCampoDeUsuario.Definition.TableName, false)
		{

		}

		/// <summary>
		/// Copy constructor that runs this() first, so the base table binding exists before CopyBy
		/// fills the values from the source row.
		/// </summary>
		public LayoutDeImportacaoCampoDeUsuario( LayoutDeImportacaoCampoDeUsuario pLayoutDeImportacaoCampoDeUsuario )
			: this()
		{
			CopyBy( pLayoutDeImportacaoCampoDeUsuario );
		}

		#endregion // Constructors

		#region Struct

		public struct Definition
		{
			public static readonly string TableName = "LayoutDeImportacaoCampoDeUsuario";
		}

		/// <summary>
		/// Column names as used in queries; LayoutDeImportacaoDfe filters on FieldsName.LayoutId
		/// when it loads these rows for a layout.
		/// </summary>
		public struct FieldsName
		{
			public static readonly string Id = "Id";
            public static readonly string LayoutId = "LayoutId";
            public static readonly string Tabela = "Tabela";
            public static readonly string NomeCampo = "NomeCampo";
            public static readonly string CaminhoXml = "CaminhoXml";
        }

		/// <summary>
		/// Human-readable captions for the same columns, in the same order as FieldsName; kept
		/// private because only the field declarations below use them.
		/// </summary>
		private struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string LayoutId = "Código do Layout";
            public static readonly string Tabela = "Tabela";
            public static readonly string NomeCampo = "Campo de Usuário";
            public static readonly string CaminhoXml = "Caminho do XML";
        }

		#endregion // Struct

		#region Fields

		/// <summary>
		/// Id is the only field built with extra numeric and boolean arguments, which sets it apart
		/// from the plain data columns below.
		/// </summary>
		TableAdapterField m_Id = new TableAdapterField( FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true );
        TableAdapterField m_LayoutId = new TableAdapterField(FieldsName.LayoutId, FieldsDescription.LayoutId, DbType.Int64);
        TableAdapterField m_Tabela = new TableAdapterField(FieldsName.Tabela, FieldsDescription.Tabela, DbType.Int32);
        TableAdapterField m_NomeCampo = new TableAdapterField(FieldsName.NomeCampo, FieldsDescription.NomeCampo, 200);
        TableAdapterField m_CaminhoXml = new TableAdapterField(FieldsName.CaminhoXml, FieldsDescription.CaminhoXml, 500);

        #endregion // Fields

        #region Properties

        public Int64 Id
		{
			get { return m_Id.GetInt64(); }
			set { m_Id.Value = value; }
		}

        /// <summary>
        /// Holds the Id of the owning LayoutDeImportacaoDfe row; that link is how the layout's
        /// after-select handler finds these rows.
        /// </summary>
        public Int64 LayoutId
        {
            get { return m_LayoutId.GetInt64(); }
            set { m_LayoutId.Value = value; }
        }

        /// <summary>
        /// Stored as Int32, unlike the Int64 identifiers above.
        /// </summary>
        public Int32 Tabela
	    {
	        get { return m_Tabela.GetInt32(); }
	        set { m_Tabela.Value = value; }
	    }

        /// <summary>
        /// Text column; its field is built with a plain number instead of a DbType.
        /// </summary>
        public String NomeCampo
        {
            get { return m_NomeCampo.GetString(); }
            set { m_NomeCampo.Value = value; }
        }

        /// <summary>
        /// Text column read through GetString, with a larger number passed to its field than
        /// NomeCampo.
        /// </summary>
        public String CaminhoXml
        {
            get { return m_CaminhoXml.GetString(); }
            set { m_CaminhoXml.Value = value; }
        }

		#endregion // Properties
	}

    /// <summary>
    /// Header row of an import layout. Besides its own columns it carries four in-memory lists of
    /// child rows that are not table columns and are filled by the after-select handler.
    /// </summary>
    public class LayoutDeImportacaoDfe : TableAdapter
    {
        #region Constructors

        public LayoutDeImportacaoDfe()
            : base(LayoutDeImportacaoDfe.Definition.TableName, false)
        {
            // The lists start empty so code can iterate them on a new, unselected layout without
            // null checks.
            CamposDoLayoutDfe = new List<LayoutDeImportacaoCampos>();
            TagsDoLayoutDfe = new List<LayoutDeImportacaoTag>();
            MunicipiosDoLayoutDfe = new List<LayoutDeImportacaoMunicipios>();
            CamposDeUsuarioDoLayoutDfe = new List<LayoutDeImportacaoCampoDeUsuario>();

            // Handlers are attached in the default constructor, so the copy constructor, which
            // chains to it, gets them too.
            OnAfterSelect += ModeloXml_OnAfterSelect;
            OnBeforeRemove += OnBeforeRemove_OnAfterSelect;
        }

        /// <summary>
        /// Removal guard, attached to OnBeforeRemove despite its name. It looks up received
        /// documents that reference this layout's CodigoLayout and throws if it finds one, so the
        /// exception reaches whatever raised the remove event.
        /// </summary>
        private void OnBeforeRemove_OnAfterSelect(object sender, TableAdapterEventArgs e)
        {
            var documentos = DBInvOne.CreateObject<DocReceived>();
            // Top = 1 limits the query to a single row, because only whether any match exists
            // matters, not how many there are.
            var queryDeValidacao = new TableQuery(documentos, false)
            {
                Top = 1
            };
            // Matches on the layout code, not the numeric Id, so documents are linked to a layout
            // by CodigoLayout.
            queryDeValidacao.Where.Add(new QueryParam(documentos.Collumns[DocReceived.FieldsName.CodigoLayout], CodigoLayout));

            // Any() on the at most one fetched row gives true as soon as one document uses this
            // code; an empty result lets the removal proceed.
            var existeMovimento = documentos.FillCollection<DocReceived>(queryDeValidacao).ToList().Any();

            if (existeMovimento)
            {
                // The message embeds the layout code, e.g. code "X1" gives "Configuração com o
                // código [X1] possui movimento...".
                throw new Exception("Configuração com o código [" + CodigoLayout + "] possui movimento, portanto não pode ser removida.");
            }

        }

        /// <summary>
        /// Replaces all four child lists with fresh database results each time it runs; earlier
        /// contents, including unsaved edits to the lists, are discarded rather than merged.
        /// </summary>
        private void ModeloXml_OnAfterSelect(object sender, TableAdapterEventArgs e)
        {
            // Each query filters the child table's LayoutId column by this row's current Id, so
            // the Id must already be loaded when the handler runs.
            CamposDoLayoutDfe = DBInvOne.GetAll<LayoutDeImportacaoCampos>(
                new KeyValuePair<string, object>(LayoutDeImportacaoCampos.FieldsName.LayoutId, Id));
            TagsDoLayoutDfe = DBInvOne.GetAll<LayoutDeImportacaoTag>(
                new KeyValuePair<string, object>(LayoutDeImportacaoTag.FieldsName.LayoutId, Id));
            MunicipiosDoLayoutDfe = DBInvOne.GetAll<LayoutDeImportacaoMunicipios>(
                new KeyValuePair<string, object>(LayoutDeImportacaoMunicipios.FieldsName.LayoutId, Id));
            CamposDeUsuarioDoLayoutDfe = DBInvOne.GetAll<LayoutDeImportacaoCampoDeUsuario>(
                new KeyValuePair<string, object>(LayoutDeImportacaoCampoDeUsuario.FieldsName.LayoutId, Id));
        }

        /// <summary>
        /// Copy constructor; chaining to this() creates the empty lists and attaches both handlers
        /// before CopyBy copies the source row.
        /// </summary>
        public LayoutDeImportacaoDfe(LayoutDeImportacaoDfe pIntegracaoXmlXml) : this()
        {
            CopyBy(pIntegracaoXmlXml);
        }

        #endregion // Constructors

        #region Struct

        public struct Definition
        {
            public static readonly string TableName = "LayoutDeImportacaoDfe";
        }

        /// <summary>
        /// Column names of the header table; CodigoLayout here is the value the removal guard
        /// compares against DocReceived.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string Descricao = "Descricao";
            public static readonly string VersaoLayout = "VersaoLayout";
            public static readonly string CodigoLayout = "CodigoLayout";
            public static readonly string MultiplosItens = "MultiplosItens";
            public static readonly string Modelo = "Modelo";
            public static readonly string TagPadrao = "TagPadrao";
            public static readonly string Inativo = "Inativo";
            public static readonly string Xml = "Xml";
            public static readonly string DateAdd = "DateAdd";
            public static readonly string Usuario = "Usuario";
            public static readonly string Maquina = "Maquina";
            public static readonly string DataUltimaAlteracao = "DataUltimaAlteracao";
            public static readonly string TagItemPadrao = "TagItemPadrao";
        }

        /// <summary>
        /// Captions for the header columns, used only by the field declarations below.
        /// </summary>
        private struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string Descricao = "Descrição";
            public static readonly string VersaoLayout = "Versão";
            public static readonly string CodigoLayout = "Código do Layout";
            public static readonly string MultiplosItens = "Múltiplos Itens";
            public static readonly string Modelo = "Modelo";
            public static readonly string TagPadrao = "TagPadrao";
            public static readonly string Inativo = "Inativo";
            public static readonly string Xml = "Xml";
            public static readonly string DateAdd = "Data de Criação";
            public static readonly string Usuario = "Usuário";
            public static readonly string Maquina = "Máquina";
            public static readonly string DataUltimaAlteracao = "Data da Última Alteração";
            public static readonly string TagItemPadrao = "Tag Padrão do Item";
        }

        #endregion // Struct

        #region Fields

        TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);
        TableAdapterField m_Descricao = new TableAdapterField(FieldsName.Descricao, FieldsDescription.Descricao, 100);
        TableAdapterField m_VersaoLayout = new TableAdapterField(FieldsName.VersaoLayout, FieldsDescription.VersaoLayout, 100);
        TableAdapterField m_CodigoLayout = new TableAdapterField(FieldsName.CodigoLayout, FieldsDescription.CodigoLayout, 100);
        TableAdapterField m_MultiplosItens = new TableAdapterField(FieldsName.MultiplosItens, FieldsDescription.MultiplosItens, DbType.Boolean);
        TableAdapterField m_Modelo = new TableAdapterField(FieldsName.Modelo, FieldsDescription.Modelo, 200);
        TableAdapterField m_TagPadrao = new TableAdapterField(FieldsName.TagPadrao, FieldsDescription.TagPadrao, 500);
        TableAdapterField m_Inativo = new TableAdapterField(FieldsName.Inativo, FieldsDescription.Inativo, DbType.Boolean);
        /// <summary>
        /// Xml is stored as binary, while DadoDaConversao carries XML as a string.
        /// </summary>
        TableAdapterField m_Xml = new TableAdapterField(FieldsName.Xml, FieldsDescription.Xml, DbType.Binary);
        TableAdapterField m_DateAdd = new TableAdapterField(FieldsName.DateAdd, FieldsDescription.DateAdd, DbType.DateTime);
        TableAdapterField m_Usuario = new TableAdapterField(FieldsName.Usuario, FieldsDescription.Usuario, 100);
        TableAdapterField m_Maquina = new TableAdapterField(FieldsName.Maquina, FieldsDescription.Maquina, 100);
        TableAdapterField m_DataUltimaAlteracao = new TableAdapterField(FieldsName.DataUltimaAlteracao, FieldsDescription.DataUltimaAlteracao, DbType.DateTime);
        TableAdapterField m_TagItemPadrao = new TableAdapterField(FieldsName.TagItemPadrao, FieldsDescription.TagItemPadrao, 500);

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Child collections held in memory only, with no TableAdapterField; they are refreshed by
        /// the after-select handler.
        /// </summary>
        public List<LayoutDeImportacaoCampos> CamposDoLayoutDfe { get; set; }
        public List<LayoutDeImportacaoTag> TagsDoLayoutDfe { get; set; }
        public List<LayoutDeImportacaoMunicipios> MunicipiosDoLayoutDfe { get; set; }
        public List<LayoutDeImportacaoCampoDeUsuario> CamposDeUsuarioDoLayoutDfe { get; set; }

        public Int64 Id
        {
            get { return m_Id.GetInt64(); }
            set { m_Id.Value = value; }
        }

        public String Descricao {
            get { return m_Descricao.GetString(); }
            set { m_Descricao.Value = value; }
        }

        public String VersaoLayout {
            get { return m_VersaoLayout.GetString(); }
            set { m_VersaoLayout.Value = value; }
        }

        public String CodigoLayout {
            get { return m_CodigoLayout.GetString(); }
            set { m_CodigoLayout.Value = value; }
        }

        /// <summary>
        /// Read through GetBool, like Inativo below.
        /// </summary>
        public Boolean  MultiplosItens {
            get { return m_MultiplosItens.GetBool(); }
            set { m_MultiplosItens.Value = value; }
        }

        public String Modelo {
            get { return m_Modelo.GetString(); }
            set { m_Modelo.Value = value; }
        }

        public String TagPadrao {
            get { return m_TagPadrao.GetString(); }
            set { m_TagPadrao.Value = value; }
        }

        public Boolean  Inativo {
            get { return m_Inativo.GetBool(); }
            set { m_Inativo.Value = value; }
        }

        public Byte[] Xml
        {
            // Any value that is not a byte array, such as an unset or null field, yields an empty
            // array, so callers always get a non-null result; e.g. a row with no XML returns
            // length 0.
            get { return ((m_Xml.Value as byte[]) ?? new byte[] {}); }
            set { m_Xml.Value = value; }
        }

        /// <summary>
        /// DateTime column read through GetDateTime.
        /// </summary>
        public DateTime DateAdd {
            get { return m_DateAdd.GetDateTime(); }
            set { m_DateAdd.Value = value; }
        }

        public String Usuario {
            get { return m_Usuario.GetString(); }
            set { m_Usuario.Value = value; }
        }

        public String Maquina {
            get { return m_Maquina.GetString(); }
            set { m_Maquina.Value = value; }
        }

        /// <summary>
        /// Read through GetDateTime, like DateAdd.
        /// </summary>
        public DateTime DataUltimaAlteracao {
            get { return m_DataUltimaAlteracao.GetDateTime(); }
            set { m_DataUltimaAlteracao.Value = value; }
        }

        /// <summary>
        /// Text field for the item tag, alongside TagPadrao.
        /// </summary>
        public String TagItemPadrao {
            get { return m_TagItemPadrao.GetString(); }
            set { m_TagItemPadrao.Value = value; }
        }
        #endregion // Properties
    }
}
