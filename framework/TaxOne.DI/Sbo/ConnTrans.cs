using System;
using Nampula.DI;

namespace TaxOne.DI.Sbo
{
    // A database transaction around a piece of work (SAP DI API calls included):
    // using (var trans = new ConnTrans()) { ...; trans.Commit(); } -- disposed without Commit, it rolls back.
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
