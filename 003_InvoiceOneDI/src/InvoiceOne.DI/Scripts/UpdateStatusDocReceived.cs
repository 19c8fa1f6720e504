/*
 * Binds the name UpdateStatusDocReceived to the StoredProcedure base, in both arguments.
 */
using Nampula.DI;

namespace InvoiceOne.DI.Scripts
{
    public class UpdateStatusDocReceived : StoredProcedure
    {
        public UpdateStatusDocReceived() : base("UpdateStatusDocReceived", new string[] { "UpdateStatusDocReceived" }) { }
    }
}
