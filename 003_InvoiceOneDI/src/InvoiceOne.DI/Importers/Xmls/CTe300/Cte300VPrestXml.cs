/*
 * Exposes the service-value block of a CTe. The total and receivable amounts come out as the
 * strings stored in the node, and its components are copied into InfCteVPrestComp objects.
 */
using CTe_v300;
using System.Collections.Generic;
using System.Linq;

namespace InvoiceOne.DI.Importers.Xmls.CTe300
{
    public class Cte300VPrestXml : IXmlVPrest
    {
        TCTeInfCteVPrest _vPrest;

        public Cte300VPrestXml()
        {
        }

        public Cte300VPrestXml(TCTeInfCteVPrest vPrest)
        {
            _vPrest = vPrest;
        }

        public string ValueTotalPrest { get => _vPrest.vTPrest; set { } }
        public string ValueRec { get => _vPrest.vRec; set { } }

        public InfCteVPrestComp[] Comp
        {
            get
            {
                // A new array is built on each read and holds only the name and value of each
                // component. It is empty when no block was given, as with the parameterless
                // constructor, or when the block's Comp is null or empty.
                List<InfCteVPrestComp> components = new List<InfCteVPrestComp>();
                if (_vPrest?.Comp == null) return components.ToArray();
                if (!_vPrest.Comp.Any()) return components.ToArray();
                foreach (var c in _vPrest.Comp)
                {
                    components.Add(new InfCteVPrestComp() { xNome = c.xNome, vComp = c.vComp });
                }
                return components.ToArray();
            }
            set { }
        }
    }
}
