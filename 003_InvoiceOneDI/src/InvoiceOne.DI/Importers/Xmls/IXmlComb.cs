/*
 * Read-only view of an item's comb data; all eight members are strings, so any numeric value is
 * converted by the reader.
 */
using System;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implementada por Nfe400CombXml.
    public interface IXmlComb
    {
        string cProdANP { get; }
        string descANP { get; }
        string pGLP { get; }
        string pGNi { get; }
        string pGNn { get; }
        string qTemp { get; }
        string UFCons { get; }
        string vPart { get; }
    }
}
