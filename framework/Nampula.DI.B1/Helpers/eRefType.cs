namespace Nampula.DI.B1.Helpers
{
    // how a referenced document is given: by its entry in the company or typed by hand
    public enum eRefType
    {
        rtEntry = 0,
        rtManually = 1,
    }
}
