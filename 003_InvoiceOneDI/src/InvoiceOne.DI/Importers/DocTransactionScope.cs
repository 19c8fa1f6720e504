/*
 * Hands out a new TransactionScope that joins any ambient transaction or starts one, with
 * read-committed isolation and the transaction manager's maximum timeout.
 */
using System.Transactions;

namespace InvoiceOne.DI.Importers
{
    public class DocTransactionScope
    {
        public TransactionScope GetTransactionScope()
        {
            var transactionOptions = new TransactionOptions
            {
                IsolationLevel = IsolationLevel.ReadCommitted,
                Timeout = TransactionManager.MaximumTimeout
            };
            return new TransactionScope(TransactionScopeOption.Required, transactionOptions);
        }
    }
}
