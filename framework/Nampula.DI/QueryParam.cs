namespace Nampula.DI
{
    /// <summary>
    /// A condition on a column: Field Condition Value1 (Value1 .. Value2 for a range), or Field Condition Value1Column
    /// when comparing two columns (joins).
    /// </summary>
    public class QueryParam
    {
        public QueryParam(TableAdapterField pField)
            : this(pField, eCondition.Equal, null)
        { }

        public QueryParam(TableAdapterField pField, object pValue)
            : this(pField, eCondition.Equal, pValue)
        { }

        public QueryParam(TableAdapterField pField, eCondition pCondition)
            : this(pField, pCondition, null)
        { }

        public QueryParam(TableAdapterField pField, eCondition pCondition, object pValue)
        {
            Field = pField;
            Condition = pCondition;
            Value1 = pValue;
        }

        /// <summary>Field between pValue1 and pValue2 (both included).</summary>
        public QueryParam(TableAdapterField pField, object pValue1, object pValue2)
            : this(pField, eCondition.Between, pValue1)
        {
            Value2 = pValue2;
        }

        /// <summary>A condition on a column named pFieldName of the query's table.</summary>
        public QueryParam(string pFieldName, System.Data.DbType pDbType, object pValue, eCondition pCondition)
            : this(new TableAdapterField(pFieldName, pFieldName, pDbType), pCondition, pValue)
        { }

        public TableAdapterField Field { get; set; }
        public eCondition Condition { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }
        /// <summary>Column compared with Field instead of Value1 (join conditions).</summary>
        public QueryParam Value1Column { get; set; }
        /// <summary>Joins this condition to the one before it.</summary>
        public eRelationship Relationship { get; set; }
    }
}
