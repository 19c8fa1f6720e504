/*
 * Adapts CT-e 4.00 and simplified CT-e objects to the importer's shared document interfaces. Many
 * members return fixed empty or zero values and discard whatever is assigned, so the object holds
 * no state. The classes that do carry data each wrap one source object given to the constructor
 * and read from it on every get. The document reference classes pull an access key out of
 * whichever generated type they hold, and the service value class copies its components into new
 * InfCteVPrestComp items.
 */
using CTe_v400;
using InvoiceOne.DI.Importers.Xmls.CTeSimp;
using System.Collections.Generic;
using System.Linq;

namespace InvoiceOne.DI.Importers.Xmls.CTe400
{
    /// <summary>
    /// Every getter returns a constant (an empty string, zero, or a fresh empty adi array) and
    /// every setter drops its value.
    /// </summary>
    internal class Cte400DIXml : IXmlDI
    {
        public string nDI { get => string.Empty; set { } }
        public string dDI { get => string.Empty; set { } }
        public string xLocDesemb { get => string.Empty; set { } }
        public string UFDesemb { get => string.Empty; set { } }
        public string dDesemb { get => string.Empty; set { } }
        public string cExportador { get => string.Empty; set { } }
        /// <summary>
        /// A new zero-length array is built on each get, so callers can iterate without a null
        /// check, and two reads give two different array instances.
        /// </summary>
        public IXmlAdi[] adi { get => new IXmlAdi[0]; set { } }
        public int tpIntermedio { get => 0; set { } }
        public int tpViaTransp { get => 0; set { } }
    }
    internal class Cte400InfDocXml : IXmlInfDoc
    {
        /// <summary>
        /// Held as object so one adapter can wrap either the CT-e 4.00 NF-e group or the simplified
        /// CT-e NF-e group; the getter below decides which by runtime type.
        /// </summary>
        object _cteInf;

        public Cte400InfDocXml(object cteInf)
        {
            _cteInf = cteInf;
        }
        public string KeyDocReferenced
        {
            get
            {
                // Exact type comparison: a subclass of either generated type matches neither
                // branch and yields an empty key.
                if (_cteInf.GetType() == typeof(TCTeInfCteInfCTeNormInfDocInfNFe))
                {
                    var ctev400 = _cteInf as TCTeInfCteInfCTeNormInfDocInfNFe;
                    return ctev400 != null ? ctev400.chave : string.Empty;
                }
                // For the simplified CT-e the key comes from chNFe rather than chave; any other
                // wrapped type falls through to an empty string.
                if (_cteInf.GetType() == typeof(TCTeSimpInfCteDetInfNFe))
                {
                    var ctesimp = _cteInf as TCTeSimpInfCteDetInfNFe;
                    return ctesimp != null ? ctesimp.chNFe : string.Empty;
                }
                return string.Empty;
            }
            set { }
        }
    }

    /// <summary>
    /// Item adapter with no backing data: every scalar member returns empty or zero, and Imposto
    /// builds a new Cte400XmlDetImpost on each read.
    /// </summary>
    internal class Cte400DetXml : IXmlDet
    {
        public Cte400DetXml()
        {
            
        }
        public string cProd { get => string.Empty; set { } }
        public string xProd { get => string.Empty; set { } }
        public string cBarra { get => string.Empty; set { } }
        public string cEAN { get => string.Empty; set { } }
        public string cEANTrib { get => string.Empty; set { } }
        public string NCM { get => string.Empty; set { } }
        public string CEST { get => string.Empty; set { } }
        public decimal vDesc { get => decimal.Zero; set { } }
        public decimal vProd { get => decimal.Zero; set { } }
        public string uCom { get => string.Empty; set { } }
        public decimal qCom { get => decimal.Zero; set { } }
        public string CFOP { get => string.Empty; set { } }
        public decimal vUnCom { get => decimal.Zero; set { } }
        public string xPed { get => string.Empty; set { } }
        public string nItemPed { get => string.Empty; set { } }
        public string infAdProd { get => string.Empty; set { } }
        /// <summary>
        /// Explicit interface implementation, so DI is reachable only through an IXmlDet reference;
        /// each read returns a new empty array.
        /// </summary>
        IXmlDI[] IXmlDet.DI
        {
            get
            {
                var ciDIXmlAdapters = new Cte104DIXml[0];
                return ciDIXmlAdapters;
            }
            set { }
        }
        public IXmlDetImposto Imposto { get => new Cte400XmlDetImpost(); set { } }
        public IXmlDetMed[] Med { get; private set; }
        /// <summary>
        /// InfRastro is the only member here that a caller can assign and then read back.
        /// </summary>
        public IXmlRastro[] InfRastro { get; set; }
        public decimal vOutro { get => decimal.Zero; set { } }
        public decimal vFrete { get => decimal.Zero; set { } }
        public decimal vSeg { get => decimal.Zero; set { } }
        public string uTrib { get => string.Empty; set { } }
        public decimal qTrib { get => decimal.Zero; set { } }
        public string indEscala { get => string.Empty; set { } }
        public string CNPJFab { get => string.Empty; set { } }
        public string cBenef { get => string.Empty; set { } }
        public IXmlComb[] Comb { get => new IXmlComb[0]; set { } }
        public string EXTIPI { get => string.Empty; set { } }
        public decimal vUnTrib { get => decimal.Zero; set { } }
    }
    internal class Cte400ReferenceXml : IXmlReference
    {
        /// <summary>
        /// Set only through the three typed constructors, which limit it to the CT-e 4.00 NF-e
        /// group, the CT-e 4.00 complement group or the simplified CT-e NF-e group.
        /// </summary>
        object _docRef;

        public Cte400ReferenceXml(TCTeInfCteInfCTeNormInfDocInfNFe docRef)
        {
            _docRef = docRef;
        }

        public Cte400ReferenceXml(TCTeInfCteInfCteComp docRef)
        {
            _docRef = docRef;
        }

        public Cte400ReferenceXml(TCTeSimpInfCteDetInfNFe docRef)
        {
            _docRef = docRef;
        }

        public string refNFe
        {
            get
            {
                // A type-pattern switch; a null reference matches no type pattern and goes to
                // default. For example, a complement group with chCTe set returns that key through
                // refNFe, while a null or empty key on any branch returns string.Empty.
                switch (_docRef)
                {
                    case TCTeInfCteInfCTeNormInfDocInfNFe v400:
                        return !string.IsNullOrEmpty(v400.chave) ? v400.chave : string.Empty;
                    case TCTeInfCteInfCteComp comp400:
                        return !string.IsNullOrEmpty(comp400.chCTe) ? comp400.chCTe : string.Empty;
                    case TCTeSimpInfCteDetInfNFe simp:
                        return !string.IsNullOrEmpty(simp.chNFe) ? simp.chNFe : string.Empty;
                    default:
                        return string.Empty;
                }
            }
            set { }
        }
    }

    /// <summary>
    /// Plain data holder: unlike the adapters above, its auto-properties store whatever the caller
    /// assigns.
    /// </summary>
    internal class Cte400VolXml : IXmlVol
    {
        public string qVol { get; set; }
        public string esp { get; set; }
        public string marca { get; set; }
        public string nVol { get; set; }
        public decimal PesoL { get; set; }
        public decimal PesoB { get; set; }
        public string[] lacres { get; set; }
    }
    internal class Cte400VPrestXml : IXmlVPrest
    {
        /// <summary>
        /// Null when the parameterless constructor is used; Comp treats that case as having no
        /// components.
        /// </summary>
        private TCTeInfCteVPrest _vPrest;

        public Cte400VPrestXml()
        {
        }

        public Cte400VPrestXml(TCTeInfCteVPrest vPrest)
        {
            _vPrest = vPrest;
        }

        public string ValueTotalPrest
        {
            // Returns the vTPrest text exactly as held in the wrapped group, without parsing it.
            get => _vPrest.vTPrest;
            set { }
        }

        public string ValueRec
        {
            get => _vPrest.vRec;
            set { }
        }

        public InfCteVPrestComp[] Comp 
        {
            get
            {
                var infCteVPrestComps = new List<InfCteVPrestComp>();
                // A missing group, a null Comp array or an empty one all produce a zero-length
                // array rather than null.
                if (_vPrest?.Comp == null || !_vPrest.Comp.Any()) return infCteVPrestComps.ToArray();
                // Each source component becomes a new InfCteVPrestComp carrying copied name and
                // value text, in source order. Two Comp entries therefore yield a two-element
                // array, and edits to the returned items do not reach the wrapped group.
                foreach (var vPrestComp in _vPrest.Comp)
                {
                    infCteVPrestComps.Add(new InfCteVPrestComp
                    {
                        xNome = vPrestComp.xNome,
                        vComp = vPrestComp.vComp
                    });
                }
                return infCteVPrestComps.ToArray();
            }
            // Assignments are ignored; the array is rebuilt from the wrapped group on every get.
            set { }
        }
    }
}
