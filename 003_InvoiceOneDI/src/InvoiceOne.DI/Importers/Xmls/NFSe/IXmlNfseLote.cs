/*
 * Batch counterpart of IXmlNfse: it uses the same XmlString, IsValidXml and Deserializer steps and
 * yields its notes through ListaDeNotas.
 */
using System;
using InvoiceOne.DI.Importers.Xmls;

namespace InvoiceOne.DI.Importers.Xmls.NFSe
{
    // Implementada por DsfLoteNfse.
    public interface IXmlNfseLote
    {
        void Deserializer();
        bool IsValidXml();
        IXmlNfse[] ListaDeNotas { get; }
        string RootTag { get; }
        string XmlString { get; set; }
        XmlTypeEnum XmlType { get; }
    }
}
