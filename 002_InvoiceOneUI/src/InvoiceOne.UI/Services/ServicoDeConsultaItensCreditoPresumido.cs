/*
 * Builds a DataTable with one row for each authorized item of a set of notes, and turns those rows
 * back into ItemCreditoPresumidoWizard objects. CarregarItensDasNotas creates the fixed 14-column
 * schema. For each note it then loads the process by ProcessBatchId and the company settings by
 * CompanyId, gets the items from NotaFiscalXmlAutorizadoLeitor and appends one row per item. Rows
 * are added by position, so the column order in CriarTabela and the value order in
 * CarregarItensDaNota must stay in step. FromDataRow reads the same columns back by name.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Settings;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Services
{
    public class ItemCreditoPresumidoWizard
    {
        public long ProcessBatchId { get; set; }

        public int Serial { get; set; }

        public int NItem { get; set; }

        public string Descricao { get; set; }

        /// <summary>
        /// Editable base. CarregarItensDaNota starts it, and CCredPres, from the note's own base
        /// and code, the same values stored in VBCCredPresNota and CCredPresNota.
        /// </summary>
        public decimal VBCCredPres { get; set; }

        public string CCredPres { get; set; }

        public decimal PCredPresIBS { get; set; }

        public decimal VCredPresIBS { get; set; }

        public decimal VCredPresCondSusIBS { get; set; }

        public decimal PCredPresCBS { get; set; }

        public decimal VCredPresCBS { get; set; }

        public decimal VCredPresCondSusCBS { get; set; }

        public decimal VBCCredPresNota { get; set; }

        public string CCredPresNota { get; set; }

        /// <summary>
        /// Reads each column by name, so it works on any row whose table uses the CriarTabela
        /// names. Field&lt;T&gt; with a non-nullable T such as long, int or decimal throws on a
        /// DBNull cell, so every numeric column must hold a value.
        /// </summary>
        public static ItemCreditoPresumidoWizard FromDataRow(DataRow row)
        {
            return new ItemCreditoPresumidoWizard
            {
                ProcessBatchId = row.Field<long>("ProcessBatchId"),
                Serial = row.Field<int>("Serial"),
                NItem = row.Field<int>("NItem"),
                Descricao = row["Descricao"].To<string>(),
                VBCCredPres = row.Field<decimal>("VBCCredPres"),
                CCredPres = row["CCredPres"].To<string>(),
                PCredPresIBS = row.Field<decimal>("PCredPresIBS"),
                VCredPresIBS = row.Field<decimal>("VCredPresIBS"),
                VCredPresCondSusIBS = row.Field<decimal>("VCredPresCondSusIBS"),
                PCredPresCBS = row.Field<decimal>("PCredPresCBS"),
                VCredPresCBS = row.Field<decimal>("VCredPresCBS"),
                VCredPresCondSusCBS = row.Field<decimal>("VCredPresCondSusCBS"),
                VBCCredPresNota = row.Field<decimal>("VBCCredPresNota"),
                CCredPresNota = row["CCredPresNota"].To<string>()
            };
        }
    }

    public class ServicoDeConsultaItensCreditoPresumido
    {
        public DataTable CarregarItensDasNotas(IEnumerable<NotaFiscalReformaTributariaItem> notas)
        {
            var tabela = CriarTabela();

            // A null notes sequence gives an empty table that still has all 14 columns, rather
            // than throwing.
            foreach (var nota in notas ?? Enumerable.Empty<NotaFiscalReformaTributariaItem>())
            {
                CarregarItensDaNota(nota, tabela);
            }

            return tabela;
        }

        private static void CarregarItensDaNota(NotaFiscalReformaTributariaItem nota, DataTable tabela)
        {
            // A null note adds no rows, so null elements in the input are simply passed over.
            if (nota == null || tabela == null)
            {
                return;
            }

            foreach (var item in ObterItensAutorizados(nota))
            {
                // Fourteen values in CriarTabela order. The first base/code pair gets the same
                // note values as the last pair, so the editable columns start equal to the note's.
                // A null code becomes an empty string in both code columns.
                tabela.Rows.Add(
                    nota.ProcessBatchId,
                    nota.Serial,
                    item.NItem,
                    item.Descricao,
                    item.VBCCredPresNota,
                    item.CCredPresNota ?? string.Empty,
                    item.PCredPresIBS,
                    item.VCredPresIBS,
                    item.VCredPresCondSusIBS,
                    item.PCredPresCBS,
                    item.VCredPresCBS,
                    item.VCredPresCondSusCBS,
                    item.VBCCredPresNota,
                    item.CCredPresNota ?? string.Empty);
            }
        }

        private static IEnumerable<ItemNotaFiscalXmlAutorizado> ObterItensAutorizados(NotaFiscalReformaTributariaItem nota)
        {
            // If no process exists for the note's ProcessBatchId, the note adds no rows instead of
            // failing.
            var processo = DBInvOne.GetByKey<InvoiceOne.DI.Processes.Process>(nota.ProcessBatchId, "Processo");
            if (processo == null)
            {
                return Enumerable.Empty<ItemNotaFiscalXmlAutorizado>();
            }

            // Settings are looked up again for each note, so notes from different companies are
            // read with their own company's settings.
            var settingCompany = ObterSetting(nota.CompanyId);
            return NotaFiscalXmlAutorizadoLeitor.ObterItensAutorizados(processo, settingCompany);
        }

        private static SettingCompany ObterSetting(int companyId)
        {
            // Returns the first SettingCompany whose CompanyId matches, or null when none does.
            // That null is passed to the reader as it is.
            return DBInvOne
                .GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, companyId))
                .FirstOrDefault();
        }

        private static DataTable CriarTabela()
        {
            // Column names must match those read by ItemCreditoPresumidoWizard.FromDataRow.
            return new DataTable
            {
                Columns =
                {
                    { "ProcessBatchId", typeof(long) },
                    { "Serial", typeof(int) },
                    { "NItem", typeof(int) },
                    { "Descricao", typeof(string) },
                    { "VBCCredPres", typeof(decimal) },
                    { "CCredPres", typeof(string) },
                    { "PCredPresIBS", typeof(decimal) },
                    { "VCredPresIBS", typeof(decimal) },
                    { "VCredPresCondSusIBS", typeof(decimal) },
                    { "PCredPresCBS", typeof(decimal) },
                    { "VCredPresCBS", typeof(decimal) },
                    { "VCredPresCondSusCBS", typeof(decimal) },
                    { "VBCCredPresNota", typeof(decimal) },
                    { "CCredPresNota", typeof(string) }
                }
            };
        }
    }
}
