/*
 * Carries out the NF-e recipient's requests to the national services: DF-e distribution queries
 * and recipient events. Distribution builds the query XML, sends it through the shared base
 * communicator and fills RetornoDistribuicaoDfe through callbacks given to the parser. Every event
 * method hands its request to one EnvioDeEventosDaNfe, and the result type picks which result
 * class comes back.
 */
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.Sefaz;

namespace TaxOne.Nfe.Sefaz.Conversores
{
    // Os serviços do Ambiente Nacional para o destinatário de NF-e: distribuição de DF-e e a manifestação do destinatário.
    public class ComunicadorDaSefazDaNotaFiscal : IComunicadorDaSefazDaNotaFiscal
    {
        private readonly IComunicadorBaseDaSefaz _comunicador;
        private readonly EnvioDeEventosDaNfe _eventos;

        public ComunicadorDaSefazDaNotaFiscal(IComunicadorBaseDaSefaz comunicador, IAssinador assinador)
        {
            _comunicador = comunicador;
            // The event sender uses the same base communicator as the distribution query.
            _eventos = new EnvioDeEventosDaNfe(comunicador, assinador);
        }

        public RetornoDistribuicaoDfe ConsultaDFe(RequisicaoDaDistribuicaoDfe requisicao)
        {
            // Passes the NF-e namespace, layout version 1.01 and the chNFe tag name to the shared
            // query builder.
            var documento = DistribuicaoDfe.ObterXmlDaConsulta(requisicao, XmlDaSefaz.NamespaceNfe, "1.01", "chNFe");
            // Always sends cUF 91 with the default emission type, so the URL lookup uses that code
            // and not the requester's state.
            var resposta = _comunicador.Enviar("NFeDistribuicaoDFe", 91, requisicao.tpAmb, documento, requisicao.Certificado);
            // The raw XML and URL are set before parsing, so they are on the result even if
            // parsing adds nothing.
            var retorno = new RetornoDistribuicaoDfe { XmlEnvio = resposta.XmlEnvio, XmlRetorno = resposta.XmlRetorno, url = resposta.Url };
            // The first callback copies the reply header into the result. The second appends one
            // ArquivoZipDaNfe for each document the parser reports, with its NSU, schema and XML.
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
                (nsu, schema, xml) => retorno.docZip.Add(new ArquivoZipDaNfe { NSU = nsu, schema = schema, ArquivoDescompactado = xml }));
            return retorno;
        }

        /// <summary>
        /// Every event method from here on makes a single generic call, and the type argument
        /// decides which result class is built.
        /// </summary>
        public RetornoDoManifesto PedidoDeManifestoDoDestinatario(RequisicaoDoManifesto requisicao)
        {
            return _eventos.Enviar<RetornoDoManifesto>(requisicao);
        }

        public RetornoApropriacaoCreditoPresumido PedidoEventoApropriacaoCreditoPresumido(RequisicaoDoEventoApropriacaoCreditoPresumido requisicao)
        {
            return _eventos.Enviar<RetornoApropriacaoCreditoPresumido>(requisicao);
        }

        public RetornoPerecimentoPerdaTransporteAdquirente PedidoEventoPerecimentoPerdaTransporteAdquirente(RequisicaoDoEventoPerecimentoPerdaTransporteAdquirente requisicao)
        {
            return _eventos.Enviar<RetornoPerecimentoPerdaTransporteAdquirente>(requisicao);
        }

        public RetornoAceiteDebitoNotaCredito PedidoEventoAceiteDebitoNotaCredito(RequisicaoDoEventoAceiteDebitoNotaCredito requisicao)
        {
            return _eventos.Enviar<RetornoAceiteDebitoNotaCredito>(requisicao);
        }

        public RetornoImobilizacaoDeItem PedidoEventoImobilizacaoDeItem(RequisicaoDoEventoImobilizacaoDeItem requisicao)
        {
            return _eventos.Enviar<RetornoImobilizacaoDeItem>(requisicao);
        }

        public RetornoApropriacaoCreditoCombustivel PedidoEventoApropriacaoCreditoCombustivel(RequisicaoDoEventoApropriacaoCreditoCombustivel requisicao)
        {
            return _eventos.Enviar<RetornoApropriacaoCreditoCombustivel>(requisicao);
        }

        public RetornoApropriacaoCreditoBensServicos PedidoEventoApropriacaoCreditoBensServicos(RequisicaoDoEventoApropriacaoCreditoBensServicos requisicao)
        {
            return _eventos.Enviar<RetornoApropriacaoCreditoBensServicos>(requisicao);
        }
    }
}
