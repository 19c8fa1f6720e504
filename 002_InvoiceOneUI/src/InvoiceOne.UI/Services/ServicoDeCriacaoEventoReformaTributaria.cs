/*
 * Turns a user's selection of fiscal notes, plus item or date input for one event type, into
 * tax-reform events, one per selected note. CriarEventos turns null inputs into lists, rejects an
 * empty note selection and dispatches on the numeric event code to one private builder per event
 * type. Each builder loads the note's Process by ProcessBatchId and fills a header EventProcessNfe
 * with company, document and event-type data. It then gets a sequence number and batch id from
 * that header, maps any wizard items onto event item objects and hands everything to the shared
 * EventProcessService. Each builder returns the number of events it passed on, and validation
 * failures surface as plain Exceptions carrying a user-facing message.
 */
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Services
{
    public class ServicoDeCriacaoEventoReformaTributaria
    {
        /// <summary>
        /// Created with this object and used by every builder; the builders keep no other state, so
        /// each CriarEventos call depends only on its arguments and the database.
        /// </summary>
        private readonly EventProcessService _eventProcessService = new EventProcessService();
        /// <summary>
        /// Returns how many events were handed to the service. Only the item list or date matching
        /// codigoEvento is read, so items passed for a different event type have no effect. An
        /// unknown code throws before any database access, but only after the note check.
        /// </summary>
        public int CriarEventos(
            int codigoEvento,
            IEnumerable<NotaFiscalReformaTributariaItem> notas,
            IEnumerable<ItemImportacaoAlcZfmWizard> itensImportacao = null,
            IEnumerable<ItemPerecimentoPerdaWizard> itensPerecimento = null,
            IEnumerable<ItemFornecimentoNaoRealizadoWizard> itensFornecimento = null,
            IEnumerable<ItemCreditoPresumidoWizard> itensCreditoPresumido = null,
            DateTime? dPrevEntrega = null)
        {
            // A null selection becomes an empty list, so it reaches the same 'select at least one
            // note' error as an empty one instead of a NullReferenceException; ToList also fixes
            // the sequence so it is enumerated only once.
            var notasList = notas != null ? notas.ToList() : new List<NotaFiscalReformaTributariaItem>();

            if (notasList.IsEmpty())
                throw new Exception("Selecione ao menos uma nota fiscal.");

            // Each case label is the same code that the matching builder later passes to
            // GetNextNumSeq. Codes 112110 and 112150 take no item list, and 112150 takes the date
            // instead.
            switch (codigoEvento)
            {
                case 112110:
                    return CriarPagamentoIntegral(notasList);
                case 112120:
                    // A missing item list becomes an empty one, so a caller who omits it gets the
                    // builder's per-note 'select at least one item' error rather than a null
                    // dereference.
                    var listaImportacaoAlcZfm = itensImportacao != null ? itensImportacao.ToList() : new List<ItemImportacaoAlcZfmWizard>(); 
                    return CriarImportacaoAlcZfm(notasList, listaImportacaoAlcZfm);
                case 112130:
                    var listaPerecimentoPerda = itensPerecimento != null ? itensPerecimento.ToList() : new List<ItemPerecimentoPerdaWizard>(); 
                    return CriarPerecimentoPerda(notasList, listaPerecimentoPerda);
                case 112140:
                    var listaFornecimentoNaoRealizado = itensFornecimento != null ? itensFornecimento.ToList() : new List<ItemFornecimentoNaoRealizadoWizard>(); 
                    return CriarFornecimentoNaoRealizado(notasList, listaFornecimentoNaoRealizado);
                case 112150:
                    return CriarPrevisaoEntrega(notasList, dPrevEntrega);
                case 211110:
                    var listaCreditoPresumido = itensCreditoPresumido != null ? itensCreditoPresumido.ToList() : new List<ItemCreditoPresumidoWizard>(); 
                    return CriarCreditoPresumido(notasList, listaCreditoPresumido);
                default:
                    throw new Exception("Este tipo de evento ainda não está disponível.");
            }
        }

        /// <summary>
        /// Builds a header-only event per note, with no item objects. The note list is not
        /// de-duplicated: a ProcessBatchId selected twice yields two events, each with its own
        /// GetNextNumSeq call.
        /// </summary>
        private int CriarPagamentoIntegral(List<NotaFiscalReformaTributariaItem> notas)
        {
            var eventosCriados = 0;

            foreach (var nota in notas)
            {
                // The process supplies DocEntry and DocType, which the note does not carry. A
                // missing process aborts the loop, and events already added for earlier notes stay
                // added.
                var processo = DI.DBInvOne.GetByKey<Process>(nota.ProcessBatchId, "Processo")
                    ?? throw new Exception($"Processo [{nota.ProcessBatchId}] não encontrado.");

                var eventoDePrincipal = DI.DBInvOne.CreateObject<EventProcessNfe>();

                eventoDePrincipal.CompanyId = nota.CompanyId;
                eventoDePrincipal.ProcessBatchId = nota.ProcessBatchId;
                eventoDePrincipal.DocEntry = processo.DocEntry;
                eventoDePrincipal.Serial = nota.Serial;
                eventoDePrincipal.DocType = processo.DocType;
                eventoDePrincipal.EventTypeEnum = EventTypeEnum.PagamentoIntegralCreditoPresumido;

                // The sequence number has to be obtained before GetBatchId is called, because the
                // batch id is computed from that number together with the ProcessBatchId.
                var numseqevent = eventoDePrincipal.GetNextNumSeq(nota.ProcessBatchId, 112110);

                eventoDePrincipal.NumSeqEvent = numseqevent;
                eventoDePrincipal.BatchId = eventoDePrincipal.GetBatchId(numseqevent, nota.ProcessBatchId);

                // The count rises only after the service call returns. If the call throws, the
                // exception propagates and no count is returned.
                _eventProcessService.AddEventoPagamentoIntegralCreditoPresumido(eventoDePrincipal);
                eventosCriados++;
            }

            return eventosCriados;
        }

        /// <summary>
        /// Adds one event per note, carrying that note's selected items. Items are linked to notes
        /// only through ProcessBatchId, so items whose ProcessBatchId matches no selected note are
        /// ignored.
        /// </summary>
        private int CriarImportacaoAlcZfm(List<NotaFiscalReformaTributariaItem> notas, List<ItemImportacaoAlcZfmWizard> itens)
        {
            var eventosCriados = 0;

            // This pre-pass checks every note before anything is written. With notes A and B where
            // only A has items, the call throws for B and no event is created for A either.
            foreach (var n in notas)
                if (!itens.Any(i => i.ProcessBatchId == n.ProcessBatchId))
                    throw new Exception($"Selecione ao menos um item para a NF {n.Serial}.");

            foreach (var nota in notas)
            {
                var itensDaNota = itens
                    .Where(i => i.ProcessBatchId == nota.ProcessBatchId)
                    .ToList();

                if (itensDaNota.IsEmpty())
                    throw new Exception($"Selecione ao menos um item para a NF {nota.Serial}.");

                var processo = DI.DBInvOne.GetByKey<Process>(nota.ProcessBatchId, "Processo")
                    ?? throw new Exception($"Processo [{nota.ProcessBatchId}] não encontrado.");

                var eventoDePrincipal = DI.DBInvOne.CreateObject<EventProcessNfe>();
                eventoDePrincipal.CompanyId = nota.CompanyId;
                eventoDePrincipal.ProcessBatchId = nota.ProcessBatchId;
                eventoDePrincipal.DocEntry = processo.DocEntry;
                eventoDePrincipal.Serial = nota.Serial;
                eventoDePrincipal.DocType = processo.DocType;
                eventoDePrincipal.EventTypeEnum = EventTypeEnum.ImportacaoAlcZfmNaoConvertidaIsencao;

                var numseqevent = eventoDePrincipal.GetNextNumSeq(nota.ProcessBatchId, 112120);
                eventoDePrincipal.NumSeqEvent = numseqevent;
                eventoDePrincipal.BatchId = eventoDePrincipal.GetBatchId(numseqevent, nota.ProcessBatchId);

                // Each wizard item is copied field by field into a new object from DI.DBInvOne.
                // ToList materialises them, so the service receives a concrete list rather than a
                // deferred query that would create fresh objects on every enumeration.
                var itensEvento = itensDaNota.Select(i =>
                {
                    var item = DI.DBInvOne.CreateObject<EventProcessImportacaoAlcZfmItem>();
                    item.NItem = i.NItem;
                    item.VIBS = i.VIBS;
                    item.VCBS = i.VCBS;
                    item.Qtde = i.Qtde;
                    item.Unidade = i.Unidade;
                    return item;
                }).ToList();

                _eventProcessService.AddEventoImportacaoAlcZfmNaoConvertidaIsencao(
                    eventoDePrincipal,
                    itensEvento
                );
                eventosCriados++;
            }

            return eventosCriados;
        }

        /// <summary>
        /// Same flow as the import event, including the pre-pass, so a missing item selection on
        /// any note stops the whole batch before the first event is added.
        /// </summary>
        private int CriarPerecimentoPerda(List<NotaFiscalReformaTributariaItem> notas, List<ItemPerecimentoPerdaWizard> itens)
        {
            var eventosCriados = 0;

            foreach (var n in notas)
                if (!itens.Any(i => i.ProcessBatchId == n.ProcessBatchId))
                    throw new Exception($"Selecione ao menos um item para a NF {n.Serial}.");

            foreach (var nota in notas)
            {
                var itensDaNota = itens
                    .Where(i => i.ProcessBatchId == nota.ProcessBatchId)
                    .ToList();

                if (itensDaNota.IsEmpty())
                    throw new Exception($"Selecione ao menos um item para a NF {nota.Serial}.");

                var processo = DI.DBInvOne.GetByKey<Process>(nota.ProcessBatchId, "Processo")
                    ?? throw new Exception($"Processo [{nota.ProcessBatchId}] não encontrado.");

                var eventoDePrincipal = DI.DBInvOne.CreateObject<EventProcessNfe>();
                eventoDePrincipal.CompanyId = nota.CompanyId;
                eventoDePrincipal.ProcessBatchId = nota.ProcessBatchId;
                eventoDePrincipal.DocEntry = processo.DocEntry;
                eventoDePrincipal.Serial = nota.Serial;
                eventoDePrincipal.DocType = processo.DocType;
                eventoDePrincipal.EventTypeEnum = EventTypeEnum.PerecimentoPerdaTransporteFornecedor;

                var numseqevent = eventoDePrincipal.GetNextNumSeq(nota.ProcessBatchId, 112130);
                eventoDePrincipal.NumSeqEvent = numseqevent;
                eventoDePrincipal.BatchId = eventoDePrincipal.GetBatchId(numseqevent, nota.ProcessBatchId);

                // Besides the lost quantity and unit, each item copies VIBS, VCBS and their
                // Estorno counterparts unchanged; no amounts are checked or recomputed here.
                var itensEvento = itensDaNota.Select(i =>
                {
                    var item = DI.DBInvOne.CreateObject<EventProcessPerecimentoPerdaItem>();
                    item.NItem = i.NItem;
                    item.VIBS = i.VIBS;
                    item.VCBS = i.VCBS;
                    item.QPerecimento = i.QPerecimento;
                    item.UPerecimento = i.UPerecimento;
                    item.VIBSEstorno = i.VIBSEstorno;
                    item.VCBSEstorno = i.VCBSEstorno;
                    return item;
                }).ToList();

                _eventProcessService.AddEventoPerecimentoPerdaTransporteFornecedor(
                    eventoDePrincipal,
                    itensEvento
                );
                eventosCriados++;
            }

            return eventosCriados;
        }

        /// <summary>
        /// Unlike the import and loss builders, this one has no pre-pass. With notes A and B where
        /// only A has items, A's event is added before the exception for B, so a failing call can
        /// leave part of the batch created.
        /// </summary>
        private int CriarFornecimentoNaoRealizado(List<NotaFiscalReformaTributariaItem> notas, List<ItemFornecimentoNaoRealizadoWizard> itens)
        {
            var eventosCriados = 0;

            foreach (var nota in notas)
            {
                var itensDaNota = itens
                    .Where(i => i.ProcessBatchId == nota.ProcessBatchId)
                    .ToList();

                if (itensDaNota.IsEmpty())
                    throw new Exception($"Selecione ao menos um item para a NF {nota.Serial}.");

                var processo = DI.DBInvOne.GetByKey<Process>(nota.ProcessBatchId, "Processo")
                    ?? throw new Exception($"Processo [{nota.ProcessBatchId}] não encontrado.");

                var eventoDePrincipal = DI.DBInvOne.CreateObject<EventProcessNfe>();
                eventoDePrincipal.CompanyId = nota.CompanyId;
                eventoDePrincipal.ProcessBatchId = nota.ProcessBatchId;
                eventoDePrincipal.DocEntry = processo.DocEntry;
                eventoDePrincipal.Serial = nota.Serial;
                eventoDePrincipal.DocType = processo.DocType;
                eventoDePrincipal.EventTypeEnum = EventTypeEnum.FornecimentoNaoRealizadoPagamentoAntecipado;

                var numseqevent = eventoDePrincipal.GetNextNumSeq(nota.ProcessBatchId, 112140);
                eventoDePrincipal.NumSeqEvent = numseqevent;
                eventoDePrincipal.BatchId = eventoDePrincipal.GetBatchId(numseqevent, nota.ProcessBatchId);

                // Maps QNaoFornecida and UNaoFornecida alongside NItem, VIBS and VCBS, giving one
                // event item per wizard item in the wizard's order, since Where and Select
                // preserve order.
                var itensEvento = itensDaNota.Select(i =>
                {
                    var item = DI.DBInvOne.CreateObject<EventProcessFornecimentoNaoRealizadoItem>();
                    item.NItem = i.NItem;
                    item.VIBS = i.VIBS;
                    item.VCBS = i.VCBS;
                    item.QNaoFornecida = i.QNaoFornecida;
                    item.UNaoFornecida = i.UNaoFornecida;
                    return item;
                }).ToList();

                _eventProcessService.AddEventoFornecimentoNaoRealizadoPagamentoAntecipado(
                    eventoDePrincipal,
                    itensEvento
                );
                eventosCriados++;
            }

            return eventosCriados;
        }

        /// <summary>
        /// Creates one delivery-forecast event per note, all with the same date, and needs no item
        /// list.
        /// </summary>
        private int CriarPrevisaoEntrega(List<NotaFiscalReformaTributariaItem> notas, DateTime? dPrevEntrega)
        {
            // The value is truncated to its date before comparing, so any value on the first day
            // of DateTime (DateTime.MinValue), whatever its time part, counts as not informed,
            // just like null.
            if (dPrevEntrega == null || dPrevEntrega.Value.Date == default(DateTime))
                throw new Exception("Informe a data de previsão de entrega.");

            var previsao = dPrevEntrega.Value.Date;

            // Every note is compared up front, so a forecast earlier than any note's issue date
            // fails before anything is written. Both sides use only the date part: a forecast on
            // the issue day passes even if its time is earlier than the note's.
            foreach (var n in notas)
                if (previsao < n.DocDate.Date)
                    throw new Exception($"A data de previsão de entrega não pode ser anterior à data de emissão da NF {n.Serial}.");
            var eventosCriados = 0;

            foreach (var nota in notas)
            {
                if (previsao < nota.DocDate.Date)
                    throw new Exception($"A data de previsão de entrega não pode ser anterior à data de emissão da NF {nota.Serial}.");

                var processo = DI.DBInvOne.GetByKey<Process>(nota.ProcessBatchId, "Processo")
                    ?? throw new Exception($"Processo [{nota.ProcessBatchId}] não encontrado.");

                var eventoDePrincipal = DI.DBInvOne.CreateObject<EventProcessNfe>();
                eventoDePrincipal.CompanyId = nota.CompanyId;
                eventoDePrincipal.ProcessBatchId = nota.ProcessBatchId;
                eventoDePrincipal.DocEntry = processo.DocEntry;
                eventoDePrincipal.Serial = nota.Serial;
                eventoDePrincipal.DocType = processo.DocType;
                eventoDePrincipal.EventTypeEnum = EventTypeEnum.PrevisaoEntrega;

                var numseqevent = eventoDePrincipal.GetNextNumSeq(nota.ProcessBatchId, 112150);
                eventoDePrincipal.NumSeqEvent = numseqevent;
                eventoDePrincipal.BatchId = eventoDePrincipal.GetBatchId(numseqevent, nota.ProcessBatchId);

                // The date goes into a separate detail object passed alongside the header. A new
                // one is created for each note, so no two events share an instance.
                var evento = DI.DBInvOne.CreateObject<EventProcessPrevisaoEntrega>();
                evento.DPrevEntrega = previsao;

                _eventProcessService.AddEventoPrevisaoEntrega(eventoDePrincipal, evento);
                eventosCriados++;
            }

            return eventosCriados;
        }

        /// <summary>
        /// Validates items per note inside the loop, as the non-delivered supply builder does, so
        /// events for earlier notes are already added when a later note without items throws.
        /// </summary>
        private int CriarCreditoPresumido(List<NotaFiscalReformaTributariaItem> notas, List<ItemCreditoPresumidoWizard> itens)
        {
            var eventosCriados = 0;

            foreach (var nota in notas)
            {
                var itensDaNota = itens
                    .Where(i => i.ProcessBatchId == nota.ProcessBatchId)
                    .ToList();

                if (itensDaNota.IsEmpty())
                    throw new Exception($"Selecione ao menos um item para a NF {nota.Serial}.");

                var processo = DI.DBInvOne.GetByKey<Process>(nota.ProcessBatchId, "Processo")
                    ?? throw new Exception($"Processo [{nota.ProcessBatchId}] não encontrado.");

                var eventoDePrincipal = DI.DBInvOne.CreateObject<EventProcessNfe>();
                eventoDePrincipal.CompanyId = nota.CompanyId;
                eventoDePrincipal.ProcessBatchId = nota.ProcessBatchId;
                eventoDePrincipal.DocEntry = processo.DocEntry;
                eventoDePrincipal.Serial = nota.Serial;
                eventoDePrincipal.DocType = processo.DocType;
                eventoDePrincipal.EventTypeEnum = EventTypeEnum.CreditoPresumido;

                var numseqevent = eventoDePrincipal.GetNextNumSeq(nota.ProcessBatchId, 211110);
                eventoDePrincipal.NumSeqEvent = numseqevent;
                eventoDePrincipal.BatchId = eventoDePrincipal.GetBatchId(numseqevent, nota.ProcessBatchId);

                // Copies VBCCredPres, CCredPres and, for both the IBS and CBS suffixes, the P, V
                // and VCondSus fields exactly as entered. None of the values are derived from the
                // base and rate here.
                var itensEvento = itensDaNota.Select(i =>
                {
                    var item = DI.DBInvOne.CreateObject<EventProcessCreditoPresumidoItem>();

                    item.NItem = i.NItem;
                    item.VBCCredPres = i.VBCCredPres;
                    item.CCredPres = i.CCredPres;
                    item.PCredPresIBS = i.PCredPresIBS;
                    item.VCredPresIBS = i.VCredPresIBS;
                    item.VCredPresCondSusIBS = i.VCredPresCondSusIBS;
                    item.PCredPresCBS = i.PCredPresCBS;
                    item.VCredPresCBS = i.VCredPresCBS;
                    item.VCredPresCondSusCBS = i.VCredPresCondSusCBS;

                    return item;
                }).ToList();

                // Header and item list go to the service in one call; the counter rises only if
                // that call returns.
                _eventProcessService.AddEventoApropriacaoCreditoPresumido(
                    eventoDePrincipal,
                    itensEvento
                );
                eventosCriados++;
            }

            return eventosCriados;
        }
    }
}
