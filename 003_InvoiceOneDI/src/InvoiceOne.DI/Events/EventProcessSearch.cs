/*
 * Builds and runs database queries over NF-e event records and their history, returning either a
 * raw DataTable or typed adapter objects. GetEventsByFilters finds the company settings the caller
 * may see and groups them by company database. For each database and each document object type it
 * adds a subquery from GetEventsQuery, whose base columns come from GetCollumns, into one outer
 * query aliased T_AL, filtered by company id and run against SQL Server. The per-event getters
 * each read one table by event id. The history methods share a base query from
 * ObterQueryPadraoParaHistComEventProcess and keep only the latest canceled or authorized row per
 * event through ObterUltimaHistPorEvento.
 */
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Helpers;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.SqlDialects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.DI.Helpers;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Events
{
    /// <summary>
    /// Holds no instance state; each method creates fresh adapters, so calls are independent, and
    /// the only shared data is the static status array below.
    /// </summary>
    public class EventProcessSearch
    {
        /// <summary>
        /// Returns every history row of one event, sorted by DateAdd through the query's OrderBy.
        /// </summary>
        public List<EventProcessHistNfe> GetDocHist(int eventId)
        {
            EventProcessHistNfe hist = DBInvOne.CreateObject<EventProcessHistNfe>();
            TableQuery query = new TableQuery(hist, false);
            query.Where.Add(new QueryParam(hist.Collumns[EventProcessHistNfe.FieldsName.EventId], eventId));
            query.OrderBy.Add(new OrderBy(new QueryParam(hist.Collumns[EventProcessHistNfe.FieldsName.DateAdd])));

            return hist.FillCollection<EventProcessHistNfe>(query);
        }

        /// <summary>
        /// Returns null when no company settings match the filter; otherwise a DataTable with the
        /// union of columns built by GetEventsQuery. Side effect: filter.CompanyDb is overwritten
        /// and is left holding the database of the last group processed.
        /// </summary>
        public DataTable GetEventsByFilters(EventFilters filter)
        {
            var tq = new TableQuery();


            var docObjTypes = DBInvOne.GetAll<DocObjType>();
            // A CompanyId of 0 means every company; the resulting list is then narrowed by company
            // database and user name through SettingCompanyHelper.
            var settingsCompanies = SettingCompanyHelper.GetSettingCompanies(DBInvOne.GetAll<SettingCompany>().Where(c => filter.CompanyId == 0 || c.CompanyId == filter.CompanyId).ToList(), filter.CompanyDb, filter.UserName);

            tq.Fields.AllFields = true;
            tq.Alias = "T_AL";

            // Callers must handle this null result, which is distinct from an empty table.
            if (!settingsCompanies.Any())
                return null;

            // Groups settings by database, e.g. settings (A,1), (A,2), (B,3) become A:[1,2] and
            // B:[3], so each database is queried once per document type regardless of how many
            // companies share it.
            var settingsGroupedCompany = settingsCompanies.GroupBy(x => x.CompanyDb).Select(x => new { CompanyDb = x.Key, Ids = x.Select(d => d.CompanyId).ToArray() }).ToList();


            foreach (var settingsGroped in settingsGroupedCompany)
            {
                // GetEventsQuery reads CompanyDb from the filter to choose which database's
                // document and partner tables to join, so it must be set before each inner loop.
                filter.CompanyDb = settingsGroped.CompanyDb;

                // Adds one subquery per database and document type; two databases and three
                // document object types give six entries in InternalQuery.
                foreach (DocObjType docType in docObjTypes)
                {
                    var query = this.GetEventsQuery(filter, docType);
                    tq.InternalQuery.Add(query);
                }
            }

            // Flattens the ids of all groups, e.g. [1,2,3] from the grouping example above.
            int[] ids = settingsGroupedCompany.SelectMany(x => x.Ids).ToArray();

            EventProcessNfe eventAdapter = DBInvOne.CreateObject<EventProcessNfe>();
            // The adapter here only supplies the CompanyId column metadata for the outer filter;
            // it is not queried on its own.
            tq.Where.Add(new QueryParam(eventAdapter.Collumns[EventProcessNfe.FieldsName.CompanyId], eCondition.In, ids));

            // The dialect generator turns the composed query into the pair whose first and second
            // parts are passed on to SqlServerQuery.
            var sqlSelectStatement = SqlDialectFactory.Generator.GetSelectStatment(tq);

            return Connection.Instance.SqlServerQuery(sqlSelectStatement.Item1, sqlSelectStatement.Item2);
        }

        /// <summary>
        /// Builds one subquery for a single company database and document type: event T0 joined to
        /// process T1, document T2, business partner T3, and two optional fiscal-id rows T4 and T5,
        /// then applies each filter that is set.
        /// </summary>
        private TableQuery GetEventsQuery(EventFilters filter, DocObjType objType)
        {
            var document = new Document(filter.CompanyDb, objType.IdEnum);
            var process = DBInvOne.CreateObject<Processes.Process>();
            var eventProcess = DBInvOne.CreateObject<EventProcessNfe>();
            var businessPartner = new BusinessPartner(filter.CompanyDb);
            var businessPartnerTaxId = new BusinessPartnerFiscalID(filter.CompanyDb);
            // Replaces the default field list with the set from GetCollumns, which is built with
            // alias T0 so the column references match this table.
            var tq = new TableQuery(eventProcess, false, "T0") { Fields = this.GetCollumns() };

            // Links each event to its process by matching the process BatchId to the event's
            // ProcessBatchId.
            tq.Joins.Add(new Join(new TableQuery(process, false, "T1"), new WhereCollection() {
                new QueryParam(process.Collumns[Processes.Process.FieldsName.BatchId]) {
                    Value1Column = new QueryParam( eventProcess.Collumns[EventProcessNfe.FieldsName.ProcessBatchId])
                } }));

            TableQuery documentQuery = new TableQuery(document, false, "T2");

            var docEntry = document.Collumns[Document.FieldsName.DocEntry];
            var docSerial = document.Collumns[Document.FieldsName.Serial];
            // Raw SQL that refers to the alias T2 by name; renaming the document alias below would
            // break this column.
            var objTypeField = new TableAdapterField() {
                Value = ConvertExtension.ConvertSql("CAST([T2].[ObjType] AS INT)"),
                FieldType = eFieldType.SQL,
                Name = "ObjType",
                DbType = DbType.Int32
            };

            tq.Fields.Add(docEntry);

            tq.Fields.Add(docSerial);

            tq.Fields.Add(process.Collumns[Processes.Process.FieldsName.KeyNfe]);

            tq.Fields.Add(objTypeField);

            // Joining on both DocEntry and ObjType keeps entries of different document types that
            // share a DocEntry number apart.
            tq.Joins.Add(new Join(documentQuery, new WhereCollection() {
                new QueryParam(document.Collumns[Document.FieldsName.DocEntry]) {
                    Value1Column = new QueryParam( process.Collumns[Processes.Process.FieldsName.DocEntry])
                },
                new QueryParam(document.Collumns[Document.FieldsName.ObjType]) {
                    Value1Column = new QueryParam( process.Collumns[Processes.Process.FieldsName.DocType])
                }
            }));

            // Partner name and code come from T3, matched on the document's CardCode.
            var bpQuery = new TableQuery(businessPartner, false, "T3");
            tq.Fields.Add(businessPartner.Collumns[BusinessPartner.FieldsName.CardCode]);
            tq.Fields.Add(businessPartner.Collumns[BusinessPartner.FieldsName.CardName]);

            tq.Joins.Add(new Join(bpQuery, new WhereCollection() {
                new QueryParam(businessPartner.Collumns[BusinessPartner.FieldsName.CardCode]) {
                    Value1Column = new QueryParam( document.Collumns[Document.FieldsName.CardCode])
                }
            }));

            // A second fiscal-id adapter lets the same table be joined twice, as T4 and T5, with
            // different conditions.
            var bpTaxIdsQuery = new BusinessPartnerFiscalID(filter.CompanyDb);

            var bpSettingsTable = new TableQuery(businessPartnerTaxId, false, "T4");
            var docTable = new TableQuery(bpTaxIdsQuery, false, "T5");

            // ISNULL prefers the tax id of the partner's default ship-to address (T4) and falls
            // back to the row with an empty address (T5); when T4 finds no match its column is
            // NULL, so T5's value is returned.
            var taxId = new TableAdapterField()
            {
                Value = ConvertExtension.ConvertSql($"ISNULL([T4].[{BusinessPartnerFiscalID.FieldsName.TaxId0}], [T5].[{BusinessPartnerFiscalID.FieldsName.TaxId0}])"),
                FieldType = eFieldType.SQL,
                Name = BusinessPartnerFiscalID.FieldsName.TaxId0,
                DbType = DbType.String
            };

            tq.Fields.Add(taxId);

            // T4 matches the partner's default ship-to address with address type "S".
            tq.Joins.Add(new Join(bpSettingsTable, new WhereCollection() {
                new QueryParam(businessPartnerTaxId.Collumns[BusinessPartnerFiscalID.FieldsName.CardCode]) {
                    Value1Column = new QueryParam( businessPartner.Collumns[BusinessPartner.FieldsName.CardCode])
                },
                new QueryParam(businessPartnerTaxId.Collumns[BusinessPartnerFiscalID.FieldsName.Address]) {
                    Value1Column = new QueryParam( businessPartner.Collumns[BusinessPartner.FieldsName.ShipToDef])
                },

                new QueryParam(businessPartnerTaxId.Collumns[BusinessPartnerFiscalID.FieldsName.AddrType], eCondition.Equals, "S")
            }));

            // Last() refers to the join just added, so this line must stay right after that Add;
            // the left join keeps events whose partner has no matching fiscal row.
            tq.Joins.Last().RelationShip = eJoinRelationShip.Left;

            // T5 matches the partner's fiscal row whose address is empty, also of type "S".
            tq.Joins.Add(new Join(docTable, new WhereCollection() {
                new QueryParam(bpTaxIdsQuery.Collumns[BusinessPartnerFiscalID.FieldsName.CardCode]) {
                    Value1Column = new QueryParam( businessPartner.Collumns[BusinessPartner.FieldsName.CardCode])
                },
                new QueryParam(bpTaxIdsQuery.Collumns[BusinessPartnerFiscalID.FieldsName.Address], eCondition.Equals, string.Empty),
                new QueryParam(bpTaxIdsQuery.Collumns[BusinessPartnerFiscalID.FieldsName.AddrType], eCondition.Equals, "S")
            }));

            // Also a left join, so an event still appears when both T4 and T5 find nothing, with a
            // NULL tax id.
            tq.Joins.Last().RelationShip = eJoinRelationShip.Left;

            // Filters on the document's CardCode, not the partner table's; an empty or null code
            // adds no condition.
            if (!string.IsNullOrEmpty(filter.CardCode))
            {
                tq.Where.Add(new QueryParam(document.Collumns[Document.FieldsName.CardCode], filter.CardCode));
            }

            // Added when either bound is set; both bounds are passed to the same parameter.
            if (filter.DateStart != null || filter.DateEnd != null)
            {
                tq.Where.Add(new QueryParam(eventProcess.Collumns[EventProcessNfe.FieldsName.DateHourEvent], filter.DateStart, filter.DateEnd));
            }

            // Zero means no serial filter, so a document with serial 0 cannot be searched for.
            if (filter.DocSerial != 0)
            {
                tq.Where.Add(new QueryParam(document.Collumns[Document.FieldsName.Serial], filter.DocSerial));
            }

            if (!string.IsNullOrWhiteSpace(filter.KeyNfe))
            {
                // Matches anywhere in the key: "  1234 " becomes "%1234%".
                tq.Where.Add(new QueryParam(process.Collumns[Processes.Process.FieldsName.KeyNfe], eCondition.Like, $"%{filter.KeyNfe.Trim()}%"));
            }

            // Zero means no batch filter.
            if (filter.BatchId != 0)
            {
                tq.Where.Add(new QueryParam(process.Collumns[Processes.Process.FieldsName.BatchId], filter.BatchId));
            }

            if (filter.ProcessStatus != ProcessStatusEnum.None)
            {
                // The enum is compared by its integer value; None leaves status unfiltered.
                tq.Where.Add(new QueryParam(eventProcess.Collumns[Processes.Process.FieldsName.StatusId], filter.ProcessStatus.To<int>()));
            }

            // None leaves the event type unfiltered; any other value is compared by its integer
            // value.
            if (filter.EventType != EventTypeEnum.None)
            {
                tq.Where.Add(new QueryParam(eventProcess.Collumns[EventProcessNfe.FieldsName.EventTypeId], filter.EventType.To<int>()));
            }

            return tq;
        }

        /// <summary>
        /// Builds the eleven event columns every subquery selects, under alias T0 to match
        /// GetEventsQuery's event table.
        /// </summary>
        public TableAdapterFieldCollection GetCollumns()
        {
            var processEvent = new TableQuery(new EventProcessNfe(), true, "T0");

            var document = new TableQuery(new Document(), true, "T1");

            var result = new TableAdapterFieldCollection();

            result.Add(processEvent.Fields[EventProcessNfe.FieldsName.Id]);
            result.Add(processEvent.Fields[EventProcessNfe.FieldsName.BatchId]);
            result.Add(processEvent.Fields[EventProcessNfe.FieldsName.StatusId]);
            result.Add(processEvent.Fields[EventProcessNfe.FieldsName.CompanyId]);
            result.Add(processEvent.Fields[EventProcessNfe.FieldsName.EventTypeId]);
            result.Add(processEvent.Fields[EventProcessNfe.FieldsName.DateHourEvent]);
            result.Add(processEvent.Fields[EventProcessNfe.FieldsName.NumSeqEvent]);
            result.Add(processEvent.Fields[EventProcessNfe.FieldsName.ProcessBatchId]);
            result.Add(processEvent.Fields[EventProcessNfe.FieldsName.StatusWebClientId]);
            result.Add(processEvent.Fields[EventProcessNfe.FieldsName.EmailStatusId]);
            result.Add(processEvent.Fields[EventProcessNfe.FieldsName.GerarArquivos]);
            return result;
        }

        /// <summary>
        /// Returns the first correction-letter row for the event, or a new empty object when there
        /// is none, so callers never receive null.
        /// </summary>
        public EventProcessLetterCorrectionNfe GetProcessLetter(int eventId)
        {
            EventProcessLetterCorrectionNfe eventsProcess = DBInvOne.CreateObject<EventProcessLetterCorrectionNfe>();
            TableQuery query = new TableQuery(eventsProcess, false);
            query.Where.Add(new QueryParam(eventsProcess.Collumns[EventProcessLetterCorrectionNfe.FieldsName.EventId], eventId));

            return eventsProcess.FillCollection<EventProcessLetterCorrectionNfe>(query).FirstOrDefault() ?? new EventProcessLetterCorrectionNfe();
        }

        /// <summary>
        /// Same pattern: first row for the event or a new empty object.
        /// </summary>
        public EventProcessAtorInteressado GetProcessAtorInteressado(int eventId)
        {
            EventProcessAtorInteressado eventsProcess = DBInvOne.CreateObject<EventProcessAtorInteressado>();
            TableQuery query = new TableQuery(eventsProcess, false);
            query.Where.Add(new QueryParam(eventsProcess.Collumns[EventProcessAtorInteressado.FieldsName.EventId], eventId));

            return eventsProcess.FillCollection<EventProcessAtorInteressado>(query).FirstOrDefault() ?? new EventProcessAtorInteressado();
        }

        /// <summary>
        /// Same pattern: first row for the event or a new empty object.
        /// </summary>
        public EventProcessFailureDelivery GetProcessFailureDelivery(int eventId)
        {
            EventProcessFailureDelivery eventsProcess = DBInvOne.CreateObject<EventProcessFailureDelivery>();
            TableQuery query = new TableQuery(eventsProcess, false);
            query.Where.Add(new QueryParam(eventsProcess.Collumns[EventProcessFailureDelivery.FieldsName.EventId], eventId));

            return eventsProcess.FillCollection<EventProcessFailureDelivery>(query).FirstOrDefault() ?? new EventProcessFailureDelivery();
        }

        /// <summary>
        /// Returns all rows for the event; the ?? fallback gives an empty list instead of null.
        /// </summary>
        public List<EventProcessEconfPag> GetProcessEconf(int eventId)
        {
            EventProcessEconfPag eventsProcess = DBInvOne.CreateObject<EventProcessEconfPag>();
            TableQuery query = new TableQuery(eventsProcess, false);
            query.Where.Add(new QueryParam(eventsProcess.Collumns[EventProcessEconfPag.FieldsName.EventId], eventId));

            return eventsProcess.FillCollection<EventProcessEconfPag>(query) ?? new List<EventProcessEconfPag>();
        }

        /// <summary>
        /// Returns all item rows for the event, or an empty list.
        /// </summary>
        public List<EventProcessImportacaoAlcZfmItem> GetProcessImportacaoAlcZfmItens(int eventId)
        {
            var eventsProcess = DBInvOne.CreateObject<EventProcessImportacaoAlcZfmItem>();
            var query = new TableQuery(eventsProcess, false);
            query.Where.Add(new QueryParam(eventsProcess.Collumns[EventProcessImportacaoAlcZfmItem.FieldsName.EventId], eventId));

            return eventsProcess.FillCollection<EventProcessImportacaoAlcZfmItem>(query) ?? new List<EventProcessImportacaoAlcZfmItem>();
        }

        /// <summary>
        /// Returns all item rows for the event, or an empty list.
        /// </summary>
        public List<EventProcessPerecimentoPerdaItem> GetProcessPerecimentoPerdaItens(int eventId)
        {
            var eventsProcess = DBInvOne.CreateObject<EventProcessPerecimentoPerdaItem>();
            var query = new TableQuery(eventsProcess, false);
            query.Where.Add(new QueryParam(eventsProcess.Collumns[EventProcessPerecimentoPerdaItem.FieldsName.EventId], eventId));

            return eventsProcess.FillCollection<EventProcessPerecimentoPerdaItem>(query) ?? new List<EventProcessPerecimentoPerdaItem>();
        }

        /// <summary>
        /// Returns all item rows for the event, or an empty list.
        /// </summary>
        public List<EventProcessFornecimentoNaoRealizadoItem> GetProcessFornecimentoNaoRealizadoItens(int eventId)
        {
            var eventsProcess = DBInvOne.CreateObject<EventProcessFornecimentoNaoRealizadoItem>();
            var query = new TableQuery(eventsProcess, false);
            query.Where.Add(new QueryParam(eventsProcess.Collumns[EventProcessFornecimentoNaoRealizadoItem.FieldsName.EventId], eventId));

            return eventsProcess.FillCollection<EventProcessFornecimentoNaoRealizadoItem>(query) ?? new List<EventProcessFornecimentoNaoRealizadoItem>();
        }

        /// <summary>
        /// First row for the event or a new empty object.
        /// </summary>
        public EventProcessPrevisaoEntrega GetProcessPrevisaoEntrega(int eventId)
        {
            var eventsProcess = DBInvOne.CreateObject<EventProcessPrevisaoEntrega>();
            var query = new TableQuery(eventsProcess, false);
            query.Where.Add(new QueryParam(eventsProcess.Collumns[EventProcessPrevisaoEntrega.FieldsName.EventId], eventId));

            return eventsProcess.FillCollection<EventProcessPrevisaoEntrega>(query).FirstOrDefault() ?? new EventProcessPrevisaoEntrega();
        }

        /// <summary>
        /// Returns all item rows for the event, or an empty list.
        /// </summary>
        public List<EventProcessCreditoPresumidoItem> GetProcessCreditoPresumidoItens(int eventId)
        {
            var eventsProcess = DBInvOne.CreateObject<EventProcessCreditoPresumidoItem>();
            var query = new TableQuery(eventsProcess, false);
            query.Where.Add(new QueryParam(eventsProcess.Collumns[EventProcessCreditoPresumidoItem.FieldsName.EventId], eventId));

            return eventsProcess.FillCollection<EventProcessCreditoPresumidoItem>(query) ?? new List<EventProcessCreditoPresumidoItem>();
        }

        /// <summary>
        /// Looks up the cancellation row by its own EventId; compare the next method, which
        /// searches by EventIdAut.
        /// </summary>
        public EventProcessCancelamentoEvento GetProcessCancelamentoDeEvento(int eventId)
        {
            var eventosCanceladosTable = DBInvOne.CreateObject<EventProcessCancelamentoEvento>();
            var query = new TableQuery(eventosCanceladosTable, false);
            query.Where.Add(new QueryParam(eventosCanceladosTable.Collumns[EventProcessCancelamentoEvento.FieldsName.EventId], eventId));

            return eventosCanceladosTable.FillCollection<EventProcessCancelamentoEvento>(query).FirstOrDefault() ?? new EventProcessCancelamentoEvento();
        }

        /// <summary>
        /// Returns every cancellation row whose EventIdAut equals the given id, or an empty list.
        /// </summary>
        public List<EventProcessCancelamentoEvento> GetProcessCancelamentosDoEvento(int eventIdAut)
        {
            EventProcessCancelamentoEvento eventosCanceladosTable = DBInvOne.CreateObject<EventProcessCancelamentoEvento>();
            TableQuery query = new TableQuery(eventosCanceladosTable, false);
            query.Where.Add(new QueryParam(eventosCanceladosTable.Collumns[EventProcessCancelamentoEvento.FieldsName.EventIdAut], eventIdAut));

            return eventosCanceladosTable.FillCollection<EventProcessCancelamentoEvento>(query) ?? new List<EventProcessCancelamentoEvento>();
        }

        /// <summary>
        /// First row for the event or a new empty object.
        /// </summary>
        public EventProcessProofDelivery GetProcessProofDelivery(int eventId)
        {
            EventProcessProofDelivery eventsProcess = DBInvOne.CreateObject<EventProcessProofDelivery>();            
            var query = new TableQuery(eventsProcess, false);
            query.Where.Add(new QueryParam(eventsProcess.Collumns[EventProcessProofDelivery.FieldsName.EventId], eventId));

            return eventsProcess.FillCollection<EventProcessProofDelivery>(query).FirstOrDefault() ?? new EventProcessProofDelivery();
        }

        /// <summary>
        /// Status ids that count as a final result for event and disabling history queries.
        /// </summary>
        static readonly int[] STATUS_CANCELADO_AUTORIZADO_EVENTO = new[]
        {
            (int)ProcessStatusEnum.Canceled,
            (int)ProcessStatusEnum.Authorized,
        };

        /// <summary>
        /// Builds the base history query, keeping only rows that have a return XML and a canceled
        /// or authorized status. It joins each row to its event so ProcessBatchId and EventTypeId
        /// are selected, which ObterUltimaHistPorEvento reads. The adapters are returned as out
        /// parameters so callers can add conditions on either table.
        /// </summary>
        private static void ObterQueryPadraoParaHistComEventProcess(out EventProcessHistNfe hist, out TableQuery query, out EventProcessNfe eventProcess)
        {
            hist = DBInvOne.CreateObject<EventProcessHistNfe>();
            eventProcess = DBInvOne.CreateObject<EventProcessNfe>();

            query = new TableQuery(hist, true, "T0");
            query.Where.Add(new QueryParam(hist.Collumns[EventProcessHistNfe.FieldsName.XmlDeRetorno], eCondition.IsNotNull));
            query.Where.Add(new QueryParam(hist.Collumns[EventProcessHistNfe.FieldsName.StatusId], eCondition.In, STATUS_CANCELADO_AUTORIZADO_EVENTO));
            query.Joins.Add(new Join(new TableQuery(eventProcess, false, "T1"), new WhereCollection() {
                new QueryParam(hist.Collumns[EventProcessHistNfe.FieldsName.EventId]) {
                    Value1Column = new QueryParam( eventProcess.Collumns[EventProcessNfe.FieldsName.Id])
                }
            }));

            query.Fields.Add(eventProcess.Collumns[EventProcessNfe.FieldsName.ProcessBatchId]);
            query.Fields.Add(eventProcess.Collumns[EventProcessNfe.FieldsName.EventTypeId]);
        }

        /// <summary>
        /// Accepts several ids, e.g. (5, 9), and yields at most one history row per id.
        /// </summary>
        public IEnumerable<EventProcessHistNfe> ObterHistsAutorizadosCanceladosPorIdEvento(params int[] idEvento)
        {
            ObterQueryPadraoParaHistComEventProcess(out EventProcessHistNfe hist, out TableQuery query, out EventProcessNfe eventProcess);
            query.Where.Add(new QueryParam(hist.Collumns[EventProcessHistNfe.FieldsName.EventId], eCondition.In, idEvento));
            DataTable dataHist = hist.GetData(query);
            return ObterUltimaHistPorEvento(dataHist);
        }


        /// <summary>
        /// Filters by the event's ProcessBatchId through the T1 join, then keeps the latest row per
        /// event.
        /// </summary>
        public IEnumerable<EventProcessHistNfe> ObterHistsAutorizadosCanceladosPorBatchId(params long[] batchIds)
        {
            ObterQueryPadraoParaHistComEventProcess(out EventProcessHistNfe hist, out TableQuery query, out EventProcessNfe eventProcess);
            query.Where.Add(new QueryParam(eventProcess.Collumns[EventProcessNfe.FieldsName.ProcessBatchId], eCondition.In, batchIds));
            DataTable dataHist = hist.GetData(query);
            return ObterUltimaHistPorEvento(dataHist);
        }

        /// <summary>
        /// A null table or Rows yields an empty sequence; an empty table also yields nothing, since
        /// there are no groups. The result is lazy, so the table is read only when it is
        /// enumerated.
        /// </summary>
        private IEnumerable<EventProcessHistNfe> ObterUltimaHistPorEvento(DataTable dataHist)
        {
            if (dataHist?.Rows?.Count == null)
            {
                return Enumerable.Empty<EventProcessHistNfe>();
            }

            // Groups by EventId and keeps the row with the latest DateAdd; rows for event 7 dated
            // 10:00 and 11:00 reduce to the 11:00 row. Nullable reads default missing values to 0
            // or default(DateTime), and XML columns stay null when empty.
            return dataHist.AsEnumerable()
                .GroupBy(row => row.Field<int>(EventProcessHistNfe.FieldsName.EventId))
                .Select(group => group.OrderByDescending(row => row.Field<DateTime>(EventProcessHistNfe.FieldsName.DateAdd)).FirstOrDefault())
                .Where(row => row != null)
                .Select(row => new EventProcessHistNfe()
                {
                    Id = row.Field<long?>(EventProcessHistNfe.FieldsName.Id) ?? 0,
                    EventId = row.Field<int?>(EventProcessHistNfe.FieldsName.EventId) ?? 0,
                    BatchId = row.Field<long?>(EventProcessHistNfe.FieldsName.BatchId) ?? 0,
                    StatusId = row.Field<int?>(EventProcessHistNfe.FieldsName.StatusId) ?? 0,
                    DateAdd = row.Field<DateTime?>(EventProcessHistNfe.FieldsName.DateAdd) ?? default(DateTime),
                    DateHourRegEvent = row.Field<DateTime?>(EventProcessHistNfe.FieldsName.DateHourRegEvent) ?? default(DateTime),
                    ProcessBatchId = row.Field<long?>(EventProcessNfe.FieldsName.ProcessBatchId) ?? 0,
                    StatusWebClientId = row.Field<int?>(EventProcessHistNfe.FieldsName.StatusWebClientId) ?? 0,
                    EmailStatusId = row.Field<int?>(EventProcessHistNfe.FieldsName.EmailStatusId) ?? 0,
                    TipoEvento = row.Field<int?>(EventProcessNfe.FieldsName.EventTypeId) ?? 0,
                    XmlDeEnvio = !row.IsNull(EventProcessHistNfe.FieldsName.XmlDeEnvio) ? row.Field<byte[]>(EventProcessHistNfe.FieldsName.XmlDeEnvio) : null,
                    XmlProcEvento = !row.IsNull(EventProcessHistNfe.FieldsName.XmlProcEvento) ? row.Field<byte[]>(EventProcessHistNfe.FieldsName.XmlProcEvento) : null,
                    ProtocolNumber = !row.IsNull(EventProcessHistNfe.FieldsName.XmlProcEvento) ? row.Field<string>(EventProcessHistNfe.FieldsName.ProtocolNumber) : null,
                    XmlDeRetorno = !row.IsNull(EventProcessHistNfe.FieldsName.XmlDeRetorno) ? row.Field<byte[]>(EventProcessHistNfe.FieldsName.XmlDeRetorno) : null,
                });
        }

        /// <summary>
        /// Returns every authorized or canceled disabling history row that has a return XML, newest
        /// first, not only the latest.
        /// </summary>
        public List<DisablingProcessHist> ObterHistInutilizacaoAutorizadaPorIdInut(int disablingId)
        {
            var hist = DBInvOne.CreateObject<DisablingProcessHist>();
            var query = new TableQuery(hist, false);
            query.Where.Add(new QueryParam(hist.Collumns[DisablingProcessHist.FieldsName.DisablingId], disablingId));
            query.Where.Add(new QueryParam(hist.Collumns[DisablingProcessHist.FieldsName.StatusId], eCondition.In, STATUS_CANCELADO_AUTORIZADO_EVENTO));
            query.Where.Add(new QueryParam(hist.Collumns[DisablingProcessHist.FieldsName.XmlDeRetorno], eCondition.IsNotNull));

            var listaAutorizados = hist.FillCollection<DisablingProcessHist>(query)
                                       .OrderByDescending(c => c.DateAdd)
                                       .ToList();

            return listaAutorizados;
        }

        /// <summary>
        /// Because the result holds at most one row per event, FirstOrDefault gives the latest
        /// authorized or canceled row for this single id. Returns null when there is no such row or
        /// its return XML is missing.
        /// </summary>
        public string ObterUltimoXmlAutorizadoCanceladoDeEvento(EventProcessNfe eventoNfe)
        {
            var ultimoXmlHist = ObterHistsAutorizadosCanceladosPorIdEvento(eventoNfe.Id)?.FirstOrDefault();
            if (ultimoXmlHist == null)
            {
                return null;
            }

            var xml = ultimoXmlHist.XmlDeRetorno;
            if (xml == null)
            {
                return null;
            }

            // The stored return XML is compressed bytes; UnZipStr turns it into a string.
            return xml.UnZipStr();
        }
    }
}
