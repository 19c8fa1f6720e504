using System;

namespace Nampula.DI
{
    // utilitários em torno do processo em que a biblioteca executa
    public static class Win32Api
    {
        // devolve a memória que uma importação longa deixou (uma coleta completa, finalizadores incluídos)
        public static void ClearMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
