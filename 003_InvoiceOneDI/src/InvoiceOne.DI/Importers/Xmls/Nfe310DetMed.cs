/*
 * Exposes a version 3.10 medicine entry through IXmlDetMed as expression-bodied read-only
 * properties. Each access parses again: qLote and vPMC go through ParseDecimalXml, and dFab and
 * dVal are converted with To<DateTime>. cProdANVISA always returns an empty string.
 */
using InvoiceOne.DI.Importers.Xmls;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls
{
    public class Nfe310DetMed : IXmlDetMed
    {
        private readonly Nfe310.TNFeInfNFeDetProdMed _prodMed;

        public Nfe310DetMed(Nfe310.TNFeInfNFeDetProdMed prodMed)
        {
            _prodMed = prodMed;
        }

        public string cProdANVISA => string.Empty;

        public string nLote => _prodMed.nLote;

        public decimal qLote => _prodMed.qLote.ParseDecimalXml();

        public System.DateTime dFab => _prodMed.dFab.To<System.DateTime>();

        public System.DateTime dVal => _prodMed.dVal.To<System.DateTime>();

        public decimal vPMC => _prodMed.vPMC.ParseDecimalXml();
    }
}
