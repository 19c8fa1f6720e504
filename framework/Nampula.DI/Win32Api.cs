using System;

namespace Nampula.DI
{
    // helpers around the process the library runs in
    public static class Win32Api
    {
        // hands the memory that a long import left behind back (a full collection, finalizers included)
        public static void ClearMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
