/*
 * Maps each additional expense on an incoming document line to the expense group number of the
 * matching expense on its base document line. ObterGruposDoDocumentoBase is the entry point: it
 * reads the base document's expense rows through a per-instance cache and only queries the
 * database on a cache miss. If a query fails, the error is logged and an empty list is used, so
 * the affected expenses get no group.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.DI.SqlDialects;
using TaxOne.DI.Entidades;
using TaxOne.Tipos.Log;
using DataDocumentLine = Nampula.DI.B1.Documents.Line;

namespace InvoiceOne.DI.Importers.Infra
{
    /// <summary>
    /// Serviço encapsulado de vínculo de despesas adicionais de entrada com documentos base.
    /// </summary>
    public class ServicoDeVinculoDaDespesaComDocumentoBase
    {
        private static readonly ILog Log = LogFactory.GetLog<ServicoDeVinculoDaDespesaComDocumentoBase>();

        private readonly Entidade _entidade;
        /// <summary>
        /// Cache keyed by base type and DocEntry. It lives as long as the service instance and is
        /// never evicted, so one instance should serve one import run.
        /// </summary>
        private readonly Dictionary<string, List<DespesaDaLinhaBase>> _despesasPorDocumentoBase = new Dictionary<string, List<DespesaDaLinhaBase>>();

        /// <summary>
        /// Instancia o serviço.
        /// </summary>
        public ServicoDeVinculoDaDespesaComDocumentoBase(Entidade entidade)
        {
            _entidade = entidade;
        }

        /// <summary>
        /// Obtém os grupos de despesas adicionais da linha de pedido/nota de entrada conforme a linha do documento base.
        /// Quando a linha possui documento base, o grupo de despesas adicionais deve ser igual ao da linha do pedido original.
        /// </summary>
        public Dictionary<DocumentLinesAdditionalExpenses, int> ObterGruposDoDocumentoBase(DataDocumentLine linha, IEnumerable<DocumentLinesAdditionalExpenses> despesasDaLinha)
        {
            Dictionary<DocumentLinesAdditionalExpenses, int> grupos = new Dictionary<DocumentLinesAdditionalExpenses, int>();

            // A line without a base type, or with a DocEntry of zero or less, returns an empty
            // dictionary without querying.
            if (linha.BaseType == eDocumentObjectType.None || linha.BaseEntry <= 0)
            {
                return grupos;
            }

            // ToList makes a private copy, so the Remove below never changes the cached list
            // shared with later lines.
            List<DespesaDaLinhaBase> despesasDisponiveis = ObterDespesasDoDocumentoBase(linha.BaseType, linha.BaseEntry)
                                                           .Where(despesa => despesa.LineNum == linha.BaseLine)
                                                           .ToList();

            foreach (DocumentLinesAdditionalExpenses despesa in despesasDaLinha)
            {
                // Matches on expense code only. The rows are sorted by LineNum then GroupNum, so
                // the lowest remaining group wins.
                DespesaDaLinhaBase despesaDoDocumentoBase = despesasDisponiveis.FirstOrDefault(d => d.ExpnsCode == despesa.ExpnsCode);

                if (despesaDoDocumentoBase != null)
                {
                    // Removing the used row makes repeated codes take different base rows. For
                    // example, two code-5 expenses against base rows in groups 1 and 2 get 1 and
                    // 2, and a third gets no entry. Expenses without a match are left out of the
                    // result.
                    despesasDisponiveis.Remove(despesaDoDocumentoBase);
                    grupos[despesa] = despesaDoDocumentoBase.GroupNum;
                }
            }

            return grupos;
        }

        private List<DespesaDaLinhaBase> ObterDespesasDoDocumentoBase(eDocumentObjectType tipoBase, int docEntryBase)
        {
            // The key joins the enum's string form and the DocEntry with a pipe, so the same
            // DocEntry under different base types is cached separately.
            string chave = string.Format("{0}|{1}", tipoBase, docEntryBase);

            List<DespesaDaLinhaBase> despesas;

            if (_despesasPorDocumentoBase.TryGetValue(chave, out despesas))
            {
                return despesas;
            }

            despesas = ConsultarDespesasDoDocumentoBase(tipoBase, docEntryBase);
            // An empty result from a failed query is cached too, so the query is not retried for
            // that key.
            _despesasPorDocumentoBase[chave] = despesas;

            return despesas;
        }

        private List<DespesaDaLinhaBase> ConsultarDespesasDoDocumentoBase(eDocumentObjectType tipoBase, int docEntryBase)
        {
            try
            {
                ISqlQueryGenerator generator = Nampula.DI.SqlDialects.SqlDialectFactory.Generator;

                // The expense table name depends on the base document type, so it is built from an
                // instance for that type.
                DocumentLinesAdditionalExpenses tabelaInstanciada = new DocumentLinesAdditionalExpenses(_entidade.CompanyDb, tipoBase);
                string tableName = tabelaInstanciada.TableName;
                string tableNameWithDB = generator.MakeFullTableName(_entidade.CompanyDb, tableName);

                // Column names are quoted by the SQL dialect, and only rows with Status 'O' are
                // returned. docEntryBase is an int, so it is formatted directly into the text.
                string query = "Select " + generator.SetQuote("LineNum") + ", " +
                               generator.SetQuote("GroupNum") + ", " +
                               generator.SetQuote("ExpnsCode") +
                               " From " + tableNameWithDB +
                               " " +
                               string.Format("Where {0} = {1} ", generator.SetQuote("DocEntry"), docEntryBase) +
                               "And " + generator.SetQuote("Status") + " = 'O'";

                // Columns are read by position 0, 1 and 2, which must follow the order of the
                // select list.
                return Connection.Instance.SqlServerQuery(query).Rows.Cast<DataRow>()
                    .Select(registro => new DespesaDaLinhaBase
                    {
                        LineNum = Convert.ToInt32(registro[0]),
                        GroupNum = Convert.ToInt32(registro[1]),
                        ExpnsCode = Convert.ToInt32(registro[2])
                    })
                    .OrderBy(despesa => despesa.LineNum)
                    .ThenBy(despesa => despesa.GroupNum)
                    .ToList();
            }
            catch (Exception ex)
            {
                // Any exception, including a conversion error, ends up here and yields an empty
                // list instead of being thrown.
                Log.Warn("[Despesa adicional] Não foi possível consultar as despesas do documento base [" + tipoBase + "] [" + docEntryBase + "]. As despesas serão lançadas sem vínculo com o documento base.", ex);
                return new List<DespesaDaLinhaBase>();
            }
        }

        private class DespesaDaLinhaBase
        {
            public int LineNum { get; set; }
            public int GroupNum { get; set; }
            public int ExpnsCode { get; set; }
        }
    }
}
