/*
 * Wraps one NF-e 4.00 DI addition element and exposes its fields as strings through IXmlAdi; every
 * setter is empty, so assigned values are dropped.
 */
using Nfe400;

namespace InvoiceOne.DI.Importers.Xmls.Nfe400
{
    public class Nfe400AdiXml : IXmlAdi
    {
        private TNFeInfNFeDetProdDIAdi _adi;

        public Nfe400AdiXml(TNFeInfNFeDetProdDIAdi adi)
        {
            _adi = adi;
        }

        /// <summary>
        /// The null-conditional read makes each getter return null instead of throwing when the
        /// wrapper was built with a null addition.
        /// </summary>
        public string nAdicao { get => _adi?.nAdicao; set { } }
        public string nSeqAdic { get => _adi?.nSeqAdic; set { } }
        public string cFabricante { get => _adi?.cFabricante; set { } }
        public string vDescDI { get => _adi?.vDescDI; set { } }
        public string nDraw { get => _adi?.nDraw; set { } }
    }
}
