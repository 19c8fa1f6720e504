/*
 * Reads a simplified CT-e processing XML (root cteSimpProc or cteProcSimp, version 4.00) and
 * exposes its header, issuer, service taker, referenced NF-e keys, totals and ICMS CST through the
 * IXml property set. IsValidXml checks the root tag and version, and Deserializer parses XmlString
 * into the private _cteSimpProc object. The getters that read document fields depend on that
 * object, so Deserializer must run first or those getters throw on null. Fields and parties with
 * no source in this document type return empty strings, false, zero, empty arrays or new empty
 * objects. Most setters discard what is assigned. CstForIcms recomputes CstIcms from the ICMS
 * choice element on every read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using InvoiceOne.DI.Importers.Xmls.CTe400;
using InvoiceOne.DI.Importers.Xmls.CTeSimp;
using InvoiceOne.DI.Processes;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls
{
    public class CteSimpXml : IXml
    {
        /// <summary>
        /// Header user-field extractor used only by ObterValores; each CteSimpXml has its own
        /// instance.
        /// </summary>
        private readonly CamposDeUsuarioDoXml _camposDeUsuarioDoXml = new CamposDeUsuarioDoXml();

        /// <summary>
        /// Static logger shared by all instances. ObsCont writes debug lines to it, and IsValidXml
        /// writes info and fatal lines.
        /// </summary>
        public static readonly ILog Log = LogFactory.GetLog("CteSimpXml");
        /// <summary>
        /// The deserialized document. It stays null until Deserializer succeeds and is replaced on
        /// each later successful call.
        /// </summary>
        private cteSimpProc _cteSimpProc;

        // Serializers estáticos (evitam erro da System.Xml.Serialization.XmlSerializer::.ctor)
        private static readonly System.Xml.Serialization.XmlSerializer _cteSimpProcSerializer =
            new System.Xml.Serialization.XmlSerializer(typeof(cteSimpProc));

        /// <summary>
        /// Maps the same cteSimpProc type to the alternative root element cteProcSimp through
        /// attribute overrides. The framework does not cache XmlSerializer instances built with
        /// overrides, so building this one once in a static field keeps each Deserializer call from
        /// generating a new serialization assembly.
        /// </summary>
        private static readonly System.Xml.Serialization.XmlSerializer _cteProcSimpSerializer
            = CreateCteProcSimpSerializer();

        #region Properties

        public XmlTypeEnum XmlType => XmlTypeEnum.CteSimp;

        /// <summary>
        /// Reports only cteSimpProc, although IsValidXml and Deserializer also accept a cteProcSimp
        /// root.
        /// </summary>
        public string RootTag => "cteSimpProc";

        /// <summary>
        /// Raw XML text. IsValidXml, Deserializer and ObterValores all read it, so it must be set
        /// before any of them is called.
        /// </summary>
        public string XmlString { get; set; }

        /// <summary>
        /// Returns emit.Item as it is, without checking which choice element it came from. The
        /// setter ignores its value, as do the other bodiless setters in this class.
        /// </summary>
        public string EmitCnpj
        {
            get { return _cteSimpProc.CTeSimp.infCte.emit.Item; }
            set { }
        }

        public string DestCpf
        {
            get
            {
                // toma.Item holds either a CPF or a CNPJ, and ItemElementName tells which. This
                // returns the value only for CPF, so a taker identified by CNPJ gives an empty
                // string here and the number in DestCnpj. A missing toma or an empty Item also
                // gives an empty string.
                if (string.IsNullOrEmpty(_cteSimpProc?.CTeSimp?.infCte?.toma?.Item))
                    return string.Empty;

                var variant = _cteSimpProc.CTeSimp.infCte.toma.ItemElementName;
                return variant == ItemChoiceType1.CPF ? _cteSimpProc.CTeSimp.infCte.toma.Item : string.Empty;
            }
            set { }
        }

        public string NatOp
        {
            get
            {
                // Every level is null-checked, so any missing level or a null natOp gives an empty
                // string.
                if (_cteSimpProc?.CTeSimp?.infCte?.ide?.natOp != null)
                    return _cteSimpProc?.CTeSimp?.infCte?.ide?.natOp;
                else
                    return string.Empty;
            }
            set { }
        }

        public string DestCnpj
        {
            get
            {
                // Counterpart of DestCpf: a taker identified by CPF gives an empty string here.
                if (string.IsNullOrEmpty(_cteSimpProc?.CTeSimp?.infCte?.toma?.Item))
                    return string.Empty;

                // Só retorna se for CNPJ
                var variant = _cteSimpProc.CTeSimp.infCte.toma.ItemElementName;
                return variant == ItemChoiceType1.CNPJ ? _cteSimpProc.CTeSimp.infCte.toma.Item : string.Empty;
            }
            set { }
        }

        // <protCTe versao="4.00">
        //   <infProt>
        //     <chCTe>
        public string ChNFe
        {
            // The key comes from the authorization protocol rather than from infCte, so protCTe
            // and infProt must be present.
            get { return _cteSimpProc.protCTe.infProt.chCTe; }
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

        // <protCTe versao="4.00">
        //   <infProt>
        //     <dhRecbto>2021-12-14T15:54:04-02:00</dhRecbto>
        public DateTime DhRecbto
        {
            // Converts the full receipt timestamp with the To extension, unlike DhEmi, which
            // truncates to the date first.
            get { return _cteSimpProc.protCTe.infProt.dhRecbto.To<DateTime>(); }
            set { }
        }

        public string Stat
        {
            // Raw status code text from the protocol, not converted to a number.
            get { return _cteSimpProc.protCTe.infProt.cStat; }
            set { }
        }

        public string EmitterCpf { get; set; }

        public List<Tuple<ReceiptSettingUserField, int, object>> ObterValores(
            List<ReceiptSettingUserField> userFields)
        {
            // An empty field list short-circuits to a new empty list. Otherwise values are read
            // from the raw XmlString; the deserialized object is not passed.
            if (!userFields.Any()) return new List<Tuple<ReceiptSettingUserField, int, object>>();
            return _camposDeUsuarioDoXml.ObterValoresDoCabecalho(XmlString, userFields);
        }

        public IXmlInfDoc[] InfDocRef
        {
            get
            {
                // Flattens every det entry's Items into one sequence, keeps only the infNFe
                // entries and wraps each in a Cte400InfDocXml, in document order. For example, two
                // det entries holding one and two infNFe give an array of three. Null det entries
                // and null Items are skipped, and a missing det gives an empty array.
                var dets = _cteSimpProc?.CTeSimp?.infCte?.det;
                if (dets == null)
                    return new Cte400InfDocXml[0];

                var result =
                    dets.Where(d => d?.Items != null) // evita NRE
                        .SelectMany(d => d.Items) // percorre simples + choice
                        .OfType<TCTeSimpInfCteDetInfNFe>()
                        .Select(infNFe => new Cte400InfDocXml(infNFe))
                        .ToArray();

                return result;
            }
            set { }
        }

        public IXmlVPrest VPrest
        {
            // Returns a new object on every read; no prestation values are copied from the
            // document into it.
            get { return new Cte400VPrestXml(); }
            set { }
        }

        public string Prot { get; set; }
        public string Dest_xNome { get; set; }

        public string Cfop
        {
            get { return _cteSimpProc.CTeSimp.infCte.ide.CFOP; }
            set { }
        }

        public string TpAmb
        {
            // tpAmb is an enum in the generated model, and ParseEnumToString turns it into its
            // text form.
            get { return _cteSimpProc.CTeSimp.infCte.ide.tpAmb.ParseEnumToString(); }
            set { }
        }

        public string TpCTe { get; set; }

        public string EmitNome
        {
            get { return _cteSimpProc.CTeSimp.infCte.emit.xNome; }
            set { }
        }

        public string EmitterCnpj
        {
            get { return _cteSimpProc.CTeSimp.infCte.emit.Item; }
            set { }
        }

        /// <summary>
        /// Numero da CT-e
        /// <infCte versao="4.00">
        /// <ide>
        /// <nCT>7448</nCT>
        /// </summary>
        public string Nf
        {
            // nCT as text; Serial converts the same element to int.
            get { return _cteSimpProc.CTeSimp.infCte.ide.nCT; }
            set { }
        }

        public string InfAdic
        {
            // Reads the same element as InfAdFisco but without null checks, so imp must be
            // present. InfAdFisco returns an empty string instead.
            get { return _cteSimpProc.CTeSimp.infCte.imp.infAdFisco; }
            set { }
        }

        /// <summary>
        /// ObsCont extraídos de <CTeSimp><infCte><compl><ObsCont>.
        /// </summary>
        public List<(string, string)> ObsCont
        {
            get
            {
                // A fresh list is built on every read, so each read of CodigoProdObs scans the
                // elements again.
                var outList = new List<(string, string)>();
                try
                {
                    var compl = _cteSimpProc?.CTeSimp?.infCte?.compl;
                    if (compl?.ObsCont != null && compl.ObsCont.Any())
                    {
                        // Each pair is (xCampo, xTexto), trimmed, with null turned into empty. For
                        // example, an entry with only xTexto " abc " gives ("", "abc").
                        foreach (var o in compl.ObsCont)
                            outList.Add(((o.xCampo ?? string.Empty).Trim(),
                                (o.xTexto ?? string.Empty).Trim()));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged at debug level and swallowed, and pairs added before
                    // the failure are still returned.
                    Log.DebugFormat("Erro ao ler ObsCont: {0}", ex.Message);
                }

                return outList;
            }
            set { }
        }

        public string CodigoProdObs
        {
            get
            {
                // Takes the first pair whose trimmed xCampo equals cProd in any letter case:
                // xCampo " CPROD " with xTexto " 123 " gives "123". With no match, FirstOrDefault
                // yields the default tuple, whose Item2 is null, and the result becomes an empty
                // string.
                return ObsCont
                           .FirstOrDefault(o => string.Equals(o.Item1, "cProd", StringComparison.OrdinalIgnoreCase))
                           .Item2
                       ?? string.Empty; // tupla não nula → .Item2 nunca dá NRE
            }
            set { }
        }

        public DateTime DhEmi
        {
            // Keeps only the first ten characters, the date part, so 2021-12-14T15:54:04-02:00
            // becomes 2021-12-14 before To<DateTime>, and the time and offset are dropped. dhEmi
            // must be at least ten characters long or Substring throws.
            get { return _cteSimpProc.CTeSimp.infCte.ide.dhEmi.Substring(0, 10).To<DateTime>(); }
            set { }
        }

        /// <summary>
        /// Valor total da CT-e
        /// <infCte versao="4.00">
        ///   <total>
        ///     <vTPrest>2000.00</vTPrest>
        /// </summary>
        public decimal TotalNf
        {
            // vTPrest is stored as text and converted by the ParseDecimalXml extension, with no
            // null checks along the chain.
            get { return _cteSimpProc.CTeSimp.infCte.total.vTPrest.ParseDecimalXml(); }
            set { }
        }

        public string InfAdFisco
        {
            // Null-safe form of InfAdic: any missing level gives an empty string.
            get { return _cteSimpProc?.CTeSimp?.infCte?.imp?.infAdFisco ?? string.Empty; }
            set { }
        }

        public string InfCpl { get; set; }

        /// <summary>
        /// Numero de serie da nota fiscal
        /// </summary>
        public int Serial
        {
            // <nCT>11224</nCT>
            get { return _cteSimpProc.CTeSimp.infCte.ide.nCT.To<int>(); }
            set { }
        }

        /// <summary>
        /// Numero de serie da nota fiscal
        /// </summary>
        public string SeriesStr
        {
            // <serie>5</serie>
            get { return _cteSimpProc.CTeSimp.infCte.ide.serie; }
            set { }
        }

        public int Model
        {
            // mod is an enum; it is turned into its text form and then converted to int, so that
            // text must be numeric.
            get { return _cteSimpProc.CTeSimp.infCte.ide.mod.ParseEnumToString().To<int>(); }
            set { }
        }

        public int ModFrete
        {
            // The value comes from ide.modal, converted to int with To.
            get { return _cteSimpProc.CTeSimp.infCte.ide.modal.To<int>(); }
            set { }
        }

        public object[] Items
        {
            // Returns null, while Det, Vol and Cob return empty arrays.
            get { return null; }
            set { }
        }

        public string EmitterName
        {
            get { return _cteSimpProc.CTeSimp.infCte.emit.xNome; }
            set { }
        }

        public string EmitterFant
        {
            get { return _cteSimpProc.CTeSimp.infCte.emit.xFant; }
            set { }
        }

        public string EmitterFone
        {
            // The issuer address getters dereference enderEmit without checks, so the address must
            // be present.
            get { return _cteSimpProc.CTeSimp.infCte.emit.enderEmit.fone; }
            set { }
        }

        public string EmitterLgr
        {
            get { return _cteSimpProc.CTeSimp.infCte.emit.enderEmit.xLgr; }
            set { }
        }

        // <infCte versao="4.00">
        //   <det nItem="">
        //     <infNFe>
        //       <chave>

        public IXmlReference[] NFref
        {
            get
            {
                // Same pipeline as InfDocRef, but each infNFe is wrapped in a Cte400ReferenceXml,
                // so both arrays have the same length and order.
                var dets = _cteSimpProc?.CTeSimp?.infCte?.det;
                if (dets == null) return new Cte400ReferenceXml[0];

                var result =
                    dets.Where(d => d?.Items != null) // evita NRE
                        .SelectMany(d => d.Items) // percorre simples + choice
                        .OfType<TCTeSimpInfCteDetInfNFe>()
                        .Select(infNFe => new Cte400ReferenceXml(infNFe))
                        .ToArray();

                return result; // array de Cte400ReferenceXml (implementa IXmlReference)
            }
            set { }
        }

        public string EmitterCpl
        {
            get { return _cteSimpProc.CTeSimp.infCte.emit.enderEmit.xCpl; }
            set { }
        }

        public string EmitterBairro
        {
            get { return _cteSimpProc.CTeSimp.infCte.emit.enderEmit.xBairro; }
            set { }
        }

        public string EmittercMun
        {
            get { return _cteSimpProc.CTeSimp.infCte.emit.enderEmit.cMun; }
            set { }
        }

        public string EmitterxMun
        {
            get { return _cteSimpProc.CTeSimp.infCte.emit.enderEmit.xMun; }
            set { }
        }

        public string EmitterNro
        {
            get { return _cteSimpProc.CTeSimp.infCte.emit.enderEmit.nro; }
            set { }
        }

        public string EmitterCep
        {
            get { return _cteSimpProc.CTeSimp.infCte.emit.enderEmit.CEP; }
            set { }
        }

        public string EmitterUf
        {
            // UF is an enum, so ToString gives its member name.
            get { return _cteSimpProc.CTeSimp.infCte.emit.enderEmit.UF.ToString(); }
            set { }
        }

        public bool EmitterPaisSpecified
        {
            // The issuer country, CNAE, IM and IEST getters are constant and report no country and
            // empty values.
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

        public Nfe200.ProcNfe.ItemChoiceType2 EmitterItemElementName
        {
            // Default value of an enum from the NF-e 2.00 model.
            get { return default(Nfe200.ProcNfe.ItemChoiceType2); }
            set { }
        }

        public string EmitterIe
        {
            get { return _cteSimpProc.CTeSimp.infCte.emit.IE; }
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

        public decimal VCargaAverb
        {
            get
            {
                // Null, empty or blank text gives 0. Other text is parsed with NumberStyles.Any
                // and the invariant culture, so "." is the decimal separator and "1500.50" gives
                // 1500.50. Text that fails to parse also gives 0 instead of throwing.
                var s = _cteSimpProc?.CTeSimp?.infCte?.infCarga?.vCargaAverb;
                return string.IsNullOrWhiteSpace(s)
                    ? 0m
                    : (decimal.TryParse(s, System.Globalization.NumberStyles.Any,
                        System.Globalization.CultureInfo.InvariantCulture, out var v)
                        ? v
                        : 0m);
            }
            set { }
        }

        public string DestName
        {
            get
            {
                // The chain is checked from CTeSimp down, but _cteSimpProc itself is dereferenced
                // directly, so Deserializer must have run.
                if (string.IsNullOrEmpty(_cteSimpProc.CTeSimp?.infCte?.toma?.xNome))
                    return string.Empty;
                return _cteSimpProc.CTeSimp.infCte.toma.xNome;
            }
            set { }
        }

        public string DestFone
        {
            // The taker getters from here on dereference toma, and the address ones also
            // enderToma, without checks, so a document without them throws.
            get { return _cteSimpProc.CTeSimp.infCte.toma.fone; }
            set { }
        }

        public string DestLgr
        {
            get { return _cteSimpProc.CTeSimp.infCte.toma.enderToma.xLgr; }
            set { }
        }

        public string DestCpl
        {
            get { return _cteSimpProc.CTeSimp.infCte.toma.enderToma.xCpl; }
            set { }
        }

        public string DestBairro
        {
            get { return _cteSimpProc.CTeSimp.infCte.toma.enderToma.xBairro; }
            set { }
        }

        public string DestcMun
        {
            get { return _cteSimpProc.CTeSimp.infCte.toma.enderToma.cMun; }
            set { }
        }

        public string DestxMun
        {
            get { return _cteSimpProc.CTeSimp.infCte.toma.enderToma.xMun; }
            set { }
        }

        public string DestNro
        {
            get { return _cteSimpProc.CTeSimp.infCte.toma.enderToma.nro; }
            set { }
        }

        public string DestCep
        {
            get { return _cteSimpProc.CTeSimp.infCte.toma.enderToma.CEP; }
            set { }
        }

        public string DestUf
        {
            get
            {
                // enderToma?. makes the expression null when the address is absent, and
                // IsNullOrEmpty maps that to an empty string. toma itself must exist.
                return !string.IsNullOrEmpty(_cteSimpProc.CTeSimp.infCte.toma.enderToma?.UF.ToString())
                    ? _cteSimpProc.CTeSimp.infCte.toma.enderToma?.UF.ToString()
                    : string.Empty;
            }
            set { }
        }

        public bool DestPaisSpecified
        {
            // Always true, even though DestcPais and DestxPais may still be null when the address
            // lacks them.
            get { return true; }
            set { }
        }

        public string DestcPais
        {
            get { return _cteSimpProc.CTeSimp.infCte.toma.enderToma.cPais; }
            set { }
        }

        public string DestxPais
        {
            get { return _cteSimpProc.CTeSimp.infCte.toma.enderToma.xPais; }
            set { }
        }

        public string DestEmail
        {
            get { return _cteSimpProc.CTeSimp.infCte.toma.email; }
            set { }
        }

        public string DestItem
        {
            // Returns toma.Item whether it holds a CPF or a CNPJ; DestCpf and DestCnpj split it by
            // ItemElementName.
            get { return _cteSimpProc.CTeSimp.infCte.toma.Item; }
            set { }
        }

        public string DestIe
        {
            // toma?.IE combined with ?? gives an empty string when toma or IE is missing.
            get { return _cteSimpProc.CTeSimp.infCte.toma?.IE ?? string.Empty; }
            set { }
        }

        /// <summary>
        /// Sender, shipper, receiver and toma4 identifiers are not read from the document and are
        /// constant empty strings.
        /// </summary>
        public string RemCnpj
        {
            get { return string.Empty; }
            set { }
        }

        public string RemIe
        {
            get { return string.Empty; }
            set { }
        }

        public string ExpedCnpj
        {
            get { return string.Empty; }
            set { }
        }

        public string ExpedCpf
        {
            get { return string.Empty; }
            set { }
        }

        public string ExpedIe
        {
            get { return string.Empty; }
            set { }
        }

        public string RemCpf
        {
            get { return string.Empty; }
            set { }
        }

        public IXmlDet[] Det
        {
            // Empty arrays rather than null, so callers can enumerate them without a check.
            get { return new Cte400DetXml[0]; }
            set { }
        }

        public IXmlVol[] Vol
        {
            get { return new Cte400VolXml[0]; }
            set { }
        }

        public IXmlCobranca[] Cob
        {
            get { return new CteCobrancaXml[0]; }
            set { }
        }

        public string RecebCnpj
        {
            get { return string.Empty; }
            set { }
        }

        public string RecebCpf
        {
            get { return string.Empty; }
            set { }
        }

        public string RecebIe
        {
            get { return string.Empty; }
            set { }
        }

        public string Toma4Cnpj
        {
            get { return string.Empty; }
            set { }
        }

        public string Toma4Ie
        {
            get { return string.Empty; }
            set { }
        }

        public string IbgeCodeMuniIni
        {
            get
            {
                // cMunEnv, with null or empty turned into an empty string. IbgeCodeMuniFim has no
                // source and is always empty.
                if (!string.IsNullOrEmpty(_cteSimpProc.CTeSimp.infCte.ide.cMunEnv))
                    return _cteSimpProc.CTeSimp.infCte.ide.cMunEnv;
                else
                    return string.Empty;
            }
            set { }
        }

        public string IbgeCodeMuniFim
        {
            get { return string.Empty; }
            set { }
        }

        /// <summary>
        /// Constant flags: only IsTomadorOutros is true, so the taker role is always reported as
        /// Outros.
        /// </summary>
        public bool IsTomadorRemetente => false;

        public bool IsTomadorExpeditor => false;

        public bool IsTomadorRecebedor => false;

        public bool IsTomadorDestinatario => false;

        public bool IsTomadorOutros => true;

        public Receiver Remetente
        {
            get { return GetRemetente(); }
            set { }
        }

        public Receiver Expedidor
        {
            get { return GetExpedidor(); }
            set { }
        }

        public Receiver Recebedor
        {
            get { return GetRecebedor(); }
            set { }
        }

        public Receiver Destinatario
        {
            get { return GetDestinatario(); }
            set { }
        }

        public Receiver Outros
        {
            get { return GetOutros(); }
            set { }
        }

        public string TranspCpfCnpj
        {
            get { return string.Empty; }
            set { }
        }

        #endregion Properties

        #region Receivers Getters

        /// <summary>
        /// Each of the five receiver builders returns a new Receiver with no fields set on every
        /// read, so changes made to one returned object do not affect the next read.
        /// </summary>
        private Receiver GetRemetente()
        {
            var business = new Receiver();
            return business;
        }

        private Receiver GetRecebedor()
        {
            var business = new Receiver();
            return business;
        }

        private Receiver GetDestinatario()
        {
            var business = new Receiver();
            return business;
        }

        private Receiver GetExpedidor()
        {
            var business = new Receiver();
            return business;
        }

        private Receiver GetOutros()
        {
            var business = new Receiver();
            return business;
        }

        private void FillAddressProperties(Receiver business, TEndereco endereco)
        {
            // Copies an address into a Receiver field by field: AddrType is cleared, and UF is
            // stored by its enum member name. endereco must not be null.
            business.AddrType = string.Empty;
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

        #endregion

        public string TipoEvento
        {
            get { return string.Empty; }
            set { }
        }

        public IXmRetTrib RetTrib
        {
            // Returns a new object on every read; nothing from the document is copied into it.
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

        public bool IsNfce
        {
            get { return false; }
            set { }
        }

        public bool TemDestinatario
        {
            // Reported as true whether or not toma is present.
            get { return true; }
            set { }
        }

        public string CodigoLayout
        {
            get { return string.Empty; }
            set { }
        }

        public string CstIcms { get; set; }

        public string CstForIcms
        {
            get
            {
                // Runs the CST lookup before every read. A document without ICMS, or with a group
                // type not handled in TryLetIcms, keeps whatever CstIcms already held, including a
                // value assigned through its public setter.
                TryLetIcms();
                return CstIcms;
            }
            set { }
        }

        /// <summary>
        /// Replicando o codigo para conseguir manter a mesma estrutra de imposto
        /// </summary>
        private void TryLetIcms()
        {
            // imp.ICMS holds one choice element in Item. Each as-cast below yields null unless
            // Item is of that type, and a null ICMS returns early, leaving CstIcms untouched.
            var icmsTag = GetIcmsTag();

            if (icmsTag == null)
                return;

            ExecuteIfNotNull<TImpICMS00>(icmsTag.Item as TImpICMS00, GetIcms00By);
            ExecuteIfNotNull<TImpICMS20>(icmsTag.Item as TImpICMS20, SetIcms20By);
            ExecuteIfNotNull<TImpICMS45>(icmsTag.Item as TImpICMS45, GetIcms45By);
            ExecuteIfNotNull<TImpICMS60>(icmsTag.Item as TImpICMS60, GetIcms60By);
            ExecuteIfNotNull<TImpICMS90>(icmsTag.Item as TImpICMS90, GetIcms90By);
            ExecuteIfNotNull<TImpICMSOutraUF>(icmsTag.Item as TImpICMSOutraUF, GetIcmsOutraUFBy);
            ExecuteIfNotNull<TImpICMSSN>(icmsTag.Item as TImpICMSSN, GetIcmsICMSSNBy);
        }

        private void GetIcmsICMSSNBy(TImpICMSSN icms)
        {
            // Each of the seven group handlers passes the fixed origin "0" with the group's CST,
            // so every computed result starts with "0.".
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

        public string CodigoExportador
        {
            get { return string.Empty; }
            set { }
        }

        private void ExecuteIfNotNull<TT>(TT detImpostoIcms, Action<TT> getIcmsBy) where TT : class
        {
            // Skips the handler when the cast in TryLetIcms produced null.
            if (detImpostoIcms == null)
                return;

            getIcmsBy(detImpostoIcms);
        }

        private void SetIcmsCst(string origem, object icmsCst)
        {
            // icmsCst arrives as object, and its ToString text feeds GetCst, so a null CST throws
            // here.
            CstIcms = GetCst(origem, icmsCst.ToString());
        }

        private string GetCst(string origin, string cstSuffix)
        {
            // Removes "Item" from both parts and joins them with a dot. Origin "0" with CST text
            // "Item90" gives "0.90", and CST text "00" gives "0.00".
            return origin.Replace("Item", string.Empty) + "." + cstSuffix.Replace("Item", string.Empty);
        }

        private TImp GetIcmsTag()
        {
            // No null checks here, so imp must be present or this throws.
            return _cteSimpProc.CTeSimp.infCte.imp.ICMS;
        }

        private static System.Xml.Serialization.XmlSerializer CreateCteProcSimpSerializer()
        {
            var root = new System.Xml.Serialization.XmlAttributes
            {
                XmlRoot = new System.Xml.Serialization.XmlRootAttribute("cteProcSimp")
                    { Namespace = "http://www.portalfiscal.inf.br/cte", IsNullable = false }
            };

            var ao = new System.Xml.Serialization.XmlAttributeOverrides();
            ao.Add(typeof(cteSimpProc), root);
            return new System.Xml.Serialization.XmlSerializer(typeof(cteSimpProc), ao);
        }

        public void Deserializer()
        {
            var xml = XmlString.RemoverNameSpaces();
            // The CT-e namespace is added back only to root tags written exactly as <cteProc
            // versao="4.00"> or <cteProcSimp versao="4.00">. Any other spelling, attribute order
            // or version is left without it.
            xml = xml.Replace("<cteProc versao=\"4.00\">",
                "<cteProc versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/cte\">");
            xml = xml.Replace("<cteProcSimp versao=\"4.00\">",
                "<cteProcSimp versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/cte\">");
            var doc = new XmlDocument();
            // The parsed document is used only to read the root name; deserialization works on the
            // string.
            doc.LoadXml(xml);

            // Seleciona o serializer correto (nada de XmlSerializer.FromTypes)
            var rootName = doc.DocumentElement.LocalName;
            // A cteProcSimp root uses the override serializer. Any other root falls to the default
            // serializer, which expects cteSimpProc.
            var ser = rootName == "cteProcSimp" ? _cteProcSimpSerializer : _cteSimpProcSerializer;

            using (var sr = new StringReader(xml))
            {
                // Assigns only on success. A LoadXml or Deserialize exception propagates to the
                // caller and leaves the earlier object in place.
                _cteSimpProc = (cteSimpProc)ser.Deserialize(sr);
            }
        }

        public bool IsValidXml()
        {
            try
            {
                var doc = new XmlDocument();
                // Parses the namespace-stripped text, and any parse failure goes to the catch and
                // returns false.
                var xmlDocumento = XmlString.RemoverNameSpaces();
                doc.LoadXml(xmlDocumento);

                // aceita tanto <cteSimpProc> quanto <cteProcSimp>
                if (doc.GetElementsByTagName("cteSimpProc").Count <= 0 &&
                    doc.GetElementsByTagName("cteProcSimp").Count <= 0) return false;

                // The tag test searches the whole document, but the version is read from the root
                // element: root versao="3.00" returns false. A root without versao makes the
                // attribute lookup return null, which throws and is reported as false by the
                // catch.
                return doc.DocumentElement.Attributes["versao"].Value == "4.00";
            }
            catch (Exception ex)
            {
                // Logs the whole XML text at info level and the exception as fatal, then reports
                // the XML as invalid.
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal("Erro: ", ex);
                return false;
            }
        }
    }
}
