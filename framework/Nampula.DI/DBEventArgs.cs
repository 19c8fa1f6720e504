using System;

namespace Nampula.DI
{
    public class DBEventArgs : EventArgs
    {
        public DBEventArgs(Version pOldVersion)
        {
            OldVersion = pOldVersion;
        }

        /// <summary>Version the database had before Start (0.0 when it was just created).</summary>
        public Version OldVersion { get; }
    }
}
