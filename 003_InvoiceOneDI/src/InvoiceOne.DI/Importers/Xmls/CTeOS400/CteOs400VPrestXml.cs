/*
 * Adapts the 4.00 service-value block to IXmlVPrest, passing both values straight through and
 * copying its components into the shared InfCteVPrestComp type. Setters drop what they receive.
 */
using InvoiceOne.DI.Importers.Xmls;
using System.Collections.Generic;
using System.Linq;
using CTe_v400;

namespace InvoiceOne.DI.Importers.Xmls.CTeOs400
{
    public class CteOs400VPrestXml : IXmlVPrest
    {
        public TCTeOSInfCteVPrest _vPrest;

        public CteOs400VPrestXml(TCTeOSInfCteVPrest vPrest)
        {
            _vPrest = vPrest;
        }

        public string ValueTotalPrest
        { get => _vPrest.vTPrest; set { } }

        public string ValueRec
        { get => _vPrest.vRec; set { } }

        public InfCteVPrestComp[] Comp
        {
            get
            {
                var listaComp = new List<InfCteVPrestComp>();

                // A null block, a null Comp or an empty Comp each give an empty array, not null;
                // otherwise every read builds a new array of copies, so edits to it never reach
                // _vPrest.
                if (_vPrest?.Comp == null || !_vPrest.Comp.Any())
                    return listaComp.ToArray();

                foreach (var comp in _vPrest.Comp)
                {
                    listaComp.Add(new InfCteVPrestComp
                    {
                        xNome = comp.xNome,
                        vComp = comp.vComp,

                    });
                }

                return listaComp.ToArray();
            }
            set { }
        }
    }
}
