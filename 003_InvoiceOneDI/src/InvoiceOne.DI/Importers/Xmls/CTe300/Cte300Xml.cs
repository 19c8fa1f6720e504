/*
 * Wraps one CTe 3.00 processed-document XML (root cteProc) and exposes its fields through the
 * IXmlCte and IXml importer interfaces. The caller sets XmlString, can check it with IsValidXml,
 * and then calls Deserializer, which fills _cteProc. Most getters then read straight from
 * _cteProc, so the ones without null-conditional access throw if called before Deserializer or
 * when a required element is absent. Party blocks are mapped into Receiver objects through
 * FillAddressProperties. Cargo weights are picked from infQ entries by alias sets, and the ICMS
 * CST is built from whichever ICMS variant the document carries. Most setters discard the value
 * they are given.
 */
using InvoiceOne.DI.Processes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls.CTe300
{
    /// <summary>
    /// The class holds state: _cteProc stays null until Deserializer runs, so members that
    /// dereference it without ?. fail before then.
    /// </summary>
    public class Cte300Xml : IXmlCte, IXml
    {
        /// <summary>
        /// Shared static logger, written to by IsValidXml on parse failure and by ObsCont when
        /// reading the observation entries fails.
        /// </summary>
        public static readonly ILog Log = LogFactory.GetLog("Cte300Xml");
        /// <summary>
        /// Deserialized tree of the document. Only Deserializer assigns it, and each call replaces
        /// the previous tree.
        /// </summary>
        private CTe_v300.cteProc _cteProc;

        /// <summary>
        /// Getter returns 0 and the setter ignores its value, so nothing assigned here is kept.
        /// </summary>
        public decimal VCargaAverb
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Used only by ObterValores, which reads user fields from the raw XmlString rather than
        /// from _cteProc, so that path does not need Deserializer to have run.
        /// </summary>
        private readonly CamposDeUsuarioDoXml _camposDeUsuarioDoXml = new CamposDeUsuarioDoXml();

        public Cte300Xml()
        {

        }

        public XmlTypeEnum XmlType
        {
            get { return XmlTypeEnum.Cte300; }
        }

        /// <summary>
        /// Matches the element name IsValidXml searches for and the root tag Deserializer rewrites.
        /// </summary>
        public string RootTag
        {
            get { return "cteProc"; }
        }

        /// <summary>
        /// Raw XML text. It must be set before IsValidXml, Deserializer or ObterValores is called.
        /// </summary>
        public string XmlString { get; set; }

        /// <summary>
        /// Reads emit.CNPJ with no null checks, and returns the same value as EmitterCnpj.
        /// </summary>
        public string EmitCnpj
        {
            get { return _cteProc.CTe.infCte.emit.CNPJ; }
            set { }
        }

        /// <summary>
        /// dest.Item holds either a CPF or a CNPJ, and ItemElementName says which. This returns
        /// empty when dest is missing, Item is empty, or Item is a CNPJ.
        /// </summary>
        public string DestCpf
        {
            get
            {
                if (string.IsNullOrEmpty(_cteProc?.CTe?.infCte?.dest?.Item))
                    return string.Empty;
                else
                {
                    // Example: with ItemElementName CNPJ and Item holding fourteen digits, DestCpf
                    // gives empty while DestCnpj gives the digits.
                    if (_cteProc.CTe.infCte.dest.ItemElementName != CTe_v300.ItemChoiceType10.CPF)
                        return string.Empty;
                    else
                        return _cteProc.CTe.infCte.dest.Item;
                }
            }

            set { }
        }

        public string NatOp
        {
            get { return string.Empty; }
            set { }
        }

        /// <summary>
        /// Mirror of DestCpf: returns dest.Item only when ItemElementName marks it as a CNPJ, and
        /// empty otherwise or when dest is absent.
        /// </summary>
        public string DestCnpj
        {
            get
            {
                if (string.IsNullOrEmpty(_cteProc?.CTe?.infCte?.dest?.Item))
                    return string.Empty;
                else
                {
                    if (_cteProc.CTe.infCte.dest.ItemElementName != CTe_v300.ItemChoiceType10.CNPJ)
                        return string.Empty;
                    else
                        return _cteProc.CTe.infCte.dest.Item;
                }
            }

            set { }
        }

        /// <summary>
        /// Returns the access key from the authorization protocol (protCTe.infProt.chCTe), not from
        /// infCte, so it needs protCTe to be present.
        /// </summary>
        public string ChNFe
        {
            get { return _cteProc.protCTe.infProt.chCTe; }
            set { }
        }

        public string indFinal
        {
            get { return string.Empty; }
            set { }
        }

        public string DestIndIe
        {
            get { return string.Empty; }
            set { }
        }

        /// <summary>
        /// Converts the protocol receipt timestamp text with the To&lt;DateTime&gt; extension.
        /// </summary>
        public DateTime DhRecbto
        {
            get { return _cteProc.protCTe.infProt.dhRecbto.To<DateTime>(); }
            set { }
        }

        public string Stat
        {
            get { return _cteProc.protCTe.infProt.cStat; }
            set { }
        }

        /// <summary>
        /// Plain auto-property: nothing in this class fills it from the document.
        /// </summary>
        public string EmitterCpf { get; set; }

        /// <summary>
        /// Strips namespaces first so GetElementsByTagName can match the bare name cteProc. Returns
        /// true only when such an element exists and the root element's versao attribute is exactly
        /// "3.00". Any exception is caught, logged and turned into false: malformed XML, a null
        /// XmlString, or a root with no versao attribute (Attributes["versao"] is then null).
        /// </summary>
        public bool IsValidXml()
        {
            try
            {
                var doc = new XmlDocument();
                var s = XmlString.RemoverNameSpaces();

                doc.LoadXml(s);

                // The element search covers the whole document, but the version is read from
                // DocumentElement, so both conditions must hold for the input to count as valid.
                if (doc.GetElementsByTagName("cteProc").Count > 0 && doc.DocumentElement.Attributes["versao"].Value == "3.00")
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                // Logs the whole raw input at info level, then the exception itself at fatal
                // level.
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal("Erro: ", ex);
                return false;
            }
        }

        /// <summary>
        /// An empty userFields list gives an empty result without touching XmlString. Otherwise the
        /// work is handed to CamposDeUsuarioDoXml, which reads the header values from the raw text.
        /// </summary>
        public List<Tuple<ReceiptSettingUserField, int, object>> ObterValores(List<ReceiptSettingUserField> userFields)
        {
            if (!userFields.Any())
                return new List<Tuple<ReceiptSettingUserField, int, object>>();

            return _camposDeUsuarioDoXml.ObterValoresDoCabecalho(XmlString, userFields);
        }

        /// <summary>
        /// Namespaces are removed, and then one default namespace is put back on the root tag. A
        /// default namespace is inherited, so every child element is placed in it again. Exceptions
        /// from the serializer are not caught and reach the caller.
        /// </summary>
        public void Deserializer()
        {
            var xmlSerializer = new XmlSerializer<CTe_v300.cteProc>();
            var xmlString = XmlString.RemoverNameSpaces();

            // The replacement only matches the exact text <cteProc versao="3.00">. A root tag
            // written with other attributes, other spacing or other quoting is left without the
            // namespace.
            xmlString = xmlString.Replace("<cteProc versao=\"3.00\">", "<cteProc versao=\"3.00\" xmlns=\"http://www.portalfiscal.inf.br/cte\">");

            _cteProc = xmlSerializer.Deserialize(xmlString);
        }

        /// <summary>
        /// infCte.Item is a choice element. Only a normal CTe (TCTeInfCteInfCTeNorm) carries
        /// infDoc, so annulment or complement documents, or a normal one without infDoc, give an
        /// empty array.
        /// </summary>
        public IXmlInfDoc[] InfDocRef
        {
            get
            {
                var infCTeNorm = _cteProc.CTe.infCte.Item as CTe_v300.TCTeInfCteInfCTeNorm;

                if (infCTeNorm?.infDoc == null)
                    return Array.Empty<IXmlInfDoc>();

                // Each infDoc item becomes its own Cte300InfDocXml wrapper, and the array is
                // rebuilt on every read.
                return infCTeNorm.infDoc.Items.Select(item => new Cte300InfDocXml(item)).ToArray();
            }

            set { }
        }

        public IXmlVPrest VPrest
        {
            // Returns a new wrapper around vPrest on each read.
            get { return new Cte300VPrestXml(_cteProc.CTe.infCte.vPrest); }
            set { }
        }

        public string Prot { get; set; }

        public string Dest_xNome { get; set; }

        public string Cfop
        {
            get { return _cteProc.CTe.infCte.ide.CFOP; }
            set { }
        }

        public string TpAmb
        {
            // Maps ambient enum member Item1 to "1" and any other value to "2".
            get { return _cteProc.CTe.infCte.ide.tpAmb != CTe_v300.ChoiceTipoAmbiente.Item1 ? "2" : "1"; }
            set { }
        }

        public string TpCTe
        {
            get
            {
                // Falls back to "0" when ide or tpCTe is missing or empty.
                return string.IsNullOrEmpty(_cteProc?.CTe?.infCte?.ide?.tpCTe)
                    ? "0"
                    : _cteProc.CTe.infCte.ide.tpCTe;
            }

            set { }
        }

        public string EmitNome
        {
            get { return _cteProc.CTe.infCte.emit.xNome; }
            set { }
        }

        public string EmitterCnpj
        {
            get { return _cteProc.CTe.infCte.emit.CNPJ; }
            set { }
        }

        public string Nf
        {
            get { return _cteProc.CTe.infCte.ide.nCT; }
            set { }
        }

        public string InfAdic
        {
            // Same source as InfAdFisco: imp.infAdFisco, with every missing level giving an empty
            // string.
            get { return _cteProc?.CTe?.infCte?.imp?.infAdFisco ?? string.Empty; }
            set { }
        }

        /// <summary>
        /// Collects entries from compl.ObsCont first and then from compl.xobs.ObsCont, trimming
        /// both parts and turning nulls into empty strings. Example: two direct entries and one
        /// under xobs give three tuples, the direct ones first. If reading throws, the error is
        /// logged at debug level and the entries gathered so far are returned. The list is rebuilt
        /// on each read.
        /// </summary>
        public List<(string Campo, string Texto)> ObsCont
        {
            get
            {
                List<(string, string)> obsCont = new List<(string, string)>();

                try
                {
                    var compl = _cteProc?.CTe?.infCte?.compl;

                    // ObsCont direto
                    if (compl?.ObsCont != null && compl.ObsCont.Any())
                    {
                        foreach (var obs in compl.ObsCont)
                        {
                            obsCont.Add((
                                obs.xCampo?.Trim() ?? string.Empty,
                                obs.xTexto?.Trim() ?? string.Empty
                            ));
                        }
                    }

                    // ObsCont dentro de xobs
                    if (compl?.xobs?.ObsCont != null && compl.xobs.ObsCont.Any())
                    {
                        foreach (var obs in compl.xobs.ObsCont)
                        {
                            obsCont.Add((
                                obs.xCampo?.Trim() ?? string.Empty,
                                obs.xTexto?.Trim() ?? string.Empty
                            ));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.DebugFormat("Erro ao ler ObsCont: {0}", ex.Message);
                }

                return obsCont;
            }
            set { }
        }

        // IXml declara a lista sem nomes nos elementos da tupla
        List<(string, string)> IXml.ObsCont => ObsCont;

        /// <summary>
        /// Looks for the first observation whose Campo equals cProd, ignoring case. When there is
        /// none, FirstOrDefault returns a default tuple whose Texto is null, which the ?? turns
        /// into an empty string.
        /// </summary>
        public string CodigoProdObs
        {
            get
            {
                var obs = ObsCont.FirstOrDefault(o =>
                    string.Equals(o.Campo, "cProd", StringComparison.OrdinalIgnoreCase));

                return obs.Texto ?? string.Empty;
            }

            set { }
        }

        /// <summary>
        /// Computed on each read from the infQ entries, giving 0 when none fits.
        /// </summary>
        public decimal PesoBrutoCarga
        {
            get { return ObterPesoBrutoDaCarga(); }
        }

        public decimal PesoLiquidoCarga
        {
            get { return ObterPesoLiquidoDaCarga(); }
        }

        /// <summary>
        /// Compared against tpMed after NormalizarTextoParaComparacao, with a case-insensitive
        /// comparer. Only an exact match of the whole normalized text counts, not a substring.
        /// </summary>
        private static readonly HashSet<string> AliasesPesoBruto = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "PESO BRUTO",
            "BRUTO",
            "KG",
            "TON",
            "INTON",
            "QUILO",
            "KILO"
        };

        /// <summary>
        /// Net-weight aliases. Used by ObterPesoLiquidoDaCarga and also to keep the gross-weight
        /// fallback from choosing a net entry.
        /// </summary>
        private static readonly HashSet<string> AliasesPesoLiquido = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "PESO LIQUIDO",
            "PESO LIQ",
            "P LIQUIDO",
            "LIQUIDO",
            "LIQ",
            "NET"
        };

        /// <summary>
        /// Gross weight comes from one infQ entry of a normal CTe; other document kinds, or no
        /// infQ, give 0. Any exception, such as a missing CTe or infCte, also gives 0.
        /// </summary>
        private decimal ObterPesoBrutoDaCarga()
        {
            try
            {
                var infCTeNorm = _cteProc.CTe.infCte.Item as CTe_v300.TCTeInfCteInfCTeNorm;

                if (infCTeNorm?.infCarga?.infQ == null)
                    return 0m;

                // First pass: the first entry whose normalized tpMed is a gross alias. Second
                // pass, only when the first finds nothing: the first entry with unit Item01 whose
                // tpMed is not a net alias. Example: entries [net alias, Item01, 900] and [other
                // text, Item01, 1000] yield 1000.
                var pesoBruto = infCTeNorm.infCarga.infQ
                    .FirstOrDefault(c => AliasesPesoBruto.Contains(c.tpMed.NormalizarTextoParaComparacao()))
                    ?? infCTeNorm.infCarga.infQ.FirstOrDefault(c => c.cUnid == CTe_v300.TCTeInfCteInfCTeNormInfCargaInfQCUnid.Item01 && !EhPesoLiquido(c.tpMed));

                return ConverterQCarga(pesoBruto?.qCarga);
            }
            catch
            {
                return 0m;
            }
        }

        /// <summary>
        /// Takes the first infQ entry whose tpMed is a net alias, whatever its unit. With no match,
        /// no infQ, or an exception, the result is 0.
        /// </summary>
        private decimal ObterPesoLiquidoDaCarga()
        {
            try
            {
                var infCTeNorm = _cteProc.CTe.infCte.Item as CTe_v300.TCTeInfCteInfCTeNorm;

                if (infCTeNorm?.infCarga?.infQ == null)
                    return 0m;

                var pesoLiquido = infCTeNorm.infCarga.infQ
                    .FirstOrDefault(c => EhPesoLiquido(c.tpMed));

                return ConverterQCarga(pesoLiquido?.qCarga);
            }
            catch
            {
                return 0m;
            }
        }

        /// <summary>
        /// Parses with the invariant culture, so the decimal separator is a dot. NumberStyles.Any
        /// also accepts surrounding whitespace, a sign and thousands separators, so "1,500.50"
        /// gives 1500.50. Null, blank or unparseable text gives 0.
        /// </summary>
        private static decimal ConverterQCarga(string qCarga)
        {
            if (string.IsNullOrWhiteSpace(qCarga))
                return 0m;

            if (!decimal.TryParse(qCarga, NumberStyles.Any, CultureInfo.InvariantCulture, out var peso))
                return 0m;

            return peso;
        }

        private static bool EhPesoLiquido(string tpMed)
        {
            // Normalizes the same way as the gross-alias lookup, so both sets are matched against
            // identical text.
            var med = tpMed.NormalizarTextoParaComparacao();
            return AliasesPesoLiquido.Contains(med);
        }

        public DateTime DhEmi
        {
            // Keeps only the first ten characters of dhEmi, the date part of the timestamp, so
            // time and offset are dropped. Text shorter than ten characters makes Substring throw.
            get { return _cteProc.CTe.infCte.ide.dhEmi.Substring(0, 10).To<DateTime>(); }
            set { }
        }

        public decimal TotalNf
        {
            // vTPrest text is parsed with the ParseDecimalXml extension, and no null checks are
            // made along the path.
            get { return _cteProc.CTe.infCte.vPrest.vTPrest.ParseDecimalXml(); }
            set { }
        }

        public string InfAdFisco
        {
            get { return _cteProc?.CTe?.infCte?.imp?.infAdFisco ?? string.Empty; }
            set { }
        }

        /// <summary>
        /// Unlike ObsCont, this uses only one source. If compl.ObsCont is present, its texts are
        /// used and xobs is ignored. Otherwise xobs.ObsCont is used. Each text is followed by "\n",
        /// so a non-empty result ends with a newline. A present but empty list returns an empty
        /// string at once.
        /// </summary>
        public string InfCpl
        {
            get
            {
                var infCpl = string.Empty;

                if (_cteProc?.CTe?.infCte?.compl?.ObsCont != null)
                {
                    foreach (var item in _cteProc?.CTe?.infCte?.compl?.ObsCont)
                    {
                        infCpl += item.xTexto.To<string>() + "\n";
                    }

                    return infCpl;
                }

                if (_cteProc?.CTe?.infCte?.compl?.xobs?.ObsCont != null)
                {
                    foreach (var item in _cteProc?.CTe?.infCte?.compl?.xobs?.ObsCont)
                    {
                        infCpl += item.xTexto.To<string>() + "\n";
                    }

                    return infCpl;
                }

                return infCpl;
            }

            set { }
        }

        public int Serial
        {
            // Same nCT text as Nf, converted to int with To<int>.
            get { return _cteProc.CTe.infCte.ide.nCT.To<int>(); }
            set { }
        }

        public string SeriesStr
        {
            get { return _cteProc.CTe.infCte.ide.serie; }
            set { }
        }

        public int Model
        {
            // The model enum is turned into text by ParseEnumToString and then into an int.
            get { return _cteProc.CTe.infCte.ide.mod.ParseEnumToString().To<int>(); }
            set { }
        }

        public int ModFrete
        {
            // Fills ModFrete from ide.modal.
            get { return _cteProc.CTe.infCte.ide.modal.To<int>(); }
            set { }
        }

        public object[] Items
        {
            // Returns null rather than an empty array, so callers must check for null before
            // iterating.
            get { return null; }
            set { }
        }

        public string EmitterName
        {
            get { return _cteProc.CTe.infCte.emit.xNome; }
            set { }
        }

        public string EmitterFant
        {
            get { return _cteProc.CTe.infCte.emit.xFant; }
            set { }
        }

        public string EmitterFone
        {
            get { return _cteProc.CTe.infCte.emit.enderEmit.fone; }
            set { }
        }

        public string EmitterLgr
        {
            get { return _cteProc.CTe.infCte.emit.enderEmit.xLgr; }
            set { }
        }

        /// <summary>
        /// The result depends on which choice infCte.Item holds. A normal CTe gives one reference
        /// per NFe entry in infDoc; other infDoc item kinds are skipped. An annulment or complement
        /// gives a single reference to that document. Anything else gives an empty array.
        /// </summary>
        public IXmlReference[] NFref
        {
            get
            {
                var references = new List<IXmlReference>();

                var infCTeNorm = _cteProc?.CTe?.infCte?.Item as CTe_v300.TCTeInfCteInfCTeNorm;
                foreach (var docRef in infCTeNorm?.infDoc?.Items ?? Array.Empty<object>())
                {
                    if (docRef is CTe_v300.TCTeInfCteInfCTeNormInfDocInfNFe nfeDoc)
                        references.Add(new Cte300ReferenceXml(nfeDoc));
                }

                // Item holds one object, so at most one of these two branches adds a reference,
                // and only when the infDoc loop above found no normal CTe.
                if (_cteProc?.CTe?.infCte?.Item is CTe_v300.TCTeInfCteInfCteAnu docAnu)
                    references.Add(new Cte300ReferenceXml(docAnu));
                else if (_cteProc?.CTe?.infCte?.Item is CTe_v300.TCTeInfCteInfCteComp docComp)
                    references.Add(new Cte300ReferenceXml(docComp));

                return references.ToArray();
            }

            set { }
        }

        public string EmitterCpl
        {
            get { return _cteProc.CTe.infCte.emit.enderEmit.xCpl; }
            set { }
        }

        public string EmitterBairro
        {
            get { return _cteProc.CTe.infCte.emit.enderEmit.xBairro; }
            set { }
        }

        public string EmittercMun
        {
            get { return _cteProc.CTe.infCte.emit.enderEmit.cMun; }
            set { }
        }

        public string EmitterxMun
        {
            get { return _cteProc.CTe.infCte.emit.enderEmit.xMun; }
            set { }
        }

        public string EmitterNro
        {
            get { return _cteProc.CTe.infCte.emit.enderEmit.nro; }
            set { }
        }

        public string EmitterCep
        {
            get { return _cteProc.CTe.infCte.emit.enderEmit.CEP; }
            set { }
        }

        public string EmitterUf
        {
            // UF is an enum here, so ToString gives the member name.
            get { return _cteProc.CTe.infCte.emit.enderEmit.UF.ToString(); }
            set { }
        }

        public bool EmitterPaisSpecified
        {
            get { return false; }
            set { }
        }

        public string EmittercPais
        {
            get { return string.Empty; }
            set { }
        }

        public string EmitterxPais
        {
            get { return string.Empty; }
            set { }
        }

        public string EmitterCnae
        {
            get { return string.Empty; }
            set { }
        }

        public string EmitterItem
        {
            get { return string.Empty; }
            set { }
        }

        /// <summary>
        /// The interface is shared with NFe, so this returns the default value of the NFe 2.00
        /// choice enum.
        /// </summary>
        public Nfe200.ProcNfe.ItemChoiceType2 EmitterItemElementName
        {
            get { return default(Nfe200.ProcNfe.ItemChoiceType2); }
            set { }
        }

        public string EmitterIe
        {
            get { return _cteProc.CTe.infCte.emit.IE; }
            set { }
        }

        public string EmitterIm
        {
            get { return string.Empty; }
            set { }
        }

        public string EmitterIest
        {
            get { return string.Empty; }
            set { }
        }

        public string DestName
        {
            get
            {
                // Returns empty instead of null when dest or its name is missing.
                return string.IsNullOrEmpty(_cteProc?.CTe?.infCte?.dest?.xNome)
                    ? string.Empty
                    : _cteProc.CTe.infCte.dest.xNome;
            }

            set { }
        }

        public string DestFone
        {
            get { return _cteProc.CTe.infCte.dest.fone; }
            set { }
        }

        public string DestLgr
        {
            get { return _cteProc.CTe.infCte.dest.enderDest.xLgr; }
            set { }
        }

        public string DestCpl
        {
            get { return _cteProc.CTe.infCte.dest.enderDest.xCpl; }
            set { }
        }

        public string DestBairro
        {
            get { return _cteProc.CTe.infCte.dest.enderDest.xBairro; }
            set { }
        }

        public string DestcMun
        {
            get { return _cteProc.CTe.infCte.dest.enderDest.cMun; }
            set { }
        }

        public string DestxMun
        {
            get { return _cteProc.CTe.infCte.dest.enderDest.xMun; }
            set { }
        }

        public string DestNro
        {
            get { return _cteProc.CTe.infCte.dest.enderDest.nro; }
            set { }
        }

        public string DestCep
        {
            get { return _cteProc.CTe.infCte.dest.enderDest.CEP; }
            set { }
        }

        public string DestUf
        {
            get
            {
                // When dest or enderDest is missing, the ?. chain yields null, which IsNullOrEmpty
                // treats as empty. Only infCte and the levels above it are dereferenced without
                // ?..
                if (!string.IsNullOrEmpty(_cteProc.CTe.infCte?.dest?.enderDest?.UF.ToString()))
                    return _cteProc.CTe.infCte?.dest?.enderDest?.UF.ToString();
                else
                {
                    return string.Empty;
                }
            }

            set { }
        }

        public bool DestPaisSpecified
        {
            // Reports true whether or not enderDest carries a country.
            get { return true; }
            set { }
        }

        public string DestcPais
        {
            get { return _cteProc.CTe.infCte.dest.enderDest.cPais; }
            set { }
        }

        public string DestxPais
        {
            get { return _cteProc.CTe.infCte.dest.enderDest.xPais; }
            set { }
        }

        public string DestEmail
        {
            get { return _cteProc.CTe.infCte.dest.email; }
            set { }
        }

        public string DestItem
        {
            get { return _cteProc.CTe.infCte.dest.Item; }
            set { }
        }

        public string DestIe
        {
            // The only dest member besides DestName, DestUf and the CPF/CNPJ getters that
            // tolerates a missing dest.
            get { return _cteProc.CTe.infCte.dest?.IE ?? string.Empty; }
            set { }
        }

        /// <summary>
        /// Returns null when there is no rem block and empty when rem is identified by CPF. Callers
        /// can therefore tell "no sender" apart from "sender without CNPJ". The exped, receb and
        /// Toma4Ie getters follow the same pattern.
        /// </summary>
        public string RemCnpj
        {
            get
            {
                if (_cteProc.CTe.infCte.rem == null)
                    return null;

                return _cteProc.CTe.infCte.rem.ItemElementName == CTe_v300.ItemChoiceType7.CNPJ
                    ? _cteProc.CTe.infCte.rem.Item
                    : string.Empty;
            }
            set { }
        }

        public string RemIe
        {
            get
            {
                if (_cteProc.CTe.infCte.rem == null)
                    return null;

                // A present rem with a null or empty IE gives an empty string, not null.
                return !string.IsNullOrEmpty(_cteProc.CTe.infCte.rem.IE) ? _cteProc.CTe.infCte.rem.IE : string.Empty;
            }
            set { }
        }

        /// <summary>
        /// Same null-versus-empty contract as RemCnpj, applied to the exped block and its own
        /// choice enum.
        /// </summary>
        public string ExpedCnpj
        {
            get
            {
                if (_cteProc.CTe.infCte.exped == null)
                    return null;

                return _cteProc.CTe.infCte.exped.ItemElementName == CTe_v300.ItemChoiceType8.CNPJ
                    ? _cteProc.CTe.infCte.exped.Item
                    : string.Empty;
            }
            set { }
        }

        public string ExpedCpf
        {
            get
            {
                if (_cteProc.CTe.infCte.exped == null)
                    return null;

                return _cteProc.CTe.infCte.exped.ItemElementName == CTe_v300.ItemChoiceType8.CPF
                    ? _cteProc.CTe.infCte.exped.Item
                    : string.Empty;
            }
            set { }
        }

        public string ExpedIe
        {
            get
            {
                if (_cteProc.CTe.infCte.exped == null)
                    return null;

                return !string.IsNullOrEmpty(_cteProc.CTe.infCte.exped.IE) ? _cteProc.CTe.infCte.exped.IE : string.Empty;
            }
            set { }
        }

        public string RemCpf
        {
            get
            {
                if (_cteProc.CTe.infCte.rem == null)
                    return null;

                return _cteProc.CTe.infCte.rem.ItemElementName == CTe_v300.ItemChoiceType7.CPF
                    ? _cteProc.CTe.infCte.rem.Item
                    : string.Empty;
            }
            set { }
        }

        public IXmlDet[] Det
        {
            get
            {
                // A CTe has no item lines, so this returns a new empty array typed as the CTe
                // implementation on each read. Vol and Cob do the same.
                IXmlDet[] det = new Cte300DetXml[0];

                return det;
            }

            set { }
        }

        public IXmlVol[] Vol
        {
            get
            {
                IXmlVol[] vol = new Cte300VolXml[0];

                return vol;
            }

            set { }
        }

        public IXmlCobranca[] Cob
        {
            get
            {
                IXmlCobranca[] cob = new CteCobrancaXml[0];
                return cob;
            }

            set { }
        }

        /// <summary>
        /// Same null-versus-empty contract as RemCnpj, applied to the receb block.
        /// </summary>
        public string RecebCnpj
        {
            get
            {
                if (_cteProc.CTe.infCte.receb == null)
                    return null;

                return _cteProc.CTe.infCte.receb.ItemElementName == CTe_v300.ItemChoiceType9.CNPJ
                    ? _cteProc.CTe.infCte.receb.Item
                    : string.Empty;
            }
            set { }
        }

        public string RecebCpf
        {
            get
            {
                if (_cteProc.CTe.infCte.receb == null)
                    return null;

                return _cteProc.CTe.infCte.receb.ItemElementName == CTe_v300.ItemChoiceType9.CPF
                    ? _cteProc.CTe.infCte.receb.Item
                    : string.Empty;
            }
            set { }
        }


        public string RecebIe
        {
            get
            {
                if (_cteProc.CTe.infCte.receb == null)
                    return null;

                return !string.IsNullOrEmpty(_cteProc.CTe.infCte.receb.IE) ? _cteProc.CTe.infCte.receb.IE : string.Empty;
            }
            set { }
        }

        /// <summary>
        /// ide.Item holds either toma3 or toma4. This returns empty when it is not toma4 or not a
        /// CNPJ, whereas Toma4Ie returns null when toma4 is absent.
        /// </summary>
        public string Toma4Cnpj
        {
            get
            {
                var tomaDoIcms = _cteProc.CTe.infCte.ide.Item as CTe_v300.TCTeInfCteIdeToma4;

                return tomaDoIcms != null && tomaDoIcms.ItemElementName == CTe_v300.ItemChoiceType6.CNPJ
                    ? tomaDoIcms.Item
                    : string.Empty;
            }
            set { }
        }

        public string Toma4Ie 
        { 
            get 
            { 
                var tomaDoIcms = _cteProc.CTe.infCte.ide.Item as CTe_v300.TCTeInfCteIdeToma4;

                if (tomaDoIcms == null)
                    return null;
            
                return !string.IsNullOrEmpty(tomaDoIcms.IE) 
                    ? tomaDoIcms.IE 
                    : string.Empty;
            } 
            set { } 
        }

        public string IbgeCodeMuniIni
        {
            // Empty text stands for a missing start municipality code; IbgeCodeMuniFim does the
            // same for the end code.
            get { return !string.IsNullOrEmpty(_cteProc.CTe.infCte.ide.cMunIni) ? _cteProc.CTe.infCte.ide.cMunIni : string.Empty; }
            set { }
        }

        public string IbgeCodeMuniFim
        {
            get { return !string.IsNullOrEmpty(_cteProc.CTe.infCte.ide.cMunFim) ? _cteProc.CTe.infCte.ide.cMunFim : string.Empty; }
            set { }
        }

        /// <summary>
        /// toma3 names one of the parties already in the document, through enum members Item0 to
        /// Item3 tested by the four toma3 getters. toma4 describes a separate party and is tested
        /// with Item4 in IsTomadorOutros. ide.Item holds one object, so at most one of the five
        /// flags is true.
        /// </summary>
        public bool IsTomadorRemetente
        {
            get
            {
                var toma3 = _cteProc.CTe.infCte.ide.Item as CTe_v300.TCTeInfCteIdeToma3;
                return toma3 != null && toma3.toma == CTe_v300.TCTeInfCteIdeToma3Toma.Item0;
            }
        }

        public bool IsTomadorExpeditor
        {
            get
            {
                var toma3 = _cteProc.CTe.infCte.ide.Item as CTe_v300.TCTeInfCteIdeToma3;
                return toma3 != null && toma3.toma == CTe_v300.TCTeInfCteIdeToma3Toma.Item1;
            }
        }

        public bool IsTomadorRecebedor
        {
            get
            {
                var toma3 = _cteProc.CTe.infCte.ide.Item as CTe_v300.TCTeInfCteIdeToma3;
                return toma3 != null && toma3.toma == CTe_v300.TCTeInfCteIdeToma3Toma.Item2;
            }
        }

        public bool IsTomadorDestinatario
        {
            get
            {
                var toma3 = _cteProc.CTe.infCte.ide.Item as CTe_v300.TCTeInfCteIdeToma3;
                return toma3 != null && toma3.toma == CTe_v300.TCTeInfCteIdeToma3Toma.Item3;
            }
        }

        public bool IsTomadorOutros
        {
            get
            {
                var toma4 = _cteProc.CTe.infCte.ide.Item as CTe_v300.TCTeInfCteIdeToma4;
                return toma4 != null && toma4.toma == CTe_v300.TCTeInfCteIdeToma4Toma.Item4;
            }
        }

        /// <summary>
        /// Each read builds a new Receiver, so changes made to the returned object are not kept.
        /// </summary>
        public Receiver Remetente
        {
            get
            {
                return GetRemetente();
            }

            set { }
        }

        public Receiver Expedidor
        {
            get
            {
                return GetExpedidor();
            }

            set { }
        }

        public Receiver Recebedor
        {
            get
            {
                return GetRecebedor();
            }

            set { }
        }

        public Receiver Destinatario
        {
            get
            {
                return GetDestinatario();
            }

            set { }
        }

        public Receiver Outros
        {
            get
            {
                return GetOutros();
            }

            set { }
        }

        /// <summary>
        /// Expression-bodied form of the same constant-empty pattern used by the other unsupported
        /// fields.
        /// </summary>
        public string TranspCpfCnpj { get => string.Empty; set { } }

        /// <summary>
        /// A missing rem is replaced by an empty instance, so the Receiver comes back with null
        /// fields instead of throwing. TaxId0 takes Item only when it is a CNPJ and TaxId4 only
        /// when it is a CPF; IE goes to TaxId1.
        /// </summary>
        private Receiver GetRemetente()
        {
            var rem = _cteProc.CTe.infCte.rem ?? new CTe_v300.TCTeInfCteRem();

            var business = new Receiver
            {
                CardCode = string.Empty,
                CardName = rem.xNome,
                CardFName = string.Empty,
                Phone1 = rem.fone,
                TaxId1 = rem.IE,
                TaxId3 = string.Empty,
                TaxId2 = string.Empty,
                EMail = rem.email
            };

            // Must run after the initializer: it adds address fields to the same Receiver and sets
            // AddrType even when the address is null.
            FillAddressProperties(business, rem.enderReme);

            business.Cnae = string.Empty;
            business.TaxId0 = rem.ItemElementName == CTe_v300.ItemChoiceType7.CNPJ ? rem.Item : string.Empty;
            business.TaxId4 = rem.ItemElementName == CTe_v300.ItemChoiceType7.CPF ? rem.Item : string.Empty;

            return business;
        }

        /// <summary>
        /// Same mapping as GetRemetente, reading exped, enderExped and the exped choice enum.
        /// </summary>
        private Receiver GetExpedidor()
        {
            var exped = _cteProc.CTe.infCte.exped ?? new CTe_v300.TCTeInfCteExped();

            var business = new Receiver
            {
                CardCode = string.Empty,
                CardName = exped.xNome,
                CardFName = string.Empty,
                Phone1 = exped.fone,
                TaxId1 = exped.IE,
                TaxId3 = string.Empty,
                TaxId2 = string.Empty,
                EMail = exped.email
            };

            FillAddressProperties(business, exped.enderExped);

            business.Cnae = string.Empty;
            business.TaxId0 = exped.ItemElementName == CTe_v300.ItemChoiceType8.CNPJ ? exped.Item : string.Empty;
            business.TaxId4 = exped.ItemElementName == CTe_v300.ItemChoiceType8.CPF ? exped.Item : string.Empty;

            return business;
        }

        /// <summary>
        /// Same mapping as GetRemetente, reading receb, enderReceb and its choice enum.
        /// </summary>
        private Receiver GetRecebedor()
        {
            var receb = _cteProc.CTe.infCte.receb ?? new CTe_v300.TCTeInfCteReceb();

            var business = new Receiver
            {
                CardCode = string.Empty,
                CardName = receb.xNome,
                CardFName = string.Empty,
                Phone1 = receb.fone,
                TaxId1 = receb.IE,
                TaxId3 = string.Empty,
                TaxId2 = string.Empty,
                EMail = receb.email
            };

            FillAddressProperties(business, receb.enderReceb);

            business.Cnae = string.Empty;
            business.TaxId0 = receb.ItemElementName == CTe_v300.ItemChoiceType9.CNPJ ? receb.Item : string.Empty;
            business.TaxId4 = receb.ItemElementName == CTe_v300.ItemChoiceType9.CPF ? receb.Item : string.Empty;

            return business;
        }

        /// <summary>
        /// Same mapping as GetRemetente, reading dest and enderDest, with CNPJ or CPF split by
        /// ItemChoiceType10.
        /// </summary>
        private Receiver GetDestinatario()
        {
            var dest = _cteProc.CTe.infCte.dest ?? new CTe_v300.TCTeInfCteDest();

            var business = new Receiver
            {
                CardCode = string.Empty,
                CardName = dest.xNome,
                CardFName = string.Empty,
                Phone1 = dest.fone,
                TaxId1 = dest.IE,
                TaxId3 = string.Empty,
                TaxId2 = string.Empty,
                EMail = dest.email
            };

            FillAddressProperties(business, dest.enderDest);

            business.Cnae = string.Empty;
            business.TaxId0 = dest.ItemElementName == CTe_v300.ItemChoiceType10.CNPJ ? dest.Item : string.Empty;
            business.TaxId4 = dest.ItemElementName == CTe_v300.ItemChoiceType10.CPF ? dest.Item : string.Empty;

            return business;
        }

        /// <summary>
        /// Party data comes from the toma4 block inside ide.
        /// </summary>
        private Receiver GetOutros()
        {
            var outros = _cteProc.CTe.infCte.ide.Item as CTe_v300.TCTeInfCteIdeToma4;

            if (outros == null)
                return new Receiver();

            var business = new Receiver
            {
                CardCode = string.Empty,
                CardName = outros.xNome,
                CardFName = string.Empty,
                Phone1 = outros.fone,
                TaxId1 = outros.IE,
                TaxId3 = string.Empty,
                TaxId2 = string.Empty,
                EMail = outros.email
            };

            FillAddressProperties(business, outros.enderToma);

            business.Cnae = string.Empty;
            business.TaxId0 = outros.ItemElementName == CTe_v300.ItemChoiceType6.CNPJ ? outros.Item : string.Empty;
            business.TaxId4 = outros.ItemElementName == CTe_v300.ItemChoiceType6.CPF ? outros.Item : string.Empty;

            return business;
        }

        /// <summary>
        /// AddrType is cleared before the null check, so it is empty even without an address. The
        /// other fields are copied one to one, and UF is written as its enum member name.
        /// </summary>
        private void FillAddressProperties(Receiver business, CTe_v300.TEndereco endereco)
        {
            business.AddrType = string.Empty;
            if (endereco == null)
                return;
            business.Street = endereco.xLgr;
            business.StreetNo = endereco.nro;
            business.Building = endereco.xCpl;
            business.Block = endereco.xBairro;
            business.IbgeCode = endereco.cMun;
            business.CountyName = endereco.xMun;
            business.ZipCode = endereco.CEP;
            business.State = endereco.UF.ToString();
            business.BacenCode = endereco.cPais;
            business.CountryName = endereco.xPais;
        }

        public string TipoEvento { get { return string.Empty; } set { } }

        public IXmRetTrib RetTrib
        {
            // Returns a new, empty RetTribXml on each read; nothing from the document is copied
            // into it.
            get { return new RetTribXml(); }
            set { }
        }
        public decimal ValorIssRet { get { return 0; } set { } }

        public bool Nfse { get { return false; } set { } }

        public bool IsNfce { get { return false; } set { } }

        /// <summary>
        /// Reports true even when the document has no dest block.
        /// </summary>
        public bool TemDestinatario { get { return true; } set { } }


        public string CodigoLayout { get { return string.Empty; } set { } }

        /// <summary>
        /// Written as a side effect of reading CstForIcms. If no ICMS variant matches, it keeps
        /// whatever value it held before.
        /// </summary>
        public string CstIcms { get; set; }

        /// <summary>
        /// Re-runs TryLetIcms on every read and then returns CstIcms. A missing imp block makes
        /// GetIcmsTag throw.
        /// </summary>
        public string CstForIcms
        {
            get
            {
                TryLetIcms();
                return CstIcms;
            }

            set { }
        }

        /// <summary>
        /// ICMS.Item holds one variant, so at most one of the seven casts succeeds and its handler
        /// sets CstIcms. A null ICMS returns early and leaves CstIcms unchanged.
        /// </summary>
        private void TryLetIcms()
        {
            var detImpostoIcms = GetIcmsTag();

            if (detImpostoIcms == null)
            {
                return;
            }

            // Each handler is reached only when its cast succeeds. All seven pass origin "0" and
            // the variant's CST to SetIcmsCst.
            ExecuteIfNotNull(detImpostoIcms.Item as CTe_v300.TImpICMS00, GetIcms00By);
            ExecuteIfNotNull(detImpostoIcms.Item as CTe_v300.TImpICMS20, SetIcms20By);
            ExecuteIfNotNull(detImpostoIcms.Item as CTe_v300.TImpICMS45, GetIcms45By);
            ExecuteIfNotNull(detImpostoIcms.Item as CTe_v300.TImpICMS60, GetIcms60By);
            ExecuteIfNotNull(detImpostoIcms.Item as CTe_v300.TImpICMS90, GetIcms90By);
            ExecuteIfNotNull(detImpostoIcms.Item as CTe_v300.TImpICMSOutraUF, GetIcmsOutraUFBy);
            ExecuteIfNotNull(detImpostoIcms.Item as CTe_v300.TImpICMSSN, GetIcmsICMSSNBy);
        }

        private void GetIcmsICMSSNBy(CTe_v300.TImpICMSSN icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        private void GetIcmsOutraUFBy(CTe_v300.TImpICMSOutraUF icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        private void GetIcms90By(CTe_v300.TImpICMS90 icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        private void GetIcms60By(CTe_v300.TImpICMS60 icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        private void GetIcms45By(CTe_v300.TImpICMS45 icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        private void SetIcms20By(CTe_v300.TImpICMS20 icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        private void GetIcms00By(CTe_v300.TImpICMS00 icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        public string CodigoExportador { get { return string.Empty; } set { } }

        /// <summary>
        /// Calls the action only when the cast result is non-null, so a failed as-cast is skipped
        /// without an exception.
        /// </summary>
        private void ExecuteIfNotNull<TT>(TT detImpostoIcms, Action<TT> getIcmsBy)
            where TT : class
        {
            if (detImpostoIcms != null)
            {
                getIcmsBy(detImpostoIcms);
            }
        }

        /// <summary>
        /// CST arrives as an object and is turned into text with ToString, which for an enum is the
        /// member name.
        /// </summary>
        private void SetIcmsCst(string origem, object icmsCst)
        {
            CstIcms = GetCst(origem, icmsCst.ToString());
        }

        /// <summary>
        /// Removes the text Item from both parts and joins them with a dot. Example: origin "0" and
        /// a CST whose text is Item90 become "0.90".
        /// </summary>
        private string GetCst(string origin, string cstSuffix)
        {
            return origin.Replace("Item", string.Empty) + "." + cstSuffix.Replace("Item", string.Empty);
        }

        /// <summary>
        /// Only imp is dereferenced here, without ?., so a document without imp throws on this
        /// line.
        /// </summary>
        private CTe_v300.TImp GetIcmsTag()
        {
            return _cteProc.CTe.infCte.imp.ICMS;
        }
    }
}
