/*
 * Adapts a CT-e OS 3.00 process document (root cteOSProc) to the shared IXml and IXmlCteOs shapes
 * the importer reads. The caller sets XmlString, can check it with IsValidXml, and then calls
 * Deserializer, which fills _cteOsProc. Most getters then read that object graph directly, so
 * reading them before Deserializer throws NullReferenceException. Setters are mostly no-ops, and
 * fields this document type lacks return empty strings, zero, false or empty arrays. The ICMS CST
 * is worked out on each read of CstForIcms and stored in CstIcms, while user-field values come
 * from the raw XmlString.
 */
using CTe_v300;
using InvoiceOne.DI.Processes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls.CTeOS300
{
    public class CteOs300Xml : IXmlCteOs, IXml
    {
        /// <summary>
        /// Null until Deserializer assigns it; every unguarded getter below dereferences it.
        /// </summary>
        private cteOSProc _cteOsProc;
        /// <summary>
        /// Shared by all instances; IsValidXml writes to it when parsing fails.
        /// </summary>
        public static readonly ILog Log = LogFactory.GetLog("CteOs300Xml");
        /// <summary>
        /// Fixed at zero for this document type; the setter discards writes.
        /// </summary>
        public decimal VCargaAverb
        {
            get => 0;
            set { }
        }
        /// <summary>
        /// Extracts user-field values from the raw XML text rather than from the deserialized
        /// object.
        /// </summary>
        readonly CamposDeUsuarioDoXml _camposDeUsuarioDoXml = new CamposDeUsuarioDoXml();
        public CteOs300Xml() { }
        public XmlTypeEnum XmlType => XmlTypeEnum.CteOs300;
        public string RootTag => "cteOSProc";
        /// <summary>
        /// Must be set before IsValidXml, Deserializer or ObterValores, since each of them reads
        /// it.
        /// </summary>
        public string XmlString { get; set; }
        public string ChNFe
        {
            // The key comes from the authorization protocol (protCTe), not from the CTeOS body.
            get => _cteOsProc.protCTe.infProt.chCTe;
            set { }
        }
        public DateTime DhRecbto
        {
            get => _cteOsProc.protCTe.infProt.dhRecbto.To<DateTime>();
            set { }
        }
        public DateTime DhEmi
        {
            // Keeps only the first ten characters, the date part of the timestamp, so the time and
            // offset are dropped; a dhEmi shorter than ten characters throws
            // ArgumentOutOfRangeException.
            get => _cteOsProc.CTeOS.infCte.ide.dhEmi.Substring(0, 10).To<DateTime>();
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
        public string TpAmb
        {
            get
            {
                // Only TAmb.Item1 yields "1"; every other enum value yields "2".
                if (_cteOsProc.CTeOS.infCte.ide.tpAmb != TAmb.Item1)
                    return "2";
                return "1";
            }
            set { }
        }
        public string Stat
        {
            get => _cteOsProc.protCTe.infProt.cStat;
            set { }
        }
        public string Cfop
        {
            get => _cteOsProc.CTeOS.infCte.ide.CFOP;
            set { }
        }
        /// <summary>
        /// A real auto-property, unlike most members here: assigned values are kept.
        /// </summary>
        public string Prot { get; set; }
        public string DestCnpj
        {
            get => string.Empty;
            set { }
        }
        public string DestIe
        {
            // The tomador's IE stands in for the recipient's IE, while the other Dest* members
            // stay empty.
            get => _cteOsProc.CTeOS.infCte.toma.IE;
            set { }
        }
        public string DestName
        {
            get => string.Empty;
            set { }
        }
        public string DestFone
        {
            get => string.Empty;
            set { }
        }
        public string DestLgr
        {
            get => string.Empty;
            set { }
        }
        public string DestCpl
        {
            get => string.Empty;
            set { }
        }
        public string DestBairro
        {
            get => string.Empty;
            set { }
        }
        public string DestcMun
        {
            get => string.Empty;
            set { }
        }
        public string DestxMun
        {
            get => string.Empty;
            set { }
        }
        public string DestNro
        {
            get => string.Empty;
            set { }
        }
        public string DestCep
        {
            get => string.Empty;
            set { }
        }
        public string DestUf
        {
            get => string.Empty;
            set { }
        }
        public bool DestPaisSpecified
        {
            get => false;
            set { }
        }
        public string DestcPais
        {
            get => string.Empty;
            set { }
        }
        public string DestxPais
        {
            get => string.Empty;
            set { }
        }
        public string DestEmail
        {
            get => string.Empty;
            set { }
        }
        public string DestCpf
        {
            get => string.Empty;
            set { }
        }
        public string Nf
        {
            get => _cteOsProc.CTeOS.infCte.ide.nCT;
            set { }
        }
        public string InfCpl
        {
            get
            {
                // Returns xObs when compl is present; xObs itself can still be null.
                if (_cteOsProc.CTeOS.infCte.compl != null)
                {
                    return _cteOsProc.CTeOS.infCte.compl.xObs;
                }
                return string.Empty;
            }
            set { }
        }
        public decimal TotalNf
        {
            // The total service value comes from vTPrest as text and is parsed with
            // ParseDecimalXml.
            get => _cteOsProc.CTeOS.infCte.vPrest.vTPrest.ParseDecimalXml();
            set { }
        }

        public string InfAdFisco
        {
            // Null-conditional access, so a missing imp block, or no deserialized document at all,
            // gives an empty string instead of throwing.
            get => _cteOsProc?.CTeOS?.infCte?.imp?.infAdFisco ?? string.Empty;
            set { }
        }

        public List<(string, string)> ObsCont
        {
            // A new empty list on every read, so items added by a caller are lost.
            get => new List<(string xCampo, string xTexto)>();
            set { }
        }

        public int Serial
        {
            // Parses the same nCT text that Nf returns; a non-numeric value fails inside To<int>.
            get => _cteOsProc.CTeOS.infCte.ide.nCT.To<int>();
            set { }
        }
        public string SeriesStr
        {
            get => _cteOsProc.CTeOS.infCte.ide.serie;
            set { }
        }
        public int Model
        {
            // The mod enum is turned into its text form first and then converted to int.
            get => _cteOsProc.CTeOS.infCte.ide.mod.ParseEnumToString().To<int>();
            set { }
        }

        public int ModFrete
        {
            get => _cteOsProc.CTeOS.infCte.ide.modal.To<int>();
            set { }
        }

        public object[] Items
        {
            // Returns null rather than an empty array, so callers must check for null.
            get => null;
            set { }
        }

        public IXmlDet[] Det
        {
            // A fresh empty array on each read; this document type carries no item details.
            get => new IXmlDet[0];
            set { }
        }

        public IXmlVol[] Vol
        {
            get => new IXmlVol[0];
            set { }
        }

        public IXmlCobranca[] Cob
        {
            get => new IXmlCobranca[0];
            set { }
        }

        public IXmlInfDoc[] InfDocRef
        {
            get
            {
                // infCte.Item is a choice element, and only the normal variant carries infDocRef.
                // Any other variant, or a missing list, gives an empty array.
                var normalCte = _cteOsProc.CTeOS.infCte.Item as TCTeOSInfCteInfCTeNorm;
                if (normalCte == null || normalCte.infDocRef == null) return new CteOs300InfDocXml[0];
                // Each referenced document is wrapped in a CteOs300InfDocXml and exposed through
                // the IXmlInfDoc interface.
                return normalCte.infDocRef.Select(c => new CteOs300InfDocXml(c)).ToArray<IXmlInfDoc>();
            }
            set { }
        }

        public IXmlVPrest VPrest
        {
            // Builds a new wrapper around the vPrest node on every read.
            get => new CteOs300VPrestXml(_cteOsProc.CTeOS.infCte.vPrest);
            set { }
        }

        public string EmitterCnpj
        {
            get => _cteOsProc.CTeOS.infCte.emit.CNPJ;
            set { }
        }
        public string EmitterName
        {
            get => _cteOsProc.CTeOS.infCte.emit.xNome;
            set { }
        }
        public string EmitterFant
        {
            get => _cteOsProc.CTeOS.infCte.emit.xFant;
            set { }
        }
        public string EmitterFone
        {
            get => _cteOsProc.CTeOS.infCte.emit.enderEmit.fone;
            set { }
        }
        public string EmitterLgr
        {
            get => _cteOsProc.CTeOS.infCte.emit.enderEmit.xLgr;
            set { }
        }
        public string EmitterCpl
        {
            get => _cteOsProc.CTeOS.infCte.emit.enderEmit.xCpl;
            set { }
        }
        public string EmitterBairro
        {
            get => _cteOsProc.CTeOS.infCte.emit.enderEmit.xBairro;
            set { }
        }
        public string EmittercMun
        {
            get => _cteOsProc.CTeOS.infCte.emit.enderEmit.cMun;
            set { }
        }
        public string EmitterxMun
        {
            get => _cteOsProc.CTeOS.infCte.emit.enderEmit.xMun;
            set { }
        }
        public string EmitterNro
        {
            get => _cteOsProc.CTeOS.infCte.emit.enderEmit.nro;
            set { }
        }
        public string EmitterCep
        {
            get => _cteOsProc.CTeOS.infCte.emit.enderEmit.CEP;
            set { }
        }
        public string EmitterUf
        {
            // ToString on the UF enum gives the member name.
            get => _cteOsProc.CTeOS.infCte.emit.enderEmit.UF.ToString();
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
        public string EmitterIe
        {
            get => _cteOsProc.CTeOS.infCte.emit.IE;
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
        public string EmitterCpf
        {
            get => string.Empty;
            set { }
        }
        public string RemCnpj
        {
            get => string.Empty;
            set { }
        }
        /// <summary>
        /// A plain auto-property; nothing in this class fills it.
        /// </summary>
        public string ExpedCnpj { get; set; }
        public string TomaNome
        {
            get => _cteOsProc.CTeOS.infCte.toma.xNome;
            set { }

        }

        public string TomaNomeFant
        {
            get => _cteOsProc.CTeOS.infCte.toma.xFant;
            set { }
        }

        public string TomaCnpj
        {
            get
            {
                // toma.Item holds either a CNPJ or a CPF, and ItemElementName says which. TomaCnpj
                // and TomaCpf therefore never both return a value.
                if (_cteOsProc.CTeOS.infCte.toma.ItemElementName != ItemChoiceType3.CNPJ)
                {
                    return string.Empty;
                }
                return _cteOsProc.CTeOS.infCte.toma.Item;
            }
            set { }
        }

        public string TomaCpf
        {
            get
            {
                if (_cteOsProc.CTeOS.infCte.toma.ItemElementName != ItemChoiceType3.CPF)
                {
                    return string.Empty;
                }
                return _cteOsProc.CTeOS.infCte.toma.Item;
            }
            set { }
        }

        public string TomaIe
        {
            get => _cteOsProc.CTeOS.infCte.toma.IE;
            set { }
        }

        public string TomaFone
        {
            get
            {
                // A null phone becomes an empty string. _cteOsProc itself is dereferenced without
                // a null check, so it must already be deserialized.
                if (_cteOsProc.CTeOS?.infCte?.toma?.fone != null)
                {
                    return _cteOsProc.CTeOS?.infCte?.toma?.fone;
                }
                return string.Empty;
            }
            set { }
        }

        public string TomaXLgr
        {
            get
            {
                if (_cteOsProc.CTeOS?.infCte?.toma?.enderToma?.xLgr != null)
                {
                    return _cteOsProc.CTeOS?.infCte?.toma?.enderToma?.xLgr;
                }
                return string.Empty;
            }
            set { }
        }

        public string TomaNro
        {
            // Unlike TomaXLgr and TomaCep, this has no guard, so a document without enderToma
            // throws here.
            get => _cteOsProc.CTeOS.infCte.toma.enderToma.nro;
            set { }
        }

        public string TomaBairro
        {
            get => _cteOsProc.CTeOS.infCte.toma.enderToma.xBairro;
            set { }
        }

        public string TomaCMun
        {
            get => _cteOsProc.CTeOS.infCte.toma.enderToma.cMun;
            set { }
        }

        public string TomaXMun
        {
            get => _cteOsProc.CTeOS.infCte.toma.enderToma.xMun;
            set { }
        }
        public string TomaCep
        {
            get
            {
                if (_cteOsProc.CTeOS?.infCte?.toma?.enderToma?.CEP != null)
                {
                    return _cteOsProc.CTeOS?.infCte?.toma?.enderToma?.CEP;
                }
                return string.Empty;
            }
            set { }
        }

        public string TomaUf
        {
            // Converted with To<string>, whereas EmitterUf uses ToString on its enum.
            get => _cteOsProc.CTeOS.infCte.toma.enderToma.UF.To<string>();
            set { }
        }

        public string TomaCPais
        {
            get => _cteOsProc.CTeOS.infCte.toma.enderToma.cPais;
            set { }
        }

        public string TomaXPais
        {
            get => _cteOsProc.CTeOS.infCte.toma.enderToma.xPais;
            set { }
        }

        public string TomaXCompl
        {
            get => _cteOsProc.CTeOS.infCte.toma.enderToma.xCpl;
            set { }
        }

        public string IbgeCodeMuniIni
        {
            get
            {
                // Turns a null municipality code into an empty string; a non-empty code passes
                // through unchanged.
                if (!string.IsNullOrEmpty(_cteOsProc.CTeOS.infCte.ide.cMunIni))
                {
                    return _cteOsProc.CTeOS.infCte.ide.cMunIni;
                }
                return string.Empty;
            }
            set { }
        }
        public string TranspCpfCnpj
        {
            get => string.Empty;
            set { }
        }
        public IXmlReference[] NFref
        {
            get => new IXmlReference[0];
            set { }
        }
        public string IbgeCodeMuniFim
        {
            get
            {
                if (!string.IsNullOrEmpty(_cteOsProc.CTeOS.infCte.ide.cMunFim))
                {
                    return _cteOsProc.CTeOS.infCte.ide.cMunFim;
                }
                return string.Empty;
            }
            set { }
        }

        public List<Tuple<ReceiptSettingUserField, int, object>> ObterValores(List<ReceiptSettingUserField> userFields)
        {
            // An empty field list returns an empty result at once; a null list throws from Any.
            if (!userFields.Any()) return new List<Tuple<ReceiptSettingUserField, int, object>>();

            // Reads header values from the raw XmlString, so this works without calling
            // Deserializer first.
            return _camposDeUsuarioDoXml.ObterValoresDoCabecalho(XmlString, userFields);
        }

        public bool IsValidXml()
        {
            try
            {
                var doc = new XmlDocument();
                // Namespaces are stripped so the plain tag name in RootTag matches elements that
                // were namespaced in the source.
                var xml = XmlString.RemoverNameSpaces();
                doc.LoadXml(xml);
                var xmlNodes = doc.GetElementsByTagName(RootTag);

                // The root tag may appear anywhere in the document, but the version is read from
                // the document element itself.
                if (xmlNodes.Count <= 0) return false;

                // Only the exact text "3.00" is accepted. A missing versao attribute throws
                // NullReferenceException, which the catch below turns into false.
                return doc.DocumentElement.Attributes["versao"].Value == "3.00";
            }
            catch (Exception e)
            {
                // Any failure, such as malformed XML, a null XmlString or a missing attribute, is
                // logged and reported as invalid instead of being rethrown.
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal("Erro: ", e);
                return false;
            }
        }

        public void Deserializer()
        {
            // Namespaces are stripped as in IsValidXml so the serializer can map element names
            // onto the CTe_v300 classes.
            var xmlSerializer = new XmlSerializer<cteOSProc>();
            var xml = XmlString.RemoverNameSpaces();
            _cteOsProc = xmlSerializer.Deserialize(xml);
        }
        public string TipoEvento
        {
            get => string.Empty;
            set { }
        }

        public IXmRetTrib RetTrib
        {
            // A new, unfilled RetTribXml on every read.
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
            // Always reports a recipient, even though the Dest* address fields are empty.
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
            get
            {
                // Uses the text of the tpCTe enum when the chain resolves to non-empty text;
                // otherwise it falls back to "0".
                if (!string.IsNullOrEmpty(_cteOsProc?.CTeOS?.infCte?.ide?.tpCTe.ParseEnumToString())) return _cteOsProc.CTeOS.infCte.ide.tpCTe.ParseEnumToString();
                return "0";
            }
            set { }
        }

        public string NatOp
        {
            get
            {
                // A null natOp or a missing parent node gives an empty string.
                if (_cteOsProc?.CTeOS?.infCte?.ide?.natOp != null)
                {
                    return _cteOsProc.CTeOS.infCte.ide.natOp;
                }
                return string.Empty;
            }
            set { }
        }

        /// <summary>
        /// Filled by TryLetIcms. When the document has no ICMS tag, it keeps whatever was last
        /// assigned, which is null by default.
        /// </summary>
        public string CstIcms { get; set; }

        public string CstForIcms
        {
            get
            {
                // Recomputed on every read, so it always reflects the current _cteOsProc.
                TryLetIcms();
                return CstIcms;
            }
            set { }
        }

        private void TryLetIcms()
        {
            var impostoIcms = GetIcmsTag();

            // Without an ICMS block, CstIcms is left untouched.
            if (impostoIcms == null) return;

            // The ICMS Item is a choice of one concrete type, so the as-casts let only the
            // matching handler run; each handler writes CstIcms.
            ExecuteIfNotNull((impostoIcms.Item as TImpOSICMS00), GetIcms00By);
            ExecuteIfNotNull((impostoIcms.Item as TImpOSICMS45), GetIcms45By);
            ExecuteIfNotNull((impostoIcms.Item as TImpOSICMS90), GetIcms90By);
            ExecuteIfNotNull((impostoIcms.Item as TImpOSICMSOutraUF), GetIcmsOutraUFBy);
            ExecuteIfNotNull((impostoIcms.Item as TImpOSICMSSN), GetIcmsICMSSNBy);
        }

        private void GetIcmsICMSSNBy(TImpOSICMSSN icms)
        {
            // The origin is fixed at "0" for every ICMS variant; only the CST part comes from the
            // document.
            SetIcmsCst("0", icms.CST);
        }

        private void GetIcmsOutraUFBy(TImpOSICMSOutraUF icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        private void GetIcms90By(TImpOSICMS90 icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        private void GetIcms45By(TImpOSICMS45 icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        private void GetIcms00By(TImpOSICMS00 icms)
        {
            SetIcmsCst("0", icms.CST);
        }

        public string CodigoExportador
        {
            get => string.Empty;
            set { }
        }

        /// <summary>
        /// Runs the action only when the cast above produced a non-null instance.
        /// </summary>
        private void ExecuteIfNotNull<TT>(TT detImpostoIcms, Action<TT> getIcmsBy) where TT: class
        {
            if (detImpostoIcms != null) getIcmsBy(detImpostoIcms);
        }

        private void SetIcmsCst(string origem, object icmsCst)
        {
            // ToString on the CST enum gives the member name, which GetCst then cleans.
            CstIcms = GetCst(origem, icmsCst.ToString());
        }

        private string GetCst(string origin, string cstSuffix)
        {
            // Removes "Item" from both parts and joins them with a dot. A CST member named Item45
            // with origin "0" gives "0.45".
            return $"{origin.Replace("Item", string.Empty)}.{cstSuffix.Replace("Item", string.Empty)}";
        }

        CTe_v300.TImpOS GetIcmsTag()
        {
            // The chain short-circuits to null when a parent is null, but imp is accessed without
            // ?., so a missing imp throws NullReferenceException.
            return _cteOsProc?.CTeOS?.infCte?.imp.ICMS;
        }
    }
}
