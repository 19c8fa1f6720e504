namespace Nampula.DI.B1.UserPermissions
{
    // nível de uma autorização de usuário do SAP Business One: somente leitura (view) ou total (leitura e gravação)
    public enum PermissionType
    {
        View = 1,
        ReadAndWrite = 2,
    }
}
