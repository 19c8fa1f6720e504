using System;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implemented by Cte300ReferenceXml, Cte400ReferenceXml, Nfe400ReferenceXml.
    public interface IXmlReference
    {
        string refNFe { get; }
    }
}
