/*
 * Wraps one procEventoCTe event document behind the IXml contract. A caller sets XmlString, can
 * check it with IsValidXml, then calls Deserializer to fill _cteEventProc. After that, ChNFe,
 * TipoEvento, Stat and TpAmb read from the parsed tree. Those four getters dereference
 * _cteEventProc without a null check, so reading them before Deserializer throws a
 * NullReferenceException. A long run of the remaining IXml members throw NotImplementedException
 * when read, and a handful return fixed values.
 */
using CTe_v300;
using InvoiceOne.DI.Processes;
using System;
using System.Collections.Generic;
using System.Xml;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls.Eventos
{
    /// <summary>
    /// Only the event key, event type, status and environment come from the document; the rest of
    /// IXml is answered with fixed values or exceptions.
    /// </summary>
    public class EventoCte : IXml
    {
        /// <summary>
        /// One logger shared by every instance; IsValidXml and Deserializer both write through it.
        /// </summary>
        public static readonly ILog Log = LogFactory.GetLog<EventoCte>();

        private cteOSProc _cteOsProc;

        /// <summary>
        /// Stays null until Deserializer runs, and is replaced on each later call, so the event
        /// getters always reflect the most recent deserialization.
        /// </summary>
        private procEventoCTe _cteEventProc;

        public decimal VCargaAverb { get => decimal.Zero; set => new NotImplementedException(); }

        public XmlTypeEnum XmlType => XmlTypeEnum.EventCte;

        public string XmlString { get; set; }

        /// <summary>
        /// Same element name that IsValidXml counts in the document.
        /// </summary>
        public string RootTag => "procEventoCTe";

        /// <summary>
        /// The key comes from the chCTe of the event's own infEvento; assignments are ignored by
        /// the empty setter.
        /// </summary>
        public string ChNFe { get => _cteEventProc.eventoCTe.infEvento.chCTe; set { } }

        public string TipoEvento { get => _cteEventProc.eventoCTe.infEvento.tpEvento; set { } }

        /// <summary>
        /// Status is read from the retEventoCTe branch, while ChNFe and TipoEvento read from the
        /// eventoCTe branch of the same tree.
        /// </summary>
        public string Stat { get => _cteEventProc.retEventoCTe.infEvento.cStat; set { } }

        /// <summary>
        /// tpAmb is an enum in the parsed tree, turned into text by ParseEnumToString.
        /// </summary>
        public string TpAmb { get => _cteEventProc.retEventoCTe.infEvento.tpAmb.ParseEnumToString(); set { } }

        /// <summary>
        /// Works only on XmlString, so it can run before Deserializer. It returns true only when
        /// the namespace-stripped text parses, holds exactly one procEventoCTe element, and the
        /// root carries versao equal to "3.00"; any exception becomes false.
        /// </summary>
        public bool IsValidXml()
        {
            try
            {

                Log.DebugFormat("Lendo XML Document : {0}", this);
                var xmlDoc = new XmlDocument();

                // Namespaces are stripped first so GetElementsByTagName can match the plain local
                // name procEventoCTe.
                var xml = XmlString.RemoverNameSpaces();
                xmlDoc.LoadXml(xml);

                // No procEventoCTe element at all is a plain false, logged nothing.
                if (xmlDoc.GetElementsByTagName("procEventoCTe").Count <= 0)
                    return false;

                // A second procEventoCTe raises an exception that the catch below turns into false
                // after logging it as fatal.
                if (xmlDoc.GetElementsByTagName("procEventoCTe").Count > 1)
                    throw new InvalidOperationException("A tag procEventoCTe está duplicada no xml");

                // The version is read from the root element. If the root has no versao attribute,
                // the indexer yields null and .Value throws, which the catch turns into false; a
                // root with versao "4.00" also gives false.
                return xmlDoc.DocumentElement?.Attributes["versao"].Value == "3.00";
            }
            catch (Exception ex)
            {
                // Reached on malformed XML, on a duplicated tag and on a missing versao attribute;
                // the whole XmlString is logged at info level and the message at fatal level.
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal("Erro: {0}".Fmt(ex.Message), ex);
                return false;
            }
        }

        /// <summary>
        /// Strips namespaces and deserializes into _cteEventProc with a new
        /// XmlSerializer&lt;procEventoCTe&gt; per call. There is no try block here, so any
        /// exception from the serializer reaches the caller.
        /// </summary>
        public void Deserializer()
        {
            Log.DebugFormat("[INICIO] DESERIALIZANDO {0}", this);

            var _xmlSerializer = new XmlSerializer<procEventoCTe>(); ;
            var xml = XmlString.RemoverNameSpaces();
            _cteEventProc = _xmlSerializer.Deserialize(xml);

            Log.DebugFormat("[FIM] DESERIALIZANDO {0}", this);
        }


        public List<Tuple<ReceiptSettingUserField, int, object>> ObterValores(List<ReceiptSettingUserField> userFields)
        {
            throw new NotImplementedException();
        }

        public DateTime DhRecbto { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public DateTime DhEmi { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string Cfop { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string Prot { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DestCnpj { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DestIe { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DestName { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DestFone { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DestLgr { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DestCpl { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DestBairro { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DestcMun { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DestxMun { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DestNro { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DestCep { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DestUf { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public bool DestPaisSpecified { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DestcPais { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DestxPais { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DestEmail { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DestCpf { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string Nf { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string InfCpl { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public decimal TotalNf { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string InfAdFisco { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public List<(string, string)> ObsCont { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public int Serial { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string SeriesStr { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public int Model { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public int ModFrete { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public object[] Items { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public IXmlDet[] Det { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public IXmlVol[] Vol { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public IXmlCobranca[] Cob { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public IXmlInfDoc[] InfDocRef { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public IXmlVPrest VPrest { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterCnpj { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterName { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterFant { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterFone { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterLgr { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterCpl { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterBairro { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmittercMun { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterxMun { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterNro { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterCep { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterUf { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmittercPais { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterxPais { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterCnae { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterIe { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterIm { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterIest { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string EmitterCpf { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string RemCnpj { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string ExpedCnpj { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string TranspCpfCnpj { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        /// <summary>
        /// Each read builds a new RetTribXml, so two reads give two different instances.
        /// </summary>
        public IXmRetTrib RetTrib { get => new RetTribXml(); set => new NotImplementedException(); }
        public decimal ValorIssRet { get => decimal.Zero; set => new NotImplementedException(); }
        public bool Nfse { get => false; set => new NotImplementedException(); }
        public bool IsNfce { get => false; set => new NotImplementedException(); }
        public bool TemDestinatario { get => true; set => new NotImplementedException(); }
        public string indFinal { get => string.Empty; set => new NotImplementedException(); }
        public string DestIndIe { get => string.Empty; set => new NotImplementedException(); }
        public string CodigoLayout { get => string.Empty; set => new NotImplementedException(); }
        public string TpCTe { get => string.Empty; set => new NotImplementedException(); }
        public string NatOp { get => _cteOsProc?.CTeOS?.infCte?.ide?.natOp ?? string.Empty; set => new NotImplementedException(); }
        public string CstForIcms { get => string.Empty; set => new NotImplementedException(); }
        /// <summary>
        /// Each read returns a new empty array rather than null.
        /// </summary>
        public IXmlReference[] NFref { get => new IXmlReference[] { }; set => new NotImplementedException(); }
        public string CodigoExportador { get => String.Empty; set => new NotImplementedException(); }
    }
}
