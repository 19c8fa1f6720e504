/*
 * Lists authorized electronic invoices for one company or all of them, taking the reported values
 * from each invoice's authorized XML rather than from the business documents. The public search
 * first narrows processes in the database by company, status, key presence and creation date, then
 * reads and parses each process's authorized XML. It fills a missing emission date and optionally
 * looks up the SAP document status. It then applies the remaining filters in memory and appends
 * one row per surviving invoice. The row layout is fixed by the empty-table builder, so both must
 * change together.
 */
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.Documents;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Services
{
    /// <summary>
    /// Serviço de consulta de notas fiscais autorizadas para o fluxo de reforma tributária.
    /// Retorna dados extraídos diretamente do XML autorizado, preservando dados fiscais como CFOP.
    /// </summary>
    public class ServicoDeConsultaNotasReformaTributaria
    {
        /// <summary>
        /// Column name for the optional SAP status column; callers can use it to locate that column
        /// in the returned table.
        /// </summary>
        public const string StatusDocumentoFieldName = "StatusDocumento";

        private static readonly ProcessStatusEnum[] StatusAutorizados = {
            ProcessStatusEnum.Authorized,
            ProcessStatusEnum.Authorized
        };

        /// <summary>
        /// Integer form of the status values, passed to the In condition of the process query.
        /// </summary>
        private static readonly int[] StatusAutorizadosInt = StatusAutorizados.Select(s => s.To<int>()).ToArray();

        /// <summary>
        /// Busca notas autorizadas aplicando filtros uma a uma (mesma lógica da tela).
        /// Retorna os dados extraídos do XML autorizado preservando CFOP e informações fiscais.
        /// </summary>
        public DataTable BuscarNotasAutorizadas(
            int companyId,
            DateTime? dataInicio,
            DateTime? dataFim,
            string cardCode,
            int serial,
            string chaveNfe,
            string statusDocSap = null,
            string formaPagamentoCodigo = null,
            bool incluirStatusDocumento = false)
        {
            // A positive id restricts the search to that company's settings; zero or a negative id
            // searches every configured company.
            List<SettingCompany> companies = companyId > 0
                ? DBInvOne.GetAll<SettingCompany>(new[] { new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, companyId) })
                : DBInvOne.GetAll<SettingCompany>();

            if (companies.IsEmpty())
            {
                // Callers always receive a table with the full schema, even when no company is
                // configured, so they can bind it without null checks.
                return CriarTabelaVazia(incluirStatusDocumento);
            }

            DataTable dt = CriarTabelaVazia(incluirStatusDocumento);

            foreach (SettingCompany company in companies)
            {
                List<Process> processos = ObterProcessosAutorizados(company.CompanyId, dataInicio, dataFim);

                foreach (Process process in processos)
                {
                    // The process list may come back without the XML payload, so each process is
                    // completed before its XML is read.
                    Process processoComXml = GarantirProcessoComXml(process);

                    String conteudoXml = NotaFiscalXmlAutorizadoLeitor.ObterConteudoXmlAutorizado(processoComXml, company);
                    // Processes without readable authorized XML are skipped instead of producing
                    // rows with blank fiscal data.
                    if (String.IsNullOrWhiteSpace(conteudoXml))
                    {
                        continue;
                    }

                    DadosNotaFiscalXmlAutorizado dadosXml = NotaFiscalXmlAutorizadoLeitor.LerConteudo(
                        conteudoXml,
                        processoComXml.KeyNfe,
                        true);

                    // An XML that cannot be parsed into invoice data is skipped in the same way.
                    if (dadosXml == null)
                    {
                        continue;
                    }

                    // This must run before the filters so the date range is checked against the
                    // fallback date when the XML carries none.
                    PreencherDataEmissaoFallback(dadosXml, processoComXml);

                    // The SAP lookup loads a business document per process, so it only runs when
                    // the status is shown or filtered on.
                    String statusDocumentoCodigo = incluirStatusDocumento || !String.IsNullOrWhiteSpace(statusDocSap)
                        ? ObterCodigoStatusDocumentoSap(processoComXml, company)
                        : null;

                    // Database filters only covered company, status, key and creation date; the
                    // XML-based filters are applied here.
                    if (!PassaFiltros(dadosXml, processoComXml, dataInicio, dataFim, cardCode, serial, chaveNfe, statusDocSap, formaPagamentoCodigo, statusDocumentoCodigo))
                    {
                        continue;
                    }

                    // Values must follow the exact column order of CriarTabelaVazia, because rows
                    // are added positionally.
                    List<Object> linha = new List<Object>
                    {
                        processoComXml.BatchId,
                        processoComXml.StatusId,
                        processoComXml.CompanyId,
                        company.CompanyName,
                        processoComXml.DocEntry,
                        dadosXml.Serial,
                        dadosXml.DocDate,
                        dadosXml.CardCode ?? String.Empty,
                        dadosXml.CardName ?? String.Empty,
                        dadosXml.KeyNfe ?? processoComXml.KeyNfe,
                        processoComXml.DocType,
                        processoComXml.CreateDate,
                        dadosXml.ValorNF,
                        dadosXml.FinalidadeNF ?? String.Empty,
                        dadosXml.ModalidadeFrete ?? String.Empty,
                        dadosXml.CondicaoPagamento ?? String.Empty,
                        dadosXml.FormaPagamento ?? String.Empty
                    };

                    if (incluirStatusDocumento)
                    {
                        // Appended last to line up with the optional final column added only when
                        // the same flag is set.
                        linha.Add(ObterDescricaoStatusDocumentoSap(statusDocumentoCodigo));
                    }

                    dt.Rows.Add(linha.ToArray());
                }
            }

            return dt;
        }

        /// <summary>
        /// Returns the process unchanged when it already holds XML bytes, otherwise reloads it by
        /// batch id, keeping the original if the reload finds nothing.
        /// </summary>
        private static Process GarantirProcessoComXml(Process process)
        {
            if (process == null)
            {
                return null;
            }

            if (process.XmlSefaz != null && process.XmlSefaz.Length > 0)
            {
                return process;
            }

            return DBInvOne.GetByKey<Process>(process.BatchId, "Processo") ?? process;
        }

        /// <summary>
        /// Emission date priority is XML date, then authorization date, then creation date, keeping
        /// only the date part. Example: XML without a date and authorization at 2024-03-05 14:20
        /// yields 2024-03-05.
        /// </summary>
        private static void PreencherDataEmissaoFallback(DadosNotaFiscalXmlAutorizado dadosXml, Process process)
        {
            if (dadosXml.DocDate != default(DateTime) || process == null)
            {
                return;
            }

            if (process.DataDeAutorizacao != default(DateTime))
            {
                dadosXml.DocDate = process.DataDeAutorizacao.Date;
                return;
            }

            if (process.CreateDate != default(DateTime))
            {
                dadosXml.DocDate = process.CreateDate.Date;
            }
        }

        /// <summary>
        /// Database-side prefilter: company, authorized statuses, non-null key and an optional
        /// creation-date range. The date range here uses the creation date; the emission-date range
        /// is checked again in PassaFiltros.
        /// </summary>
        private static List<Process> ObterProcessosAutorizados(int companyId, DateTime? dataInicio, DateTime? dataFim)
        {
            Process processModel = DBInvOne.CreateObject<Process>();
            TableQuery query = new TableQuery(processModel, false);

            query.Where.Add(new QueryParam(processModel.Collumns[Process.FieldsName.CompanyId], companyId));
            query.Where.Add(new QueryParam(processModel.Collumns[Process.FieldsName.StatusId], eCondition.In, StatusAutorizadosInt));
            query.Where.Add(new QueryParam(processModel.Collumns[Process.FieldsName.KeyNfe], eCondition.IsNotNull));

            if (dataInicio.HasValue)
            {
                query.Where.Add(new QueryParam(processModel.Collumns[Process.FieldsName.CreateDate], eCondition.MoreOrEqualTo, dataInicio.Value.Date));
            }

            if (dataFim.HasValue)
            {
                query.Where.Add(new QueryParam(processModel.Collumns[Process.FieldsName.CreateDate], eCondition.LessOrEqualTo, dataFim.Value.Date.LastHour()));
            }

            // IsNotNull still lets blank or whitespace keys through, so they are removed in
            // memory.
            return processModel
                .FillCollection<Process>(query)
                .Where(p => !String.IsNullOrWhiteSpace(p.KeyNfe))
                .ToList();
        }

        /// <summary>
        /// Returns true only when every supplied filter matches; a null or blank text filter, or a
        /// serial of zero or less, disables that filter.
        /// </summary>
        private static Boolean PassaFiltros(
            DadosNotaFiscalXmlAutorizado dadosXml,
            Process process,
            DateTime? dataInicio,
            DateTime? dataFim,
            String cardCode,
            Int32 serial,
            String chaveNfe,
            String statusDocSap,
            String formaPagamentoCodigo,
            String statusDocumentoCodigo)
        {
            // A note whose date is still the default value, after the fallback, bypasses both date
            // limits.
            if (dataInicio.HasValue && dadosXml.DocDate != default(DateTime) && dadosXml.DocDate.Date < dataInicio.Value.Date)
            {
                return false;
            }

            if (dataFim.HasValue && dadosXml.DocDate != default(DateTime)
                && dadosXml.DocDate.Date > dataFim.Value.Date.LastHour())
            {
                return false;
            }

            if (!String.IsNullOrWhiteSpace(cardCode))
            {
                // Customer matching compares digits only, so "12.345.678/0001-90" and
                // "12345678000190" are equal; otherwise a case-insensitive substring of the
                // customer name is accepted.
                String clienteDigitado = NormalizarDocumento(cardCode);
                String clienteXml = NormalizarDocumento(dadosXml.CardCode);
                String nomeXml = dadosXml.CardName ?? String.Empty;

                if (!String.Equals(clienteXml, clienteDigitado, StringComparison.OrdinalIgnoreCase) &&
                    nomeXml.IndexOf(cardCode, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    return false;
                }
            }

            if (serial > 0 && dadosXml.Serial != serial)
            {
                return false;
            }

            if (!String.IsNullOrWhiteSpace(chaveNfe))
            {
                // Substring match, so a partial access key typed by the user still finds the note.
                String chaveXml = dadosXml.KeyNfe ?? process.KeyNfe ?? String.Empty;
                if (chaveXml.IndexOf(chaveNfe.Trim(), StringComparison.OrdinalIgnoreCase) < 0)
                {
                    return false;
                }
            }

            if (!String.IsNullOrWhiteSpace(statusDocSap))
            {
                // Compares the raw SAP code such as "O" or "C", not the translated description
                // shown in the table.
                if (!String.Equals(statusDocumentoCodigo, statusDocSap, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            if (!String.IsNullOrWhiteSpace(formaPagamentoCodigo))
            {
                // A note with no payment list is rejected whenever a payment form filter is given.
                if (dadosXml.TPags == null ||
                    !dadosXml.TPags.Contains(formaPagamentoCodigo))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Loads the business document of the process's type and entry from the company's database
        /// and returns its status code. It returns an empty string when either argument is null or
        /// the document is not found.
        /// </summary>
        private static String ObterCodigoStatusDocumentoSap(Process process, SettingCompany company)
        {
            if (process == null || company == null)
            {
                return String.Empty;
            }

            Document documento = new Document(company.CompanyDb, (eDocumentObjectType)process.DocType);
            if (!documento.GetByKey(process.DocEntry))
            {
                return String.Empty;
            }

            return documento.Collumns[Document.FieldsName.DocStatus].Value.To<String>() ?? String.Empty;
        }

        /// <summary>
        /// Maps "O" to "Aberto" and "C" to "Fechado", ignoring case; any other code is returned
        /// unchanged and null becomes empty.
        /// </summary>
        private static String ObterDescricaoStatusDocumentoSap(String codigoStatus)
        {
            if (String.Equals(codigoStatus, "O", StringComparison.OrdinalIgnoreCase))
            {
                return "Aberto";
            }

            if (String.Equals(codigoStatus, "C", StringComparison.OrdinalIgnoreCase))
            {
                return "Fechado";
            }

            return codigoStatus ?? String.Empty;
        }

        /// <summary>
        /// Keeps only the digits of a tax id so punctuation does not affect comparison; null or
        /// blank input gives an empty string.
        /// </summary>
        private static String NormalizarDocumento(String documento)
        {
            if (String.IsNullOrWhiteSpace(documento))
            {
                return String.Empty;
            }

            return new String(documento.Where(Char.IsDigit).ToArray());
        }

        /// <summary>
        /// Defines the schema shared by the empty result and every filled row: seventeen fixed
        /// columns, plus the status column at the end when requested.
        /// </summary>
        private static DataTable CriarTabelaVazia(Boolean incluirStatusDocumento = false)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(Process.FieldsName.BatchId, typeof(Int64));
            dt.Columns.Add(Process.FieldsName.StatusId, typeof(Int32));
            dt.Columns.Add(Process.FieldsName.CompanyId, typeof(Int32));
            dt.Columns.Add("CompanyName", typeof(String));
            dt.Columns.Add(Document.FieldsName.DocEntry, typeof(Int32));
            dt.Columns.Add(Document.FieldsName.Serial, typeof(Int32));
            dt.Columns.Add(Document.FieldsName.DocDate, typeof(DateTime));
            dt.Columns.Add(Document.FieldsName.CardCode, typeof(String));
            dt.Columns.Add(Document.FieldsName.CardName, typeof(String));
            dt.Columns.Add(Process.FieldsName.KeyNfe, typeof(String));
            dt.Columns.Add(Process.FieldsName.DocType, typeof(Int32));
            dt.Columns.Add(Process.FieldsName.CreateDate, typeof(DateTime));
            dt.Columns.Add("ValorNF", typeof(Decimal));
            dt.Columns.Add("FinalidadeNF", typeof(String));
            dt.Columns.Add("ModalidadeFrete", typeof(String));
            dt.Columns.Add("CondicaoPagamento", typeof(String));
            dt.Columns.Add("FormaPagamento", typeof(String));
            if (incluirStatusDocumento)
            {
                dt.Columns.Add(StatusDocumentoFieldName, typeof(String));
            }
            return dt;
        }
    }
}
