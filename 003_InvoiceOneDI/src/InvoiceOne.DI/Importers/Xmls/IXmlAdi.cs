/*
 * Read-only view of an item's adi data; all five members are plain strings, to be parsed by the
 * caller if needed.
 */
using System;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implementada por Nfe200AdiXml, Nfe310AdiXml, Nfe400AdiXml.
    public interface IXmlAdi
    {
        string cFabricante { get; }
        string nAdicao { get; }
        string nDraw { get; }
        string nSeqAdic { get; }
        string vDescDI { get; }
    }
}
