namespace Nampula.DI
{
    /// <summary>What SaveLines must do with a record.</summary>
    public enum eState
    {
        Unchanged,
        New,
        Modified,
        Delete
    }
}
