/*
 * Presents a CT-e OS document (root tag cteOSProc, version 4.00) through the IXmlCteOs and IXml
 * interfaces used by the importer. A caller sets XmlString, can check it with IsValidXml, and must
 * call Deserializer before reading any getter that dereferences _cteOsProc, since that field is
 * null until then. Only XmlString, Prot, ExpedCnpj and CstIcms keep assigned values; every other
 * setter discards its value, and fields this document does not carry return constant empty
 * strings, zero, false or empty arrays. CstForIcms derives the ICMS CST on each read from
 * whichever ICMS variant the imp block holds.
 */
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls.CTeOs400;

using CTe_v400;
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Xml;
using InvoiceOne.DI.Importers.Xmls.CTeOS300;
using InvoiceOne.DI.Processes;

public class CteOs400Xml : IXmlCteOs, IXml
{
    /// <summary>
    /// Shared by all instances; IsValidXml writes to it when parsing fails.
    /// </summary>
    public static readonly ILog Log = LogFactory.GetLog("CteOs400Xml");
    /// <summary>
    /// Reads user-defined header fields from the raw XmlString, not from the deserialized object.
    /// </summary>
    private readonly CamposDeUsuarioDoXml _camposDeUsuarioDoXml = new();

    /// <summary>
    /// Assigned only by Deserializer; most getters below throw NullReferenceException while it is
    /// null.
    /// </summary>
    private cteOSProc _cteOsProc;
    public decimal VCargaAverb {
        get => 0.00m;
        set { }
    }

    public XmlTypeEnum XmlType => XmlTypeEnum.CteOs400;

    public CteOs400Xml()
    {
    }

    public string RootTag => "cteOSProc";

    public string XmlString { get; set; }

    public string ChNFe { get => _cteOsProc.protCTe.infProt.chCTe; set { } }

    public DateTime DhRecbto { get => _cteOsProc.protCTe.infProt.dhRecbto.To<DateTime>(); set { } }

    /// <summary>
    /// Keeps only the first ten characters of dhEmi, dropping any time and offset, so the result is
    /// midnight of the emission date; a value shorter than ten characters makes Substring throw.
    /// </summary>
    public DateTime DhEmi { get => _cteOsProc.CTeOS.infCte.ide.dhEmi.Substring(0, 10).To<DateTime>(); set { } }

    public string indFinal {
        get { return ""; }
        set { }
    }

    public string DestIndIe {
        get { return ""; }
        set { }
    }

    public string TpAmb {
        // Only TAmb.Item2 maps to "2"; every other value maps to "1".
        get => _cteOsProc.CTeOS.infCte.ide.tpAmb == TAmb.Item2 ? "2" : "1";
        set { }
    }

    public string Stat { get => _cteOsProc.protCTe.infProt.cStat; set { } }

    public string Cfop { get => _cteOsProc.CTeOS.infCte.ide.CFOP; set { } }

    /// <summary>
    /// Stored as given; it is not read from the protocol block.
    /// </summary>
    public string Prot { get; set; }

    /// <summary>
    /// All Dest* getters return empty except DestIe, which reads the toma block's IE.
    /// </summary>
    public string DestCnpj {
        get => "";
        set { }
    }

    public string DestIe { get => _cteOsProc.CTeOS.infCte.toma.IE; set { } }

    public string DestName {
        get => "";
        set { }
    }

    public string DestFone {
        get => "";
        set { }
    }

    public string DestLgr {
        get => "";
        set { }
    }

    public string DestCpl {
        get => "";
        set { }
    }

    public string DestBairro {
        get => "";
        set { }
    }

    public string DestcMun {
        get => "";
        set { }
    }

    public string DestxMun {
        get => "";
        set { }
    }

    public string DestNro {
        get => "";
        set { }
    }

    public string DestCep {
        get => "";
        set { }
    }

    public string DestUf {
        get => "";
        set { }
    }

    public bool DestPaisSpecified {
        get => false;
        set { }
    }

    public string DestcPais {
        get => "";
        set { }
    }

    public string DestxPais {
        get => "";
        set { }
    }

    public string DestEmail {
        get => "";
        set { }
    }

    public string DestCpf {
        get => "";
        set { }
    }

    /// <summary>
    /// Nf and Serial both read nCT; Serial converts it to int with To&lt;int&gt;.
    /// </summary>
    public string Nf { get => _cteOsProc.CTeOS.infCte.ide.nCT; set { } }

    public string InfCpl {
        // Empty only when compl is absent; a present compl with no xObs still yields null.
        get => _cteOsProc.CTeOS.infCte.compl != null ? _cteOsProc.CTeOS.infCte.compl.xObs : string.Empty;
        set { }
    }

    public decimal TotalNf {
        get => _cteOsProc.CTeOS.infCte.vPrest.vTPrest.ParseDecimalXml();
        set { }
    }

    /// <summary>
    /// Fully null-conditional, so this returns empty even before Deserializer runs.
    /// </summary>
    public string InfAdFisco { get => _cteOsProc?.CTeOS?.infCte?.imp?.infAdFisco ?? string.Empty; set { } }

    /// <summary>
    /// Returns a new empty list on each read, so items added by a caller are lost.
    /// </summary>
    public List<ValueTuple<string, string>> ObsCont { get => new(); set { } }

    public int Serial { get => _cteOsProc.CTeOS.infCte.ide.nCT.To<int>(); set { } }

    public string SeriesStr { get => _cteOsProc.CTeOS.infCte.ide.serie; set { } }

    /// <summary>
    /// The mod enum is turned into its string form and then converted to int.
    /// </summary>
    public int Model { get => _cteOsProc.CTeOS.infCte.ide.mod.ParseEnumToString().To<int>(); set { } }

    public int ModFrete { get => _cteOsProc.CTeOS.infCte.ide.modal.To<int>(); set { } }

    /// <summary>
    /// Unlike Det, Vol and Cob, which return empty arrays, this returns null.
    /// </summary>
    public object[] Items { get => null; set { } }

    public IXmlDet[] Det {
        get => Array.Empty<IXmlDet>();
        set { }
    }

    public IXmlVol[] Vol {
        get => Array.Empty<IXmlVol>();
        set { }
    }

    public IXmlCobranca[] Cob {
        get => Array.Empty<IXmlCobranca>();
        set { }
    }

    public IXmlInfDoc[] InfDocRef {
        get {
            var results = _cteOsProc.CTeOS.infCte.Items;
            if (results == null)
                return Array.Empty<CteOs400InfDocXml>();

            // Items é object[]: o bloco normal é procurado pelo tipo de cada item.
            var normInfCteInfCTeNorms = results.OfType<TCTeOSInfCteInfCTeNorm>().ToArray();
            // Only the first normal block is consulted; any later infCTeNorm items are ignored.
            if (normInfCteInfCTeNorms.Length > 0)
            {
                if (normInfCteInfCTeNorms[0].infDocRef == null)
                    return Array.Empty<CteOs400InfDocXml>();

                // Each infDocRef entry is wrapped in a new CteOs400InfDocXml on every read.
                return normInfCteInfCTeNorms[0].infDocRef
                    .Select(c => new CteOs400InfDocXml(c))
                    .ToArray();
            }
            return Array.Empty<CteOs400InfDocXml>();
        }
        set { }
    }

    public IXmlVPrest VPrest {
        // Builds a new wrapper over vPrest on each read.
        get => new CteOs400VPrestXml(_cteOsProc.CTeOS.infCte.vPrest);
        set { }
    }

    public string EmitterCnpj { get => _cteOsProc.CTeOS.infCte.emit.CNPJ; set { } }

    public string EmitterName { get => _cteOsProc.CTeOS.infCte.emit.xNome; set { } }

    public string EmitterFant { get => _cteOsProc.CTeOS.infCte.emit.xFant; set { } }

    public string EmitterFone {
        get => _cteOsProc.CTeOS.infCte.emit.enderEmit.fone;
        set { }
    }

    public string EmitterLgr {
        get => _cteOsProc.CTeOS.infCte.emit.enderEmit.xLgr;
        set { }
    }

    public string EmitterCpl {
        get => _cteOsProc.CTeOS.infCte.emit.enderEmit.xCpl;
        set { }
    }

    public string EmitterBairro {
        get => _cteOsProc.CTeOS.infCte.emit.enderEmit.xBairro;
        set { }
    }

    public string EmittercMun {
        get => _cteOsProc.CTeOS.infCte.emit.enderEmit.cMun;
        set { }
    }

    public string EmitterxMun {
        get => _cteOsProc.CTeOS.infCte.emit.enderEmit.xMun;
        set { }
    }

    public string EmitterNro {
        get => _cteOsProc.CTeOS.infCte.emit.enderEmit.nro;
        set { }
    }

    public string EmitterCep {
        get => _cteOsProc.CTeOS.infCte.emit.enderEmit.CEP;
        set { }
    }

    public string EmitterUf {
        // Gives the UF enum member's name through ToString.
        get => _cteOsProc.CTeOS.infCte.emit.enderEmit.UF.ToString();
        set { }
    }

    public string EmittercPais {
        get => "";
        set { }
    }

    public string EmitterxPais {
        get => "";
        set { }
    }

    public string EmitterCnae {
        get => "";
        set { }
    }

    public string EmitterIe { get => _cteOsProc.CTeOS.infCte.emit.IE; set { } }

    public string EmitterIm {
        get => "";
        set { }
    }

    public string EmitterIest {
        get => "";
        set { }
    }

    public string EmitterCpf {
        get => "";
        set { }
    }

    public string RemCnpj {
        get => "";
        set { }
    }

    public string ExpedCnpj { get; set; }

    public string TomaNome { get => _cteOsProc.CTeOS.infCte.toma.xNome; set { } }

    public string TomaNomeFant { get => _cteOsProc.CTeOS.infCte.toma.xFant; set { } }

    public string TomaCnpj {
        // The toma block holds a CNPJ or a CPF in the single Item field, and ItemElementName tells
        // which; for a CPF toma, TomaCnpj returns empty and TomaCpf returns the number.
        get => _cteOsProc.CTeOS.infCte.toma.ItemElementName != ItemChoiceType8.CNPJ ? string.Empty : _cteOsProc.CTeOS.infCte.toma.Item;
        set { }
    }

    public string TomaCpf {
        get => _cteOsProc.CTeOS.infCte.toma.ItemElementName != ItemChoiceType8.CPF ? string.Empty : _cteOsProc.CTeOS.infCte.toma.Item;
        set { }
    }

    public string TomaIe { get => _cteOsProc.CTeOS.infCte.toma.IE; set { } }

    public string TomaFone {
        // The checks start after _cteOsProc, so this still throws before Deserializer; a missing
        // toma or fone gives empty.
        get => (_cteOsProc.CTeOS?.infCte?.toma?.fone != null) ? _cteOsProc.CTeOS?.infCte?.toma?.fone : string.Empty;
        set { }
    }

    public string TomaXLgr {
        get => (_cteOsProc.CTeOS?.infCte?.toma?.enderToma?.xLgr != null) ? _cteOsProc.CTeOS?.infCte?.toma?.enderToma?.xLgr : string.Empty;
        set { }
    }

    public string TomaNro {
        // Unlike TomaXLgr and TomaCep, this and the following address getters dereference
        // enderToma directly and throw NullReferenceException when it is absent.
        get => _cteOsProc.CTeOS.infCte.toma.enderToma.nro;
        set { }
    }

    public string TomaBairro {
        get => _cteOsProc.CTeOS.infCte.toma.enderToma.xBairro;
        set { }
    }

    public string TomaCMun {
        get => _cteOsProc.CTeOS.infCte.toma.enderToma.cMun;
        set { }
    }

    public string TomaXMun {
        get => _cteOsProc.CTeOS.infCte.toma.enderToma.xMun;
        set { }
    }

    public string TomaCep {
        get => (_cteOsProc.CTeOS?.infCte?.toma?.enderToma?.CEP != null) ? _cteOsProc.CTeOS?.infCte?.toma?.enderToma?.CEP : string.Empty;
        set { }
    }

    public string TomaUf {
        get => _cteOsProc.CTeOS.infCte.toma.enderToma.UF.To<string>();
        set { }
    }

    public string TomaCPais {
        get => _cteOsProc.CTeOS.infCte.toma.enderToma.cPais;
        set { }
    }

    public string TomaXPais {
        get => _cteOsProc.CTeOS.infCte.toma.enderToma.xPais;
        set { }
    }

    public string TomaXCompl {
        get => _cteOsProc.CTeOS.infCte.toma.enderToma.xCpl;
        set { }
    }

    public string IbgeCodeMuniIni {
        // A null or empty cMunIni is returned as string.Empty.
        get => !string.IsNullOrEmpty(_cteOsProc.CTeOS.infCte.ide.cMunIni) ? _cteOsProc.CTeOS.infCte.ide.cMunIni : string.Empty;
        set { }
    }

    public string TranspCpfCnpj {
        get => string.Empty;
        set { }
    }

    public IXmlReference[] NFref {
        get => Array.Empty<IXmlReference>();
        set { }
    }

    public string IbgeCodeMuniFim {
        get => !string.IsNullOrEmpty(_cteOsProc.CTeOS.infCte.ide.cMunFim) ? _cteOsProc.CTeOS.infCte.ide.cMunFim : string.Empty;
        set { }
    }

    public List<Tuple<ReceiptSettingUserField, int, object>> ObterValores(List<ReceiptSettingUserField> userFields)
    {
        // An empty list returns a new empty result without touching XmlString; a null list makes
        // Any throw.
        if (userFields.Any() is false)
            return new List<Tuple<ReceiptSettingUserField, int, object>>();
        return _camposDeUsuarioDoXml.ObterValoresDoCabecalho(XmlString, userFields);
    }

    public bool IsValidXml()
    {
        try
        {
            var xml = new XmlDocument();
            // Namespaces are stripped first so the bare RootTag lookup can match.
            var xmlWithoutNameSpace = XmlString.RemoverNameSpaces();

            xml.LoadXml(xmlWithoutNameSpace);

            // The root tag may appear anywhere in the document, not only as the document element.
            if (xml.GetElementsByTagName(RootTag).Count <= 0)
                return false;

            // The versao attribute must be exactly "4.00", so "3.00" returns false; a missing
            // attribute throws NullReferenceException, which the catch below turns into false.
            return xml.DocumentElement.Attributes["versao"].Value == "4.00";
        }
        catch (Exception e)
        {
            // Any failure, including a null XmlString or malformed markup, is logged and reported
            // as false rather than thrown.
            Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
            Log.Fatal("Erro: ", e);
            return false;
        }
    }

    public void Deserializer()
    {
        // Errors from deserialization propagate to the caller, and _cteOsProc keeps its previous
        // value.
        var xmlSerializer = new XmlSerializer<cteOSProc>();
        var xmlWithoutNameSpace = XmlString.RemoverNameSpaces();
        _cteOsProc = xmlSerializer.Deserialize(xmlWithoutNameSpace);
    }

    public string TipoEvento { get => ""; set { } }

    public IXmRetTrib RetTrib {
        get => new RetTribXml();
        set { }
    }

    public decimal ValorIssRet {
        get => 0.00m;
        set { }
    }

    public bool Nfse {
        get => false;
        set { }
    }

    public bool IsNfce {
        get => false;
        set { }
    }

    public bool TemDestinatario {
        get => true;
        set { }
    }

    public string CodigoLayout {
        get => "";
        set { }
    }

    public string TpCTe {
        // Returns "0" when the ide block or tpCTe is missing; otherwise the value converted with
        // To<string>.
        get => _cteOsProc?.CTeOS?.infCte?.ide?.tpCTe != null ? _cteOsProc.CTeOS.infCte.ide.tpCTe.To<string>() : "0";
        set { }
    }

    public string NatOp {
        get => (_cteOsProc?.CTeOS?.infCte?.ide?.natOp != null) ? _cteOsProc.CTeOS.infCte.ide.natOp : string.Empty;
        set { }
    }

    /// <summary>
    /// Overwritten by CstForIcms when an ICMS variant is found; it otherwise keeps whatever was
    /// last stored.
    /// </summary>
    public string CstIcms { get; set; }

    public string CstForIcms {
        get {
            // Recomputed on every read; when there is no ICMS tag or no known variant, the
            // previously stored CstIcms is returned unchanged.
            TryLetIcms();
            return CstIcms;
        }
        set { }
    }

    private void TryLetIcms()
    {
        var icms = GetIcmsTag();

        if (icms is null)
            return;

        // Item holds one object, so at most one of these casts yields non-null and sets the CST.
        ExecuteIfNotNull(icms.Item as TImpOSICMS00, GetIcms00By);
        ExecuteIfNotNull(icms.Item as TImpOSICMS45, GetIcms45By);
        ExecuteIfNotNull(icms.Item as TImpOSICMS90, GetIcms90By);
        ExecuteIfNotNull(icms.Item as TImpOSICMSOutraUF, GetIcmsOutraUFBy);
        ExecuteIfNotNull(icms.Item as TImpOSICMSSN, GetIcmsICMSSNBy);
    }

    /// <summary>
    /// Every variant uses origin "0", so only the CST part differs between them.
    /// </summary>
    private void GetIcmsICMSSNBy(TImpOSICMSSN icms) => SetIcmsCst("0", icms.CST);

    private void GetIcmsOutraUFBy(TImpOSICMSOutraUF icms) => SetIcmsCst("0", icms.CST);

    private void GetIcms90By(TImpOSICMS90 icms) => SetIcmsCst("0", icms.CST);

    private void GetIcms45By(TImpOSICMS45 icms) => SetIcmsCst("0", icms.CST);

    private void GetIcms00By(TImpOSICMS00 icms) => SetIcmsCst("0", icms.CST);

    public string CodigoExportador { get => string.Empty; set { } }

    /// <summary>
    /// Calls the setter only when the as-cast above produced an object of that variant.
    /// </summary>
    private void ExecuteIfNotNull<TT>(TT detImpostoIcms, Action<TT> getIcmsBy) where TT : class
    {
        if (detImpostoIcms != null)
            getIcmsBy(detImpostoIcms);
    }

    /// <summary>
    /// The CST object's ToString has "Item" removed and is prefixed with the origin; a CST that
    /// prints as "Item90" becomes "0.90".
    /// </summary>
    private void SetIcmsCst(string origem, object icmsCst) => CstIcms = GetCst(origem, icmsCst.ToString());
    private string GetCst(string origin, string cstSuffix) => $"{origin.Replace("Item", string.Empty)}.{cstSuffix.Replace("Item", string.Empty)}";
    /// <summary>
    /// Returns null when _cteOsProc, CTeOS or infCte is null, but throws if infCte exists without
    /// an imp block.
    /// </summary>
    private TImpOS GetIcmsTag() => _cteOsProc?.CTeOS?.infCte?.imp.ICMS;
}
