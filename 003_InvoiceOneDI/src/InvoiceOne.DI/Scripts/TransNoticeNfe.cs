/*
 * Wraps the TransNoticeNfe stored procedure, named after its single script entry.
 */
using Nampula.DI;

namespace InvoiceOne.DI.Scripts
{
    public class TransNoticeNfe : StoredProcedure
    {
        public TransNoticeNfe() : base("TransNoticeNfe", new string[] { "TransNoticeNfe" })
        {
        }
    }
}
