namespace Nampula.DI
{
    /// <summary>
    /// Uma condição sobre uma coluna: Field Condition Value1 (Value1 .. Value2 para um intervalo), ou Field Condition Value1Column
    /// quando compara duas colunas (joins).
    /// </summary>
    public class QueryParam
    {
        public QueryParam(TableAdapterField pField)
            : this(pField, eCondition.Equal, null)
        { }

        public QueryParam(TableAdapterField pField, object pValue)
            : this(pField, eCondition.Equal, pValue)
        { }

        public QueryParam(TableAdapterField pField, int pValue)
            : this(pField, eCondition.Equal, (object)pValue)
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

        /// <summary>Field entre pValue1 e pValue2 (ambos incluídos).</summary>
        public QueryParam(TableAdapterField pField, object pValue1, object pValue2)
            : this(pField, eCondition.Between, pValue1)
        {
            Value2 = pValue2;
        }

        /// <summary>Field entre pValue1 e pValue2 (ambos incluídos).</summary>
        public QueryParam(TableAdapterField pField, int pValue1, object pValue2)
            : this(pField, (object)pValue1, pValue2)
        { }

        /// <summary>Uma condição sobre a coluna de nome pFieldName da tabela da consulta.</summary>
        public QueryParam(string pFieldName, System.Data.DbType pDbType, object pValue, eCondition pCondition)
            : this(new TableAdapterField(pFieldName, pFieldName, pDbType), pCondition, pValue)
        { }

        public TableAdapterField Field { get; set; }
        public eCondition Condition { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }
        /// <summary>Coluna comparada com Field no lugar de Value1 (condições de join).</summary>
        public QueryParam Value1Column { get; set; }
        /// <summary>Junta esta condição à anterior.</summary>
        public eRelationship Relationship { get; set; }
    }
}
