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

    /// <summary>How a condition (or a group of conditions) joins the ones before it.</summary>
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
