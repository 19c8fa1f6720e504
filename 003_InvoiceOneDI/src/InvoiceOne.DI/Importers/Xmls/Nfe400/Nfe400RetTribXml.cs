/*
 * Wraps the retained-taxes total group (retTrib) of an NF-e 4.00 as IXmRetTrib. The group may be
 * absent, so the wrapper can be built without one. Informado reports whether a group exists. Every
 * value getter returns zero when the group or that particular field is missing; otherwise it
 * parses the XML text to decimal.
 */
using Nfe400;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls.Nfe400
{
    public class Nfe400RetTribXml : IXmRetTrib
    {
        private TNFeInfNFeTotalRetTrib _retTrib;

        /// <summary>
        /// Leaves _retTrib null, so Informado is false and every amount reads as zero.
        /// </summary>
        public Nfe400RetTribXml()
        {
        }
        public Nfe400RetTribXml(TNFeInfNFeTotalRetTrib retTrib)
        {
            _retTrib = retTrib;
        }

        public bool Informado
        {
            // Informado is true exactly when a retTrib object was passed in, regardless of which
            // of its fields are filled.
            get => _retTrib != null;
        }

        public decimal vRetPIS
        {
            // The null-conditional check covers both a missing group and a missing field, and
            // either gives zero. Only present text reaches ParseDecimalXml. The other amounts
            // below follow the same pattern.
            get => _retTrib?.vRetPIS == null ? decimal.Zero : _retTrib.vRetPIS.ParseDecimalXml();

            set
            {

            }
        }

        public decimal vRetCOFINS
        {
            get => _retTrib?.vRetCOFINS == null ? decimal.Zero : _retTrib.vRetCOFINS.ParseDecimalXml();

            set
            {

            }
        }

        public decimal vRetCSLL
        {
            get => _retTrib?.vRetCSLL == null ? decimal.Zero : _retTrib.vRetCSLL.ParseDecimalXml();

            set
            {

            }
        }

        public decimal vBCIRRF
        {
            get => _retTrib?.vBCIRRF == null ? decimal.Zero : _retTrib.vBCIRRF.ParseDecimalXml();

            set
            {

            }
        }

        public decimal vIRRF
        {
            get => _retTrib?.vIRRF == null ? decimal.Zero : _retTrib.vIRRF.ParseDecimalXml();

            set
            {

            }
        }

        public decimal vBCRetPrev
        {
            get => _retTrib?.vBCRetPrev == null ? decimal.Zero : _retTrib.vBCRetPrev.ParseDecimalXml();

            set
            {

            }
        }

        public decimal vRetPrev
        {
            get => _retTrib?.vRetPrev == null ? decimal.Zero : _retTrib.vRetPrev.ParseDecimalXml();

            set
            {

            }
        }
    }
}
