using System;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implementada por Cte104VPrestXml, Cte300VPrestXml, Cte400VPrestXml, CteOs300VPrestXml, CteOs400VPrestXml.
    public interface IXmlVPrest
    {
        InfCteVPrestComp[] Comp { get; }
        string ValueRec { get; }
        string ValueTotalPrest { get; }
    }
}
