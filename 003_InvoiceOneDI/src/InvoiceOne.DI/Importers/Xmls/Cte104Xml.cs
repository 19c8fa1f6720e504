/*
 * Exposes a processed CT-e document (cteProc) through the shared invoice-import interfaces, so
 * importer code can read it like other fiscal XML. A caller sets XmlString, may check it with
 * IsValidXml, then calls Deserializer, which parses the namespace-stripped text into the generated
 * CTe.cteProc tree held in _cteProc. Nearly every getter walks that tree again on each read.
 * Members with no CT-e source return fixed defaults such as empty strings, zero or empty arrays,
 * and most setters discard the value. The party getters build Receiver records through one shared
 * address helper.
 */
using InvoiceOne.DI.Processes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls
{
    /// <summary>
    /// Holds one parsed document at a time: calling Deserializer again replaces the tree that every
    /// getter reads.
    /// </summary>
    public class Cte104Xml : IXmlCte, IXml
    {
        /// <summary>
        /// Static logger shared by all instances; IsValidXml writes to it when the text cannot be
        /// parsed.
        /// </summary>
        private static readonly TaxOne.Tipos.Log.ILog Log =
            TaxOne.Tipos.Log.LogFactory.GetLog<Cte104Xml>();

        /// <summary>
        /// Null until Deserializer runs. Getters that dereference it without null-conditional
        /// operators throw NullReferenceException before then, while InfAdFisco, TpCTe and NatOp
        /// fall back to defaults.
        /// </summary>
        private CTe.cteProc _cteProc;

        /// <summary>
        /// Fixed at zero, and the setter ignores the value, the same pattern as the other
        /// placeholder members below.
        /// </summary>
        public decimal VCargaAverb
        {
            get => 0;
            set { }
        }

        /// <summary>
        /// Reads user-defined header values from the raw XML text for ObterValores.
        /// </summary>
        private readonly CamposDeUsuarioDoXml _camposDeUsuarioDoXml = new CamposDeUsuarioDoXml();

        public XmlTypeEnum XmlType => XmlTypeEnum.Cte104;

        /// <summary>
        /// Matches the literal element name that IsValidXml searches for.
        /// </summary>
        public string RootTag => "cteProc";
        
        /// <summary>
        /// Raw XML text. IsValidXml, ObterValores and Deserializer each read it directly, so it
        /// must be set before any of them runs.
        /// </summary>
        public string XmlString { get; set; }

        /// <summary>
        /// Same source as EmitterCnpj: the issuer's CNPJ element.
        /// </summary>
        public string EmitCnpj
        {
            get => _cteProc.CTe.infCte.emit.CNPJ;
            set { }
        }

        /// <summary>
        /// The recipient stores either a CPF or a CNPJ in the single Item field, and
        /// ItemElementName records which one. This getter returns Item only for the CPF choice and
        /// an empty string otherwise.
        /// </summary>
        public string DestCpf
        {
            get => _cteProc.CTe.infCte.dest.ItemElementName != CTe.ItemChoiceType5.CPF
                ? string.Empty
                : _cteProc.CTe.infCte.dest.Item;
            set { }
        }

        /// <summary>
        /// Mirror of DestCpf for the CNPJ choice. A recipient holding a CNPJ returns its Item, and
        /// one holding a CPF returns an empty string.
        /// </summary>
        public string DestCnpj
        {
            get => _cteProc.CTe.infCte.dest.ItemElementName != CTe.ItemChoiceType5.CNPJ
                ? string.Empty
                : _cteProc.CTe.infCte.dest.Item;
            set { }
        }

        /// <summary>
        /// Takes the access key from the authorization protocol block (protCTe), not from the
        /// document body.
        /// </summary>
        public string ChNFe
        {
            get => _cteProc.protCTe.infProt.chCTe;
            set { }
        }

        /// <summary>
        /// Returns a new empty array on each read; no referenced documents are taken from the CT-e
        /// here.
        /// </summary>
        public IXmlReference[] NFref
        {
            get => new IXmlReference[0];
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

        /// <summary>
        /// Receipt timestamp from the protocol, converted from its XML text by the
        /// To&lt;DateTime&gt; helper.
        /// </summary>
        public DateTime DhRecbto
        {
            get => _cteProc.protCTe.infProt.dhRecbto.To<DateTime>();
            set { }
        }

        public string Stat
        {
            // Status code from the authorization protocol, returned as raw text.
            get => _cteProc.protCTe.infProt.cStat;
            set { }
        }

        /// <summary>
        /// Auto-property that keeps whatever is assigned; unlike EmitterCnpj, nothing here fills it
        /// from the document.
        /// </summary>
        public string EmitterCpf { get; set; }
        public string TranspCpfCnpj
        {
            get => string.Empty;
            set { }
        }

        /// <summary>
        /// Returns true only when three checks pass: the namespace-stripped text parses, it
        /// contains at least one cteProc element anywhere, and the root element's versao attribute
        /// equals exactly "2.00". A root with versao "3.00" therefore returns false. A missing
        /// versao attribute makes the indexer yield null, and the resulting NullReferenceException
        /// is caught, logged and turned into false, like any parse error.
        /// </summary>
        public bool IsValidXml()
        {
            try
            {
                var xDoc = new XmlDocument();

                // Strips namespaces the same way Deserializer does, so validation checks the same
                // text that will later be parsed.
                var semNamespaces = XmlString.RemoverNameSpaces();

                xDoc.LoadXml(semNamespaces);

                if (xDoc.GetElementsByTagName("cteProc").Count > 0 &&
                    xDoc.DocumentElement.Attributes["versao"].Value == "2.00")
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // Logs the full XML text at info level, then the exception at fatal level.
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal("Erro: ", ex);
                return false;
            }
        }

        /// <summary>
        /// Returns a new empty list at once when no user fields are configured, so the header
        /// reader is never invoked. Otherwise it passes the raw XmlString, not the
        /// namespace-stripped text, together with the fields to the helper.
        /// </summary>
        public List<Tuple<ReceiptSettingUserField, int, object>> ObterValores(
            List<ReceiptSettingUserField> userFields)
        {
            if (!userFields.Any())
            {
                return new List<Tuple<ReceiptSettingUserField, int, object>>();
            }

            return _camposDeUsuarioDoXml.ObterValoresDoCabecalho(XmlString, userFields);
        }

        /// <summary>
        /// Must run after XmlString is set and before any getter that reads _cteProc; it overwrites
        /// any tree parsed earlier.
        /// </summary>
        public void Deserializer()
        {
            var o = new XmlSerializer<CTe.cteProc>();
            var xmlText = XmlString.RemoverNameSpaces();

            _cteProc = o.Deserialize(xmlText);
        }

        /// <summary>
        /// References exist only when infCte.Item is a TCTeInfCteInfCTeNorm with an infDoc child.
        /// Any other item type, or a missing infDoc, yields an empty array. Otherwise each entry of
        /// infDoc.Items is wrapped in a new Cte104InfDocXml, keeping document order.
        /// </summary>
        public IXmlInfDoc[] InfDocRef
        {
            get
            {
                var infDoc = _cteProc.CTe.infCte.Item as CTe.TCTeInfCteInfCTeNorm;
                if (infDoc == null || infDoc.infDoc == null)
                {
                    var xmlArray = new Cte104InfDocXml[0];
                    return xmlArray;
                }

                return infDoc
                    .infDoc
                    .Items
                    .Select(x => new Cte104InfDocXml(x))
                    .ToArray();
            }
            set { }
        }

        public IXmlVPrest VPrest
        {
            // Wraps the vPrest block in a new Cte104VPrestXml on each read.
            get => new Cte104VPrestXml(_cteProc.CTe.infCte.vPrest);
            set { }
        }

        public string Prot { get; set; }
        /// <summary>
        /// Auto-properties that keep assigned values; they are not filled from the parsed CT-e.
        /// </summary>
        public string Dest_xNome { get; set; }


        public string Cfop
        {
            get => _cteProc.CTe.infCte.ide.CFOP;
            set { }
        }

        public string TpAmb
        {
            get => _cteProc.CTe.infCte.ide.tpAmb.ToString();
            set { }
        }

        public string EmitNome
        {
            get => _cteProc.CTe.infCte.emit.xNome;
            set { }
        }

        public string EmitterCnpj
        {
            get => _cteProc.CTe.infCte.emit.CNPJ;
            set { }
        }

        /// <summary>
        /// Nf and Serial both read nCT: Nf returns the text, and Serial converts it to int.
        /// </summary>
        public string Nf
        {
            get => _cteProc.CTe.infCte.ide.nCT;
            set { }
        }

        /// <summary>
        /// Same source as InfAdFisco, but read without null-conditional checks and without the
        /// empty-string fallback.
        /// </summary>
        public string InfAdic
        {
            get => _cteProc.CTe.infCte.imp.infAdFisco;
            set { }
        }

        /// <summary>
        /// Returns a fresh empty list and discards assignments, so items added to the returned list
        /// do not persist.
        /// </summary>
        public List<(string, string)> ObsCont
        {
            get => new List<(string, string)>();
            set { }
        }

        public string CodigoProdObs
        {
            get => string.Empty;
            set { }
        }

        /// <summary>
        /// Cargo weights are not read from the CT-e; both are fixed at zero.
        /// </summary>
        public decimal PesoBrutoCarga => 0;

        public decimal PesoLiquidoCarga => 0;

        public DateTime DhEmi
        {
            // Issue timestamp converted from its XML text by To<DateTime>.
            get => _cteProc.CTe.infCte.ide.dhEmi.To<DateTime>();
            set { }
        }

        /// <summary>
        /// The total is the vTPrest value, parsed from its XML text by ParseDecimalXml.
        /// </summary>
        public decimal TotalNf
        {
            get => _cteProc.CTe.infCte.vPrest.vTPrest.ParseDecimalXml();
            set { }
        }

        public string InfAdFisco
        {
            // The null-conditional chain returns an empty string when Deserializer has not run or
            // when infCte, imp or infAdFisco is missing.
            get => _cteProc?.CTe?.infCte?.imp?.infAdFisco ?? string.Empty;
            set { }
        }

        public string InfCpl
        {
            // compl is optional. When it is absent the result is empty; when it is present the
            // result is xObs, which may itself be null.
            get => _cteProc.CTe.infCte.compl != null ? _cteProc.CTe.infCte.compl.xObs : string.Empty;
            set { }
        }

        public int Serial
        {
            // Converts the CT-e number nCT to int through To<int>.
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
            // Passes mod through ParseEnumToString and then converts that text to int with
            // To<int>.
            get => _cteProc.CTe.infCte.ide.mod.ParseEnumToString().To<int>();
            set { }
        }

        public int ModFrete
        {
            // Fills the ModFrete slot with ide.modal converted to int.
            get => _cteProc.CTe.infCte.ide.modal.To<int>();
            set { }
        }

        /// <summary>
        /// Returns null rather than an empty array, unlike Det, Vol and Cob.
        /// </summary>
        public object[] Items
        {
            get { return null; }
            set { }
        }

        public string EmitterName
        {
            get => _cteProc.CTe.infCte.emit.xNome;
            set { }
        }

        public string EmitterFant
        {
            get => _cteProc.CTe.infCte.emit.xFant;
            set { }
        }

        public string EmitterFone
        {
            get => _cteProc.CTe.infCte.emit.enderEmit.fone;
            set { }
        }

        public string EmitterLgr
        {
            get => _cteProc.CTe.infCte.emit.enderEmit.xLgr;
            set { }
        }

        public string EmitterCpl
        {
            get => _cteProc.CTe.infCte.emit.enderEmit.xCpl;
            set { }
        }

        public string EmitterBairro
        {
            get => _cteProc.CTe.infCte.emit.enderEmit.xBairro;
            set { }
        }

        public string EmittercMun
        {
            get => _cteProc.CTe.infCte.emit.enderEmit.cMun;
            set { }
        }

        public string EmitterxMun
        {
            get => _cteProc.CTe.infCte.emit.enderEmit.xMun;
            set { }
        }

        public string EmitterNro
        {
            get => _cteProc.CTe.infCte.emit.enderEmit.nro;
            set { }
        }

        public string EmitterCep
        {
            get => _cteProc.CTe.infCte.emit.enderEmit.CEP;
            set { }
        }

        public string EmitterUf
        {
            get => _cteProc.CTe.infCte.emit.enderEmit.UF.ToString();
            set { }
        }

        /// <summary>
        /// Reports no country for the issuer, matching the empty cPais and xPais below; the
        /// recipient counterpart reports true.
        /// </summary>
        public bool EmitterPaisSpecified
        {
            get => false;
            set { }
        }

        public string EmittercPais
        {
            get => string.Empty;
            set { }
        }

        public string EmitterxPais
        {
            get => string.Empty;
            set { }
        }

        public string EmitterCnae
        {
            get => string.Empty;
            set { }
        }

        public string EmitterItem
        {
            get => string.Empty;
            set { }
        }

        /// <summary>
        /// Always the default value of the NF-e enum type; the issuer's identification choice is
        /// not exposed through this member.
        /// </summary>
        public Nfe200.ProcNfe.ItemChoiceType2 EmitterItemElementName
        {
            get => default(Nfe200.ProcNfe.ItemChoiceType2);
            set { }
        }

        public string EmitterIe
        {
            get => _cteProc.CTe.infCte.emit.IE;
            set { }
        }

        public string EmitterIm
        {
            get => string.Empty;
            set { }
        }

        public string EmitterIest
        {
            get => string.Empty;
            set { }
        }

        /// <summary>
        /// Recipient getters read dest and enderDest directly, whereas GetDestinatario returns the
        /// same data with fallbacks for missing elements.
        /// </summary>
        public string DestName
        {
            get => _cteProc.CTe.infCte.dest.xNome;
            set { }
        }

        public string DestFone
        {
            get => _cteProc.CTe.infCte.dest.fone;
            set { }
        }

        public string DestLgr
        {
            get => _cteProc.CTe.infCte.dest.enderDest.xLgr;
            set { }
        }

        public string DestCpl
        {
            get => _cteProc.CTe.infCte.dest.enderDest.xCpl;
            set { }
        }

        public string DestBairro
        {
            get => _cteProc.CTe.infCte.dest.enderDest.xBairro;
            set { }
        }

        public string DestcMun
        {
            get => _cteProc.CTe.infCte.dest.enderDest.cMun;
            set { }
        }

        public string DestxMun
        {
            get => _cteProc.CTe.infCte.dest.enderDest.xMun;
            set { }
        }

        public string DestNro
        {
            get => _cteProc.CTe.infCte.dest.enderDest.nro;
            set { }
        }

        public string DestCep
        {
            get => _cteProc.CTe.infCte.dest.enderDest.CEP;
            set { }
        }

        public string DestUf
        {
            get => _cteProc.CTe.infCte.dest.enderDest.UF.ToString();
            set { }
        }

        public bool DestPaisSpecified
        {
            // Fixed true; DestcPais and DestxPais are read from the recipient address.
            get => true;
            set { }
        }

        public string DestcPais
        {
            get => _cteProc.CTe.infCte.dest.enderDest.cPais;
            set { }
        }

        public string DestxPais
        {
            get => _cteProc.CTe.infCte.dest.enderDest.xPais;
            set { }
        }

        public string DestEmail
        {
            get => _cteProc.CTe.infCte.dest.email;
            set { }
        }

        public string DestItem
        {
            // Raw CPF or CNPJ value, whichever choice ItemElementName records.
            get => _cteProc.CTe.infCte.dest.Item;
            set { }
        }

        public string DestIe
        {
            get => _cteProc.CTe.infCte.dest.IE;
            set { }
        }


        /// <summary>
        /// Three outcomes: null when the sender element is absent, its Item when it holds a CNPJ,
        /// and an empty string when it holds a CPF. The expedition and receiver CPF and CNPJ
        /// getters below follow the same null-versus-empty rule.
        /// </summary>
        public string RemCnpj
        {
            get => _cteProc.CTe.infCte.rem == null
                ? null
                : _cteProc.CTe.infCte.rem.ItemElementName == CTe.ItemChoiceType1.CNPJ
                    ? _cteProc.CTe.infCte.rem.Item
                    : string.Empty;
            set { }
        }

        public string ExpedCnpj
        {
            get => _cteProc.CTe.infCte.exped == null
                ? null
                : _cteProc.CTe.infCte.exped.ItemElementName == CTe.ItemChoiceType3.CNPJ
                    ? _cteProc.CTe.infCte.exped.Item
                    : string.Empty;
            set { }
        }

        public string ExpedCpf
        {
            get => _cteProc.CTe.infCte.exped == null
                ? null
                : _cteProc.CTe.infCte.exped.ItemElementName == CTe.ItemChoiceType3.CPF
                    ? _cteProc.CTe.infCte.exped.Item
                    : string.Empty;
            set { }
        }

        public string RemCpf
        {
            get => _cteProc.CTe.infCte.rem == null
                ? null
                : _cteProc.CTe.infCte.rem.ItemElementName == CTe.ItemChoiceType1.CPF
                    ? _cteProc.CTe.infCte.rem.Item
                    : string.Empty;
            set { }
        }

        /// <summary>
        /// No detail lines are produced; each read returns a new empty array typed as Cte104DetXml.
        /// </summary>
        public IXmlDet[] Det
        {
            get
            {
                IXmlDet[] xmlArray = new Cte104DetXml[0];
                return xmlArray;
            }
            set { }
        }

        /// <summary>
        /// Each read returns a new empty volume array.
        /// </summary>
        public IXmlVol[] Vol
        {
            get
            {
                IXmlVol[] xmlArray = new Cte104VolXml[0];
                return xmlArray;
            }
            set { }
        }

        /// <summary>
        /// Each read returns a new empty collection array.
        /// </summary>
        public IXmlCobranca[] Cob
        {
            get
            {
                IXmlCobranca[] xmlArray = new CteCobrancaXml[0];
                return xmlArray;
            }
            set { }
        }

        public string RecebCnpj
        {
            get => _cteProc.CTe.infCte.receb == null ?
                    null : 
                    _cteProc.CTe.infCte.receb.ItemElementName == CTe.ItemChoiceType4.CNPJ
                    ? _cteProc.CTe.infCte.receb.Item
                    : string.Empty;
            set { }
        }

        public string RecebCpf
        {
            get => _cteProc.CTe.infCte.receb == null
                    ? null
                    : _cteProc.CTe.infCte.receb.ItemElementName == CTe.ItemChoiceType4.CPF
                    ? _cteProc.CTe.infCte.receb.Item
                    : string.Empty;
            set { }
        }

        /// <summary>
        /// Reads the taker only when ide.Item is a TCTeInfCteIdeToma4 holding a CNPJ. Any other
        /// item type, or a CPF choice, gives an empty string rather than null.
        /// </summary>
        public string Toma4Cnpj
        {
            get
            {
                var toma = _cteProc.CTe.infCte.ide.Item as CTe.TCTeInfCteIdeToma4;
                if (toma == null || toma.ItemElementName != CTe.ItemChoiceType.CNPJ)
                    return string.Empty;

                return toma.Item;
            }
            set { }
        }

        public string IbgeCodeMuniIni
        {
            get => string.Empty;
            set { }
        }

        public string IbgeCodeMuniFim
        {
            get => string.Empty;
            set { }
        }

        /// <summary>
        /// True only when ide.Item is a TCTeInfCteIdeToma03 whose toma equals Item0. The sibling
        /// properties test Item1, Item2 and Item3 on that same single value, and IsTomadorOutros
        /// requires the Toma4 type, so at most one of the five can be true for a document.
        /// </summary>
        public bool IsTomadorRemetente
        {
            get
            {
                var toma = _cteProc.CTe.infCte.ide.Item as CTe.TCTeInfCteIdeToma03;
                return toma != null && toma.toma == CTe.TCTeInfCteIdeToma03Toma.Item0;
            }
        }

        public bool IsTomadorExpeditor
        {
            get
            {
                var toma = _cteProc.CTe.infCte.ide.Item as CTe.TCTeInfCteIdeToma03;
                return toma != null && toma.toma == CTe.TCTeInfCteIdeToma03Toma.Item1;
            }
        }

        public bool IsTomadorRecebedor
        {
            get
            {
                var toma = _cteProc.CTe.infCte.ide.Item as CTe.TCTeInfCteIdeToma03;
                return toma != null && toma.toma == CTe.TCTeInfCteIdeToma03Toma.Item2;
            }
        }

        public bool IsTomadorDestinatario
        {
            get
            {
                var toma = _cteProc.CTe.infCte.ide.Item as CTe.TCTeInfCteIdeToma03;
                return toma != null && toma.toma == CTe.TCTeInfCteIdeToma03Toma.Item3;
            }
        }

        /// <summary>
        /// Tests the other item type, TCTeInfCteIdeToma4, with toma Item4, so it returns false
        /// whenever ide.Item is a Toma03.
        /// </summary>
        public bool IsTomadorOutros
        {
            get
            {
                var toma = _cteProc.CTe.infCte.ide.Item as CTe.TCTeInfCteIdeToma4;
                return toma != null && toma.toma == CTe.TCTeInfCteIdeToma4Toma.Item4;
            }
        }

        /// <summary>
        /// Each party property builds a new Receiver on every read, so changes made to a returned
        /// object are not kept.
        /// </summary>
        public Receiver Remetente
        {
            get => GetRemetente();
            set { }
        }
        public Receiver Expedidor
        {
            get => GetExpedidor();
            set { }
        }
        public Receiver Recebedor
        {
            get => GetRecebedor();
            set { }
        }
        public Receiver Destinatario
        {
            get => GetDestinatario();
            set { }
        }
        public Receiver Outros
        {
            get => GetOutros();
            set { }
        }

        /// <summary>
        /// Falls back to a blank TCTeInfCteRem when the sender is missing. The Receiver then comes
        /// back with empty codes and null name, phone, IE and email. TaxId1 holds IE; TaxId0 gets
        /// Item for the CNPJ choice and TaxId4 gets it for the CPF choice, and the unmatched one is
        /// set to empty.
        /// </summary>
        private Receiver GetRemetente()
        {
            var rem = _cteProc.CTe.infCte.rem ?? new CTe.TCTeInfCteRem();

            Receiver receiver = new Receiver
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

            // Address fields are copied only when enderReme is present. On the blank fallback it
            // is null, so only AddrType is cleared.
            FillAddressProperties(receiver, rem.enderReme);

            receiver.Cnae = string.Empty;
            receiver.TaxId0 = rem.ItemElementName == CTe.ItemChoiceType1.CNPJ ? rem.Item : string.Empty;
            receiver.TaxId4 = rem.ItemElementName == CTe.ItemChoiceType1.CPF ? rem.Item : string.Empty;
            return receiver;
        }

        /// <summary>
        /// Same construction as GetRemetente over the expedition element, choosing CNPJ or CPF
        /// through ItemChoiceType3.
        /// </summary>
        private Receiver GetExpedidor()
        {
            var exped = _cteProc.CTe.infCte.exped ?? new CTe.TCTeInfCteExped();

            Receiver receiver = new Receiver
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

            // A missing enderExped leaves the Receiver's address fields at their initial values.
            FillAddressProperties(receiver, exped?.enderExped);

            receiver.Cnae = string.Empty;
            receiver.TaxId0 = exped.ItemElementName == CTe.ItemChoiceType3.CNPJ ? exped.Item : string.Empty;
            receiver.TaxId4 = exped.ItemElementName == CTe.ItemChoiceType3.CPF ? exped.Item : string.Empty;
            return receiver;
        }

        /// <summary>
        /// Same construction over the receiver element, choosing CNPJ or CPF through
        /// ItemChoiceType4.
        /// </summary>
        private Receiver GetRecebedor()
        {
            var receb = _cteProc.CTe.infCte.receb ?? new CTe.TCTeInfCteReceb();

            Receiver receiver = new Receiver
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

            FillAddressProperties(receiver, receb?.enderReceb);

            receiver.Cnae = string.Empty;
            receiver.TaxId0 = receb.ItemElementName == CTe.ItemChoiceType4.CNPJ ? receb.Item : string.Empty;
            receiver.TaxId4 = receb.ItemElementName == CTe.ItemChoiceType4.CPF ? receb.Item : string.Empty;
            return receiver;
        }

        /// <summary>
        /// Same construction over the recipient element, choosing CNPJ or CPF through
        /// ItemChoiceType5.
        /// </summary>
        private Receiver GetDestinatario()
        {
            var dest = _cteProc.CTe.infCte.dest ?? new CTe.TCTeInfCteDest();

            Receiver receiver = new Receiver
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

            FillAddressProperties(receiver, dest?.enderDest);

            receiver.Cnae = string.Empty;
            receiver.TaxId0 = dest.ItemElementName == CTe.ItemChoiceType5.CNPJ ? dest.Item : string.Empty;
            receiver.TaxId4 = dest.ItemElementName == CTe.ItemChoiceType5.CPF ? dest.Item : string.Empty;
            return receiver;
        }

        /// <summary>
        /// Unlike the other party builders, returns a bare new Receiver when ide.Item is not a
        /// TCTeInfCteIdeToma4, so CardCode, TaxId2 and the rest are not set to empty strings in
        /// that case.
        /// </summary>
        private Receiver GetOutros()
        {
            var toma = _cteProc.CTe.infCte.ide.Item as CTe.TCTeInfCteIdeToma4;
            if (toma == null)
            {
                return new Receiver();
            }

            Receiver receiver = new Receiver
            {
                CardCode = string.Empty,
                CardName = toma.xNome,
                CardFName = string.Empty,
                Phone1 = toma.fone,
                TaxId1 = toma.IE,
                TaxId3 = string.Empty,
                TaxId2 = string.Empty,
                EMail = toma.email
            };

            FillAddressProperties(receiver, toma.enderToma);

            receiver.Cnae = string.Empty;
            receiver.TaxId0 = toma.ItemElementName == CTe.ItemChoiceType.CNPJ ? toma.Item : string.Empty;
            receiver.TaxId4 = toma.ItemElementName == CTe.ItemChoiceType.CPF ? toma.Item : string.Empty;
            return receiver;
        }

        /// <summary>
        /// Always clears AddrType, even for a null address, and then returns early, leaving the
        /// other address fields untouched. Otherwise it maps xLgr to Street, nro to StreetNo, xCpl
        /// to Building, xBairro to Block, cMun to IbgeCode, xMun to CountyName, CEP to ZipCode, UF
        /// to State, cPais to BacenCode and xPais to CountryName.
        /// </summary>
        private void FillAddressProperties(Receiver business, CTe.TEndereco endereco)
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

        /// <summary>
        /// Auto-properties that keep assigned values; none of them is filled from the document.
        /// </summary>
        public string RecebIe { get; set; }

        public string Toma4Ie { get; set; }

        public string ExpedIe { get; set; }

        public string RemIe { get; set; }

        public string TipoEvento
        {
            get => string.Empty;
            set { }
        }

        public IXmRetTrib RetTrib
        {
            // Returns a new RetTribXml on each read; no withholding data is taken from the CT-e.
            get => new RetTribXml();
            set { }
        }

        public decimal ValorIssRet
        {
            get => 0;
            set { }
        }

        public bool Nfse
        {
            get => false;
            set { }
        }

        public bool IsNfce
        {
            get => false;
            set { }
        }

        public bool TemDestinatario
        {
            // Reports true whatever the document contains.
            get => true;
            set { }
        }

        public string CodigoLayout
        {
            get => string.Empty;
            set { }
        }

        public string TpCTe
        {
            // Falls back to "0" when the document is not parsed or tpCTe is null or empty, so an
            // empty tpCTe element also yields "0".
            get => !string.IsNullOrEmpty(_cteProc?.CTe?.infCte?.ide?.tpCTe) 
                    ? _cteProc.CTe.infCte.ide.tpCTe 
                    : "0";
            set { }
        }

        public string NatOp
        {
            // Returns an empty string when any link in the chain or natOp itself is null; an empty
            // natOp is returned unchanged.
            get => _cteProc?.CTe?.infCte?.ide?.natOp != null 
                    ? _cteProc.CTe.infCte.ide.natOp 
                    : string.Empty;
            set { }
        }


        public string CodigoExportador
        {
            get => string.Empty;
            set { }
        }

        /// <summary>
        /// Written only by the ICMS chain below, which leaves it unchanged when no ICMS variant
        /// matches.
        /// </summary>
        public string CstForIcms { get; set; }

        /// <summary>
        /// Reads imp.ICMS and tries each typed cast in turn. Item holds a single object, so at most
        /// one cast succeeds and only that handler writes CstForIcms. An Item of a type not listed
        /// here leaves CstForIcms as it was.
        /// </summary>
        private void TryLetIcms()
        {
            var icmsTag = GetIcmsTag();

            if (icmsTag == null)
                return;

            ExecuteIfNotNull(icmsTag.Item as CTe.TImpICMS00, GetIcms00By);
            ExecuteIfNotNull(icmsTag.Item as CTe.TImpICMS20, SetIcms20By);
            ExecuteIfNotNull(icmsTag.Item as CTe.TImpICMS45, GetIcms45By);
            ExecuteIfNotNull(icmsTag.Item as CTe.TImpICMS60, GetIcms60By);
            ExecuteIfNotNull(icmsTag.Item as CTe.TImpICMS90, GetIcms90By);
            ExecuteIfNotNull(icmsTag.Item as CTe.TImpICMSOutraUF, GetIcmsOutraUFBy);
            ExecuteIfNotNull(icmsTag.Item as CTe.TImpICMSSN, GetIcmsICMSSNBy);
        }

        private void GetIcmsICMSSNBy(CTe.TImpICMSSN icms)
        {
            // The TImpICMSSN variant is handled by passing its indSN value as the suffix in place
            // of a CST.
            SetIcmsCst("0", icms.indSN.ToString());
        }

        private void GetIcmsOutraUFBy(CTe.TImpICMSOutraUF icms)
        {
            SetIcmsCst("0", icms.CST.ToString());
        }

        private void GetIcms90By(CTe.TImpICMS90 icms)
        {
            SetIcmsCst("0", icms.CST.ToString());
        }

        private void GetIcms60By(CTe.TImpICMS60 icms)
        {
            SetIcmsCst("0", icms.CST.ToString());
        }

        private void GetIcms45By(CTe.TImpICMS45 icms)
        {
            SetIcmsCst("0", icms.CST.ToString());
        }

        private void SetIcms20By(CTe.TImpICMS20 icms)
        {
            SetIcmsCst("0", icms.CST.ToString());
        }

        private void GetIcms00By(CTe.TImpICMS00 icms)
        {
            SetIcmsCst("0", icms.CST.ToString());
        }

        /// <summary>
        /// The class constraint allows an as-cast result to be passed in; that result is null when
        /// the type does not match, so only the matching handler runs.
        /// </summary>
        private void ExecuteIfNotNull<TT>(TT detImpostoIcms, Action<TT> getIcmsBy) where TT : class
        {
            if (detImpostoIcms != null)
            {
                getIcmsBy(detImpostoIcms);
            }
        }

        /// <summary>
        /// Every handler passes origin "0", so the stored value always begins with "0.".
        /// </summary>
        private void SetIcmsCst(string origem, string icmsCst)
        {
            CstForIcms = GetCst(origem, icmsCst);
        }

        /// <summary>
        /// Removes the literal text Item from both parts and joins them with a dot. For example,
        /// origin "0" and suffix "Item90" give "0.90", and a suffix without Item is kept as is.
        /// </summary>
        private string GetCst(string origin, string cstSuffix)
        {
            return origin.Replace("Item", string.Empty) + "." +
                   cstSuffix.Replace("Item", string.Empty);
        }

        /// <summary>
        /// Returns imp.ICMS directly; a missing ICMS element gives null, which TryLetIcms treats as
        /// nothing to do.
        /// </summary>
        private CTe.TImp GetIcmsTag()
        {
            return _cteProc.CTe.infCte.imp.ICMS;
        }
    }
}
