/*
 * Wraps one deserialized Nfe200 TNFeInfNFeDetProdDIAdi node as an IXmlAdi, reading four string
 * fields straight from it. tpIntermedio and nDraw return fixed 0 and empty values, and every
 * setter discards its input.
 */
using Nfe200;

namespace InvoiceOne.DI.Importers.Xmls
{
    public class Nfe200AdiXml: IXmlAdi
    {
        private Nfe200.ProcNfe.TNFeInfNFeDetProdDIAdi _adi;
        public Nfe200AdiXml(Nfe200.ProcNfe.TNFeInfNFeDetProdDIAdi adi)
        {
            _adi = adi;
        }

        public string nAdicao { get => _adi.nAdicao; set { }}
        public string nSeqAdic { get => _adi.nSeqAdic; set { }}

        public string cFabricante { get => _adi.cFabricante; set { }}

        public string vDescDI { get => _adi.vDescDI; set { }}
        public int tpIntermedio { get => 0; set { }}
        public string nDraw { get => string.Empty; set { }}
    }
}
