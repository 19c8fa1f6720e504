namespace Nampula.DI
{
    /// <summary>O que o SaveLines deve fazer com um registro.</summary>
    public enum eState
    {
        Unchanged,
        New,
        Modified,
        Delete,
        // Outros nomes dos mesmos estados
        NoneRecord = Unchanged,
        dsNone = Unchanged,
        sNone = Unchanged,
        Insert = New,
        StateInsert = New,
        eStateNew = New,
        tsStateNew = New,
        dsAdd = New,
        eAdd = New,
        smAdd = New,
        EDIT = Modified,
        UpdateRecord = Modified,
        Update = Modified,
        StateUpdate = Modified,
        dsEdit = Modified,
        Removed = Delete,
        Deleted = Delete,
        Remove = Delete,
        eStateDeleted = Delete
    }
}
