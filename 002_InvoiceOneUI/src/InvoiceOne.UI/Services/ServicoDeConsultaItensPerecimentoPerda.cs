/*
 * Builds a DataTable of the authorized items of a set of notes, with columns for QPerecimento and
 * for IBS/CBS amounts and their estorno. It uses the same lookup path as the other item services:
 * the process by ProcessBatchId, company settings by CompanyId, and items from
 * NotaFiscalXmlAutorizadoLeitor, one row per item. The entry columns start at zero and the unit
 * column starts with the note's unit. ItemFornecimentoNaoRealizadoWizard also lives here; its
 * FromDataRow maps rows of the 12-column table from
 * ServicoDeConsultaItensFornecimentoNaoRealizado, not this one.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Settings;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Services
{
    public class ServicoDeConsultaItensPerecimentoPerda
    {
        public DataTable CarregarItensDasNotas(IEnumerable<NotaFiscalReformaTributariaItem> notas)
        {
            var tabela = CriarTabela();

            // A null sequence returns an empty 14-column table. Null notes add nothing.
            foreach (var nota in notas ?? Enumerable.Empty<NotaFiscalReformaTributariaItem>())
            {
                CarregarItensDaNota(nota, tabela);
            }

            return tabela;
        }

        private static void CarregarItensDaNota(NotaFiscalReformaTributariaItem nota, DataTable tabela)
        {
            if (nota == null || tabela == null)
            {
                return;
            }

            foreach (var item in ObterItensAutorizados(nota))
            {
                // Fourteen values in CriarTabela order. VIBS, VCBS, QPerecimento, VIBSEstorno and
                // VCBSEstorno are written as 0, and UPerecimento copies UnidadeNota. The note's
                // IBS, CBS, quantity and unit fill the last four columns.
                tabela.Rows.Add(
                    nota.ProcessBatchId,
                    nota.Serial,
                    item.NItem,
                    item.Descricao,
                    0m,
                    0m,
                    0m,
                    item.UnidadeNota,
                    0m,
                    0m,
                    item.VIBSNota,
                    item.VCBSNota,
                    item.QtdeNota,
                    item.UnidadeNota);
            }
        }

        private static IEnumerable<ItemNotaFiscalXmlAutorizado> ObterItensAutorizados(NotaFiscalReformaTributariaItem nota)
        {
            // With no process for the batch id, the note contributes no rows.
            var processo = DBInvOne.GetByKey<InvoiceOne.DI.Processes.Process>(nota.ProcessBatchId, "Processo");
            if (processo == null)
            {
                return Enumerable.Empty<ItemNotaFiscalXmlAutorizado>();
            }

            // Settings are loaded for each note's own CompanyId. The result is null when the
            // company has no SettingCompany.
            var settingCompany = ObterSetting(nota.CompanyId);
            return NotaFiscalXmlAutorizadoLeitor.ObterItensAutorizados(processo, settingCompany);
        }

        private static SettingCompany ObterSetting(int companyId)
        {
            return DBInvOne
                .GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, companyId))
                .FirstOrDefault();
        }

        private static DataTable CriarTabela()
        {
            // Compared with the fornecimento table, this one adds VIBSEstorno and VCBSEstorno
            // between the entry columns and the note columns. Code that reads these rows must
            // therefore go by column name, not position.
            return new DataTable
            {
                Columns =
                {
                    { "ProcessBatchId", typeof(long) },
                    { "Serial", typeof(int) },
                    { "NItem", typeof(int) },
                    { "Descricao", typeof(string) },
                    { "VIBS", typeof(decimal) },
                    { "VCBS", typeof(decimal) },
                    { "QPerecimento", typeof(decimal) },
                    { "UPerecimento", typeof(string) },
                    { "VIBSEstorno", typeof(decimal) },
                    { "VCBSEstorno", typeof(decimal) },
                    { "VIBSNota", typeof(decimal) },
                    { "VCBSNota", typeof(decimal) },
                    { "QtdeNota", typeof(decimal) },
                    { "UnidadeNota", typeof(string) }
                }
            };
        }
    }

    /// <summary>
    /// Row model whose property names match, one to one, the columns built by
    /// ServicoDeConsultaItensFornecimentoNaoRealizado.CriarTabela.
    /// </summary>
    public class ItemFornecimentoNaoRealizadoWizard
    {
        public long ProcessBatchId { get; set; }
        public int Serial { get; set; }
        public int NItem { get; set; }
        public string Descricao { get; set; }
        public decimal VIBS { get; set; }
        public decimal VCBS { get; set; }
        public decimal QNaoFornecida { get; set; }
        public string UNaoFornecida { get; set; }
        public decimal VIBSNota { get; set; }
        public decimal VCBSNota { get; set; }
        public decimal QtdeNota { get; set; }
        public string UnidadeNota { get; set; }

        /// <summary>
        /// The row must come from a table that has QNaoFornecida and UNaoFornecida, because
        /// Field&lt;T&gt; throws on a missing column. It also throws on a DBNull cell in any long,
        /// int or decimal column.
        /// </summary>
        public static ItemFornecimentoNaoRealizadoWizard FromDataRow(DataRow row)
        {
            return new ItemFornecimentoNaoRealizadoWizard
            {
                ProcessBatchId = row.Field<long>("ProcessBatchId"),
                Serial = row.Field<int>("Serial"),
                NItem = row.Field<int>("NItem"),
                Descricao = row["Descricao"].To<string>(),
                VIBS = row.Field<decimal>("VIBS"),
                VCBS = row.Field<decimal>("VCBS"),
                QNaoFornecida = row.Field<decimal>("QNaoFornecida"),
                UNaoFornecida = row["UNaoFornecida"].To<string>(),
                VIBSNota = row.Field<decimal>("VIBSNota"),
                VCBSNota = row.Field<decimal>("VCBSNota"),
                QtdeNota = row.Field<decimal>("QtdeNota"),
                UnidadeNota = row["UnidadeNota"].To<string>()
            };
        }
    }
}
