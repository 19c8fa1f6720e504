/*
 * Adapts one NF-e 4.00 fuel element of a product to IXmlComb by exposing its fields as strings;
 * every setter discards the value it is given.
 */
using Nfe400;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls.Nfe400
{
    public class Nfe400CombXml : IXmlComb
    {
        private readonly TNFeInfNFeDetProdComb _comb;

        public Nfe400CombXml(TNFeInfNFeDetProdComb comb)
        {
            _comb = comb;
        }

        /// <summary>
        /// Each getter reads _comb directly, so a null fuel element throws on the first read rather
        /// than yielding null.
        /// </summary>
        public string cProdANP { get => _comb.cProdANP; set { } }
        public string descANP { get => _comb.descANP; set { } }
        public string pGLP { get => _comb.pGLP; set { } }
        public string pGNn { get => _comb.pGNn; set { } }
        public string pGNi { get => _comb.pGNi; set { } }
        public string vPart { get => _comb.vPart; set { } }
        public string qTemp { get => _comb.qTemp; set { } }
        /// <summary>
        /// UFCons is an enum on the generated type, so ParseEnumToString from TaxOne.Tipos turns it
        /// into the string this property returns.
        /// </summary>
        public string UFCons { get => _comb.UFCons.ParseEnumToString(); set { } }
    }
}
