/*
 * Maps the ConfiguracaoDeRecebimento table through the Nampula TableAdapter base. It has two
 * columns, an Int32 EntidadeId and a CompanyDb text of length 200. Each column is held in a
 * TableAdapterField and exposed through a typed property.
 */
using Nampula.DI;
using System.Data;

namespace InvoiceOne.DI.Importers
{
    public class ConfiguracaoDeRecebimento : TableAdapter
    {
        public struct Definition
        {
            public static readonly string TableName = "ConfiguracaoDeRecebimento";
        }

        public struct FieldsName
        {		
		    public static readonly string EntidadeId = "EntidadeId";
		    public static readonly string CompanyDb = "CompanyDb";
        }

        public struct FieldsDescription
        {		 
		    public static readonly string EntidadeId = "ID";
		    public static readonly string CompanyDb = "CompanyDb";
        }

        #region Lista de campos da tabela do banco de dados
        private TableAdapterField m_EntidadeId 
            = new TableAdapterField(FieldsName.EntidadeId, 
                FieldsDescription.EntidadeId, DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_CompanyDb 
            = new TableAdapterField(FieldsName.CompanyDb,
                FieldsDescription.CompanyDb, 200);
        #endregion

        public ConfiguracaoDeRecebimento() : 
            base(Definition.TableName, false)
        {
        }

        /// <summary>
        /// Chains to the default constructor so the table name is set before CopyBy copies the
        /// other instance's field values.
        /// </summary>
        public ConfiguracaoDeRecebimento(ConfiguracaoDeRecebimento configuracao) : this()
        {
            this.CopyBy(configuracao);
        }

        /// <summary>
        /// Empty override, so calling Create on this adapter does nothing.
        /// </summary>
        public override void Create()
        {
        }

        #region Acesso ao valor dos campos do objeto
        /// <summary>
        /// Values live in the TableAdapterField objects, so reads convert through GetInt32 or
        /// GetString and writes store the raw value.
        /// </summary>
        public int EntidadeId
        {
            get { return m_EntidadeId.GetInt32(); }
            set { m_EntidadeId.Value = value; }
        }

        public string CompanyDb
        {
            get { return m_CompanyDb.GetString(); }
            set { m_CompanyDb.Value = value; }
        }
        #endregion
    }
}
