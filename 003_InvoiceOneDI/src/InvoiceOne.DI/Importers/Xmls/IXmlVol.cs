using System;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implementada por Cte104VolXml, Cte300VolXml, Cte400VolXml, Nfe200VolXml, Nfe310VolXml, Nfe400VolXml.
    public interface IXmlVol
    {
        string esp { get; }
        string[] lacres { get; }
        string marca { get; }
        string nVol { get; }
        decimal PesoB { get; }
        decimal PesoL { get; }
        string qVol { get; }
    }
}
