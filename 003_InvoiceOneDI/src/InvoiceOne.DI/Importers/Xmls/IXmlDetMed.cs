/*
 * One Med entry of an item; dFab and dVal are already DateTime, and qLote and vPMC are decimals.
 */
using System;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implementada por Nfe200DetMed, Nfe310DetMed.
    public interface IXmlDetMed
    {
        string cProdANVISA { get; }
        DateTime dFab { get; }
        DateTime dVal { get; }
        string nLote { get; }
        decimal qLote { get; }
        decimal vPMC { get; }
    }
}
