using System;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implementada por Cte300ReferenceXml, Cte400ReferenceXml, Nfe400ReferenceXml.
    public interface IXmlReference
    {
        string refNFe { get; }
    }
}
