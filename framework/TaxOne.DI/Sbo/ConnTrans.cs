using System;
using Nampula.DI;

namespace TaxOne.DI.Sbo
{
    // Uma transação de banco em torno de um trabalho (chamadas à DI API do SAP incluídas):
    // using (var trans = new ConnTrans()) { ...; trans.Commit(); } -- descartada sem Commit, faz rollback.
    public class ConnTrans : IDisposable
    {
        private readonly Action m_Complete;
        private readonly Action m_Dispose;

        public ConnTrans()
        {
            var trans = TransManager.GetTrans();
            m_Complete = trans.Complete;
            m_Dispose = trans.Dispose;
        }

        public void Commit()
        {
            m_Complete();
        }

        public void Dispose()
        {
            m_Dispose();
        }
    }
}
