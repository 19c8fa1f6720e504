/*
 * Reads and reserves Process rows so that worker services can transmit them, and builds one SQL
 * text for SQL Server and another for HANA, chosen by Connection.Instance.IsHana. A single-batch
 * reservation reads the row under an update lock and then runs a guarded UPDATE that sets
 * StatusDeTransmissaoId to EmTransmissao and UltimaAlocacao to the server time. A reservation
 * older than five minutes counts as abandoned and can be taken over. Batch reservation runs one
 * script that marks up to 15 rows and returns their BatchIds, and then loads full Process objects
 * for those ids. Every raw command runs on the connection of TransManager.GetTrans("default"). The
 * class also builds the lists for returns and file regeneration, and the XML for attachment lines.
 */
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using TaxOne.Tipos.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using System.Transactions;
using TaxOne.DI.Helpers;
using TaxOne.Tipos;

namespace InvoiceOne.DI.ApiRest
{
    public class ServicoAuxiliarDoProcesso
    {
        /// <summary>
        /// Field initializers run before any constructor body, so the logger passed to the second
        /// constructor replaces this default.
        /// </summary>
        private readonly ILog _log = LogFactory.GetLog<ServicoAuxiliarDoProcesso>();
        /// <summary>
        /// Only ReservarDocumentoParaEnvio uses this service, to write the history entry for a
        /// successful reservation.
        /// </summary>
        private readonly ProcessService _processService = new ProcessService();

        public ServicoAuxiliarDoProcesso()
        {
        }

        public ServicoAuxiliarDoProcesso(ILog log)
        {
            _log = log;
        }

        /// <summary>
        /// Statuses that DocumentoComStatusDeRetorno treats as already sent for return; the check
        /// is plain array membership.
        /// </summary>
        private ProcessStatusEnum[] StatusDeRetorno = {
            ProcessStatusEnum.AwaintingReturn, ProcessStatusEnum.Authorized
        };

        /// <summary>
        /// Loads the row for process.BatchId under an update lock. If nothing is found or the query
        /// fails, it returns a placeholder with StatusIdEnum None, an empty KeyNfe and BatchId 0,
        /// so callers test BatchId or status instead of null.
        /// </summary>
        public Process ObterDocumentoDeEnvio(Process process)
        {
            var processDataObject = DBInvOne.CreateObject<Process>();

            // The HANA text passes through ConvertExtension.ConvertSql and ends with FOR UPDATE.
            // SQL Server uses the updlock hint. Either way the row stays locked until the
            // surrounding transaction ends.
            var query = Connection.Instance.IsHana ? 
                ConvertExtension.ConvertSql($@"Select  
                [StatusId],  
                [BatchId],  
                [KeyNfe], 
                [cDV], 
                [cMDFe], 
                [TipoDeEmissaoId], 
                [xJust], 
                [dhCont] 
                From [{processDataObject.DBName}]..[Process] 
                WHERE [BatchId] = {process.BatchId}
                FOR UPDATE;") 
                : 
                $@"Select 
                [StatusId], 
                [BatchId],  
                [KeyNfe], 
                [cDV], 
                [cMDFe], 
                [TipoDeEmissaoId], 
                [xJust], 
                [dhCont]  
                From [{processDataObject.DBName}]..[Process] WITH (updlock)
                WHERE [BatchId] = {process.BatchId}";

            // The table starts empty, so an exception only gets logged (at info level) and the
            // method then falls into the placeholder branch below instead of throwing.
            DataTable sqlResult = new DataTable();
            try
            {
                sqlResult = Connection.Instance.SqlServerQuery(query);
            }
            catch (Exception e)
            {
                _log.InfoFormat("Erro: " + e.Message + " :: Query: " + query);
            }

            if (sqlResult.Rows.Count <= 0)
            {
                return new Process()
                {
                    StatusIdEnum = ProcessStatusEnum.None,
                    KeyNfe = string.Empty,
                    BatchId = 0
                };
            }


            // Only the first row is used. Null columns become empty strings, 0 or
            // DateTime.MinValue, so a missing dhCont reads as MinValue rather than failing the
            // Field<DateTime> cast.
            Process result = sqlResult.AsEnumerable()
                .Select(item => new Process()
                {
                    KeyNfe = item.IsNull("KeyNfe") ? string.Empty : item.Field<string>("KeyNfe"),
                    BatchId = item.IsNull("BatchId") ? 0 : item.Field<long>("BatchId"),
                    StatusId = item.IsNull("StatusId") ? 0 : item.Field<int>("StatusId"),
                    cDV = item.IsNull("cDV") ? string.Empty : item.Field<string>("cDV"),
                    cMDFe = item.IsNull("cMDFe") ? string.Empty : item.Field<string>("cMDFe"),
                    TipoDeEmissaoId = item.IsNull("TipoDeEmissaoId") ? 0 : item.Field<int>("TipoDeEmissaoId"),
                    xJust = item.IsNull("xJust") ? string.Empty : item.Field<string>("xJust"),
                    dhCont = item.IsNull("dhCont") ? DateTime.MinValue : item.Field<DateTime>("dhCont")
                }).ToList().FirstOrDefault();

            // This is reached only if the projection yields nothing, which the row-count check
            // already covers. It builds the same placeholder.
            if (result == null)
            {
                result = new Process();
                result.StatusIdEnum = ProcessStatusEnum.None;
                result.KeyNfe = string.Empty;
                result.BatchId = 0;
            }

            return result;
        }

        /// <summary>
        /// Reads only StatusId, under an update lock, and reports whether it is one of
        /// StatusDeRetorno. For example, a stored Authorized gives true and None gives false.
        /// </summary>
        public bool DocumentoComStatusDeRetorno(Process process)
        {
            ProcessStatusEnum statusId = ProcessStatusEnum.None;
            var processDataObject = DBInvOne.CreateObject<Process>();
            var query = Connection.Instance.IsHana ? ConvertExtension.ConvertSql(
                $@"Select 
                [StatusId] 
                From [{processDataObject.DBName}]..[Process] 
                WHERE [BatchId] = {process.BatchId}
                FOR UPDATE;")
                : $@"Select 
                [StatusId] 
                From [{processDataObject.DBName}]..[Process] WITH (updlock)
                WHERE [BatchId] = {process.BatchId}";

            // The scalar int is cast straight to the enum, so the column values must match
            // ProcessStatusEnum values.
            statusId = (ProcessStatusEnum)Connection.Instance.SqlExecuteScalar<int>(query);

            return StatusDeRetorno.Contains(statusId);
        }

        /// <summary>
        /// Reserves one batch in three steps: a locked read, a conditional UPDATE, and a history
        /// entry. It returns null when the row does not exist or the UPDATE touches no row. Any
        /// exception is logged and rethrown with the SELECT text attached.
        /// </summary>
        public Process ReservarDocumentoParaEnvio(long batchId)
        {
            var companyDb = DBInvOne.CreateObject<Process>().DBName;

            var consultaSql = ConsultaAlocacaoQuery(batchId, companyDb);

            try
            {
                var sqlTable = SqlServerQuery(consultaSql);
                var process = ConverterParaProcess(sqlTable);

                if (process == null) return null;

                // The database server's clock feeds both the staleness test and the stored
                // timestamp, so every service compares times against one clock.
                var horaServidor = DataBaseAdapter.GetServerDate();
                var updateSql = MontarUpdateDeReserva(process, horaServidor, companyDb);


                // Zero affected rows means the guarded UPDATE filtered the row out. For example,
                // the row already holds EmTransmissao with an allocation three minutes old, so
                // another reservation is still live.
                if (ExecuteNonQuery(updateSql) == 0) return null;

                _processService.AddHistoricByReserva(process.BatchId,
                    "Documento alocado para transmissão.",
                    ProcessStatusEnum.EmTransmissao);

                return process;
            }
            catch (Exception ex)
            {
                // The message carries the SELECT text, not the UPDATE text, even when the UPDATE
                // was the step that failed.
                var erro = $"Erro ao reservar documento: {ex.Message} :: Query: {consultaSql}";
                _log.ErrorFormat(erro);
                throw new Exception(erro);
            }
        }

        /// <summary>
        /// Picks one of two UPDATEs. If the row is already EmTransmissao with a known allocation
        /// more than five minutes old, it only refreshes UltimaAlocacao (a takeover). Otherwise it
        /// sets both columns, but only where the status is null or differs from EmTransmissao. For
        /// example, with an allocation at 10:00 and server time 10:06, six minutes is more than
        /// five, so the takeover branch runs.
        /// </summary>
        private string MontarUpdateDeReserva(Process process, DateTime horaServidor, string dbName)
        {
            // UltimaAlocacao equals MinValue when ConverterParaProcess read a null column, and
            // that case never counts as stale.
            if (process.StatusDeTransmissaoId == ProcessStatusEnum.EmTransmissao.To<int>()
                && process.UltimaAlocacao > DateTime.MinValue
                && (horaServidor - process.UltimaAlocacao).TotalMinutes > 5)
            {
                // Both branches write the time day first: TO_TIMESTAMP uses the DD/MM/YYYY
                // pattern, and CONVERT style 103 is day/month/year.
                var firstUpdate = Connection.Instance.IsHana ?
                    ConvertExtension.ConvertSql($@"
                        UPDATE [{dbName}]..[Process]
                        SET [UltimaAlocacao] = TO_TIMESTAMP('{horaServidor:dd/MM/yyyy HH:mm:ss}', 'DD/MM/YYYY HH24:MI:SS')
                        WHERE [BatchId] = {process.BatchId}
                        ")
                    : ConvertExtension.ConvertSql($@"
                        UPDATE [{dbName}]..[Process]
                        SET [UltimaAlocacao] = CONVERT(DATETIME, '{horaServidor:dd-MM-yyyy HH:mm:ss}', 103)
                        WHERE [BatchId] = {process.BatchId}
                    ");

                return firstUpdate;
            }

            // The extra WHERE clause makes the database recheck the status. If another service set
            // EmTransmissao after this row was read, nothing matches and the caller receives 0.
            var secondUpdate = Connection.Instance.IsHana ?
                ConvertExtension.ConvertSql($@"
                        UPDATE [{dbName}]..[Process]
                        SET [StatusDeTransmissaoId] = {ProcessStatusEnum.EmTransmissao.To<int>()},
                            [UltimaAlocacao] = TO_TIMESTAMP('{horaServidor:dd/MM/yyyy HH:mm:ss}', 'DD/MM/YYYY HH24:MI:SS')
                        WHERE [BatchId] = {process.BatchId}
                        AND ([StatusDeTransmissaoId] IS NULL OR [StatusDeTransmissaoId] <> {ProcessStatusEnum.EmTransmissao.To<int>()})
                        ")
                : ConvertExtension.ConvertSql($@"
                        UPDATE [{dbName}]..[Process]
                        SET [StatusDeTransmissaoId] = {ProcessStatusEnum.EmTransmissao.To<int>()},
                            [UltimaAlocacao] = CONVERT(DATETIME, '{horaServidor:dd-MM-yyyy HH:mm:ss}', 103)
                        WHERE [BatchId] = {process.BatchId}
                        AND ([StatusDeTransmissaoId] IS NULL OR [StatusDeTransmissaoId] <> {ProcessStatusEnum.EmTransmissao.To<int>()})
                    ");

            return secondUpdate;
        }

        /// <summary>
        /// Maps only the four columns that ConsultaAlocacaoQuery selects, turning nulls into 0 or
        /// MinValue. An empty table yields null, which the caller reads as nothing to reserve.
        /// </summary>
        private Process ConverterParaProcess(DataTable dataTable)
        {
            List<Process> lista = dataTable.AsEnumerable()
                   .Select(item => new Process()
                   {
                       StatusId = item.IsNull("StatusId") ? 0 : item.Field<int>("StatusId"),
                       BatchId = item.IsNull("BatchId") ? 0 : item.Field<long>("BatchId"),
                       StatusDeTransmissaoId = item.IsNull("StatusDeTransmissaoId") ? 0 : item.Field<int>("StatusDeTransmissaoId"),
                       UltimaAlocacao = item.IsNull("UltimaAlocacao") ? DateTime.MinValue : item.Field<DateTime>("UltimaAlocacao"),
                   }).ToList();

            var result = lista.FirstOrDefault();
            return result;
        }

        /// <summary>
        /// Builds the locked SELECT for the reservation check: the updlock hint on SQL Server, FOR
        /// UPDATE on HANA.
        /// </summary>
        private string ConsultaAlocacaoQuery(long batchId, string companyDb)
        {
            if (!Connection.Instance.IsHana)
            {
                return $@"Select 
                [StatusId], 
                [BatchId],  
                [StatusDeTransmissaoId], 
                [UltimaAlocacao] 
                From [{companyDb}]..[Process] WITH (updlock)
                WHERE [BatchId] = {batchId}";
            }

            return ConvertExtension.ConvertSql($@"Select  
                [StatusId],  
                [BatchId],  
                [StatusDeTransmissaoId], 
                [UltimaAlocacao] 
                From [{companyDb}]..[Process] 
                WHERE [BatchId] = {batchId} 
                FOR UPDATE;");
        }

        /// <summary>
        /// Runs a query on the "default" transaction's connection and loads the whole result into a
        /// DataTable. CommandTimeout 0 means the command never times out. A load failure does not
        /// propagate: its row errors are gathered and cleared, and the partly loaded table is still
        /// returned.
        /// </summary>
        public DataTable SqlServerQuery(string pCommand)
        {
            DataTable result = new DataTable();
            var dialect = Connection.Instance.SqlDialect;
            using (var trans = TransManager.GetTrans("default"))
            {
                var con = trans.Connection;

                dialect.ChangeDatabaseIfNeeded(con);

                using (IDbCommand command = con.CreateCommand())
                {
                    command.CommandText = pCommand;
                    command.CommandTimeout = 0;

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        var dataTable = new DataTable();
                        try
                        {
                            dataTable.BeginLoadData();
                            dataTable.Load(reader);
                            dataTable.EndLoadData();
                        }
                        catch (Exception)
                        {
                            List<IGrouping<string, string>> list = dataTable.GetErrors().Select(x => x.RowError).GroupBy(x => x).ToList();
                            var errors = string.Join(",\n", list);
                            foreach (var row in dataTable.AsEnumerable().Where(x => x.HasErrors).AsParallel())
                            {
                                row.ClearErrors();
                            }
                        }
                        // DataTable.Load can mark columns read-only from the reader's schema, so
                        // clearing the flag lets callers edit any value.
                        foreach (DataColumn column in dataTable.Columns)
                        {
                            column.ReadOnly = false;
                        }
                        // Marks the transaction complete before the using block disposes it.
                        trans.Complete();

                        result = dataTable;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs a statement with a 60-second timeout and returns the affected-row count, which
        /// ReservarDocumentoParaEnvio depends on. If ExecuteNonQuery throws, Complete is never
        /// reached.
        /// </summary>
        public int ExecuteNonQuery(string sql)
        {
            using (IDbCommand cmd = CriarComando(sql, 60))
            {
                var trans = TransManager.GetTrans("default");

                int ret = cmd.ExecuteNonQuery();

                trans.Complete();

                return ret;
            }
        }

        /// <summary>
        /// The command is bound to the "default" transaction's connection, and the caller owns and
        /// disposes it.
        /// </summary>
        private IDbCommand CriarComando(string sql, int timeout = 60)
        {
            var dialect = Connection.Instance.SqlDialect;

            var con = TransManager.GetTrans("default").Connection;

            dialect.ChangeDatabaseIfNeeded(con);

            var command = con.CreateCommand();
            command.CommandText = sql;
            command.CommandTimeout = timeout;
            return command;
        }

        /// <summary>
        /// Batch reservation. The dialect script marks rows and returns their BatchIds in one round
        /// trip, and the ids are then loaded as full Process objects. An empty list means nothing
        /// was eligible, and errors are logged and rethrown.
        /// </summary>
        public List<Process> ObterEReservarDocumentos(string nomeServico, int filaServico)
        {
            string sql = string.Empty;
            List<Process> lista = new List<Process>();

            try
            {
                sql = Connection.Instance.IsHana ? ObterQuerySqlHana(nomeServico, filaServico)
                    : ObterQuerySql(nomeServico, filaServico);

                // When this returns, the rows are already marked EmTransmissao in the database. A
                // failure in ObterDocumentos after this point leaves them reserved until the
                // five-minute window expires.
                var result = Execut(sql);
                if (!result.Any())
                    return lista;

                lista = ObterDocumentos(result);
                if (lista == null || !lista.Any())
                    return lista;
            }
            catch (Exception ex)
            {
                var erro = $"Erro ao reservar documento: {ex.Message} :: Query: {sql}";
                _log.ErrorFormat(erro);
                throw ex;
            }

            return lista;
        }

        /// <summary>
        /// Reads column 0 of every result row as Int64 and skips nulls, so the script's last SELECT
        /// must return BatchId as its first column.
        /// </summary>
        private List<long> Execut(string sql)
        {
            List<long> batchIds = new List<long>();
            using (IDbCommand cmd = CriarComando(sql, 60))
            {
                var trans = TransManager.GetTrans("default");

                using (IDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                            batchIds.Add(reader.GetInt64(0));
                    }
                }

                trans.Complete();
            }
            return batchIds;
        }

        /// <summary>
        /// Loads every reserved batch with a single IN condition on BatchId.
        /// </summary>
        private List<Process> ObterDocumentos(List<long> btchIds)
        {
            var processDataObject = DBInvOne.CreateObject<Process>();
            TableQuery query = new TableQuery(processDataObject);
            query.Where.Add(new QueryParam(processDataObject.Collumns[Process.FieldsName.BatchId], eCondition.In, btchIds.ToArray()));
            return processDataObject.FillCollection<Process>(query);
        }

        public string ObterQuerySql(string nomeServico, int idServico)
        {
            var processDataObject = DBInvOne.CreateObject<Process>();
            var DataHora = DataBaseAdapter.GetServerDate().ToString("dd-MM-yyyy HH:mm:ss");
            var companyDb = processDataObject.DBName;
            var emTransmissao = ProcessStatusEnum.EmTransmissao.To<int>();
            var servicoNome = nomeServico.MaxLength(200)?.Replace("'", "''");

            // Inside an explicit transaction, it takes up to 15 distinct BatchIds in ascending
            // order. Eligible rows have a listed StatusId, belong to a company without manual
            // sending, and are either not reserved or reserved more than five minutes ago.
            // ROWLOCK, UPDLOCK and READPAST make concurrent services skip rows that another
            // transaction has locked instead of waiting, so parallel runs get disjoint sets.
            // OUTPUT records exactly the rows updated, and that set is what the final SELECT
            // returns.
            var sql =
                    $@"
                    DECLARE @NomeServico VARCHAR(200) = '{servicoNome}';
                    DECLARE @Agora DATETIME = CONVERT(DATETIME, '{DataHora}', 103);
                    DECLARE @IdServico int = {idServico};

                    BEGIN TRAN;

                    DECLARE @Reservados TABLE (BatchId BIGINT);

                    ;WITH nfse AS
                    (
                        SELECT TOP (15) x.BatchId
                        FROM
                        (
                            SELECT DISTINCT d.BatchId
                            FROM [{companyDb}]..[Process] d WITH (ROWLOCK, UPDLOCK, READPAST)
                            WHERE
                                d.StatusId IN (1, 6, 7, 21, 26)
                                AND EXISTS
                                (
                                    SELECT 1
                                    FROM [{companyDb}]..[SettingCompany] s
                                    WHERE s.CompanyId = d.CompanyId 
                                        AND (s.IsSendManual IS NULL OR s.IsSendManual = 0)
                                )
                                AND
                                (
                                    d.StatusDeTransmissaoId IS NULL
                                    OR d.StatusDeTransmissaoId <> {emTransmissao}

                                    OR (
                                        d.StatusDeTransmissaoId = {emTransmissao}
                                        AND d.UltimaAlocacao IS NOT NULL
                                        AND DATEDIFF(MINUTE, d.UltimaAlocacao, @Agora) > 5
                                    )
                                )
                        ) x
                        ORDER BY x.BatchId
                    )
                    UPDATE d
                        SET
                            d.StatusDeTransmissaoId = {emTransmissao},
                            d.UltimaAlocacao = @Agora,
                            d.Servico = @NomeServico, 
                            d.FilaDeEnvio = @IdServico 
                    OUTPUT inserted.BatchId INTO @Reservados(BatchId)
                    FROM [{companyDb}]..[Process] d
                    JOIN nfse ON nfse.BatchId = d.BatchId;

                    SELECT DISTINCT BatchId
                    FROM @Reservados
                    ORDER BY BatchId;

                    COMMIT; ";


            return sql;
        }

        /// <summary>
        /// The HANA script uses the database CURRENT_TIMESTAMP and a fresh SYSUUID token per run.
        /// It writes the token into TokenReserva, then selects rows by that token, so it returns
        /// only what this run marked. The 300-second test equals the five-minute window used
        /// elsewhere. The TOP 15 subquery picks candidates, and the outer WHERE repeats the
        /// eligibility conditions on each row it updates.
        /// </summary>
        public string ObterQuerySqlHana(string nomeServico, int idServico)
        {
            var companyDb = DBInvOne.CreateObject<Process>().DBName;
            var emTransmissao = ProcessStatusEnum.EmTransmissao.To<int>();

            var sql =
            $@"DO BEGIN
                    DECLARE SERVICO     NVARCHAR(200) = '{nomeServico.MaxLength(200)?.Replace("'", "''")}';
                    DECLARE DTLOK       TIMESTAMP     = CURRENT_TIMESTAMP;
                    DECLARE FILASERVICO INT           = {idServico};
                    DECLARE TOKEN       NVARCHAR(36)  = SYSUUID;

                    UPDATE ""{companyDb}"".""Process"" d
                        SET d.""StatusDeTransmissaoId"" = {emTransmissao},
                            d.""UltimaAlocacao""        = DTLOK,
                            d.""Servico""               = SERVICO,
                            d.""FilaDeEnvio""           = FILASERVICO,
                            d.""TokenReserva""          = TOKEN
                    WHERE d.""StatusId"" IN (1, 6, 7, 21, 26)
                      AND EXISTS
                      (
                          SELECT 1
                            FROM ""{companyDb}"".""SettingCompany"" s
                           WHERE s.""CompanyId"" = d.""CompanyId""
                             AND COALESCE(s.""IsSendManual"", 0) = 0
                      )
                      AND (
                            d.""StatusDeTransmissaoId"" IS NULL
                         OR d.""StatusDeTransmissaoId"" <> {emTransmissao}
                         OR (
                              d.""StatusDeTransmissaoId"" = {emTransmissao}
                              AND d.""UltimaAlocacao"" IS NOT NULL
                              AND SECONDS_BETWEEN(d.""UltimaAlocacao"", DTLOK) > 300
                            )
                          )
                      AND d.""BatchId"" IN
                      (
                          SELECT TOP 15 x.""BatchId""
                            FROM
                            (
                                SELECT DISTINCT d2.""BatchId""
                                  FROM ""{companyDb}"".""Process"" d2
                                  INNER JOIN ""{companyDb}"".""SettingCompany"" s2
                                          ON s2.""CompanyId"" = d2.""CompanyId""
                                 WHERE COALESCE(s2.""IsSendManual"", 0) = 0
                                   AND d2.""StatusId"" IN (1, 6, 7, 21, 26)
                                   AND (
                                        d2.""StatusDeTransmissaoId"" IS NULL
                                     OR d2.""StatusDeTransmissaoId"" <> {emTransmissao}
                                     OR (
                                          d2.""StatusDeTransmissaoId"" = {emTransmissao}
                                          AND d2.""UltimaAlocacao"" IS NOT NULL
                                          AND SECONDS_BETWEEN(d2.""UltimaAlocacao"", DTLOK) > 300
                                        )
                                       )
                            ) x
                          ORDER BY x.""BatchId""
                      );

                    SELECT DISTINCT d.""BatchId""
                      FROM ""{companyDb}"".""Process"" d
                     WHERE d.""TokenReserva"" = TOKEN
                       AND d.""StatusDeTransmissaoId"" = {emTransmissao}
                       AND d.""StatusId"" IN (1, 6, 7, 21, 26)
                     ORDER BY d.""BatchId"";
                END;";

            return sql;
        }


        /// <summary>
        /// Writes a history entry for an existing batch. Its status comes from the stored process's
        /// StatusIdEnum, read by key.
        /// </summary>
        public void AddHist(long batchId, ProcessStatusEnum emTransmissao, string text)
        {
            var process = DBInvOne.GetByKey<InvoiceOne.DI.Processes.Process>(batchId);

            ProcessHist hist = DBInvOne.CreateObject<ProcessHist>();
            hist.BatchId = process.BatchId;
            hist.StatusIdEnum = process.StatusIdEnum;
            hist.Hist = text;

            AddHist(hist);
        }

        /// <summary>
        /// Both dates use the local DateTime.Now, and the machine name and the connection's user
        /// name are stored before the insert.
        /// </summary>
        private void AddHist(ProcessHist hist)
        {
            hist.DateAdd = DateTime.Now;
            hist.DateReturn = DateTime.Now;
            hist.Machine = Environment.MachineName;
            hist.UserName = Connection.Instance.ConnectionParameter.UserName;
            hist.Add();
        }

        /// <summary>
        /// Releases a reservation by setting StatusDeTransmissaoId to None and clearing Servico and
        /// TokenReserva. UltimaAlocacao and FilaDeEnvio keep their values. The "not EmTransmissao"
        /// tests in the reservation queries then match the row again.
        /// </summary>
        public void DesalocarDocumento(long batchId)
        {
            var process = DBInvOne.GetByKey<InvoiceOne.DI.Processes.Process>(batchId);
            process.StatusDeTransmissaoIdEnum = ProcessStatusEnum.None;
            process.Servico = string.Empty;
            process.TokenReserva = string.Empty;
            process.Update();
        }

        /// <summary>
        /// Returns null, not an empty list, when no company has IsSendManual false. Otherwise it
        /// combines three lists: processes in pStatus whose IsManual is null or false (with no
        /// queue filter), plus the file-generation and DANFE-recreation lists for filaEnvio. A
        /// process that matches more than one list appears once per list.
        /// </summary>
        public List<Process> ObterDocumentosDeRetorno(int filaEnvio, ProcessStatusEnum[] pStatus)
        {
            List<SettingCompany> settings = DBInvOne.GetAll<SettingCompany>(
            new KeyValuePair<string, object>(SettingCompany.FieldsName.IsSendManual, false)
            );

            if (!settings.Any())
                return null;

            var processData = DBInvOne.CreateObject<InvoiceOne.DI.Processes.Process>();
            TableQuery query = new TableQuery(processData);
            var companiesId = settings.Select(c => c.CompanyId).ToArray();
            query.Where.Add(new QueryParam(processData.Collumns[Process.FieldsName.CompanyId], eCondition.In, companiesId));
            query.Where.Add(new QueryParam(processData.Collumns[Process.FieldsName.StatusId], eCondition.In, pStatus));
            // The two OR'd parameters form a group joined to the main filter by AND, which gives
            // (IsManual IS NULL OR IsManual = false).
            var whereManual = new WhereCollection
            {
                new QueryParam(processData.Collumns[Process.FieldsName.IsManual], eCondition.IsNull) { Relationship = eRelationship.Or },
                new QueryParam(processData.Collumns[Process.FieldsName.IsManual], eCondition.Equal, false) { Relationship = eRelationship.Or }
            };
            whereManual.Relation = eRelationship.And;
            query.Wheres.Add(whereManual);

            var listaTransmissao = processData.FillCollection<Process>(query).ToList();

            var listaGerarArquivos = ObterParaGerarArquivos(companiesId, filaEnvio);

            var listaDanfe = ObterParaRecriarDanfe(companiesId, filaEnvio);



            if (listaGerarArquivos.Any())
            {
                listaTransmissao.AddRange(listaGerarArquivos);
            }

            if (listaDanfe.Any())
            {
                listaTransmissao.AddRange(listaDanfe);
            }

            return listaTransmissao;
        }

        /// <summary>
        /// Like the tail of ObterDocumentosDeRetorno, but companies are filtered by
        /// GerarDanfeManualmente false and the queue comes from the enum. It returns null when no
        /// company qualifies.
        /// </summary>
        public List<Process> ObterTodosParaGerarArquivos(FilaDeAutorizacaoNfeEnum fila)
        {
            List<SettingCompany> settings = DBInvOne.GetAll<SettingCompany>(
            new KeyValuePair<string, object>(SettingCompany.FieldsName.GerarDanfeManualmente, false));

            if (!settings.Any())
                return null;

            var listaTransmissaoNfe = new List<Process>();
            var companiesId = settings.Select(c => c.CompanyId).ToArray();
            var filaEnvioId = fila.To<int>();

            var listaGerarArquivos = ObterParaGerarArquivos(companiesId, filaEnvioId);

            var listaDanfe = ObterParaRecriarDanfe(companiesId, filaEnvioId);


            if (listaGerarArquivos.Any())
            {
                listaTransmissaoNfe.AddRange(listaGerarArquivos);
            }

            if (listaDanfe.Any())
            {
                listaTransmissaoNfe.AddRange(listaDanfe);
            }

            return listaTransmissaoNfe;
        }

        /// <summary>
        /// Selects the listed companies' processes with GerarArquivos true and FilaDeEnvio equal to
        /// filaEnvio; parameters without a condition compare by equality.
        /// </summary>
        public List<Process> ObterParaGerarArquivos(int[] companiesId, int filaEnvio)
        {
            var processData = DBInvOne.CreateObject<InvoiceOne.DI.Processes.Process>();
            TableQuery query = new TableQuery(processData);
            query.Where.Add(new QueryParam(processData.Collumns[Process.FieldsName.CompanyId], eCondition.In, companiesId));
            query.Where.Add(new QueryParam(processData.Collumns[Process.FieldsName.GerarArquivos], true));
            query.Where.Add(new QueryParam(processData.Collumns[Process.FieldsName.FilaDeEnvio], filaEnvio));
            var transmissao = processData.FillCollection<Process>(query);
            return transmissao.ToList();
        }

        /// <summary>
        /// Same filter as ObterParaGerarArquivos, with the RecriarDanfe flag in place of
        /// GerarArquivos.
        /// </summary>
        public List<Process> ObterParaRecriarDanfe(int[] companiesId, int filaEnvio)
        {
            var processData = DBInvOne.CreateObject<Process>();
            TableQuery query = new TableQuery(processData);
            query.Where.Add(new QueryParam(processData.Collumns[Process.FieldsName.CompanyId], eCondition.In, companiesId));
            query.Where.Add(new QueryParam(processData.Collumns[Process.FieldsName.RecriarDanfe], true));
            query.Where.Add(new QueryParam(processData.Collumns[Process.FieldsName.FilaDeEnvio], filaEnvio));
            var transmissao = processData.FillCollection<Process>(query);
            return transmissao.ToList();
        }

        /// <summary>
        /// Builds attachment-line XML with one row per non-empty file name, or returns an empty
        /// string when both names are empty. For example, C:\docs\nota.pdf becomes SourcePath
        /// C:\docs, FileName nota and FileExtension pdf, each row with Override tYES.
        /// </summary>
        public string ObterXmlAttachments(Process process, string fileNameDanfe, string fileNameXml)
        {
            var files = new List<string>();

            if (!string.IsNullOrEmpty(fileNameDanfe))
            {
                files.Add(fileNameDanfe);
            }

            if (!string.IsNullOrEmpty(fileNameXml))
            {
                files.Add(fileNameXml);
            }

            if (!files.Any())
                return string.Empty;

            var sb = new StringBuilder();

            sb.Append("<?xml version='1.0' encoding='UTF-16'?>");
            sb.Append("<BOM><BO><AdmInfo><Object>221</Object><Version>2</Version></AdmInfo>");
            sb.Append("<Attachments2_Lines>");

            foreach (var file in files)
            {
                var fileName = Path.GetFileNameWithoutExtension(file);
                // GetExtension returns the extension with its leading dot, and Replace drops that
                // dot, so ".xml" becomes "xml".
                var extension = Path.GetExtension(file).Replace(".", "");
                var path = Path.GetDirectoryName(file);

                sb.Append("<row>");
                sb.AppendFormat("<{0}>{1}</{0}>", "SourcePath", path);
                sb.AppendFormat("<{0}>{1}</{0}>", "FileName", fileName);
                sb.AppendFormat("<{0}>{1}</{0}>", "FileExtension", extension);
                sb.AppendFormat("<{0}>{1}</{0}>", "Override", "tYES");
                sb.Append("</row>");
            }

            sb.Append("</Attachments2_Lines>");
            sb.Append("</BO></BOM>");

            return sb.ToString();
        }

    }
}
