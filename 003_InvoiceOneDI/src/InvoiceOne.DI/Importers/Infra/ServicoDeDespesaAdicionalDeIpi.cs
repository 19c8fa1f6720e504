/*
 * Decides which IPI tax amounts on an imported document line should be posted as additional
 * expenses. ObterValoresDeIpi collects the line's positive amounts in the entity's IPI categories,
 * then resolves the line's tax code. It takes the code from the line, else from the base document
 * line by SQL, else from tax-code determination, and returns an empty list when that code already
 * carries IPI. Tax-code and IPI checks are cached per instance, and the determination service is
 * built lazily and reused. Lookup failures are swallowed and treated as no code or no IPI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nampula.DI.B1.Documents;
using TaxOne.DI.Entidades;
using TaxOne.DI.Impostos;
using TaxOne.Tipos.Log;
using DataDocument = Nampula.DI.B1.Documents.Document;
using DataDocumentLine = Nampula.DI.B1.Documents.Line;

namespace InvoiceOne.DI.Importers.Infra
{
    /// <summary>
    /// Serviço encapsulado de bloqueio da despesa adicional de IPI.
    /// </summary>
    public class ServicoDeDespesaAdicionalDeIpi
    {
        private static readonly ILog Log = LogFactory.GetLog<ServicoDeDespesaAdicionalDeIpi>();
        /// <summary>
        /// Static, so one TaxStore is shared by every instance of the service.
        /// </summary>
        private static readonly TaxStore _taxStore = new TaxStore();

        private readonly Entidade _entidade;
        private readonly DataDocument _documento;
        /// <summary>
        /// IPI category ids for the entity, loaded once per instance; used both to filter the
        /// line's tax amounts and to ask the TaxStore whether a code has IPI.
        /// </summary>
        private readonly List<int> _categoriasDeIpi;
        /// <summary>
        /// Case-insensitive cache of IPI checks per tax code; false results, including ones from
        /// failed lookups, are stored too, so a code is checked at most once per instance.
        /// </summary>
        private readonly Dictionary<string, bool> _codigosDeImpostoComIpi = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Cache of resolved tax codes by line key; a null result is stored as well, so an
        /// unresolved line is not looked up again.
        /// </summary>
        private readonly Dictionary<string, string> _codigosDeImpostoPorLinha = new Dictionary<string, string>();
        private ServicoDeDeterminacaoDoCodigoDeImposto _servicoDeDeterminacao;

        /// <summary>
        /// Instancia o serviço.
        /// </summary>
        public ServicoDeDespesaAdicionalDeIpi(Entidade entidade, DataDocument documento)
        {
            _entidade = entidade;
            _documento = documento;
            // Runs in the constructor, so the entity must be non-null and the category query
            // happens once for every document processed.
            _categoriasDeIpi = InvoiceOne.DI.Processes.NfTaxCategoryService.GetNotaFiscalCategoryId(TipoImpostoEnum.Ipi, entidade.ID);
        }

        /// <summary>
        /// Obtém os valores de IPI segregado que devem ser lançados em despesas adicionais.
        /// Quando o código de imposto da linha possui IPI, os valores de IPI do XML são reconhecidos pelo registro fiscal do item.
        /// </summary>
        /// <param name="linha">Linha do documento.</param>
        /// <param name="codigoDeImpostoDaLinha">Código de imposto já calculado para a linha, quando disponível.</param>
        public List<decimal> ObterValoresDeIpi(DataDocumentLine linha, string codigoDeImpostoDaLinha = null)
        {
            // Example: amounts of 10 in an IPI category, 0 in an IPI category and 5 in another
            // category give [10].
            List<decimal> valoresDeIpi = linha.TaxAmounts
                .Where(c => c.TaxSum > decimal.Zero && _categoriasDeIpi.Contains(c.staType))
                .Select(c => c.TaxSum)
                .ToList();

            // Returning early skips the tax-code resolution, which may hit the database, when
            // there is no IPI to post.
            if (!valoresDeIpi.Any())
            {
                return valoresDeIpi;
            }

            // A non-blank code from the caller wins; otherwise the code is resolved from the line.
            string codigoDeImposto = string.IsNullOrWhiteSpace(codigoDeImpostoDaLinha)
                ? ObterCodigoDeImpostoDaLinha(linha)
                : codigoDeImpostoDaLinha;

            // An unresolved (null) code counts as having no IPI, so the XML amounts are kept for
            // additional expenses.
            if (!CodigoDeImpostoPossuiIpi(codigoDeImposto))
            {
                return valoresDeIpi;
            }

            Log.InfoFormat(
                "[Despesa adicional de IPI] O código de imposto [{0}] do item [{1}] possui IPI. O IPI do XML não será lançado em Despesas Adicionais para não duplicar o valor.",
                codigoDeImposto,
                linha.ItemCode);

            // A fresh empty list means nothing is posted, since the tax code itself already brings
            // the IPI.
            return new List<decimal>();
        }

        private bool CodigoDeImpostoPossuiIpi(string codigoDeImposto)
        {
            if (string.IsNullOrWhiteSpace(codigoDeImposto))
            {
                return false;
            }

            bool possuiIpi;

            if (_codigosDeImpostoComIpi.TryGetValue(codigoDeImposto, out possuiIpi))
            {
                return possuiIpi;
            }

            try
            {
                possuiIpi = _taxStore.CodigoDeImpostoPossuiIpi(_entidade, codigoDeImposto, _categoriasDeIpi);
            }
            catch (Exception ex)
            {
                // The failure is logged and then cached as false below, so this code is not
                // retried by this instance.
                Log.Warn("[Despesa adicional de IPI] Não foi possível verificar se o código de imposto [" + codigoDeImposto + "] possui IPI.", ex);
                possuiIpi = false;
            }

            _codigosDeImpostoComIpi[codigoDeImposto] = possuiIpi;

            return possuiIpi;
        }

        private string ObterCodigoDeImpostoDaLinha(DataDocumentLine linha)
        {
            if (!string.IsNullOrWhiteSpace(linha.TaxCode))
            {
                return linha.TaxCode;
            }

            // The key joins base reference, item, usage and warehouse, so lines sharing all six
            // values reuse one resolved code.
            string chave = string.Format("{0}|{1}|{2}|", linha.BaseType, linha.BaseEntry, linha.BaseLine) +
                           string.Format("{0}|{1}|{2}", linha.ItemCode, linha.Usage, linha.WhsCode);

            string codigoDeImposto;

            if (_codigosDeImpostoPorLinha.TryGetValue(chave, out codigoDeImposto))
            {
                return codigoDeImposto;
            }

            // The base document line is tried first; determination runs only when it yields null.
            codigoDeImposto = ObterCodigoDeImpostoDoDocumentoBase(linha) ?? ObterCodigoDeImpostoPelaDeterminacao(linha);

            _codigosDeImpostoPorLinha[chave] = codigoDeImposto;

            return codigoDeImposto;
        }

        private string ObterCodigoDeImpostoDoDocumentoBase(DataDocumentLine linha)
        {
            // Without a base type or with a non-positive base entry there is no base line to read.
            if (linha.BaseType == eDocumentObjectType.None || linha.BaseEntry <= 0)
            {
                return null;
            }

            try
            {
                var sqlGenerator = Nampula.DI.SqlDialects.SqlDialectFactory.Generator;
                // Brackets and double quotes are stripped from the table name so MakeFullTableName
                // can apply the dialect's own quoting together with the company database.
                string tableName = DocumentObjectType.GetTableNameLines(linha.BaseType).Replace("[", string.Empty).Replace("]", string.Empty).Replace("\"", string.Empty);
                string tableNameWithDB = sqlGenerator.MakeFullTableName(_entidade.CompanyDb, tableName);

                // Reads TaxCode from the base line identified by DocEntry and LineNum.
                string query = "Select " + sqlGenerator.SetQuote("TaxCode") +
                               " From " + tableNameWithDB +
                               " " +
                               string.Format("Where {0} = {1} ", sqlGenerator.SetQuote("DocEntry"), linha.BaseEntry) +
                               string.Format("And {0} = {1}", sqlGenerator.SetQuote("LineNum"), linha.BaseLine);

                string codigoDeImposto = Nampula.DI.Connection.Instance.SqlExecuteScalar<string>(query);

                // A blank code becomes null so the determination fallback is used.
                return string.IsNullOrWhiteSpace(codigoDeImposto) ? null : codigoDeImposto;
            }
            catch (Exception)
            {
                // Any error here also yields null, sending the caller to determination.
                return null;
            }
        }

        private string ObterCodigoDeImpostoPelaDeterminacao(DataDocumentLine linha)
        {
            try
            {
                // An unset document date falls back to today for the determination.
                ParametrosDaDeterminacaoDoImposto parametros = new ParametrosDaDeterminacaoDoImposto
                {
                    Utilizacao = linha.Usage,
                    CardCode = _documento.CardCode,
                    ItemCode = linha.ItemCode,
                    WhsCode = linha.WhsCode,
                    BplId = _documento.BPLId,
                    Endereco = _documento.PayToCode,
                    DataDoDocumento = _documento.DocDate == default(DateTime) ? DateTime.Today : _documento.DocDate,
                    CamposDeUsuario = ObterCamposDeUsuarioDaDeterminacao(_documento, linha)
                };

                ResultadoDaDeterminacaoDoImposto resultado = ObterServicoDeDeterminacao().Determinar(parametros);

                // A null result from Determinar means no code was found.
                return resultado == null ? null : resultado.TaxCode;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private ServicoDeDeterminacaoDoCodigoDeImposto ObterServicoDeDeterminacao()
        {
            // Created on first use with the transaction type derived from the document's object
            // type, then reused for every line.
            return _servicoDeDeterminacao ?? (_servicoDeDeterminacao = new ServicoDeDeterminacaoDoCodigoDeImposto(_entidade.CompanyDb, DocumentObjectType.GetDocTransactionType(_documento.ObjType)));
        }

        internal static List<CampoDeUsuarioDaDeterminacao> ObterCamposDeUsuarioDaDeterminacao(DataDocument doc, DataDocumentLine line)
        {
            // User fields are the columns whose name starts with "U_"; header fields are tagged
            // with table "OINV" and line fields below with "INV1", with the "U_" removed from the
            // name and a null value kept as null.
            var camposDeCabecalho = doc.Collumns.Where(c => c.Name.StartsWith("U_"))
                                                .Select(c => new CampoDeUsuarioDaDeterminacao
                                                {
                                                    Tabela = "OINV",
                                                    Campo = c.Name.Replace("U_", string.Empty),
                                                    Valor = c.Value?.ToString()
                                                });

            var camposDeLinha = line.Collumns.Where(c => c.Name.StartsWith("U_"))
                                             .Select(c => new CampoDeUsuarioDaDeterminacao
                                             {
                                                 Tabela = "INV1",
                                                 Campo = c.Name.Replace("U_", string.Empty),
                                                 Valor = c.Value?.ToString()
                                             });

            // Header fields come first, followed by line fields.
            return camposDeCabecalho.Concat(camposDeLinha).ToList();
        }
    }
}
