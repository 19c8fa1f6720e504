/*
 * Adapts one NF-e 4.00 billing duplicate to IXmlCobranca and adds a net value that the caller
 * passes in separately; every setter ignores its input.
 */
using Nfe400;

namespace InvoiceOne.DI.Importers.Xmls.Nfe400
{
    public class Nfe400CobXml : IXmlCobranca
    {
        private readonly TNFeInfNFeCobrDup _dup;
        private readonly string _vLiq;

        public Nfe400CobXml(TNFeInfNFeCobrDup dup, string vLiq)
        {
            _dup = dup;
            _vLiq = vLiq;
        }

        /// <summary>
        /// The getters read _dup without a null check, so a non-null duplicate is required before
        /// any property is read.
        /// </summary>
        public string nDup { get => _dup.nDup; set { } }
        public string dVenc { get => _dup.dVenc; set { } }
        public string vDup { get => _dup.vDup; set { } }
        public string vLiq { get => _vLiq; set { } }
    }
}
