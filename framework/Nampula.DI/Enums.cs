namespace Nampula.DI
{
    public enum eCondition
    {
        Equal,
        NotEqual,
        Lower,
        LessOrEqual,
        GreaterOrEquals,
        Like,
        NotLike,
        In,
        NotIn,
        IsNull,
        IsNotNull,
        Between,
        // Nem nulo nem vazio (texto ou binário de tamanho maior que zero)
        NotEmpty,
        // Outros nomes das mesmas condições
        IN = In,
        NotIN = NotIn,
        Equals = Equal,
        EQUALS = Equal,
        EqualTo = Equal,
        Different = NotEqual,
        Differ = NotEqual,
        NotNull = IsNotNull,
        MoreOrEqualTo = GreaterOrEquals,
        LessThanOrEqual = LessOrEqual,
        LessOrEqualTo = LessOrEqual,
        LessEqual = LessOrEqual
    }

    /// <summary>Como uma condição (ou um grupo de condições) se junta às anteriores.</summary>
    public enum eRelationship
    {
        And,
        Or,
        // Outros nomes
        AND = And,
        OR = Or
    }

    public enum eOrder
    {
        Asc,
        DESC,
        // Outros nomes da ordem decrescente
        Desc = DESC,
        Descending = DESC,
        Descendent = DESC
    }

    public enum eJoinRelationShip
    {
        Inner,
        Left,
        Full,
        // Outros nomes das mesmas junções
        jrs_INNER = Inner,
        INNER_JOIN = Inner,
        LEFT = Left,
        LeftJoin = Left,
        eLeftJoin = Left,
        jrFullOutJoin = Full
    }
}
