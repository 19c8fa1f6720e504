namespace Nampula.DI
{
    /// <summary>O que o SaveLines deve fazer com um registro.</summary>
    public enum eState
    {
        Unchanged,
        New,
        Modified,
        Delete
    }
}
