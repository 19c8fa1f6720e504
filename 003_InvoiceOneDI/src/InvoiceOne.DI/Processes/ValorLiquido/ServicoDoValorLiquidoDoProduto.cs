/*
 * Computes a net product value for each invoice line by subtracting the taxes included in its
 * product value. It can then write changed values to the U_TX_vProdLiq column of each line's
 * table. CalcularEGravar calculates every line whenever the invoice reports a net value, but
 * writes only under the conditions in PodeGravar. The write groups lines by table and skips tables
 * without the column. It compares each line with the stored value for its LineNum and sends one
 * CASE update per table for the lines that differ. Write failures are logged and not rethrown.
 */
using InvoiceOne.DI.Models;
using TaxOne.Tipos.Log;

using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Linq;
using System;
using Nampula.DI;
using Nampula.DI.SqlDialects;
using System.Globalization;

namespace InvoiceOne.DI.Processes.ValorLiquido
{
    public class ServicoDoValorLiquidoDoProduto
    {
        private static readonly ILog LOG = LogFactory.GetLog<ServicoDoValorLiquidoDoProduto>();
        /// <summary>
        /// Net unit value is rounded to this many decimal places, unlike the two places used for
        /// every monetary amount here.
        /// </summary>
        public const int CasasDecimaisDoValorUnitario = 10;

        public void CalcularEGravar(NotaFiscal notaFiscal, Process process, bool autorizacao)
        {
            if (!notaFiscal.InformaValorLiquido())
            {
                return;
            }

            // Lines are calculated before the write check, so they carry net values in memory even
            // when nothing is persisted.
            notaFiscal.Linhas.ForEach(Calcular);

            if (!PodeGravar(process, autorizacao))
            {
                return;
            }
            // Any exception from reading or updating the database is logged with the DocEntry and
            // swallowed, so the caller continues.
            try
            {
                Gravar(notaFiscal);
            }
            catch (Exception ex)
            {
                LOG.Error($"Erro ao gravar o valor líquido do produto do documento {notaFiscal.DocEntry}.", ex);
            }
        }

        private static bool PodeGravar(Process process, bool autorizacao)
        {
            // A write needs all three: an authorization run, no protocol number yet (null, empty
            // or whitespace), and a status other than Authorized.
            return autorizacao
                && string.IsNullOrWhiteSpace(process.ProtocolNumber)
                && (process.StatusIdEnum != ProcessStatusEnum.Authorized);
        }

        internal static void Calcular(NotaFiscalLinha linha)
        {
            // Example: ValorProduto 100.005 rounds away from zero to 100.01; with ICMS 18.00, PIS
            // 1.65 and COFINS 7.60, the taxes total 27.25 and the net value is 72.76. A result
            // below zero is clamped to 0.
            decimal valorBasico = Arredondar(linha.ValorProduto);
            linha.ValorLiquido = Math.Max(0, valorBasico - ObterTributosIncluidosNoValorDoProduto(linha));
            // Example: 72.76 over quantity 3 gives 24.2533333333; with zero or negative quantity
            // the unit value equals the total.
            linha.ValorUnitarioLiquido = linha.QuantidadeCom > 0
                ? Math.Round(linha.ValorLiquido / linha.QuantidadeCom, CasasDecimaisDoValorUnitario, MidpointRounding.AwayFromZero)
                : linha.ValorLiquido;
        }

        private static decimal ObterTributosIncluidosNoValorDoProduto(NotaFiscalLinha linha)
        {
            // Each tax is rounded to two places before summing, so the total is a sum of rounded
            // values. A missing tax counts as zero.
            return ValorDo(linha.Icms)
                + ValorDo(linha.ICMSFCombatePobreza)
                + ValorDo(linha.IcmsMonofasico)
                + ValorDo(linha.Pis)
                + ValorDo(linha.Cofins)
                + ValorDo(linha.Iss)
                + ObterDiferencialDeAliquota(linha);
        }

        private static decimal ObterDiferencialDeAliquota(NotaFiscalLinha linha)
        {
            var icmsInterestadual = linha.IcmsOperacoesInterstaduais;
            // The interstate difference counts only when the line is flagged for it and its data
            // is present.
            if (!linha.InformarIcmsOperacaoInterestadual || icmsInterestadual == null)
            {
                return 0;
            }

            // Adds the destination state's share and the poverty-fund amount, each rounded to two
            // places.
            return Arredondar(icmsInterestadual.ValorIcmsPartilhaUfDestinatario)
                + Arredondar(icmsInterestadual.ValorIcmsFundoCombatePobreza);
        }

        private static decimal ValorDo(NotaFiscalImposto imposto)
        {
            return imposto != null
                ? Arredondar(imposto.ValorImposto)
                : 0;
        }

        private static decimal Arredondar(decimal valor)
        {
            return Math.Round(valor, 2, MidpointRounding.AwayFromZero);
        }

        private static void Gravar(NotaFiscal notaFiscal)
        {
            // Lines without a TableName are not written.
            var comValorLiquido = notaFiscal.Linhas.Where(c => !string.IsNullOrEmpty(c.TableName));

            foreach (var linhasDaTabela in comValorLiquido.GroupBy(c => c.TableName))
            {
                // The column is checked per table, so tables that lack it are skipped silently.
                if (!Connection.Instance.ExistsColumn(notaFiscal.CompanyDb, linhasDaTabela.Key, "U_TX_vProdLiq"))
                {
                    continue;
                }
                var valoresGravados = ObterValoresGravados(notaFiscal.CompanyDb, linhasDaTabela.Key, notaFiscal.DocEntry);
                // For a LineNum that repeats, the first line is kept. A line is updated when it
                // has no stored row, a null stored value, or a stored value whose two-place
                // rounding differs from the computed one.
                var linhasComValorAlterado = linhasDaTabela
                    .GroupBy(l => l.LineNum)
                    .Select(c => c.First())
                    .Where(c => !valoresGravados.TryGetValue(c.LineNum, out decimal? valorGravado) || valorGravado == null || Arredondar(valorGravado.Value) != c.ValorLiquido)
                    .ToList();
                if (!linhasComValorAlterado.Any())
                {
                    continue;
                }
                AtualizarValoresDasLinhas(notaFiscal.CompanyDb, linhasDaTabela.Key, notaFiscal.DocEntry, linhasComValorAlterado);
            }
        }

        private static Dictionary<int, decimal?> ObterValoresGravados(string companyDb, string tabela, int docEntry)
        {
            ISqlQueryGenerator qb = SqlDialectFactory.Generator;
            string query = "Select " + qb.SetQuote("LineNum") + ", " + qb.SetQuote("U_TX_vProdLiq")
                + " From " + qb.MakeFullTableName(companyDb, tabela) + string.Format(" Where {0} = {1}", qb.SetQuote("DocEntry"), docEntry);

            var dataTable = Connection.Instance.SqlServerQuery(query, null);
            // Keys are LineNum. Duplicate LineNum rows would make ToDictionary throw, and
            // CalcularEGravar logs that.
            return dataTable.Rows.Cast<DataRow>().ToDictionary(
                c => Convert.ToInt32(c[0]),
                c => c[1] == DBNull.Value ? (decimal?)null : Convert.ToDecimal(c[1]))
            ;
        }

        private static void AtualizarValoresDasLinhas(string companyDb, string tabela, int docEntry, List<NotaFiscalLinha> linhas)
        {
            ISqlQueryGenerator qb = SqlDialectFactory.Generator;
            string numeroDaLinha = qb.SetQuote("LineNum");
            var casas = linhas.Select(c => $" When {c.LineNum} Then {c.ValorLiquido.ToString(CultureInfo.InvariantCulture)}");
            string update = "Update " + qb.MakeFullTableName(companyDb, tabela)
                + " Set " + qb.SetQuote("U_TX_vProdLiq") + " = Case " + numeroDaLinha + string.Join("", casas) + " End"
                + string.Format(" Where {0} = {1}", qb.SetQuote("DocEntry"), docEntry)
                + " And " + numeroDaLinha + " In (" + string.Join(", ", linhas.Select(c => c.LineNum)) + ")";
            Connection.Instance.SqlServerExecute(update, null);
        }
    }
}
