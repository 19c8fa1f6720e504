/*
 * Wraps a list of RetornoPNItens entries under a property named data.
 */
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.DFe.Integracoes._pribeDex.Api
{
    public class RetornoPN
    {
        public List<RetornoPNItens> data { get; set; }

    }
    
}
