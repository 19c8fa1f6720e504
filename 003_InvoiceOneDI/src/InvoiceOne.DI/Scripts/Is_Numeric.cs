/*
 * Wraps the Is_Numeric stored procedure and uses that same name for its single script entry.
 */
using Nampula.DI;

namespace InvoiceOne.DI.Scripts
{
    public class Is_Numeric : StoredProcedure
    {
        public Is_Numeric() : base("Is_Numeric", new string[] { "Is_Numeric" })
        {
        }

        public struct Defintion
        {
            public const string Name = "Is_Numeric";
        }
    }
}
