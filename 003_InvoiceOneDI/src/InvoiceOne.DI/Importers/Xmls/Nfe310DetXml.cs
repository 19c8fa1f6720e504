/*
 * Presents a Nfe310.TNFeInfNFeDet item through IXmlDet, reading product fields from its prod
 * member and tax data from its imposto member on each get. Money and quantity strings go through
 * ParseDecimalXml and enums go through ParseEnumToString. The nested DI, Med and Imposto values
 * are wrapped in their own adapters. Setters ignore assignments, and several members return fixed
 * empty values.
 */
using System.CodeDom.Compiler;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls
{
    public class Nfe310DetXml : IXmlDet
    {
        /// <summary>
        /// Read-only reference that every getter dereferences, most of them through its prod
        /// member.
        /// </summary>
        private readonly Nfe310.TNFeInfNFeDet _det;

        public Nfe310DetXml(Nfe310.TNFeInfNFeDet det)
        {
            _det = det;
        }

        public string cProd
        {
            get => _det.prod.cProd;
            // This setter drops writes, as does every other setter here.
            set { }
        }

        public string xProd
        {
            get => _det.prod.xProd;
            set { }
        }

        public string cBarra
        {
            get => _det.prod.cBarra;
            set { }
        }

        public string cEAN
        {
            get => _det.prod.cEAN;
            set { }
        }

        public string cEANTrib
        {
            get => _det.prod.cEANTrib;
            set { }
        }

        public string NCM
        {
            get => _det.prod.NCM;
            set { }
        }

        public string CEST
        {
            get => _det.prod.CEST;
            set { }
        }

        public decimal vDesc
        {
            // The XML text value becomes a decimal through ParseDecimalXml, and the same
            // conversion serves the other monetary and quantity fields.
            get => _det.prod.vDesc.ParseDecimalXml();
            set { }
        }

        public decimal vProd
        {
            get => _det.prod.vProd.ParseDecimalXml();
            set { }
        }

        public string uCom
        {
            get => _det.prod.uCom;
            set { }
        }

        public decimal qCom
        {
            get => _det.prod.qCom.ParseDecimalXml();
            set { }
        }

        public string uTrib
        {
            get => _det.prod.uTrib;
            set { }
        }

        public decimal qTrib
        {
            get => _det.prod.qTrib.ParseDecimalXml();
            set { }
        }

        public string CFOP
        {
            // CFOP is an enum in the deserialized type and is rendered as text by
            // ParseEnumToString.
            get => _det.prod.CFOP.ParseEnumToString();
            set { }
        }

        public string EXTIPI
        {
            get => _det.prod.EXTIPI;
            set { }
        }

        public decimal vUnTrib
        {
            get => _det.prod.vUnTrib.ParseDecimalXml();
            set { }
        }

        public decimal vUnCom
        {
            get => _det.prod.vUnCom.ParseDecimalXml();
            set { }
        }

        public string xPed
        {
            get => _det.prod.xPed;
            set { }
        }

        public string nItemPed
        {
            get => _det.prod.nItemPed;
            set { }
        }

        public string infAdProd
        {
            get => _det.infAdProd;
            set { }
        }

        IXmlDI[] IXmlDet.DI
        {
            get
            {
                var di = _det.prod.DI;
                // Yields null rather than an empty array when the item has no DI elements, so
                // callers must handle both.
                return di?.Select(c => new Nfe310DIXml(c)).ToArray();
            }
            set { }
        }

        public IXmlDetImposto Imposto
        {
            // A new wrapper around _det.imposto is created on each read.
            get => new Nfe310DetImpostoXml(_det.imposto);
            set { }
        }

        public IXmlDetMed[] Med
        {
            get
            {
                // Items can hold several element types, and only those whose exact runtime type is
                // TNFeInfNFeDetProdMed are kept, so subclasses are excluded; a null Items gives an
                // empty array.
                return _det.prod.Items?
                    .Where(c => c.GetType() == typeof(Nfe310.TNFeInfNFeDetProdMed))
                    .Select(c => new Nfe310DetMed((Nfe310.TNFeInfNFeDetProdMed)c)).ToArray() ?? new IXmlDetMed[]{};
            }
            set { }
        }

        public IXmlRastro[] InfRastro
        {
            // Always empty, and _det is not read for it.
            get => new IXmlRastro[]{};
            set { }
        }

        public decimal vOutro
        {
            get => _det.prod.vOutro.ParseDecimalXml();
            set { }
        }

        public decimal vFrete
        {
            get => _det.prod.vFrete.ParseDecimalXml();
            set { }
        }

        public decimal vSeg
        {
            get => _det.prod.vSeg.ParseDecimalXml();
            set { }
        }

        public string indEscala
        {
            // Fixed empty string, like CNPJFab and cBenef, and the wrapped item is not read.
            get => string.Empty;
            set { }
        }

        public string CNPJFab
        {
            get => string.Empty;
            set { }
        }

        public string cBenef
        {
            get => string.Empty;
            set { }
        }

        public IXmlComb[] Comb
        {
            // Always a new empty array, and _det is not read for it.
            get => new IXmlComb[]{};
            set { }
        }
    }
}
