/*
 * Exposes one import declaration (DI) entry of an NF-e 4.00 product through the IXmlDI interface
 * by wrapping the deserialized TNFeInfNFeDetProdDI object. Nothing is copied or cached: every
 * getter reads the wrapped object at the moment it is called. Text fields are returned as they
 * are. UFDesemb goes through an enum-to-string conversion, and the two numeric codes are converted
 * to int. The adi collection is wrapped element by element into Nfe400AdiXml objects.
 */
using  Nfe400;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls.Nfe400
{
    public class Nfe400DIXml : IXmlDI
    {
        private TNFeInfNFeDetProdDI _di;

        public Nfe400DIXml(TNFeInfNFeDetProdDI di)
        {
            _di = di;
        }
        public string nDI
        {
            get => _di.nDI;

            set
            {

            }
        }

        public string dDI
        {
            get => _di.dDI;

            set
            {

            }
        }

        public string xLocDesemb
        {
            get => _di.xLocDesemb;

            set
            {

            }
        }

        public string UFDesemb
        {
            // UFDesemb is passed through ParseEnumToString instead of being returned directly, so
            // callers always receive a string.
            get => _di.UFDesemb.ParseEnumToString();

            set
            {

            }
        }

        public string dDesemb
        {
            get => _di.dDesemb;

            set
            {

            }
        }

        public string cExportador
        {
            get => _di.cExportador;

            set
            {

            }
        }

        public IXmlAdi[] adi
        {
            // Each read builds a new array with one Nfe400AdiXml per adi element, in source order,
            // so two reads never return the same array instance.
            get => _di.adi.Select(c => new Nfe400AdiXml(c)).ToArray<IXmlAdi>();

            set
            {

            }
        }

        public int tpIntermedio
        {
            get
            {
                // Returns 0 when the wrapper holds no DI object or the code text is null or empty;
                // otherwise the text is converted with To<int>, so "2" gives 2. Only this getter
                // and tpViaTransp check _di for null.
                return _di == null ? 0 : string.IsNullOrEmpty(_di.tpIntermedio) ? 0 : TaxOne.Tipos.ConvertExtentions.To<int>(_di.tpIntermedio);
            }
            set
            {

            }
        }

        public int tpViaTransp
        {
            get
            {
                // Same rule as tpIntermedio: no DI object or an empty code gives 0; otherwise the
                // text is converted to int, so "1" gives 1.
                return _di == null ? 0 : string.IsNullOrEmpty(_di.tpViaTransp) ? 0 : TaxOne.Tipos.ConvertExtentions.To<int>(_di.tpViaTransp);
            }
            set
            {

            }
        }
    }
}
