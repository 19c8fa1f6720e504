/*
 * Reads a version 1.00 nf3eProc document into the IXml contract. A caller sets XmlString, checks
 * it with IsValidXml, then calls Deserializer, which strips namespaces, puts the nf3e default
 * namespace back on the root and fills _nfeProc. Getters then compute their values from _nfeProc
 * on every read. When the protNF3e part is absent they fall back: the key comes from the Id, the
 * receipt date from the emission date, the status is "100" and the protocol is empty. ObterValores
 * works from the raw XmlString through CamposDeUsuarioDoXml and does not need Deserializer.
 */
using InvoiceOne.DI.Processes;
using Nf3e100;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls.Nf3e100
{
    public class Nf3e100Xml : IXml
    {
        public static readonly ILog Log = LogFactory.GetLog<Nf3e100Xml>();

        /// <summary>
        /// Null until Deserializer runs; most getters dereference it directly, so they throw before
        /// deserialization.
        /// </summary>
        private nf3eProc _nfeProc;

        /// <summary>
        /// Used only by ObterValores to pull user-configured header fields out of the raw XML text.
        /// </summary>
        private readonly CamposDeUsuarioDoXml _camposDeUsuarioDoXml = new CamposDeUsuarioDoXml();
        /// <summary>
        /// Static, so one serializer instance is shared by all Nf3e100Xml objects.
        /// </summary>
        private static readonly XmlSerializer<nf3eProc> _xmlSerializer = new XmlSerializer<nf3eProc>();

        public decimal VCargaAverb { get => decimal.Zero; set => new NotImplementedException(); }

        public Nf3e100Xml() { }

        public XmlTypeEnum XmlType => XmlTypeEnum.Nf3e100;

        public string XmlString { get; set; }

        public string RootTag => "nf3eProc";

        public string ChNFe
        {
            // Without protNF3e the key is the Id with "NF3e" removed, for example Id "NF3e123"
            // gives "123"; Replace removes every occurrence, not only a leading one.
            get => _nfeProc.protNF3e == null ? _nfeProc.NF3e.infNF3e.Id.Replace("NF3e", "") : _nfeProc.protNF3e.infProt.chNF3e;
            set => new NotImplementedException();
        }

        public DateTime DhRecbto
        {
            // Falls back to the emission dhEmi when protNF3e is absent; both strings pass through
            // MaxLength(25) before conversion to DateTime.
            get => _nfeProc.protNF3e == null ? _nfeProc.NF3e.infNF3e.ide.dhEmi.MaxLength(25).To<DateTime>() : _nfeProc.protNF3e.infProt.dhRecbto.MaxLength(25).To<DateTime>();
            set => new NotImplementedException();
        }

        /// <summary>
        /// Keeps only the first 10 characters, so a value shaped yyyy-MM-ddTHH:mm:ss±hh:mm becomes
        /// yyyy-MM-dd; a string shorter than 10 characters makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public DateTime DhEmi { get => _nfeProc.NF3e.infNF3e.ide.dhEmi.Substring(0, 10).To<DateTime>(); set => new NotImplementedException(); }

        public string TpAmb
        {
            get
            {
                return _nfeProc.NF3e.infNF3e.ide.tpAmb.ParseEnumToString();
            }
            set => new NotImplementedException();
        }

        /// <summary>
        /// Returns the literal "100" when no protNF3e is present, otherwise the cStat of the
        /// protocol.
        /// </summary>
        public string Stat { get => _nfeProc.protNF3e == null ? "100" : _nfeProc.protNF3e.infProt.cStat; set => new NotImplementedException(); }

        public string Cfop
        {
            get
            {
                var cfop = string.Empty;
                // Walks every det of every NFdet group in document order and returns the first
                // non-empty CFOP of a TNF3eInfNF3eNFdetDetDetItem. For example, with a first det
                // of the Ant type and a second normal item whose CFOP is "X", the result is "X";
                // with no such item the result is empty.
                foreach (var nFdet in _nfeProc.NF3e.infNF3e.NFdet)
                {
                    foreach (var det in nFdet.det)
                    {
                        var detTeste = det.Item as TNF3eInfNF3eNFdetDetDetItem;
                        var detAnt = det.Item as TNF3eInfNF3eNFdetDetDetItemAnt;

                        if (detTeste != null && !string.IsNullOrEmpty(detTeste.prod.CFOP))
                        {
                            cfop = detTeste.prod.CFOP;
                            return cfop;
                        }
                        if(detAnt != null)
                        {
                            cfop = string.Empty;
                        }
                    }
                }
                return cfop;
            }
            set => new NotImplementedException();
        }

        public string Prot
        {
            // Empty when the document carries no protNF3e.
            get => _nfeProc.protNF3e == null ? string.Empty : _nfeProc.protNF3e.infProt.nProt;
            set => new NotImplementedException();
        }

        public string indFinal { get => string.Empty; set => new NotImplementedException(); }
        public string DestIndIe 
        {
            get
            {
                // A missing dest and an empty indIEDest both give an empty string.
                if (_nfeProc.NF3e.infNF3e.dest == null)
                    return string.Empty;

                if (!string.IsNullOrEmpty(_nfeProc?.NF3e?.infNF3e?.dest?.indIEDest))
                    return _nfeProc?.NF3e?.infNF3e?.dest?.indIEDest;

                return string.Empty;
            }
            set { } }

        public string DestCnpj
        {
            // dest.Item holds either a CNPJ or a CPF, told apart by ItemElementName; this returns
            // Item only when it is a CNPJ, and DestCpf below does the same for CPF.
            get => _nfeProc.NF3e.infNF3e.dest == null || _nfeProc.NF3e.infNF3e.dest.ItemElementName != ItemChoiceType.CNPJ 
                ? string.Empty 
                : _nfeProc.NF3e.infNF3e.dest.Item;
            set => new NotImplementedException();
        }

        public string DestIe { get => _nfeProc.NF3e.infNF3e.dest == null ? string.Empty : _nfeProc.NF3e.infNF3e.dest.IE; set => new NotImplementedException(); }

        public string DestName { get => _nfeProc.NF3e.infNF3e.dest == null ? string.Empty : _nfeProc.NF3e.infNF3e.dest.xNome; set => new NotImplementedException(); }

        public string DestFone
        {
            get
            {
                if (_nfeProc.NF3e.infNF3e.dest == null)
                    return string.Empty;

                var fone = _nfeProc?.NF3e?.infNF3e?.dest?.enderDest?.fone;
                return string.IsNullOrEmpty(fone) ? string.Empty : fone;
            }
            set => new NotImplementedException();
        }

        /// <summary>
        /// These address getters return empty when dest is missing, but when dest exists and
        /// enderDest or the field is absent the ?. chain yields null; DestFone and DestUf instead
        /// turn that case into an empty string.
        /// </summary>
        public string DestLgr { get => _nfeProc.NF3e.infNF3e.dest == null ? string.Empty : _nfeProc?.NF3e?.infNF3e?.dest?.enderDest?.xLgr; set => new NotImplementedException(); }

        public string DestCpl { get => _nfeProc.NF3e.infNF3e.dest == null ? string.Empty : _nfeProc?.NF3e?.infNF3e?.dest?.enderDest?.xCpl; set => new NotImplementedException(); }

        public string DestBairro { get => _nfeProc?.NF3e?.infNF3e?.dest == null ? string.Empty : _nfeProc?.NF3e?.infNF3e?.dest?.enderDest?.xBairro; set => new NotImplementedException(); }

        public string DestcMun { get => _nfeProc?.NF3e?.infNF3e?.dest == null ? string.Empty : _nfeProc?.NF3e?.infNF3e?.dest?.enderDest?.cMun; set => new NotImplementedException(); }

        public string DestxMun { get => _nfeProc?.NF3e?.infNF3e?.dest == null ? string.Empty : _nfeProc?.NF3e?.infNF3e?.dest?.enderDest?.xMun; set => new NotImplementedException(); }

        public string DestNro { get => _nfeProc?.NF3e?.infNF3e?.dest == null ? string.Empty : _nfeProc?.NF3e?.infNF3e?.dest?.enderDest?.nro; set => new NotImplementedException(); }

        public string DestCep { get => _nfeProc?.NF3e?.infNF3e?.dest == null ? string.Empty : _nfeProc?.NF3e?.infNF3e?.dest?.enderDest?.CEP; set => new NotImplementedException(); }

        public string DestUf
        {
            get
            {
                if (_nfeProc.NF3e.infNF3e.dest == null)
                    return string.Empty;

                // If enderDest is null the ?. chain skips ToString and uf is null, which the next
                // line turns into an empty string.
                var uf = _nfeProc.NF3e.infNF3e.dest?.enderDest?.UF.ToString();
                return string.IsNullOrEmpty(uf) ? string.Empty : uf;
            }
            set => new NotImplementedException();
        }

        public bool DestPaisSpecified { get => false; set => new NotImplementedException(); }

        public string DestcPais { get => string.Empty; set => new NotImplementedException(); }

        public string DestxPais { get => string.Empty; set => new NotImplementedException(); }

        public string DestEmail { get => _nfeProc.NF3e.infNF3e.dest == null ? string.Empty : _nfeProc.NF3e.infNF3e.dest?.enderDest?.email; set => new NotImplementedException(); }

        public string DestCpf { get => _nfeProc.NF3e.infNF3e.dest == null || _nfeProc.NF3e.infNF3e.dest.ItemElementName != ItemChoiceType.CPF ? string.Empty : _nfeProc.NF3e.infNF3e.dest.Item; set => new NotImplementedException(); }
        public string Nf { get => _nfeProc.NF3e.infNF3e.ide.nNF; set => new NotImplementedException(); }

        public string InfCpl { get => string.Empty; set => new NotImplementedException(); }

        public decimal TotalNf
        {
            // vNF is text in the parsed tree and goes through ParseDecimalXml to become a decimal.
            get =>  _nfeProc.NF3e.infNF3e.total.vNF.ParseDecimalXml();
            set => new NotImplementedException();
        }

        public string InfAdFisco { get => string.Empty; set => new NotImplementedException(); }

        public List<(string, string)> ObsCont { get => GetObsCont(); set => new NotImplementedException(); }

        /// <summary>
        /// Builds a new list on each call with at most one entry, ("infAdFisco", text), added only
        /// when infAdic.infAdFisco is non-empty; the InfAdFisco property itself returns empty, so
        /// this is the only place that text is exposed.
        /// </summary>
        private List<(string, string)> GetObsCont()
        {
            var infAdFisco = _nfeProc?.NF3e?.infNF3e?.infAdic?.infAdFisco;
            var obsCont = new List<(string, string)>();

            if (!string.IsNullOrEmpty(infAdFisco))
            {
                obsCont.Add(("infAdFisco", _nfeProc.NF3e.infNF3e.infAdic.infAdFisco));
            }
            return obsCont;
        }

        /// <summary>
        /// Same nNF text as Nf, converted to int with To&lt;int&gt;.
        /// </summary>
        public int Serial { get => _nfeProc.NF3e.infNF3e.ide.nNF.To<int>(); set => new NotImplementedException(); }

        public string SeriesStr { get => _nfeProc.NF3e.infNF3e.ide.serie; set => new NotImplementedException(); }

        /// <summary>
        /// mod is an enum, turned into text and then into an int.
        /// </summary>
        public int Model { get => _nfeProc.NF3e.infNF3e.ide.mod.ParseEnumToString().To<int>(); set => new NotImplementedException(); }

        public bool IsNfce { get => false; set { } }

        /// <summary>
        /// True only when dest is present; the Dest* getters return empty strings in the opposite
        /// case.
        /// </summary>
        public bool TemDestinatario { get => _nfeProc.NF3e.infNF3e.dest != null; set { } }

        public int ModFrete { get => 0; set { } }

        public object[] Items { get => new object[0]; set => new NotImplementedException(); }

        /// <summary>
        /// Flattens det across all NFdet groups, keeps only TNF3eInfNF3eNFdetDetDetItem entries and
        /// wraps each in Nf3e100DetXml. For example, two groups with 3 and 2 det, one of them of
        /// the Ant type, give 4 entries; a new array is built on each read.
        /// </summary>
        public IXmlDet[] Det { get => _nfeProc.NF3e.infNF3e.NFdet.SelectMany(g => g.det).Where(c => c.Item is TNF3eInfNF3eNFdetDetDetItem).Select(c => new Nf3e100DetXml(c)).ToArray(); set => new NotImplementedException(); }

        public IXmlVol[] Vol { get => new IXmlVol[] { }; set => new NotImplementedException(); }

        public IXmlCobranca[] Cob { get => new IXmlCobranca[] { }; set => new NotImplementedException(); }

        public IXmlReference[] NFref { get => new IXmlReference[] { }; set => new NotImplementedException(); }

        public IXmlInfDoc[] InfDocRef { get => new IXmlInfDoc[] { }; set => new NotImplementedException(); }

        public IXmlVPrest VPrest { get => null; set => new NotImplementedException(); }

        public string EmitterCnpj { get => _nfeProc.NF3e.infNF3e.emit.CNPJ; set => new NotImplementedException(); }

        public string EmitterName { get => _nfeProc.NF3e.infNF3e.emit.xNome; set => new NotImplementedException(); }

        public string EmitterFant { get => _nfeProc.NF3e.infNF3e.emit.xFant; set=> new NotImplementedException(); }

        public string EmitterFone { get => _nfeProc.NF3e.infNF3e.emit.enderEmit.fone; set => new NotImplementedException(); }

        public string EmitterLgr { get => _nfeProc.NF3e.infNF3e.emit.enderEmit.xLgr; set => new NotImplementedException(); }

        public string EmitterCpl { get => _nfeProc.NF3e.infNF3e.emit.enderEmit.xCpl; set => new NotImplementedException(); }

        public string EmitterBairro { get => _nfeProc.NF3e.infNF3e.emit.enderEmit.xBairro; set => new NotImplementedException(); }

        public string EmittercMun { get => _nfeProc.NF3e.infNF3e.emit.enderEmit.cMun; set => new NotImplementedException(); }

        public string EmitterxMun { get => _nfeProc.NF3e.infNF3e.emit.enderEmit.xMun; set => new NotImplementedException(); }

        public string EmitterNro { get => _nfeProc.NF3e.infNF3e.emit.enderEmit.nro; set => new NotImplementedException(); }

        public string EmitterCep { get => _nfeProc.NF3e.infNF3e.emit.enderEmit.CEP; set => new NotImplementedException(); }

        public string EmitterUf { get => _nfeProc.NF3e.infNF3e.emit.enderEmit.UF; set => new NotImplementedException(); }

        public string EmittercPais { get => string.Empty; set => new NotImplementedException(); }

        public string EmitterxPais { get => string.Empty; set => new NotImplementedException(); }

        public string EmitterCnae { get => string.Empty; set => new NotImplementedException(); }

        public string EmitterIe { get => _nfeProc.NF3e.infNF3e.emit.IE; set => new NotImplementedException(); }

        public string EmitterIm { get => string.Empty; set => new NotImplementedException(); }

        /// <summary>
        /// Reads the same IE field as EmitterIe.
        /// </summary>
        public string EmitterIest { get => _nfeProc.NF3e.infNF3e.emit.IE; set => new NotImplementedException(); }
        public string EmitterCpf { get => string.Empty; set => new NotImplementedException(); }
        /// <summary>
        /// Plain auto-properties that Deserializer never fills; they hold whatever a caller
        /// assigns.
        /// </summary>
        public string ExpedCnpj { get; set; }
        public string RemCnpj { get; set; }
        public string TranspCpfCnpj { get => string.Empty; set => new NotImplementedException(); }

        /// <summary>
        /// Works only on XmlString and needs no prior Deserializer. It returns true when the
        /// namespace-stripped text parses, contains infNF3e, has at most one protNF3e and reports
        /// version "1.00"; any exception becomes false.
        /// </summary>
        public bool IsValidXml()
        {
            try
            {
                var xmlDoc = new XmlDocument();

                var xml = XmlString.RemoverNameSpaces();
                xmlDoc.LoadXml(xml);

                // The test is on infNF3e rather than on RootTag, so a document with no protocol
                // wrapper can still pass this step.
                if (xmlDoc.GetElementsByTagName("infNF3e").Count <= 0)
                    return false;

                if (xmlDoc.GetElementsByTagName("protNF3e").Count > 1)
                    throw new InvalidOperationException("A tag protNFe está duplicada no xml");

                // The ?. on the attribute means a root without versao gives null here instead of
                // throwing.
                var version = xmlDoc.DocumentElement?.Attributes["versao"]?.Value;

                // If the root has no versao, a versao="1.00" anywhere in the text is accepted, for
                // example on an inner element, so such a document still validates.
                if (string.IsNullOrEmpty(version) && xml.Contains("versao=\"1.00\""))
                {
                    version = "1.00";
                }

                return version == "1.00";
            }
            catch (Exception ex)
            {
                // Reached on malformed XML and on a repeated protNF3e; the full XmlString is
                // logged at info level and the message at fatal level.
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal("Erro: {0}".Fmt(ex.Message), ex);
                return false;
            }
        }

     
        /// <summary>
        /// An empty userFields list gives an empty result without touching the XML; otherwise the
        /// header values are read from the raw XmlString. A null list makes Any throw
        /// ArgumentNullException.
        /// </summary>
        public List<Tuple<ReceiptSettingUserField, int, object>> ObterValores(List<ReceiptSettingUserField> userFields)
        {
            if (userFields.Any())
            {
                return _camposDeUsuarioDoXml.ObterValoresDoCabecalho(XmlString, userFields);
            }
            return new List<Tuple<ReceiptSettingUserField, int, object>>();
        }

        public void Deserializer()
        {
            // After the namespaces are stripped, the nf3e default namespace is put back on the
            // root so the serializer's expected namespace matches. The match needs a space after
            // the tag name, as when the root carries attributes such as versao.
            var xml = XmlString.RemoverNameSpaces().Replace("<nf3eProc ", "<nf3eProc xmlns=\"http://www.portalfiscal.inf.br/nf3e\" ");
            _nfeProc = _xmlSerializer.Deserialize(xml);
        }

        public string TipoEvento { get => string.Empty; set { } }
        public IXmRetTrib RetTrib { get => null; set => new NotImplementedException(); }
        public decimal ValorIssRet { get => decimal.Zero; set => new NotImplementedException(); }
        public bool Nfse { get => false; set => new NotImplementedException(); }
        public string TpCTe { get => string.Empty; set => new NotImplementedException(); }
        /// <summary>
        /// Auto-property not filled from the document; it holds whatever a caller assigns.
        /// </summary>
        public string CodigoLayout { get; set; }
        public string NatOp { get => string.Empty; set => new NotImplementedException(); }
        public string CstForIcms { get => string.Empty; set => new NotImplementedException(); }
        public string CodigoExportador { get => string.Empty; set => new NotImplementedException(); }
    }
}
