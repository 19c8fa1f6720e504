namespace Nampula.DI.B1.UserPermissions
{
    // level of a SAP Business One user permission: read only (view) or full (read and write)
    public enum PermissionType
    {
        View = 1,
        ReadAndWrite = 2,
    }
}
