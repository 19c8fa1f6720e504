/*
 * Presents a Nfe310.TNFeInfNFeDetProdDI through IXmlDI by reading the wrapped object on every get,
 * and every setter discards its value, so the adapter is read-only in practice.
 */
using System.CodeDom.Compiler;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls
{    internal class Nfe310DIXml : IXmlDI
    {
        private Nfe310.TNFeInfNFeDetProdDI _di;

        public Nfe310DIXml(Nfe310.TNFeInfNFeDetProdDI di)
        {
            _di = di;
        }

        public string nDI
        {
            get => _di.nDI;
            // Assignments are ignored, and the value always comes from _di.
            set { }
        }

        public string dDI
        {
            get => _di.dDI;
            set { }
        }

        public string xLocDesemb
        {
            get => _di.xLocDesemb;
            set { }
        }

        public string UFDesemb
        {
            // The enum value is turned into its string form by ParseEnumToString.
            get => _di.UFDesemb.ParseEnumToString();
            set { }
        }

        public string dDesemb
        {
            get => _di.dDesemb;
            set { }
        }

        public string cExportador
        {
            get => _di.cExportador;
            set { }
        }

        public IXmlAdi[] adi
        {
            // A new array of fresh Nfe310AdiXml wrappers is built on each read.
            get => _di.adi.Select(c => new Nfe310AdiXml(c)).ToArray();
            set { }
        }
        
        public int tpIntermedio
        {
            // Always 0, as is tpViaTransp, and the wrapped object is not consulted.
            get => 0;
            set { }
        }

        public int tpViaTransp
        {
            get => 0;
            set { }
        }
    }
}
