/*
 * Wraps one traceability batch (rastro) of an NF-e 4.00 item as IXmlRastro. It returns the batch
 * number and aggregation code as text, parses the quantity to decimal, and converts the
 * manufacture and expiry dates to DateTime on each read.
 */
using  Nfe400;
using System;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls.Nfe400
{
    public class Nfe400Rastro : IXmlRastro
    {
        private readonly TNFeInfNFeDetProdRastro _rastro;

        public Nfe400Rastro(TNFeInfNFeDetProdRastro rastro)
        {
            _rastro = rastro;
        }

        public string nLote
        {
            get => _rastro.nLote;

            set
            {

            }
        }

        public decimal qLote
        {
            // The batch quantity is XML text and is parsed with ParseDecimalXml each time it is
            // read.
            get => _rastro.qLote.ParseDecimalXml();

            set
            {

            }
        }

        public DateTime dFab
        {
            // The date text is converted through the To<DateTime> extension on every access.
            get => _rastro.dFab.To<DateTime>();

            set
            {

            }
        }

        public DateTime dVal
        {
            get => _rastro.dVal.To<DateTime>();

            set
            {

            }
        }

        public string cAgreg
        {
            get => _rastro.cAgreg;

            set
            {

            }
        }
    }
}
