/*
 * Builds the received-document grid: it reads the receipt settings for the allowed entities, runs
 * one SQL query over the received documents, and then post-processes the resulting DataTable in
 * memory. GetDocs drives the flow. GetDocQuery and GetCollumns build a TableQuery that joins
 * business partners and event history, and the outer query keeps one row per document via
 * ROW_NUMBER. The in-memory steps then fill the manual-insertion user, drop rows the logged user
 * may not see, and look up each SAP document's base document with a UNION ALL query across company
 * databases. Identifier quoting and boolean literals switch on Connection.Instance.IsHana.
 */
using InvoiceOne.DI.Importers.DFe.PermissaoDeVisualizacao;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using Nampula.DI;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.SqlDialects;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Helpers;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    /// <summary>
    /// Stateless apart from the constants below, so each call builds its queries from scratch.
    /// </summary>
    public class ImportQueryService
    {
        /// <summary>
        /// Name of the column that holds the first non-service user found in the document history.
        /// The SQL subquery column and the in-memory fill both use this name, so the filters read
        /// it the same way whichever path produced it.
        /// </summary>
        private const string ColunaUsuarioInclusaoManualHist = "UsuarioInclusaoManualHist";
        /// <summary>
        /// SQL LIKE pattern applied with NOT LIKE; the underscore matches any single character, so
        /// history users matching this prefix are ignored when picking the inserting user.
        /// </summary>
        private const string PadraoUsuarioServico = "Servi_o %";
        /// <summary>
        /// Up to this many ids go into a single IN list; above it, the history query switches to a
        /// min/max range and filters the exact ids in memory.
        /// </summary>
        private const int MaximoDeIdsPorConsulta = 500;
        /// <summary>
        /// Caps how many DocEntry values go into one sub-select's IN list; larger groups are split
        /// into several sub-selects joined by UNION ALL.
        /// </summary>
        private const int MaximoDeIdsPorSubSelect = 1000;

        /// <summary>
        /// ImportSourceId values for which a document counts as manually inserted and is subject to
        /// the per-user visibility filter.
        /// </summary>
        private static readonly int[] ImportSourcesInsercaoManual = { 0, 5 };

        /// <summary>
        /// Returns null, not an empty table, when no receipt setting applies, so callers must
        /// handle null. Otherwise the pipeline is query, then fill the manual user (only when SQL
        /// did not already supply it), then filter by importing user, then filter by supplier
        /// permission, then fill the base document.
        /// </summary>
        public DataTable GetDocs(int entityId, string pCardCode, DateTime? pDateStart, DateTime? pDateEnd,
            DateTime? pEmissionDateStart, DateTime? pEmissionDateEnd, int pDocSerial, string keyNfe, DocReceivedStatusEnum pStatus, DocReceivedTipoEnum pTipoEnum,
            string modelo, string companyDb, string userName, bool considerarModelo99 = true, StatusUploadDfeCloudEnum filtroInventApps = StatusUploadDfeCloudEnum.Todos)
        {
            var query = new TableQuery();
            var documentsCountQuery = new TableQuery();

            // entityId <= 0 loads settings for every entity (see ObterConfiguracoes); the helper
            // then narrows the list using companyDb and userName.
            List<ConfiguracaoDeRecebimento> configuracoesDeRecebimento = ReceivedSettingHelper.GetReceivedSettingCompanies(ObterConfiguracoes(entityId), companyDb, userName);
            if (!configuracoesDeRecebimento.Any())
            {
                return null;
            }

            // Groups by company database and flattens back to a plain id array, so ids come out
            // clustered by CompanyDb; duplicates are not removed and do no harm inside the IN
            // filter.
            int[] entidades = configuracoesDeRecebimento
                .GroupBy(x => x.CompanyDb)
                .Select(x => new { CompanyDb = x.Key, Ids = x.Select(d => d.EntidadeId).ToArray() })
                .ToList()
                .SelectMany(x => x.Ids)
                .ToArray();

            // Settings flagged to list only notes imported by the logged user, across all
            // entities; they are intersected with the allowed entities just below.
            List<ReceiptSetting> configuracoesComFiltroImportacao = ObterConfiguracoesComFiltroPorUsuarioImportacao();
            HashSet<int> entidadesComFiltro = ObterEntidadesComFiltroPorUsuarioImportacao(configuracoesComFiltroImportacao, entidades);

            query.Fields.AllFields = true;
            query.Alias = "T_AL";
            // The presence of any such setting decides whether the manual-insertion user comes
            // from a SQL subquery column (true) or is filled afterwards by
            // PreencherUsuarioInclusaoManual (false).
            query.InternalQuery.Add(GetDocQuery(pCardCode, pDateStart, pDateEnd, pEmissionDateStart,
                                                pEmissionDateEnd, pDocSerial, keyNfe, pStatus, pTipoEnum, modelo, considerarModelo99, companyDb, entidades,
                                                configuracoesComFiltroImportacao.Any(), filtroInventApps)); // when we pass a TableQuery (this type) inside another it use like a sub query in Sql

            // This second TableQuery exists only to own a RowNum field definition, so the outer
            // WHERE can reference the RowNum column exposed by the inner query under alias T_AL.
            var columnFilterHistEvent = ObterColunaFiltroDataHistEvento();
            documentsCountQuery.Fields.Add(columnFilterHistEvent);

            // The event-history LEFT join can yield several rows per document; keeping RowNum = 1
            // keeps exactly one, the most recent matching event. A document with no matching event
            // still has one row with null event columns.
            query.Where.Add(new QueryParam(documentsCountQuery.Fields["RowNum"], eCondition.Equal, decimal.One));

            var sqlStatement = SqlDialectFactory.Generator.GetSelectStatment(query);
            DataTable table = Connection.Instance.SqlServerQuery(sqlStatement.Item1, sqlStatement.Item2);
            // With filter settings present, GetDocQuery already selected the user column via SQL,
            // so the in-memory fill is skipped; PreencherUsuarioInclusaoManual also returns early
            // if the column exists.
            if (!configuracoesComFiltroImportacao.Any())
            {
                PreencherUsuarioInclusaoManual(table);
            }

            // The user filter runs first; both filters may return the same table, an empty clone
            // or a new copy, so the base-document fill works on whatever table comes back.
            DataTable tableFiltrada = FiltrarPorPermissaoDeVisualizacaoPorFornecedor(FiltrarPorUsuarioImportacao(table, userName, entidadesComFiltro), userName);
            // An entity with several settings keeps the CompanyDb of its first setting; this map
            // tells PreencherDocumentoBase which database holds each row's SAP document.
            Dictionary<int, string> companyDbPorEntidade = configuracoesDeRecebimento
                .GroupBy(x => x.EntidadeId)
                .ToDictionary(g => g.Key, g => g.First().CompanyDb);
            PreencherDocumentoBase(tableFiltrada, companyDbPorEntidade);
            return tableFiltrada;
        }

        /// <summary>
        /// Keeps only rows whose model and CardCode the user may view under supplier-restricted
        /// permissions. It returns the input untouched when the table is empty, when a column is
        /// missing or when no supplier is restricted.
        /// </summary>
        private static DataTable FiltrarPorPermissaoDeVisualizacaoPorFornecedor(DataTable dataTable, string userName)
        {
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                return dataTable;
            }

            var colunaModelo = DocReceived.FieldsName.Modelo;
            var colunaCardCode = DocReceived.FieldsName.CardCode;
            if (!dataTable.Columns.Contains(colunaModelo) || !dataTable.Columns.Contains(colunaCardCode))
            {
                return dataTable;
            }

            var usuariosPorFornecedorRestrito = new ServicoDePermissaoDeVisualizacaoPorFornecedor().ObterUsuariosPorFornecedorRestrito();
            if (!usuariosPorFornecedorRestrito.Any())
            {
                return dataTable;
            }

            var rowsVisiveis = dataTable.AsEnumerable()
                .Where(row => ServicoDePermissaoDeVisualizacaoPorFornecedor.UsuarioPodeVisualizar(
                    row.Field<string>(colunaModelo),
                    row.Field<string>(colunaCardCode),
                    userName,
                    usuariosPorFornecedorRestrito))
                .ToArray();

            // Every row passed, so the original table is returned and no copy is made.
            if (rowsVisiveis.Length == dataTable.Rows.Count)
            {
                return dataTable;
            }

            // CopyToDataTable throws on an empty sequence, so an empty result is returned as a
            // schema-only clone instead.
            if (!rowsVisiveis.Any())
            {
                return dataTable.Clone();
            }

            return rowsVisiveis.CopyToDataTable();
        }

        /// <summary>
        /// Writes DocBaseEntry and, if present, TipoDocBase into each row by reading the SAP
        /// document lines in the row's company database. The table is changed in place, and rows
        /// with no base found keep their current values.
        /// </summary>
        private static void PreencherDocumentoBase(DataTable dataTable, IDictionary<int, string> companyDbPorEntidade)
        {
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                return;
            }

            var colDocEntry = DocReceived.FieldsName.DocEntry;
            var colDocType = DocReceived.FieldsName.DocTypeId;
            var colCompanyId = DocReceived.FieldsName.CompanyId;
            var colDocBaseEntry = DocReceived.FieldsName.DocBaseEntry;
            var colTipoDocBase = DocReceived.FieldsName.TipoDocBase;
            if (!dataTable.Columns.Contains(colDocEntry) ||
                !dataTable.Columns.Contains(colDocType) ||
                !dataTable.Columns.Contains(colCompanyId) ||
                !dataTable.Columns.Contains(colDocBaseEntry))
            {
                return;
            }

            // Rows need DocEntry, DocTypeId and CompanyId; rows with DocEntry <= 0, or whose
            // entity has no CompanyDb in the map, are dropped here and never queried.
            var documentos = dataTable.AsEnumerable()
                .Where(r => !r.IsNull(colDocEntry) && !r.IsNull(colDocType) && !r.IsNull(colCompanyId))
                .Select(r =>
                {
                    int entidadeId = Convert.ToInt32(r[colCompanyId]);
                    // Draft state selects both the lines table (DRF1) and part of the lookup key,
                    // so a draft and a posted document with the same DocEntry are kept apart.
                    var emRascunho = EstaComoRascunho(r, dataTable);
                    companyDbPorEntidade.TryGetValue(entidadeId, out var companyDb);
                    return new { Row = r, DocEntry = Convert.ToInt32(r[colDocEntry]), ObjType = Convert.ToInt32(r[colDocType]), IsDraft = emRascunho, CompanyDb = companyDb };
                })
                .Where(d => d.DocEntry > 0 && !string.IsNullOrWhiteSpace(d.CompanyDb))
                .ToList();

            if (!documentos.Any())
            {
                return;
            }

            // Um sub-select por tipo de objeto e por banco; todos entram em um UNION ALL.
            var subSelects = documentos
                .GroupBy(d => new { d.CompanyDb, d.ObjType, d.IsDraft })
                .SelectMany(g => g
                    .Select(d => d.DocEntry)
                    .Distinct()
                    .Select((docEntry, i) => new { DocEntry = docEntry, Lote = i / MaximoDeIdsPorSubSelect })
                    .GroupBy(x => x.Lote)
                    .Select(lote => MontarSubSelectDocumentoBase(g.Key.CompanyDb, g.Key.ObjType, g.Key.IsDraft, lote.Select(x => x.DocEntry))))
                .Where(sql => sql != null)
                .ToList();

            if (!subSelects.Any())
            {
                return;
            }

            // All sub-selects run as one statement, even when they target different company
            // databases, so there is a single round trip.
            var sqlStatement = string.Join(" UNION ALL ", subSelects);
            var resultado = Connection.Instance.SqlServerQuery(sqlStatement, null);
            if (resultado == null || resultado.Rows.Count == 0)
            {
                return;
            }

            // Keys are built with ChaveDocumento on both sides, so a row matches its result
            // despite case differences in CompanyDb. Each sub-select already groups by DocEntry,
            // so First() normally sees a single row.
            var basesPorChave = resultado.AsEnumerable()
                .GroupBy(r => ChaveDocumento(r.Field<string>("CompanyDb"), Convert.ToInt32(r["ObjType"]), Convert.ToInt32(r["IsDraft"]) == 1, Convert.ToInt32(r["DocEntry"])))
                .ToDictionary(g => g.Key, g => new
                {
                    BaseEntry = g.First().IsNull("BaseEntry") ? (int?)null : Convert.ToInt32(g.First()["BaseEntry"]),
                    BaseType = g.First().IsNull("BaseType") ? (int?)null : Convert.ToInt32(g.First()["BaseType"])
                });

            // Columns loaded from the query may be read-only, so they are unlocked before writing.
            dataTable.Columns[colDocBaseEntry].ReadOnly = false;
            bool hasTipoBaseCol = dataTable.Columns.Contains(colTipoDocBase);
            if (hasTipoBaseCol)
            {
                dataTable.Columns[colTipoDocBase].ReadOnly = false;
            }

            foreach (var d in documentos)
            {
                if (basesPorChave.TryGetValue(ChaveDocumento(d.CompanyDb, d.ObjType, d.IsDraft, d.DocEntry), out var info))
                {
                    d.Row[colDocBaseEntry] = info.BaseEntry ?? (object)DBNull.Value;
                    if (hasTipoBaseCol)
                    {
                        d.Row[colTipoDocBase] = info.BaseType ?? (object)DBNull.Value;
                    }
                }
            }

            // Commits the writes so rows end as Unchanged, and the base values do not look like
            // user edits in the row state.
            dataTable.AcceptChanges();
        }

        /// <summary>
        /// Builds one SQL Server or HANA SELECT returning CompanyDb, ObjType, IsDraft, DocEntry and
        /// the MAX of BaseEntry and BaseType per DocEntry. Lines with a null BaseEntry or BaseType
        /// = -1 are excluded, so a document whose lines have no base returns no row. MAX is taken
        /// per column, so lines pointing at different bases yield the largest value of each column
        /// separately.
        /// </summary>
        private static string MontarSubSelectDocumentoBase(string companyDb, int objType, bool isDraft, System.Collections.Generic.IEnumerable<int> docEntries)
        {
            string tabela;
            if (isDraft)
            {
                tabela = "DRF1";
            }
            else if (!TabelaLinhasPorObjType.TabelaLinhaPorObjType.TryGetValue(objType, out tabela))
            {
                return null;
            }

            // The entries are ints, so joining them needs no quoting; an empty sequence gives ""
            // and no SQL is built.
            string docEntryList = string.Join(",", docEntries);
            if (string.IsNullOrEmpty(docEntryList))
            {
                return null;
            }

            string fullTable = NomeTabelaCompleto(companyDb, tabela);
            // CompanyDb goes into the SELECT as a string literal, so single quotes are doubled; it
            // comes back in the result and is used to rebuild the lookup key.
            string safeCompany = companyDb.Replace("'", "''");
            // The draft lines table serves every ObjType here, so it is narrowed by ObjType;
            // per-type tables from TabelaLinhaPorObjType need no such filter.
            string filtroDraft = isDraft
                ? string.Format(" AND L.{0} = '{1}'", Q("ObjType"), objType)
                : "";
            return "SELECT '" + safeCompany + "' AS " + Q("CompanyDb") + ", " +
                   string.Format("{0} AS {1}, ", objType, Q("ObjType")) +
                   string.Format("{0} AS {1}, ", isDraft ? 1 : 0, Q("IsDraft")) +
                   "L." + Q("DocEntry") + " AS " + Q("DocEntry") + ", MAX(L." + Q("BaseEntry") + ") AS " + Q("BaseEntry") + ", MAX(L." + Q("BaseType") + ") AS " + Q("BaseType") +
                   " FROM " + fullTable + " L" +
                   " WHERE L." + Q("DocEntry") + " IN (" + docEntryList + ")" +
                   " AND L." + Q("BaseEntry") + " IS NOT NULL" +
                   " AND L." + Q("BaseType") + " <> -1" +
                   filtroDraft +
                   TaxOne.DI.Helpers.ConvertExtension.ConvertSql(" GROUP BY L." + Q("DocEntry"));
        }

        /// <summary>
        /// A row counts as a draft when its IsDraft column is true, or otherwise when StatusId
        /// equals 6; missing columns or null values count as not a draft.
        /// </summary>
        private static bool EstaComoRascunho(DataRow row, DataTable dataTable)
        {
            var colunaIsDraft = DocReceived.FieldsName.IsDraft;
            var colunaStatusId = DocReceived.FieldsName.StatusId;
            if (dataTable.Columns.Contains(colunaIsDraft) && !row.IsNull(colunaIsDraft) && Convert.ToBoolean(row[colunaIsDraft]))
            {
                return true;
            }

            return dataTable.Columns.Contains(colunaStatusId) && !row.IsNull(colunaStatusId) &&
                   Convert.ToInt32(row[colunaStatusId]) == 6;
        }

        /// <summary>
        /// Example: ("sbo", 13, false, 42) gives "SBO|13|0|42". A null companyDb yields an empty
        /// first segment.
        /// </summary>
        private static string ChaveDocumento(string companyDb, int objType, bool isDraft, int docEntry)
        {
            return string.Format("{0}|{1}|{2}|{3}", companyDb?.ToUpperInvariant(), objType, isDraft ? 1 : 0, docEntry);
        }

        /// <summary>
        /// SQL Server needs a three-part name with the dbo schema; HANA uses schema.table with the
        /// company database as the schema.
        /// </summary>
        private static string NomeTabelaCompleto(string companyDb, string tabela)
        {
            return Connection.Instance.IsHana
                ? Q(companyDb) + "." + Q(tabela)
                : Q(companyDb) + ".[dbo]." + Q(tabela);
        }

        /// <summary>
        /// Quotes an identifier for the active dialect and doubles any closing quote character
        /// inside it: Q("a]b") gives [a]]b] on SQL Server, and on HANA a name containing a double
        /// quote has that quote doubled.
        /// </summary>
        private static string Q(string nome)
        {
            return Connection.Instance.IsHana ? "\"" + nome.Replace("\"", "\"\"") + "\"" : "[" + nome.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Applies the "only notes imported by the logged user" rule, but only to rows of entities
        /// in entidadesComFiltro; rows of other entities always pass. A blank userName disables the
        /// filter. Field&lt;int&gt; requires CompanyId to be a non-null int in every row.
        /// </summary>
        private static DataTable FiltrarPorUsuarioImportacao(DataTable dataTable, string userName, HashSet<int> entidadesComFiltro)
        {
            if (dataTable == null || dataTable.Rows.Count == 0 ||
                string.IsNullOrWhiteSpace(userName) ||
                !entidadesComFiltro.Any())
            {
                return dataTable;
            }

            string colunaCompanyId = DocReceived.FieldsName.CompanyId;
            if (!dataTable.Columns.Contains(colunaCompanyId))
            {
                return dataTable;
            }

            var rowsVisiveis = dataTable.AsEnumerable()
                .Where(row =>
                {
                    int entityId = row.Field<int>(colunaCompanyId);
                    if (!entidadesComFiltro.Contains(entityId))
                    {
                        return true;
                    }

                    return DocumentoVisivelParaUsuario(row, dataTable, userName);
                })
                .ToArray();

            if (rowsVisiveis.Length == dataTable.Rows.Count)
            {
                return dataTable;
            }

            // Same reason as in the supplier filter: CopyToDataTable cannot take an empty
            // sequence.
            if (!rowsVisiveis.Any())
            {
                return dataTable.Clone();
            }

            return rowsVisiveis.CopyToDataTable();
        }

        /// <summary>
        /// Only manual insertions are restricted. A manual row with no recorded user stays visible,
        /// and otherwise the trimmed names must match ignoring case, so " Ana " matches "ana".
        /// </summary>
        private static bool DocumentoVisivelParaUsuario(DataRow row, DataTable dataTable, string userName)
        {
            if (!DocumentoInseridoManualmente(row, dataTable))
            {
                return true;
            }

            string usuarioDaLinha = ObterUsuarioInclusaoManualDaLinha(row, dataTable);
            if (string.IsNullOrWhiteSpace(usuarioDaLinha))
            {
                return true;
            }

            return string.Equals(usuarioDaLinha.Trim(), userName.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A missing ImportSourceId column or a null value counts as not manual, which makes the
        /// row visible.
        /// </summary>
        private static bool DocumentoInseridoManualmente(DataRow row, DataTable dataTable)
        {
            string colunaImportSourceId = DocReceived.FieldsName.ImportSourceId;
            if (!dataTable.Columns.Contains(colunaImportSourceId) || row.IsNull(colunaImportSourceId))
            {
                return false;
            }

            int importSourceId = Convert.ToInt32(row[colunaImportSourceId]);
            return ImportSourcesInsercaoManual.Contains(importSourceId);
        }

        /// <summary>
        /// Returns an empty string when the column is absent or null, which the caller treats as
        /// "no user recorded".
        /// </summary>
        private static string ObterUsuarioInclusaoManualDaLinha(DataRow row, DataTable dataTable)
        {
            if (dataTable.Columns.Contains(ColunaUsuarioInclusaoManualHist) && !row.IsNull(ColunaUsuarioInclusaoManualHist))
            {
                return row.Field<string>(ColunaUsuarioInclusaoManualHist);
            }

            return string.Empty;
        }

        private static List<ReceiptSetting> ObterConfiguracoesComFiltroPorUsuarioImportacao()
        {
            return DBInvOne.GetAll<ReceiptSetting>(new KeyValuePair<string, object>(
                ReceiptSetting.FieldsName.ListarSomenteNotasImportadasPeloUsuarioLogado,
                true));
        }

        /// <summary>
        /// The result holds only entity ids that are both allowed for this call and flagged to
        /// filter by importing user.
        /// </summary>
        private static HashSet<int> ObterEntidadesComFiltroPorUsuarioImportacao(IEnumerable<ReceiptSetting> configuracoesComFiltro, int[] entityIds)
        {
            return new HashSet<int>(configuracoesComFiltro
                .Where(s => entityIds.Contains(s.EntityId))
                .Select(s => s.EntityId));
        }

        /// <summary>
        /// Builds the inner query: DocReceived as T0, a LEFT join to business partners as T1 on
        /// CardCode, and a LEFT join to event history as T2 restricted to the listed statuses. It
        /// adds the RowNum column that GetDocs filters on, plus the entity IN filter and the screen
        /// filters.
        /// </summary>
        private TableQuery GetDocQuery(string pCardCode, DateTime? pDateStart, DateTime? pDateEnd, DateTime? pEmissionDateStart,
            DateTime? pEmissionDateEnd, int pDocSerial, string keyNfe, DocReceivedStatusEnum pStatus, DocReceivedTipoEnum pTipoEnum, string modelo, bool considerarModelo99, string companyDb, int[] entidades, bool incluirUsuarioInclusaoManual, StatusUploadDfeCloudEnum filtroInventApps = StatusUploadDfeCloudEnum.Todos)
        {
            DocReceived process = DBInvOne.CreateObject<DocReceived>();
            BusinessPartner cardCode = new BusinessPartner(companyDb);
            // Column order comes from GetCollumns; incluirUsuarioInclusaoManual adds the
            // correlated subquery for the inserting user.
            TableQuery query = new TableQuery(process, false, "T0")
            {
                Fields = GetCollumns(companyDb, incluirUsuarioInclusaoManual)
            };
            TableAdapterField columnFilterHistEvent = ObterColunaFiltroDataHistEvento();
            query.Fields.Add(columnFilterHistEvent);

            // LEFT is set right after each join is added, through Joins.Last(), so documents
            // without a partner record still appear.
            query.Joins.Add(new Join(new TableQuery(cardCode, false, "T1"), new WhereCollection
            {
                new QueryParam(cardCode.Collumns[BusinessPartner.FieldsName.CardCode]){
                    Value1Column = new QueryParam(process.Collumns[Nampula.DI.B1.Documents.Document.FieldsName.CardCode])
                }
            }));

            query.Joins.Last().RelationShip = eJoinRelationShip.LEFT;

            DocReceivedEventHist hist = DBInvOne.CreateObject<DocReceivedEventHist>();
            List<string> statusImportados = new List<string>() { "9", "13", "15", "17", "20", "25" }; // Confirmações, ciências, desacordo, cte etc.
            // The status list sits in the join condition and not in WHERE, so documents with no
            // matching event keep their row with null T2 columns.
            query.Joins.Add(new Join(new TableQuery(hist, false, "T2"), new WhereCollection
            {
                new QueryParam(hist.Collumns[DocReceivedEventHist.FieldsName.DocReceivedId]){
                    Value1Column = new QueryParam(process.Collumns[DocReceived.FieldsName.Id])
                },
                new QueryParam(hist.Collumns[DocReceivedEventHist.FieldsName.StatusId], eCondition.IN, statusImportados)
            }));

            query.Joins.Last().RelationShip = eJoinRelationShip.LEFT;

            // Limits results to the entities from the receipt settings; with an empty array the IN
            // list matches nothing.
            query.Where.Add(new QueryParam(process.Collumns[DocReceived.FieldsName.CompanyId], eCondition.IN, entidades));

            AplicarFiltrosDocumentoRecebidoNaTela(query, process, pCardCode, pDateStart, pDateEnd, pEmissionDateStart,
                                                 pEmissionDateEnd, pDocSerial, keyNfe, pStatus, pTipoEnum, modelo, considerarModelo99, filtroInventApps);

            return query; // notice that we are returning a TableQuery instance NOT a Sql string
        }

        /// <summary>
        /// Each filter is added only when its input is set. A non-blank NFe key overrides both date
        /// ranges, so searching by key finds the document whatever its dates.
        /// </summary>
        private static void AplicarFiltrosDocumentoRecebidoNaTela(TableQuery query, DocReceived process,
                                                                 string pCardCode, DateTime? pDateStart, DateTime? pDateEnd, DateTime? pEmissionDateStart,
                                                                 DateTime? pEmissionDateEnd, int pDocSerial, string keyNfe, DocReceivedStatusEnum pStatus,
                                                                 DocReceivedTipoEnum pTipoEnum, string modelo, bool considerarModelo99,
                                                                 StatusUploadDfeCloudEnum filtroInventApps)
        {
            bool temChaveNfe = !string.IsNullOrWhiteSpace(keyNfe);

            if (!string.IsNullOrEmpty(pCardCode))
            {
                query.Where.Add(new QueryParam(process.Collumns[DocReceived.FieldsName.CardCode], pCardCode));
            }

            if (!temChaveNfe && (pDateStart.HasValue || pDateEnd.HasValue))
            {
                // The QueryParam receives both bounds even when one is null, so an open-ended
                // range is left to how QueryParam handles a null bound.
                query.Where.Add(new QueryParam(process.Collumns[DocReceived.FieldsName.DateAdd], pDateStart, pDateEnd));
            }

            if (!temChaveNfe && (pEmissionDateStart.HasValue || pEmissionDateEnd.HasValue))
            {
                query.Where.Add(new QueryParam(process.Collumns[DocReceived.FieldsName.DateReceived], pEmissionDateStart, pEmissionDateEnd));
            }

            // Zero means no serial filter.
            if (pDocSerial != 00)
            {
                query.Where.Add(new QueryParam(process.Collumns[DocReceived.FieldsName.Serial], pDocSerial));
            }

            if (temChaveNfe)
            {
                query.Where.Add(new QueryParam(process.Collumns[DocReceived.FieldsName.KeyNfe], keyNfe));
            }

            if (pStatus != DocReceivedStatusEnum.None)
            {
                query.Where.Add(new QueryParam(process.Collumns[DocReceived.FieldsName.StatusId], pStatus.To<int>()));
            }

            if (pTipoEnum == DocReceivedTipoEnum.Entrada)
            {
                // IsOutput is compared as 1/0 on HANA and as a bool on SQL Server; see
                // ObterValorBooleanoSql.
                query.Where.Add(new QueryParam(process.Collumns[DocReceived.FieldsName.IsOutput], ObterValorBooleanoSql(false)));
            }

            if (pTipoEnum == DocReceivedTipoEnum.Saida)
            {
                query.Where.Add(new QueryParam(process.Collumns[DocReceived.FieldsName.IsOutput], ObterValorBooleanoSql(true)));
            }

            if (!string.IsNullOrEmpty(modelo))
            {
                query.Where.Add(new QueryParam(process.Collumns[DocReceived.FieldsName.Modelo], modelo));
            }

            AplicarFiltroInventApps(query, process, filtroInventApps);

            // This condition is added on top of the modelo filter, so modelo "99" together with
            // considerarModelo99 = false returns nothing.
            if (!considerarModelo99)
            {
                query.Where.Add(new QueryParam(process.Collumns[DocReceived.FieldsName.Modelo], eCondition.Different, "99"));
            }
        }

        private static object ObterValorBooleanoSql(bool valor)
        {
            return Connection.Instance.IsHana ? (valor ? 1 : 0) : valor;
        }

        private static void AplicarFiltroInventApps(TableQuery query, DocReceived process, StatusUploadDfeCloudEnum filtroInventApps)
        {
            var statusUploadDfeCloudColumn = process.Collumns[DocReceived.FieldsName.StatusUploadDfeCloud];

            switch (filtroInventApps)
            {
                case StatusUploadDfeCloudEnum.Enviado:
                    query.Where.Add(new QueryParam(statusUploadDfeCloudColumn, 1));
                    break;
                case StatusUploadDfeCloudEnum.Erro:
                    query.Where.Add(new QueryParam(statusUploadDfeCloudColumn, 2));
                    break;
                case StatusUploadDfeCloudEnum.Pendente:
                    var statusEnviadoOuErro = new[] { 1, 2 };

                    // The two conditions are joined by OR inside their own group, and the group is
                    // AND-ed with the rest, giving (status IS NULL OR status NOT IN (1, 2)) AND
                    // the other filters.
                    var whereStatusPendente = new WhereCollection
                    {
                        new QueryParam(statusUploadDfeCloudColumn, eCondition.IsNull)
                        {
                            Relationship = eRelationship.OR
                        },
                        new QueryParam(statusUploadDfeCloudColumn, eCondition.NotIN, statusEnviadoOuErro)
                        {
                            Relationship = eRelationship.OR
                        }
                    };
                    whereStatusPendente.Relation = eRelationship.AND;
                    query.Wheres.Add(whereStatusPendente);
                    break;
            }
        }

        /// <summary>
        /// Numbers each document's joined event rows, newest T2.DateAdd first, so RowNum = 1 is the
        /// latest matching event. Documents without an event also get RowNum 1 because their single
        /// joined row is numbered too.
        /// </summary>
        private static TableAdapterField ObterColunaFiltroDataHistEvento()
        {
            return new TableAdapterField
            {
                Value = TaxOne.DI.Helpers.ConvertExtension.ConvertSql(@$"ROW_NUMBER() OVER(PARTITION BY T0.[{DocReceived.FieldsName.Id}] ORDER BY T2.[{DocReceivedEventHist.FieldsName.DateAdd}] DESC)"),
                FieldType = eFieldType.SQL,
                Name = "RowNum",
                Description = "RowNum"
            };
        }

        /// <summary>
        /// Adds the UsuarioInclusaoManualHist column when SQL did not supply it and fills it from
        /// the history table with one query for all row ids. Rows with no qualifying history entry
        /// stay null.
        /// </summary>
        private static void PreencherUsuarioInclusaoManual(DataTable dataTable)
        {
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                return;
            }

            if (dataTable.Columns.Contains(ColunaUsuarioInclusaoManualHist))
            {
                return;
            }

            var idDocRecebido = DocReceived.FieldsName.Id;
            if (!dataTable.Columns.Contains(idDocRecebido))
            {
                return;
            }

            var ids = dataTable.AsEnumerable()
                .Where(row => !row.IsNull(idDocRecebido))
                .Select(row => Convert.ToInt32(row[idDocRecebido]))
                .Distinct()
                .ToList();

            // The column is created even when no id is found, so later steps can rely on its
            // existence; it is placed right after UsuarioLancamentoSap, matching the order
            // GetCollumns uses for the SQL version.
            var coluna = dataTable.Columns.Add(ColunaUsuarioInclusaoManualHist, typeof(string));
            var colunaUsuarioLancament = DocReceived.FieldsName.UsuarioLancamentoSap;
            if (dataTable.Columns.Contains(colunaUsuarioLancament))
            {
                coluna.SetOrdinal(dataTable.Columns[colunaUsuarioLancament].Ordinal + 1);
            }

            if (!ids.Any())
            {
                return;
            }

            var usuariosPorDocumento = ObterUsuariosDeInclusaoManual(ids);
            foreach (DataRow row in dataTable.Rows)
            {
                if (!row.IsNull(idDocRecebido) && usuariosPorDocumento.TryGetValue(Convert.ToInt32(row[idDocRecebido]), out var usuario))
                {
                    row[ColunaUsuarioInclusaoManualHist] = usuario;
                }
            }
        }

        /// <summary>
        /// Maps each DocReceivedId to the user of its earliest history entry, ordered by DateAdd
        /// and then Id, skipping users that match the service pattern. A null DateAdd sorts first
        /// as DateTime.MinValue.
        /// </summary>
        private static Dictionary<int, string> ObterUsuariosDeInclusaoManual(List<int> ids)
        {
            DocReceivedHist hist = DBInvOne.CreateObject<DocReceivedHist>();
            TableQuery query = new TableQuery(hist, false, "T0");
            query.Fields.Add(hist.Collumns[DocReceivedHist.FieldsName.DocReceivedId]);
            query.Fields.Add(hist.Collumns[DocReceivedHist.FieldsName.Id]);
            query.Fields.Add(hist.Collumns[DocReceivedHist.FieldsName.DateAdd]);
            query.Fields.Add(hist.Collumns[DocReceivedHist.FieldsName.UserName]);

            if (ids.Count <= MaximoDeIdsPorConsulta)
            {
                query.Where.Add(new QueryParam(hist.Collumns[DocReceivedHist.FieldsName.DocReceivedId],
                    eCondition.IN,
                    ids.ToArray()));
            }
            else
            {
                // Intervalo que engloba o lote da tela (otimizacao que mantem a query unica);
                // o filtro por ID entre os retornados e aplicado na montagem do dicionario.
                query.Where.Add(new QueryParam(hist.Collumns[DocReceivedHist.FieldsName.DocReceivedId],
                    ids.Min(),
                    ids.Max()));
            }
            query.Where.Add(new QueryParam(hist.Collumns[DocReceivedHist.FieldsName.UserName],
                eCondition.NotLike,
                PadraoUsuarioServico));

            var sqlStatement = SqlDialectFactory.Generator.GetSelectStatment(query);
            var resultado = Connection.Instance.SqlServerQuery(sqlStatement.Item1, sqlStatement.Item2);

            var idsDaTela = new HashSet<int>(ids);
            return resultado.AsEnumerable()
                .Where(row => !row.IsNull(DocReceivedHist.FieldsName.DocReceivedId))
                .Select(row => new
                {
                    DocReceivedId = Convert.ToInt32(row[DocReceivedHist.FieldsName.DocReceivedId]),
                    Id = Convert.ToInt64(row[DocReceivedHist.FieldsName.Id]),
                    DateAdd = row.IsNull(DocReceivedHist.FieldsName.DateAdd) ? DateTime.MinValue : Convert.ToDateTime(row[DocReceivedHist.FieldsName.DateAdd]),
                    UserName = row.IsNull(DocReceivedHist.FieldsName.UserName) ? string.Empty : Convert.ToString(row[DocReceivedHist.FieldsName.UserName])
                })
                .Where(linha => idsDaTela.Contains(linha.DocReceivedId))
                .GroupBy(linha => linha.DocReceivedId)
                .ToDictionary(
                    grupo => grupo.Key,
                    grupo => grupo.OrderBy(linha => linha.DateAdd).ThenBy(linha => linha.Id).First().UserName);
        }

        /// <summary>
        /// Correlated subquery that returns the inserting user per T0 row, skipping users that
        /// match the service pattern. SQL Server takes the earliest by DateAdd and then Id, while
        /// HANA takes the lowest Id, so the two can differ when Id order and DateAdd order
        /// disagree.
        /// </summary>
        private static TableAdapterField ObterColunaUsuarioInclusaoManualDoHistorico()
        {
            var histTable = DBInvOne.CreateObject<DocReceivedHist>().FullTableName();
            var sql = Connection.Instance.IsHana
                ? $"(SELECT H.\"UserName\" FROM {histTable} H WHERE H.\"DocReceivedId\" = T0.\"Id\" AND H.\"UserName\" NOT LIKE 'Servi_o %' AND H.\"Id\" = (SELECT MIN(H2.\"Id\") FROM {histTable} H2 WHERE H2.\"DocReceivedId\" = T0.\"Id\" AND H2.\"UserName\" NOT LIKE 'Servi_o %'))"
                : $"(SELECT TOP 1 H.[UserName] FROM {histTable} H WHERE H.[DocReceivedId] = T0.[Id] AND H.[UserName] NOT LIKE 'Servi_o %' ORDER BY H.[DateAdd] ASC, H.[Id] ASC)";

            return new TableAdapterField
            {
                Value = TaxOne.DI.Helpers.ConvertExtension.ConvertSql(sql),
                FieldType = eFieldType.SQL,
                Name = ColunaUsuarioInclusaoManualHist,
                Description = DocReceivedHist.FieldsDescription.UserName,
                DbType = DbType.String
            };
        }

        /// <summary>
        /// Exposes StatusUploadDfeCloud as 1 or 2 when it holds one of those values and as 0
        /// otherwise, including NULL. It keeps the original column name so the grid reads it as
        /// that field.
        /// </summary>
        private static TableAdapterField ObterColunaStatusUploadDfeCloudNormalizado()
        {
            const int statusEnviado = 1;
            const int statusErro = 2;
            const int statusPadrao = 0;
            var colunaStatus = DocReceived.FieldsName.StatusUploadDfeCloud;

            return new TableAdapterField
            {
                Value = TaxOne.DI.Helpers.ConvertExtension.ConvertSql(
                    $"CASE WHEN T0.[{colunaStatus}] IN ({statusEnviado}, {statusErro}) THEN T0.[{colunaStatus}] ELSE {statusPadrao} END"),
                FieldType = eFieldType.SQL,
                Name = colunaStatus,
                Description = DocReceived.FieldsDescription.StatusUploadDfeCloud,
                DbType = DbType.Int32
            };
        }

        /// <summary>
        /// Returns at most the 10 newest history rows of one received document, ordered by DateAdd
        /// descending.
        /// </summary>
        public DataTable GetDocHist(int docReceivedId)
        {
            DocReceivedHist hist = DBInvOne.CreateObject<DocReceivedHist>();
            TableQuery query = new TableQuery(hist, false);

            query.Where.Add(new QueryParam(hist.Collumns[DocReceivedHist.FieldsName.DocReceivedId], docReceivedId));
            query.Top = 10;
            query.OrderBy.Add(new OrderBy(new QueryParam(hist.Collumns[DocReceivedHist.FieldsName.DateAdd]), eOrder.DESC));
            return hist.GetData(query);
        }

        /// <summary>
        /// Same shape as GetDocHist, but over the event history table.
        /// </summary>
        public DataTable GetDocEventHist(int docReceivedId)
        {
            DocReceivedEventHist hist = DBInvOne.CreateObject<DocReceivedEventHist>();
            TableQuery query = new TableQuery(hist, false);

            query.Where.Add(new QueryParam(hist.Collumns[DocReceivedEventHist.FieldsName.DocReceivedId], docReceivedId));
            query.Top = 10;
            query.OrderBy.Add(new OrderBy(new QueryParam(hist.Collumns[DocReceivedEventHist.FieldsName.DateAdd]), eOrder.DESC));
            return hist.GetData(query);
        }

        /// <summary>
        /// Returns one event with a return XML and StatusId 8, or null when none exists. No
        /// ordering is set, so when several match the database decides which comes first.
        /// </summary>
        public DocReceivedEventHist GetDocEventHistXmlRet(int docReceivedId)
        {
            DocReceivedEventHist hist = DBInvOne.CreateObject<DocReceivedEventHist>();
            TableQuery query = new TableQuery(hist, false);

            query.Where.Add(new QueryParam(hist.Collumns[DocReceivedEventHist.FieldsName.DocReceivedId], docReceivedId));
            query.Where.Add(new QueryParam(hist.Collumns[DocReceivedEventHist.FieldsName.XmlFileRet], eCondition.IsNotNull));
            query.Where.Add(new QueryParam(hist.Collumns[DocReceivedEventHist.FieldsName.StatusId], eCondition.Equal, 8));
            query.Top = 10;
            return hist.FillCollection<DocReceivedEventHist>(query).FirstOrDefault();
        }

        public TableAdapterFieldCollection GetCollumns(string pCompanyDb)
        {
            // Defaults to including the inserting-user subquery column.
            return GetCollumns(pCompanyDb, true);
        }

        /// <summary>
        /// Defines the SELECT list, and with it the column order of the resulting DataTable, for T0
        /// = DocReceived and T1 = business partner. The manifest flag columns reference T2, so any
        /// query using this list must join the event history as T2.
        /// </summary>
        public TableAdapterFieldCollection GetCollumns(string pCompanyDb, bool incluirUsuarioInclusaoManual)
        {
            TableQuery process = new TableQuery(new DocReceived(), true, "T0");
            TableQuery cardCode = new TableQuery(new BusinessPartner(), true, "T1");

            TableAdapterFieldCollection columns = new TableAdapterFieldCollection();
            columns.Add(ObterColunaStatusUploadDfeCloudNormalizado());
            columns.Add(process.Fields[DocReceived.FieldsName.Id]);
            columns.Add(process.Fields[DocReceived.FieldsName.KeyNfe]);
            columns.Add(process.Fields[DocReceived.FieldsName.IeDest]); // si ou si deve ir
            columns.Add(process.Fields[DocReceived.FieldsName.CompanyId]);
            columns.Add(process.Fields[DocReceived.FieldsName.Modelo]);
            columns.Add(process.Fields[DocReceived.FieldsName.ImportSourceId]);
            columns.Add(process.Fields[DocReceived.FieldsName.DataDeVencimento]);
            columns.Add(process.Fields[DocReceived.FieldsName.SefazId]);
            columns.Add(process.Fields[DocReceived.FieldsName.DateAdd]);
            columns.Add(process.Fields[DocReceived.FieldsName.StatusId]);
            columns.Add(process.Fields[DocReceived.FieldsName.TipoRestricao]);
            columns.Add(process.Fields[DocReceived.FieldsName.StatusRestricao]);
            columns.Add(process.Fields[DocReceived.FieldsName.DocTypeId]);
            columns.Add(process.Fields[DocReceived.FieldsName.DocNum]);
            columns.Add(process.Fields[DocReceived.FieldsName.DocEntry]);
            columns.Add(process.Fields[DocReceived.FieldsName.IsDraft]);
            columns.Add(process.Fields[DocReceived.FieldsName.Serial]);
            columns.Add(process.Fields[DocReceived.FieldsName.Serie]);
            columns.Add(process.Fields[DocReceived.FieldsName.DateReceived]);
            columns.Add(process.Fields[DocReceived.FieldsName.DataDeLancamentoSap]);
            columns.Add(process.Fields[DocReceived.FieldsName.UsuarioLancamentoSap]);
            // Placed right after UsuarioLancamentoSap, the same position
            // PreencherUsuarioInclusaoManual gives the column when it adds it in memory.
            if (incluirUsuarioInclusaoManual)
            {
                columns.Add(ObterColunaUsuarioInclusaoManualDoHistorico());
            }
            columns.Add(process.Fields[DocReceived.FieldsName.TaxId]);
            columns.Add(process.Fields[DocReceived.FieldsName.CardCode]);
            columns.Add(process.Fields[DocReceived.FieldsName.CardName]);
            columns.Add(process.Fields[DocReceived.FieldsName.ParceiroXml]);
            columns.Add(process.Fields[DocReceived.FieldsName.IeParceiroXml]);
            columns.Add(process.Fields[DocReceived.FieldsName.NomeParceiroXml]);
            columns.Add(process.Fields[DocReceived.FieldsName.EndEntidadeXml]);
            columns.Add(process.Fields[DocReceived.FieldsName.NomeTomadorCte]);
            columns.Add(process.Fields[DocReceived.FieldsName.EnderecoTomadorCte]);
            columns.Add(process.Fields[DocReceived.FieldsName.ValorCargaAverbacaoCte]);
            columns.Add(process.Fields[DocReceived.FieldsName.UFEmitente]);
            columns.Add(process.Fields[DocReceived.FieldsName.NatOp]);
            columns.Add(process.Fields[DocReceived.FieldsName.DocTotal]);
            columns.Add(process.Fields[DocReceived.FieldsName.Comments]);
            columns.Add(process.Fields[DocReceived.FieldsName.ProtocolNumber]);
            columns.Add(process.Fields[DocReceived.FieldsName.EnvironmentId]);
            columns.Add(process.Fields[DocReceived.FieldsName.DocReferencedId]);
            columns.Add(process.Fields[DocReceived.FieldsName.DocDateReceived]);
            columns.Add(process.Fields[DocReceived.FieldsName.CodigoLayout]);
            columns.Add(process.Fields[DocReceived.FieldsName.IncludeDocument]);
            columns.Add(process.Fields[DocReceived.FieldsName.CodigoNsu]);
            columns.Add(process.Fields[DocReceived.FieldsName.XmlTypeId]);
            columns.Add(process.Fields[DocReceived.FieldsName.IsOutput]);
            columns.Add(process.Fields[DocReceived.FieldsName.IntegracaoId]);
            columns.Add(process.Fields[DocReceived.FieldsName.StatusIntegracaoId]);
            columns.Add(process.Fields[DocReceived.FieldsName.OcorrenciaId]);

            columns.Add(process.Fields[DocReceived.FieldsName.Cfop]);
            columns.Add(process.Fields[DocReceived.FieldsName.ModalidadeFrete]);
            columns.Add(process.Fields[DocReceived.FieldsName.ValorFrete]);
            columns.Add(process.Fields[DocReceived.FieldsName.Transportadora]);
            columns.Add(process.Fields[DocReceived.FieldsName.CnpjCpfTransportadora]);
            // Vinculo com documento do SAP
            columns.Add(process.Fields[DocReceived.FieldsName.DocBaseEntry]);

            AdicionarColunasManifesto(columns);

            // The partner profile column reads a user field on T1; it is selected only when
            // VerificarExisteTabela finds that field in the company database, because otherwise
            // the SQL would reference a missing column.
            if (VerificarExisteTabela(pCompanyDb))
            {
                TableAdapterField perfilPN = new()
                {
                    Value = TaxOne.DI.Helpers.ConvertExtension.ConvertSql("(T1.[U_TX_PerfilPN])"),
                    FieldType = eFieldType.SQL,
                    Name = DocReceived.FieldsName.PerfilParceiro,
                    Description = "Perfil Parceiro"
                };
                columns.Add(perfilPN);
            }

            return columns;
        }

        /// <summary>
        /// Adds six boolean columns, each true when the joined event T2.StatusId equals its value.
        /// After the RowNum = 1 filter in GetDocs, at most one of them is true per row: the one for
        /// the latest event. HANA uses TRUE/FALSE literals, and SQL Server casts 1/0 to BIT.
        /// </summary>
        private void AdicionarColunasManifesto(TableAdapterFieldCollection fields)
        {
            TableAdapterField cienciaManifesto = new TableAdapterField
            {
                Value = Connection.Instance.IsHana
                    ? TaxOne.DI.Helpers.ConvertExtension.ConvertSql("CASE WHEN T2.[StatusId] = 9 THEN TRUE ELSE FALSE END")
                    : TaxOne.DI.Helpers.ConvertExtension.ConvertSql("CAST(CASE WHEN T2.[StatusId] = 9 THEN 1 ELSE 0 END AS BIT)"),
                FieldType = eFieldType.SQL,
                Name = "CienciaOperacao",
                Description = "Ciência da Operação",
                DbType = DbType.Boolean,
                DefaultValue = false
            };
            TableAdapterField confirmacaoManifesto = new TableAdapterField
            {
                Value = Connection.Instance.IsHana
                    ? TaxOne.DI.Helpers.ConvertExtension.ConvertSql("CASE WHEN T2.[StatusId] = 13 THEN TRUE ELSE FALSE END")
                    : TaxOne.DI.Helpers.ConvertExtension.ConvertSql("CAST(CASE WHEN T2.[StatusId] = 13 THEN 1 ELSE 0 END AS BIT)"),
                FieldType = eFieldType.SQL,
                Name = "ConfirmacaoOperacao",
                Description = "Confirmação da Operação",
                DbType = DbType.Boolean,
                DefaultValue = false
            };
            TableAdapterField desconhecimentoOperacao = new TableAdapterField
            {
                Value = Connection.Instance.IsHana
                    ? TaxOne.DI.Helpers.ConvertExtension.ConvertSql("CASE WHEN T2.[StatusId] = 15 THEN TRUE ELSE FALSE END")
                    : TaxOne.DI.Helpers.ConvertExtension.ConvertSql("CAST(CASE WHEN T2.[StatusId] = 15 THEN 1 ELSE 0 END AS BIT)"),
                FieldType = eFieldType.SQL,
                Name = "DesconhecimentoOperacao",
                Description = "Desconhecimento Operação",
                DbType = DbType.Boolean,
                DefaultValue = false
            };
            TableAdapterField operacaoNaoRealizada = new TableAdapterField
            {
                Value = Connection.Instance.IsHana
                    ? TaxOne.DI.Helpers.ConvertExtension.ConvertSql("CASE WHEN T2.[StatusId] = 17 THEN TRUE ELSE FALSE END")
                    : TaxOne.DI.Helpers.ConvertExtension.ConvertSql("CAST(CASE WHEN T2.[StatusId] = 17 THEN 1 ELSE 0 END AS BIT)"),
                FieldType = eFieldType.SQL,
                Name = "OperacaoNaoRealizada",
                Description = "Operação Não Realizada",
                DbType = DbType.Boolean,
                DefaultValue = false
            };
            TableAdapterField desacordoCte = new TableAdapterField
            {
                Value = Connection.Instance.IsHana
                    ? TaxOne.DI.Helpers.ConvertExtension.ConvertSql("CASE WHEN T2.[StatusId] = 20 THEN TRUE ELSE FAlSE END")
                    : TaxOne.DI.Helpers.ConvertExtension.ConvertSql("CAST(CASE WHEN T2.[StatusId] = 20 THEN 1 ELSE 0 END  AS BIT)"),
                FieldType = eFieldType.SQL,
                Name = "DesacordoCte",
                Description = "Desacordo CT-e",
                DbType = DbType.Boolean,
                DefaultValue = false
            };
            TableAdapterField rejeitacaoTomador = new TableAdapterField
            {
                Value = Connection.Instance.IsHana
                    ? TaxOne.DI.Helpers.ConvertExtension.ConvertSql("CASE WHEN T2.[StatusId] = 25 THEN TRUE ELSE FAlSE END")
                    : TaxOne.DI.Helpers.ConvertExtension.ConvertSql("CAST(CASE WHEN T2.[StatusId] = 25 THEN 1 ELSE 0 END  AS BIT)"),
                FieldType = eFieldType.SQL,
                Name = "RejeitcaoTomador",
                Description = "Rejeição do Tomador",
                DbType = DbType.Boolean,
                DefaultValue = false
            };

            fields.Add(cienciaManifesto);
            fields.Add(confirmacaoManifesto);
            fields.Add(desconhecimentoOperacao);
            fields.Add(operacaoNaoRealizada);
            fields.Add(desacordoCte);
            fields.Add(rejeitacaoTomador);
        }

        /// <summary>
        /// Column list for referenced documents; NumeroNfeRef is declared as a SQL string field
        /// with a name, description and type only.
        /// </summary>
        public TableAdapterFieldCollection GetCollumnsReferenced()
        {
            TableQuery process = new TableQuery(new DocReferenced(), true, "T0");

            TableAdapterFieldCollection columns = new TableAdapterFieldCollection();
            columns.Add(process.Fields[DocReferenced.FieldsName.CompanyId]);
            columns.Add(process.Fields[DocReferenced.FieldsName.KeyNfeRef]);
            TableAdapterField nfeRef = new TableAdapterField { Name = DocReferenced.FieldsName.NumeroNfeRef, Description = DocReferenced.FieldsDescription.NumeroNfeRef, FieldType = eFieldType.SQL, DbType = DbType.String };
            columns.Add(nfeRef);
            return columns;
        }

        public TableAdapterFieldCollection GetCollumnsFret()
        {
            TableQuery process = new TableQuery(new DocFretExpenses(), true, "T0");

            TableAdapterFieldCollection columns = new TableAdapterFieldCollection();
            columns.Add(process.Fields[DocFretExpenses.FieldsName.CompanyId]);
            columns.Add(process.Fields[DocFretExpenses.FieldsName.Description]);
            columns.Add(process.Fields[DocFretExpenses.FieldsName.Value]);
            return columns;
        }

        /// <summary>
        /// Loads one received document by Id with the same column list as the grid and the same
        /// LEFT join to business partners; the DateAdd ordering only matters if several rows come
        /// back.
        /// </summary>
        public DataTable ObterPorId(long receivedId, string companyDb)
        {
            DocReceived process = DBInvOne.CreateObject<DocReceived>();
            TableQuery query = new TableQuery(process, false, "T0");

            BusinessPartner cardCode = new BusinessPartner(companyDb);


            query.Fields = GetCollumns(companyDb);
            query.Where.Add(new QueryParam(process.Collumns[DocReceived.FieldsName.Id], receivedId));


            query.Joins.Add(new Join(new TableQuery(cardCode, false, "T1"), new WhereCollection
            {
                new QueryParam(cardCode.Collumns[BusinessPartner.FieldsName.CardCode]){
                    Value1Column = new QueryParam(process.Collumns[Nampula.DI.B1.Documents.Document.FieldsName.CardCode])
                }
            }));

            query.Joins.Last().RelationShip = eJoinRelationShip.LEFT;

            query.OrderBy.Add(new OrderBy(new QueryParam(process.Collumns[DocReceived.FieldsName.DateAdd]), eOrder.DESC));
            return process.GetData(query);
        }

        /// <summary>
        /// Same as ObterPorId, but selects every document linked to the given ServicoTomadoId,
        /// newest first.
        /// </summary>
        public DataTable ObterPorIntegracao(long integracaoId, string companyDb)
        {
            DocReceived process = DBInvOne.CreateObject<DocReceived>();
            TableQuery query = new TableQuery(process, false, "T0");

            BusinessPartner cardCode = new BusinessPartner(companyDb);

            query.Fields = GetCollumns(companyDb);
            query.Where.Add(new QueryParam(process.Collumns[DocReceived.FieldsName.ServicoTomadoId], integracaoId));

            query.Joins.Add(new Join(new TableQuery(cardCode, false, "T1"), new WhereCollection
            {
                new QueryParam(cardCode.Collumns[BusinessPartner.FieldsName.CardCode]){
                    Value1Column = new QueryParam(process.Collumns[Nampula.DI.B1.Documents.Document.FieldsName.CardCode])
                }
            }));

            query.Joins.Last().RelationShip = eJoinRelationShip.LEFT;

            query.OrderBy.Add(new OrderBy(new QueryParam(process.Collumns[DocReceived.FieldsName.DateAdd]), eOrder.DESC));
            return process.GetData(query);
        }

        /// <summary>
        /// Reads EntityId and CompanyDb for each receipt setting joined to its entity; entidadeId
        /// &lt;= 0 returns every setting.
        /// </summary>
        private List<ConfiguracaoDeRecebimento> ObterConfiguracoes(int entidadeId)
        {
            ReceiptSetting settings = DBInvOne.CreateObject<ReceiptSetting>();
            Entidade processCompany = DBTaxOne.CreateObject<Entidade>();

            settings.WithoutNotLock = true;

            TableQuery query = new TableQuery(settings, false, "T0");
            query.Fields = GetCollumns1();
            query.Joins.Add(new Join(new TableQuery(processCompany, false, "T1"), new WhereCollection
            {
                new QueryParam(processCompany.Collumns[Entidade.FieldsName.ID]){
                    Value1Column = new QueryParam(settings.Collumns[ReceiptSetting.FieldsName.EntityId])
                }
            }));


            if (entidadeId > 0)
            {
                query.Where.Add(new QueryParam(settings.Collumns[ReceiptSetting.FieldsName.EntityId], entidadeId));
            }

            var sqlStatement = SqlDialectFactory.Generator.GetSelectStatment(query);
            var dataTable = Connection.Instance.SqlServerQuery(sqlStatement.Item1, sqlStatement.Item2);
            // The names "EntityId" and "CompanyDb" must match the fields declared in GetCollumns1,
            // and Field<int> requires EntityId to be non-null.
            var lisLisDeRecebimento = dataTable.AsEnumerable().Select(item => new ConfiguracaoDeRecebimento
            {
                EntidadeId = item.Field<int>("EntityId"),
                CompanyDb = item.Field<string>("CompanyDb")
            }).ToList();

            return lisLisDeRecebimento;
        }

        /// <summary>
        /// Only the two columns ObterConfiguracoes reads are selected: the entity id from the
        /// settings and the company database from the entity.
        /// </summary>
        private static TableAdapterFieldCollection GetCollumns1()
        {
            TableQuery settings = new TableQuery(DBInvOne.CreateObject<ReceiptSetting>(), true, "T0");
            TableQuery empresas = new TableQuery(DBTaxOne.CreateObject<Entidade>(), true, "T1");

            TableAdapterFieldCollection fields = new TableAdapterFieldCollection();
            fields.Add(settings.Fields[ReceiptSetting.FieldsName.EntityId]);
            fields.Add(empresas.Fields[Entidade.FieldsName.CompanyDb]);
            return fields;
        }

        /// <summary>
        /// Checks whether the TX_PerfilPN user field exists on the business partner table of the
        /// given company database; GetCollumns relies on it before selecting the profile column.
        /// </summary>
        private bool VerificarExisteTabela(string pCompanyDb)
        {
            TaxStore taxStore = new TaxStore();
            var tableName = BusinessPartner.Definition.TableName;
            var userFieldName = "TX_PerfilPN";
            return taxStore.ExisteTabelaUser(pCompanyDb, tableName, userFieldName);
        }
    }
}
