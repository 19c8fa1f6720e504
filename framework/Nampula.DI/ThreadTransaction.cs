using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Npgsql;

namespace Nampula.DI
{
    /// <summary>
    /// A transação de banco da thread (por trás do TransManager): uma conexão compartilhada por todos os comandos da thread
    /// enquanto está aberta. Uma aberta enquanto outra está aberta na thread se junta a ela; a que começou a transação
    /// do banco faz o commit. Descartada sem Commit, faz rollback: uma atômica aberta dentro da transação do banco desfaz
    /// só o que fez (até o seu ponto de salvamento) e a de fora segue; uma não atômica que se juntou condena a transação.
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
        // a atômica aberta dentro da transação do banco: o seu ponto de salvamento e como estava a transação antes dele
        string m_Savepoint;
        bool m_DoomedAntes;
        int m_AoDesfazerAntes;
        int m_Savepoints;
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
                try
                {
                    Root.m_DbTransaction = Root.m_DbConnection.BeginTransaction();
                }
                catch
                {
                    if (m_Root == null)
                        Close();
                    throw;
                }
                Root.m_Doomed = false;
                m_OwnsTransaction = true;
            }
            else if (pAtomic)
            {
                var root = Root;
                m_Savepoint = "sp" + ++root.m_Savepoints;
                if (root.m_DbTransaction is SqlTransaction sql)
                    sql.Save(m_Savepoint);
                else
                    ((NpgsqlTransaction)root.m_DbTransaction).Save(m_Savepoint);
                m_DoomedAntes = root.m_Doomed;
                m_AoDesfazerAntes = root.m_AoDesfazer.Count;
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
            DesfazerObjetos(pRoot, 0);
        }

        // desfaz os objetos gravados na transação do banco a partir da posição pDesde
        static void DesfazerObjetos(ThreadTransaction pRoot, int pDesde)
        {
            for (var i = pDesde; i < pRoot.m_AoDesfazer.Count; i++)
                pRoot.m_AoDesfazer[i]();
            pRoot.m_AoDesfazer.RemoveRange(pDesde, pRoot.m_AoDesfazer.Count - pDesde);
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
                else if (m_Savepoint != null)
                    (Root.m_DbTransaction as NpgsqlTransaction)?.Release(m_Savepoint);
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
                else if (m_Savepoint != null)
                {
                    // volta ao ponto de salvamento: a transação de fora continua como estava antes desta
                    var root = Root;
                    if (root.m_DbTransaction is SqlTransaction sql)
                        sql.Rollback(m_Savepoint);
                    else
                        ((NpgsqlTransaction)root.m_DbTransaction).Rollback(m_Savepoint);
                    DesfazerObjetos(root, m_AoDesfazerAntes);
                    root.m_Doomed = m_DoomedAntes;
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
