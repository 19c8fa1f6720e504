/*
 * Builds the send envelopes for an ICMS extension request on an NF-e and for cancelling that
 * request. The constructor loads the company, its settings, the TaxOne entity and the process,
 * then reloads the event's sequence number from the event table into the passed event.
 * ObterXmlEnvioProrrogacao wraps a single TEvento whose detail lists the requested items and a
 * protocol number taken from the process history. ObterXmlCancelamento builds the matching cancel
 * event, which points back at the request's Id and at its protocol from the event history. Both
 * read the same instance event, so the refreshed NumSeqEvent feeds their sequence numbers and Ids.
 */
using System.Data;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Events.Schemes.Prorrogacao;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Events
{
    /// <summary>
    /// Responsável por criar o envio do Pedido de Prorrogação do ICMS.
    /// </summary>
    public class ProrrogacaoIcmsXml
    {
        private readonly EventProcessNfe _eventoProrrogacao;
        private readonly CompanySource _companySource;
        private readonly SettingCompany _settingCompany;
        private readonly Process _process;
        private readonly Entidade _entidade;
        /// <summary>
        /// This value is written as the version of the envelope and of each event, and as
        /// verEvento.
        /// </summary>
        private const string VERSAOINICIAL = "1.00";
        private static readonly FormatacaoDeFusoHorario FormatarDeFusoHorario = new FormatacaoDeFusoHorario();
        private readonly ProcessFollowUpService _followUpService = new ProcessFollowUpService();
        private static readonly SettingService SettService = new SettingService();
        public ProrrogacaoIcmsXml(EventProcessNfe eventoProrrogacao)
        {
            _companySource = new CompanySourceService().GetByKey(eventoProrrogacao.CompanyId);
            _settingCompany = SettService.GetSettingByCompanyId(eventoProrrogacao.CompanyId);
            _entidade = DBTaxOne.GetByKey<Entidade>(eventoProrrogacao.CompanyId, "Entidade");
            _process = DBInvOne.GetByKey<Process>(eventoProrrogacao.ProcessBatchId, "Processo");

            _eventoProrrogacao = eventoProrrogacao;
            // The return value is discarded. The call is kept for its side effect of copying the
            // stored NumSeqEvent into the event, which ObterXmlCancelamento reads directly.
            ObterSeqEvento();
        }

        public TEnvEvento ObterXmlEnvioProrrogacao(long batchId)
        {
            // idLote is the caller's batchId, not the process batch, and the envelope carries
            // exactly one event.
            return new TEnvEvento
            {
                idLote = batchId.To<String>(),
                versao = VERSAOINICIAL,
                evento = ObterEvento()
            };
        }

        private TEvento[] ObterEvento()
        {
            TEvento itemProrrogacao = new TEvento
            {
                infEvento = ObterInformacaoProrrogacao(_eventoProrrogacao),
                versao = VERSAOINICIAL
            };

            return new[] { itemProrrogacao};
        }

        private TEventoInfEvento ObterInformacaoProrrogacao(EventProcessNfe eventoProrrogacao)
        {
            // The type code follows the event type: PedidoProrrogacao1Prazo gives 111500 and any
            // other type gives 111501. Initializers run in order, so nSeqEvento refreshes
            // NumSeqEvent before Id calls ObterIdEvento, which reads it.
            var infEvento = new TEventoInfEvento
            {
                cOrgao = _companySource.IbgeCode.Substring(0, 2).ParseEnumItem<TCOrgaoIBGE>("cOrgao", _companySource.TableName, CompanySource.FieldsName.IbgeCode),
                tpAmb = _settingCompany.EnviromentId.ParseEnumItem<TAmb>("tpAmb", SettingCompany.Definition.TableName, SettingCompany.FieldsName.EnviromentId),
                Item = _companySource.PessoaFisica ? _companySource.TaxIdCpf.NoSimbols().MaxLength(11) : _companySource.TaxId1.NoSimbols().MaxLength(14),
                ItemElementName = _companySource.PessoaFisica ? ItemChoiceType.CPF : ItemChoiceType.CNPJ,
                chNFe = _process.KeyNfe,
                dhEvento = FormatarDeFusoHorario.ObterFormatoW3C(_entidade.DataHoraUsuarioLogado, _entidade.FusoHorarioPersonalizado, _entidade.FusoHorarioId, _entidade.FusoHorarioVerao),
                tpEvento = _eventoProrrogacao.EventTypeEnum == EventTypeEnum.PedidoProrrogacao1Prazo ? TEventoInfEventoTpEvento.Item111500 : TEventoInfEventoTpEvento.Item111501,
                nSeqEvento = ObterSeqEvento(),
                detEvento = ObterDetEvento(),
                Id = ObterIdEvento(),
                verEvento = VERSAOINICIAL
            };

            return infEvento;
        }

        /// <summary>
        /// Obtém o número sequencial do evento gravado na tabela de eventos.
        /// </summary>
        private string ObterSeqEvento()
        {
            // The event is looked up by both Id and DocEntry. The next line reads its NumSeqEvent,
            // so a matching row is required.
            var tabelaEvento = DBInvOne.GetAll<EventProcessNfe>(new KeyValuePair<string, object>(EventProcessNfe.FieldsName.Id, _eventoProrrogacao.Id), new KeyValuePair<string, object>(EventProcessNfe.FieldsName.DocEntry, _eventoProrrogacao.DocEntry)).FirstOrDefault();

            _eventoProrrogacao.NumSeqEvent = tabelaEvento.NumSeqEvent;

            return tabelaEvento.NumSeqEvent.To<string>();
        }

        public string ObterIdEvento()
        {
            var tpEvento = _eventoProrrogacao.EventTypeEnum == EventTypeEnum.PedidoProrrogacao1Prazo ? "111500" : "111501";

            // The Id joins "ID", the six-digit type code, the NF-e key and the sequence padded to
            // two digits. For a first-term request with sequence 1, that gives ID111500, then the
            // key, then 01.
            var retorno = string.Join("", "ID", tpEvento, _process.KeyNfe, _eventoProrrogacao.NumSeqEvent.ToString("00"));

            return retorno;
        }

        private detEvento ObterDetEvento()
        {
            var retorno = new detEvento
            {
                descEvento = detEventoDescEvento.PedidodeProrrogacao,
                nProt = ObterNumeroProtocoloNfeAutorizada(),
                itemPedido = ObterItemProrrogacao(),
                versaoSpecified = true,
                versao = detEventoVersao.Item100
            };

            return retorno;
        }

        private detEventoItemPedido[] ObterItemProrrogacao()
        {
            var listaRetorno = new List<detEventoItemPedido>();
            // All item rows are loaded and then filtered in memory to this event and DocEntry.
            // Each kept row becomes one itemPedido entry, in row order.
            var listaItensEvento = DBInvOne.GetAll<EventProcessSuspensaoIcmsItensNfe>().Where(c => c.DocEntry == _eventoProrrogacao.DocEntry && c.EventId == _eventoProrrogacao.Id).ToList();

            foreach (var item in listaItensEvento)
            {
                // The quantity is formatted with no decimals, so 2.6 is sent as "3".
                var itemAdd = new detEventoItemPedido
                {
                    qtdeItem = item.Quantidade.ToString("0"),
                    numItem = ObterNumeroItemPelaLinha(item)
                };

                listaRetorno.Add(itemAdd);
            }

            return listaRetorno.ToArray();
        }

        private string ObterNumeroItemPelaLinha(EventProcessSuspensaoIcmsItensNfe item)
        {
            // Item numbers are one-based: LineNum 0 becomes "1" and LineNum 4 becomes "5".
            var retorno = (item.LineNum + 1m).ToString("0");

            return retorno;
        }

        private string ObterNumeroProtocoloNfeAutorizada()
        {
            // Reads the document history rows of the process batch and returns the first non-empty
            // protocol number in table order. That value is placed in the request's nProt.
            var numeroProtocolo = _followUpService.GetDocHist(_process.BatchId).Select().Where(c => !string.IsNullOrEmpty(c[ProcessHist.FieldsName.ProtocolNumber].To<string>())).Select(c => c[ProcessHist.FieldsName.ProtocolNumber]).FirstOrDefault();

            return numeroProtocolo.To<string>();
        }

        /// <summary>
        /// Only idLote comes from the parameter, as its ProcessBatchId; every other field,
        /// including type and sequence, comes from the instance's event. Here
        /// PedidoProrrogacao1Prazo maps to 111502 and any other type to 111503.
        /// </summary>
        internal TEnvEvento ObterXmlCancelamento(EventProcessNfe eventoProrroga)
        {
            var retorno = new TEnvEvento();
            retorno.versao = VERSAOINICIAL;
            retorno.idLote = eventoProrroga.ProcessBatchId.To<String>();

            var infEvento = new TEvento()
            {
                infEvento = new TEventoInfEvento
                {
                    cOrgao = _companySource.IbgeCode.Substring(0, 2).ParseEnumItem<TCOrgaoIBGE>("cOrgao", _companySource.TableName, CompanySource.FieldsName.IbgeCode),
                    tpAmb = _settingCompany.EnviromentId.ParseEnumItem<TAmb>("tpAmb", SettingCompany.Definition.TableName, SettingCompany.FieldsName.EnviromentId),
                    Item = _companySource.PessoaFisica ? _companySource.TaxIdCpf.NoSimbols().MaxLength(11) : _companySource.TaxId1.NoSimbols().MaxLength(14),
                    ItemElementName = _companySource.PessoaFisica ? ItemChoiceType.CPF : ItemChoiceType.CNPJ,
                    chNFe = _process.KeyNfe,
                    dhEvento = FormatarDeFusoHorario.ObterFormatoW3C(_entidade.DataHoraUsuarioLogado, _entidade.FusoHorarioPersonalizado, _entidade.FusoHorarioId, _entidade.FusoHorarioVerao),
                    tpEvento = _eventoProrrogacao.EventTypeEnum == EventTypeEnum.PedidoProrrogacao1Prazo ? TEventoInfEventoTpEvento.Item111502 : TEventoInfEventoTpEvento.Item111503,
                    nSeqEvento = _eventoProrrogacao.NumSeqEvent.To<string>(),
                    detEvento = ObterDetEventoCancel(),
                    Id = ObterIdCancelamento(),
                    verEvento = VERSAOINICIAL
                },
                versao = VERSAOINICIAL
            };

            retorno.evento = new TEvento[] { infEvento };
            return retorno;
        }

        private detEvento ObterDetEventoCancel()
        {
            // idPedidoCancelado reuses ObterIdEvento, so it equals the Id sent with the request as
            // long as the type and NumSeqEvent are unchanged.
            detEvento detalhes = new detEvento
            {
                versaoSpecified = true,
                versao = detEventoVersao.Item100,
                idPedidoCancelado = ObterIdEvento(),
                nProt = ObterProtocoloProrrogaAutorizado(),
                descEvento = _eventoProrrogacao.EventTypeEnum == EventTypeEnum.PedidoProrrogacao1Prazo ? detEventoDescEvento.CancelamentodePedidodeProrrogacao1Prazo : detEventoDescEvento.CancelamentodePedidodeProrrogacao2Prazo
            };

            return detalhes;
        }

        private string ObterIdCancelamento()
        {
            var tpEvento = _eventoProrrogacao.EventTypeEnum == EventTypeEnum.PedidoProrrogacao1Prazo ? "111502" : "111503";

            // Uses the same layout as ObterIdEvento with the cancel type code. For a first-term
            // request with sequence 3, that gives ID111502, then the key, then 03.
            var retorno = string.Join("", "ID", tpEvento, _process.KeyNfe, _eventoProrrogacao.NumSeqEvent.ToString("00"));

            return retorno;
        }

        private string ObterProtocoloProrrogaAutorizado()
        {
            // Reads every history row, keeps those of this event and DocEntry with StatusId 1, and
            // returns the first protocol number, or null when none match.
            var retorno = DBInvOne.GetAll<EventProcessHistNfe>().ToList().Where(c => c.EventId == _eventoProrrogacao.Id.To<int>() && c.DocEntry == _eventoProrrogacao.DocEntry)
                                                                          .Where(c => c.StatusId == 1)
                                                                          .Select(c => c.ProtocolNumber)
                                                                          .FirstOrDefault();

            return retorno;
        }
    }
}
