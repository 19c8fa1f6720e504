/*
 * Exposes a version 2.0 import declaration, read from NF-e XML, through IXmlDI as a read-only
 * view. Each getter reads the wrapped object when it is called, and every setter throws its value
 * away. The UF enum is turned into text with ParseEnumToString. The additions are handed out as
 * Nfe200AdiXml wrappers.
 */
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls
{
    public class Nfe200DIXml : IXmlDI
    {
        /// <summary>
        /// Wrapped source object; the constructor stores it as given, and every property reads
        /// through it.
        /// </summary>
        private Nfe200.ProcNfe.TNFeInfNFeDetProdDI _di;

        public Nfe200DIXml(Nfe200.ProcNfe.TNFeInfNFeDetProdDI di)
        {
            _di = di;
        }

        public string nDI
        {
            get { return _di.nDI; }
            set { }
        }

        public string dDI
        {
            get { return _di.dDI; }
            set { }
        }

        public string xLocDesemb
        {
            get { return _di.xLocDesemb; }
            set { }
        }

        public string UFDesemb
        {
            get { return _di.UFDesemb.ParseEnumToString(); }
            set { }
        }

        public string dDesemb
        {
            get { return _di.dDesemb; }
            set { }
        }

        public string cExportador
        {
            get { return _di.cExportador; }
            set { }
        }

        public IXmlAdi[] adi
        {
            get
            {
                // A new array of new wrappers is built on each read, so two reads give different
                // instances even when the source is unchanged.
                var adi = _di.adi.Select(c => new Nfe200AdiXml(c)).ToArray();
                return adi;
            }
            set { }
        }

        public int tpIntermedio
        {
            get { return 0; /* Não existe no Xml 2.0 */ }
            set { }
        }

        public int tpViaTransp
        {
            get { return 0; /* Não existe no Xml 2.0 */ }
            set { }
        }
    }
}
