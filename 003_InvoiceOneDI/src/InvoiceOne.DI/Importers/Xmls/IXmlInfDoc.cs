using System;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implementada por Cte104InfDocXml, Cte300InfDocXml, Cte400InfDocXml, CteOs300InfDocXml, CteOs400InfDocXml.
    public interface IXmlInfDoc
    {
        string KeyDocReferenced { get; }
    }
}
