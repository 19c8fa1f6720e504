/*
 * Adapts a version 2.0 NF-e item through IXmlDet. Product fields come from the item's prod
 * element, and amounts and quantities are parsed with ParseDecimalXml. Nested parts (import
 * declarations, taxes and medicine entries) are wrapped in new Nfe200 adapter objects on each
 * read. Fields that version 2.0 lacks come back as empty strings or empty arrays. Setters discard
 * their values.
 */
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls
{
    public class Nfe200DetXml : IXmlDet
    {
        private Nfe200.ProcNfe.TNFeInfNFeDet _det;

        public Nfe200DetXml(Nfe200.ProcNfe.TNFeInfNFeDet det)
        {
            _det = det;
        }

        public string cProd
        {
            get { return _det.prod.cProd; }
            set { }
        }

        public string xProd
        {
            get { return _det.prod.xProd; }
            set { }
        }

        public string cBarra
        {
            get { return _det.prod.cBarra; }
            set { }
        }

        public string cEAN
        {
            get { return _det.prod.cEAN; }
            set { }
        }

        public string CEST
        {
            get { return _det.prod.CEST; }
            set { }
        }

        public string cEANTrib
        {
            get { return _det.prod.cEANTrib; }
            set { }
        }

        public string NCM
        {
            get { return _det.prod.NCM; }
            set { }
        }

        public string EXTIPI
        {
            get { return _det.prod.EXTIPI; }
            set { }
        }

        public decimal vUnTrib
        {
            get { return _det.prod.vUnTrib.ParseDecimalXml(); }
            set { }
        }

        public decimal vDesc
        {
            get { return _det.prod.vDesc.ParseDecimalXml(); }
            set { }
        }

        public decimal vProd
        {
            get { return _det.prod.vProd.ParseDecimalXml(); }
            set { }
        }

        public string uCom
        {
            get { return _det.prod.uCom; }
            set { }
        }

        public decimal qCom
        {
            get { return _det.prod.qCom.ParseDecimalXml(); }
            set { }
        }

        public string uTrib
        {
            get { return _det.prod.uTrib; }
            set { }
        }

        public decimal qTrib
        {
            get { return _det.prod.qTrib.ParseDecimalXml(); }
            set { }
        }

        public string CFOP
        {
            // CFOP is held as an enum in the 2.0 model and is returned as its string form.
            get { return _det.prod.CFOP.ParseEnumToString(); }
            set { }
        }

        public decimal vUnCom
        {
            get { return _det.prod.vUnCom.ParseDecimalXml(); }
            set { }
        }

        public string xPed
        {
            get { return _det.prod.xPed; }
            set { }
        }

        public string nItemPed
        {
            get { return _det.prod.nItemPed; }
            set { }
        }

        public string infAdProd
        {
            get { return _det.infAdProd; }
            set { }
        }

        /// <summary>
        /// Explicit interface implementation, so DI is reachable only through an IXmlDet reference,
        /// not through Nfe200DetXml directly.
        /// </summary>
        IXmlDI[] IXmlDet.DI
        {
            get
            {
                // Unlike Med and the empty collections below, a missing DI list returns null
                // rather than an empty array, so callers must check for null.
                var di = _det.prod.DI == null ? null : _det.prod.DI.Select(c => new Nfe200DIXml(c)).ToArray();
                return di;
            }
            set { }
        }

        public IXmlDetImposto Imposto
        {
            // A new tax wrapper around the same imposto element is made on every read.
            get { return new Nfe200DetImpostoXml(_det.imposto); }
            set { }
        }

        public IXmlDetMed[] Med
        {
            get
            {
                // Items holds entries of mixed types. The filter uses an exact GetType match, so
                // only TNFeInfNFeDetProdMed entries pass, not subclasses. For example, Items
                // holding one medicine entry and one other entry yields a one-element array.
                if (_det.prod.Items != null)
                    return _det.prod.Items.Where(c => c.GetType() == typeof(Nfe200.ProcNfe.TNFeInfNFeDetProdMed)).Select(c => new Nfe200DetMed((Nfe200.ProcNfe.TNFeInfNFeDetProdMed)c)).ToArray<IXmlDetMed>();
                // A null Items gives an empty array, not null.
                return new IXmlDetMed[] { };
            }
            set { }
        }

        public IXmlRastro[] InfRastro
        {
            get
            {
                // Traceability is always reported as empty for this version.
                return new IXmlRastro[] { };
            }
            set { }
        }

        public decimal vOutro
        {
            get { return _det.prod.vOutro.ParseDecimalXml(); }
            set { }
        }

        public decimal vFrete
        {
            get { return _det.prod.vFrete.ParseDecimalXml(); }
            set { }
        }

        public decimal vSeg
        {
            get { return _det.prod.vSeg.ParseDecimalXml(); }
            set { }
        }

        public string indEscala
        {
            // indEscala, CNPJFab and cBenef are not read from the 2.0 item, so each returns an
            // empty string.
            get { return string.Empty; }
            set { }
        }

        public string CNPJFab
        {
            get { return string.Empty; }
            set { }
        }

        public string cBenef
        {
            get { return string.Empty; }
            set { }
        }

        public IXmlComb[] Comb
        {
            // No fuel entries are ever exposed for this version.
            get { return new IXmlComb[] { }; }
            set { }
        }
    }
}
