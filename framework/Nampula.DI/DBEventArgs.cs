using System;

namespace Nampula.DI
{
    public class DBEventArgs : EventArgs
    {
        public DBEventArgs(Version pOldVersion)
        {
            OldVersion = pOldVersion;
        }

        /// <summary>Versão que o banco tinha antes do Start (0.0 quando acabou de ser criado).</summary>
        public Version OldVersion { get; }
    }
}
