/*
 * Maps one row of the ConfiguracaoDeImpressaoNfe table onto typed properties. Each private
 * TableAdapterField pairs a column name from FieldsName with a label from FieldsDescription. Each
 * public property reads that field through a typed getter and writes straight to its Value, so the
 * adapter's field objects hold all the state. PrioridadeEnum adds an enum view over the same
 * Prioridade column.
 */
using Nampula.DI;
using System.Data;

namespace InvoiceOne.DI.Impressao.Impressora
{
    /// <summary>
    /// Configuração de impressora armazenada no banco de dados
    /// </summary>
    public class ConfiguracaoDeImpressao : TableAdapter
    {

        /// <summary>
        /// Id is the only field built with both trailing boolean flags set to true; every other
        /// Int32 field passes false for both.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_IdCompania = new TableAdapterField(FieldsName.IdCompania, FieldsDescription.IdCompania, DbType.Int32, 11, 0, false, false);
        /// <summary>
        /// Text columns use the three-argument constructor with a length of 300 and no explicit
        /// DbType; CaminhoImpressoraPdf uses the same form.
        /// </summary>
        private readonly TableAdapterField m_NomeImpressora = new TableAdapterField(FieldsName.NomeImpressora, FieldsDescription.NomeImpressora, 300);
        private readonly TableAdapterField m_QuantidadePagina = new TableAdapterField(FieldsName.QuantidadePagina, FieldsDescription.QuantidadePagina, DbType.Int32, 11, 0, false, false);
        private readonly TableAdapterField m_ModeloDocumento = new TableAdapterField(FieldsName.ModeloDocumento, FieldsDescription.ModeloDocumento, DbType.Int32, 11, 0, false, false);
        private readonly TableAdapterField m_Serie = new TableAdapterField(FieldsName.Serie, FieldsDescription.Serie, DbType.Int32, 11, 0, false, false);
        /// <summary>
        /// Boolean columns pass only name, description and DbType, with no size or flags.
        /// </summary>
        private readonly TableAdapterField m_Agrupar = new TableAdapterField(FieldsName.Agrupar, FieldsDescription.Agrupar, DbType.Boolean);
        private readonly TableAdapterField m_ImpressoraPdf = new TableAdapterField(FieldsName.ImpressoraPdf, FieldsDescription.ImpressoraPdf, DbType.Boolean);
        private readonly TableAdapterField m_CaminhoImpressoraPdf = new TableAdapterField(FieldsName.CaminhoImpressoraPdf, FieldsDescription.CaminhoImpressoraPdf, 300);
        private readonly TableAdapterField m_Prioridade = new TableAdapterField(FieldsName.Prioridade, FieldsDescription.Prioridade, DbType.Int32, 11, 0, false, false);

        /// <summary>
        /// Passes the table name from Definition and false to TableAdapter; the field initializers
        /// above run before this base call, so every field already exists when it runs.
        /// </summary>
        public ConfiguracaoDeImpressao() : base(Definition.TableName, false)
        {
        }


        /// <summary>
        /// Id configurado pelo db
        /// </summary>
        public int Id
        {
            // Reads convert the stored value through GetInt32, while writes assign the raw int to
            // Value; the other properties follow the same pattern with their own getter.
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        public int IdCompania
        {
            get { return m_IdCompania.GetInt32(); }
            set { m_IdCompania.Value = value; }
        }

        public string NomeImpressora
        {
            get { return m_NomeImpressora.GetString(); }
            set { m_NomeImpressora.Value = value; }
        }

        public int QuantidadePagina
        {
            get { return m_QuantidadePagina.GetInt32(); }
            set { m_QuantidadePagina.Value = value; }
        }

        public int Serie
        {
            get { return m_Serie.GetInt32(); }
            set { m_Serie.Value = value; }
        }

        public int ModeloDocumento
        {
            get { return m_ModeloDocumento.GetInt32(); }
            set { m_ModeloDocumento.Value = value; }
        }

        public bool Agrupar
        {
            get { return m_Agrupar.GetBool(); }
            set { m_Agrupar.Value = value; }
        }

        public bool ImpressoraPdf
        {
            get { return m_ImpressoraPdf.GetBool(); }
            set { m_ImpressoraPdf.Value = value; }
        }

        public string CaminhoImpressoraPdf
        {
            get { return m_CaminhoImpressoraPdf.GetString(); }
            set { m_CaminhoImpressoraPdf.Value = value; }
        }

        public int Prioridade
        {
            get { return m_Prioridade.GetInt32(); }
            set { m_Prioridade.Value = value; }
        }

        /// <summary>
        /// Enum view of Prioridade that stores nothing of its own.
        /// </summary>
        public PrioridadeImpressaoEnum PrioridadeEnum
        {
            // Plain cast with no range check: a stored Prioridade of 7 with no matching member
            // still comes back as (PrioridadeImpressaoEnum)7.
            get { return (PrioridadeImpressaoEnum)Prioridade; }
            // Writes go through Prioridade, so the enum's integer value lands in m_Prioridade.
            set { Prioridade = (int)value; }
        }

        public struct Definition
        {
            /// <summary>
            /// Table name handed to the base constructor; changing it points the adapter at a
            /// different table.
            /// </summary>
            public static readonly string TableName = "ConfiguracaoDeImpressaoNfe";
        }

        public struct FieldsName
        {
            /// <summary>
            /// Column names each field binds to; renaming one changes which column the adapter
            /// reads and writes for that property.
            /// </summary>
            public static readonly string Id = "Id";
            public static readonly string IdCompania = "IdCompania";
            public static readonly string NomeImpressora = "NomeImpressora";
            public static readonly string QuantidadePagina = "QuantidadePagina";
            public static readonly string ModeloDocumento = "ModeloDocumento";
            public static readonly string Serie = "Serie";
            public static readonly string Agrupar = "Agrupar";
            public static readonly string ImpressoraPdf = "ImpressoraPdf";
            public static readonly string CaminhoImpressoraPdf = "CaminhoImpressoraPdf";
            public static readonly string Prioridade = "Prioridade";
        }

        public struct FieldsDescription
        {
            /// <summary>
            /// Labels passed as the description argument of each field, kept separate from the
            /// column names above.
            /// </summary>
            public static readonly string Id = "Id";
            public static readonly string IdCompania = "Id Empresa";
            public static readonly string NomeImpressora = "Nome da Impressora";
            public static readonly string QuantidadePagina = "Quantidade de paginas";
            public static readonly string ModeloDocumento = "Modelo do Documento";
            public static readonly string Serie = "Série";
            public static readonly string Agrupar = "Agrupar";
            public static readonly string ImpressoraPdf = "Impressora PDF";
            public static readonly string CaminhoImpressoraPdf = "Caminho Impressora PDF";
            public static readonly string Prioridade = "Prioridade";
        }
    }
}
