/*
 * Converts the rows of a DataTable read from a spreadsheet into EconfGeracaoLoteLinha records for
 * batch generation. Mapear walks the rows, skips rows whose cells are all blank, requires a
 * nonzero note number, and fills each field through typed readers. Each reader finds its column by
 * header via LocalizarColuna, which ignores case, spaces, underscores and hyphens. Numbers,
 * decimals and dates are parsed leniently across invariant and pt-BR formats and fall back to zero
 * or default instead of failing. The three CNPJ fields are then stripped of special characters.
 */
using InvoiceOne.DI.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Events.Econf
{
    /// <summary>
    /// Classe responsável por mapear a planilha de referência da rotina de geração de lote.
    /// </summary>
    public static class EconfGeracaoLoteExcelMapper
    {
        /// <summary>
        /// Realiza o mapeamento da planilha de referência para a lista de linhas da geração de lote.
        /// </summary>
        /// <param name="dataTable">Planilha Excel.</param>
        /// <returns>Lista com os registros a serem avaliados.</returns>
        public static List<EconfGeracaoLoteLinha> Mapear(DataTable dataTable)
        {
            if (dataTable == null)
                throw new ArgumentNullException(nameof(dataTable));

            var retorno = new List<EconfGeracaoLoteLinha>();

            foreach (DataRow row in dataTable.Rows)
            {
                if (LinhaVazia(row))
                    continue;

                // A missing column, a blank cell and unparseable text all give 0 here, so any of
                // them aborts the whole mapping with an exception and discards rows already
                // mapped.
                var serial = ObterInteiro(row, "Número da Nota");

                if (serial == 0)
                    throw new Exception("Planilha inválida: coluna 'Número da Nota' não informada.");

                var linha = new EconfGeracaoLoteLinha
                {
                    Serial = serial,
                    PaymentType = ObterTipoPagamento(ObterTexto(row, "Meio de Pagamento")),
                    PaymentIndicator = ObterTexto(row, "Indicador de Pagamento"),
                    PaymentValue = ObterDecimal(row, "Valor de Pagamento"),
                    PaymentDate = ObterData(row, "Data de Pagamento", "Data do Pagamento"),
                    PaymentDescription = ObterTexto(row, "Descrição Pagamento"),
                    CNPJProcessor = ObterTexto(row, "CNPJ Processador de pagamento"),
                    StateProcessor = ObterTexto(row, "UF do Processador de Pagamento"),
                    FinancialInstitutionCNPJ = ObterTexto(row, "CNPJ da Instituição Financeira"),
                    BeneficiaryCNPJ = ObterTexto(row, "CNPJ do beneficiário"),
                    BeneficiaryState = ObterTexto(row, "UF do beneficiário"),
                    CardOperatorCode = ObterTexto(row, "Código da Operadora do cartão"),
                    TransactionAuthorizationNumber = ObterTexto(row, "Número de autorização transação")
                };

                // The CNPJs are cleaned after construction. The null-conditional leaves null, from
                // a missing column, untouched.
                linha.CNPJProcessor = linha.CNPJProcessor?.RemoverCaracteresEspeciais();
                linha.FinancialInstitutionCNPJ = linha.FinancialInstitutionCNPJ?.RemoverCaracteresEspeciais();
                linha.BeneficiaryCNPJ = linha.BeneficiaryCNPJ?.RemoverCaracteresEspeciais();

                retorno.Add(linha);
            }

            return retorno;
        }

        /// <summary>
        /// Converte o meio de pagamento vindo do Excel em número e também aceita a descrição do enum.
        /// </summary>
        /// <param name="value">Texto informado na planilha.</param>
        /// <returns>Número do tipo de pagamento.</returns>
        public static int ObterTipoPagamento(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return 0;

            // Numeric text such as " 3 " returns 3 directly, without checking that 3 is a defined
            // PaymentTypeEnum value.
            if (int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var valorNumerico))
                return valorNumerico;

            var valorTexto = value.Trim();

            // Other text is compared case-insensitively with each member's description in enum
            // value order. The first match wins, and no match yields 0, the same as blank input.
            foreach (PaymentTypeEnum item in Enum.GetValues(typeof(PaymentTypeEnum)))
            {
                if (string.Equals(item.GetDescription(), valorTexto, StringComparison.OrdinalIgnoreCase))
                    return (int)item;
            }

            return 0;
        }

        private static bool LinhaVazia(DataRow row)
        {
            if (row == null)
                return true;

            // A row is empty only when every cell is null or whitespace after ToString. DBNull
            // cells count as blank because their text is empty.
            foreach (var valor in row.ItemArray)
            {
                if (valor != null && !string.IsNullOrWhiteSpace(valor.ToString()))
                    return false;
            }

            return true;
        }

        private static string ObterTexto(DataRow row, params string[] names)
        {
            var column = LocalizarColuna(row?.Table, names);
            // Returns null only when no column matches. Otherwise the cell text is returned
            // trimmed.
            return column == null ? null : row[column]?.ToString()?.Trim();
        }

        private static int ObterInteiro(DataRow row, params string[] names)
        {
            var valor = ObterTexto(row, names);

            if (string.IsNullOrWhiteSpace(valor))
                return 0;

            // NumberStyles.Integer allows no group separators, so "1.234" fails under both
            // cultures and yields 0.
            if (int.TryParse(valor, NumberStyles.Integer, CultureInfo.InvariantCulture, out var inteiroInvariant))
                return inteiroInvariant;

            if (int.TryParse(valor, NumberStyles.Integer, CultureInfo.CurrentCulture, out var inteiroAtual))
                return inteiroAtual;

            return 0;
        }

        private static DateTime ObterData(DataRow row, params string[] names)
        {
            var column = LocalizarColuna(row?.Table, names);

            if (column == null)
                return default;

            var valor = row[column];

            if (valor == null || valor == DBNull.Value)
                return default;

            // Cells that already hold a DateTime keep only the date part. Doubles are read as OLE
            // Automation serial dates, so 45000.5 becomes serial day 45000 at midnight.
            if (valor is DateTime dateTime)
                return dateTime.Date;

            if (valor is double oaDate)
                return DateTime.FromOADate(oaDate).Date;

            var texto = valor.ToString()?.Trim();

            if (string.IsNullOrWhiteSpace(texto))
                return default;

            // Day-first pt-BR parsing is tried before invariant month-first parsing. A text whose
            // first part exceeds 12, read day-first, fails pt-BR and may succeed under invariant.
            // Text that fails both returns DateTime.MinValue.
            if (DateTime.TryParse(texto, new CultureInfo("pt-BR"), DateTimeStyles.None, out var dataBr))
                return dataBr.Date;

            if (DateTime.TryParse(texto, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dataInv))
                return dataInv.Date;

            return default;
        }

        private static decimal ObterDecimal(DataRow row, params string[] names)
        {
            var valor = ObterTexto(row, names);

            if (string.IsNullOrWhiteSpace(valor))
                return 0M;

            // A comma switches to pt-BR, so "1.234,56" gives 1234.56. Without a comma the
            // invariant culture reads "1.234" as 1.234, not 1234.
            if (valor.Contains(",") && decimal.TryParse(valor, NumberStyles.Any, new CultureInfo("pt-BR"), out var decimalBr))
                return decimalBr;

            if (decimal.TryParse(valor, NumberStyles.Any, CultureInfo.InvariantCulture, out var decimalInv))
                return decimalInv;

            // Last try for comma-free text that invariant rejects, such as text carrying the pt-BR
            // currency symbol. Unparseable text gives 0.
            if (decimal.TryParse(valor, NumberStyles.Any, new CultureInfo("pt-BR"), out var decimalBrSemVirgula))
                return decimalBrSemVirgula;

            return 0M;
        }

        private static DataColumn LocalizarColuna(DataTable table, params string[] names)
        {
            if (table?.Columns == null)
                return null;

            // Aliases are normalized like headers, and blank aliases are dropped. The first table
            // column whose normalized name is in the set is returned.
            var aliases = new HashSet<string>(
                names.Where(n => !string.IsNullOrWhiteSpace(n)).Select(NormalizarNomeColuna),
                StringComparer.OrdinalIgnoreCase);

            foreach (DataColumn column in table.Columns)
            {
                if (aliases.Contains(NormalizarNomeColuna(column.ColumnName)))
                    return column;
            }

            return null;
        }

        private static string NormalizarNomeColuna(string value)
        {
            if (value == null)
                return string.Empty;

            // "Data_de-Pagamento" and "data de pagamento" both become "DATADEPAGAMENTO". Accents
            // are kept, so "Numero da Nota" would not match "Número da Nota".
            return value
                .Trim()
                .Replace(" ", string.Empty)
                .Replace("_", string.Empty)
                .Replace("-", string.Empty)
                .ToUpperInvariant();
        }
    }
}
