/*
 * One InfRastro entry of an item; dates arrive as DateTime and qLote as a decimal.
 */
using System;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implementada por Nfe400Rastro.
    public interface IXmlRastro
    {
        string cAgreg { get; }
        DateTime dFab { get; }
        DateTime dVal { get; }
        string nLote { get; }
        decimal qLote { get; }
    }
}
