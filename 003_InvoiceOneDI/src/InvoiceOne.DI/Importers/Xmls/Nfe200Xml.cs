/*
 * Wraps a processed NF-e XML whose document element carries versao "2.00" and exposes its values
 * through the IXml interface. The caller sets XmlString, may check it with IsValidXml, and must
 * call Deserializer before reading most properties, because their getters read the _nfeProc tree
 * that Deserializer builds. Only XmlString, RemCnpj and ExpedCnpj store a value; every other
 * setter discards what it is given. Many members return fixed values (empty string, zero, false,
 * empty arrays), and collections are wrapped in new per-item objects on every read. ObterValores
 * works on the raw XmlString, so it does not need the deserialized tree.
 */
using InvoiceOne.DI.Processes;
using Nfe200.ProcNfe;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls
{
    public class Nfe200Xml : IXml
    {
        /// <summary>
        /// Null until Deserializer runs. Most getters dereference it directly, so reading them
        /// earlier throws NullReferenceException. NatOp, InfAdic, InfAdFisco and InfCpl avoid this
        /// through their null handling.
        /// </summary>
        private TNfeProc _nfeProc;

        /// <summary>
        /// Used only by ObterValores, which passes it the raw XML text rather than the deserialized
        /// tree.
        /// </summary>
        private readonly CamposDeUsuarioDoXml _camposDeUsuarioDoXml = new CamposDeUsuarioDoXml();

        private static readonly ILog Log = LogFactory.GetLog<Nfe200Xml>();

        /// <summary>
        /// Always reads as zero; assignments are ignored.
        /// </summary>
        public decimal VCargaAverb
        {
            get => 0;
            set { }
        }

        public string RootTag => "nfeProc";

        public XmlTypeEnum XmlType => XmlTypeEnum.Nfe200;

        public string CodigoExportador
        {
            get => string.Empty;
            set { }
        }

        public string XmlString { get; set; }

        public string EmitCnpj
        {
            // emit.Item holds a CNPJ or a CPF, and ItemElementName says which one. A CPF emitter
            // yields an empty string here.
            get => (_nfeProc.NFe.infNFe.emit.ItemElementName == ItemChoiceType2.CNPJ ? _nfeProc.NFe.infNFe.emit.Item : string.Empty);
            set { }
        }

        /// <summary>
        /// Always empty, even when the emitter is identified by CPF; that value is only reachable
        /// through EmitterItem together with EmitterItemElementName.
        /// </summary>
        public string EmitterCpf { get => string.Empty; set { } }

        public string indFinal
        {
            get => string.Empty;
            set { }
        }

        public string DestIndIe
        {
            get => string.Empty;
            set { }
        }

        /// <summary>
        /// Plain auto-property. Nothing in this class reads the XML into it or into ExpedCnpj, so
        /// it holds only what a caller assigns.
        /// </summary>
        public string RemCnpj { get; set; }

        public string ExpedCnpj { get; set; }

        public string DestCpf
        {
            get
            {
                // Returns the recipient's Item only when the choice element is CPF. Any other
                // choice, such as CNPJ, gives an empty string. DestCnpj below is the mirror image.
                if (_nfeProc.NFe.infNFe.dest.ItemElementName != Nfe200.ProcNfe.ItemChoiceType3.CPF)
                    return string.Empty;

                return _nfeProc.NFe.infNFe.dest.Item;
            }
            set { }
        }

        public IXmlReference[] NFref
        {
            get => new IXmlReference[] { };
            set { }
        }

        public string DestCnpj
        {
            get
            {
                if (_nfeProc.NFe.infNFe.dest.ItemElementName != Nfe200.ProcNfe.ItemChoiceType3.CNPJ)
                    return string.Empty;

                return _nfeProc.NFe.infNFe.dest.Item;
            }
            set { }
        }

        public string ChNFe
        {
            // Comes from the protNFe authorization block, not from the NFe body. The same holds
            // for DhRecbto, Stat and Prot.
            get { return _nfeProc.protNFe.infProt.chNFe; }
            set { }

        }

        public DateTime DhRecbto
        {
            // The receipt timestamp is limited to at most 25 characters before it is converted to
            // DateTime.
            get { return _nfeProc.protNFe.infProt.dhRecbto.MaxLength(25).To<DateTime>(); }
            set { }

        }

        public string Stat
        {
            get { return _nfeProc.protNFe.infProt.cStat; }
            set { }
        }

        public string NatOp
        {
            get
            {
                // The null-conditional chain returns an empty string instead of throwing when
                // Deserializer has not run or any level of the path is missing.
                if (_nfeProc?.NFe?.infNFe?.ide?.natOp != null)
                    return _nfeProc.NFe.infNFe.ide.natOp;
                return string.Empty;
            }
            set { }
        }

        /// <summary>
        /// Returns true only when the namespace-stripped text parses, contains at least one nfeProc
        /// element, and has a document element whose versao attribute is exactly "2.00". A missing
        /// versao attribute makes the attribute lookup null. The resulting exception lands in the
        /// catch, which logs the whole XmlString and the error and returns false.
        /// </summary>
        public bool IsValidXml()
        {
            try
            {
                var doc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities referenced by
                // the text.
                doc.XmlResolver = null;
                var xml = XmlString.RemoverNameSpaces();
                doc.LoadXml(xml);

                // The tag can match at any depth, but the version is always read from the document
                // element. For example, a root with versao="3.10" returns false even though
                // nfeProc is found.
                if (doc.GetElementsByTagName("nfeProc").Count > 0 && doc.DocumentElement.Attributes["versao"].Value == "2.00")
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal("Erro: ", ex);
                return false;
            }
        }

        /// <summary>
        /// An empty field list returns a new empty list at once. A null list throws from Any().
        /// </summary>
        public List<Tuple<ReceiptSettingUserField, int, object>> ObterValores(List<ReceiptSettingUserField> userFields)
        {
            if (!userFields.Any())
                return new List<Tuple<ReceiptSettingUserField, int, object>>();

            return _camposDeUsuarioDoXml.ObterValoresDoCabecalho(XmlString, userFields);
        }

        /// <summary>
        /// Must run after XmlString is set and before the property getters are used. Each call
        /// rebuilds _nfeProc from the current XmlString, using the same namespace stripping as
        /// IsValidXml.
        /// </summary>
        public void Deserializer()
        {
            Log.DebugFormat("[INICIO] DESERIALIZANDO : {0}", this);
            var xmlSerializer = new XmlSerializer<TNfeProc>();
            var xmlString = XmlString.RemoverNameSpaces();
            _nfeProc = xmlSerializer.Deserialize(xmlString);
            Log.DebugFormat("[FIM] DESERIALIZANDO {0}", this);
        }

        public string Prot
        {
            get { return _nfeProc.protNFe.infProt.nProt; }
            set { }
        }

        public string Dest_xNome {
            get
            {
                return _nfeProc.NFe.infNFe.dest.xNome;
            }
            set { }
        }

        public string Cfop
        {
            get
            {
                // Uses only the first det item, so it needs at least one item; later items' CFOP
                // values are ignored.
                return _nfeProc.NFe.infNFe.det[0].prod.CFOP.ToString();
            }
            set { }
        }

        public string EmitNome {
            get
            {
                return _nfeProc.NFe.infNFe.emit.xNome;
            }
            set { }
        }

        public string EmitterCnpj {
            get
            {
                // Same logic as EmitCnpj: empty unless the emitter's choice element is CNPJ.
                return (_nfeProc.NFe.infNFe.emit.ItemElementName == ItemChoiceType2.CNPJ ? _nfeProc.NFe.infNFe.emit.Item : string.Empty);
            }
            set { }
        }

        public string Nf {
            get
            {
                return _nfeProc.NFe.infNFe.ide.nNF;
            }
            set { }
        }

        public string InfAdic
        {
            get
            {
                // When infAdic is absent, a freshly built TNFeInfNFeInfAdic stands in, so the
                // result is whatever that new instance holds. This returns infAdFisco, the same
                // field InfAdFisco returns.
                return (_nfeProc.NFe.infNFe.infAdic ?? new Nfe200.ProcNfe.TNFeInfNFeInfAdic()).infAdFisco;
            }
            set { }
        }

        public List<(string, string)> ObsCont { get
            {
                return new List<(string, string)>();
            }
            set { }
        }

        public string TpAmb {
            get
            {
                 return _nfeProc.NFe.infNFe.ide.tpAmb.ToString();
            }
            set { }
        }

        public DateTime DhEmi { get {
                // Converts the ide.dEmi field of this layout into a DateTime.
                return _nfeProc.NFe.infNFe.ide.dEmi.To<DateTime>();
            }
            set { }
        }

        public decimal TotalNf { get
            {
                // The invoice total is kept as XML text in ICMSTot.vNF and is parsed to decimal
                // here.
                return _nfeProc.NFe.infNFe.total.ICMSTot.vNF.ParseDecimalXml();
            }
            set { }
        }

        public string InfAdFisco
        {
            get
            {
                return (_nfeProc.NFe.infNFe.infAdic ?? new Nfe200.ProcNfe.TNFeInfNFeInfAdic()).infAdFisco;
            }
            set { }
        }

        public string InfCpl
        {
            get
            {
                // Same fallback as InfAdic, but returns the complementary text infCpl.
                return (_nfeProc.NFe.infNFe.infAdic ?? new Nfe200.ProcNfe.TNFeInfNFeInfAdic()).infCpl;
            }
            set { }
        }

        /// <summary>
        /// Serial is the invoice number nNF converted to int, the same source as Nf. The series
        /// itself is in SeriesStr as the raw serie text.
        /// </summary>
        public int Serial { get { return _nfeProc.NFe.infNFe.ide.nNF.To<int>(); } set { } }

        public string SeriesStr { get { return _nfeProc.NFe.infNFe.ide.serie; } set { } }

        public int Model {
            get
            {
                // The mod enum is first turned into text and then into an int.
                return _nfeProc.NFe.infNFe.ide.mod.ParseEnumToString().To<int>();
            }
            set { }
        }

        public int ModFrete {
            get
            {
                return _nfeProc.NFe.infNFe.transp.modFrete.To<int>();
            }
            set { }
        }

        public object[] Items
        {
            // Returns transp.Items as the untyped object array from the deserialized type, with no
            // wrapping.
            get { return _nfeProc.NFe.infNFe.transp.Items; }
            set { }
        }

        public string EmitterName
        {
            get { return _nfeProc.NFe.infNFe.emit.xNome; }
            set { }
        }

        public string EmitterFant
        {
            get { return _nfeProc.NFe.infNFe.emit.xFant; }
            set { }
        }

        public string EmitterFone
        {
            get { return _nfeProc.NFe.infNFe.emit.enderEmit.fone; }
            set { }
        }

        public string EmitterLgr
        {
            get { return _nfeProc.NFe.infNFe.emit.enderEmit.xLgr; }
            set { }
        }

        public string EmitterCpl
        {
            get { return _nfeProc.NFe.infNFe.emit.enderEmit.xCpl; }
            set { }
        }

        public string EmitterBairro
        {
            get { return _nfeProc.NFe.infNFe.emit.enderEmit.xBairro; }
            set { }
        }

        public string EmittercMun
        {
            get { return _nfeProc.NFe.infNFe.emit.enderEmit.cMun; }
            set { }
        }

        public string EmitterxMun
        {
            get { return _nfeProc.NFe.infNFe.emit.enderEmit.xMun; }
            set { }
        }

        public string EmitterNro
        {
            get { return _nfeProc.NFe.infNFe.emit.enderEmit.nro; }
            set { }
        }

        public string EmitterCep
        {
            get { return _nfeProc.NFe.infNFe.emit.enderEmit.CEP; }
            set { }
        }

        public string EmitterUf
        {
            get { return _nfeProc.NFe.infNFe.emit.enderEmit.UF.ToString(); }
            set { }
        }

        public bool EmitterPaisSpecified
        {
            // Tells whether cPais was present. EmittercPais reads cPais whether or not this is
            // true.
            get { return _nfeProc.NFe.infNFe.emit.enderEmit.cPaisSpecified; }
            set { }
        }

        public string EmittercPais
        {
            get { return _nfeProc.NFe.infNFe.emit.enderEmit.cPais.ToString(); }
            set { }
        }

        public string EmitterxPais
        {
            get { return _nfeProc.NFe.infNFe.emit.enderEmit.xPais.ToString(); }
            set { }
        }

        public string EmitterCnae
        {
            get { return _nfeProc.NFe.infNFe.emit.CNAE; }
            set { }
        }

        public string EmitterItem
        {
            // Raw identifier, either CPF or CNPJ; EmitterItemElementName tells which.
            get { return _nfeProc.NFe.infNFe.emit.Item; }
            set { }
        }

        public Nfe200.ProcNfe.ItemChoiceType2 EmitterItemElementName
        {
            get { return _nfeProc.NFe.infNFe.emit.ItemElementName; }
            set { }
        }

        public string EmitterIe
        {
            get { return _nfeProc.NFe.infNFe.emit.IE; }
            set { }
        }

        public string EmitterIm
        {
            get { return _nfeProc.NFe.infNFe.emit.IM; }
            set { }
        }

        public string EmitterIest
        {
            get { return _nfeProc.NFe.infNFe.emit.IEST; }
            set { }
        }

        public string DestName
        {
            get { return _nfeProc.NFe.infNFe.dest.xNome; }
            set { }
        }

        public string DestFone
        {
            get { return _nfeProc.NFe.infNFe.dest.enderDest.fone; }
            set { }
        }

        public string DestLgr
        {
            get { return _nfeProc.NFe.infNFe.dest.enderDest.xLgr; }
            set { }
        }

        public string DestCpl
        {
            get { return _nfeProc.NFe.infNFe.dest.enderDest.xCpl; }
            set { }
        }

        public string DestBairro
        {
            get { return _nfeProc.NFe.infNFe.dest.enderDest.xBairro; }
            set { }
        }

        public string DestcMun
        {
            get { return _nfeProc.NFe.infNFe.dest.enderDest.cMun; }
            set { }
        }

        public string DestxMun
        {
            get { return _nfeProc.NFe.infNFe.dest.enderDest.xMun; }
            set { }
        }

        public string DestNro
        {
            get { return _nfeProc.NFe.infNFe.dest.enderDest.nro; }
            set { }
        }

        public string DestCep
        {
            get { return _nfeProc.NFe.infNFe.dest.enderDest.CEP; }
            set { }
        }

        public string DestUf
        {
            get { return _nfeProc.NFe.infNFe.dest.enderDest.UF.ToString(); }
            set { }
        }

        public bool DestPaisSpecified
        {
            get { return _nfeProc.NFe.infNFe.dest.enderDest.cPaisSpecified; }
            set { }
        }

        public string DestcPais
        {
            get { return _nfeProc.NFe.infNFe.dest.enderDest.cPais.ToString(); }
            set { }
        }

        public string DestxPais
        {
            get { return _nfeProc.NFe.infNFe.dest.enderDest.xPais.ToString(); }
            set { }
        }

        public string DestEmail
        {
            get { return _nfeProc.NFe.infNFe.dest.email; }
            set { }
        }

        public string DestItem
        {
            // Raw recipient identifier; unlike DestCpf and DestCnpj, it does not check which kind
            // it is.
            get { return _nfeProc.NFe.infNFe.dest.Item; }
            set { }
        }

        public string DestIe
        {
            get { return _nfeProc.NFe.infNFe.dest.IE; }
            set { }
        }

        public IXmlDet[] Det
        {
            get
            {
                // Wraps each det item in a new Nfe200DetXml on every read. There is no null check
                // on det.
                var det = _nfeProc.NFe.infNFe.det.Select(c => new Nfe200DetXml(c)).ToArray();
                return det;
            }
            set { }
        }

        public IXmlVol[] Vol
        {
            get
            {
                // Returns an empty array when transp or transp.vol is absent. Otherwise each
                // volume gets a new Nfe200VolXml.
                if (_nfeProc.NFe.infNFe.transp != null &&
                     _nfeProc.NFe.infNFe.transp.vol != null)
                {
                    var vol = _nfeProc.NFe.infNFe.transp.vol.Select(c => new Nfe200VolXml(c)).ToArray();
                    return vol;
                }

                return new IXmlVol[] { };
            }
            set { }
        }

        public IXmlCobranca[] Cob
        {
            get
            {
                // Returns empty when cobr is absent or has no dup entries. Otherwise each
                // duplicate becomes a new Nfe200CobXml.
                if (_nfeProc.NFe.infNFe.cobr == null)
                    return new IXmlCobranca[] { };

                if (_nfeProc.NFe.infNFe.cobr.dup != null)
                {
                    var cob = _nfeProc.NFe.infNFe.cobr.dup.Select(c => new Nfe200CobXml(c)).ToArray();
                    return cob;
                }

                return new IXmlCobranca[] { };
            }
            set { }
        }

        public IXmlInfDoc[] InfDocRef
        {
            get
            {
                // Always an empty array, whose runtime element type is Cte104InfDocXml.
                IXmlInfDoc[] doc = new Cte104InfDocXml[] { };
                return doc;
            }
            set { }
        }

        public IXmlVPrest VPrest
        {
            // A new default Cte104VPrestXml on every read; nothing from this XML is copied into
            // it.
            get { return new Cte104VPrestXml(); }
            set { }
        }

        public string TranspCpfCnpj
        {
            get {
                // Returns the carrier's Item without checking whether it is a CPF or a CNPJ. It is
                // empty only when transp or transporta is missing.
                if (_nfeProc.NFe.infNFe.transp?.transporta != null)
                    return _nfeProc.NFe.infNFe.transp.transporta.Item;

                return string.Empty;
            }
            set { }
        }

        public string TipoEvento
        {
            get {
                return string.Empty;
            }
            set { }
        }

        public IXmRetTrib RetTrib
        {
            // A new default RetTribXml on every read.
            get { return new RetTribXml(); }
            set { }
        }

        public decimal ValorIssRet
        {
            get { return 0; }
            set { }
        }

        public bool Nfse
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Fixed false, independent of the Model value read from the XML.
        /// </summary>
        public bool IsNfce
        {
            get { return false; }
            set { }
        }

        public bool TemDestinatario
        {
            // Fixed true, whether or not the XML has a dest element.
            get { return  true; }
            set { }
        }

        public string CodigoLayout
        {
            get { return string.Empty; }
            set { }
        }

        public string TpCTe
        {
            get { return string.Empty; }
            set { }
        }

        public string CstForIcms {
        
            get { return string.Empty; }
            set { }
        }
    }
}
