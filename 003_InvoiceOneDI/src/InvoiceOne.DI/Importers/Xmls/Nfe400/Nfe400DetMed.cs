using System;
using Nfe400;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls.Nfe400
{
    // Grupo de medicamento de um item de NF-e 4.00: os dados do lote passaram para rastro na 4.00.
    public class Nfe400DetMed : IXmlDetMed
    {
        private readonly TNFeInfNFeDetProdMed _prodMed;

        public Nfe400DetMed(TNFeInfNFeDetProdMed prodMed)
        {
            _prodMed = prodMed;
        }

        public string cProdANVISA => _prodMed.cProdANVISA;

        public string nLote => string.Empty;

        public decimal qLote => 0;

        public DateTime dFab => default(DateTime);

        public DateTime dVal => default(DateTime);

        public decimal vPMC => _prodMed.vPMC.ParseDecimalXml();
    }
}
