/*
 * Reads a processed CT-e 4.00 event document (procEventoCTe) through the IXml contract. IsValidXml
 * inspects only XmlString, while Deserializer fills _cteEventProc, which the event getters read.
 * Those getters have no null checks, so Deserializer must run before them. The other members are
 * auto-properties, or constant defaults whose setters discard their input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TaxOne.Nfe.Sefaz.PL_009;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls.Eventos
{
    public class EventoCte400 : IXml
    {
        private CTe_v400.cteOSProc _cteOsProc;
        /// <summary>
        /// Set only by Deserializer; ChNFe, TipoEvento, Stat and TpAmb dereference it and its
        /// nested parts directly, so reading them earlier throws NullReferenceException.
        /// </summary>
        private CTe_v400.procEventoCTe _cteEventProc;
        public decimal VCargaAverb { get => 0; set { }}
        public XmlTypeEnum XmlType => XmlTypeEnum.EventCte400;

        public string XmlString { get; set; }

        public string RootTag => "procEventoCTe";

        public string ChNFe
        {
            // Returns the chCTe key from the event request part under the shared ChNFe name of
            // IXml.
            get => _cteEventProc.eventoCTe.infEvento.chCTe;

            set { }
        }

        public string TipoEvento
        {
            get => _cteEventProc.eventoCTe.infEvento.tpEvento;
            set { }
        }

        public string Stat
        {
            // The status code comes from retEventoCTe, the response part, not from the request
            // part that ChNFe and TipoEvento read.
            get => _cteEventProc.retEventoCTe.infEvento.cStat;

            set { }
        }

        public string TpAmb
        {
            // tpAmb is an enum in the model and is converted to its string form here.
            get => TaxOne.Tipos.EnumExtention.ParseEnumToString(_cteEventProc.retEventoCTe.infEvento.tpAmb);
            set { }
        }

        // 4.00
        public bool IsValidXml()
        {
            try
            {
                Log.DebugFormat("Lendo XML Document : {0}", this);

                var xmlDoc = new XmlDocument();
                // Namespaces are stripped first so that the bare tag names searched below match
                // whatever namespace the document declares.
                var fix = XmlString.RemoverNameSpaces();
                xmlDoc.LoadXml(fix);

                // Zero matches returns false. More than one match throws, but the catch below
                // turns that into false as well, after a fatal log entry.
                if (xmlDoc.GetElementsByTagName("procEventoCTe").Count <= 0)
                    return false;

                if (xmlDoc.GetElementsByTagName("procEventoCTe").Count > 1)
                    throw new InvalidOperationException("A tag procEventoCTe está duplicada no xml");

                // The version is read from the document root, not from the matched element. A
                // missing versao makes .Value throw, which also ends as false. Only the exact
                // string 4.00 passes.
                return xmlDoc.DocumentElement?.Attributes["versao"].Value == "4.00";
            }
            catch (Exception ex)
            {
                // Every failure in the try, from malformed XML to the checks above, is logged and
                // reported as false, so this method does not throw.
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal("Erro: {0}".Fmt(ex.Message), ex);
                return false;
            }
        }

        public void Deserializer()
        {
            Log.DebugFormat("[INICIO] DESERIALIZANDO {0}", this);

            var serializer = new InvoiceOne.DI.Processes.XmlSerializer<CTe_v400.procEventoCTe>();

            var fix = XmlString.RemoverNameSpaces();
            // Uses the same namespace-stripped text that IsValidXml checked. Nothing here catches
            // errors, so a failure reaches the caller and leaves _cteEventProc unchanged.
            _cteEventProc = serializer.Deserialize(fix);

            Log.DebugFormat("[FIM] DESERIALIZANDO {0}", this);
        }

        public DateTime DhRecbto { get; set; }
        public DateTime DhEmi { get; set; }
        public string Cfop { get; set; }
        public string Prot { get; set; }
        public string DestCnpj { get; set; }
        public string DestIe { get; set; }
        public string DestName { get; set; }
        public string DestFone { get; set; }
        public string DestLgr { get; set; }
        public string DestCpl { get; set; }
        public string DestBairro { get; set; }
        public string DestcMun { get; set; }
        public string DestxMun { get; set; }
        public string DestNro { get; set; }
        public string DestCep { get; set; }
        public string DestUf { get; set; }
        public bool DestPaisSpecified { get; set; }
        public string DestcPais { get; set; }
        public string DestxPais { get; set; }
        public string DestEmail { get; set; }
        public string DestCpf { get; set; }
        public string Nf { get; set; }
        public string InfCpl { get; set; }
        public decimal TotalNf { get; set; }
        public string InfAdFisco { get; set; }
        public List<(string, string)> ObsCont { get; set; }
        public int Serial { get; set; }
        public string SeriesStr { get; set; }

        public int Model { get; set; }
        public int ModFrete { get; set; }
        public object[] Items { get; set; }
        public IXmlDet[] Det { get; set; }
        public IXmlVol[] Vol { get; set; }
        public IXmlCobranca[] Cob { get; set; }
        public IXmlInfDoc[] InfDocRef { get; set; }
        public IXmlVPrest VPrest { get; set; }
        public string EmitterCnpj { get; set; }
        public string EmitterName { get; set; }
        public string EmitterFant { get; set; }
        public string EmitterFone { get; set; }
        public string EmitterLgr { get; set; }
        public string EmitterCpl { get; set; }
        public string EmitterBairro { get; set; }
        public string EmittercMun { get; set; }
        public string EmitterxMun { get; set; }
        public string EmitterNro { get; set; }
        public string EmitterCep { get; set; }
        public string EmitterUf { get; set; }
        public string EmittercPais { get; set; }
        public string EmitterxPais { get; set; }
        public string EmitterCnae { get; set; }
        public string EmitterIe { get; set; }
        public string EmitterIm { get; set; }
        public string EmitterIest { get; set; }
        public string EmitterCpf { get; set; }
        public string RemCnpj { get; set; }
        public string ExpedCnpj { get; set; }
        public string TranspCpfCnpj { get; set; }

        /// <summary>
        /// Constant defaults: each setter drops its value, and RetTrib builds a new RetTribXml on
        /// every read.
        /// </summary>
        public IXmRetTrib RetTrib { get => new RetTribXml(); set { } }
        public decimal ValorIssRet { get => 0; set { } }
        public bool Nfse { get => false; set { } }
        public bool IsNfce { get => false; set { } }
        public bool TemDestinatario { get => true; set { } }
        public string indFinal { get => string.Empty; set { } }
        public string DestIndIe { get => string.Empty; set { } }
        public string CodigoLayout { get => string.Empty; set { } }
        public string TpCTe { get => string.Empty; set { } }

        public string NatOp
        {
            // Null-conditionals at every step give an empty string when _cteOsProc or any nested
            // part is null.
            get => _cteOsProc?.CTeOS?.infCte?.ide?.natOp ?? string.Empty;
            set { }
        }

        public string CstForIcms { get => string.Empty; set { } }
        public IXmlReference[] NFref { get => new IXmlReference[0]; set { } }
        public string CodigoExportador { get => string.Empty; set { } }

        /// <summary>
        /// One static logger is shared by all instances.
        /// </summary>
        public static readonly ILog Log = LogFactory.GetLog<EventoCte400>();
    }
}
