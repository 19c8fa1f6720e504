/*
 * Exposes a processed NF-e 3.10 document (nfeProc) through the IXml interface used by the
 * importers. XmlString holds the raw text. IsValidXml checks that text without deserializing it,
 * and Deserializer parses it into _nfeProc. Almost every property then reads from _nfeProc on each
 * get, so those getters throw until Deserializer has run. Setters are empty except on XmlString,
 * ExpedCnpj and RemCnpj, and members with no source in _nfeProc return fixed empty, zero or false
 * values. RetTribXml wraps the optional withheld-tax totals with zero defaults.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Xml.Serialization;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls
{
    public class Nfe310Xml : IXml
    {
        /// <summary>
        /// Deserialized root: null until Deserializer runs, and replaced as a whole on each call.
        /// </summary>
        private Nfe310.TNfeProc _nfeProc;
        public decimal VCargaAverb { get => 0; set { } }
        /// <summary>
        /// Reads user-defined header fields from the raw XmlString, not from _nfeProc; only
        /// ObterValores uses it.
        /// </summary>
        private readonly CamposDeUsuarioDoXml camposDeUsuarioDoXml = new CamposDeUsuarioDoXml();

        public Nfe310Xml()
        {
            
        }
        
        public XmlTypeEnum XmlType => XmlTypeEnum.Nfe310;
        public string XmlString { get; set; }
        public string RootTag => "nfeProc";
        public string CodigoExportador { get => string.Empty; set { } }
        public string ChNFe { get => _nfeProc.protNFe.infProt.chNFe; set { } }
        /// <summary>
        /// The receipt timestamp text goes through MaxLength(25) before conversion to DateTime; a
        /// missing protNFe or infProt throws here.
        /// </summary>
        public DateTime DhRecbto { get => _nfeProc.protNFe.infProt.dhRecbto.MaxLength(25).To<DateTime>(); set { } }
        public string indFinal { get => string.Empty; set { } }
        public string DestIndIe { get => string.Empty; set { } }
        public DateTime DhEmi { get => _nfeProc.NFe.infNFe.ide.dhEmi.To<DateTime>(); set { } }
        public string TpAmb { get => _nfeProc.NFe.infNFe.ide.tpAmb.ParseEnumToString(); set { } }

        public string Stat { get => _nfeProc.protNFe.infProt.cStat; set { } }
        /// <summary>
        /// Only the first item's CFOP is read, so the whole note reports the CFOP of det[0].
        /// </summary>
        public string Cfop { get => _nfeProc.NFe.infNFe.det[0].prod.CFOP.ToString(); set { } }
        public string Prot { get => _nfeProc.protNFe.infProt.nProt; set { } }

        /// <summary>
        /// dest.Item holds either a CNPJ or a CPF, and ItemElementName tells which. This getter
        /// returns Item only when the element was CNPJ and otherwise returns an empty string;
        /// DestCpf makes the mirror check.
        /// </summary>
        public string DestCnpj
        {
            get
            {
                if (_nfeProc.NFe.infNFe.dest.ItemElementName != Nfe310.ItemChoiceType3.CNPJ)
                {
                    return string.Empty;
                }               
                return _nfeProc.NFe.infNFe.dest.Item;
            }
            set { }
        }

        public string DestIe { get => _nfeProc.NFe.infNFe.dest.IE; set { } }
        public string DestName { get => _nfeProc.NFe.infNFe.dest.xNome; set { } }
        public string DestFone { get => _nfeProc.NFe.infNFe.dest.enderDest.fone; set { } }
        public string DestLgr { get => _nfeProc.NFe.infNFe.dest.enderDest.xLgr; set { } }
        public string DestCpl { get => _nfeProc.NFe.infNFe.dest.enderDest.xCpl; set { } }
        public string DestBairro { get => _nfeProc.NFe.infNFe.dest.enderDest.xBairro; set { } }
        public string DestcMun { get => _nfeProc.NFe.infNFe.dest.enderDest.cMun; set { } }
        public string DestxMun { get => _nfeProc.NFe.infNFe.dest.enderDest.xMun; set { } }
        public string DestNro { get => _nfeProc.NFe.infNFe.dest.enderDest.nro; set { } }
        public string DestCep { get => _nfeProc.NFe.infNFe.dest.enderDest.CEP; set { } }
        public string DestUf { get => _nfeProc.NFe.infNFe.dest.enderDest.UF.ToString(); set { } }
        public bool DestPaisSpecified { get => _nfeProc.NFe.infNFe.dest.enderDest.cPaisSpecified; set { } }
        public string DestcPais { get => _nfeProc.NFe.infNFe.dest.enderDest.cPais.ParseEnumToString(); set { } }
        public IXmlReference[] NFref { get => new IXmlReference[]{}; set { } }
        public string DestxPais { get => _nfeProc.NFe.infNFe.dest.enderDest.xPais; set { } }
        public string DestEmail { get => _nfeProc.NFe.infNFe.dest.email; set { } }

        public string DestCpf
        {
            get
            {
                if (_nfeProc.NFe.infNFe.dest.ItemElementName != Nfe310.ItemChoiceType3.CPF)
                {
                    return string.Empty;
                }

                return _nfeProc.NFe.infNFe.dest.Item;
            }
            set { }
        }

        public string Nf { get => _nfeProc.NFe.infNFe.ide.nNF; set { } }
        /// <summary>
        /// When infAdic is absent, the field is read from a freshly created infAdic instead of
        /// dereferencing null; InfAdFisco does the same.
        /// </summary>
        public string InfCpl { get => (_nfeProc.NFe.infNFe.infAdic ?? new Nfe310.TNFeInfNFeInfAdic()).infCpl; set { } }
        public decimal TotalNf { get => _nfeProc.NFe.infNFe.total.ICMSTot.vNF.ParseDecimalXml(); set { } }
        public string InfAdFisco { get => (_nfeProc.NFe.infNFe.infAdic ?? new Nfe310.TNFeInfNFeInfAdic()).infAdFisco; set { } }
        public List<(string, string)> ObsCont { get => new List<(string, string)>(); set { } }
        /// <summary>
        /// Same nNF text as Nf, converted to int.
        /// </summary>
        public int Serial { get => _nfeProc.NFe.infNFe.ide.nNF.To<int>(); set { } }
        public string SeriesStr { get => _nfeProc.NFe.infNFe.ide.serie; set { } }
        /// <summary>
        /// mod is an enum; its string form is converted to int.
        /// </summary>
        public int Model { get => _nfeProc.NFe.infNFe.ide.mod.ParseEnumToString().To<int>(); set { } }
        public int ModFrete { get => _nfeProc.NFe.infNFe.transp.modFrete.ParseEnumToString().To<int>(); set { } }
        /// <summary>
        /// Hands back the transport group's Items array as it is; a missing transp throws here.
        /// </summary>
        public object[] Items { get => _nfeProc.NFe.infNFe.transp.Items; set { } }

        /// <summary>
        /// Same choice pattern as DestCnpj, applied to the emitter: Item is returned only when it
        /// was serialized as CNPJ, and EmitterCpf covers the CPF case.
        /// </summary>
        public string EmitterCnpj
        {
            get
            {
                if (_nfeProc.NFe.infNFe.emit.ItemElementName != Nfe310.ItemChoiceType2.CNPJ)
                {
                    return string.Empty;
                }               
                return _nfeProc.NFe.infNFe.emit.Item;
            }
            set { }
        }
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

        public string EmitterCpf
        {
            get
            {
                if (_nfeProc.NFe.infNFe.emit.ItemElementName != Nfe310.ItemChoiceType2.CPF)
                {
                    return string.Empty;
                }               
                return _nfeProc.NFe.infNFe.emit.Item;
            }
            set { }
        }

        /// <summary>
        /// Unlike the other properties, these two are real storage. Nothing in this class sets
        /// them, so they hold whatever a caller assigned, or null by default.
        /// </summary>
        public string ExpedCnpj { get; set; }
        public string RemCnpj { get; set; }
        /// <summary>
        /// Builds a new wrapper array on every get, one Nfe310DetXml per det in document order, so
        /// repeated reads allocate again and return distinct objects.
        /// </summary>
        public IXmlDet[] Det { get => _nfeProc.NFe.infNFe.det.Select(c => new Nfe310DetXml(c)).ToArray(); set { } }
        /// <summary>
        /// A null transp or a null vol gives an empty array; otherwise there is one Nfe310VolXml
        /// per vol.
        /// </summary>
        public IXmlVol[] Vol { get => _nfeProc.NFe.infNFe.transp != null && _nfeProc.NFe.infNFe.transp.vol != null ? _nfeProc.NFe.infNFe.transp.vol.Select(c => new Nfe310VolXml(c)).ToArray() : new IXmlVol[0] ; set { } }
        public IXmlCobranca[] Cob
        {
            get
            {
                // vLiq from the invoice (fat) is shared by every duplicata wrapper. It becomes an
                // empty string when cobr, fat or vLiq is missing, or when vLiq is empty.
                var vLiq = _nfeProc.NFe.infNFe.cobr?.fat != null && !string.IsNullOrEmpty(_nfeProc.NFe.infNFe.cobr.fat.vLiq) ? _nfeProc.NFe.infNFe.cobr.fat.vLiq : string.Empty;
                // No cobr or no dup yields an empty array. For example, two dup entries with
                // fat.vLiq "150.00" give two Nfe310CobXml, each built with "150.00".
                return _nfeProc.NFe.infNFe.cobr != null && _nfeProc.NFe.infNFe.cobr.dup != null ? _nfeProc.NFe.infNFe.cobr.dup.Select(c => new Nfe310CobXml(c, vLiq)).ToArray() : new IXmlCobranca[0];
            }
            set { }
        }
        /// <summary>
        /// Always empty: the array is typed with the CT-e class but has no elements, so callers see
        /// no referenced documents.
        /// </summary>
        public IXmlInfDoc[] InfDocRef { get => new Cte104InfDocXml[0]; set { } }

        /// <summary>
        /// Returns a new default CT-e service-value object on every read; nothing in it is filled
        /// from _nfeProc.
        /// </summary>
        public IXmlVPrest VPrest { get => new Cte104VPrestXml(); set { } }

        public string TranspCpfCnpj
        {
            get
            {
                // transporta.Item is returned whatever its choice element, so the value may be a
                // CPF or a CNPJ. When there is no carrier, the result is an empty string.
                if (_nfeProc.NFe.infNFe.transp?.transporta != null)
                {
                    return _nfeProc.NFe.infNFe.transp.transporta.Item;
                }
                return string.Empty;
            }
            set { }
        }

        /// <summary>
        /// Returns true only for a well-formed document that contains an nfeProc element and whose
        /// root has versao exactly "3.10". It never touches _nfeProc, so it can run before
        /// Deserializer.
        /// </summary>
        public bool IsValidXml()
        {
            try
            {
                var xmlDocument = new System.Xml.XmlDocument();
                var xmlTratado = XmlString.RemoverNameSpaces();
                xmlDocument.LoadXml(xmlTratado);

                var nFeProc = xmlDocument.GetElementsByTagName("nfeProc");

                if (nFeProc.Count == 0)
                {
                    return false;
                }

                // versao is read from the document root, not from the nfeProc node found above. A
                // root without versao throws, which ends in the catch and returns false.
                var versicao = xmlDocument.DocumentElement.Attributes["versao"].Value;

                var protNfe = xmlDocument.GetElementsByTagName("protNFe");

                // A second protNFe raises an exception that the catch below logs and turns into
                // false, so callers never see the exception.
                if (protNfe.Count > 1)
                {
                    throw new InvalidOperationException("A tag protNFe está duplicada no xml");
                }

                // This is a plain string comparison, so "4.00" and "3.1" both give false.
                return versicao == "3.10";
            }
            catch (Exception e)
            {
                // Any failure, such as malformed text, a missing versao or a duplicated protNFe,
                // is logged together with the full XML text and reported as false.
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal($"Erro: {e.Message}", e);
                return false;
            }
        }

        public List<Tuple<ReceiptSettingUserField, int, object>> ObterValores(List<ReceiptSettingUserField> userFields)
        {
            // With no user fields requested, returns an empty list without parsing XmlString.
            if (userFields.Any() == false) return new List<Tuple<ReceiptSettingUserField, int, object>>();
            return camposDeUsuarioDoXml.ObterValoresDoCabecalho(XmlString, userFields);
        }

        /// <summary>
        /// Must run after XmlString is set and before any getter that dereferences _nfeProc is
        /// read.
        /// </summary>
        public void Deserializer()
        {
            var nfeSerializer = new InvoiceOne.DI.Processes.XmlSerializer<Nfe310.TNfeProc>();
            // After namespaces are removed, the NF-e default namespace is put back on the root tag
            // so the text matches the serializer's types. The replacement only matches "<nfeProc "
            // followed by a space, meaning a tag that carries attributes; a bare "<nfeProc>" is
            // left without the namespace.
            var xml = XmlString.RemoverNameSpaces().Replace("<nfeProc ", "<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" ");
            _nfeProc = nfeSerializer.Deserialize(xml);
        }

        public static readonly TaxOne.Tipos.Log.ILog Log = TaxOne.Tipos.Log.LogFactory.GetLog<Nfe310Xml>();
        public string TipoEvento { get => string.Empty; set {} }
        /// <summary>
        /// Returns a RetTribXml in both cases. It wraps retTrib when total and retTrib exist;
        /// otherwise it is an empty one whose Informado is false and whose values are all 0.
        /// </summary>
        public IXmRetTrib RetTrib
        {
            get
            {
                if (_nfeProc.NFe.infNFe.total != null && _nfeProc.NFe.infNFe.total.retTrib != null)
                {
                    return new RetTribXml(_nfeProc.NFe.infNFe.total.retTrib);
                }
                return new RetTribXml();
            }
            set{}
        }
        public decimal ValorIssRet { get => 0; set { } }
        public bool Nfse { get => false; set { } }
        public bool IsNfce { get => false; set { } }

        public bool TemDestinatario { get => true; set { } }
        public string CodigoLayout { get => string.Empty; set { } }
        public string TpCTe { get => string.Empty; set { } }
        public string NatOp
        {
            get
            {
                // Unlike the other getters that read _nfeProc, this one uses null-conditionals
                // through the whole chain. It therefore returns an empty string instead of
                // throwing when _nfeProc, or any step of the chain, is null.
                if (_nfeProc?.NFe?.infNFe?.ide?.natOp != null)
                {
                    return _nfeProc.NFe.infNFe.ide.natOp;
                }
                return string.Empty;
            }
            set { }
        }
        public string CstForIcms { get => string.Empty; set { } }
    }

    /// <summary>
    /// Read-only view of the optional withheld-tax totals (retTrib). The parameterless constructor
    /// represents a group that was not informed.
    /// </summary>
    public class RetTribXml : IXmRetTrib
    {
        Nfe310.TNFeInfNFeTotalRetTrib _retTrib;
        public RetTribXml() => _retTrib = null;
        public RetTribXml(Nfe310.TNFeInfNFeTotalRetTrib retTrib) => _retTrib = retTrib;

        public bool Informado => _retTrib != null;
        /// <summary>
        /// Each value is 0 when the group or that field is absent; otherwise the field text is
        /// parsed with ParseDecimalXml. For example, a missing vRetPIS gives 0 even when other
        /// retTrib fields are present.
        /// </summary>
        public decimal vRetPIS { get => _retTrib != null && _retTrib.vRetPIS != null ? _retTrib.vRetPIS.ParseDecimalXml() : 0 ; set { } }
        public decimal vRetCOFINS { get => _retTrib != null && _retTrib.vRetCOFINS != null ? _retTrib.vRetCOFINS.ParseDecimalXml() : 0 ; set { } }
        public decimal vRetCSLL { get => _retTrib != null && _retTrib.vRetCSLL != null ? _retTrib.vRetCSLL.ParseDecimalXml() : 0 ; set { } }
        public decimal vBCIRRF { get => _retTrib != null && _retTrib.vBCIRRF != null ? _retTrib.vBCIRRF.ParseDecimalXml() : 0 ; set { } }
        public decimal vIRRF { get => _retTrib != null && _retTrib.vIRRF != null ? _retTrib.vIRRF.ParseDecimalXml() : 0 ; set { } }
        public decimal vBCRetPrev { get => _retTrib != null && _retTrib.vBCRetPrev != null ? _retTrib.vBCRetPrev.ParseDecimalXml() : 0 ; set { } }
        public decimal vRetPrev { get => _retTrib != null && _retTrib.vRetPrev != null ? _retTrib.vRetPrev.ParseDecimalXml() : 0 ; set { } }
    }
}
