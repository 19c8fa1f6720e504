/*
 * Turns an event request into a signed event document, sends it to the event reception service and
 * maps the reply into the return type the caller picks. Enviar builds the XML through the
 * converter, signs it, keeps the signed text on the request, sends it, and then hands the reply
 * and the signed document to LerRetorno. LerRetorno reads the batch header and then each
 * retEvento, passing each infEvento to LerRetornoDoEvento. The authorization service also calls
 * LerRetornoDoEvento when it reads events out of a protocol query.
 */
using System.Linq;
using System.Xml;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.Sefaz;

namespace TaxOne.Nfe.Sefaz.Conversores
{
    // Assina um evento, envia ao NFeRecepcaoEvento4 e lê o retEnvEvento para o retorno informado.
    public class EnvioDeEventosDaNfe
    {
        private readonly IComunicadorBaseDaSefaz _comunicador;
        private readonly IAssinador _assinador;
        /// <summary>
        /// Created here rather than injected, and used only to build the unsigned event XML.
        /// </summary>
        private readonly ConversorDeXmlDosEventos _conversor = new ConversorDeXmlDosEventos();

        public EnvioDeEventosDaNfe(IComunicadorBaseDaSefaz comunicador, IAssinador assinador)
        {
            _comunicador = comunicador;
            _assinador = assinador;
        }

        public T Enviar<T>(RequisicaoDoEvento requisicao) where T : RetornoDeEventos, new()
        {
            var documento = _assinador.Assinar(requisicao.Certificate2, _conversor.ObterXmlDoEvento(requisicao), "evento", "infEvento");
            // The signed XML is stored on the event before sending, so it stays on the request
            // even if the call to the service throws.
            requisicao.Evento.XmlDeEnvio = documento.OuterXml;
            // The event's OrgaoDoEvento is passed where the other service calls pass the note's
            // state.
            var resposta = _comunicador.Enviar("NFeRecepcaoEvento4", requisicao.Evento.OrgaoDoEvento, requisicao.Evento.tpAmb, documento, requisicao.Certificate2, requisicao.tipoDeEmissao);
            return LerRetorno<T>(resposta, documento);
        }

        public static T LerRetorno<T>(RespostaDaSefaz resposta, XmlDocument enviado) where T : RetornoDeEventos, new()
        {
            var retorno = resposta.Retorno;
            var resultado = new T
            {
                idLote = XmlDaSefaz.ValorLong(retorno, "idLote"),
                tpAmb = XmlDaSefaz.ValorShort(retorno, "tpAmb"),
                verAplic = XmlDaSefaz.Valor(retorno, "verAplic"),
                cStat = XmlDaSefaz.ValorShort(retorno, "cStat"),
                xMotivo = XmlDaSefaz.Valor(retorno, "xMotivo"),
                XmlEnvio = resposta.XmlEnvio,
                XmlRetorno = resposta.XmlRetorno,
                url = resposta.Url
            };
            resultado.cUF = XmlDaSefaz.ValorShort(retorno, "cOrgao");

            // Only direct retEvento children of the reply are read, in document order. Each one is
            // added to RetornosDosEventos together with its own raw XML.
            foreach (var retEvento in retorno.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName == "retEvento"))
            {
                var infEvento = XmlDaSefaz.Elemento(retEvento, "infEvento");
                var retornoDoEvento = LerRetornoDoEvento(infEvento);
                retornoDoEvento.XmlDoRetornoDoEvento = retEvento.OuterXml;
                resultado.RetornosDosEventos.Add(retornoDoEvento);

                // Only the first retEvento with status 135, 136 or 155 produces XmlProcEvento, and
                // later ones are ignored. If none of them qualifies, it is never assigned here.
                if (string.IsNullOrEmpty(resultado.XmlProcEvento) && (retornoDoEvento.cStat == 135 || retornoDoEvento.cStat == 136 || retornoDoEvento.cStat == 155))
                {
                    // The sent evento is matched by chNFe and tpEvento. If none matches, the first
                    // evento in the signed document is used instead.
                    var evento = enviado.GetElementsByTagName("evento").OfType<XmlElement>()
                        .FirstOrDefault(e => XmlDaSefaz.Valor(e, "chNFe") == retornoDoEvento.chNFe && XmlDaSefaz.Valor(e, "tpEvento") == retornoDoEvento.tpEvento)
                        ?? enviado.GetElementsByTagName("evento").OfType<XmlElement>().FirstOrDefault();
                    if (evento != null)
                        resultado.XmlProcEvento = $"<procEventoNFe versao=\"1.00\" xmlns=\"{XmlDaSefaz.NamespaceNfe}\">{evento.OuterXml}{retEvento.OuterXml}</procEventoNFe>";
                }
            }

            return resultado;
        }

        public static RetornoDoEvento LerRetornoDoEvento(XmlElement infEvento)
        {
            return new RetornoDoEvento
            {
                tpAmb = XmlDaSefaz.ValorShort(infEvento, "tpAmb"),
                verAplic = XmlDaSefaz.Valor(infEvento, "verAplic"),
                cOrgao = XmlDaSefaz.ValorShort(infEvento, "cOrgao"),
                cStat = XmlDaSefaz.ValorShort(infEvento, "cStat"),
                xMotivo = XmlDaSefaz.Valor(infEvento, "xMotivo"),
                chNFe = XmlDaSefaz.Valor(infEvento, "chNFe"),
                tpEvento = XmlDaSefaz.Valor(infEvento, "tpEvento"),
                xEvento = XmlDaSefaz.Valor(infEvento, "xEvento"),
                nSeqEvento = XmlDaSefaz.Valor(infEvento, "nSeqEvento"),
                dhRegEvento = XmlDaSefaz.ValorData(infEvento, "dhRegEvento"),
                nProt = XmlDaSefaz.Valor(infEvento, "nProt")
            };
        }
    }
}
