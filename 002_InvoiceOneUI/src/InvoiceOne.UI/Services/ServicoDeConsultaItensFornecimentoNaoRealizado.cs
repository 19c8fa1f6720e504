/*
 * Builds a DataTable of the authorized items of a set of notes, with VIBS, VCBS, QNaoFornecida and
 * UNaoFornecida columns for each item. The note's own IBS, CBS, quantity and unit sit beside them
 * in the *Nota columns. Each note's process and company settings are loaded, and its items are
 * read through NotaFiscalXmlAutorizadoLeitor, one row per item.
 * ItemFornecimentoNaoRealizadoWizard.FromDataRow reads these same 12 column names back.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Settings;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Services
{
    public class ServicoDeConsultaItensFornecimentoNaoRealizado
    {
        public DataTable CarregarItensDasNotas(IEnumerable<NotaFiscalReformaTributariaItem> notas)
        {
            var tabela = CriarTabela();

            // A null sequence gives an empty 12-column table. Null notes inside it are skipped by
            // CarregarItensDaNota.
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
                // Values go in by position in CriarTabela order. VIBS, VCBS and QNaoFornecida
                // start at 0 and UNaoFornecida starts as the note's unit. For example, an item
                // with QtdeNota 10 and unit "UN" gives QNaoFornecida 0, UNaoFornecida "UN",
                // QtdeNota 10.
                tabela.Rows.Add(
                    nota.ProcessBatchId,
                    nota.Serial,
                    item.NItem,
                    item.Descricao,
                    0m,
                    0m,
                    0m,
                    item.UnidadeNota,
                    item.VIBSNota,
                    item.VCBSNota,
                    item.QtdeNota,
                    item.UnidadeNota);
            }
        }

        private static IEnumerable<ItemNotaFiscalXmlAutorizado> ObterItensAutorizados(NotaFiscalReformaTributariaItem nota)
        {
            // A missing process leaves the note without rows rather than throwing.
            var processo = DBInvOne.GetByKey<InvoiceOne.DI.Processes.Process>(nota.ProcessBatchId, "Processo");
            if (processo == null)
            {
                return Enumerable.Empty<ItemNotaFiscalXmlAutorizado>();
            }

            var settingCompany = ObterSetting(nota.CompanyId);
            return NotaFiscalXmlAutorizadoLeitor.ObterItensAutorizados(processo, settingCompany);
        }

        private static SettingCompany ObterSetting(int companyId)
        {
            // Returns the first matching company setting, or null if none exists.
            return DBInvOne
                .GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, companyId))
                .FirstOrDefault();
        }

        private static DataTable CriarTabela()
        {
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
                    { "QNaoFornecida", typeof(decimal) },
                    { "UNaoFornecida", typeof(string) },
                    { "VIBSNota", typeof(decimal) },
                    { "VCBSNota", typeof(decimal) },
                    { "QtdeNota", typeof(decimal) },
                    { "UnidadeNota", typeof(string) }
                }
            };
        }
    }
}
