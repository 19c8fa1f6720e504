using System;
using System.Data;

namespace Nampula.DI
{
    /// <summary>
    /// A transação da thread vista como escopo: using (var t = TransManager.GetTrans()) { ...; t.Complete(); }
    /// Escopos aninhados (um escopo interno se junta ao aberto; só o mais externo faz o commit; não completado = rollback).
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

        /// <summary>pName dá o nome da conexão (só existe "default"); atomic abre uma transação de banco,
        /// senão os comandos compartilham a conexão e são confirmados um a um.</summary>
        public static TransManager GetTrans(string pName, bool atomic = false)
        {
            return new TransManager(new ThreadTransaction(atomic));
        }

        public IDbConnection Connection => m_Trans.Connection;

        public void Complete() => m_Trans.Commit();

        public void Dispose() => m_Trans.Dispose();
    }
}
