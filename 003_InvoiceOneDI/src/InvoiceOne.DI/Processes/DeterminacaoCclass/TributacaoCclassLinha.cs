/*
 * Maps the TributacaoCclassLinha table: each row holds an int TributacaoId, a type text, a
 * classification code and description, two decimal reductions and four flags. As in
 * TributacaoCclass, typed properties wrap TableAdapterField values, while CST and TributacaoCclass
 * have no field and live only in memory. The constructor subscribes to OnAfterCreate, whose
 * handler decodes the embedded regras_cclass bytes as UTF-8 and passes the text to
 * ServicoTributacaoCclass.CadastrarPorArquivo to load the rules. Any exception in that load is
 * swallowed, so whatever was written before a failure stays and the caller is not told.
 */
using Nampula.DI;
using System.Data;
using Resources = InvoiceOne.DI.Properties.Resources;

namespace InvoiceOne.DI.Processes.DeterminacaoCclass
{
    public class TributacaoCclassLinha : TableAdapter
    {
      
        /// <summary>
        /// Built with the same two extra true arguments as the Id of TributacaoCclass.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_TributacaoId = new TableAdapterField(FieldsName.TributacaoId, FieldsDescription.TributacaoId, DbType.Int32);
        /// <summary>
        /// Stored as text of up to 60 characters, not as a TipoDeAliquota Id.
        /// </summary>
        private TableAdapterField m_TipoAliquota = new TableAdapterField(FieldsName.TipoAliquota, FieldsDescription.TipoAliquota, 60);
        private TableAdapterField m_cClassTrib = new TableAdapterField(FieldsName.cClassTrib, FieldsDescription.cClassTrib, 60);
        private TableAdapterField m_DescricaoClassTrib = new TableAdapterField(FieldsName.DescricaoClassTrib, FieldsDescription.DescricaoClassTrib, 300);
        /// <summary>
        /// Decimal columns, while ClassificacaoTributaria carries these two values as double, so
        /// values from that shape need an explicit decimal conversion.
        /// </summary>
        private TableAdapterField m_pRedIBS = new TableAdapterField(FieldsName.pRedIBS, FieldsDescription.pRedIBS, DbType.Decimal);
        private TableAdapterField m_pRedCBS = new TableAdapterField(FieldsName.pRedCBS, FieldsDescription.pRedCBS, DbType.Decimal);
        /// <summary>
        /// Four boolean columns that match the same-named bools on ClassificacaoTributaria.
        /// </summary>
        private TableAdapterField m_IndRedutorBC = new TableAdapterField(FieldsName.IndRedutorBC, FieldsDescription.IndRedutorBC, DbType.Boolean);
        private TableAdapterField m_IndTribRegular = new TableAdapterField(FieldsName.IndTribRegular, FieldsDescription.IndTribRegular, DbType.Boolean);
        private TableAdapterField m_IndCredPresOper = new TableAdapterField(FieldsName.IndCredPresOper, FieldsDescription.IndCredPresOper, DbType.Boolean);
        private TableAdapterField m_IndEstornoCred = new TableAdapterField(FieldsName.IndEstornoCred, FieldsDescription.IndEstornoCred, DbType.Boolean);
    
        public struct Definition
        {
            /// <summary>
            /// Passed to the base constructor as the mapped table name.
            /// </summary>
            public static readonly string TableName = "TributacaoCclassLinha";
        }

        public struct FieldsName
        {
            /// <summary>
            /// Column keys, each the first argument of its TableAdapterField.
            /// </summary>
            public static readonly string Id = "Id";
            public static readonly string TributacaoId = "TributacaoId";
            public static readonly string TipoAliquota = "TipoAliquota";
            public static readonly string cClassTrib = "cClassTrib";
            public static readonly string DescricaoClassTrib = "DescricaoClassTrib";
            public static readonly string pRedIBS = "pRedIBS";
            public static readonly string pRedCBS = "pRedCBS";
            public static readonly string IndRedutorBC = "IndRedutorBC";
            public static readonly string IndTribRegular = "IndTribRegular";
            public static readonly string IndCredPresOper = "IndCredPresOper";
            public static readonly string IndEstornoCred = "IndEstornoCred";
        }

        public struct FieldsDescription
        {
            /// <summary>
            /// Captions can differ sharply from keys: for example, key TributacaoId carries caption
            /// Código Alíquota.
            /// </summary>
            public static readonly string Id = "ID";
            public static readonly string TributacaoId = "Código Alíquota";
            public static readonly string TipoAliquota = "Alíquota";
            public static readonly string cClassTrib = "Classificação Tributária";
            public static readonly string DescricaoClassTrib = "Descrição";
            public static readonly string pRedIBS = "% de Redução IBS";
            public static readonly string pRedCBS = "% de Redução CBS";
            public static readonly string IndRedutorBC = "Redução BC";
            public static readonly string IndTribRegular = "Tributação Regular";
            public static readonly string IndCredPresOper = "Crédito Presumido";
            public static readonly string IndEstornoCred = "Estorno de Crédito";
        }


        public TributacaoCclassLinha()
            : base(Definition.TableName)
        {
            // Loading is tied to this event, so the rule lines are written only when the base
            // raises OnAfterCreate.
            OnAfterCreate += new TableAdapterEventHandler(TributacaoCclassLinha_OnAfterCreate);
        }

        /// <summary>
        /// The load runs through the service rather than building rows here, so the rule text is
        /// parsed and stored by CadastrarPorArquivo.
        /// </summary>
        private void TributacaoCclassLinha_OnAfterCreate(object sender, TableAdapterEventArgs e)
        {
            // Covers both the decoding and the service call, so an exception from either is caught
            // and discarded.
            try
            {
                // A new service per load; no state is kept between loads.
                var acao = new Processes.DeterminacaoCclass.ServicoTributacaoCclass();
                // The resource is a byte array; Encoding.UTF8 turns invalid bytes into replacement
                // characters instead of throwing.
                var jsonRegras = System.Text.Encoding.UTF8.GetString(Resources.regras_cclass);
                acao.CadastrarPorArquivo(jsonRegras);
            }
            catch (System.Exception)
            {
            }
        }

        public TributacaoCclassLinha(TributacaoCclassLinha tributacaoCclassLinha)
           : this()
        {
            // Running this() first means the copy also subscribes the load handler before CopyBy
            // fills its fields.
            CopyBy(tributacaoCclassLinha);
        }
        /// <summary>
        /// Each property converts the field's Value on get and stores into it on set.
        /// </summary>
        public int Id { get { return m_Id.GetInt32(); } set { m_Id.Value = value; } }
        public int TributacaoId { get { return m_TributacaoId.GetInt32(); } set { m_TributacaoId.Value = value; } }
        public string cClassTrib { get { return m_cClassTrib.GetString(); } set { m_cClassTrib.Value = value; } }
        public string DescricaoClassTrib { get { return m_DescricaoClassTrib.GetString(); } set { m_DescricaoClassTrib.Value = value; } }
        public decimal pRedIBS { get { return m_pRedIBS.GetDecimal(); } set { m_pRedIBS.Value = value; } }
        public decimal pRedCBS { get { return m_pRedCBS.GetDecimal(); } set { m_pRedCBS.Value = value; } }
        public bool IndRedutorBC { get { return m_IndRedutorBC.GetBool(); } set { m_IndRedutorBC.Value = value; } }
        public bool IndTribRegular { get { return m_IndTribRegular.GetBool(); } set { m_IndTribRegular.Value = value; } }
        public bool IndCredPresOper { get { return m_IndCredPresOper.GetBool(); } set { m_IndCredPresOper.Value = value; } }
        public bool IndEstornoCred { get { return m_IndEstornoCred.GetBool(); } set { m_IndEstornoCred.Value = value; } }
        /// <summary>
        /// TipoAliquota is declared last among the mapped properties but reads the field declared
        /// third.
        /// </summary>
        public string TipoAliquota { get { return m_TipoAliquota.GetString(); } set { m_TipoAliquota.Value = value; } }
        /// <summary>
        /// CST and TributacaoCclass have no TableAdapterField, unlike the properties above, and
        /// neither constructor sets them, so both are null until assigned.
        /// </summary>
        public string CST { get; set; }
        public TributacaoCclass TributacaoCclass { get; set; }
    }
}
