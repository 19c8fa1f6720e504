/*
 * Declares a StoredProcedure named ReplaceCaracter, giving the base constructor one further name,
 * sp0000_ReplaceCaracter.
 */
using Nampula.DI;

namespace InvoiceOne.DI.Importers.SqlFunctions
{
    public class sp0000_ReplaceCaracter : StoredProcedure
    {
        public sp0000_ReplaceCaracter()
          : base("ReplaceCaracter", new string[] { "sp0000_ReplaceCaracter" }) { }
    }
}
