/*
 * Fills foreign currency and exchange rate on a document's lines from the document it was based
 * on. PreencherMoedaETaxaNasLinhas drives the flow. It reads the base document's currency, date
 * and rate through TryObterDadosMoedaDocBase and stops unless EhMoedaEstrangeira reports a foreign
 * currency. It then stamps that currency on every non-deleted line and, for lines without a
 * positive rate, asks ObterTaxaDeCambio for a rate. That method tries the rate table on the
 * document date, then on the base date, then falls back to the base document's stored rate.
 */
#region Usings

using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.DI.SqlDialects;

using System;
using System.Data;
using System.Linq;
using System.Text;

using TaxOne.Tipos;

#endregion

namespace InvoiceOne.DI.Importers.Infra
{
    public class ServicoDeMoedaDoDocumento
    {
        public const string MOEDA_LOCAL = "R$";
        public const string MOEDA_LOCAL_BRL = "BRL";

        /// <summary>
        /// Blank or null input counts as local, and the "R$" and "BRL" checks ignore case, so "brl"
        /// is also local.
        /// </summary>
        public bool EhMoedaEstrangeira(string moeda)
        {
            return !string.IsNullOrWhiteSpace(moeda)
                   && !moeda.Equals(MOEDA_LOCAL_BRL, StringComparison.OrdinalIgnoreCase)
                   && !moeda.Equals(MOEDA_LOCAL, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Out values start as empty, MinValue and 0, which callers treat as missing.
        /// </summary>
        public bool TryObterDadosMoedaDocBase(Document doc,
                                              string companyDb,
                                              out string moeda,
                                              out DateTime dataDocumento,
                                              out decimal taxaCambioDocBase)
        {
            moeda = string.Empty;
            dataDocumento = DateTime.MinValue;
            taxaCambioDocBase = 0;

            // Only the first line that has both a base entry and a base type decides which base
            // document is read.
            var linhaBase = doc.Lines.FirstOrDefault(c => c.BaseEntry > 0 && c.BaseType != 0);

            if (linhaBase == null)
            {
                return false;
            }

            var documentPrefix = DocumentObjectType.GetTableNameSufix(linhaBase.BaseType);

            var queryGenerator = SqlDialectFactory.Generator;
            // The header table name is "O" followed by the suffix for the base type.
            var fullTableName = queryGenerator.MakeFullTableName(companyDb, "O" + documentPrefix);

            var query = new StringBuilder($@"Select {queryGenerator.SetQuote("DocCur")} as {queryGenerator.SetQuote("DocCur")}, {queryGenerator.SetQuote("DocDate")} as {queryGenerator.SetQuote("DocDate")}, {queryGenerator.SetQuote("DocRate")} as {queryGenerator.SetQuote("DocRate")} From {fullTableName} " +
                                          $"Where {queryGenerator.SetQuote("DocEntry")} = {linhaBase.BaseEntry}");

            var tabela = Connection.Instance.SqlServerQuery(query.ToString());

            if (tabela.Rows.Count == 0)
            {
                return false;
            }

            var linha = tabela.Rows[0];

            moeda = linha.IsNull("DocCur") ? string.Empty : linha.Field<string>("DocCur");
            dataDocumento = linha.IsNull("DocDate") ? DateTime.MinValue : linha.Field<DateTime>("DocDate");
            taxaCambioDocBase = linha.IsNull("DocRate") ? 0 : linha.Field<decimal>("DocRate");

            // When the row exists but its currency is blank, the out values are still filled and
            // the method returns false.
            return !string.IsNullOrWhiteSpace(moeda);
        }

        public double ObterTaxaCambioPorData(string companyDb, string moeda, DateTime dataDocumento)
        {
            // Returns 0 before querying if either the date or the currency is missing, so callers
            // see the same "no rate" value as a failed lookup.
            if (dataDocumento == DateTime.MinValue || string.IsNullOrWhiteSpace(moeda))
            {
                return 0;
            }

            // Doubling single quotes keeps the currency code inside its SQL string literal.
            var moedaSql = moeda.Replace("'", "''");

            var queryGenerator = SqlDialectFactory.Generator;
            var tabelaTaxas = queryGenerator.MakeFullTableName(companyDb, "ORTT");

            var query = $"Select {queryGenerator.SetQuote("Rate")} From {tabelaTaxas} " +
                        $"Where {queryGenerator.SetQuote("Currency")} = '{moedaSql}' And {queryGenerator.SetQuote("RateDate")} = {FormatarDataParaSql(dataDocumento)}";

            return Connection.Instance.SqlExecuteScalar<decimal>(query).To<double>();
        }

        private static string FormatarDataParaSql(DateTime data)
        {
            // Off HANA the sortable "s" format is used, with the time part zeroed by Date; on HANA
            // only the date portion is sent.
            if (!Connection.Instance.IsHana)
            {
                return "'" + data.Date.ToString("s", System.Globalization.CultureInfo.InvariantCulture) + "'";
            }

            return "'" + data.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "'";
        }

        public double ObterTaxaDeCambio(string companyDb,
                                        string moeda,
                                        DateTime dataDocumento,
                                        DateTime dataDocumentoBase,
                                        decimal taxaCambioDocBase)
        {
            // A rate of 0 or less counts as missing. For example, 0 on the document date and 5.2
            // on the base date gives 5.2. If both dates give 0 and the base rate is 5.1, the
            // result is 5.1.
            var taxa = ObterTaxaCambioPorData(companyDb, moeda, dataDocumento);

            if (taxa <= 0)
            {
                taxa = ObterTaxaCambioPorData(companyDb, moeda, dataDocumentoBase);
            }

            if (taxa <= 0 && taxaCambioDocBase > 0)
            {
                taxa = taxaCambioDocBase.To<double>();
            }

            return taxa;
        }

        public decimal ObterTaxaInformadaNasLinhas(Document doc)
        {
            // Deleted lines are skipped, and 0 means no line has a positive rate.
            return doc.Lines
                .FirstOrDefault(c => c.StateRecord != eState.Delete && c.Rate > 0)
                ?.Rate ?? 0;
        }

        public void PreencherMoedaETaxaNasLinhas(Document doc, string companyDb)
        {
            if (!TryObterDadosMoedaDocBase(doc, companyDb, out var moeda, out var dataDocumentoBase, out var taxaCambioDocBase))
            {
                return;
            }

            if (!EhMoedaEstrangeira(moeda))
            {
                return;
            }

            var linhas = doc.Lines
                .Where(c => c.StateRecord != eState.Delete)
                .ToList();

            // Lines are split before the currency is written, so lines that already had a positive
            // rate keep it.
            var linhasSemTaxa = linhas
                .Where(c => c.Rate <= 0)
                .ToList();

            // The currency is set even when no rate is found later.
            foreach (var linha in linhas)
            {
                linha.Currency = moeda;
            }

            if (!linhasSemTaxa.Any())
            {
                return;
            }

            var taxaDeCambio = ObterTaxaDeCambio(companyDb, moeda, doc.DocDate, dataDocumentoBase, taxaCambioDocBase)
                .To<decimal>();

            // If every fallback gives no rate, the lines without one are left at their old value.
            if (taxaDeCambio <= 0)
            {
                return;
            }

            foreach (var linha in linhasSemTaxa)
            {
                linha.Rate = taxaDeCambio;
            }
        }
    }
}
