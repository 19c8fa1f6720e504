/*
 * Adapts a summary NF-e document (root tag resNFe) to the IXml interface. IsValidXml checks the
 * raw XmlString, Deserializer parses it into the _resNfe object, and only a few properties read
 * from that object. The others return fixed empty, zero or false values and discard assignments.
 * XmlString must be set first, and Deserializer must run before ChNFe, DhRecbto, DhEmi, Prot,
 * DestCnpj, DestIe, DestName, DestCpf or TotalNf are read; otherwise _resNfe is null and those
 * getters throw NullReferenceException. ObterValores works from XmlString directly and does not
 * need deserialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using InvoiceOne.DI.Processes;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls.ResNfe400
{
    public class ResNfe400Xml : IXml
    {
        /// <summary>
        /// Assigned only by Deserializer; stays null until that method has run.
        /// </summary>
        private DistribuicaoDFe.resNFe _resNfe;
        /// <summary>
        /// The empty setter drops every assignment, so this reads zero; most properties below use
        /// the same read-only-in-effect pattern.
        /// </summary>
        public decimal VCargaAverb { get => decimal.Zero; set { } }
        public static readonly ILog Log = LogFactory.GetLog<ResNfe400Xml>();
        private readonly CamposDeUsuarioDoXml _camposDeUsuarioDoXml = new CamposDeUsuarioDoXml();

        public ResNfe400Xml()
        {
        }

        public XmlTypeEnum XmlType { get => XmlTypeEnum.ResNfe400; }
        public string XmlString { get; set; }
        public string RootTag => "resNFe";
        public string ChNFe { get => _resNfe.chNFe; set { } }
        public string CodigoExportador { get => string.Empty; set { } }
        public string indFinal { get => string.Empty; set { } }
        public string DestIndIe { get => string.Empty; set { } }
        public DateTime DhRecbto { get => _resNfe.dhRecbto.MaxLength(25).To<DateTime>(); set { } }
        /// <summary>
        /// Substring(0, 10) keeps the first ten characters, the yyyy-MM-dd part of a timestamp, so
        /// time and offset are dropped; a shorter string throws ArgumentOutOfRangeException.
        /// </summary>
        public DateTime DhEmi { get => _resNfe.dhEmi.Substring(0, 10).To<DateTime>(); set { } }
        public string TpAmb { get => string.Empty; set { } }
        public string Stat { get => string.Empty; set { } }
        public string Cfop { get => string.Empty; set { } }
        public string Prot { get => _resNfe.nProt; set { } }
        /// <summary>
        /// Item holds the recipient document: an 11-character value is taken as a CPF and yields
        /// empty here, and any other length is returned as the CNPJ; a null Item throws.
        /// </summary>
        public string DestCnpj { get => _resNfe.Item.Length == 11 ? string.Empty : _resNfe.Item; set { } }
        /// <summary>
        /// Normalizes a null IE to an empty string.
        /// </summary>
        public string DestIe { get => !string.IsNullOrEmpty(_resNfe.IE) ? _resNfe.IE : string.Empty; set { } }
        public string DestName { get => _resNfe.xNome; set { } }
        public string DestFone { get => string.Empty; set { } }
        public string DestLgr { get => string.Empty; set { } }
        public string DestCpl { get => string.Empty; set { } }
        public string DestBairro { get => string.Empty; set { } }
        public string DestcMun { get => string.Empty; set { } }
        public string DestxMun { get => string.Empty; set { } }
        public string DestNro { get => string.Empty; set { } }
        public string DestCep { get => string.Empty; set { } }
        public string DestUf { get => string.Empty; set { } }
        public bool DestPaisSpecified { get => false; set { } }
        public string DestcPais { get => string.Empty; set { } }
        public string DestxPais { get => string.Empty; set { } }
        public string DestEmail { get => string.Empty; set { } }
        /// <summary>
        /// Mirror of DestCnpj: a 14-character value is taken as a CNPJ and yields empty, so a value
        /// of another length such as 12 shows up in both properties.
        /// </summary>
        public string DestCpf { get => _resNfe.Item.Length == 14 ? string.Empty : _resNfe.Item; set { } }
        public string Nf { get => string.Empty; set { } }
        public string InfCpl { get => string.Empty; set { } }
        public decimal TotalNf { get => _resNfe.vNF.ParseDecimalXml(); set { } }
        public string InfAdFisco { get => string.Empty; set { } }
        public List<(string, string)> ObsCont
        {
            // Each read builds a new empty list, so items added to the returned list are lost.
            get => new List<(string indicador, string observacao)>();
            set { }
        }
        public int Serial { get => 0; set { } }
        public string SeriesStr { get => string.Empty; set { } }
        public int Model { get => 0; set { } }
        public int ModFrete { get => 0; set { } }
        /// <summary>
        /// Each read returns a new empty array; the summary carries no item, volume, billing or
        /// reference data.
        /// </summary>
        public object[] Items { get => new object[] { }; set { } }
        public IXmlDet[] Det { get => new IXmlDet[] { }; set { } }
        public IXmlVol[] Vol { get => new IXmlVol[] { }; set { } }
        public IXmlCobranca[] Cob { get => new IXmlCobranca[] { }; set { } }
        public IXmlInfDoc[] InfDocRef { get => new IXmlInfDoc[] { }; set { } }
        public IXmlVPrest VPrest { get => null; set { } }
        public string EmitterCnpj { get => string.Empty; set { } }
        public string EmitterName { get => string.Empty; set { } }
        public string EmitterFant { get => string.Empty; set { } }
        public string EmitterFone { get => string.Empty; set { } }
        public string EmitterLgr { get => string.Empty; set { } }
        public string EmitterCpl { get => string.Empty; set { } }
        public string EmitterBairro { get => string.Empty; set { } }
        public string EmittercMun { get => string.Empty; set { } }
        public string EmitterxMun { get => string.Empty; set { } }
        public string EmitterNro { get => string.Empty; set { } }
        public string EmitterCep { get => string.Empty; set { } }
        public string EmitterUf { get => string.Empty; set { } }
        public string EmittercPais { get => string.Empty; set { } }
        public string EmitterxPais { get => string.Empty; set { } }
        public string EmitterCnae { get => string.Empty; set { } }
        public string EmitterIe { get => string.Empty; set { } }
        public string EmitterIm { get => string.Empty; set { } }
        public string EmitterIest { get => string.Empty; set { } }
        public string EmitterCpf { get => string.Empty; set { } }
        /// <summary>
        /// Unlike the surrounding members, these two auto-properties keep the values assigned to
        /// them.
        /// </summary>
        public string ExpedCnpj { get; set; }
        public string RemCnpj { get; set; }
        public string TranspCpfCnpj { get => string.Empty; set { } }

        public bool IsValidXml()
        {
            try
            {
                var xmlDoc = new XmlDocument();
                // Namespaces are stripped so GetElementsByTagName can match the bare "resNFe"
                // name.
                var xml = XmlString.RemoverNameSpaces();
                xmlDoc.LoadXml(xml);
                if (xmlDoc.GetElementsByTagName("resNFe").Count <= 0)
                    return false;
                // This exception is caught by the handler below, so a duplicated tag ends up
                // logged and reported as false rather than thrown to the caller.
                if (xmlDoc.GetElementsByTagName("resNFe").Count > 1)
                    throw new InvalidOperationException("A tag resNFe está duplicada no xml");
                // A missing versao attribute makes Attributes return null and .Value throw, which
                // the catch turns into false; a null DocumentElement gives null, which is not
                // "1.01", so also false.
                return xmlDoc.DocumentElement?.Attributes["versao"].Value == "1.01";
            }
            catch (Exception e)
            {
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal($"Erro: {e.Message}", e);
                return false;
            }
        }

        public List<Tuple<ReceiptSettingUserField, int, object>> ObterValores(List<ReceiptSettingUserField> userFields)
        {
            // An empty field list skips parsing the XML entirely; a null list makes Any throw
            // ArgumentNullException.
            if (userFields.Any())
            {
                return _camposDeUsuarioDoXml.ObterValoresDoCabecalho(
                    XmlString, userFields);
            }
            return new List<Tuple<ReceiptSettingUserField, int, object>>();
        }

        public void Deserializer()
        {
            // Uses the same namespace stripping as IsValidXml so the serializer sees unqualified
            // element names.
            var xmlSerializer = new XmlSerializer<DistribuicaoDFe.resNFe>();
            var xml = XmlString.RemoverNameSpaces();
            _resNfe = xmlSerializer.Deserialize(xml);
        }

        public string TipoEvento { get => string.Empty; set { } }
        /// <summary>
        /// Returns a new RetTribXml on every read, so changes to the returned object are not kept.
        /// </summary>
        public IXmRetTrib RetTrib { get => new RetTribXml(); set { } }
        public decimal ValorIssRet { get => 0; set { } }
        public bool Nfse { get => false; set { } }
        public bool IsNfce { get => false; set { } }
        /// <summary>
        /// Always reports a recipient, since the summary's recipient fields come from _resNfe.
        /// </summary>
        public bool TemDestinatario { get => true; set { } }
        public string CodigoLayout
        {
            get => string.Empty;
            set { }
        }

        public string TpCTe
        {
            get => string.Empty;
            set { }
        }

        public string NatOp
        {
            get => string.Empty;
            set { }
        }

        public string CstForIcms
        {
            get => string.Empty;
            set { }
        }

        public IXmlReference[] NFref
        {
            get => new IXmlReference[] {  };
            set { }
        }
    }
}
