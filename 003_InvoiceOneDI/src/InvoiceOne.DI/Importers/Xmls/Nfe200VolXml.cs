/*
 * Exposes a version 2.0 transport volume through IXmlVol, reading the wrapped element on every
 * access. Gross and net weights arrive as XML text and are converted with ParseDecimalXml. The
 * seal entries are reduced to their seal numbers. Setters discard whatever is assigned.
 */
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls
{
    public class Nfe200VolXml : IXmlVol
    {
        private Nfe200.ProcNfe.TNFeInfNFeTranspVol _vol;

        public Nfe200VolXml(Nfe200.ProcNfe.TNFeInfNFeTranspVol vol)
        {
            _vol = vol;
        }

        public string qVol
        {
            get { return _vol.qVol; }
            set { }
        }

        public string esp
        {
            get { return _vol.esp; }
            set { }
        }

        public string marca
        {
            get { return _vol.marca; }
            set { }
        }

        public string nVol
        {
            get { return _vol.nVol; }
            set { }
        }

        public decimal PesoL
        {
            get { return _vol.pesoL.ParseDecimalXml(); }
            set { }
        }

        public decimal PesoB
        {
            get { return _vol.pesoB.ParseDecimalXml(); }
            set { }
        }

        public string[] lacres
        {
            get
            {
                // A missing seal list gives an empty array instead of null, so callers can loop
                // over it without checking.
                if (_vol.lacres == null)
                    return new string[] { };

                // Keeps only nLacre from each seal entry, in the order the entries appear.
                return _vol.lacres.Select(c => c.nLacre).ToArray();
            }
            set { }
        }
    }
}
