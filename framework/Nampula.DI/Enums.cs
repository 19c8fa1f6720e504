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
        Between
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
