/*
 * Adapts a version 3.00 CTe-OS service-value block to IXmlVPrest, passing the total and receivable
 * values straight through and copying each component's name and value into new InfCteVPrestComp
 * objects; every setter discards its value.
 */
using CTe_v300;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls.CTeOS300;

using global::System;
using global::System.Collections.Generic;
using global::System.Linq;

public class CteOs300VPrestXml : IXmlVPrest
{
    public  TCTeOSInfCteVPrest _vPrest;

    public CteOs300VPrestXml(TCTeOSInfCteVPrest vPrest)
    {
        _vPrest = vPrest;
    }

    public string ValueTotalPrest {
        get => _vPrest.vTPrest;
        set { }
    }

    public string ValueRec {
        get => _vPrest.vRec;
        set { }
    }

    public InfCteVPrestComp[] Comp {
        get {
            List<InfCteVPrestComp> _vPrestXmls = new();

            // A null block, or a missing or empty component list, yields an empty array rather
            // than null.
            if (_vPrest?.Comp == null || _vPrest.Comp.Any() is false)
                return _vPrestXmls.ToArray();

            foreach (var item in _vPrest.Comp)
                _vPrestXmls.Add(new InfCteVPrestComp()
                {
                    xNome = item.xNome,
                    vComp = item.vComp
                });

            return _vPrestXmls.ToArray();
        }
        set { }
    }

   
}
