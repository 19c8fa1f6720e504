/*
 * Wraps a processed NF-e 4.00 document (nfeProc) behind the IXml interface so importers can read
 * header, party, item, transport, billing and tax data through one common shape. Callers set
 * XmlString; IsValidXml checks that raw text without touching the parsed state, and Deserializer
 * must run before any property that reads the parsed tree, or those getters throw a
 * NullReferenceException. Nearly every property is computed on each read from the deserialized
 * TNfeProc, and its setter discards the value; only XmlString, ExpedCnpj, RemCnpj and CodigoLayout
 * store what is assigned. When protNFe is absent, the key, receipt time, status and protocol fall
 * back to values from the unsigned note itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using InvoiceOne.DI.Processes;
using Nfe400;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls.Nfe400
{
    public class Nfe400Xml : IXml
    {

        public static readonly ILog Log = LogFactory.GetLog<Nfe400Xml>();

        /// <summary>
        /// One serializer instance is static and shared by every Nfe400Xml, so each Deserializer
        /// call reuses it rather than building a new one.
        /// </summary>
        private static readonly XmlSerializer<TNfeProc> _xmlSerializer = new XmlSerializer<TNfeProc>();

        public decimal VCargaAverb
        {
            get => decimal.Zero;
            set {}
        }

        /// <summary>
        /// Null until Deserializer runs; every getter that dereferences it without a null check
        /// depends on that call having happened.
        /// </summary>
        private TNfeProc _nfeProc;
        private readonly CamposDeUsuarioDoXml _camposDeUsuarioDoXml = new CamposDeUsuarioDoXml();
        /// <summary>
        /// Model code that Serial and Nfse treat as a service note carried in the NF-e layout.
        /// </summary>
        private const int MODELO_NFSE = 99;

        public Nfe400Xml(){}
        public XmlTypeEnum XmlType => XmlTypeEnum.Nfe400;
        public string XmlString { get; set; }
        public string RootTag => "nfeProc";
        public string ChNFe
        {
            // Without a protocol the key comes from infNFe.Id with every "NFe" substring removed,
            // so an Id of "NFe" followed by 44 digits yields just those 44 digits.
            get => _nfeProc.protNFe == null ? this._nfeProc.NFe.infNFe.Id.Replace("NFe",""): this._nfeProc.protNFe.infProt.chNFe;
            set {}
        }
        /// <summary>
        /// The timestamp text is cut to at most 25 characters before conversion; with no protocol
        /// the emission time is used as the receipt time.
        /// </summary>
        public DateTime DhRecbto { get=> _nfeProc.protNFe == null ? _nfeProc.NFe.infNFe.ide.dhEmi.MaxLength(25).To<DateTime>() : _nfeProc.protNFe.infProt.dhRecbto.MaxLength(25).To<DateTime>(); set{} }
        public DateTime DhEmi
        {
            get
            {
                // Removing spaces and keeping the first 10 characters leaves only the date part of
                // an ISO timestamp, so the time and offset are dropped.
                var dhEmi = _nfeProc.NFe.infNFe.ide?.dhEmi?.RemoverTodosOsCaracteresEspacos().MaxLength(10);
                // A missing or unparsable emission date silently becomes the current local time
                // rather than an error.
                return DateTime.TryParse(dhEmi, out var data) ? data : DateTime.Now;
            }
            set{}
        }
        public string TpAmb { get => _nfeProc.NFe.infNFe.ide.tpAmb.ParseEnumToString(); set{} }
        /// <summary>
        /// An unprotocolled note is reported with status "100", the same code an authorized note
        /// carries.
        /// </summary>
        public string Stat { get=> _nfeProc.protNFe == null ? "100" : _nfeProc.protNFe.infProt.cStat; set{} }
        /// <summary>
        /// Only the first item's CFOP is read, and Nfse relies on this value.
        /// </summary>
        public string Cfop { get=>  this._nfeProc.NFe.infNFe.det[0].prod.CFOP;  set {} }
        public string Prot { get => _nfeProc.protNFe == null ? string.Empty : _nfeProc.protNFe.infProt.nProt; set{} }
        public string indFinal { get=> !string.IsNullOrEmpty(_nfeProc?.NFe?.infNFe?.ide?.indFinal) ? _nfeProc?.NFe?.infNFe?.ide?.indFinal : string.Empty; set{}}
        public string DestIndIe { get
            {
                if (_nfeProc.NFe.infNFe.dest == null)
                {
                    return string.Empty;
                }
                return !string.IsNullOrEmpty(_nfeProc?.NFe?.infNFe?.dest?.indIEDest) ? _nfeProc?.NFe?.infNFe?.dest?.indIEDest : string.Empty;
            }  
            set{}
        }
        public string DestCnpj {
            get
            {
                if (this._nfeProc.NFe.infNFe.dest == null)
                {
                    return string.Empty;
                }
                // dest.Item holds either a CNPJ or a CPF; ItemElementName says which, so this
                // returns the value only when it is tagged as CNPJ.
                if (this._nfeProc.NFe.infNFe.dest.ItemElementName != ItemChoiceType3.CNPJ)
                {
                    return string.Empty;
                }
                return this._nfeProc.NFe.infNFe.dest.Item;
            }
            set{}
        }
        public string DestIe { get => this._nfeProc.NFe.infNFe.dest == null ? string.Empty : this._nfeProc.NFe.infNFe.dest.IE; set{} }
        public string DestName { get => this._nfeProc.NFe.infNFe.dest == null ? string.Empty : this._nfeProc.NFe.infNFe.dest.xNome; set { } }
        public string DestFone
        {
            get
            {
                if (_nfeProc.NFe.infNFe.dest == null)
                {
                    return string.Empty;
                }
                var fone = _nfeProc?.NFe?.infNFe?.dest?.enderDest?.fone;
                return string.IsNullOrEmpty(fone) ? string.Empty : fone; 
            }
            set{}
        }
        public string DestLgr { get => _nfeProc.NFe.infNFe.dest == null ? string.Empty : _nfeProc?.NFe?.infNFe?.dest?.enderDest?.xLgr; set {} }
        public string DestCpl { get => _nfeProc.NFe.infNFe.dest == null ? string.Empty : _nfeProc?.NFe?.infNFe?.dest?.enderDest?.xCpl; set{} }
        public string DestBairro { get => _nfeProc?.NFe?.infNFe?.dest == null ? string.Empty : _nfeProc?.NFe?.infNFe?.dest?.enderDest?.xBairro; set{} }
        public string DestcMun { get => _nfeProc?.NFe?.infNFe?.dest == null ? string.Empty : _nfeProc?.NFe?.infNFe?.dest?.enderDest?.cMun; set{} }
        public string DestxMun { get => _nfeProc?.NFe?.infNFe?.dest == null ? string.Empty : _nfeProc?.NFe?.infNFe?.dest?.enderDest?.xMun; set{} }
        public string DestNro { get => _nfeProc?.NFe?.infNFe?.dest == null ? string.Empty : _nfeProc?.NFe?.infNFe?.dest?.enderDest?.nro; set {} }
        public string DestCep { get => _nfeProc?.NFe?.infNFe?.dest == null ? string.Empty : _nfeProc?.NFe?.infNFe?.dest?.enderDest?.CEP; set {} }
        public string DestUf 
        { 
            get
            {
                if (_nfeProc.NFe.infNFe.dest == null)
                {
                    return string.Empty;
                }
                // UF is an enum here, so ToString yields its member name; when enderDest is
                // missing the chain gives null and the empty string is returned instead.
                var uf = _nfeProc.NFe.infNFe.dest?.enderDest?.UF.ToString();
                return string.IsNullOrEmpty(uf) ? string.Empty : uf;
            }   
            set {}
        }
        /// <summary>
        /// True only when the recipient exists and its address carries a non-empty country code.
        /// </summary>
        public bool DestPaisSpecified { get => _nfeProc.NFe.infNFe.dest == null ? false : !string.IsNullOrEmpty(_nfeProc?.NFe?.infNFe?.dest?.enderDest?.cPais); set{} }
        public string DestcPais { get => _nfeProc.NFe.infNFe.dest == null || _nfeProc.NFe.infNFe.dest.enderDest == null ? string.Empty : _nfeProc.NFe.infNFe.dest.enderDest.cPais; set{} }
        public string DestxPais { get => _nfeProc.NFe.infNFe.dest == null || _nfeProc.NFe.infNFe.dest.enderDest == null ? string.Empty : _nfeProc.NFe.infNFe.dest.enderDest.xPais; set{} }
        public string DestEmail { get => _nfeProc.NFe.infNFe.dest == null ? string.Empty : this._nfeProc.NFe.infNFe.dest.email; set{}}
        public string DestCpf
        {
            get
            {
                if (this._nfeProc.NFe.infNFe.dest == null)
                {
                    return string.Empty;
                }
                // Mirror of DestCnpj: the shared Item field is returned only when it is tagged as
                // CPF.
                if (this._nfeProc.NFe.infNFe.dest.ItemElementName != ItemChoiceType3.CPF)
                {
                    return string.Empty;
                }
                return this._nfeProc.NFe.infNFe.dest.Item;
            }
            set{}
        }
        public string Nf { get => _nfeProc.NFe.infNFe.ide.nNF; set{} }
        /// <summary>
        /// A blank TNFeInfNFeInfAdic stands in when infAdic is absent, so the result is whatever
        /// that new object holds instead of a NullReferenceException.
        /// </summary>
        public string InfCpl { get =>  (this._nfeProc.NFe.infNFe.infAdic ?? new TNFeInfNFeInfAdic()).infCpl; set {} }
        public decimal TotalNf { get => _nfeProc.NFe.infNFe.total.ICMSTot.vNF.ParseDecimalXml(); set{} }
        public string InfAdFisco { get => (this._nfeProc.NFe.infNFe.infAdic ?? new TNFeInfNFeInfAdic()).infAdFisco; set{} }
        public List<(string, string)> ObsCont
        {
            // Returns an empty list rather than null when there are no obsCont entries.
            get => _nfeProc.NFe.infNFe?.infAdic?.obsCont != null ? GetObsCont() : new List<(string, string)>();
            set{}
        }
        public int Serial 
        {
            get
            {
                // For model 99 the note number may not be numeric; it is used as is when it
                // parses, otherwise ObterSerial rebuilds it before conversion to int.
                if (Model == MODELO_NFSE)
                {
                    var nnf = _nfeProc.NFe.infNFe.ide.nNF;
                    if (!int.TryParse(nnf, out var num))
                    {
                        num = ObterSerial(nnf, this.EmitterUf).To<int>();
                    }
                    return num;
                }
                // For every other model nNF is converted directly.
                return _nfeProc.NFe.infNFe.ide.nNF.To<int>();
            }
            set{}
        }
        public string SeriesStr { get => _nfeProc.NFe.infNFe.ide.serie; set{} }
        /// <summary>
        /// The mod enum is turned into its string form and then into an int, which Serial and Nfse
        /// compare with MODELO_NFSE.
        /// </summary>
        public int Model { get => _nfeProc.NFe.infNFe.ide.mod.ParseEnumToString().To<int>(); set{} }
        public bool IsNfce { get => this._nfeProc.NFe.infNFe.ide.mod == TMod.Item65; set{} }
        public bool TemDestinatario { get => this._nfeProc.NFe.infNFe.dest != null; set{} }
        /// <summary>
        /// Yields 0 when the transport group or its freight mode is missing.
        /// </summary>
        public int ModFrete { get => this._nfeProc.NFe.infNFe.transp?.modFrete != null ? this._nfeProc.NFe.infNFe.transp.modFrete.ParseEnumToString().To<int>() : 0; set{} }
        public object[] Items
        {
            get => this._nfeProc.NFe.infNFe.transp?.Items;
            set {}
        }

        public IXmlDet[] Det 
        { 
            // Each read wraps every item in a new Nfe400DetXml, so repeated access allocates a new
            // array each time.
            get => _nfeProc.NFe.infNFe.det.Select(c => new Nfe400DetXml(c)).ToArray(); 
            set {}
        }

        public IXmlVol[] Vol
        {
            get
            {
                if (this._nfeProc.NFe.infNFe.transp != null && this._nfeProc.NFe.infNFe.transp.vol != null)
                {
                    return this._nfeProc.NFe.infNFe.transp.vol.Select(c => new Nfe400VolXml(c)).ToArray();
                }
                // Empty array, never null, when transport or its volumes are absent.
                return new IXmlVol[0];
            }
            set {}
        }

        public IXmlCobranca[] Cob
        {
            get
            {
                // The invoice's net value is read once and handed to every duplicate wrapper; it
                // is an empty string when fat is missing or vLiq is empty.
                var vLiq = this._nfeProc.NFe.infNFe.cobr?.fat == null ? string.Empty :
                     !string.IsNullOrEmpty(_nfeProc.NFe.infNFe.cobr.fat.vLiq) ? this._nfeProc.NFe.infNFe.cobr.fat.vLiq : string.Empty;
                if (this._nfeProc.NFe.infNFe.cobr != null && this._nfeProc.NFe.infNFe.cobr.dup != null)
                {
                    return this._nfeProc.NFe.infNFe.cobr.dup.Select(c => new Nfe400CobXml(c, vLiq)).ToArray();
                }
                return new IXmlCobranca[0];
            }
            set {}
        }

        public IXmlReference[] NFref
        {
            get
            {
                if (this._nfeProc?.NFe?.infNFe?.ide?.NFref != null)
                {
                    // Each referenced document is wrapped in Nfe400ReferenceXml; an empty array
                    // comes back when there are none.
                    return this._nfeProc?.NFe?.infNFe?.ide?.NFref?.Select(c => new Nfe400ReferenceXml(c)).ToArray();
                }
                return new IXmlReference[0];
            }
            set {}
        }

        /// <summary>
        /// This layout has no document references of this kind, so an empty array is always
        /// returned.
        /// </summary>
        public IXmlInfDoc[] InfDocRef { get =>  new IXmlInfDoc[0]; set {} }

        public IXmlVPrest VPrest
        {
            get
            {
                // No service-value group exists in this layout, so callers get null here.
                return null;
            }
            set {}
        }


        public string EmitterCnpj
        {
            get
            {
                // The emitter's Item is shared by CNPJ and CPF; this returns it only when tagged
                // as CNPJ.
                if (this._nfeProc.NFe.infNFe.emit.ItemElementName != ItemChoiceType2.CNPJ)
                {
                    return string.Empty;
                }
                return this._nfeProc.NFe.infNFe.emit.Item;
            }
            set {}
        }
        public string EmitterName { get => this._nfeProc.NFe.infNFe.emit.xNome; set {} }
        public string EmitterFant { get => _nfeProc.NFe.infNFe.emit.xFant; set{} }
        public string EmitterFone { get => this._nfeProc.NFe.infNFe.emit.enderEmit.fone; set {} }
        public string EmitterLgr { get => this._nfeProc.NFe.infNFe.emit.enderEmit.xLgr; set {} }
        public string EmitterCpl { get => this._nfeProc.NFe.infNFe.emit.enderEmit.xCpl; set {} }
        public string EmitterBairro { get => this._nfeProc.NFe.infNFe.emit.enderEmit.xBairro; set {} }
        public string EmittercMun { get => this._nfeProc.NFe.infNFe.emit.enderEmit.cMun; set {} }
        public string EmitterxMun { get => this._nfeProc.NFe.infNFe.emit.enderEmit.xMun; set {} }
        public string EmitterNro { get => this._nfeProc.NFe.infNFe.emit.enderEmit.nro; set {} }
        public string EmitterCep { get =>  this._nfeProc.NFe.infNFe.emit.enderEmit.CEP; set {} }
        /// <summary>
        /// UF, country code and country name are enums in this schema and are converted to their
        /// string form.
        /// </summary>
        public string EmitterUf { get => this._nfeProc.NFe.infNFe.emit.enderEmit.UF.ParseEnumToString(); set {} }

        public string EmittercPais { get => this._nfeProc.NFe.infNFe.emit.enderEmit.cPais.ParseEnumToString(); set{} }
        public string EmitterxPais { get => this._nfeProc.NFe.infNFe.emit.enderEmit.xPais.ParseEnumToString(); set{} }
        public string EmitterCnae { get => this._nfeProc.NFe.infNFe.emit.CNAE; set {} }
        public string EmitterIe { get => _nfeProc.NFe.infNFe.emit.IE; set{} }

        public string EmitterIm { get => _nfeProc.NFe.infNFe.emit.IM; set { } }

        public string EmitterIest { get => _nfeProc.NFe.infNFe.emit.IEST; set {} }

        public string EmitterCpf 
        { 
            get
            {
                // Counterpart of EmitterCnpj for the CPF tag.
                if (this._nfeProc.NFe.infNFe.emit.ItemElementName != ItemChoiceType2.CPF)
                {
                    return string.Empty;
                }
                return this._nfeProc.NFe.infNFe.emit.Item;
            }
            set{}
        }
        /// <summary>
        /// ExpedCnpj, RemCnpj and CodigoLayout are plain stored properties, unlike the computed
        /// ones around them.
        /// </summary>
        public string ExpedCnpj { get; set;}
        public string RemCnpj { get; set;}
        public string TranspCpfCnpj
        {
            // Returns the carrier's Item as is, whether it holds a CPF or a CNPJ.
            get => this._nfeProc.NFe.infNFe.transp?.transporta != null ? this._nfeProc.NFe.infNFe.transp.transporta.Item : string.Empty;
            set{}
        }

        /// <summary>
        /// Checks only the raw XmlString: it must parse, contain an nfeProc element, have at most
        /// one protNFe and carry version 4.00; it needs no prior Deserializer call.
        /// </summary>
        public bool IsValidXml()
        {
            try
            {
                var xmlDoc = new XmlDocument();
                var xmlString = XmlString.RemoverNameSpaces();

                xmlDoc.LoadXml(xmlString);
                if (xmlDoc.GetElementsByTagName("nfeProc").Count <= 0)
                {
                    return false;
                }
                if (xmlDoc.GetElementsByTagName("protNFe").Count > 1)
                {
                    // This exception is caught by the handler below, so a duplicated protNFe is
                    // logged and yields false rather than reaching the caller.
                    throw new System.InvalidOperationException("A tag protNFe está duplicada no xml");
                }
                var versao = xmlDoc.DocumentElement?.Attributes["versao"]?.Value;
                // When the root has no versao attribute, a literal versao="4.00" anywhere in the
                // text is accepted, for example on a nested element.
                if (string.IsNullOrEmpty(versao) && xmlString.Contains("versao=\"4.00\""))
                {
                    versao = "4.00";
                }
                return versao == "4.00";
            }
            catch (System.Exception ex)
            {
                // Any failure, whether a parse error or the duplicate-protNFe exception, is logged
                // with the whole XML text and turned into false.
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal("Erro: {0}".Fmt(ex.Message), ex);
                return false;
            }
        }

        public List<Tuple<ReceiptSettingUserField, int, object>> ObterValores(List<ReceiptSettingUserField> userFields)
        {
            // User fields are read from the raw header text, not the parsed tree; with no fields
            // requested an empty list is returned without touching the XML.
            return userFields.Any() ? _camposDeUsuarioDoXml.ObterValoresDoCabecalho(this.XmlString, userFields) : new List<Tuple<ReceiptSettingUserField, int, object>>();
        }
        /// <summary>
        /// Must run before the parsed-data getters; it overwrites _nfeProc with a new tree on each
        /// call.
        /// </summary>
        public void Deserializer()
        {
            var xml = this.XmlString.RemoverNameSpaces()
                .Replace("<NFe xmlns=\"\">", "<NFe xmlns=\"http://www.portalfiscal.inf.br/nfe\">")
                .Replace("<protNFe xmlns=\"\" versao=\"4.00\">", "<protNFe versao=\"4.00\">")
                .Replace("<nfeProc versao=\"4.00\">", "<nfeProc versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">")
                .Replace("<Transform Algorithm=\"http://wwww3.org/TR/2001/REC-xml-c14n-20010315\"/>", "<Transform Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\"/>")
                .Replace("<Transform Algorithm=\"http://wwww3.org/2000/09/xmldsig#enveloped-signature\"/>", "<Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\"/>");

            this._nfeProc = _xmlSerializer.Deserialize(xml);
        }
        public string TipoEvento { get => string.Empty; set{} }
        public IXmRetTrib RetTrib
        {
            // Returns an empty Nfe400RetTribXml instead of null when the withholding group is
            // missing.
            get => _nfeProc.NFe.infNFe.total != null && this._nfeProc.NFe.infNFe.total.retTrib != null ? new Nfe400RetTribXml(this._nfeProc.NFe.infNFe.total.retTrib) : new Nfe400RetTribXml();
            set{}
        }

        public decimal ValorIssRet
        {
            // Zero when the totals group or ISSQNtot is missing.
            get => _nfeProc.NFe.infNFe.total != null && _nfeProc.NFe.infNFe.total.ISSQNtot != null ? _nfeProc.NFe.infNFe.total.ISSQNtot.vISSRet.ParseDecimalXml() : decimal.Zero;
            set {}
        }
        public bool Nfse
        {
            // A note counts as a service note only when its model is 99 and its first item's CFOP
            // is "00000000".
            get => this.Model == MODELO_NFSE && this.Cfop == "00000000";
            set{}
        }
        public string TpCTe { get => string.Empty; set{} }
        public string CodigoLayout { get; set;}
        public string NatOp { get => _nfeProc?.NFe?.infNFe?.ide?.natOp != null ? _nfeProc.NFe.infNFe.ide.natOp : string.Empty; set{} }
        public string CstForIcms { get => string.Empty; set{} }

        public string CodigoExportador
        {
            get
            {
                // Scans every item's import declarations and takes the first non-empty exporter
                // code; items without declarations are skipped.
                var di = Det?.Where(c => c?.DI != null)
                    .SelectMany(d => d?.DI?.Where(i => !string.IsNullOrEmpty(i?.cExportador)))
                    .FirstOrDefault();
                return string.IsNullOrEmpty(di?.cExportador)
                    ? string.Empty
                    : di.cExportador;
            }
            set { }
        }

        /// <summary>
        /// For a number of 13 or more characters, the first four characters are kept, every
        /// occurrence of them is removed from the whole string, and leading zeros are trimmed from
        /// what remains. Example: "1234000000567" gives prefix "1234", remainder "000000567",
        /// trimmed "567", result "1234567". Shorter input is returned unchanged and empty input
        /// gives an empty string.
        /// </summary>
        private string ObterSerial(string serial, string emitterUf)
        {
            if (string.IsNullOrEmpty(serial))
            {
                return string.Empty;
            }
            
            if (serial.Length >= 13)
            {
                var cnpj = serial.Remove(4);
                var autorizacao = serial.Replace(cnpj, "");
                // The pattern needs at least one digit after the zeros, so "000" becomes "0"; a
                // remainder containing any non-digit does not match and is left as it is.
                var padraoZerosAutorizacao = new Regex(@"^0+(\d+)$");

                autorizacao = padraoZerosAutorizacao.Replace(autorizacao, "$1");

                return cnpj + autorizacao;
            }

            return serial;
        }
        /// <summary>
        /// Builds (xCampo, xTexto) pairs in document order; only called after ObsCont has checked
        /// that obsCont is not null.
        /// </summary>
        private List<(string, string)> GetObsCont()
        {
            var obsConts = _nfeProc.NFe.infNFe.infAdic.obsCont;

            var list = new List<(string, string)>();

            foreach (var obsCont in obsConts)
            {
                list.Add((obsCont.xCampo, obsCont.xTexto));
            }
            return list;
        }
    }
}
