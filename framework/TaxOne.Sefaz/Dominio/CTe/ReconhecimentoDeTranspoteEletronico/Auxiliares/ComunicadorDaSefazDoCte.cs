/*
 * Builds the XML for a CT-e DF-e distribution query and for the two tomador events, sends it
 * through a ComunicadorBaseDaSefaz the constructor creates, and maps each answer into a return
 * object. The distribution query hands XML building and reading to DistribuicaoDfe and collects
 * the header fields and each returned document through two callbacks. Both events go through
 * Registrar, which writes the shared eventoCTe/infEvento skeleton and lets the caller fill its own
 * group through a delegate. Registrar then signs infEvento with the request certificate and only
 * then sends the document. Every return object also keeps the sent XML, the received XML and the
 * URL used.
 */
using System.Linq;
using System.Xml;
using TaxOne.Dominio.CTe.ReconhecimentoDeTranspoteEletronico.Sefaz;
using TaxOne.Nfe.Sefaz.Conversores;
using TaxOne.Sefaz;

namespace TaxOne.Dominio.CTe.ReconhecimentoDeTranspoteEletronico.Auxiliares
{
    /// <summary>
    /// Each method takes a request object and returns the parsed answer together with the raw XML
    /// that was exchanged.
    /// </summary>
    public interface IComunicadorDaSefazDoCte
    {
        RetornoDistribuicaoCte ConsultaDFe(RequisicaoDaDistribuicaoDfe requisicao);
        RetornoDoEventoDoCte RegistrarDesacordoDoCte(RequisicaoDoDesacordoDoCte requisicao);
        RetornoDoEventoDoCte RegistrarCancelamentoDoDesacordoDoCte(RequisicaoDoCancelamentoDoDesacordoDoCte requisicao);
    }

    // Os serviços do tomador do CT-e: distribuição de DF-e (CTeDistribuicaoDFe) e seus eventos (CTeRecepcaoEventoV4).
    public class ComunicadorDaSefazDoCte : IComunicadorDaSefazDoCte
    {
        /// <summary>
        /// Every element built here is created in this namespace, including the ones the
        /// event-specific delegates add.
        /// </summary>
        private const string Ns = XmlDaSefaz.NamespaceCte;
        private readonly IComunicadorBaseDaSefaz _comunicador;
        private readonly IAssinador _assinador;

        /// <summary>
        /// The base communicator is built here from the URL provider rather than received, so only
        /// the signer can be replaced from outside.
        /// </summary>
        public ComunicadorDaSefazDoCte(IUrlDosServicos urlDosServicos, IAssinador assinador)
        {
            _comunicador = new ComunicadorBaseDaSefaz(urlDosServicos);
            _assinador = assinador;
        }

        public RetornoDistribuicaoCte ConsultaDFe(RequisicaoDaDistribuicaoDfe requisicao)
        {
            // The CT-e namespace, layout version 1.00 and the key tag chCTe are what make the
            // shared DistribuicaoDfe builder produce a CT-e query.
            var documento = DistribuicaoDfe.ObterXmlDaConsulta(requisicao, Ns, "1.00", "chCTe");
            // Unlike event registration, this call passes the fixed code 91 where events pass the
            // event's cUF, and it uses requisicao.Certificado.
            var resposta = _comunicador.Enviar("CTeDistribuicaoDFe", 91, requisicao.tpAmb, documento, requisicao.Certificado);
            // The raw XML and the URL are copied first, and the callbacks below fill in the parsed
            // fields.
            var retorno = new RetornoDistribuicaoCte { XmlEnvio = resposta.XmlEnvio, XmlRetorno = resposta.XmlRetorno, url = resposta.Url };
            // The first callback receives the response header fields, and the second appends one
            // ArquivoZipDoCte per returned document with its NSU, schema and already-unzipped XML.
            DistribuicaoDfe.LerRetorno(resposta.Retorno,
                (tpAmb, verAplic, cStat, xMotivo, dhResp, ultNSU, maxNSU) =>
                {
                    retorno.tpAmb = tpAmb;
                    retorno.verAplic = verAplic;
                    retorno.cStat = cStat;
                    retorno.xMotivo = xMotivo;
                    retorno.dhResp = dhResp;
                    retorno.ultNSU = ultNSU;
                    retorno.maxNSU = maxNSU;
                },
                (nsu, schema, xml) => retorno.docZip.Add(new ArquivoZipDoCte { NSU = nsu, schema = schema, ArquivoDescompactado = xml }));
            return retorno;
        }

        public RetornoDoEventoDoCte RegistrarDesacordoDoCte(RequisicaoDoDesacordoDoCte requisicao)
        {
            // The cast holds because the RequisicaoDoDesacordoDoCte constructor only accepts this
            // event subtype.
            var evento = (EventoDoDesacordoDoCte)requisicao.Evento;
            // The delegate runs after descEvento has been written, so indDesacordoOper (always 1)
            // and xObs follow it inside evPrestDesacordo.
            return Registrar(requisicao, "evPrestDesacordo", "Prestacao do Servico em Desacordo", det =>
            {
                XmlDaSefaz.Adicionar(det, "indDesacordoOper", 1, Ns);
                XmlDaSefaz.Adicionar(det, "xObs", evento.xOBS, Ns);
            });
        }

        public RetornoDoEventoDoCte RegistrarCancelamentoDoDesacordoDoCte(RequisicaoDoCancelamentoDoDesacordoDoCte requisicao)
        {
            // The cast holds because this request type's constructor only accepts the cancellation
            // event.
            var evento = (EventoDoCancelamentoDoDesacordoDoCte)requisicao.Evento;
            return Registrar(requisicao, "evCancPrestDesacordo", "Cancelamento Prestacao do Servico em Desacordo",
                det => XmlDaSefaz.Adicionar(det, "nProtEvPrestDes", evento.nProtEvPrestDes, Ns));
        }

        /// <summary>
        /// Build, sign, send, read: the signature covers the document as complete at that point, so
        /// every element, including the delegate's, has to be added before Assinar.
        /// </summary>
        private RetornoDoEventoDoCte Registrar(RequisicaoDoEventoDoCte requisicao, string grupo, string descricao, System.Action<XmlElement> detalhes)
        {
            var evento = requisicao.Evento;
            var documento = new XmlDocument();
            var eventoCTe = documento.CreateElement("eventoCTe", Ns);
            eventoCTe.SetAttribute("versao", evento.versao);
            documento.AppendChild(eventoCTe);
            // A null or empty nSeqEvento becomes "1", and that same value feeds both the Id and
            // the nSeqEvento element.
            var nSeq = string.IsNullOrEmpty(evento.nSeqEvento) ? "1" : evento.nSeqEvento;
            var infEvento = XmlDaSefaz.Adicionar(eventoCTe, "infEvento", null, Ns);
            // For example, with tpEvento 610110 and nSeq "1" the Id is "ID610110" followed by the
            // key and then "001". PadLeft never truncates, so a sequence longer than three digits
            // is kept whole.
            infEvento.SetAttribute("Id", "ID" + evento.tpEvento + evento.chCTe + nSeq.PadLeft(3, '0'));
            // D2 keeps two digits for cOrgao, so a cUF of 5 is written as "05".
            XmlDaSefaz.Adicionar(infEvento, "cOrgao", evento.cUF.ToString("D2"), Ns);
            XmlDaSefaz.Adicionar(infEvento, "tpAmb", evento.tpAmb, Ns);
            // IsCnpj only picks the tag name, and CpfCnpj is written exactly as given.
            XmlDaSefaz.Adicionar(infEvento, evento.IsCnpj ? "CNPJ" : "CPF", evento.CpfCnpj, Ns);
            XmlDaSefaz.Adicionar(infEvento, "chCTe", evento.chCTe, Ns);
            XmlDaSefaz.Adicionar(infEvento, "dhEvento", evento.dhEvento, Ns);
            XmlDaSefaz.Adicionar(infEvento, "tpEvento", evento.tpEvento, Ns);
            XmlDaSefaz.Adicionar(infEvento, "nSeqEvento", nSeq, Ns);
            var detEvento = XmlDaSefaz.Adicionar(infEvento, "detEvento", null, Ns);
            // The same evento.versao is used for both the versao attribute on eventoCTe and
            // versaoEvento.
            detEvento.SetAttribute("versaoEvento", evento.versao);
            var det = XmlDaSefaz.Adicionar(detEvento, grupo, null, Ns);
            XmlDaSefaz.Adicionar(det, "descEvento", descricao, Ns);
            detalhes(det);

            _assinador.Assinar(requisicao.Certificate2, documento, "eventoCTe", "infEvento");
            // Events are sent with the event's own cUF and tpAmb and with the same certificate
            // that signed them.
            var resposta = _comunicador.Enviar("CTeRecepcaoEventoV4", evento.cUF, evento.tpAmb, documento, requisicao.Certificate2);
            // When the answer has no infEvento element, the fields below are read from the root of
            // the answer instead.
            var retorno = XmlDaSefaz.Elemento(resposta.Retorno, "infEvento") ?? resposta.Retorno;
            return new RetornoDoEventoDoCte
            {
                tpAmb = XmlDaSefaz.ValorShort(retorno, "tpAmb"),
                verAplic = XmlDaSefaz.Valor(retorno, "verAplic"),
                cOrgao = XmlDaSefaz.ValorShort(retorno, "cOrgao"),
                cStat = XmlDaSefaz.ValorShort(retorno, "cStat"),
                xMotivo = XmlDaSefaz.Valor(retorno, "xMotivo"),
                chCTe = XmlDaSefaz.Valor(retorno, "chCTe"),
                tpEvento = XmlDaSefaz.Valor(retorno, "tpEvento"),
                nSeqEvento = XmlDaSefaz.Valor(retorno, "nSeqEvento"),
                dhRegEvento = XmlDaSefaz.Valor(retorno, "dhRegEvento"),
                nProt = XmlDaSefaz.Valor(retorno, "nProt"),
                XmlEnvio = resposta.XmlEnvio,
                XmlRetorno = resposta.XmlRetorno,
                url = resposta.Url
            };
        }
    }
}
