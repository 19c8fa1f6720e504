/*
 * Sends one already-persisted tax-reform event to SEFAZ and turns the answer into a history
 * record. Enviar checks the event type, loads the event process, the company and a certificate,
 * and then calls ExecutarPedidoNaSefaz. That method picks one Enviar* method per type. Each
 * Enviar* method reads the typed event and its persisted rows through EventProcessService, builds
 * the header with CriarCabecalho, copies the item rows, and calls the authorization service. The
 * return then passes through NormalizarRetornoQuandoProcessado before CriarHistorico runs, so the
 * history stores the XML as it stands after normalization.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using InvoiceOne.DI;
using InvoiceOne.DI.Events.Schemes;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.Tipos;
using DocsEventoPagamentoIntegral = TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.EventoPagamentoIntegralCreditoPresumido;
using DocsEventoImportacaoAlcZfm = TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.EventoImportacaoAlcZfmNaoConvertidaIsencao;
using DocsEventoPerecimentoPerda = TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.EventoPerecimentoPerdaTransporteFornecedor;
using DocsEventoFornecimentoNaoRealizado = TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.EventoFornecimentoNaoRealizadoPagamentoAntecipado;
using DocsEventoPrevisaoEntrega = TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.EventoPrevisaoEntrega;
using DocsEventoApropriacaoCreditoPresumido = TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.EventoApropriacaoCreditoPresumido;
using DocsEventoCancelamentoEvento = TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.EventoCancelamentoDeEvento;
using Nampula.DI;

namespace InvoiceOne.DI.Events.ReformaTributaria
{
    /// <summary>
    /// Comunicação/Envio dos Eventos da Reforma Tributária.
    ///
    /// Toma o evento persistido (EventProcessNfe + tabelas Process*Item),
    /// monta a requisição tipada do evento e envia para a SEFAZ (Ambiente Nacional).
    ///
    /// O despacho para o método tipado correto é feito por tipo de evento e o retorno
    /// é devolvido junto com o histórico montado.
    /// </summary>
    public class ServicoDeComunicacaoEventosReformaTributaria
    {
        /// <summary>
        /// Top-level cStat value that makes NormalizarRetornoQuandoProcessado build and store the
        /// procEventoNFe XML; with any other cStat the return XML is kept as received.
        /// </summary>
        private const int StatusEventoProcessado = 128;

        /// <summary>
        /// Gives, for a single event id, the typed event with lot id, access key and sequence, plus
        /// the persisted item or detail rows that each Enviar* method maps.
        /// </summary>
        private readonly EventProcessService _eventProcessService;
        /// <summary>
        /// Gives the company record whose IBGE code and tax ids (CNPJ and CPF) fill every request
        /// header.
        /// </summary>
        private readonly InvoiceOne.DI.Companies.CompanySourceService _companySourceService;
        /// <summary>
        /// Loads the certificate by company id; it is handed unchanged to each typed request
        /// constructor.
        /// </summary>
        private readonly InvoiceOne.DI.Importers.DFe.ServicoDoCertificado _servicoDoCertificado;
        /// <summary>
        /// Performs the actual SEFAZ call. Enviar passes it down as a parameter to every Enviar*
        /// method, so they do not read the field themselves.
        /// </summary>
        private readonly TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.IServicoDeAutorizacaoDeNotaFiscalEletronica _servicoDeAutorizacao;

        public ServicoDeComunicacaoEventosReformaTributaria(
            EventProcessService eventProcessService,
            InvoiceOne.DI.Companies.CompanySourceService companySourceService,
            InvoiceOne.DI.Importers.DFe.ServicoDoCertificado servicoDoCertificado,
            TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.IServicoDeAutorizacaoDeNotaFiscalEletronica servicoDeAutorizacao)
        {
            // Each dependency is checked here, so a missing one fails when the service is built
            // rather than halfway through a send.
            _eventProcessService = eventProcessService ?? throw new ArgumentNullException(nameof(eventProcessService));
            _companySourceService = companySourceService ?? throw new ArgumentNullException(nameof(companySourceService));
            _servicoDoCertificado = servicoDoCertificado ?? throw new ArgumentNullException(nameof(servicoDoCertificado));
            _servicoDeAutorizacao = servicoDeAutorizacao ?? throw new ArgumentNullException(nameof(servicoDeAutorizacao));
        }

        /// <summary>
        /// Envia o evento informado (já persistido) à SEFAZ e devolve o retorno.
        /// </summary>
        /// <param name="eventId">Id do EventProcessNfe.</param>
        /// <param name="setting">Configuração de versão/ambiente ativa.</param>
        /// <param name="tipoEvento">Tipo do evento (EventTypeEnum).</param>
        public ResultadoEnvioEventoReformaTributaria Enviar(
            int eventId,
            InvoiceOne.DI.Settings.SettingCompany setting,
            EventTypeEnum tipoEvento)
        {
            // This guard runs before any database access, so an event type outside the reform set
            // throws without loading the process, company or certificate.
            if (!EventoReformaTributariaTipos.Contem(tipoEvento))
            {
                throw new InvalidOperationException(
                    $"O evento [{tipoEvento}] não pertence à Reforma Tributária.");
            }

            // The persisted event header; its CompanyId selects both the company and the
            // certificate. It is also passed on for the presumed-credit case and used when
            // building the history.
            var eventProcess = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Processo");
            var empresa = _companySourceService.GetByKey(eventProcess.CompanyId);
            var certificado = _servicoDoCertificado.CarregarCertificadoMais(eventProcess.CompanyId);
            // The result is typed as the base RetornoDaNfe, so CriarHistorico later recovers the
            // per-event return list by matching the concrete type in ObterRetornosDosEventos.
            TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoDaNfe retorno =
                ExecutarPedidoNaSefaz(tipoEvento, eventId, eventProcess, empresa, setting, certificado,
                                      _servicoDeAutorizacao);
            // Must run before CriarHistorico. The history zips XmlRetorno and XmlProcEvento, and
            // with cStat 128 this call can replace XmlRetorno with the assembled procEventoNFe.
            NormalizarRetornoQuandoProcessado(retorno);
            // The caller gets the loaded process together with the history object built from the
            // return.
            return new ResultadoEnvioEventoReformaTributaria
            {
                EventProcess = eventProcess,
                Historico = CriarHistorico(eventProcess, setting, retorno)
            };
        }

        private TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoDaNfe ExecutarPedidoNaSefaz(
            EventTypeEnum tipoEvento,
            int eventId,
            EventProcessNfe eventProcess,
            InvoiceOne.DI.Companies.CompanySource empresa,
            InvoiceOne.DI.Settings.SettingCompany setting,
            X509Certificate2 certificado,
            TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.IServicoDeAutorizacaoDeNotaFiscalEletronica servicoAutorizacao)
        {
            // Each case calls one typed Enviar* method and returns its concrete return type. A new
            // reform event needs a case here and a matching case in ObterRetornosDosEventos, or
            // its history loses the event-level data.
            switch (tipoEvento)
            {
                case EventTypeEnum.PagamentoIntegralCreditoPresumido:
                    return EnviarPagamentoIntegral(eventId, empresa, setting, certificado, servicoAutorizacao);

                case EventTypeEnum.ImportacaoAlcZfmNaoConvertidaIsencao:
                    return EnviarImportacaoAlcZfm(eventId, empresa, setting, certificado, servicoAutorizacao);

                case EventTypeEnum.PerecimentoPerdaTransporteFornecedor:
                    return EnviarPerecimentoPerda(eventId, empresa, setting, certificado, servicoAutorizacao);

                case EventTypeEnum.FornecimentoNaoRealizadoPagamentoAntecipado:
                    return EnviarFornecimentoNaoRealizado(eventId, empresa, setting, certificado, servicoAutorizacao);

                case EventTypeEnum.PrevisaoEntrega:
                    return EnviarPrevisaoEntrega(eventId, empresa, setting, certificado, servicoAutorizacao);

                // Only this case receives eventProcess, because the presumed-credit method needs
                // it to build the context that supplies TpAutor.
                case EventTypeEnum.CreditoPresumido:
                    return EnviarApropriacaoCreditoPresumido(eventId, eventProcess, empresa, setting, certificado, servicoAutorizacao);

                case EventTypeEnum.CancelamentoDeEvento:
                    return EnviarCancelamentoDeEvento(eventId, empresa, setting, certificado, servicoAutorizacao);

                // Reached by a type that passes the check in Enviar but has no case above, so
                // membership in EventoReformaTributariaTipos alone does not make a type sendable.
                default:
                    throw new InvalidOperationException(
                        $"Envio não implementado para o evento [{tipoEvento}].");
            }
        }

        /// <summary>
        /// Sends the header only: this event maps no item rows, unlike the item-based events below.
        /// </summary>
        private TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoPagamentoIntegralCreditoPresumido EnviarPagamentoIntegral(
            int eventId,
            InvoiceOne.DI.Companies.CompanySource empresa,
            InvoiceOne.DI.Settings.SettingCompany setting,
            X509Certificate2 certificado,
            TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.IServicoDeAutorizacaoDeNotaFiscalEletronica servicoAutorizacao)
        {
            // 1. Monta o evento a partir do processo persistido
            EventoPagamentoIntegral.TEnvEvento evento = _eventProcessService.ObterEventoPagamentoIntegralCreditoPresumido(eventId);
            // Here evento.evento is a single element. In the cancellation event it is a collection
            // and only its first entry is read.
            EventoPagamentoIntegral.TEventoInfEvento infEvento = evento.evento.infEvento;

            // 2. Cabeçalho do processo reaproveitado da empresa/setting
            var processo = CriarCabecalho<DocsEventoPagamentoIntegral>(
                infEvento.chNFe, infEvento.nSeqEvento, evento.idLote, empresa, setting);

            // 3. Monta a requisição tipada
            var requisicao = new RequisicaoDoEventoPagamentoIntegralCreditoPresumido(processo, certificado);

            // 4. Envia à SEFAZ
            return servicoAutorizacao.PedidoDeEventoPagamentoIntegralCreditoPresumido(requisicao);
        }

        /// <summary>
        /// Header plus one item per persisted row. With no rows, Itens is an empty list, not null.
        /// </summary>
        private TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoImportacaoAlcZfmNaoConvertidaIsencao EnviarImportacaoAlcZfm(
            int eventId,
            InvoiceOne.DI.Companies.CompanySource empresa,
            InvoiceOne.DI.Settings.SettingCompany setting,
            X509Certificate2 certificado,
            TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.IServicoDeAutorizacaoDeNotaFiscalEletronica servicoAutorizacao)
        {
            EventoImportacaoAlcZfm.TEnvEvento evento = _eventProcessService.ObterEventoImportacaoAlcZfmNaoConvertidaIsencao(eventId);
            var itensPersistidos = _eventProcessService.GetProcessImportacaoAlcZfmItens(eventId);
            EventoImportacaoAlcZfm.TEventoInfEvento infEvento = evento.evento.infEvento;

            var processo = CriarCabecalho<DocsEventoImportacaoAlcZfm>(
                infEvento.chNFe, infEvento.nSeqEvento, evento.idLote, empresa, setting);

            // Each persisted row becomes one item with the same NItem, IBS and CBS values,
            // quantity and unit. ToList fixes the list before the request is built.
            processo.Itens = itensPersistidos.Select(i => new TaxOne.Dominio.Nfe.ItemConsumoImportacaoAlcZfm
            {
                NItem = i.NItem,
                VIBS = i.VIBS,
                VCBS = i.VCBS,
                Qtde = i.Qtde,
                Unidade = i.Unidade
            }).ToList();

            var requisicao = new RequisicaoDoEventoImportacaoAlcZfmNaoConvertidaIsencao(processo, certificado);
            return servicoAutorizacao.PedidoDeEventoImportacaoAlcZfmNaoConvertidaIsencao(requisicao);
        }

        /// <summary>
        /// Like the import event, but each item also carries the lost quantity and unit and the IBS
        /// and CBS reversal values.
        /// </summary>
        private TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoPerecimentoPerdaTransporteFornecedor EnviarPerecimentoPerda(
            int eventId,
            InvoiceOne.DI.Companies.CompanySource empresa,
            InvoiceOne.DI.Settings.SettingCompany setting,
            X509Certificate2 certificado,
            TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.IServicoDeAutorizacaoDeNotaFiscalEletronica servicoAutorizacao)
        {
            EventoPerecimentoPerda.TEnvEvento evento = _eventProcessService.ObterEventoPerecimentoPerdaTransporteFornecedor(eventId);
            var itensPersistidos = _eventProcessService.GetProcessPerecimentoPerdaItens(eventId);
            EventoPerecimentoPerda.TEventoInfEvento infEvento = evento.evento.infEvento;

            var processo = CriarCabecalho<DocsEventoPerecimentoPerda>(
                infEvento.chNFe, infEvento.nSeqEvento, evento.idLote, empresa, setting);

            // The seven fields are copied one to one; the mapping leaves out zero values and does
            // not reorder rows.
            processo.Itens = itensPersistidos.Select(i => new TaxOne.Dominio.Nfe.ItemPerecimentoPerdaTransporteFornecedor
            {
                NItem = i.NItem,
                VIBS = i.VIBS,
                VCBS = i.VCBS,
                QPerecimento = i.QPerecimento,
                UPerecimento = i.UPerecimento,
                VIBSEstorno = i.VIBSEstorno,
                VCBSEstorno = i.VCBSEstorno
            }).ToList();

            var requisicao = new RequisicaoDoEventoPerecimentoPerdaTransporteFornecedor(processo, certificado);
            return servicoAutorizacao.PedidoDeEventoPerecimentoPerdaTransporteFornecedor(requisicao);
        }

        /// <summary>
        /// Header plus items that record the quantity and unit not supplied for each NItem.
        /// </summary>
        private TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoFornecimentoNaoRealizadoPagamentoAntecipado EnviarFornecimentoNaoRealizado(
            int eventId,
            InvoiceOne.DI.Companies.CompanySource empresa,
            InvoiceOne.DI.Settings.SettingCompany setting,
            X509Certificate2 certificado,
            TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.IServicoDeAutorizacaoDeNotaFiscalEletronica servicoAutorizacao)
        {
            EventoFornecimentoNaoRealizado.TEnvEvento evento = _eventProcessService.ObterEventoFornecimentoNaoRealizadoPagamentoAntecipado(eventId);
            var itensPersistidos = _eventProcessService.GetProcessFornecimentoNaoRealizadoItens(eventId);
            EventoFornecimentoNaoRealizado.TEventoInfEvento infEvento = evento.evento.infEvento;

            var processo = CriarCabecalho<DocsEventoFornecimentoNaoRealizado>(
                infEvento.chNFe, infEvento.nSeqEvento, evento.idLote, empresa, setting);

            processo.Itens = itensPersistidos.Select(i => new TaxOne.Dominio.Nfe.ItemFornecimentoNaoRealizadoPagamentoAntecipado
            {
                NItem = i.NItem,
                VIBS = i.VIBS,
                VCBS = i.VCBS,
                QNaoFornecida = i.QNaoFornecida,
                UNaoFornecida = i.UNaoFornecida
            }).ToList();

            var requisicao = new RequisicaoDoEventoFornecimentoNaoRealizadoPagamentoAntecipado(processo, certificado);
            return servicoAutorizacao.PedidoDeEventoFornecimentoNaoRealizadoPagamentoAntecipado(requisicao);
        }

        /// <summary>
        /// No item list: the only extra data is the delivery forecast date, read from its own
        /// persisted row for the same event id.
        /// </summary>
        private TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoPrevisaoEntrega EnviarPrevisaoEntrega(
            int eventId,
            InvoiceOne.DI.Companies.CompanySource empresa,
            InvoiceOne.DI.Settings.SettingCompany setting,
            X509Certificate2 certificado,
            TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.IServicoDeAutorizacaoDeNotaFiscalEletronica servicoAutorizacao)
        {
            Schemes.EventoPrevisaoEntrega.TEnvEvento evento = _eventProcessService.ObterEventoPrevisaoEntrega(eventId);
            // This row is dereferenced without a check below, so it must exist for the event id.
            var processoEvento = _eventProcessService.GetProcessPrevisaoEntrega(eventId);
            Schemes.EventoPrevisaoEntrega.TEventoInfEvento infEvento = evento.evento.infEvento;

            var processo = CriarCabecalho<DocsEventoPrevisaoEntrega>(
                infEvento.chNFe, infEvento.nSeqEvento, evento.idLote, empresa, setting);

            // A tag <dPrevEntrega> é preenchida no processo (não dentro de infEvento).
            processo.DPrevEntrega = processoEvento.DPrevEntrega;

            var requisicao = new RequisicaoDoEventoPrevisaoEntrega(processo, certificado);
            return servicoAutorizacao.PedidoDeEventoPrevisaoEntrega(requisicao);
        }

        /// <summary>
        /// Cancels an earlier event. It needs the original event type code and protocol number,
        /// read from a separate persisted row.
        /// </summary>
        private TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoCancelamentoDeEvento EnviarCancelamentoDeEvento(
            int eventId,
            InvoiceOne.DI.Companies.CompanySource empresa,
            InvoiceOne.DI.Settings.SettingCompany setting,
            X509Certificate2 certificado,
            TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.IServicoDeAutorizacaoDeNotaFiscalEletronica servicoAutorizacao)
        {
            EventoCancelamentoEvento.TEnvEvento evento = _eventProcessService.ObterEventoCancelamentoDeEvento(eventId);
            var processoEvento = _eventProcessService.GetProcessCancelamentoDeEvento(eventId);
            // evento.evento is a collection here. If it is empty, infEvento is null and the header
            // receives a null access key and sequence instead of throwing at this point.
            EventoCancelamentoEvento.TEventoInfEvento infEvento = evento.evento.FirstOrDefault()?.infEvento;

            var processo = CriarCabecalho<DocsEventoCancelamentoEvento>(
                infEvento?.chNFe, infEvento?.nSeqEvento, evento.idLote, empresa, setting);
            // Formats the original event type as a number with at least six digits, zero-padded,
            // under the invariant culture: 1234 becomes "001234" and 210200 stays "210200".
            processo.TpEventoAut = processoEvento.TpEventoAut.ToString("000000",
                System.Globalization.CultureInfo.InvariantCulture);
            processo.NProtEvento = processoEvento.NProtEvento;

            var requisicao = new RequisicaoDoEventoCancelamentoDeEvento(processo, certificado);
            return servicoAutorizacao.PedidoDeEventoCancelamentoDeEvento(requisicao);
        }

        /// <summary>
        /// Presumed-credit appropriation. It is the only sender that uses the persisted process
        /// itself, through the context object, besides the item rows.
        /// </summary>
        private TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoApropriacaoCreditoPresumido EnviarApropriacaoCreditoPresumido(
            int eventId,
            EventProcessNfe eventProcess,
            InvoiceOne.DI.Companies.CompanySource empresa,
            InvoiceOne.DI.Settings.SettingCompany setting,
            X509Certificate2 certificado,
            TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.IServicoDeAutorizacaoDeNotaFiscalEletronica servicoAutorizacao)
        {
            EventoCreditoPresumido.TEnvEvento evento = _eventProcessService.ObterEventoApropriacaoCreditoPresumido(eventId);
            var itensPersistidos = _eventProcessService.GetProcessCreditoPresumidoItens(eventId);
            // The context is built from the process and the same item rows. Only its TpAutor is
            // read here.
            var contexto = new EventServiceApropriacaoCreditoPresumido(eventProcess, itensPersistidos);
            EventoCreditoPresumido.TEventoInfEvento infEvento = evento.evento.infEvento;

            var processo = CriarCabecalho<DocsEventoApropriacaoCreditoPresumido>(
                infEvento.chNFe, infEvento.nSeqEvento, evento.idLote, empresa, setting);
            processo.TpAutor = contexto.TpAutor;

            // Each persisted row maps to one item. NItem, calculation base and credit code are
            // copied as they are; the rates and amounts pass through the checks below.
            processo.Itens = itensPersistidos.Select(i =>
            {
                var item = new TaxOne.Dominio.Nfe.ItemApropriacaoCreditoPresumido
                {
                    NItem = i.NItem,
                    VBCCredPres = i.VBCCredPres,
                    CCredPres = i.CCredPres
                };

                // A value of zero or less becomes null instead of 0, so an item can carry only IBS
                // or only CBS values: PCredPresIBS 0 gives null, 12.5 gives 12.5. The same rule
                // applies to all six fields.
                item.PCredPresIBS = i.PCredPresIBS > 0 ? i.PCredPresIBS : (decimal?)null;
                item.VCredPresIBS = i.VCredPresIBS > 0 ? i.VCredPresIBS : (decimal?)null;
                item.VCredPresCondSusIBS = i.VCredPresCondSusIBS > 0 ? i.VCredPresCondSusIBS : (decimal?)null;
                item.PCredPresCBS = i.PCredPresCBS > 0 ? i.PCredPresCBS : (decimal?)null;
                item.VCredPresCBS = i.VCredPresCBS > 0 ? i.VCredPresCBS : (decimal?)null;
                item.VCredPresCondSusCBS = i.VCredPresCondSusCBS > 0 ? i.VCredPresCondSusCBS : (decimal?)null;

                return item;
            }).ToList();

            var requisicao = new RequisicaoDoEventoApropriacaoCreditoPresumido(processo, certificado);
            return servicoAutorizacao.PedidoDeEventoApropriacaoCreditoPresumido(requisicao);
        }

        /// <summary>
        /// Builds the shared header for any ProcessoDaNfe subtype. versao and versaoSchema are
        /// fixed here, so every reform event sends the same layout version.
        /// </summary>
        private static T CriarCabecalho<T>(
            string chNFe,
            string nSeqEvento,
            string idLote,
            InvoiceOne.DI.Companies.CompanySource empresa,
            InvoiceOne.DI.Settings.SettingCompany setting) where T : ProcessoDaNfe, new()
        {
            // IdLote is parsed from the lot string to ulong. cUF takes the first two characters of
            // the company IBGE code, e.g. "3550308" gives "35" and then 35, so IbgeCode needs at
            // least two characters. tpAmb is 1 only for Production and 2 for any other
            // environment. Both CNPJ and CPF are copied as the company holds them.
            var processo = new T
            {
                IdLote = idLote.To<ulong>(),
                cUF = empresa.IbgeCode.Substring(0, 2).To<short>(),
                tpAmb = setting.EnviromentIdEnum == InvoiceOne.DI.Settings.ProcessEnviromentEnum.Production
                    ? (short)1
                    : (short)2,
                versao = "4.00",
                versaoSchema = "PL_010b_NT2025_002_v100",
                CNPJ = empresa.TaxId1,
                CPF = empresa.TaxIdCpf,
                ChaveDeAcesso = chNFe,
                nSeqEvento = nSeqEvento
            };

            return processo;
        }

        /// <summary>
        /// Changes the return in place, and only for a non-null return whose top-level cStat is
        /// 128.
        /// </summary>
        private static void NormalizarRetornoQuandoProcessado(TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoDaNfe retorno)
        {
            if (retorno == null || retorno.cStat != StatusEventoProcessado)
            {
                return;
            }

            // When the service did not supply a procEvento XML, one is assembled from the sent XML
            // and the return XML.
            if (string.IsNullOrEmpty(retorno.XmlProcEvento))
            {
                retorno.XmlProcEvento = MontarXmlProcEvento(retorno.XmlEnvio, retorno.XmlRetorno);
            }

            // XmlRetorno now holds the procEvento when there is one. The ?? keeps the original
            // return when MontarXmlProcEvento gave back null because the return itself was blank.
            retorno.XmlRetorno = retorno.XmlProcEvento ?? retorno.XmlRetorno;
        }

        /// <summary>
        /// Builds a new EventProcessHistNfe from the process and the return. Event-level data (the
        /// first entry of RetornosDosEventos) wins over the lot-level fields of the return wherever
        /// both exist.
        /// </summary>
        private static EventProcessHistNfe CriarHistorico(
            EventProcessNfe processEvent,
            InvoiceOne.DI.Settings.SettingCompany setting,
            TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoDaNfe retorno)
        {
            var retornosDosEventos = ObterRetornosDosEventos(retorno);
            // Only the first event return is used. It is null when the list is missing or empty,
            // and then the lot-level values below take over.
            var retornoEvento = retornosDosEventos?.FirstOrDefault();

            var eventProcessHist = DBInvOne.CreateObject<EventProcessHistNfe>();
            // Event cStat first, then the lot cStat. This code becomes ReturnId and leads the Hist
            // text.
            var returnId = retornoEvento?.cStat ?? retorno.cStat;
            // The reason is looked up in a fixed order; see ObterMotivoRetorno.
            var motivoRetorno = ObterMotivoRetorno(returnId, retornoEvento?.xMotivo, retorno?.xMotivo);

            eventProcessHist.EventId = processEvent.Id;
            eventProcessHist.BatchId = processEvent.BatchId;
            eventProcessHist.ProvedorSefazId = (int)InvoiceOne.DI.Settings.ProvedorSefazEnum.Sefaz;
            // Uses the environment reported in the event return when it is positive, otherwise the
            // configured environment id.
            eventProcessHist.EnviromentId = retornoEvento?.tpAmb > 0 ? retornoEvento.tpAmb : setting.EnviromentId;
            eventProcessHist.ReturnId = returnId;
            // Code and reason joined by " - ": code 128 with reason text R gives "128 - R".
            eventProcessHist.Hist = $"{returnId} - {motivoRetorno}";

            // A non-blank service URL is added on its own line below the code and reason.
            if (!string.IsNullOrWhiteSpace(retorno?.url))
            {
                eventProcessHist.Hist += "\n" + retorno.url;
            }

            // Uses the SEFAZ registration time when the event return has one later than
            // DateTime.MinValue, otherwise the local current time.
            eventProcessHist.DateHourRegEvent = retornoEvento?.dhRegEvento > DateTime.MinValue
                ? retornoEvento.dhRegEvento
                : DateTime.Now;
            eventProcessHist.DateAdd = DateTime.Now;
            // Stays an empty string when there is no event return or no protocol number.
            eventProcessHist.ProtocolNumber = retornoEvento?.nProt ?? string.Empty;
            // The status enum comes from LetterCorrectionReturnXml through the final code and
            // reason.
            eventProcessHist.StatusIdEnum = new LetterCorrectionReturnXml().GetMessageOrAdd(returnId, motivoRetorno);
            eventProcessHist.Machine = Environment.MachineName;
            eventProcessHist.UserName = Nampula.DI.Connection.Instance.ConnectionParameter.UserName;

            // A positive cOrgao is used, as a string, as the key into StateIbgeCode. If no row
            // matches, State is left unset.
            if (retornoEvento?.cOrgao > 0)
            {
                var uf = DBInvOne.GetByKey<InvoiceOne.DI.Settings.StateIbgeCode>(retornoEvento.cOrgao.ToString());
                if (uf != null)
                {
                    eventProcessHist.State = uf.State;
                }
            }

            // Each XML is compressed with ZipStr only when it is non-empty, so a missing XML
            // leaves its column unset instead of holding a compressed empty string.
            if (!string.IsNullOrEmpty(retorno.XmlEnvio))
            {
                eventProcessHist.XmlDeEnvio = retorno.XmlEnvio.ZipStr();
            }

            // After normalization with cStat 128, this can be the assembled procEventoNFe rather
            // than the raw return.
            if (!string.IsNullOrEmpty(retorno.XmlRetorno))
            {
                eventProcessHist.XmlDeRetorno = retorno.XmlRetorno.ZipStr();
            }

            if (!string.IsNullOrEmpty(retorno.XmlProcEvento))
            {
                eventProcessHist.XmlProcEvento = retorno.XmlProcEvento.ZipStr();
            }

            return eventProcessHist;
        }

        /// <summary>
        /// Picks the first non-blank, trimmed value in order: the event-level reason, the lot-level
        /// reason, the stored message for the code, and finally a fixed text.
        /// </summary>
        private static string ObterMotivoRetorno(int returnId, string motivoEvento, string motivoRetorno)
        {
            if (!string.IsNullOrWhiteSpace(motivoEvento))
            {
                return motivoEvento.Trim();
            }

            if (!string.IsNullOrWhiteSpace(motivoRetorno))
            {
                return motivoRetorno.Trim();
            }

            // Looks the code up in the stored return messages; a missing row or a blank message
            // falls through to the fixed text.
            var message = DBInvOne.CreateObject<EventMessageReturn>();
            message.Id = returnId;

            if (message.GetByKey() && !string.IsNullOrWhiteSpace(message.Message))
            {
                return message.Message.Trim();
            }

            return "Motivo não informado pela SEFAZ.";
        }

        /// <summary>
        /// Matches the concrete return type to reach its RetornosDosEventos list. Any other type,
        /// or null, gives null, and CriarHistorico then uses only the lot-level fields.
        /// </summary>
        private static System.Collections.Generic.List<TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoDoEvento> ObterRetornosDosEventos(
            TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoDaNfe retorno)
        {
            switch (retorno)
            {
                case TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoPagamentoIntegralCreditoPresumido pagamentoIntegral:
                    return pagamentoIntegral.RetornosDosEventos;

                case TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoImportacaoAlcZfmNaoConvertidaIsencao importacaoAlcZfm:
                    return importacaoAlcZfm.RetornosDosEventos;

                case TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoPerecimentoPerdaTransporteFornecedor perecimentoPerda:
                    return perecimentoPerda.RetornosDosEventos;

                case TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoFornecimentoNaoRealizadoPagamentoAntecipado fornecimentoNaoRealizado:
                    return fornecimentoNaoRealizado.RetornosDosEventos;

                case TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoPrevisaoEntrega previsaoEntrega:
                    return previsaoEntrega.RetornosDosEventos;

                case TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoApropriacaoCreditoPresumido apropriacaoCredito:
                    return apropriacaoCredito.RetornosDosEventos;

                case TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RetornoCancelamentoDeEvento cancelamentoEvento:
                    return cancelamentoEvento.RetornosDosEventos;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds procEventoNFe by editing text: it wraps the sent envEvento content and appends
        /// the first retEvento found in the return.
        /// </summary>
        private static string MontarXmlProcEvento(string xmlEnvio, string xmlRetorno)
        {
            // If either XML is blank, nothing is built and the return is given back as it is,
            // which can be null or blank.
            if (string.IsNullOrWhiteSpace(xmlEnvio) || string.IsNullOrWhiteSpace(xmlRetorno))
            {
                return xmlRetorno;
            }

            var strXmlProcEvento = xmlEnvio;

            var retorno = new XmlDocument();
            // A null XmlResolver stops XmlDocument from resolving external resources while parsing
            // the return.
            retorno.XmlResolver = null;
            // LoadXml throws XmlException when the return is not well-formed; nothing here catches
            // it.
            retorno.LoadXml(xmlRetorno);

            // The opening-tag replacement only happens when the sent XML has exactly this
            // envEvento tag text, with the same attribute order, spacing and namespace. The
            // closing tag is removed so that retEvento can be appended inside the new root.
            strXmlProcEvento = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                strXmlProcEvento
                    .Replace("<envEvento versao=\"1.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">",
                             "<procEventoNFe versao=\"1.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">")
                    .Replace("</envEvento>", "");

            // Elements are found by local tag name anywhere in the return document.
            var xRetEvent = retorno.GetElementsByTagName("retEvento");

            // With no retEvento, the partly built string is dropped and the raw return is used
            // instead.
            if (xRetEvent.Count == 0)
            {
                return xmlRetorno;
            }

            // Only the inner XML of the first retEvento is kept, wrapped in a new retEvento
            // element that carries its own attributes, and the procEventoNFe root is closed after
            // it.
            strXmlProcEvento +=
                "\t<retEvento versao=\"1.00\" xmlns:ns0=\"http://www.w3.org/2000/09/xmldsig#\">" +
                xRetEvent[0].InnerXml +
                "</retEvento></procEventoNFe>";

            return strXmlProcEvento;
        }
    }
}
