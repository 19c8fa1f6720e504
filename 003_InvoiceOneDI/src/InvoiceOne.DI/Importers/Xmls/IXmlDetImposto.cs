/*
 * Per-item tax readout: ICMS, ICMS-ST and IPI each arrive as one DocumentTaxAmount of base, rate
 * and sum, with the CST and origin codes as strings and the ST FCP amount as a decimal.
 */
using System;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implementada por Cte104XmlDetImpost, Cte300XmlDetImpost, Cte400XmlDetImpost, Nf3e100DetImpostoXml, NfcomDetImpostoXml, Nfe200DetImpostoXml, Nfe310DetImpostoXml.
    public interface IXmlDetImposto
    {
        string cClassTrib { get; }
        string cClassTribReg { get; }
        string CstForIcms { get; }
        string CstForIpi { get; }
        string OrigemForIcms { get; }
        Nampula.DI.B1.Documents.DocumentTaxAmount TaxForIcms { get; }
        Nampula.DI.B1.Documents.DocumentTaxAmount TaxForIcmsSt { get; }
        Nampula.DI.B1.Documents.DocumentTaxAmount TaxForIpi { get; }
        decimal VFcpSt { get; }
    }
}
