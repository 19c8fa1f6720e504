using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Nampula.DI
{
    /// <summary>
    /// A transação de banco da thread (por trás do TransManager): uma conexão compartilhada por todos os comandos da thread
    /// enquanto está aberta. Uma aberta enquanto outra está aberta na thread se junta a ela; a que começou a transação
    /// do banco faz o commit. Descartada sem Commit, faz rollback (uma que se juntou condena a transação).
    /// </summary>
    internal class ThreadTransaction : IDisposable
    {
        [ThreadStatic]
        static ThreadTransaction s_current;

        readonly ThreadTransaction m_Root;
        DbConnection m_DbConnection;
        DbTransaction m_DbTransaction;
        bool m_OwnsTransaction;
        bool m_Doomed;
        bool m_Done;
        // o que o rollback desfaz nos objetos gravados na transação do banco (o Add devolve o registro a novo)
        readonly List<Action> m_AoDesfazer = new List<Action>();

        internal ThreadTransaction(bool pAtomic)
        {
            if (s_current != null)
                m_Root = s_current;
            else
            {
                m_DbConnection = Nampula.DI.Connection.Instance.OpenConnection();
                s_current = this;
            }
            if (pAtomic && Root.m_DbTransaction == null)
            {
                Root.m_DbTransaction = Root.m_DbConnection.BeginTransaction();
                Root.m_Doomed = false;
                m_OwnsTransaction = true;
            }
        }

        internal static ThreadTransaction Current => s_current;

        ThreadTransaction Root => m_Root ?? this;

        internal DbConnection DbConnection => Root.m_DbConnection;

        internal DbTransaction DbTransaction => Root.m_DbTransaction;

        public IDbConnection Connection => DbConnection;

        // pAcao é executada se a transação do banco aberta na thread for desfeita
        internal static void AoDesfazer(Action pAcao)
        {
            var root = s_current?.Root;
            if (root?.m_DbTransaction != null)
                root.m_AoDesfazer.Add(pAcao);
        }

        // desfaz a transação do banco e depois os objetos gravados nela
        static void Desfazer(ThreadTransaction pRoot, DbTransaction pTransaction)
        {
            pTransaction.Rollback();
            foreach (var acao in pRoot.m_AoDesfazer)
                acao();
            pRoot.m_AoDesfazer.Clear();
        }

        public void Commit()
        {
            if (m_Done)
                return;
            m_Done = true;
            try
            {
                if (m_OwnsTransaction)
                {
                    var root = Root;
                    var transaction = root.m_DbTransaction;
                    root.m_DbTransaction = null;
                    using (transaction)
                    {
                        if (root.m_Doomed)
                        {
                            Desfazer(root, transaction);
                            throw new DataException("Transação cancelada: uma transação interna não foi concluída.");
                        }
                        root.m_AoDesfazer.Clear();
                        transaction.Commit();
                    }
                }
            }
            finally
            {
                if (m_Root == null)
                    Close();
            }
        }

        void Rollback()
        {
            if (m_Done)
                return;
            m_Done = true;
            try
            {
                if (m_OwnsTransaction)
                {
                    var root = Root;
                    var transaction = root.m_DbTransaction;
                    root.m_DbTransaction = null;
                    using (transaction)
                        Desfazer(root, transaction);
                }
                else if (Root.m_DbTransaction != null)
                    Root.m_Doomed = true;
            }
            finally
            {
                if (m_Root == null)
                    Close();
            }
        }

        void Close()
        {
            if (s_current == this)
                s_current = null;
            m_DbTransaction?.Dispose();
            m_DbTransaction = null;
            m_DbConnection?.Dispose();
            m_DbConnection = null;
        }

        public void Dispose()
        {
            if (!m_Done)
                Rollback();
        }
    }
}
