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
        NotEmpty
    }

    /// <summary>Como uma condição (ou um grupo de condições) se junta às anteriores.</summary>
    public enum eRelationship
    {
        And,
        Or
    }

    public enum eOrder
    {
        Asc,
        DESC
    }

    public enum eJoinRelationShip
    {
        Inner,
        Left,
        Full
    }
}
