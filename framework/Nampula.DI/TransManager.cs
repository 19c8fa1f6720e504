using System;
using System.Data;

namespace Nampula.DI
{
    /// <summary>
    /// The thread's transaction seen as a scope: using (var t = TransManager.GetTrans()) { ...; t.Complete(); }
    /// Nested scopes (an inner scope joins the open one; only the outermost commits; not completed = rolled back).
    /// </summary>
    public class TransManager : IDisposable
    {
        readonly ThreadTransaction m_Trans;

        TransManager(ThreadTransaction pTrans)
        {
            m_Trans = pTrans;
        }

        public static TransManager GetTrans()
        {
            return GetTrans("default", true);
        }

        /// <summary>pName names the connection (only "default" exists); atomic opens a database transaction,
        /// otherwise the commands share the connection and are committed one by one.</summary>
        public static TransManager GetTrans(string pName, bool atomic = false)
        {
            return new TransManager(new ThreadTransaction(atomic));
        }

        public IDbConnection Connection => m_Trans.Connection;

        public void Complete() => m_Trans.Commit();

        public void Dispose() => m_Trans.Dispose();
    }
}
