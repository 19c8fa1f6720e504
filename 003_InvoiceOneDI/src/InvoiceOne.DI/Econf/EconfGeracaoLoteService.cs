/*
 * Manages per-company staging rows of ECONF payment lines, stored as EconfGeracaoLoteImport
 * records, that are imported from a spreadsheet or edited in a grid. NormalizarLinhaAposEdicao
 * fixes up a line after each cell edit. GerarEconf turns the selected lines into events: it
 * resolves each line to an authorized process, saves the edits, groups the lines by process batch,
 * adds one EventProcessNfe with its payments per group, and then deletes the staged rows.
 * StatusElegiveis is the single status rule shared by both ways of resolving a process.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using InvoiceOne.DI.Events.Econf;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Events.Econf
{
    public class EconfGeracaoLoteService
    {
        /// <summary>
        /// This is used only by GerarEconf, to persist each event together with its payment
        /// records.
        /// </summary>
        private readonly EventProcessService _eventProcessService;
        /// <summary>
        /// A process counts as a valid target for a line only when its StatusIdEnum is one of these
        /// values. Both the stored-batch path and the search-by-number path check against this
        /// list.
        /// </summary>
        private static readonly ProcessStatusEnum[] StatusElegiveis = new ProcessStatusEnum[]
        {
            ProcessStatusEnum.Authorized,
            ProcessStatusEnum.AuthorizedChargeBack
        };

        /// <summary>
        /// Serial plus the payment fields are editable. ProcessBatchId and KeyNfe are left out
        /// because ValidarEResolverProcessosDasLinhas derives them from the resolved process.
        /// </summary>
        public static readonly IReadOnlyList<string> ColunasEditaveis = new[]
        {
            nameof(EconfGeracaoLoteLinha.Serial),
            EventProcessEconfPag.FieldsName.PaymentType,
            EventProcessEconfPag.FieldsName.PaymentIndicator,
            EventProcessEconfPag.FieldsName.PaymentDescription,
            EventProcessEconfPag.FieldsName.PaymentValue,
            EventProcessEconfPag.FieldsName.PaymentDate,
            EventProcessEconfPag.FieldsName.CNPJProcessor,
            EventProcessEconfPag.FieldsName.StateProcessor,
            EventProcessEconfPag.FieldsName.FinancialInstitutionCNPJ,
            EventProcessEconfPag.FieldsName.CardOperatorCode,
            EventProcessEconfPag.FieldsName.TransactionAuthorizationNumber,
            EventProcessEconfPag.FieldsName.BeneficiaryCNPJ,
            EventProcessEconfPag.FieldsName.BeneficiaryState
        };
        public EconfGeracaoLoteService()
            : this(new EventProcessService())
        {
        }
        public EconfGeracaoLoteService(EventProcessService eventProcessService)
        {
            // Fails at construction rather than on the first GerarEconf call.
            _eventProcessService = eventProcessService ?? throw new ArgumentNullException(nameof(eventProcessService));
        }
        /// <summary>
        /// Builds the grid columns in display order: Id, batch id, the NFe key with length 60, and
        /// the invoice number, followed by every column of EventProcessEconfPag. As a result, the
        /// payment part of the grid always mirrors that entity's column set.
        /// </summary>
        public static TableAdapterFieldCollection ObterColunasDoGrid()
        {
            // This object is created only so its Collumns can be copied. It is never saved.
            var pagamento = DBInvOne.CreateObject<EventProcessEconfPag>();
            var colunas = new TableAdapterFieldCollection();
            colunas.Add(new TableAdapterField("Id", EconfGeracaoLoteImport.FieldsDescription.Id, DbType.Int64));
            colunas.Add(new TableAdapterField
            (
                nameof(EconfGeracaoLoteLinha.ProcessBatchId),
                "Lote da Nota Fiscal",
                DbType.Int64
            ));
            colunas.Add(new TableAdapterField
            (
                nameof(EconfGeracaoLoteLinha.KeyNfe),
                "Chave da NFe",
                60
            ));
            colunas.Add(new TableAdapterField
            (
                nameof(EconfGeracaoLoteLinha.Serial),
                "Número da Nota",
                DbType.Int32
            ));
            colunas.AddRange(pagamento.Collumns);
            return colunas;
        }
        public List<EconfGeracaoLoteLinha> ListarPendentes(int companyId)
        {
            // Filters only by company, so every staged row of that company is returned, converted
            // through ToLinha. The result is an empty list when there are none.
            return DBInvOne.GetAll<EconfGeracaoLoteImport>
            (
                new KeyValuePair<string, object>
                (
                    EconfGeracaoLoteImport.FieldsName.CompanyId,
                    companyId
                )
            )
                .Select(x => x.ToLinha())
                .ToList();
        }
        public int ImportarPlanilha(int companyId, DataTable dataTable)
        {
            // The returned count is the number of mapped lines, not of rows in the DataTable.
            var linhas = EconfGeracaoLoteExcelMapper.Mapear(dataTable);
            SalvarLinhas(companyId, linhas);
            return linhas.Count;
        }
        public void SalvarLinhas(int companyId, IEnumerable<EconfGeracaoLoteLinha> linhas)
        {
            // The server date and user are read once, so every row saved in this call shares the
            // same import timestamp and user name.
            var dataImport = DataBaseAdapter.GetServerDate();
            var userName = Connection.Instance.ConnectionParameter.UserName;

            DBInvOne.Save
            (
                linhas
                    .Select(l =>
                    {
                        var registro = EconfGeracaoLoteImport.FromLinha(companyId, l);
                        registro.DateImport = dataImport;
                        registro.UserName = userName;
                        return registro;
                    })
                    .ToList()
            );
        }
        /// <summary>
        /// Ids of zero or less belong to lines that were never saved and are skipped. Duplicates
        /// are removed once, and ids with no stored record are ignored through the null-conditional
        /// call.
        /// </summary>
        public void Remover(IEnumerable<long> ids)
        {
            foreach (long id in ids.Where(x => x > 0).Distinct())
            {
                DBInvOne.GetByKey<EconfGeracaoLoteImport>(id)?.Remove();
            }
        }
        /// <summary>
        /// This is a silent no-op for a null line, an unsaved line (Id of zero or less), an unknown
        /// id, or a record that belongs to another company. Nothing is reported back to the caller.
        /// </summary>
        public void AtualizarLinha(int companyId, EconfGeracaoLoteLinha linha)
        {
            if (linha == null || linha.Id <= 0)
            {
                return;
            }

            var registro = DBInvOne.GetByKey<EconfGeracaoLoteImport>(linha.Id);

            if (registro == null || registro.CompanyId != companyId)
            {
                return;
            }

            registro.AplicarLinha(linha);
            registro.Update();
        }
        /// <summary>
        /// Adjusts a line after one grid field has changed. Some branches use the passed value,
        /// while the CNPJ branches reuse what is already on the line. An unparsable value leaves
        /// the earlier field value in place.
        /// </summary>
        public void NormalizarLinhaAposEdicao(EconfGeracaoLoteLinha linha, string fieldName, object value = null)
        {
            if (linha == null)
            {
                return;
            }
            if (fieldName == nameof(EconfGeracaoLoteLinha.Serial))
            {
                // Parsing tries the invariant culture first and then the current culture.
                if (value != null
                    && (int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int serial)
                        || int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.CurrentCulture, out serial)))
                {
                    linha.Serial = serial;
                }

                // These are cleared even when parsing failed. Without this,
                // ResolverProcessoAutorizadoDaLinha would keep trusting the batch id found for the
                // previous number, because it checks ProcessBatchId before it checks Serial.
                linha.ProcessBatchId = 0;
                linha.KeyNfe = null;
            }
            if (fieldName == EventProcessEconfPag.FieldsName.PaymentIndicator)
            {
                // A null value keeps the current indicator.
                linha.PaymentIndicator = value?.ToString() ?? linha.PaymentIndicator;
            }
            // This uses the current culture. A non-numeric value keeps the previous payment type.
            if (fieldName == EventProcessEconfPag.FieldsName.PaymentType
                && value != null
                && int.TryParse(value.ToString(), out int paymentType))
            {
                linha.PaymentType = paymentType;
            }
            if (fieldName == EventProcessEconfPag.FieldsName.CardOperatorCode
                && value != null)
            {
                linha.CardOperatorCode = value.ToString();
            }
            if (fieldName == EventProcessEconfPag.FieldsName.CNPJProcessor)
            {
                // The value argument is ignored here. The text already on the line goes through
                // RemoverCaracteresEspeciais, and a null stays null.
                linha.CNPJProcessor = linha.CNPJProcessor?.RemoverCaracteresEspeciais();
            }
            if (fieldName == EventProcessEconfPag.FieldsName.FinancialInstitutionCNPJ)
            {
                linha.FinancialInstitutionCNPJ = linha.FinancialInstitutionCNPJ?.RemoverCaracteresEspeciais();
            }
            if (fieldName == EventProcessEconfPag.FieldsName.BeneficiaryCNPJ)
            {
                linha.BeneficiaryCNPJ = linha.BeneficiaryCNPJ?.RemoverCaracteresEspeciais();
            }
            // Replaces default or pre-1753 dates, which SQL Server's datetime type cannot store,
            // with today. For example, DateTime.MinValue (year 1) becomes today's date.
            if (fieldName == EventProcessEconfPag.FieldsName.PaymentDate
                && (linha.PaymentDate == default || linha.PaymentDate.Year < 1753))
            {
                linha.PaymentDate = DateTime.Today;
            }
        }
        /// <summary>
        /// Resolves every line, writing ProcessBatchId and KeyNfe into the lines that succeed.
        /// Lines resolved before the exception keep those values in memory even though the method
        /// then throws.
        /// </summary>
        public void ValidarEResolverProcessosDasLinhas(int companyId, IList<EconfGeracaoLoteLinha> linhas)
        {
            var seriesNaoEncontradas = new List<int>();

            foreach (var linha in linhas)
            {
                var processo = ResolverProcessoAutorizadoDaLinha(companyId, linha);
                if (processo == null)
                {
                    seriesNaoEncontradas.Add(linha.Serial);
                    continue;
                }

                linha.ProcessBatchId = processo.BatchId;
                linha.KeyNfe = processo.KeyNfe;
            }

            if (seriesNaoEncontradas.Count == 0)
            {
                return;
            }

            // The message lists the numbers distinct and sorted. For example, unresolved serials
            // 12, 5 and 12 become "[5, 12]".
            var seriesTexto = string.Join(", ", seriesNaoEncontradas.Distinct().OrderBy(x => x));
            throw new Exception($"Não foi possível identificar Nota Fiscal autorizada para o(s) número(s): [{seriesTexto}].");
        }
        /// <summary>
        /// The order is validate, save edits, create events, then remove staging rows. Validation
        /// throws before anything is written. Lines with Id 0 still take part in event creation,
        /// but they are neither updated nor removed.
        /// </summary>
        public int GerarEconf(int companyId, IList<EconfGeracaoLoteLinha> linhas)
        {
            if (linhas == null || linhas.Count == 0)
            {
                throw new Exception("Selecione uma ou mais linhas para gerar o ECONF.");
            }
            // Must run before grouping, because grouping keys on the ProcessBatchId that this call
            // fills in.
            ValidarEResolverProcessosDasLinhas(companyId, linhas);

            foreach (var linha in linhas.Where(x => x.Id > 0))
            {
                AtualizarLinha(companyId, linha);
            }
            // There is one event per distinct batch. For example, three lines spread over two
            // batches produce two events.
            var grupos = linhas
                .GroupBy(x => x.ProcessBatchId)
                .ToList();

            int eventosCriados = 0;

            foreach (var grupo in grupos)
            {
                long batchId = grupo.Key;

                // Every key here was set from a resolved process, but the process is read again.
                // The call throws if it is gone.
                var processo = DBInvOne.GetByKey<Processes.Process>(batchId, "Processo")
                    ?? throw new Exception($"Processo [{batchId}] não encontrado.");

                var eventProcess = DBInvOne.CreateObject<EventProcessNfe>();
                eventProcess.CompanyId = companyId;
                eventProcess.ProcessBatchId = batchId;
                eventProcess.EventTypeEnum = EventTypeEnum.Econf;
                eventProcess.NumSeqEvent = eventProcess.GetNextNumSeq(batchId, 110750);
                // SetBatchId must run before the payments are built below, because ToEconfPag
                // receives eventProcess.BatchId.
                eventProcess.SetBatchId();
                eventProcess.DocEntry = processo.DocEntry;
                eventProcess.DocType = processo.DocType;

                var econfPag = grupo
                    .Select(x => x.ToEconfPag(eventProcess.BatchId))
                    .ToList();

                _eventProcessService.AddEventEconf(eventProcess, econfPag);

                eventosCriados++;
            }

            // Reached only after all events were added. If an event fails partway through, the
            // events already created remain and no staging row is deleted.
            Remover
            (
                linhas
                    .Select(x => x.Id)
                    .Where(x => x > 0)
            );

            return eventosCriados;
        }
        /// <summary>
        /// First the stored batch id is reused, if its process still belongs to the company and has
        /// an eligible status. Otherwise the line falls back to a search by invoice number. A
        /// number of zero or less yields null, which the caller reports as not found.
        /// </summary>
        private Processes.Process ResolverProcessoAutorizadoDaLinha(int companyId, EconfGeracaoLoteLinha linha)
        {
            if (linha.ProcessBatchId > 0)
            {
                var processo = DBInvOne.GetByKey<Processes.Process>(linha.ProcessBatchId);

                if (processo != null
                    && processo.CompanyId == companyId
                    && StatusElegiveis.Contains(processo.StatusIdEnum))
                {
                    return processo;
                }
            }
            if (linha.Serial <= 0)
            {
                return null;
            }
            return ObterProcessoAutorizadoPorNumeroDaNota(companyId, linha.Serial);
        }
        /// <summary>
        /// Scans each DocObjType's documents in the company database for that invoice number and
        /// returns the first linked process with an eligible status. When the same number exists in
        /// several document types, enumeration order decides which one wins. Null means nothing
        /// matched in any type.
        /// </summary>
        private Processes.Process ObterProcessoAutorizadoPorNumeroDaNota(int companyId, int serial)
        {
            // A missing company setting aborts the whole resolution with an exception instead of
            // returning null.
            var empresa = DBInvOne.GetAll<SettingCompany>()
                .FirstOrDefault(c => c.CompanyId == companyId)
                ?? throw new Exception("Empresa não encontrada.");

            foreach (var docObjType in DBInvOne.GetAll<DocObjType>())
            {
                var doc = new Document(empresa.CompanyDb, docObjType.IdEnum);

                var query = new TableQuery(doc, false);
                query.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.Serial], serial));

                var documentos = doc.FillCollection<Document>(query, null);

                if (documentos == null || !documentos.Any())
                {
                    continue;
                }

                foreach (var documento in documentos)
                {
                    var processo = DBInvOne.GetAll<Processes.Process>
                    (
                        new KeyValuePair<string, object>(Processes.Process.FieldsName.CompanyId, companyId),
                        new KeyValuePair<string, object>(Processes.Process.FieldsName.DocEntry, documento.DocEntry),
                        new KeyValuePair<string, object>(Processes.Process.FieldsName.DocType, docObjType.Id)
                    )
                    .FirstOrDefault(p => StatusElegiveis.Contains(p.StatusIdEnum));

                    if (processo != null)
                    {
                        return processo;
                    }
                }
            }

            return null;
        }
    }
}
