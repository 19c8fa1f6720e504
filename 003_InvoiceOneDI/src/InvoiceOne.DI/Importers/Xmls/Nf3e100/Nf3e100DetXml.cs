/*
 * Presents one NF3e detail line through the IXmlDet interface the importer expects, reading
 * product data on demand from the wrapped XML item. Fields the NF3e layout lacks return empty
 * strings, zero or empty arrays. Every setter discards its value, so the object is read-only in
 * practice.
 */
using System;
using Nf3e100;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls.Nf3e100
{
    public class Nf3e100DetXml : IXmlDet
    {
        readonly TNF3eInfNF3eNFdetDetDetItem _det; 
        public Nf3e100DetXml(TNF3eInfNF3eNFdetDet det)
        {
            // The `as` cast leaves _det null when det.Item is not a detail item; any getter that
            // reads _det then throws a NullReferenceException.
            _det = det.Item as TNF3eInfNF3eNFdetDetDetItem;
        }
        /// <summary>
        /// The empty setters silently drop assignments, so a value written by a caller is never
        /// seen on the next read.
        /// </summary>
        public string cProd { get => _det.prod.cProd; set { } }
        public string xProd { get => _det.prod.xProd; set { } }
        public string cBarra { get => string.Empty; set { } }
        public string cEAN { get => string.Empty; set { } }
        public string cEANTrib { get => string.Empty; set { } }
        public string NCM { get => string.Empty; set { } }
        public string CEST { get => string.Empty; set { } }
        public string EXTIPI { get => string.Empty; set { } }
        public decimal vDesc { get => Decimal.Zero; set { } }
        public decimal vProd { get => _det.prod.vProd.ParseDecimalXml(); set { } }
        public string uCom { get => string.Empty; set { } }
        /// <summary>
        /// Commercial and taxable quantity both come from qFaturada, and both unit prices below
        /// come from vItem, so the two unit sets always agree.
        /// </summary>
        public decimal qCom { get => _det.prod.qFaturada.ParseDecimalXml(); set { } }
        public string uTrib { get => "UN"; set { } }
        public decimal vUnTrib { get => _det.prod.vItem.ParseDecimalXml(); set { } }
        public decimal qTrib { get => _det.prod.qFaturada.ParseDecimalXml(); set { } }
        public string CFOP { get => _det.prod.CFOP; set { } }
        public decimal vUnCom { get => _det.prod.vItem.ParseDecimalXml(); set { } }
        /// <summary>
        /// xPed returns the product description, not an order reference.
        /// </summary>
        public string xPed { get => _det.prod.xProd; set { } }
        public string nItemPed { get => string.Empty; set { } }
        public string infAdProd { get => _det.infAdProd; set { } }
        IXmlDI[] IXmlDet.DI { get => new IXmlDI[0]; set { } }
        /// <summary>
        /// Each read builds a new tax wrapper and re-parses the tax block; callers reading it
        /// repeatedly should keep the result.
        /// </summary>
        public IXmlDetImposto Imposto { get => new Nf3e100DetImpostoXml(_det.imposto); set { } }
        /// <summary>
        /// These collections are always empty, new arrays on each read.
        /// </summary>
        public IXmlDetMed[] Med { get => new IXmlDetMed[0]; set { } }
        public IXmlRastro[] InfRastro { get => new IXmlRastro[0]; set { } }
        public IXmlComb[] Comb { get => new IXmlComb[0]; set { } }
        public decimal vOutro { get => Decimal.Zero; set { } }
        public decimal vFrete { get => Decimal.Zero; set { } }
        public decimal vSeg { get => Decimal.Zero; set { } }
        public string indEscala { get => String.Empty; set { } }
        public string CNPJFab { get => String.Empty; set { } }
        public string cBenef { get => string.Empty; set { } }
    }
}
