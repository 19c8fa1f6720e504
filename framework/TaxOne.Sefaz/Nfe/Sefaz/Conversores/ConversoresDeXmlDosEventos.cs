/*
 * Builds the unsigned request XML for NF-e events and for number inutilization. Both root elements
 * are created in the NF-e namespace, and the children are appended through XmlDaSefaz.Adicionar in
 * the order the layout expects. The factory ignores the schema version and always returns the same
 * builder.
 */
using System;
using System.Linq;
using System.Xml;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.Sefaz;

namespace TaxOne.Nfe.Sefaz.Conversores
{
    public class ConversoresDeXmlDosEventos : IConversoresDeXmlDosEventos
    {
        public IConversorDeXmlDosEventos ObterConversorPara(string versaoSchema)
        {
            // todo pacote de schemas da NF-e 4.00 (PL_009*, PL_010*) usa envEvento 1.00 e inutNFe 4.00
            return new ConversorDeXmlDosEventos();
        }
    }

    // Monta o XML não assinado dos eventos (envEvento 1.00) e da inutilização (inutNFe 4.00).
    public class ConversorDeXmlDosEventos : IConversorDeXmlDosEventos
    {
        private const string Ns = XmlDaSefaz.NamespaceNfe;

        /// <summary>
        /// A cancellation is built the same way as any other event.
        /// </summary>
        public XmlDocument ObterXmlDoCancelamento(RequisicaoDoCancelamento requisicao)
        {
            return ObterXmlDoEvento(requisicao);
        }

        public XmlDocument ObterXmlDoEvento(RequisicaoDoEvento requisicao)
        {
            var evento = requisicao.Evento;
            var documento = new XmlDocument();
            var envEvento = documento.CreateElement("envEvento", Ns);
            envEvento.SetAttribute("versao", "1.00");
            documento.AppendChild(envEvento);
            // When IdLote is 0, the local clock is used as a 12-digit yyMMddHHmmss number.
            XmlDaSefaz.Adicionar(envEvento, "idLote", evento.IdLote == 0 ? DateTime.Now.ToString("yyMMddHHmmss") : evento.IdLote.ToString());

            var elementoEvento = XmlDaSefaz.Adicionar(envEvento, "evento", null);
            // The same VersaoDoEvento goes on evento, verEvento and detEvento.
            elementoEvento.SetAttribute("versao", evento.VersaoDoEvento);
            var infEvento = XmlDaSefaz.Adicionar(elementoEvento, "infEvento", null);
            infEvento.SetAttribute("Id", evento.IdDoEvento);
            // Pads the code to two digits, so 9 becomes "09".
            XmlDaSefaz.Adicionar(infEvento, "cOrgao", evento.OrgaoDoEvento.ToString("D2"));
            XmlDaSefaz.Adicionar(infEvento, "tpAmb", evento.tpAmb);
            // CNPJ wins, with punctuation stripped. CPF is written only when the CNPJ has no
            // digits.
            if (!string.IsNullOrEmpty(SoDigitos(evento.CNPJ)))
                XmlDaSefaz.Adicionar(infEvento, "CNPJ", SoDigitos(evento.CNPJ));
            else
                XmlDaSefaz.Adicionar(infEvento, "CPF", SoDigitos(evento.CPF));
            XmlDaSefaz.Adicionar(infEvento, "chNFe", evento.ChaveDeAcesso);
            XmlDaSefaz.Adicionar(infEvento, "dhEvento", XmlDaSefaz.DataW3C(evento.DataDoEvento));
            XmlDaSefaz.Adicionar(infEvento, "tpEvento", evento.TipoDoProcesso);
            // An empty sequence number becomes "1".
            XmlDaSefaz.Adicionar(infEvento, "nSeqEvento", string.IsNullOrEmpty(evento.nSeqEvento) ? "1" : evento.nSeqEvento);
            XmlDaSefaz.Adicionar(infEvento, "verEvento", evento.VersaoDoEvento);
            var detEvento = XmlDaSefaz.Adicionar(infEvento, "detEvento", null);
            detEvento.SetAttribute("versao", evento.VersaoDoEvento);
            XmlDaSefaz.Adicionar(detEvento, "descEvento", evento.DescricaoDoEvento);
            // The event adds its own detail elements after descEvento, so descEvento always comes
            // first.
            evento.PreencherDetalhes(detEvento);
            return documento;
        }

        public XmlDocument ObterXmlDaInutilizacao(RequisicaoDaInutilizacao requisicao)
        {
            var inutilizacao = requisicao.Inutilizacao;
            var documento = new XmlDocument();
            var inutNFe = documento.CreateElement("inutNFe", Ns);
            inutNFe.SetAttribute("versao", "4.00");
            documento.AppendChild(inutNFe);
            var infInut = XmlDaSefaz.Adicionar(inutNFe, "infInut", null);
            // Replaces the request's CNPJ and CPF with digits only, so the caller sees the
            // stripped values.
            inutilizacao.CNPJ = SoDigitos(inutilizacao.CNPJ);
            inutilizacao.CPF = SoDigitos(inutilizacao.CPF);
            infInut.SetAttribute("Id", inutilizacao.IdDaInutilizacao);
            XmlDaSefaz.Adicionar(infInut, "tpAmb", inutilizacao.tpAmb);
            XmlDaSefaz.Adicionar(infInut, "xServ", "INUTILIZAR");
            XmlDaSefaz.Adicionar(infInut, "cUF", inutilizacao.cUF.ToString("D2"));
            XmlDaSefaz.Adicionar(infInut, "ano", inutilizacao.Ano);
            // Uses the same CNPJ-over-CPF rule as events, applied to the values that were just
            // stripped.
            if (!string.IsNullOrEmpty(inutilizacao.CNPJ))
                XmlDaSefaz.Adicionar(infInut, "CNPJ", inutilizacao.CNPJ);
            else
                XmlDaSefaz.Adicionar(infInut, "CPF", inutilizacao.CPF);
            XmlDaSefaz.Adicionar(infInut, "mod", inutilizacao.mod);
            XmlDaSefaz.Adicionar(infInut, "serie", inutilizacao.serie);
            XmlDaSefaz.Adicionar(infInut, "nNFIni", inutilizacao.numeroInicial);
            XmlDaSefaz.Adicionar(infInut, "nNFFin", inutilizacao.numeroFinal);
            XmlDaSefaz.Adicionar(infInut, "xJust", inutilizacao.xJust);
            return documento;
        }

        private static string SoDigitos(string valor)
        {
            // Null becomes an empty string. Example: "12.345/6" gives "123456".
            return new string((valor ?? string.Empty).Where(char.IsDigit).ToArray());
        }
    }
}
