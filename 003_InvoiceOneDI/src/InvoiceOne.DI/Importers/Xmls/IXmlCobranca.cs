using System;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implementada por CteCobrancaXml, Nfe200CobXml, Nfe310CobXml, Nfe400CobXml.
    public interface IXmlCobranca
    {
        string dVenc { get; }
        string nDup { get; }
        string vDup { get; }
        string vLiq { get; }
    }
}
