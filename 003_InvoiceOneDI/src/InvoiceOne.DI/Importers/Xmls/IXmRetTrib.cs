/*
 * Read-only view of a document's withheld tax amounts, returned by IXml.RetTrib; every amount is
 * decimal, beside the Informado flag.
 */
using System;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implementada por Nfe400RetTribXml, RetTribXml.
    public interface IXmRetTrib
    {
        bool Informado { get; }
        decimal vBCIRRF { get; }
        decimal vBCRetPrev { get; }
        decimal vIRRF { get; }
        decimal vRetCOFINS { get; }
        decimal vRetCSLL { get; }
        decimal vRetPIS { get; }
        decimal vRetPrev { get; }
    }
}
