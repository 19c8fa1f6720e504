namespace Nampula.DI.B1.Helpers
{
    // como um documento referenciado é informado: pela sua entrada na empresa ou digitado à mão
    public enum eRefType
    {
        rtEntry = 0,
        rtManually = 1,
    }
}
