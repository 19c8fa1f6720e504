/*
 * Declares the contracts for talking to the SEFAZ NF-e web services. The first interface covers
 * the issuer side: reading a note's key and data from its XML, building the send payload,
 * authorization and its receipt lookup, protocol queries, cancellation, correction letters, number
 * voiding, EPEC, ICMS extension, and a family of delivery, credit and supply events. The second
 * covers the recipient side: DF-e distribution, recipient manifest and acquirer events. The last
 * two pick an event XML builder by schema version. Most methods take one request object from the
 * request classes and return a matching typed result.
 */
using System.Xml;
using TaxOne.Sefaz;

namespace TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz
{
    public interface IServicoDeAutorizacaoDeNotaFiscalEletronica
    {
        /// <summary>
        /// The returned key is what RequisicaoDeAutorizacaoDaNotaFiscal's constructor reads state
        /// code, environment, versao and versaoSchema from, so it must be obtained before an
        /// authorization request can be built.
        /// </summary>
        ChaveDeAutorizacaoDaNotaFiscal ObterChaveDeAutorizacaoDaNotaFiscal(string xml, string chaveDeAcesso, bool considerarSchemaSefaz, bool considerarSchemasSefaz);
        NotaFiscalEletronica ObterNotaFiscalDoXmlNaoAutorizado(string xml, string chave, bool validarEstruturaXml);
        /// <summary>
        /// Returns the same XmlDocument type that the request's dadosDeEnvio property holds.
        /// </summary>
        XmlDocument ObterDadosDeEnvio(RequisicaoDeAutorizacaoDaNotaFiscal requisicao, bool considerarSchemasSefaz);
        RetornoNfeAutorizacao PedidoDeAutorizacao(RequisicaoDeAutorizacaoDaNotaFiscal requisicao);
        /// <summary>
        /// The request carries the receipt number nRec returned by an earlier authorization, so
        /// this call follows PedidoDeAutorizacao.
        /// </summary>
        RetornoNfeRetAutorizacao ConsultaPedidoDeAutorizacao(RequisicaoNfeRetAutorizacao requisicao);
        RetornoDaConsultaDeProtocolo ConsultaProtocolo(RequisicaoDaConsultaDoProtocolo requisicao);
        RetornoDoCancelamento PedidoDeCancelamento(RequisicaoDoCancelamento requisicao);
        RetornoCartaDeCorrecao PedidoDeCartaDeCorrecao(RequisicaoDaCartaDeCorrecao requisicao);
        RetornoDaInutilizacao PedidoDeInutilizacao(RequisicaoDaInutilizacao requisicao);
        RetornoDoEPEC PedidoDeEPEC(RequisicaoDoEPEC requisicao);
        RetornoDaProrrogacaoDoIcms PedidoDeProrrogacaoIcms(RequisicaoDaProrrogacao requisicao);
        /// <summary>
        /// Shares its request and result types with ConsultaProtocolo, so both queries are built
        /// and read the same way.
        /// </summary>
        RetornoDaConsultaDeProtocolo ConsultaPedidoProrrogacao(RequisicaoDaConsultaDoProtocolo requisicao);
        /// <summary>
        /// The event and its cancellation take the same request type, as do the pairs below for
        /// delivery failure and Econf.
        /// </summary>
        RetornoCanhotoDigital PedidoDeEventoComprovanteEntrega(RequisicaoDoCanhotoDigital requisicao);
        RetornoCancelamentoCanhotoDigital PedidoDeCancelamentoEventoComprovanteEntrega(RequisicaoDoCanhotoDigital requisicao);
        RetornoInsucessoEntrega PedidoDeEventoInsucessoEntrega(RequisicaoDoEventoInsucessoEntrega requisicao);
        RetornoInsucessoEntrega PedidoDeEventoCancelamentoInsucessoEntrega(RequisicaoDoEventoInsucessoEntrega requisicao);
        RetornoEconf PedidoDeEventoEconf(RequisicaoDoEventoEconf requisicao);
        RetornoEconf PedidoDeEventoCancelamentoEconf(RequisicaoDoEventoEconf requisicao);
        RetornoAtorInteressadoNfe PedidoDeEventoAtorInteressadoNfe(RequisicaoDoEventoAtorInteresseNfe requisicao);
        RetornoCancelamentoDeEvento PedidoDeEventoCancelamentoDeEvento(RequisicaoDoEventoCancelamentoDeEvento requisicao);
        RetornoPagamentoIntegralCreditoPresumido PedidoDeEventoPagamentoIntegralCreditoPresumido(RequisicaoDoEventoPagamentoIntegralCreditoPresumido requisicao);
        RetornoImportacaoAlcZfmNaoConvertidaIsencao PedidoDeEventoImportacaoAlcZfmNaoConvertidaIsencao(RequisicaoDoEventoImportacaoAlcZfmNaoConvertidaIsencao requisicao);
        RetornoPerecimentoPerdaTransporteFornecedor PedidoDeEventoPerecimentoPerdaTransporteFornecedor(RequisicaoDoEventoPerecimentoPerdaTransporteFornecedor requisicao);
        RetornoFornecimentoNaoRealizadoPagamentoAntecipado PedidoDeEventoFornecimentoNaoRealizadoPagamentoAntecipado(RequisicaoDoEventoFornecimentoNaoRealizadoPagamentoAntecipado requisicao);
        RetornoPrevisaoEntrega PedidoDeEventoPrevisaoEntrega(RequisicaoDoEventoPrevisaoEntrega requisicao);
        RetornoApropriacaoCreditoPresumido PedidoDeEventoApropriacaoCreditoPresumido(RequisicaoDoEventoApropriacaoCreditoPresumido requisicao);
    }

    public interface IComunicadorDaSefazDaNotaFiscal
    {
        RetornoDistribuicaoDfe ConsultaDFe(RequisicaoDaDistribuicaoDfe requisicao);
        RetornoDoManifesto PedidoDeManifestoDoDestinatario(RequisicaoDoManifesto requisicao);
        /// <summary>
        /// Uses the same request and result types as PedidoDeEventoApropriacaoCreditoPresumido on
        /// the issuer interface.
        /// </summary>
        RetornoApropriacaoCreditoPresumido PedidoEventoApropriacaoCreditoPresumido(RequisicaoDoEventoApropriacaoCreditoPresumido requisicao);
        RetornoPerecimentoPerdaTransporteAdquirente PedidoEventoPerecimentoPerdaTransporteAdquirente(RequisicaoDoEventoPerecimentoPerdaTransporteAdquirente requisicao);
        RetornoAceiteDebitoNotaCredito PedidoEventoAceiteDebitoNotaCredito(RequisicaoDoEventoAceiteDebitoNotaCredito requisicao);
        RetornoImobilizacaoDeItem PedidoEventoImobilizacaoDeItem(RequisicaoDoEventoImobilizacaoDeItem requisicao);
        RetornoApropriacaoCreditoCombustivel PedidoEventoApropriacaoCreditoCombustivel(RequisicaoDoEventoApropriacaoCreditoCombustivel requisicao);
        RetornoApropriacaoCreditoBensServicos PedidoEventoApropriacaoCreditoBensServicos(RequisicaoDoEventoApropriacaoCreditoBensServicos requisicao);
    }

    public interface IConversoresDeXmlDosEventos
    {
        /// <summary>
        /// The argument matches the versaoSchema string carried by every RequisicaoDaNfe.
        /// </summary>
        IConversorDeXmlDosEventos ObterConversorPara(string versaoSchema);
    }

    public interface IConversorDeXmlDosEventos
    {
        XmlDocument ObterXmlDoEvento(RequisicaoDoEvento requisicao);
        /// <summary>
        /// Cancellation and voiding requests derive from RequisicaoDoEvento, so by type they would
        /// also fit ObterXmlDoEvento; these overloads give them their own entry points.
        /// </summary>
        XmlDocument ObterXmlDoCancelamento(RequisicaoDoCancelamento requisicao);
        XmlDocument ObterXmlDaInutilizacao(RequisicaoDaInutilizacao requisicao);
    }
}
