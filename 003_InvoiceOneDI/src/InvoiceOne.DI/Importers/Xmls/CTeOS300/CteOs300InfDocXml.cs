/*
 * Wraps one reference-document item from a version 3.00 CTe-OS and exposes its nDoc as
 * KeyDocReferenced; any other item type gives an empty string, and assigned values are ignored.
 */
using CTe_v300;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls.CTeOS300;

using global::System;

public class CteOs300InfDocXml : IXmlInfDoc
{
    private object _cteInf;
    public CteOs300InfDocXml(object cteInf)
    {
        _cteInf = cteInf;
    }
    public string KeyDocReferenced {
         get => _cteInf.GetType() == typeof(TCTeOSInfCteInfCTeNormInfDocRef)
            && _cteInf is TCTeOSInfCteInfCTeNormInfDocRef norm ? norm.nDoc : string.Empty;
         set { }
    }

   
}
