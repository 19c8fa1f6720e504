using System.Collections.Generic;

namespace Nampula.DI
{
    /// <summary>
    /// A SELECT over a table (or over the UNION ALL of InternalQuery, named Alias): Fields, Joins, Where and Wheres
    /// (groups), OrderBy and Top. SqlDialectFactory.Generator.GetSelectStatment writes the SQL.
    /// </summary>
    public class TableQuery
    {
        public TableQuery()
        {
            Fields = new TableAdapterFieldCollection();
        }

        /// <param name="pIncludeAllMyColumns">true: Fields starts with every column of the table; false: empty (all columns
        /// are read, SELECT *, until fields are added).</param>
        /// <param name="alias">T0 unless told: the callers take columns of the main table from other TableQuery objects without alias.</param>
        public TableQuery(TableAdapter pTable, bool pIncludeAllMyColumns = false, string alias = "T0")
        {
            Table = pTable;
            m_Alias = alias;
            pTable.QueryAlias = alias;
            Fields = pIncludeAllMyColumns ? new TableAdapterFieldCollection(pTable.Collumns) : new TableAdapterFieldCollection();
        }

        public TableAdapter Table { get; }
        string m_DbName;
        /// <summary>Database (schema) the table is read from; the table's own unless set.</summary>
        public string DbName
        {
            get => m_DbName ?? Table?.DBName;
            set => m_DbName = value;
        }

        string m_TableName;
        /// <summary>Table read; the table's own unless set (same columns in another table).</summary>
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
        /// <summary>Rows to read at most; 0 = all.</summary>
        public int Top { get; set; }
        /// <summary>Queries whose UNION ALL is read instead of a table.</summary>
        public List<TableQuery> InternalQuery { get; set; } = new List<TableQuery>();
    }
}
