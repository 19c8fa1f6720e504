/*
 * Wraps a processed NFCom XML document in the shared IXml shape used by the document importers. A
 * caller sets XmlString, can check it with IsValidXml, and must call Deserializer before reading
 * the mapped properties, because most getters dereference _nfcomProc directly and throw while it
 * is still null. After that, getters pull their values live from the deserialized tree on every
 * read. Fields with no NFCom counterpart return fixed values (empty strings, zero, false, empty
 * arrays or blank Receiver objects), and nearly every setter discards what it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Importers.Xmls.CTeSimp;
using InvoiceOne.DI.Processes;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls.NFCom
{
    public class NFComXml : IXml
    {
        /// <summary>
        /// One logger shared by every instance; IsValidXml uses it to report failed parses.
        /// </summary>
        public static readonly ILog Log = LogFactory.GetLog("CteSimpXml");
        /// <summary>
        /// Filled only by Deserializer and null until then; the getters without null-conditionals
        /// rely on it being set.
        /// </summary>
        private nfcomProc _nfcomProc;
        /// <summary>
        /// The empty setters accept assignments from interface consumers but keep nothing, so a
        /// read after a write still returns the computed value.
        /// </summary>
        public decimal VCargaAverb { get => decimal.Zero; set { } }
        public XmlTypeEnum XmlType => XmlTypeEnum.Nfcom;
        public string RootTag => "nfcomProc";
        public string XmlString { get; set; }
        public string EmitCnpj { get => _nfcomProc.NFCom.infNFCom.emit.CNPJ; set { } }
        /// <summary>
        /// The recipient holds a CPF or a CNPJ in the same Item field, and ItemElementName says
        /// which one. When it is CNPJ, this returns empty and DestCnpj returns the number; when it
        /// is CPF, the reverse.
        /// </summary>
        public string DestCpf { get => _nfcomProc.NFCom.infNFCom.dest.ItemElementName != ItemChoiceType.CPF ? string.Empty : _nfcomProc.NFCom.infNFCom.dest.Item; set { } }
        public string NatOp { get => string.Empty; set { } }
        public string DestCnpj { get => _nfcomProc.NFCom.infNFCom.dest.ItemElementName != ItemChoiceType.CNPJ ? string.Empty : _nfcomProc.NFCom.infNFCom.dest.Item; set { } }
        /// <summary>
        /// The access key comes from the authorization protocol (protNFCom) rather than from the
        /// note body.
        /// </summary>
        public string ChNFe { get => _nfcomProc.protNFCom.infProt.chNFCom; set { } }
        public string indFinal { get => string.Empty; set { } }
        public string DestIndIe { get => string.Empty; set { } }
        public DateTime DhRecbto { get => _nfcomProc.protNFCom.infProt.dhRecbto.To<DateTime>(); set { } }
        public string Stat { get => _nfcomProc.protNFCom.infProt.cStat; set { } }
        /// <summary>
        /// EmitterCpf is one of the few auto-properties here that actually stores a value; it is
        /// not filled from the XML.
        /// </summary>
        public string EmitterCpf { get; set; }
        private readonly CamposDeUsuarioDoXml _camposDeUsuarioDoXml = new CamposDeUsuarioDoXml();

        /// <summary>
        /// Returns a new empty list when no user fields are requested, so the helper is never
        /// called. Otherwise, values are read from the raw XmlString, not from the deserialized
        /// object, so this method works even before Deserializer runs. A null list throws from
        /// Any().
        /// </summary>
        public List<Tuple<ReceiptSettingUserField, int, object>> ObterValores(List<ReceiptSettingUserField> userFields)
        {
            if (userFields.Any() == false)
                return new List<Tuple<ReceiptSettingUserField, int, object>>();

            return _camposDeUsuarioDoXml.ObterValoresDoCabecalho(XmlString, userFields);
        }

        /// <summary>
        /// Each read allocates a new empty array, so callers may iterate it but changes are never
        /// kept.
        /// </summary>
        public IXmlInfDoc[] InfDocRef { get => new CTe400.Cte400InfDocXml[0]; set { } }
        public IXmlVPrest VPrest { get => new CTe400.Cte400VPrestXml(); set { } }
        public string Prot { get; set; }
        public string Dest_xNome { get; set; }
        /// <summary>
        /// Uses only the first item's CFOP, so it needs at least one det entry; with none, the
        /// index throws.
        /// </summary>
        public string Cfop { get => _nfcomProc.NFCom.infNFCom.det[0].prod.CFOP; set { } }
        public string TpAmb { get => _nfcomProc.NFCom.infNFCom.ide.tpAmb.ParseEnumToString(); set { } }
        public string TpCTe { get; set; }
        public string EmitNome { get => _nfcomProc.NFCom.infNFCom.emit.xNome; set { } }
        public string EmitterCnpj { get => _nfcomProc.NFCom.infNFCom.emit.CNPJ; set { } }
        public string Nf { get => _nfcomProc.NFCom.infNFCom.ide.nNF; set { } }
        public string InfAdic { get => _nfcomProc?.NFCom?.infNFCom?.infAdic?.infAdFisco; set { } }
        public List<(string, string)> ObsCont { get => new List<(string, string)>(); set { } }
        public string CodigoProdObs { get => string.Empty; set { } }
        /// <summary>
        /// Keeps the first ten characters, the yyyy-MM-dd part of an ISO timestamp, so the time and
        /// offset are dropped before conversion. A value shorter than ten characters throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public DateTime DhEmi { get => _nfcomProc.NFCom.infNFCom.ide.dhEmi.Substring(0, 10).To<DateTime>(); set { } }
        public decimal TotalNf { get => _nfcomProc.NFCom.infNFCom.total.vNF.ParseDecimalXml(); set { } }
        public string InfAdFisco { get => _nfcomProc?.NFCom?.infNFCom?.infAdic?.infAdFisco; set { } }
        /// <summary>
        /// Returns the first complementary-info entry, or null when infAdic, infCpl or the array
        /// itself is missing or empty.
        /// </summary>
        public string InfCpl { get => _nfcomProc?.NFCom?.infNFCom?.infAdic?.infCpl?.FirstOrDefault(); set { } }
        /// <summary>
        /// Serial is parsed from the same nNF text that Nf returns as a string.
        /// </summary>
        public int Serial { get => _nfcomProc.NFCom.infNFCom.ide.nNF.To<int>(); set { } }
        public string SeriesStr { get => _nfcomProc.NFCom.infNFCom.ide.serie; set { } }
        /// <summary>
        /// The model enum is turned into its text form and then into an int.
        /// </summary>
        public int Model { get => _nfcomProc.NFCom.infNFCom.ide.mod.ParseEnumToString().To<int>(); set { } }
        public int ModFrete { get => 0; set { } }
        /// <summary>
        /// Items returns null rather than an empty array, so consumers must check for null.
        /// </summary>
        public object[] Items { get => null; set { } }
        public string EmitterName { get => _nfcomProc.NFCom.infNFCom.emit.xNome; set { } }
        public string EmitterFant { get => _nfcomProc.NFCom.infNFCom.emit.xFant; set { } }
        public string EmitterFone { get => _nfcomProc.NFCom.infNFCom.emit.enderEmit.fone; set { } }
        public string EmitterLgr { get => _nfcomProc.NFCom.infNFCom.emit.enderEmit.xLgr; set { } }
        public IXmlReference[] NFref { get => new List<CTe400.Cte400ReferenceXml>().ToArray(); set { } }
        public string EmitterCpl { get => _nfcomProc.NFCom.infNFCom.emit.enderEmit.xCpl; set { } }
        public string EmitterBairro { get => _nfcomProc.NFCom.infNFCom.emit.enderEmit.xBairro; set { } }
        public string EmittercMun { get => _nfcomProc.NFCom.infNFCom.emit.enderEmit.cMun; set { } }
        public string EmitterxMun { get => _nfcomProc.NFCom.infNFCom.emit.enderEmit.xMun; set { } }
        public string EmitterNro { get => _nfcomProc.NFCom.infNFCom.emit.enderEmit.nro; set { } }
        public string EmitterCep { get => _nfcomProc.NFCom.infNFCom.emit.enderEmit.CEP; set { } }
        public string EmitterUf { get => _nfcomProc.NFCom.infNFCom.emit.enderEmit.UF.ToString(); set { } }
        public bool EmitterPaisSpecified { get => false; set { } }
        public string EmittercPais { get => string.Empty; set { } }
        public string EmitterxPais { get => string.Empty; set { } }
        public string EmitterCnae { get => string.Empty; set { } }
        public string EmitterItem { get => string.Empty; set { } }
        public Nfe200.ProcNfe.ItemChoiceType2 EmitterItemElementName { get => default(Nfe200.ProcNfe.ItemChoiceType2); set { } }
        public string EmitterIe { get => _nfcomProc.NFCom.infNFCom.emit.IE; set { } }
        public string EmitterIm { get => string.Empty; set { } }
        public string EmitterIest { get => string.Empty; set { } }
        /// <summary>
        /// Turns a null recipient name into an empty string; an empty name stays empty.
        /// </summary>
        public string DestName { get => string.IsNullOrEmpty(_nfcomProc.NFCom.infNFCom.dest.xNome) ? string.Empty : _nfcomProc.NFCom.infNFCom.dest.xNome; set { } }
        /// <summary>
        /// The recipient address getters use null-conditionals, so a missing enderDest yields null
        /// instead of throwing.
        /// </summary>
        public string DestFone { get => _nfcomProc?.NFCom?.infNFCom?.dest?.enderDest?.fone; set { } }
        public string DestLgr { get => _nfcomProc?.NFCom?.infNFCom?.dest?.enderDest?.xLgr; set { } }
        public string DestCpl { get => _nfcomProc?.NFCom?.infNFCom?.dest?.enderDest?.xCpl; set { } }
        public string DestBairro { get => _nfcomProc?.NFCom?.infNFCom?.dest?.enderDest?.xBairro; set { } }
        public string DestcMun { get => _nfcomProc?.NFCom?.infNFCom?.dest?.enderDest?.cMun; set { } }
        public string DestxMun { get => _nfcomProc?.NFCom?.infNFCom?.dest?.enderDest?.xMun; set { } }
        public string DestNro { get => _nfcomProc?.NFCom?.infNFCom?.dest?.enderDest?.nro; set { } }
        public string DestCep { get => _nfcomProc?.NFCom?.infNFCom?.dest?.enderDest?.CEP; set { } }
        public string DestUf { get => _nfcomProc?.NFCom?.infNFCom?.dest?.enderDest?.UF; set { } }
        /// <summary>
        /// Reported as true whatever the XML holds, even when cPais reads as null.
        /// </summary>
        public bool DestPaisSpecified { get => true; set { } }
        public string DestcPais { get => _nfcomProc?.NFCom?.infNFCom?.dest?.enderDest?.cPais; set { } }
        public string DestxPais { get => _nfcomProc?.NFCom?.infNFCom?.dest?.enderDest?.xPais; set { } }
        public string DestEmail { get => _nfcomProc?.NFCom?.infNFCom?.dest?.enderDest?.email; set { } }
        public string DestItem { get => string.Empty; set { } }
        public string DestIe { get => _nfcomProc?.NFCom?.infNFCom?.dest?.IE; set { } }
        public string RemCnpj { get => string.Empty; set { } }
        public string RemIe { get => string.Empty; set { } }
        public string ExpedCnpj { get => string.Empty; set { } }
        public string ExpedCpf { get => string.Empty; set { } }
        public string ExpedIe { get => string.Empty; set { } }
        public string RemCpf { get => string.Empty; set { } }
        public IXmlDet[] Det
        {
            // Projects each det element into a new NfcomDetXml on every read, so repeated reads
            // produce distinct wrapper arrays.
            get { return _nfcomProc.NFCom.infNFCom.det.Select(c => new NfcomDetXml(c)).ToArray(); }
            set { }
        }
        public IXmlVol[] Vol { get => new IXmlVol[0]; set { } }
        public IXmlCobranca[] Cob { get => new IXmlCobranca[0]; set { } }
        public string RecebCnpj { get => string.Empty; set { } }
        public string RecebCpf { get => string.Empty; set { } }
        public string RecebIe { get => string.Empty; set { } }
        public string Toma4Cnpj { get => string.Empty; set { } }
        public string Toma4Ie { get => string.Empty; set { } }
        /// <summary>
        /// Of the five tomador flags, only IsTomadorOutros is true.
        /// </summary>
        public bool IsTomadorRemetente => false;
        public bool IsTomadorExpeditor => false;
        public bool IsTomadorRecebedor => false;
        public bool IsTomadorDestinatario => false;
        public bool IsTomadorOutros => true;
        /// <summary>
        /// Each Receiver getter builds a fresh, empty Receiver on every read, so changes made to a
        /// returned object are not seen by the next read.
        /// </summary>
        public Receiver Remetente { get => GetRemetente(); set { } }
        public Receiver Expedidor { get => GetExpedidor(); set { } }
        public Receiver Recebedor { get => GetRecebedor(); set { } }
        public Receiver Destinatario { get => GetDestinatario(); set { } }
        public Receiver Outros { get => GetOutros(); set { } }
        public string TranspCpfCnpj { get => string.Empty; set { } }
        private Receiver GetRemetente()
        {
            return new Receiver();
        }

        private Receiver GetRecebedor()
        {
            return new Receiver();
        }

        private Receiver GetDestinatario()
        {
            return new Receiver();
        }
        private Receiver GetExpedidor()
        {
            return new Receiver();
        }
        private Receiver GetOutros()
        {
            return new Receiver();
        }

        /// <summary>
        /// Copies a TEndereco into a Receiver field by field: AddrType is blanked and the UF enum
        /// is stored through ToString.
        /// </summary>
        private void FillAddressProperties(Receiver business, TEndereco endereco)
        {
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

        public string TipoEvento { get => string.Empty; set { } }

        public IXmRetTrib RetTrib { get => new RetTribXml(); set { } }
        public decimal ValorIssRet { get => decimal.Zero; set { } }
        public bool Nfse { get => false; set { } }
        public bool IsNfce { get => false; set { } }
        public bool TemDestinatario { get => true; set { } }
        public string CodigoLayout { get => string.Empty; set { } }
        public string CstIcms { get; set; }
        public string CstForIcms { get => string.Empty; set { } }

        /// <summary>
        /// Each ICMS helper below records the CST of its tax group in CstIcms, always with origin
        /// "0".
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
        /// Runs the callback only when the group is present, so absent optional ICMS groups are
        /// skipped rather than dereferenced.
        /// </summary>
        private void ExecuteIfNotNull<TT>(TT detImpostoIcms, System.Action<TT> getIcmsBy)
            where TT : class
        {
            if (detImpostoIcms != null)
                getIcmsBy(detImpostoIcms);
        }

        /// <summary>
        /// The CST is taken through ToString, so an enum value arrives under its member name.
        /// </summary>
        private void SetIcmsCst(string origem, object icmsCst)
        {
            CstIcms = GetCst(origem, icmsCst.ToString());
        }

        /// <summary>
        /// Strips the literal text "Item" from both parts and joins them with a dot. For example,
        /// origin "0" and CST "Item20" give "0.20", and origin "0" with CST "90" gives "0.90".
        /// </summary>
        private string GetCst(string origin, string cstSuffix)
        {
            return $"{origin.Replace("Item", string.Empty)}.{cstSuffix.Replace("Item", string.Empty)}";
        }

        public void Deserializer()
        {
            var serializer = new XmlSerializer<nfcomProc>();
            // Removes all namespaces, then puts the NFCom default namespace back on the root start
            // tag so the serializer's expected namespace matches. Only a root tag followed by a
            // space, that is one that carries attributes, is rewritten.
            var xmlClean = XmlString.RemoverNameSpaces().Replace("<nfcomProc ", "<nfcomProc xmlns=\"http://www.portalfiscal.inf.br/nfcom\" ");
            _nfcomProc = serializer.Deserialize(xmlClean);
        }

        /// <summary>
        /// Returns true only when an nfcomProc element exists and the first infNFCom has versao
        /// "1.00". Malformed XML, a missing infNFCom or a missing versao attribute all raise an
        /// exception, which the catch turns into false.
        /// </summary>
        public bool IsValidXml()
        {
            try
            {
                var processaXml = new System.Xml.XmlDocument();
                var xmlClean = XmlString.RemoverNameSpaces();

                processaXml.LoadXml(xmlClean);
                if (processaXml.GetElementsByTagName("nfcomProc").Count <= 0)
                    return false;

                return processaXml.GetElementsByTagName("infNFCom")[0].Attributes["versao"].Value == "1.00";
            }
            catch (Exception ex)
            {
                // Logs the full XML text and then the exception before reporting the document as
                // invalid.
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal("Erro: ", ex);
                return false;
            }

        }
    }
}
