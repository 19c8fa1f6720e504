/*
 * Builds the detEvento content for the remaining NF-e events. Each event is paired with a request
 * class that passes the event and certificate to RequisicaoDoEvento, and a response class derived
 * from RetornoDeEventos. EventoComAutor holds the shared pieces: the author block, invariant
 * number formatting, and helpers for per-item groups and stock control groups. Most events set
 * their type code in their constructor. The ICMS extension gets its code in its request
 * constructor, and the delivery proof, delivery failure and ECONF events rely on the caller. Those
 * last three, which also cover their own cancellation, branch on that code inside
 * PreencherDetalhes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using TaxOne.Dominio.Nfe;
using TaxOne.Sefaz;

namespace TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz
{
    // Os outros eventos da NF-e, cada um com o detEvento do seu leiaute (PL_009 / PL_010, NT 2025.002), seu pedido e seu retorno.
    public abstract class EventoComAutor : ProcessoDaNfe
    {
        /// <summary>
        /// Written as verAplic. Defaults to TaxOne and can be changed per event.
        /// </summary>
        public string VerAplic { get; set; } = "TaxOne";

        /// <summary>
        /// Writes cOrgaoAutor as a two-digit code (cUF 5 gives "05"). It then writes tpAutor only
        /// when a value is passed, then verAplic. Callers that pass null get no tpAutor element.
        /// </summary>
        protected void Autor(XmlElement detEvento, short? tpAutor)
        {
            XmlDaSefaz.Adicionar(detEvento, "cOrgaoAutor", cUF.ToString("D2"));
            if (tpAutor.HasValue)
                XmlDaSefaz.Adicionar(detEvento, "tpAutor", tpAutor.Value);
            XmlDaSefaz.Adicionar(detEvento, "verAplic", VerAplic);
        }

        /// <summary>
        /// The invariant culture keeps a dot as the decimal separator with two decimals: 10.5
        /// becomes "10.50", never "10,50".
        /// </summary>
        protected static string Valor(decimal valor)
        {
            return valor.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Quantities get four decimals, so 3 becomes "3.0000".
        /// </summary>
        protected static string Quantidade(decimal valor)
        {
            return valor.ToString("0.0000", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Appends a named group under detEvento and sets its nItem attribute, e.g. nItem="3". The
        /// caller fills the returned group afterwards.
        /// </summary>
        protected static XmlElement Item(XmlElement detEvento, string grupo, int nItem)
        {
            var item = XmlDaSefaz.Adicionar(detEvento, grupo, null);
            item.SetAttribute("nItem", nItem.ToString());
            return item;
        }

        /// <summary>
        /// Writes gControleEstoque with a quantity element and a unit element, both named by the
        /// caller. This lets one helper serve qtde/unidade, qComb/uComb and the other pairs. The
        /// quantity goes through Quantidade; the unit is written as given.
        /// </summary>
        protected static void Estoque(XmlElement item, string quantidade, decimal q, string unidade, string u)
        {
            var estoque = XmlDaSefaz.Adicionar(item, "gControleEstoque", null);
            XmlDaSefaz.Adicionar(estoque, quantidade, Quantidade(q));
            XmlDaSefaz.Adicionar(estoque, unidade, u);
        }
    }

    // 111500/111501 pedido de prorrogação do ICMS (remessa para industrialização), 111502/111503 cancelamento do pedido.
    public class EventoDeProrrogacaoIcms : ProcessoDaNfe
    {
        public string nProt { get; set; }
        public string IdPedido { get; set; }
        public string IdPedidoCancelamento { get; set; }
        /// <summary>
        /// When positive, RequisicaoDaProrrogacao uses this as the type code in place of the choice
        /// made from EhEnvioCancel.
        /// </summary>
        public int TipoEvento { get; set; }
        public int DescEvento { get; set; }
        public bool EhEnvioCancel { get; set; }
        public List<ItemProrrogacaoIcms> ItensProrrogacaoIcms { get; set; } = new List<ItemProrrogacaoIcms>();
        public short serie { get; set; }
        public long numeroInicial { get; set; }
        public long numeroFinal { get; set; }
        public DateTime DataInclusao { get; set; }

        /// <summary>
        /// The event always goes to the national body 91, whatever the note's state.
        /// </summary>
        public override short OrgaoDoEvento => 91;

        /// <summary>
        /// The description follows EhEnvioCancel, not the type code.
        /// </summary>
        public override string DescricaoDoEvento => EhEnvioCancel ? "Cancelamento de Pedido de Prorrogação" : "Pedido de Prorrogação";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            // A cancellation writes only idPedidoCancelado, taken from IdPedido, and nProt. The
            // item list is ignored.
            if (EhEnvioCancel)
            {
                XmlDaSefaz.Adicionar(detEvento, "idPedidoCancelado", IdPedido);
                XmlDaSefaz.Adicionar(detEvento, "nProt", nProt);
                return;
            }

            XmlDaSefaz.Adicionar(detEvento, "nProt", nProt);
            // One itemPedido is written per item; an empty list leaves only nProt. Item number and
            // quantity are strings written as given, so the caller must format them.
            foreach (var item in ItensProrrogacaoIcms)
            {
                var pedido = XmlDaSefaz.Adicionar(detEvento, "itemPedido", null);
                pedido.SetAttribute("numItem", item.ItemNum);
                XmlDaSefaz.Adicionar(pedido, "qtdeItem", item.Quantidade);
            }
        }
    }

    /// <summary>
    /// Both values are text and are neither formatted nor checked here.
    /// </summary>
    public class ItemProrrogacaoIcms
    {
        public string ItemNum { get; set; }
        public string Quantidade { get; set; }
    }

    public class RequisicaoDaProrrogacao : RequisicaoDoEvento
    {
        public RequisicaoDaProrrogacao(EventoDeProrrogacaoIcms evento, X509Certificate2 certificado) : base(evento, certificado)
        {
            // This body runs after the base constructor. A positive TipoEvento, e.g. 111501, is
            // used as it is. Otherwise a cancellation gets 111502 and a request gets 111500.
            evento.TipoDoProcesso = evento.TipoEvento > 0 ? evento.TipoEvento.ToString() : evento.EhEnvioCancel ? "111502" : "111500";
        }
    }

    /// <summary>
    /// Adds no members; it only gives this event a response type of its own over RetornoDeEventos.
    /// </summary>
    public class RetornoDaProrrogacaoDoIcms : RetornoDeEventos
    {
    }

    // 110130 comprovante de entrega (canhoto digital) e 110131 o seu cancelamento.
    public class EventoDeCanhotoDigital : EventoComAutor
    {
        /// <summary>
        /// Delivery time is passed as text, so the caller supplies it already formatted.
        /// </summary>
        public string DataHoraEntrega { get; set; }
        public string NumeroDocumentoAssinanteComprovante { get; set; }
        public string AssinanteComprovante { get; set; }
        public string LatGPS { get; set; }
        public string LongGPS { get; set; }
        /// <summary>
        /// Sent as Base64. When it is null, null is passed on to Adicionar.
        /// </summary>
        public byte[] HashComprovante { get; set; }
        public string nProt { get; set; }

        /// <summary>
        /// No constructor sets the type. 110131 selects the cancellation, and any other value is
        /// filled as a delivery proof.
        /// </summary>
        public override string DescricaoDoEvento => TipoDoProcesso == "110131" ? "Cancelamento Comprovante de Entrega da NF-e" : "Comprovante de Entrega da NF-e";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            // The author block with tpAutor 1 comes first in both branches.
            Autor(detEvento, 1);
            if (TipoDoProcesso == "110131")
            {
                // The cancellation carries only the protocol of the event being cancelled.
                XmlDaSefaz.Adicionar(detEvento, "nProtEvento", nProt);
                return;
            }

            XmlDaSefaz.Adicionar(detEvento, "dhEntrega", DataHoraEntrega);
            XmlDaSefaz.Adicionar(detEvento, "nDoc", NumeroDocumentoAssinanteComprovante);
            XmlDaSefaz.Adicionar(detEvento, "xNome", AssinanteComprovante);
            // Coordinates are written only as a pair; if either one is empty, both are left out.
            if (!string.IsNullOrEmpty(LatGPS) && !string.IsNullOrEmpty(LongGPS))
            {
                XmlDaSefaz.Adicionar(detEvento, "latGPS", LatGPS);
                XmlDaSefaz.Adicionar(detEvento, "longGPS", LongGPS);
            }

            XmlDaSefaz.Adicionar(detEvento, "hashComprovante", HashComprovante == null ? null : Convert.ToBase64String(HashComprovante));
            // The hash timestamp is the event's DataDoEvento, not a separate value.
            XmlDaSefaz.Adicionar(detEvento, "dhHashComprovante", XmlDaSefaz.DataW3C(DataDoEvento));
        }
    }

    public class RequisicaoDoCanhotoDigital : RequisicaoDoEvento
    {
        /// <summary>
        /// Passes the event and certificate to RequisicaoDoEvento unchanged, so the type code must
        /// already be set on the event.
        /// </summary>
        public RequisicaoDoCanhotoDigital(EventoDeCanhotoDigital evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RetornoCanhotoDigital : RetornoDeEventos
    {
    }

    public class RetornoCancelamentoCanhotoDigital : RetornoDeEventos
    {
    }

    // 110192 insucesso na entrega e 110193 o seu cancelamento.
    public class EventoInsucessoDeEntrega : EventoComAutor
    {
        /// <summary>
        /// The attempt time is preformatted text, as in the delivery proof.
        /// </summary>
        public string DataHoraFalhaEntrega { get; set; }
        public int NumeroTentativa { get; set; }
        public int MotivoFalhaEntrega { get; set; }
        public string MensagemFalhaEntrega { get; set; }
        public string LatGPS { get; set; }
        public string LongGPS { get; set; }
        public byte[] HashMotivoFalhaEntrega { get; set; }
        public string HashDataHoraFalhaEntrega { get; set; }
        public string nProt { get; set; }

        /// <summary>
        /// As with the delivery proof, the caller sets the type, and 110193 selects the
        /// cancellation.
        /// </summary>
        public override string DescricaoDoEvento => TipoDoProcesso == "110193" ? "Cancelamento Insucesso na Entrega da NF-e" : "Insucesso na Entrega da NF-e";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            // No tpAutor here: only cOrgaoAutor and verAplic are written before the branch.
            Autor(detEvento, null);
            if (TipoDoProcesso == "110193")
            {
                XmlDaSefaz.Adicionar(detEvento, "nProtEvento", nProt);
                return;
            }

            XmlDaSefaz.Adicionar(detEvento, "dhTentativaEntrega", DataHoraFalhaEntrega);
            // A zero or negative attempt number leaves nTentativa out.
            if (NumeroTentativa > 0)
                XmlDaSefaz.Adicionar(detEvento, "nTentativa", NumeroTentativa);
            XmlDaSefaz.Adicionar(detEvento, "tpMotivo", MotivoFalhaEntrega);
            // The free-text reason is written only for motive 4; for any other motive,
            // MensagemFalhaEntrega is ignored.
            if (MotivoFalhaEntrega == 4)
                XmlDaSefaz.Adicionar(detEvento, "xJustMotivo", MensagemFalhaEntrega);
            if (!string.IsNullOrEmpty(LatGPS) && !string.IsNullOrEmpty(LongGPS))
            {
                XmlDaSefaz.Adicionar(detEvento, "latGPS", LatGPS);
                XmlDaSefaz.Adicionar(detEvento, "longGPS", LongGPS);
            }

            // Same Base64 handling as the delivery proof hash.
            XmlDaSefaz.Adicionar(detEvento, "hashTentativaEntrega", HashMotivoFalhaEntrega == null ? null : Convert.ToBase64String(HashMotivoFalhaEntrega));
            // Unlike the delivery proof, the hash time is a string from the caller, and it is left
            // out when empty.
            if (!string.IsNullOrEmpty(HashDataHoraFalhaEntrega))
                XmlDaSefaz.Adicionar(detEvento, "dhHashTentativaEntrega", HashDataHoraFalhaEntrega);
        }
    }

    public class RequisicaoDoEventoInsucessoEntrega : RequisicaoDoEvento
    {
        public RequisicaoDoEventoInsucessoEntrega(EventoInsucessoDeEntrega evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RetornoInsucessoEntrega : RetornoDeEventos
    {
    }

    // 110750 ECONF (conciliação financeira) e 110751 o seu cancelamento.
    public class EventoEconf : EventoComAutor
    {
        /// <summary>
        /// Each entry becomes one detPag group, in list order.
        /// </summary>
        public List<PagamentoEconf> Pagamentos { get; set; } = new List<PagamentoEconf>();
        public string nProt { get; set; }

        /// <summary>
        /// The caller sets the type, and only 110751 is treated as the cancellation.
        /// </summary>
        public override string DescricaoDoEvento => TipoDoProcesso == "110751" ? "Cancelamento Conciliação Financeira" : "ECONF";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            // Writes verAplic directly, with no cOrgaoAutor or tpAutor, so Autor is not used for
            // this event.
            XmlDaSefaz.Adicionar(detEvento, "verAplic", VerAplic);
            if (TipoDoProcesso == "110751")
            {
                XmlDaSefaz.Adicionar(detEvento, "nProtEvento", nProt);
                return;
            }

            foreach (var pagamento in Pagamentos)
            {
                // One detPag per payment. An empty list leaves only verAplic.
                var detPag = XmlDaSefaz.Adicionar(detEvento, "detPag", null);
                if (!string.IsNullOrEmpty(pagamento.IndicadorDePagamento))
                    XmlDaSefaz.Adicionar(detPag, "indPag", pagamento.IndicadorDePagamento);
                XmlDaSefaz.Adicionar(detPag, "tPag", pagamento.MeioDePagamento);
                if (!string.IsNullOrEmpty(pagamento.DescricaoPagamento))
                    XmlDaSefaz.Adicionar(detPag, "xPag", pagamento.DescricaoPagamento);
                XmlDaSefaz.Adicionar(detPag, "vPag", pagamento.ValorPago);
                // The payment date is written as a date only, year-month-day.
                XmlDaSefaz.Adicionar(detPag, "dPag", pagamento.DataPagamento.ToString("yyyy-MM-dd"));
                // UFPag, CNPJIF, tBand and cAut are all nested under this test. Without CNPJPag
                // none of them is written, even if they are set. UFPag is written whenever CNPJPag
                // is.
                if (!string.IsNullOrEmpty(pagamento.CnpjQueProcessouOPagamento))
                {
                    XmlDaSefaz.Adicionar(detPag, "CNPJPag", pagamento.CnpjQueProcessouOPagamento);
                    XmlDaSefaz.Adicionar(detPag, "UFPag", pagamento.UfPagamentoProcessado);
                    if (!string.IsNullOrEmpty(pagamento.CnpjInstituicaoFinanceira))
                        XmlDaSefaz.Adicionar(detPag, "CNPJIF", pagamento.CnpjInstituicaoFinanceira);
                    if (!string.IsNullOrEmpty(pagamento.BandeiraDoCartao))
                        XmlDaSefaz.Adicionar(detPag, "tBand", pagamento.BandeiraDoCartao);
                    if (!string.IsNullOrEmpty(pagamento.NumeroAutorizacao))
                        XmlDaSefaz.Adicionar(detPag, "cAut", pagamento.NumeroAutorizacao);
                }

                // The receiver's CNPJ and UF are written together, and only when the CNPJ is
                // present.
                if (!string.IsNullOrEmpty(pagamento.CnpjPagamentoRecebido))
                {
                    XmlDaSefaz.Adicionar(detPag, "CNPJReceb", pagamento.CnpjPagamentoRecebido);
                    XmlDaSefaz.Adicionar(detPag, "UFReceb", pagamento.UfPagamentoRecebido);
                }
            }
        }
    }

    public class RequisicaoDoEventoEconf : RequisicaoDoEvento
    {
        public RequisicaoDoEventoEconf(EventoEconf evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RetornoEconf : RetornoDeEventos
    {
        /// <summary>
        /// Returns the first event in the response, or null when the response lists none.
        /// </summary>
        public RetornoDoEvento RetornoDoEvento => RetornosDosEventos.Count > 0 ? RetornosDosEventos[0] : null;
    }

    // 110150 ator interessado na NF-e (transportador autorizado a baixar o XML).
    public class EventoAtorInteressadoNfe : EventoComAutor
    {
        public const string CondicaoDeUso = "O emitente ou destinatário da NF-e, declara que permite o transportador declarado no campo CNPJ/CPF deste evento a autorizar os transportadores subcontratados ou redespachados a terem acesso ao download da NF-e";

        public EventoAtorInteressadoNfe()
        {
            TipoDoProcesso = "110150";
        }

        public string CpfCnpj { get; set; }
        public bool PermitirCpfCnpjCompartilharNfe { get; set; }

        public override string DescricaoDoEvento => "Ator interessado na NF-e";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            Autor(detEvento, 1);
            // Keeps digits only, so "123.456.789-01" becomes "12345678901" and a null document
            // becomes empty.
            var documento = new string((CpfCnpj ?? string.Empty).Where(char.IsDigit).ToArray());
            var autXML = XmlDaSefaz.Adicionar(detEvento, "autXML", null);
            // Exactly 11 digits are written as CPF. Any other length, including zero, is written
            // as CNPJ.
            XmlDaSefaz.Adicionar(autXML, documento.Length == 11 ? "CPF" : "CNPJ", documento);
            // tpAutorizacao is 1 or 0, and the conditions-of-use text follows only when sharing is
            // allowed.
            XmlDaSefaz.Adicionar(detEvento, "tpAutorizacao", PermitirCpfCnpjCompartilharNfe ? 1 : 0);
            if (PermitirCpfCnpjCompartilharNfe)
                XmlDaSefaz.Adicionar(detEvento, "xCondUso", CondicaoDeUso);
        }
    }

    public class RequisicaoDoEventoAtorInteresseNfe : RequisicaoDoEvento
    {
        public RequisicaoDoEventoAtorInteresseNfe(EventoAtorInteressadoNfe evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RetornoAtorInteressadoNfe : RetornoDeEventos
    {
    }

    // 110001 cancelamento de evento (reforma tributária).
    public class EventoCancelamentoDeEvento : EventoComAutor
    {
        public EventoCancelamentoDeEvento()
        {
            TipoDoProcesso = "110001";
        }

        public string TpEventoAut { get; set; }
        public string NProtEvento { get; set; }

        public override string DescricaoDoEvento => "Cancelamento de Evento";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            // Author block without tpAutor. The type and protocol of the event being cancelled are
            // written as the given text.
            Autor(detEvento, null);
            XmlDaSefaz.Adicionar(detEvento, "tpEventoAut", TpEventoAut);
            XmlDaSefaz.Adicionar(detEvento, "nProtEvento", NProtEvento);
        }
    }

    public class RequisicaoDoEventoCancelamentoDeEvento : RequisicaoDoEvento
    {
        public RequisicaoDoEventoCancelamentoDeEvento(EventoCancelamentoDeEvento evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RetornoCancelamentoDeEvento : RetornoDeEventos
    {
    }

    // 112110 informação de efetivo pagamento integral (fornecedor).
    public class EventoPagamentoIntegralCreditoPresumido : EventoComAutor
    {
        public EventoPagamentoIntegralCreditoPresumido()
        {
            TipoDoProcesso = "112110";
        }

        public override string DescricaoDoEvento => "Informação de efetivo pagamento integral para liberar crédito presumido do adquirente";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            Autor(detEvento, 1);
            // indQuitacao is always 1, and the event carries nothing else beyond the author block.
            XmlDaSefaz.Adicionar(detEvento, "indQuitacao", 1);
        }
    }

    public class RequisicaoDoEventoPagamentoIntegralCreditoPresumido : RequisicaoDoEvento
    {
        public RequisicaoDoEventoPagamentoIntegralCreditoPresumido(EventoPagamentoIntegralCreditoPresumido evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RetornoPagamentoIntegralCreditoPresumido : RetornoDeEventos
    {
    }

    // 112120 importação em ALC/ZFM não convertida em isenção.
    public class EventoImportacaoAlcZfmNaoConvertidaIsencao : EventoComAutor
    {
        public EventoImportacaoAlcZfmNaoConvertidaIsencao()
        {
            TipoDoProcesso = "112120";
        }

        public List<ItemConsumoImportacaoAlcZfm> Itens { get; set; } = new List<ItemConsumoImportacaoAlcZfm>();

        public override string DescricaoDoEvento => "Importação em ALC/ZFM não convertida em isenção";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            Autor(detEvento, 1);
            // Each item becomes a gConsumo group holding its amounts with two decimals and a
            // qtde/unidade stock block. An empty list leaves only the author block.
            foreach (var item in Itens)
            {
                var grupo = Item(detEvento, "gConsumo", item.NItem);
                XmlDaSefaz.Adicionar(grupo, "vIBS", Valor(item.VIBS));
                XmlDaSefaz.Adicionar(grupo, "vCBS", Valor(item.VCBS));
                Estoque(grupo, "qtde", item.Qtde, "unidade", item.Unidade);
            }
        }
    }

    public class RequisicaoDoEventoImportacaoAlcZfmNaoConvertidaIsencao : RequisicaoDoEvento
    {
        public RequisicaoDoEventoImportacaoAlcZfmNaoConvertidaIsencao(EventoImportacaoAlcZfmNaoConvertidaIsencao evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RetornoImportacaoAlcZfmNaoConvertidaIsencao : RetornoDeEventos
    {
    }

    // 112130 perecimento, perda, roubo ou furto no transporte contratado pelo fornecedor.
    public class EventoPerecimentoPerdaTransporteFornecedor : EventoComAutor
    {
        public EventoPerecimentoPerdaTransporteFornecedor()
        {
            TipoDoProcesso = "112130";
        }

        public List<ItemPerecimentoPerdaTransporteFornecedor> Itens { get; set; } = new List<ItemPerecimentoPerdaTransporteFornecedor>();

        public override string DescricaoDoEvento => "Perecimento, perda, roubo ou furto durante o transporte contratado pelo fornecedor";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            Autor(detEvento, 1);
            foreach (var item in Itens)
            {
                var grupo = Item(detEvento, "gPerecimento", item.NItem);
                XmlDaSefaz.Adicionar(grupo, "vIBS", Valor(item.VIBS));
                XmlDaSefaz.Adicionar(grupo, "vCBS", Valor(item.VCBS));
                // Built inline rather than with Estoque, because this stock block also carries the
                // reversal amounts VIBSEstorno and VCBSEstorno after the unit. The names vIBS and
                // vCBS appear at both levels with different values.
                var estoque = XmlDaSefaz.Adicionar(grupo, "gControleEstoque", null);
                XmlDaSefaz.Adicionar(estoque, "qPerecimento", Quantidade(item.QPerecimento));
                XmlDaSefaz.Adicionar(estoque, "uPerecimento", item.UPerecimento);
                XmlDaSefaz.Adicionar(estoque, "vIBS", Valor(item.VIBSEstorno));
                XmlDaSefaz.Adicionar(estoque, "vCBS", Valor(item.VCBSEstorno));
            }
        }
    }

    public class RequisicaoDoEventoPerecimentoPerdaTransporteFornecedor : RequisicaoDoEvento
    {
        public RequisicaoDoEventoPerecimentoPerdaTransporteFornecedor(EventoPerecimentoPerdaTransporteFornecedor evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RetornoPerecimentoPerdaTransporteFornecedor : RetornoDeEventos
    {
    }

    // 112140 fornecimento não realizado com pagamento antecipado.
    public class EventoFornecimentoNaoRealizadoPagamentoAntecipado : EventoComAutor
    {
        public EventoFornecimentoNaoRealizadoPagamentoAntecipado()
        {
            TipoDoProcesso = "112140";
        }

        public List<ItemFornecimentoNaoRealizadoPagamentoAntecipado> Itens { get; set; } = new List<ItemFornecimentoNaoRealizadoPagamentoAntecipado>();

        public override string DescricaoDoEvento => "Fornecimento não realizado com pagamento antecipado";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            Autor(detEvento, 1);
            foreach (var item in Itens)
            {
                // Same shape as gConsumo, with the stock pair named qNaoFornecida and
                // uNaoFornecida.
                var grupo = Item(detEvento, "gItemNaoFornecido", item.NItem);
                XmlDaSefaz.Adicionar(grupo, "vIBS", Valor(item.VIBS));
                XmlDaSefaz.Adicionar(grupo, "vCBS", Valor(item.VCBS));
                Estoque(grupo, "qNaoFornecida", item.QNaoFornecida, "uNaoFornecida", item.UNaoFornecida);
            }
        }
    }

    public class RequisicaoDoEventoFornecimentoNaoRealizadoPagamentoAntecipado : RequisicaoDoEvento
    {
        public RequisicaoDoEventoFornecimentoNaoRealizadoPagamentoAntecipado(EventoFornecimentoNaoRealizadoPagamentoAntecipado evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RetornoFornecimentoNaoRealizadoPagamentoAntecipado : RetornoDeEventos
    {
    }

    // 112150 atualização da data de previsão de entrega.
    public class EventoPrevisaoEntrega : EventoComAutor
    {
        public EventoPrevisaoEntrega()
        {
            TipoDoProcesso = "112150";
        }

        public DateTime DPrevEntrega { get; set; }

        public override string DescricaoDoEvento => "Atualização da Data de Previsão de Entrega";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            Autor(detEvento, 1);
            // Written as a date only, year-month-day; an unset DateTime gives "0001-01-01".
            XmlDaSefaz.Adicionar(detEvento, "dPrevEntrega", DPrevEntrega.ToString("yyyy-MM-dd"));
        }
    }

    public class RequisicaoDoEventoPrevisaoEntrega : RequisicaoDoEvento
    {
        public RequisicaoDoEventoPrevisaoEntrega(EventoPrevisaoEntrega evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RetornoPrevisaoEntrega : RetornoDeEventos
    {
    }

    // 211110 solicitação de apropriação de crédito presumido.
    public class EventoApropriacaoCreditoPresumido : EventoComAutor
    {
        public EventoApropriacaoCreditoPresumido()
        {
            TipoDoProcesso = "211110";
        }

        /// <summary>
        /// Defaults to 2, but unlike the other events here with a fixed author type, it can be
        /// changed per event.
        /// </summary>
        public short TpAutor { get; set; } = 2;
        public List<ItemApropriacaoCreditoPresumido> Itens { get; set; } = new List<ItemApropriacaoCreditoPresumido>();

        public override string DescricaoDoEvento => "Solicitação de Apropriação de crédito presumido";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            Autor(detEvento, TpAutor);
            foreach (var item in Itens)
            {
                var grupo = Item(detEvento, "gCredPres", item.NItem);
                // The base amount is written with two decimals before the IBS and CBS groups.
                XmlDaSefaz.Adicionar(grupo, "vBC", Valor(item.VBCCredPres));
                // The same cCredPres code goes into both the IBS group and the CBS group.
                Credito(grupo, "gIBS", item.CCredPres, item.PCredPresIBS, item.VCredPresIBS);
                Credito(grupo, "gCBS", item.CCredPres, item.PCredPresCBS, item.VCredPresCBS);
            }
        }

        private static void Credito(XmlElement item, string nome, string cCredPres, decimal? pCredPres, decimal? vCredPres)
        {
            // A tax with neither a percentage nor a value gets no group at all. If only one of
            // them is given, the other is written as zero. For example, value 12.3 with no
            // percentage gives pCredPres "0.0000" and vCredPres "12.30".
            if (!pCredPres.HasValue && !vCredPres.HasValue)
                return;
            var grupo = XmlDaSefaz.Adicionar(item, nome, null);
            XmlDaSefaz.Adicionar(grupo, "cCredPres", cCredPres);
            XmlDaSefaz.Adicionar(grupo, "pCredPres", (pCredPres ?? 0m).ToString("0.0000", CultureInfo.InvariantCulture));
            XmlDaSefaz.Adicionar(grupo, "vCredPres", Valor(vCredPres ?? 0m));
        }
    }

    public class RequisicaoDoEventoApropriacaoCreditoPresumido : RequisicaoDoEvento
    {
        public RequisicaoDoEventoApropriacaoCreditoPresumido(EventoApropriacaoCreditoPresumido evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RetornoApropriacaoCreditoPresumido : RetornoDeEventos
    {
    }

    // 211124 perecimento, perda, roubo ou furto no transporte contratado pelo adquirente.
    public class EventoPerecimentoPerdaTransporteAdquirente : EventoComAutor
    {
        public EventoPerecimentoPerdaTransporteAdquirente()
        {
            TipoDoProcesso = "211124";
        }

        public List<ItemPerecimentoPerdaTransporteAdquirente> Itens { get; set; } = new List<ItemPerecimentoPerdaTransporteAdquirente>();

        public override string DescricaoDoEvento => "Perecimento, perda, roubo ou furto durante o transporte contratado pelo adquirente";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            // Same layout as the supplier version, but with tpAutor 2 and no reversal amounts in
            // the stock block.
            Autor(detEvento, 2);
            foreach (var item in Itens)
            {
                var grupo = Item(detEvento, "gPerecimento", item.NItem);
                XmlDaSefaz.Adicionar(grupo, "vIBS", Valor(item.VIBS));
                XmlDaSefaz.Adicionar(grupo, "vCBS", Valor(item.VCBS));
                Estoque(grupo, "qPerecimento", item.QPerecimento, "uPerecimento", item.UPerecimento);
            }
        }
    }

    public class RequisicaoDoEventoPerecimentoPerdaTransporteAdquirente : RequisicaoDoEvento
    {
        public RequisicaoDoEventoPerecimentoPerdaTransporteAdquirente(EventoPerecimentoPerdaTransporteAdquirente evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RetornoPerecimentoPerdaTransporteAdquirente : RetornoDeEventos
    {
    }

    // 211128 aceite de débito na apuração por emissão de nota de crédito.
    public class EventoAceiteDebitoNotaCredito : EventoComAutor
    {
        public EventoAceiteDebitoNotaCredito()
        {
            TipoDoProcesso = "211128";
        }

        public int IndAceitacao { get; set; }

        public override string DescricaoDoEvento => "Aceite de débito na apuração por emissão de nota de crédito";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            Autor(detEvento, 2);
            // The integer is written as it stands; no range is checked here.
            XmlDaSefaz.Adicionar(detEvento, "indAceitacao", IndAceitacao);
        }
    }

    public class RequisicaoDoEventoAceiteDebitoNotaCredito : RequisicaoDoEvento
    {
        public RequisicaoDoEventoAceiteDebitoNotaCredito(EventoAceiteDebitoNotaCredito evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RetornoAceiteDebitoNotaCredito : RetornoDeEventos
    {
    }

    // 211130 imobilização de item.
    public class EventoImobilizacaoDeItem : EventoComAutor
    {
        public EventoImobilizacaoDeItem()
        {
            TipoDoProcesso = "211130";
        }

        public List<ItemImobilizacao> Itens { get; set; } = new List<ItemImobilizacao>();

        public override string DescricaoDoEvento => "Imobilização de Item";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            // Uses the same tpAutor 2 as every 211xxx event in this file.
            Autor(detEvento, 2);
            foreach (var item in Itens)
            {
                var grupo = Item(detEvento, "gImobilizacao", item.NItem);
                XmlDaSefaz.Adicionar(grupo, "vIBS", Valor(item.VIBS));
                XmlDaSefaz.Adicionar(grupo, "vCBS", Valor(item.VCBS));
                Estoque(grupo, "qImobilizado", item.QImobilizado, "uImobilizado", item.UImobilizado);
            }
        }
    }

    public class RequisicaoDoEventoImobilizacaoDeItem : RequisicaoDoEvento
    {
        public RequisicaoDoEventoImobilizacaoDeItem(EventoImobilizacaoDeItem evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RetornoImobilizacaoDeItem : RetornoDeEventos
    {
    }

    // 211140 solicitação de apropriação de crédito de combustível.
    public class EventoApropriacaoCreditoCombustivel : EventoComAutor
    {
        public EventoApropriacaoCreditoCombustivel()
        {
            TipoDoProcesso = "211140";
        }

        public List<ItemApropriacaoCreditoCombustivel> Itens { get; set; } = new List<ItemApropriacaoCreditoCombustivel>();

        public override string DescricaoDoEvento => "Solicitação de Apropriação de Crédito de Combustível";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            Autor(detEvento, 2);
            foreach (var item in Itens)
            {
                var grupo = Item(detEvento, "gConsumoComb", item.NItem);
                XmlDaSefaz.Adicionar(grupo, "vIBS", Valor(item.VIBS));
                XmlDaSefaz.Adicionar(grupo, "vCBS", Valor(item.VCBS));
                // The stock pair for fuel is named qComb and uComb.
                Estoque(grupo, "qComb", item.QComb, "uComb", item.UComb);
            }
        }
    }

    public class RequisicaoDoEventoApropriacaoCreditoCombustivel : RequisicaoDoEvento
    {
        public RequisicaoDoEventoApropriacaoCreditoCombustivel(EventoApropriacaoCreditoCombustivel evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RetornoApropriacaoCreditoCombustivel : RetornoDeEventos
    {
    }

    // 211150 solicitação de apropriação de crédito para bens e serviços que dependem de atividade do adquirente.
    public class EventoApropriacaoCreditoBensServicos : EventoComAutor
    {
        public EventoApropriacaoCreditoBensServicos()
        {
            TipoDoProcesso = "211150";
        }

        public List<ItemApropriacaoCreditoBensServicos> Itens { get; set; } = new List<ItemApropriacaoCreditoBensServicos>();

        public override string DescricaoDoEvento => "Solicitação de Apropriação de Crédito para bens e serviços que dependem de atividade do adquirente";

        public override void PreencherDetalhes(XmlElement detEvento)
        {
            Autor(detEvento, 2);
            foreach (var item in Itens)
            {
                // No stock block here: each item carries only the credit amounts vCredIBS and
                // vCredCBS, with two decimals.
                var grupo = Item(detEvento, "gCredito", item.NItem);
                XmlDaSefaz.Adicionar(grupo, "vCredIBS", Valor(item.VCredIBS));
                XmlDaSefaz.Adicionar(grupo, "vCredCBS", Valor(item.VCredCBS));
            }
        }
    }

    public class RequisicaoDoEventoApropriacaoCreditoBensServicos : RequisicaoDoEvento
    {
        public RequisicaoDoEventoApropriacaoCreditoBensServicos(EventoApropriacaoCreditoBensServicos evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RetornoApropriacaoCreditoBensServicos : RetornoDeEventos
    {
    }
}
