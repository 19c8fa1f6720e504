/*
 * Wraps one deserialized NF-e 3.10 transport volume so it can be read through IXmlVol. Each getter
 * reads straight from the wrapped object on every access, and every setter discards its value, so
 * the adapter is read-only.
 */
using System.CodeDom.Compiler;
using System.Linq;
using System.Xml.Serialization;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls
{
    public class Nfe310VolXml : IXmlVol
    {
        Nfe310.TNFeInfNFeTranspVol _vol;

        public Nfe310VolXml(Nfe310.TNFeInfNFeTranspVol vol)
        {
            _vol = vol;
        }
       
        public string qVol
        {
            get => _vol.qVol;
            set { }
        }

        public string esp
        {
            get => _vol.esp;
            set { }
        }

        public string marca
        {
            get => _vol.marca;
            set { }
        }

        public string nVol
        {
            get => _vol.nVol;
            set { }
        }

        public decimal PesoL
        {
            get => _vol.pesoL.ParseDecimalXml();
            set { }
        }

        public decimal PesoB
        {
            get => _vol.pesoB.ParseDecimalXml();
            set { }
        }

        public string[] lacres
        {
            // A volume without seals yields an empty array rather than null. Otherwise each seal
            // contributes its nLacre, in document order.
            get => _vol.lacres?.Select(c => c.nLacre).ToArray() ?? new string[0];
            set { }
        }
    }
}
