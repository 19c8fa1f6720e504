using System;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implemented by Nfe200AdiXml, Nfe310AdiXml, Nfe400AdiXml.
    public interface IXmlAdi
    {
        string cFabricante { get; }
        string nAdicao { get; }
        string nDraw { get; }
        string nSeqAdic { get; }
        string vDescDI { get; }
    }
}
