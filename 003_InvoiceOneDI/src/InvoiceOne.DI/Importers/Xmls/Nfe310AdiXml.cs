/*
 * Exposes a version 3.10 import addition through IXmlAdi. The class has no access modifier, so it
 * is internal to its assembly. Three values are read from the element. vDescDI is passed through
 * as text without being parsed. nDraw and tpIntermedio are fixed values.
 */
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls
{
    class Nfe310AdiXml : IXmlAdi
    {
        private Nfe310.TNFeInfNFeDetProdDIAdi _adi;

        public Nfe310AdiXml(Nfe310.TNFeInfNFeDetProdDIAdi adi)
        {
            _adi = adi;
        }

        public string nAdicao
        {
            get { return _adi.nAdicao; }
            set { }
        }

        public string nSeqAdic
        {
            get { return _adi.nSeqAdic; }
            set { }
        }

        public string cFabricante
        {
            get { return _adi.cFabricante; }
            set { }
        }

        public string vDescDI
        {
            get { return _adi.vDescDI; }
            set { }
        }

        /// <summary>
        /// Not read from the element; always an empty string.
        /// </summary>
        public string nDraw
        {
            get { return string.Empty; }
            set { }
        }

        /// <summary>
        /// Not read from the element; always 0.
        /// </summary>
        public int tpIntermedio
        {
            get { return 0; }
            set { }
        }
    }

}
