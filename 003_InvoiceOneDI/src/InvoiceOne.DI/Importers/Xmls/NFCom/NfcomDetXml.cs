/*
 * Presents an NFCom item as IXmlDet, so NFCom items can go through the same import path as other
 * XML documents. Every getter reads live from the stored item, and every setter discards its
 * value. Fields NFCom does not supply return an empty string, zero or an empty array.
 */
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls.NFCom
{
    public class NfcomDetXml : IXmlDet
    {
        private readonly TNFComInfNFComDet _det;

        public NfcomDetXml(TNFComInfNFComDet det)
        {
            _det = det;
        }

        public string cProd { get => _det.prod.cProd; set { } }
        public string xProd { get => _det.prod.xProd; set { } }
        public string cBarra { get => string.Empty; set { } }
        public string cEAN { get => string.Empty; set { } }
        public string cEANTrib { get => string.Empty; set { } }
        public string NCM { get => string.Empty; set { } }
        public string CEST { get => string.Empty; set { } }
        public string EXTIPI { get => string.Empty; set { } }
        public decimal vDesc { get => _det.prod.vDesc.ParseDecimalXml(); set { } }
        /// <summary>
        /// Adds back the discount and removes other charges: vProd 100, vDesc 10 and vOutro 5 give
        /// 105.
        /// </summary>
        public decimal vProd { get => _det.prod.vProd.ParseDecimalXml() + _det.prod.vDesc.ParseDecimalXml() - _det.prod.vOutro.ParseDecimalXml(); set { } }
        /// <summary>
        /// The commercial and taxable units both come from uMed, the quantities both come from
        /// qFaturada, and the unit prices both come from vItem.
        /// </summary>
        public string uCom { get => _det.prod.uMed.ParseEnumToString(); set { } }
        public decimal qCom { get => _det.prod.qFaturada.ParseDecimalXml(); set { } }
        public string uTrib { get => _det.prod.uMed.ParseEnumToString(); set { } }
        public decimal vUnTrib { get => _det.prod.vItem.ParseDecimalXml(); set { } }
        public decimal qTrib { get => _det.prod.qFaturada.ParseDecimalXml(); set { } }
        public string CFOP { get => _det.prod.CFOP; set { } }
        public decimal vUnCom { get => _det.prod.vItem.ParseDecimalXml(); set { } }
        public string xPed { get => string.Empty; set { } }
        public string nItemPed { get => string.Empty; set { } }
        public string infAdProd { get => _det.infAdProd; set { } }
        /// <summary>
        /// DI is implemented explicitly, so it can only be reached through an IXmlDet reference.
        /// </summary>
        IXmlDI[] IXmlDet.DI { get => new IXmlDI[0]; set { } }
        /// <summary>
        /// Each read builds a new NfcomDetImpostoXml and parses the tax node again.
        /// </summary>
        public IXmlDetImposto Imposto { get => new NfcomDetImpostoXml(_det.imposto); set { } }
        public IXmlDetMed[] Med { get => new IXmlDetMed[0]; set { } }
        public IXmlRastro[] InfRastro { get => new IXmlRastro[0]; set { } }
        public IXmlComb[] Comb { get => new IXmlComb[0]; set { } }
        public decimal vOutro { get => _det.prod.vOutro.ParseDecimalXml(); set { } }
        public decimal vFrete { get => decimal.Zero; set { } }
        public decimal vSeg { get => decimal.Zero; set { } }
        public string indEscala { get => string.Empty; set { } }
        public string CNPJFab { get => string.Empty; set { } }
        public string cBenef { get => string.Empty; set { } }
    }
}
