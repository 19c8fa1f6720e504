/*
 * Read-only shape of one DI entry, reached through IXmlDet.DI; adi nests IXmlAdi entries, the two
 * tp codes are ints and the dates stay strings.
 */
using System;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implementada por Cte104DIXml, Cte300DIXml, Cte400DIXml, Nfe200DIXml, Nfe310DIXml, Nfe400DIXml.
    public interface IXmlDI
    {
        IXmlAdi[] adi { get; }
        string cExportador { get; }
        string dDesemb { get; }
        string dDI { get; }
        string nDI { get; }
        int tpIntermedio { get; }
        int tpViaTransp { get; }
        string UFDesemb { get; }
        string xLocDesemb { get; }
    }
}
