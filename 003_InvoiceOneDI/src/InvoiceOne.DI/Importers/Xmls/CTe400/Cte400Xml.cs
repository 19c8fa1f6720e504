/*
 * Reads a CT-e 4.00 transport document (a cteProc XML holding the CT-e and its authorization
 * protocol) and exposes its fields through the IXmlCte interface. A caller sets XmlString, may
 * check it with IsValidXml, and then must call Deserializer, which fills _cteProc. Nearly every
 * getter reads from that object, and many dereference it without null checks, so reading them
 * before Deserializer throws. Setters other than the auto-properties discard their value, so the
 * document is read-only through this class. Parties are mapped into Receiver objects, cargo
 * figures come from the first infCTeNorm item, and the ICMS CST is derived from the tax group on
 * each read.
 */
using TaxOne.Tipos;
using InvoiceOne.DI.Processes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using CTe_v400;
using ItemChoiceType = global::CTe_v400.ItemChoiceType;
using ItemChoiceType1 = global::CTe_v400.ItemChoiceType1;
using ItemChoiceType2 = global::CTe_v400.ItemChoiceType2;
using ItemChoiceType3 = global::CTe_v400.ItemChoiceType3;
using ItemChoiceType4 = global::CTe_v400.ItemChoiceType4;
using ItemChoiceType5 = global::CTe_v400.ItemChoiceType5;
using System.Globalization;

namespace InvoiceOne.DI.Importers.Xmls.CTe400
{
    internal class Cte400Xml : IXmlCte
    {
        /// <summary>
        /// Deserialized document. It stays null until Deserializer runs, and getters that chain
        /// through it without '?.' throw until then.
        /// </summary>
        private cteProc _cteProc;
        /// <summary>
        /// Helper used only by ObterValores. It reads user-field values from the raw XmlString
        /// rather than from _cteProc.
        /// </summary>
        private readonly CamposDeUsuarioDoXml _camposDeUsuarioDoXml = new CamposDeUsuarioDoXml();

        /// <summary>
        /// One static logger shared by every instance. IsValidXml and ObsCont write to it.
        /// </summary>
        public static readonly TaxOne.Tipos.Log.ILog Log = TaxOne.Tipos.Log.LogFactory.GetLog("Cte400Xml");

        #region Interface-Properties-Xml
        public XmlTypeEnum XmlType => XmlTypeEnum.Cte400;
        public string RootTag => "cteProc";
        /// <summary>
        /// Raw XML input. IsValidXml, Deserializer and ObterValores each strip namespaces from it
        /// on their own, so it must be set before any of them is called.
        /// </summary>
        public string XmlString { get; set; }
        public string EmitCnpj
        {
            // The emitter's Item holds the tax id with no kind check, so this returns whatever id
            // the emitter element carries; EmitterCnpj below reads the same value.
            get => _cteProc.CTe.infCte.emit.Item;
            set { }
        }

        public string DestCpf
        {
            get
            {
                // dest.Item holds either a CPF or a CNPJ. ItemElementName says which, so this
                // getter and DestCnpj each return the value only for their own kind and an empty
                // string otherwise.
                if (string.IsNullOrEmpty(_cteProc?.CTe?.infCte?.dest?.Item))
                    return string.Empty;
               
                if (_cteProc.CTe.infCte.dest.ItemElementName != ItemChoiceType5.CPF)
                    return string.Empty;

                return _cteProc.CTe.infCte.dest.Item;

            }
            set { }
        }

        public string NatOp
        {
            get
            {
                // Null-safe all the way down, so it gives an empty string rather than throwing
                // when the document has no ide block.
                if (_cteProc?.CTe?.infCte?.ide?.natOp != null)
                {
                    return _cteProc?.CTe?.infCte?.ide?.natOp;
                }

                return string.Empty;
            }

            set { }
        }

        public string DestCnpj
        {
            get
            {
                if (string.IsNullOrEmpty(_cteProc?.CTe?.infCte?.dest?.Item))
                    return string.Empty;

                if (_cteProc.CTe.infCte.dest.ItemElementName != ItemChoiceType5.CNPJ)
                    return string.Empty;

                return _cteProc.CTe.infCte.dest.Item;
            }
            set { }
        }
        public string ChNFe
        {
            // Access key comes from the authorization protocol (protCTe), not from the CT-e body,
            // so a cteProc without protCTe throws here.
            get => _cteProc.protCTe.infProt.chCTe;
            set { }
        }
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
        public DateTime DhRecbto
        {
            // Parses the full receipt timestamp through the To<DateTime> helper. DhEmi, by
            // contrast, keeps only the date part.
            get => _cteProc.protCTe.infProt.dhRecbto.To<DateTime>();
            set { }
        }
        public string Stat
        {
            get => _cteProc.protCTe.infProt.cStat;
            set { }
        }
        public string EmitterCpf
        {
            get; set;
        }
        /// <summary>
        /// Returns true only when the text parses as XML, contains a cteProc element and has a root
        /// element whose versao attribute is exactly "4.00". Any exception, such as malformed XML
        /// or a missing versao attribute making .Value fail, is logged and turned into false.
        /// </summary>
        public bool IsValidXml()
        {
            try
            {
                var document = new XmlDocument();
                var xml = XmlString.RemoverNameSpaces();
                document.LoadXml(xml);

                // The version is read from DocumentElement, the root, and not from the cteProc
                // element that was found. The check therefore passes only when the root carries
                // versao="4.00".
                if (document.GetElementsByTagName("cteProc").Count > 0 && document.DocumentElement.Attributes["versao"].Value == "4.00")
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

        public List<Tuple<ReceiptSettingUserField, int, object>> ObterValores(List<ReceiptSettingUserField> userFields)
        {
            // With an empty field list it returns a new empty list without touching the XML. A
            // null list would throw inside Any().
            if (!userFields.Any())
                return new List<Tuple<ReceiptSettingUserField, int, object>>();

            return _camposDeUsuarioDoXml.ObterValoresDoCabecalho(XmlString, userFields);
        }

        /// <summary>
        /// Must run before almost every other member. It strips namespaces and then re-adds the
        /// default CT-e namespace so the generated cteProc serializer can bind the elements.
        /// </summary>
        public void Deserializer()
        {
            var serializer = new InvoiceOne.DI.Processes.XmlSerializer<cteProc>();
            var xml = XmlString.RemoverNameSpaces();
            // Adiciona o namespace padrão ao elemento <cteProc> se não estiver presente
            xml = xml.Replace("<cteProc versao=\"4.00\">", "<cteProc versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/cte\">");
            // The replace above matches only the exact literal '<cteProc versao="4.00">'. A root
            // tag with other attributes or spacing is passed to the serializer without the
            // namespace.
            _cteProc = serializer.Deserialize(xml);
        }

        public IXmlInfDoc[] InfDocRef
        {
            get
            {
                // Returns an empty array of Cte400InfDocXml, typed as IXmlInfDoc[], when the
                // document has no Items.
                if (_cteProc?.CTe?.infCte?.Items == null)
                    return new Cte400InfDocXml[0];

                // Only the first infCTeNorm item counts. The loop returns as soon as it finds one,
                // even when that item has no infDoc, so later items are never examined.
                foreach (var item in _cteProc?.CTe?.infCte?.Items)
                {
                    if (item is TCTeInfCteInfCTeNorm cteinfctenorm)
                    {
                        if(cteinfctenorm?.infDoc == null || cteinfctenorm?.infDoc?.Items == null)
                            return new Cte400InfDocXml[0];

                        return cteinfctenorm?.infDoc?.Items?
                                            .Select(c => new Cte400InfDocXml(c)).ToArray();
                    }           
                       
                }

                return new Cte400InfDocXml[0];
            }

            set
            {
            }
        }

        public IXmlVPrest VPrest
        {
            // Builds a new wrapper around vPrest on every read. Nothing is cached.
            get => new Cte400VPrestXml(_cteProc.CTe.infCte.vPrest);
            set { }
        }

        public string Prot { get; set; }
        public string Dest_xNome { get; set; }
        public string Cfop
        {
            get => _cteProc.CTe.infCte.ide.CFOP;
            set { }
        }
        public string TpAmb
        {
            // The environment enum is turned to text by the ParseEnumToString helper.
            get => _cteProc.CTe.infCte.ide.tpAmb.ParseEnumToString();
            set { }
        }
        public string TpCTe { get; set; }
        public string EmitNome
        {
            get => _cteProc.CTe.infCte.emit.xNome;
            set { }
        }
        public string EmitterCnpj
        {
            get => _cteProc.CTe.infCte.emit.Item;
            set { }
        }
        public string Nf
        {
            get => _cteProc.CTe.infCte.ide.nCT;
            set { }
        }
        public string InfAdic
        {
            // Same source as InfAdFisco below, but without null guards, so it throws when imp is
            // missing while InfAdFisco returns an empty string.
            get => _cteProc.CTe.infCte.imp.infAdFisco;
            set { }
        }

        /// <summary>
        /// Returns every compl/ObsCont entry as a trimmed (xCampo, xTexto) pair, with null parts
        /// becoming empty strings. An error while reading is logged at debug level, and whatever
        /// pairs were collected before it are returned.
        /// </summary>
        public List<(string, string)> ObsCont
        {
            get
            {
                var resultado = new List<(string, string)>();
                try
                {
                    var compl = _cteProc?.CTe?.infCte?.compl;
                    if (compl?.ObsCont != null && compl.ObsCont.Any())
                    {
                        foreach (var obs in compl.ObsCont)
                            resultado.Add((obs.xCampo?.Trim() ?? string.Empty, obs.xTexto?.Trim() ?? string.Empty));
                    }
                }
                catch (Exception ex)
                {
                    Log.DebugFormat("Erro ao ler ObsCont: {0}", ex.Message);
                }
                return resultado;
            }
            set { }
        }
        public string CodigoProdObs
        {
            get
            {
                var resultado = string.Empty;
                try
                {
                    var obsCont = _cteProc?.CTe?.infCte?.compl?.ObsCont;
                    if (obsCont != null && obsCont.Any())
                    {
                        // Matches xCampo against "cProd" exactly, case-sensitive and untrimmed,
                        // and takes the first hit. For example, entries ("cProd","A1") and
                        // ("cProd","B2") yield "A1", while (" cProd","A1") yields "".
                        resultado = obsCont.FirstOrDefault(o => o.xCampo == "cProd")?.xTexto ?? string.Empty;
                    }
                    return resultado;
                }
                catch
                {
                    return resultado;
                }
            }
            set
            {
            }
        }
        /// <summary>
        /// Computed on every read from the current _cteProc. Any failure inside the helper yields
        /// 0.
        /// </summary>
        public decimal PesoBrutoCarga => ObterPesoBrutoDaCarga();
        public decimal PesoLiquidoCarga => ObterPesoLiquidoDaCarga();
        public decimal VCargaAverb 
        {
            get => ObterValorDaCargaParaAverbacao();
            set { }
        }

        /// <summary>
        /// Reads vCargaAverb from the first infCTeNorm item. A missing infCarga, an unparseable
        /// value or any exception gives 0.
        /// </summary>
        private decimal ObterValorDaCargaParaAverbacao()
        {
            try
            {
                var infCte = _cteProc.CTe.infCte.Items?.OfType<TCTeInfCteInfCTeNorm>().FirstOrDefault();
                if (infCte?.infCarga == null) return decimal.Zero;

                return ConverterQCarga(infCte.infCarga.vCargaAverb);
            }
            catch
            {
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Gross weight is picked in two passes over infCarga/infQ: first by tpMed text, then by
        /// unit. For example, with [{tpMed "Peso Liquido", qCarga "800"}, {tpMed "peso bruto",
        /// qCarga "1000.5"}] the second entry matches "PESO BRUTO" case-insensitively after
        /// normalization and 1000.5 is returned.
        /// </summary>
        private decimal ObterPesoBrutoDaCarga()
        {
            try
            {
                var infCte = _cteProc.CTe.infCte.Items?.OfType<TCTeInfCteInfCTeNorm>().FirstOrDefault();
                if (infCte?.infCarga?.infQ == null) return decimal.Zero;

                // Primeiro tenta por tipo de medida (campo textual) com aliases comuns.
                var aliasesPesoBruto = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    "PESO BRUTO",
                    "BRUTO",
                    "KG",
                    "TON",
                    "INTON",
                    "QUILO",
                    "KILO"
                };

                // Runs each tpMed through the NormalizarTextoParaComparacao helper before the
                // case-insensitive set lookup. Aliases that name a unit, such as "KG" or "TON",
                // count as gross weight too.
                var porTpMed = infCte.infCarga.infQ.FirstOrDefault(q =>
                    aliasesPesoBruto.Contains(q.tpMed.NormalizarTextoParaComparacao()));

                // Fallback operacional: alguns XMLs vêm sem tpMed padronizado,
                // mas trazem unidade Kg e quantidade válida para peso bruto.
                var porUnidade = porTpMed == null
                    ? infCte.infCarga.infQ.FirstOrDefault(q =>
                        q.cUnid == TCTeInfCteInfCTeNormInfCargaInfQCUnid.Item01 &&
                        !EhPesoLiquido(q.tpMed))
                    : null;

                // The unit fallback runs only when no tpMed alias matched. It takes the first
                // entry with cUnid Item01 that is not labelled as net weight, so {tpMed "CARGA",
                // cUnid Item01, qCarga "950"} yields 950. When neither pass matches, null reaches
                // ConverterQCarga and the result is 0.
                return ConverterQCarga(porTpMed?.qCarga ?? porUnidade?.qCarga);
            }
            catch
            {
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Returns the quantity of the first infQ entry whose tpMed is a net-weight alias, or 0
        /// when none matches or an error occurs.
        /// </summary>
        private decimal ObterPesoLiquidoDaCarga()
        {
            try
            {
                var infCte = _cteProc.CTe.infCte.Items?.OfType<TCTeInfCteInfCTeNorm>().FirstOrDefault();
                if (infCte?.infCarga?.infQ == null) return decimal.Zero;

                var pesoLiq = infCte.infCarga.infQ.FirstOrDefault(q => EhPesoLiquido(q.tpMed));
                return ConverterQCarga(pesoLiq?.qCarga);
            }
            catch
            {
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Empty, whitespace or unparseable text becomes 0. With NumberStyles.Any and the invariant
        /// culture, "1,234.5" reads as 1234.5, and a comma-decimal value such as "1234,5" reads as
        /// 12345 because the comma is taken as a group separator.
        /// </summary>
        private static decimal ConverterQCarga(string qCarga)
        {
            if (string.IsNullOrWhiteSpace(qCarga)) return decimal.Zero;
            return decimal.TryParse(qCarga, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out var result) ? result : decimal.Zero;
        }

        /// <summary>
        /// Shared by both weight methods. The gross-weight fallback uses it to skip net-weight
        /// entries, and the net-weight method uses it as its only match.
        /// </summary>
        private static bool EhPesoLiquido(string tpMed)
        {
            var aliasesPesoLiquido = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "PESO LIQUIDO",
                "PESO LIQ",
                "P LIQUIDO",
                "LIQUIDO",
                "LIQ",
                "NET"
            };

            // Uses the same normalization as the gross-weight lookup, so "Peso Liquido" and "peso
            // liquido" match the same way. The alias set is rebuilt on each call.
            return aliasesPesoLiquido.Contains(tpMed.NormalizarTextoParaComparacao());
        }
        public DateTime DhEmi
        {
            // Keeps only the first ten characters of dhEmi, the yyyy-MM-dd part of the timestamp,
            // so the time and offset are dropped. A value shorter than ten characters makes
            // Substring throw.
            get => _cteProc.CTe.infCte.ide.dhEmi.Substring(0, 10).To<DateTime>();
            set { }
        }

        public decimal TotalNf
        {
            // Total service value vTPrest, parsed by the ParseDecimalXml helper.
            get => _cteProc.CTe.infCte.vPrest.vTPrest.ParseDecimalXml();
            set { }
        }

        /// <summary>
        /// Informações Adicionais de Interesse do Fisco do emitente do CT-e.
        /// Campo padronizado — sempre buscar aqui apenas.
        /// </summary>
        public string InfAdFisco
        {
            // Null-safe version of the fiscal-information read: any missing level gives an empty
            // string.
            get => _cteProc?.CTe?.infCte?.imp?.infAdFisco ?? string.Empty;
            set { }
        }

        /// <summary>
        /// Informações Complementares de Interesse do Contribuinte.
        /// Campo narrativo de texto livre do emitente — agregado com xObs e obsCont.
        /// </summary>
        public string InfCpl
        {
            get
            {
                // Joins the free-text notes: xObs first, then the xTexto of each ObsCont in order,
                // all trimmed, with blanks skipped.
                var compl = _cteProc?.CTe?.infCte?.compl;
                if (compl == null) return string.Empty;

                var partes = new List<string>();

                if (!string.IsNullOrWhiteSpace(compl.xObs))
                    partes.Add(compl.xObs.Trim());

                // CT-e 4.0: obsCont é array de TCTeInfCteComplObsCont { xCampo, xTexto }
                if (compl.ObsCont != null)
                {
                    foreach (var obs in compl.ObsCont)
                    {
                        var texto = obs?.xTexto;
                        if (!string.IsNullOrWhiteSpace(texto))
                            partes.Add(texto.Trim());
                    }
                }

                // Distinct removes repeated texts after trimming. For example, xObs "Fragile" with
                // ObsCont texts "Fragile" and "Lot 5" gives "Fragile\nLot 5".
                return string.Join("\n", partes.Distinct());
            }
            set { }
        }
        public int Serial
        {
            // The CT-e number nCT is converted to int by the To<int> helper; Nf returns the same
            // field as text.
            get => _cteProc.CTe.infCte.ide.nCT.To<int>();
            set { }
        }

        public string SeriesStr
        {
            get => _cteProc.CTe.infCte.ide.serie;
            set { }
        }

        public int Model
        {
            // The model enum is first rendered to text by ParseEnumToString and then converted to
            // int.
            get => _cteProc.CTe.infCte.ide.mod.ParseEnumToString().To<int>();
            set { }
        }
        public int ModFrete
        {
            // Reads ide.modal, converted to int.
            get => _cteProc.CTe.infCte.ide.modal.To<int>();
            set { }
        }

        /// <summary>
        /// A CT-e has no product items here, so the getter returns null rather than an empty array.
        /// </summary>
        public object[] Items { get => null; set { } }

        public string EmitterName { get => _cteProc.CTe.infCte.emit.xNome; set { } }
        public string EmitterFant { get => _cteProc.CTe.infCte.emit.xFant; set { } }
        public string EmitterFone { get => _cteProc.CTe.infCte.emit.enderEmit.fone; set { } }
        public string EmitterLgr { get => _cteProc.CTe.infCte.emit.enderEmit.xLgr; set { } }
        public IXmlReference[] NFref
        {
            get
            {
                var referencias = new List<Cte400ReferenceXml>();

                // Unlike InfDocRef, this scans every item. Each infCTeNorm adds one reference per
                // infNFe in its infDoc, and each infCteComp adds one reference.
                if (_cteProc?.CTe?.infCte?.Items == null)
                    return referencias.ToArray();

                foreach (var item in _cteProc?.CTe?.infCte?.Items)
                {
                    if (item is TCTeInfCteInfCTeNorm norm)
                    {
                        // XMLs comuns guardam as NF-e referenciadas em infCte/infCTeNorm/infDoc/infNFe.
                        var infDoc = norm?.infDoc;
                        // OfType skips infDoc entries that are not NF-e references. When infDoc or
                        // its Items is null, the '??' supplies an empty sequence, so nothing is
                        // added.
                        var infNFes = infDoc?.Items?
                                              .OfType<TCTeInfCteInfCTeNormInfDocInfNFe>()
                                              ?? Enumerable.Empty<TCTeInfCteInfCTeNormInfDocInfNFe>();

                        referencias.AddRange(infNFes.Select(c => new Cte400ReferenceXml(c)));
                        continue;
                    }

                    if (item is TCTeInfCteInfCteComp comp)
                    {
                        referencias.Add(new Cte400ReferenceXml(comp));
                    }
                }

                return referencias.ToArray();
            }

            set
            {
            }
        }
        public string EmitterCpl { get => _cteProc.CTe.infCte.emit.enderEmit.xCpl; set { } }
        public string EmitterBairro { get => _cteProc.CTe.infCte.emit.enderEmit.xBairro; set { } }
        public string EmittercMun { get => _cteProc.CTe.infCte.emit.enderEmit.cMun; set { } }
        public string EmitterxMun { get => _cteProc.CTe.infCte.emit.enderEmit.xMun; set { } }
        public string EmitterNro { get => _cteProc.CTe.infCte.emit.enderEmit.nro; set { } }
        public string EmitterCep { get => _cteProc.CTe.infCte.emit.enderEmit.CEP; set { } }
        public string EmitterUf { get => _cteProc.CTe.infCte.emit.enderEmit.UF.ToString(); set { } }
        public bool EmitterPaisSpecified { get => false; set { } }
        public string EmittercPais { get => string.Empty; set { } }
        public string EmitterxPais { get => string.Empty; set { } }
        public string EmitterCnae { get => string.Empty; set { } }
        public string EmitterItem { get => string.Empty; set { } }
        /// <summary>
        /// Returns the default value of an enum from the NF-e 2.00 types, because the interface
        /// property is typed to that enum.
        /// </summary>
        public Nfe200.ProcNfe.ItemChoiceType2 EmitterItemElementName { get => default(Nfe200.ProcNfe.ItemChoiceType2); set { } }
        public string EmitterIe { get => _cteProc.CTe.infCte.emit.IE; set { } }
        public string EmitterIm { get => string.Empty; set { } }
        public string EmitterIest { get => string.Empty; set { } }
        public string DestName
        {
            get
            {
                // Returns an empty string rather than null when the recipient or its name is
                // missing.
                if (string.IsNullOrEmpty(_cteProc?.CTe?.infCte?.dest?.xNome))
                    return string.Empty;

                return _cteProc.CTe.infCte.dest.xNome;
            }
            set { }
        }
        public string DestFone { get => _cteProc.CTe.infCte.dest.fone; set { } }
        /// <summary>
        /// The address getters return null, not an empty string, when dest or enderDest is absent.
        /// </summary>
        public string DestLgr { get => _cteProc?.CTe?.infCte.dest?.enderDest?.xLgr; set { } }
        public string DestCpl { get => _cteProc?.CTe?.infCte.dest?.enderDest?.xCpl; set { } }
        public string DestBairro { get => _cteProc?.CTe?.infCte.dest?.enderDest?.xBairro; set { } }
        public string DestcMun { get => _cteProc?.CTe?.infCte.dest?.enderDest?.cMun; set { } }
        public string DestxMun { get => _cteProc?.CTe?.infCte.dest?.enderDest?.xMun; set { } }
        public string DestNro { get => _cteProc?.CTe?.infCte?.dest?.enderDest?.nro; set { } }
        public string DestCep { get => _cteProc?.CTe?.infCte.dest?.enderDest?.CEP; set { } }
        /// <summary>
        /// UF is rendered with ToString. A missing dest or address gives an empty string through
        /// '??'.
        /// </summary>
        public string DestUf { get => _cteProc.CTe.infCte?.dest?.enderDest?.UF.ToString() ?? string.Empty; set { } }
        /// <summary>
        /// Reports the country as present for every document, even when enderDest lacks cPais.
        /// </summary>
        public bool DestPaisSpecified { get => true; set { } }
        public string DestcPais { get => _cteProc?.CTe?.infCte.dest?.enderDest?.cPais; set { } }
        public string DestxPais { get => _cteProc?.CTe?.infCte.dest?.enderDest?.xPais; set { } }
        public string DestEmail { get => _cteProc.CTe.infCte.dest.email; set { } }
        public string DestItem { get => _cteProc.CTe.infCte.dest.Item; set { } }
        /// <summary>
        /// The IE is null-safe and returns an empty string, but dest itself is read without a
        /// guard.
        /// </summary>
        public string DestIe { get => _cteProc.CTe.infCte.dest?.IE ?? string.Empty; set { } }
        public decimal ValorIssRet { get => decimal.Zero; set { } }
        public string RemCnpj
        {
            get
            {
                // Null and empty mean different things across the Rem/Exped/Receb getters: null
                // means the party element is absent, and an empty string means it is present but
                // identified by the other kind of id.
                if (_cteProc.CTe.infCte.rem == null)
                    return null;

                if (_cteProc.CTe.infCte.rem.ItemElementName != ItemChoiceType2.CNPJ)
                    return string.Empty;

                return _cteProc.CTe.infCte.rem.Item;
            }
            set { }
        }
        public string RemIe
        {
            get
            {
                if(_cteProc.CTe.infCte.rem == null)
                    return null;
                
                // Returns the IE only when it is non-empty. A present party with no IE gives an
                // empty string, while a missing party gives null above.
                if (!string.IsNullOrEmpty(_cteProc.CTe.infCte.rem.IE))
                    return _cteProc.CTe.infCte.rem.IE;

                return string.Empty;
            }
            set { }
        }
        public string ExpedCnpj
        {
            get
            {
                if (_cteProc.CTe.infCte.exped == null)
                    return null;
                if (_cteProc.CTe.infCte.exped.ItemElementName != ItemChoiceType3.CNPJ)
                    return string.Empty;
                return _cteProc.CTe.infCte.exped.Item;
            }
            set { }
        }

        public string ExpedCpf
        {
            get
            {
                if (_cteProc.CTe.infCte.exped == null)
                    return null;
                if (_cteProc.CTe.infCte.exped.ItemElementName != ItemChoiceType3.CPF)
                    return string.Empty;
                return _cteProc.CTe.infCte.exped.Item;
            }
            set { }
        }

        public string ExpedIe
        {
            get
            {
                if (_cteProc.CTe.infCte.exped == null)
                    return null;

                if (!string.IsNullOrEmpty(_cteProc.CTe.infCte.exped.IE))
                    return _cteProc.CTe.infCte.exped.IE;

                return string.Empty;
            }
            set { }
        }

        public string RemCpf
        {
            get
            {
                if (_cteProc.CTe.infCte.rem == null)
                    return null;

                if (_cteProc.CTe.infCte.rem.ItemElementName != ItemChoiceType2.CPF)
                    return string.Empty;

                return _cteProc.CTe.infCte.rem.Item;
            }
            set { }
        }

        /// <summary>
        /// A CT-e has no detail lines, volumes or billing entries here. Det, Vol and Cob each
        /// return a new empty array typed to the CT-e element classes.
        /// </summary>
        public IXmlDet[] Det { 
            get
            {
                IXmlDet[] empty = new Cte400DetXml[0];
                return empty; 
            }
            set { }
        }
        public IXmlVol[] Vol 
        {
            get
            {
                IXmlVol[] empty = new Cte400VolXml[0];
                return empty;
            }
            set { }
        }
        public IXmlCobranca[] Cob 
        {
            get
            {
                IXmlCobranca[] empty = new CteCobrancaXml[0];
                return empty;
            }
            set { }
        }

        public string RecebCnpj
        {
            get
            {
                if (_cteProc.CTe.infCte.receb == null)
                    return null;

                if (_cteProc.CTe.infCte.receb.ItemElementName != ItemChoiceType4.CNPJ)
                    return string.Empty;

                return _cteProc.CTe.infCte.receb.Item;
            }
            set { }
        }

        public string RecebCpf
        {
            get
            {
                if (_cteProc.CTe.infCte.receb == null)
                    return null;
                if (_cteProc.CTe.infCte.receb.ItemElementName != ItemChoiceType4.CPF)
                    return string.Empty;
                return _cteProc.CTe.infCte.receb.Item;
            }
            set { }
        }

        public string RecebIe
        {
            get
            {
                if (_cteProc.CTe.infCte.receb == null)
                    return null;

                if (!string.IsNullOrEmpty(_cteProc.CTe.infCte.receb.IE))
                    return _cteProc.CTe.infCte.receb.IE;

                return string.Empty;
            }
            set { }
        }

        public string Toma4Cnpj
        {
            get
            {
                // ide.Item holds either a toma3 or a toma4 block. Only toma4 carries its own id,
                // so any other case gives an empty string.
                if (!(_cteProc.CTe.infCte.ide.Item is TCTeInfCteIdeToma4 toma4)) return string.Empty;
                return toma4.ItemElementName == ItemChoiceType.CNPJ ? toma4.Item : string.Empty;
            }
            set { }
        }

        public string Toma4Ie
        {
            get
            {
                // Returns null when there is no toma4, but an empty string when toma4 exists
                // without an IE, matching the null-versus-empty rule of the other IE getters.
                if (!(_cteProc.CTe.infCte.ide.Item is TCTeInfCteIdeToma4 toma4)) return null;
                return !string.IsNullOrEmpty(toma4.IE) ? toma4.IE : string.Empty;
            }
            set { }
        }

        public string IbgeCodeMuniIni
        {
            get
            {
                // Start and end municipality codes are returned as-is, or as an empty string when
                // missing.
                if (!string.IsNullOrEmpty(_cteProc.CTe.infCte.ide.cMunIni))
                    return _cteProc.CTe.infCte.ide.cMunIni;

                return string.Empty;
            }
            set { }
        }

        public string IbgeCodeMuniFim
        {
            get
            {
                if (!string.IsNullOrEmpty(_cteProc.CTe.infCte.ide.cMunFim))
                    return _cteProc.CTe.infCte.ide.cMunFim;

                return string.Empty;
            }
            set { }
        }

        // tomador: '0'=Remetente, '1'=Expedidor, '2'=Recebedor, '3'=Destinatário,
        // '4'=Outros (toma4)
        public bool IsTomadorRemetente =>
            _cteProc.CTe.infCte.ide.Item is TCTeInfCteIdeToma3 t3 &&
            t3.toma == TCTeInfCteIdeToma3Toma.Item0;

        public bool IsTomadorExpeditor =>
            _cteProc.CTe.infCte.ide.Item is TCTeInfCteIdeToma3 t3 &&
            t3.toma == TCTeInfCteIdeToma3Toma.Item1;

        public bool IsTomadorRecebedor =>
            _cteProc.CTe.infCte.ide.Item is TCTeInfCteIdeToma3 t3 &&
            t3.toma == TCTeInfCteIdeToma3Toma.Item2;

        public bool IsTomadorDestinatario =>
            _cteProc.CTe.infCte.ide.Item is TCTeInfCteIdeToma3 t3 &&
            t3.toma == TCTeInfCteIdeToma3Toma.Item3;

        /// <summary>
        /// The "other" payer is signalled by a toma4 block in ide.Item. The four flags above test
        /// the toma code of a toma3 block, so a document has at most one of them set.
        /// </summary>
        public bool IsTomadorOutros =>
            _cteProc.CTe.infCte.ide.Item is TCTeInfCteIdeToma4 t4 &&
            t4.toma == TCTeInfCteIdeToma4Toma.Item4;

        /// <summary>
        /// Each read builds a new Receiver from the current document, so changes made to a returned
        /// object are not kept.
        /// </summary>
        public Receiver Remetente { get => GetRemetente(); set { } }
        public Receiver Expedidor { get => GetExpedidor(); set { } }
        public Receiver Recebedor { get => GetRecebedor(); set { } }
        public Receiver Destinatario { get => GetDestinatario(); set { } }
        public Receiver Outros { get => GetOutros(); set { } }
        public string TranspCpfCnpj { get => string.Empty; set { } }

        /// <summary>
        /// A missing rem element is replaced by a blank instance, so the name, phone, IE and email
        /// come out null instead of throwing. The same pattern is used for the recebedor,
        /// destinatário and expedidor.
        /// </summary>
        private Receiver GetRemetente()
        {
            var remetente = _cteProc.CTe.infCte.rem ?? new TCTeInfCteRem();
            var business = new Receiver
            {
                CardCode = string.Empty,
                CardName = remetente.xNome,
                CardFName = string.Empty,
                Phone1 = remetente.fone,
                TaxId1 = remetente.IE,
                TaxId3 = string.Empty,
                TaxId2 = string.Empty,
                EMail = remetente.email
            };
            FillAddressProperties(business, remetente.enderReme);
            business.Cnae = string.Empty;

            // The single id field is split by its element name: a CNPJ goes to TaxId0 and a CPF to
            // TaxId4, and the other slot gets an empty string.
            business.TaxId0 = remetente.ItemElementName == ItemChoiceType2.CNPJ ? remetente.Item : string.Empty;
            business.TaxId4 = remetente.ItemElementName == ItemChoiceType2.CPF ? remetente.Item : string.Empty;

            return business;
        }

        private Receiver GetRecebedor()
        {
            var recebedor = _cteProc.CTe.infCte.receb ?? new TCTeInfCteReceb();
            var business = new Receiver
            {
                CardCode = string.Empty,
                CardName = recebedor.xNome,
                CardFName = string.Empty,
                Phone1 = recebedor.fone,
                TaxId1 = recebedor.IE,
                TaxId3 = string.Empty,
                TaxId2 = string.Empty,
                EMail = recebedor.email
            };
            FillAddressProperties(business, recebedor.enderReceb);
            business.Cnae = string.Empty;

            business.TaxId0 = recebedor.ItemElementName == ItemChoiceType4.CNPJ ? recebedor.Item : string.Empty;
            business.TaxId4 = recebedor.ItemElementName == ItemChoiceType4.CPF ? recebedor.Item : string.Empty;

            return business;
        }

        private Receiver GetDestinatario()
        {
            var destinatario = _cteProc.CTe.infCte.dest ?? new TCTeInfCteDest();
            var business = new Receiver
            {
                CardCode = string.Empty,
                CardName = destinatario.xNome,
                CardFName = string.Empty,
                Phone1 = destinatario.fone,
                TaxId1 = destinatario.IE,
                TaxId3 = string.Empty,
                TaxId2 = string.Empty,
                EMail = destinatario.email
            };
            FillAddressProperties(business, destinatario.enderDest);
            business.Cnae = string.Empty;

            business.TaxId0 = destinatario.ItemElementName == ItemChoiceType5.CNPJ ? destinatario.Item : string.Empty;
            business.TaxId4 = destinatario.ItemElementName == ItemChoiceType5.CPF ? destinatario.Item : string.Empty;

            return business;
        }

        private Receiver GetExpedidor()
        {
            var expedidor = _cteProc.CTe.infCte.exped ?? new TCTeInfCteExped();
            var business = new Receiver
            {
                CardCode = string.Empty,
                CardName = expedidor.xNome,
                CardFName = string.Empty,
                Phone1 = expedidor.fone,
                TaxId1 = expedidor.IE,
                TaxId3 = string.Empty,
                TaxId2 = string.Empty,
                EMail = expedidor.email
            };
            FillAddressProperties(business, expedidor.enderExped);
            business.Cnae = string.Empty;

            business.TaxId0 = expedidor.ItemElementName == ItemChoiceType3.CNPJ ? expedidor.Item : string.Empty;
            business.TaxId4 = expedidor.ItemElementName == ItemChoiceType3.CPF ? expedidor.Item : string.Empty;

            return business;
        }

        private Receiver GetOutros()
        {
            // Returns a Receiver with default values when the payer is not toma4. In that case the
            // address filling and TaxId split below are skipped.
            var toma4 = _cteProc.CTe.infCte.ide.Item as TCTeInfCteIdeToma4;
            if (toma4 == null)
                return new Receiver();

            var business = new Receiver
            {
                CardCode = string.Empty,
                CardName = toma4.xNome,
                CardFName = string.Empty,
                Phone1 = toma4.fone,
                TaxId1 = toma4.IE,
                TaxId3 = string.Empty,
                TaxId2 = string.Empty,
                EMail = toma4.email
            };
            FillAddressProperties(business, toma4.enderToma);
            business.Cnae = string.Empty;

            business.TaxId0 = toma4.ItemElementName == ItemChoiceType.CNPJ ? toma4.Item : string.Empty;
            business.TaxId4 = toma4.ItemElementName == ItemChoiceType.CPF ? toma4.Item : string.Empty;

            return business;
        }

        /// <summary>
        /// Copies a TEndereco into the Receiver's address fields, with UF rendered through
        /// ToString.
        /// </summary>
        private void FillAddressProperties(Receiver business, TEndereco endereco)
        {
            // AddrType is cleared before the null check, so it is set even when the party has no
            // address.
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

        public string TipoEvento { get => string.Empty; set { } }
        public IXmRetTrib RetTrib 
        { 
            get
            {
                // Returns a new empty RetTribXml on each read. The CT-e path carries no
                // withheld-tax data here.
                return new RetTribXml();
            }
            set { }
        }
        public bool Nfse { get => false; set { } }
        public bool IsNfce { get => false; set { } }
        public bool TemDestinatario { get => true; set { } }
        public string CodigoLayout { get => string.Empty; set { } }
        public string CstIcms { get; set; }
        public string CstForIcms 
        { 
            get
            {
                // The CST is recomputed on every read and stored in CstIcms. If no known ICMS
                // group is present, the previous CstIcms value is returned, which is null unless
                // it was set earlier.
                TryLetIcms();
                return CstIcms;
            }
            set { } }

        private void TryLetIcms()
        {
            var imposto = GetIcmsTag();

            if (imposto == null)
                return;

            // Tests the imp/ICMS choice item against each supported group type in turn. Each match
            // calls its handler, which overwrites CstIcms.
            ExecuteIfNotNull(imposto.Item as TImpICMS00, GetIcms00By);
            ExecuteIfNotNull(imposto.Item as TImpICMS20, SetIcms20By);
            ExecuteIfNotNull(imposto.Item as TImpICMS45, GetIcms45By);
            ExecuteIfNotNull(imposto.Item as TImpICMS60, GetIcms60By);
            ExecuteIfNotNull(imposto.Item as TImpICMS90, GetIcms90By);
            ExecuteIfNotNull(imposto.Item as TImpICMSOutraUF, GetIcmsOutraUFBy);
            ExecuteIfNotNull(imposto.Item as TImpICMSSN, GetIcmsICMSSNBy);
        }

        /// <summary>
        /// Every group handler passes origin "0" and the group's CST, so the result is always "0."
        /// followed by the CST text.
        /// </summary>
        private void GetIcmsICMSSNBy(TImpICMSSN icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        private void GetIcmsOutraUFBy(TImpICMSOutraUF icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        private void GetIcms90By(TImpICMS90 icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        private void GetIcms60By(TImpICMS60 icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        private void GetIcms45By(TImpICMS45 icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        private void SetIcms20By(TImpICMS20 icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        private void GetIcms00By(TImpICMS00 icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        public string CodigoExportador { get => string.Empty; set { } }

        /// <summary>
        /// Invokes the handler only when the 'as' cast above produced a non-null value. This lets
        /// one call per ICMS type stand in for a chain of type checks.
        /// </summary>
        private void ExecuteIfNotNull<TT>(TT detImpostoIcms, Action<TT> getIcmsBy) 
            where TT : class
        {
            if (detImpostoIcms != null)
                getIcmsBy(detImpostoIcms);
        }

        private void SetIcmsCst(string origem, object icmsCst)
        {
            // The CST is an object, usually an enum value, and is turned into text with ToString
            // before formatting.
            CstIcms = GetCst(origem, icmsCst.ToString());
        }

        private string GetCst(string origin, string cstSuffix)
        {
            // Strips the "Item" prefix that enum names carry from both parts. For example, origin
            // "0" and a CST that prints as "Item20" give "0.20", while a CST that prints as "90"
            // stays "0.90".
            return origin.Replace("Item", string.Empty) + "." + cstSuffix.Replace("Item", string.Empty);
        }

        private TImp GetIcmsTag()
        {
            // Read without null guards, so a document without imp throws when CstForIcms is read.
            return _cteProc.CTe.infCte.imp.ICMS;
        }
        #endregion
    }
}
