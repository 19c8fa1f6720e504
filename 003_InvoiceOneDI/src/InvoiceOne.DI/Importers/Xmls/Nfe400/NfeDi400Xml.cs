/*
 * Reads an electronic invoice (NF-e) XML in layout 4.00 that carries import declarations (DI
 * elements) and exposes its header, parties, items, volumes, billing and totals through the IXml
 * property set. The importer first sets XmlString, then IsValidXml decides whether this reader
 * accepts the text, and Deserializer must run before any property that reads _nfeProc, or those
 * getters throw a NullReferenceException. Deserializer keeps only the NFe element and wraps it in
 * a TNfeProc that has no protocol, so the getters that fall back when protNFe is null take their
 * values from the invoice itself. Setters are empty except for the auto-properties, so values
 * written through the interface are discarded.
 */
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Processes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls.Nfe400
{
    public class NfeDi400Xml : IXml
    {
        public static readonly ILog Log = LogFactory.GetLog<Nfe400Xml>();
        /// <summary>
        /// Shared by all instances: it is static and holds no per-document state, because each
        /// Deserializer call passes its own string.
        /// </summary>
        private static readonly XmlSerializer<global::Nfe400.TNFe> _xmlSerializer = new XmlSerializer<global::Nfe400.TNFe>();
        /// <summary>
        /// Wrapper built by Deserializer with only NFe set, so protocol-based getters see protNFe
        /// as null unless something else fills it.
        /// </summary>
        private global::Nfe400.TNfeProc _nfeProc;
        private global::Nfe400.TNFe _nfe;

        /// <summary>
        /// Members the interface requires but this layout does not supply return fixed empty or
        /// zero values and ignore writes.
        /// </summary>
        public decimal VCargaAverb { get => decimal.Zero; set { } }
        readonly CamposDeUsuarioDoXml _camposDeUsuarioDoXml = new CamposDeUsuarioDoXml();
        public NfeDi400Xml()
        {

        }
        public string indFinal { get => string.Empty; set { } }
        public  string CodigoExportador { get => string.Empty; set { } }
        public  string DestIndIe { get => string.Empty; set { } }

        public XmlTypeEnum XmlType => XmlTypeEnum.NfeDI400;

        public string XmlString { get; set; }

        public string RootTag => "infNFe";

        public string ChNFe
        {
            // Without a protocol the access key comes from the infNFe Id attribute with its "NFe"
            // prefix removed, leaving the bare key digits.
            get => _nfeProc.protNFe == null ? _nfeProc.NFe.infNFe.Id.Replace("NFe", "") : _nfeProc.protNFe.infProt.chNFe;

            set
            {
            }
        }

        public IXmlReference[] NFref { get => new IXmlReference[0]; set { } }

        public DateTime DhRecbto
        {
            // With no protocol the reception time falls back to the emission timestamp, so both
            // timestamps match for documents loaded through Deserializer.
            get => _nfeProc.protNFe == null ? _nfeProc.NFe.infNFe.ide.dhEmi.MaxLength(25).To<DateTime>() : _nfeProc.protNFe.infProt.dhRecbto.MaxLength(25).To<DateTime>();

            set
            {
            }
        }

        public DateTime DhEmi
        {
            // Keeps only the first ten characters, the yyyy-MM-dd part of an ISO timestamp,
            // dropping time and offset. A value shorter than ten characters makes Substring throw.
            get => _nfeProc.NFe.infNFe.ide.dhEmi.Substring(0, 10).To<DateTime>();

            set
            {
            }
        }

        public string TpAmb
        {
            get => _nfeProc.NFe.infNFe.ide.tpAmb.ParseEnumToString();

            set
            {
            }
        }

        public string Stat
        {
            // An invoice with no protocol is reported with status "100", as if authorised.
            get => _nfeProc.protNFe == null ? "100" : _nfeProc.protNFe.infProt.cStat;

            set
            {
            }
        }

        /// <summary>
        /// Only the first item's CFOP is returned. An empty det array makes this throw.
        /// </summary>
        public string Cfop { get => _nfeProc.NFe.infNFe.det[0].prod.CFOP; set { } }

        public string Prot { get => _nfeProc.protNFe == null ? string.Empty : _nfeProc.protNFe.infProt.nProt; set { } }

        /// <summary>
        /// The recipient's Item field holds either a CNPJ or a CPF, and ItemElementName says which,
        /// so DestCnpj and DestCpf each return empty for the other kind.
        /// </summary>
        public string DestCnpj { get => _nfeProc.NFe.infNFe.dest != null && _nfeProc.NFe.infNFe.dest.ItemElementName == global::Nfe400.ItemChoiceType3.CNPJ ? _nfeProc.NFe.infNFe.dest.Item : string.Empty; set { } }
        public string DestIe { get => _nfeProc.NFe.infNFe.dest != null ? _nfeProc.NFe.infNFe.dest.IE : string.Empty; set { } }
        public string DestName { get => _nfeProc.NFe.infNFe.dest == null ? string.Empty : _nfeProc.NFe.infNFe.dest.xNome; set { } }
        public string DestFone
        {
            get
            {
                if (_nfeProc.NFe.infNFe.dest == null)
                    return string.Empty;

                // The null-conditional chain covers a recipient with no enderDest element, and the
                // next line turns both null and "" into string.Empty.
                var value = _nfeProc?.NFe?.infNFe?.dest?.enderDest?.fone;

                return string.IsNullOrEmpty(value) ? string.Empty : value;
            }
            set
            {
            }
        }

        /// <summary>
        /// These address getters guard only the recipient itself. When dest exists but enderDest is
        /// absent, the chain yields null rather than string.Empty.
        /// </summary>
        public string DestLgr { get => _nfeProc.NFe.infNFe.dest == null ? string.Empty : _nfeProc?.NFe?.infNFe?.dest?.enderDest?.xLgr; set { } }
        public string DestCpl { get => _nfeProc.NFe.infNFe.dest == null ? string.Empty : _nfeProc?.NFe?.infNFe?.dest?.enderDest?.xCpl; set { } }
        public string DestBairro { get => _nfeProc?.NFe?.infNFe?.dest == null ? string.Empty : _nfeProc?.NFe?.infNFe?.dest?.enderDest?.xBairro; set { } }
        public string DestcMun { get => _nfeProc?.NFe?.infNFe?.dest == null ? string.Empty : _nfeProc?.NFe.infNFe?.dest?.enderDest?.cMun; set { } }
        public string DestxMun { get => _nfeProc?.NFe?.infNFe?.dest == null ? string.Empty : _nfeProc?.NFe?.infNFe?.dest?.enderDest?.xMun; set { } }
        public string DestNro { get => _nfeProc?.NFe?.infNFe?.dest == null ? string.Empty : _nfeProc?.NFe?.infNFe?.dest?.enderDest?.nro; set { } }
        public string DestCep { get => _nfeProc?.NFe?.infNFe?.dest == null ? string.Empty : _nfeProc?.NFe?.infNFe?.dest?.enderDest?.CEP; set { } }

        public string DestUf
        {
            get
            {
                if (_nfeProc.NFe.infNFe.dest == null)
                    return string.Empty;

                // UF is converted with ToString here, while EmitterUf uses ParseEnumToString, so
                // the two may format the state differently.
                var value = _nfeProc.NFe.infNFe.dest?.enderDest?.UF.ToString();

                return string.IsNullOrEmpty(value) ? string.Empty : value;
            }
            set
            {
            }
        }

        public bool DestPaisSpecified { get => _nfeProc.NFe.infNFe.dest == null ? false : !string.IsNullOrEmpty(_nfeProc?.NFe?.infNFe?.dest?.enderDest?.cPais); set { } }
        public string DestcPais { get => _nfeProc.NFe.infNFe.dest == null ? string.Empty : _nfeProc.NFe.infNFe.dest.enderDest.cPais; set { } }
        public string DestxPais { get => _nfeProc.NFe.infNFe.dest == null ? string.Empty : _nfeProc.NFe.infNFe.dest.enderDest.xPais; set { } }
        public string DestEmail { get => _nfeProc.NFe.infNFe.dest == null ? string.Empty : _nfeProc.NFe.infNFe.dest.email; set { } }
        public string DestCpf { get => _nfeProc.NFe.infNFe.dest != null && _nfeProc.NFe.infNFe.dest.ItemElementName == global::Nfe400.ItemChoiceType3.CPF ? _nfeProc.NFe.infNFe.dest.Item : string.Empty; set { } }

        public string Nf { get => _nfeProc.NFe.infNFe.ide.nNF; set { } }
        /// <summary>
        /// A missing infAdic is replaced by a fresh empty instance, so the result is that object's
        /// default infCpl instead of an exception. InfAdFisco works the same way.
        /// </summary>
        public string InfCpl { get => (_nfeProc.NFe.infNFe.infAdic ?? new global::Nfe400.TNFeInfNFeInfAdic()).infCpl; set { } }
        public decimal TotalNf { get => _nfeProc.NFe.infNFe.total.ICMSTot.vNF.ParseDecimalXml(); set { } }
        public string InfAdFisco { get => (_nfeProc.NFe.infNFe.infAdic ?? new global::Nfe400.TNFeInfNFeInfAdic()).infAdFisco; set { } }
        public List<(string, string)> ObsCont { get => new List<(string, string)>(); set { } }

        /// <summary>
        /// Serial is the invoice number nNF parsed as an integer, not the series. The series is
        /// returned as text by SeriesStr.
        /// </summary>
        public int Serial { get => _nfeProc.NFe.infNFe.ide.nNF.To<int>(); set { } }

        public string SeriesStr { get => _nfeProc.NFe.infNFe.ide.serie; set { } }

        /// <summary>
        /// The model enum is turned into its string form and then parsed as an int. IsNfce compares
        /// against the Item65 member directly.
        /// </summary>
        public int Model { get => _nfeProc.NFe.infNFe.ide.mod.ParseEnumToString().To<int>(); set { } }

        public bool IsNfce { get => _nfeProc.NFe.infNFe.ide.mod == global::Nfe400.TMod.Item65; set { } }

        public bool TemDestinatario { get => _nfeProc.NFe.infNFe.dest != null; set { } }

        public int ModFrete
        {
            // Zero is returned when the invoice has no transp element.
            get => _nfeProc.NFe.infNFe.transp == null ? 0 : _nfeProc.NFe.infNFe.transp.modFrete.ParseEnumToString().To<int>();
            set { }
        }

        /// <summary>
        /// Returns null, not an empty array, when transp is absent.
        /// </summary>
        public object[] Items { get => _nfeProc.NFe.infNFe.transp?.Items; set { } }

        /// <summary>
        /// Each read builds a new array of item wrappers, so repeated access allocates again and
        /// yields distinct objects.
        /// </summary>
        public IXmlDet[] Det { get => _nfeProc.NFe.infNFe.det.Select(c => new Nfe400DetXml(c)).ToArray(); set { } }

        public IXmlVol[] Vol { get => _nfeProc.NFe.infNFe.transp != null && _nfeProc.NFe.infNFe.transp.vol != null ? _nfeProc.NFe.infNFe.transp.vol.Select(c => new Nfe400VolXml(c)).ToArray() : new IXmlVol[0]; set { } }

        public IXmlCobranca[] Cob
        {
            get
            {
                // The invoice-level net value from cobr/fat is handed to every instalment wrapper,
                // and is empty when fat or its vLiq is missing.
                string vLiq = string.Empty;

                if (_nfeProc.NFe.infNFe.cobr != null && _nfeProc.NFe.infNFe.cobr.fat != null)
                {
                    vLiq = !string.IsNullOrEmpty(_nfeProc.NFe.infNFe.cobr.fat.vLiq) ? _nfeProc.NFe.infNFe.cobr.fat.vLiq : string.Empty;
                }

                // One wrapper per dup instalment. Without cobr or dup an empty array is returned.
                return _nfeProc.NFe.infNFe.cobr != null && _nfeProc.NFe.infNFe.cobr.dup != null ?
                       _nfeProc.NFe.infNFe.cobr.dup.Select(c => new Nfe400CobXml(c, vLiq)).ToArray()
                       : new IXmlCobranca[0];
            }
            set { }

        }
        public IXmlInfDoc[] InfDocRef { get => new IXmlInfDoc[0]; set { } }

        public IXmlVPrest VPrest { get => null; set { } }

        public string EmitterCnpj { get => _nfeProc.NFe.infNFe.emit.ItemElementName == global::Nfe400.ItemChoiceType2.CNPJ ? _nfeProc.NFe.infNFe.emit.Item : string.Empty; set { } }
        public string EmitterName { get => _nfeProc.NFe.infNFe.emit.xNome; set { } }
        public string EmitterFant { get => _nfeProc.NFe.infNFe.emit.xFant; set { } }
        public string EmitterFone { get => _nfeProc.NFe.infNFe.emit.enderEmit.fone; set { } }
        public string EmitterLgr { get => _nfeProc.NFe.infNFe.emit.enderEmit.xLgr; set { } }
        public string EmitterCpl { get => _nfeProc.NFe.infNFe.emit.enderEmit.xCpl; set { } }
        public string EmitterBairro { get => _nfeProc.NFe.infNFe.emit.enderEmit.xBairro; set { } }
        public string EmittercMun { get => _nfeProc.NFe.infNFe.emit.enderEmit.cMun; set { } }
        public string EmitterxMun { get => _nfeProc.NFe.infNFe.emit.enderEmit.xMun; set { } }
        public string EmitterNro { get => _nfeProc.NFe.infNFe.emit.enderEmit.nro; set { } }
        public string EmitterCep { get => _nfeProc.NFe.infNFe.emit.enderEmit.CEP; set { } }
        public string EmitterUf { get => _nfeProc.NFe.infNFe.emit.enderEmit.UF.ParseEnumToString(); set { } }
        public string EmittercPais { get => _nfeProc.NFe.infNFe.emit.enderEmit.cPais.ParseEnumToString(); set { } }
        public string EmitterxPais { get => _nfeProc.NFe.infNFe.emit.enderEmit.xPais.ParseEnumToString(); set { } }
        public string EmitterCnae { get => _nfeProc.NFe.infNFe.emit.CNAE; set { } }
        public string EmitterIe { get => _nfeProc.NFe.infNFe.emit.IE; set { } }
        public string EmitterIm { get => _nfeProc.NFe.infNFe.emit.IM; set { } }
        public string EmitterIest { get => _nfeProc.NFe.infNFe.emit.IEST; set { } }
        public string EmitterCpf { get => _nfeProc.NFe.infNFe.emit.ItemElementName == global::Nfe400.ItemChoiceType2.CPF ? _nfeProc.NFe.infNFe.emit.Item : string.Empty; set { } }
        public string ExpedCnpj { get; set; }
        public string RemCnpj { get; set; }
        /// <summary>
        /// Returns the carrier's Item without checking whether it holds a CPF or a CNPJ.
        /// </summary>
        public string TranspCpfCnpj { get => _nfeProc.NFe.infNFe.transp?.transporta != null ? _nfeProc.NFe.infNFe.transp.transporta.Item : string.Empty; set { } }

        public bool IsValidXml()
        {
            try
            {
                // A disabled DI-import setting rejects every document before any parsing happens.
                if (!GeneralSetting.GetSettingCurrent().HabilitarImportacaoDeDi)
                    return false;

                var xmlDoc = new XmlDocument();
                // Namespaces are removed first so the tag-name counts below match elements
                // whatever namespace prefix the source used.
                var xmlString = XmlString.RemoverNameSpaces();
                xmlDoc.LoadXml(xmlString);

                var nfeProcCount = xmlDoc.GetElementsByTagName("nfeProc").Count;
                var nfeCount = xmlDoc.GetElementsByTagName("NFe").Count;
                var infNFeCount = xmlDoc.GetElementsByTagName("infNFe").Count;
                var diCount = xmlDoc.GetElementsByTagName("DI").Count;
                var nDiCount = xmlDoc.GetElementsByTagName("nDI").Count;

                // Accepts only a bare NFe with infNFe and at least one DI and nDI. Any nfeProc
                // element rejects the document, so authorised files that carry a protocol are left
                // to other readers.
                if (nfeProcCount <= 0 && nfeCount > 0 && infNFeCount > 0 && diCount > 0 && nDiCount > 0)
                {
                    // The version is read from the root element. If that attribute is missing, a
                    // raw text search for versao="4.00 anywhere in the document is used instead.
                    var versao =xmlDoc.DocumentElement?.Attributes["versao"]?.Value;

                    if (string.IsNullOrEmpty(versao) && xmlString.Contains("versao=\"4.00"))
                        versao = "4.00";

                    return versao == "4.00";
                }

                return false;
            }
            catch (Exception e)
            {
                // Parse or settings failures are logged and reported as not valid instead of
                // propagating.
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal("Erro: {0}".Fmt(e.Message), e);
                return false;
            }
        }

        public List<Tuple<ReceiptSettingUserField, int, object>> ObterValores(List<ReceiptSettingUserField> userFields)
        {
            // An empty field list returns an empty result without parsing. A null list makes Any
            // throw ArgumentNullException.
            if (userFields.Any())
            {
                // The raw XmlString is passed as is, without the namespace removal used by
                // IsValidXml and Deserializer.
                return _camposDeUsuarioDoXml.ObterValoresDoCabecalho(XmlString, userFields);
            }
            return new List<Tuple<ReceiptSettingUserField, int, object>>();
        }

        public void Deserializer()
        {
            var xmlString = XmlString.RemoverNameSpaces();
            // The serializer reads a TNFe root, which is consistent with IsValidXml rejecting
            // documents that have an nfeProc wrapper.
            _nfe = _xmlSerializer.Deserialize(xmlString);
            _nfeProc = new global::Nfe400.TNfeProc() { NFe = _nfe };
        }

        public string TipoEvento { get => string.Empty; set { } }
        /// <summary>
        /// A missing total or retTrib still yields a wrapper, built with the parameterless
        /// constructor, so callers never receive null here.
        /// </summary>
        public IXmRetTrib RetTrib { get => _nfeProc.NFe.infNFe.total != null && _nfeProc.NFe.infNFe.total.retTrib != null ? new Nfe400RetTribXml(_nfeProc.NFe.infNFe.total.retTrib) : new Nfe400RetTribXml(); set { } }
        /// <summary>
        /// Zero is returned when the invoice has no total or no ISSQNtot group.
        /// </summary>
        public decimal ValorIssRet { get => _nfeProc.NFe.infNFe.total != null && _nfeProc.NFe.infNFe.total.ISSQNtot != null ? _nfeProc.NFe.infNFe.total.ISSQNtot.vISSRet.ParseDecimalXml() : decimal.Zero; set { } }

        public bool Nfse { get => false; set { } }

        public string TpCTe { get => string.Empty; set { } }

        public string CodigoLayout { get; set; }

        /// <summary>
        /// A missing natOp, or any missing parent along the chain, yields string.Empty.
        /// </summary>
        public string NatOp { get => _nfeProc?.NFe?.infNFe?.ide?.natOp != null ?  _nfeProc.NFe.infNFe.ide.natOp : string.Empty; set { } }

        public string CstForIcms { get => string.Empty; set { } }
    }
}
