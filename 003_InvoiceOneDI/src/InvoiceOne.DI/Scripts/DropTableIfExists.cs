/*
 * Wraps the stored procedure named DropTableIfExists and uses that same name as its single script
 * entry.
 */
using Nampula.DI;

namespace InvoiceOne.DI.Scripts
{
    public class DropTableIfExists : StoredProcedure
    {
        public DropTableIfExists() : base("DropTableIfExists", new string[] { "DropTableIfExists" })
        {
        }

        public struct Defintion
        {
            public const string Name = "DropTableIfExists";
        }
    }
}
