/*
 * Exposes one transport volume through IXmlVol by reading each value from the wrapped
 * TNFeInfNFeTranspVol whenever it is accessed, turning weights into decimals and seals into a
 * string array.
 */
using Nfe400;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls.Nfe400
{
    public class Nfe400VolXml : IXmlVol
    {
        private TNFeInfNFeTranspVol _vol;

        public Nfe400VolXml(TNFeInfNFeTranspVol vol)
        {
            _vol = vol;
        }

        public string qVol
        {
            get => _vol.qVol;

            set
            {

            }
        }

        public string esp
        {
            get => _vol.esp;

            set
            {

            }
        }

        public string marca
        {
            get => _vol.marca;

            set
            {

            }
        }

        public string nVol
        {
            get => _vol.nVol;

            set
            {

            }
        }

        public decimal PesoL
        {
            // The weight is stored as text in the wrapped object and converted with
            // ParseDecimalXml on every read, as PesoB does too.
            get => _vol.pesoL.ParseDecimalXml();

            set
            {

            }
        }

        public decimal PesoB
        {
            get => _vol.pesoB.ParseDecimalXml();

            set
            {

            }
        }

        public string[] lacres
        {
            // A missing seal list gives an empty array instead of null; otherwise each seal's
            // nLacre is kept in order, so two seals give two entries.
            get => _vol.lacres?.Select(c => c.nLacre).ToArray() ?? new string[0];

            set
            {

            }
        }
    }
}
