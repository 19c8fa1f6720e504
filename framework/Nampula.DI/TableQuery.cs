using System.Collections.Generic;

namespace Nampula.DI
{
    /// <summary>
    /// Um SELECT sobre uma tabela (ou sobre o UNION ALL de InternalQuery, com o nome Alias): Fields, Joins, Where e Wheres
    /// (grupos), OrderBy e Top. O SqlDialectFactory.Generator.GetSelectStatment escreve o SQL.
    /// </summary>
    public class TableQuery
    {
        public TableQuery()
        {
            Fields = new TableAdapterFieldCollection();
        }

        /// <param name="pIncludeAllMyColumns">true: Fields começa com todas as colunas da tabela; false: vazio (todas as colunas
        /// são lidas, SELECT *, até que campos sejam incluídos).</param>
        /// <param name="alias">T0 se não informado: quem chama pega colunas da tabela principal de outros objetos TableQuery sem alias.</param>
        public TableQuery(TableAdapter pTable, bool pIncludeAllMyColumns = false, string alias = "T0")
        {
            Table = pTable;
            m_Alias = alias;
            pTable.QueryAlias = alias;
            Fields = pIncludeAllMyColumns ? new TableAdapterFieldCollection(pTable.Collumns) : new TableAdapterFieldCollection();
        }

        public TableAdapter Table { get; }
        string m_DbName;
        /// <summary>Banco (schema) de onde a tabela é lida; o da própria tabela se não for definido.</summary>
        public string DbName
        {
            get => m_DbName ?? Table?.DBName;
            set => m_DbName = value;
        }

        string m_TableName;
        /// <summary>Tabela lida; a própria tabela se não for definida (mesmas colunas em outra tabela).</summary>
        public string TableName
        {
            get => m_TableName ?? Table?.TableName;
            set => m_TableName = value;
        }

        public bool Distinct { get; set; }

        string m_Alias;
        public string Alias
        {
            get => m_Alias;
            set
            {
                m_Alias = value;
                if (Table != null)
                    Table.QueryAlias = value;
            }
        }

        public TableAdapterFieldCollection Fields { get; set; }
        public WhereCollection Where { get; set; } = new WhereCollection();
        public List<WhereCollection> Wheres { get; set; } = new List<WhereCollection>();
        public List<Join> Joins { get; set; } = new List<Join>();
        public List<OrderBy> OrderBy { get; set; } = new List<OrderBy>();
        /// <summary>Linhas a ler no máximo; 0 = todas.</summary>
        public int Top { get; set; }
        /// <summary>Consultas cujo UNION ALL é lido no lugar de uma tabela.</summary>
        public List<TableQuery> InternalQuery { get; set; } = new List<TableQuery>();
    }
}
