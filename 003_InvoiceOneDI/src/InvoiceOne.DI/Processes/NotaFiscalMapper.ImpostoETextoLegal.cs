/*
 * Turns the document's tax rows and legal-text sources into parts of the invoice model.
 * GetNotaFiscalImpostoByTaxAmount copies one DocumentTaxAmount into a NotaFiscalImposto, reading
 * optional user columns only when the matching _existe/_tem flag is set. CarregarItemCst loads
 * per-line user fields into _camposDeUsuarioDaLinha with a single query, and ObterClassTrib later
 * looks rows up there by ItemCode and LineNum. If CarregarItemCst has not run, every lookup falls
 * back to a blank record. CarregarTextoLegal gathers header or line legal texts and the predefined
 * texts of the document's tax codes, removes duplicates and prefixes, and joins the rest into
 * TextoPreDefinidoDoImposto.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using InvoiceOne.DI.Models;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.Documents;
using Nampula.DI.SqlDialects;
using TaxOne.Tipos;
using DocumentObjectType = Nampula.DI.B1.Documents.DocumentObjectType;

namespace InvoiceOne.DI.Processes
{
    public partial class NotaFiscalMapper
    {
        /// <summary>
        /// Copies the tax row's base, value, rate and flags into a NotaFiscalImposto whose
        /// TemImposto is always true. Each optional user column is read only when its presence flag
        /// is set; otherwise it gets 0 or an empty string. InclusoNoPreco and Isento are true only
        /// when the source field equals the Yes string.
        /// </summary>
        private NotaFiscalImposto GetNotaFiscalImpostoByTaxAmount(DocumentTaxAmount taxAmount)
        {
            var result = new NotaFiscalImposto()
            {
                TableName = taxAmount.TableName,
                TemImposto = true,
                BaseCalculo = taxAmount.BaseSum,
                ValorImposto = taxAmount.TaxSum,
                Aliquota = taxAmount.TaxRate,
                U_Lucro = taxAmount.U_Lucro,
                U_PrecoMin = taxAmount.U_PrecoMin,
                U_Reducao1 = taxAmount.U_Reducao1,
                U_Reducao2 = (_existeCampoReducao2 ? taxAmount.Collumns[_fieldReducao2.Name].GetDecimal() : 0),
                StaCode = taxAmount.StaCode,
                U_ReduICMS = taxAmount.U_ReduICMS,
                PercNaoDedutivel = taxAmount.NonDdctPrc,
                InclusoNoPreco = taxAmount.TaxInPrice == YesNoClass.ToYesNoString(eYesNo.Yes),
                Isento = taxAmount.Exempt == YesNoClass.ToYesNoString(eYesNo.Yes),
                ModalidadeBc = _temModalidadeBc ? taxAmount.Collumns["U_TXModBc"].GetString() : string.Empty,
                IndSomaSt = ObterIndSoma(taxAmount),
                ValorAliquotaFcpDif = taxAmount.Collumns[Consts.ValorAliquotaFcpDif].GetDecimal(),
                ValorFcpDif = taxAmount.Collumns[Consts.ValorFcpDif].GetDecimal(),
                ValorFcpEfetivo = taxAmount.Collumns[Consts.ValorFcpEfetivo].GetDecimal(),
                ValorAliquotaCide = _temConfiguracaoMonofasico ? taxAmount.Collumns[_entidade.CampoAliquotaIcmsMonofasico].GetDecimal() : 0,
                ValorBaseCalculoCide = _temConfiguracaoMonofasico ? taxAmount.Collumns[_entidade.CampoBcIcmsMonofasico].GetDecimal() : 0,
                CclassTrib = _existeCampoCClasReforma ? taxAmount.Collumns[_fieldCClasReforma.Name].GetString() : string.Empty,
                ReducaoAliquotaGoverno = _existeCampoReducaoAliquotaGoverno ? taxAmount.Collumns[_fieldReducaoAliquotaGoverno.Name].GetDecimal() : 0,
                PercentualAliquotaEfetiva = _existeCampoAliquotaEfetiva ? taxAmount.Collumns[_fieldPercentualAliqReduzida.Name].GetDecimal() : 0,
                CclassTribRegular = _existeCampoCClassRegular ? taxAmount.Collumns[_fieldCClasRegular.Name].GetString() : string.Empty,
                TribRegular = _existeCampoTribRegular ? taxAmount.Collumns[_fieldTribRegular.Name].GetDecimal() : 0,
                ValorBaseOutras = _existeCampoValorBaseOutras ? taxAmount.Collumns[_fieldValoBaseOutras.Name].GetDecimal() : 0,
                PercentualOpPropria = _existeCampoPerOpPropria ? taxAmount.Collumns[_fieldPerOpPropria.Name].GetDecimal() : 0,
                CodigoCredPresOper = _existeCampoCodigoCredPresOper ? taxAmount.Collumns[_fieldCodigoCredPresOper.Name].GetString() : string.Empty,
                PercentualCredPresOper = _existeCampoPercentualCredPresOper ? taxAmount.Collumns[_fieldPercentualCredPresOper.Name].GetDecimal() : 0,
                ValorCredPresOper = _existeCampoValorCredPresOper ? taxAmount.Collumns[_fieldValorCredPresOper.Name].GetDecimal() : 0,
                CodigoCreditoPresumidoDoImposto = _existeCampoCodigoCreditoPresumidoImposto ? taxAmount.Collumns[_fieldCodigoCreditoPresumidoImposto.Name].GetString() : string.Empty,
                CodigoBeneficioRbcDoImposto = _existeCampoCodigoBeneficioRbcImposto ? taxAmount.Collumns[_fieldCodigoBeneficioRbcImposto.Name].GetString() : string.Empty
            };

            return result;
        }

        /// <summary>
        /// Picks the user-field row for this item and line, or a new blank CamposDeUsuarioDaLinha
        /// when none matches, and passes its CST values together with the line's class codes to
        /// _determinadorCclassTrib.
        /// </summary>
        private DeterminadorCclassTrib.ResultadoCClassTrib ObterClassTrib(TaxOne.DI.Impostos.TipoImpostoEnum tipoImposto, NotaFiscalLinha linha, string itemCode, int lineNum)
        {
            var camposDeUsuarioDoItemDaLinha = _camposDeUsuarioDaLinha.Where(c => c.ItemCode == itemCode && c.LineNum == lineNum).FirstOrDefault() ?? new CamposDeUsuarioDaLinha();

            // Side effect: the referenced access key and item number are copied onto the line
            // here, even though only the classification is returned.
            linha.ChaveAcessoReferencia = camposDeUsuarioDoItemDaLinha.ChaveAcessoReferencia;
            linha.nItemReferencia = camposDeUsuarioDoItemDaLinha.nItemReferencia;

            // IS reads from the line's IS tax and every other tax type reads from CBS. Either
            // value is null when that tax object is null.
            var cclassTribRegularCampoDoFormulario = tipoImposto == TaxOne.DI.Impostos.TipoImpostoEnum.IS ? linha.IS?.CclassTrib : linha.CBS?.CclassTrib;
            var cclassTribRegularLinhaNFe = tipoImposto == TaxOne.DI.Impostos.TipoImpostoEnum.IS ? linha.IS?.CclassTribRegular : linha.CBS?.CclassTribRegular;

            var cstCbsIbsIsCampoDeUsuario = camposDeUsuarioDoItemDaLinha?.CstCbsIbsIsCampoDeUsuario;
            var cstCbsIbsIsRegularCampoDeUsuario = camposDeUsuarioDoItemDaLinha?.CstCbsIbsIsRegularCampoDeUsuario;

            return _determinadorCclassTrib.ProcessarLinhaDocumento(tipoImposto, cstCbsIbsIsCampoDeUsuario, cstCbsIbsIsRegularCampoDeUsuario, camposDeUsuarioDoItemDaLinha.CstIsPadraoSap, camposDeUsuarioDoItemDaLinha.CstCbsPadraoSap, _entidade.ConsiderarCstClassTribDoSap, cclassTribRegularCampoDoFormulario, cclassTribRegularLinhaNFe, linha.CampoUsuarioItemCstCbsIbsIs, linha.CampoUsuarioItemCstCbsIbsIsRegular, _existeCampoCclasPadrao);
        }

        /// <summary>
        /// Resets _camposDeUsuarioDaLinha and fills it from the document's line table (type suffix
        /// plus "1"), filtered by DocEntry. Each optional column is either read with a
        /// null-to-default function or emitted as a constant '' under the same alias. Because of
        /// this, the result always has the same columns and the mapping below needs no per-column
        /// existence checks.
        /// </summary>
        private void CarregarItemCst()
        {
            _camposDeUsuarioDaLinha = new List<CamposDeUsuarioDaLinha>();

			string tableName = DocumentObjectType.GetTableNameSufix(_doc.ObjType);

            var generator = SqlDialectFactory.Generator;

            var tabela = generator.MakeFullTableName(_doc.DBName, tableName + "1");

            // HANA and SQL Server use different names for the null-replacement function.
            var nullSqlFunction = Connection.Instance.IsHana ? "IfNull" : "IsNull";
            var sql = $@"Select {nullSqlFunction}({generator.SetQuote("ItemCode")}, '') AS {generator.SetQuote("ItemCode")}, {nullSqlFunction}({generator.SetQuote("LineNum")}, 0) AS {generator.SetQuote("LineNum")}";

            if (_existeCampoCclasPadrao)
            {
                sql += $", {nullSqlFunction}({generator.SetQuote("CSTfCBS")}, '') AS {generator.SetQuote("CSTfCBS")}, {nullSqlFunction}({generator.SetQuote("CSTfIS")}, '') AS {generator.SetQuote("CSTfIS")}";
            }
            else
            {
                sql += $", '' AS {generator.SetQuote("CSTfCBS")} , '' AS {generator.SetQuote("CSTfIS")}";
            }

            if (_existeCampoUsuarioLinhaCstCbsIbsIs)
            {
                sql += $", {nullSqlFunction}({generator.SetQuote("U_TX_cclasstr")}, '') AS {generator.SetQuote("U_TX_cclasstr")}";
            }
            else
            {
                sql += $", '' AS {generator.SetQuote("U_TX_cclasstr")} ";
            }

            if (_existeCampoUsuarioLinhaCstCbsIbsIsRegular)
            {
                sql += $", {nullSqlFunction}({generator.SetQuote("U_TX_cclasstrreg")}, '') AS {generator.SetQuote("U_TX_cclasstrreg")}";
            }
            else
            {
                sql += $", '' AS {generator.SetQuote("U_TX_cclasstrreg")} ";
            }

            if (_existeCamposNfeReferenciada)
            {
                sql += $", {nullSqlFunction}({generator.SetQuote("U_TX_chaveacesso")}, '') AS {generator.SetQuote("U_TX_chaveacesso")}, {nullSqlFunction}({generator.SetQuote("U_TX_nitem")}, '') AS {generator.SetQuote("U_TX_nitem")}";
            }
            else
            {
                sql += $", '' AS {generator.SetQuote("U_TX_chaveacesso")} , '' AS {generator.SetQuote("U_TX_nitem")}";
            }

            // DocEntry is interpolated directly as a number.
            sql += $" From {tabela} " + string.Format("Where {0} = {1} ", generator.SetQuote("DocEntry"), _doc.DocEntry);

            var dt = new DataTable();

            try
            {
                // When the query fails, the error is only logged and dt stays an empty table, so
                // the method returns with an empty list.
                dt = Connection.Instance.SqlServerQuery(sql);
            }
            catch (Exception ex)
            {
                LOG.Info("Erro: " + ex.Message + " :: Query: " + sql);
            }

            if (dt.Rows.Count <= 0)
                return;

            EnumerableRowCollection<DataRow> query = from item in dt.AsEnumerable()
                                                     select item;

            // Each row becomes one record. The IsNull checks still guard against nulls even though
            // the query already coalesces them.
            _camposDeUsuarioDaLinha =
                query
                .Select(item => new CamposDeUsuarioDaLinha
                {
                    ItemCode = item.IsNull("ItemCode") ? string.Empty : item.Field<string>("ItemCode"),
                    LineNum = item.IsNull("LineNum") ? 0 : item.Field<int>("LineNum"),
                    CstCbsPadraoSap = item.IsNull("CSTfCBS") ? string.Empty : item.Field<string>("CSTfCBS"),
                    CstIsPadraoSap = item.IsNull("CSTfIS") ? string.Empty : item.Field<string>("CSTfIS"),
                    CstCbsIbsIsCampoDeUsuario = item.IsNull("U_TX_cclasstr") ? string.Empty : item.Field<string>("U_TX_cclasstr"),
                    CstCbsIbsIsRegularCampoDeUsuario = item.IsNull("U_TX_cclasstrreg") ? string.Empty : item.Field<string>("U_TX_cclasstrreg"),
                    ChaveAcessoReferencia = item.IsNull("U_TX_chaveacesso") ? string.Empty : item.Field<string>("U_TX_chaveacesso"),
                    nItemReferencia = item.IsNull("U_TX_nitem") ? string.Empty : item.Field<string>("U_TX_nitem")
                })
                .ToList();
        }

        /// <summary>
        /// Returns null when the NT 2020.005 option is off. Otherwise it returns "0" when the tax
        /// is included in the price or exempt, and "1" in every other case. For example, a row with
        /// TaxInPrice = Yes gives "0".
        /// </summary>
        private string ObterIndSoma(DocumentTaxAmount taxAmount)
        {
            //Para a versão atual da NT, essa propriedade está apenas apresentando informação quando o ICMS-ST for considerado no cálculo do campo "Valor Total da NFe"
            if (!_notaFiscal.Opcoes.ConsiderarNotaTecnica2020005v1)
                return null;

            if (taxAmount.TaxInPrice == YesNoClass.ToYesNoString(eYesNo.Yes)
                || taxAmount.Exempt == YesNoClass.ToYesNoString(eYesNo.Yes))
            {
                return "0";
            }

            return "1";
        }

        /// <summary>
        /// Runs only when the company setting is on and the document is one of the types listed in
        /// DeveConsiderarObservacoesDoImpostoParaDocumentoDeMarketing. Existing content of
        /// TextoPreDefinidoDoImposto is kept and new texts are appended to it.
        /// </summary>
        private void CarregarTextoLegal()
        {
            if (!_settingCompany.ConsiderarObservacoesDoImposto)
            {
                return;
            }

            if (!DeveConsiderarObservacoesDoImpostoParaDocumentoDeMarketing())
            {
                return;
            }

            var textosConsolidados = new List<string>();
            foreach (var textoLegal in ObterTextosLegais())
            {
                // One legal text can hold several notes separated by ';'. Each note is trimmed
                // before the exact-match duplicate check, so "A; A" yields a single "A".
                foreach (var texto in textoLegal.Split(';'))
                {
                    if (EhTextoDoValorAproximadoDosTributosDoSap(texto))
                        continue;

                    if (textosConsolidados.Contains(texto.SafeTrim()))
                        continue;

                    textosConsolidados.Add(texto.SafeTrim());
                }
            }

            // Predefined tax-code texts are added after the legal texts and are skipped when they
            // equal one already collected.
            foreach (var textoDoCodigoDeImposto in ObterTextosPreDefinidosDoCodigoDeImposto())
            {
                if (textosConsolidados.Contains(textoDoCodigoDeImposto))
                    continue;

                textosConsolidados.Add(textoDoCodigoDeImposto);
            }

            if (!textosConsolidados.Any())
                return;

            // Example: from ["Isento de ICMS", "Isento de ICMS conforme art. 5"], only the longer
            // text is kept.
            foreach (var texto in DescartarTextosTruncados(textosConsolidados))
            {
                // A trailing ';' produces an empty piece that was collected above; it is skipped
                // here.
                if (string.IsNullOrEmpty(texto))
                    continue;

                // The first text goes in without a separator.
                if (string.IsNullOrEmpty(_notaFiscal.TextoPreDefinidoDoImposto))
                {
                    _notaFiscal.TextoPreDefinidoDoImposto += texto.SafeTrim();
                    continue;
                }

                // The separator is a literal backslash followed by 'n', two characters, not a
                // newline character.
                _notaFiscal.TextoPreDefinidoDoImposto += $"\\n{texto.SafeTrim()}";
            }
        }

        /// <summary>
        /// A non-empty header legal text replaces all line texts. Otherwise the result holds the
        /// distinct non-empty line LegalText values, in the order they first appear.
        /// </summary>
        private List<string> ObterTextosLegais()
        {
            var textoLegalDoCabecalho = ObterTextoLegalDoCabecalho();
            if (!string.IsNullOrEmpty(textoLegalDoCabecalho))
            {
                return new List<string>() { textoLegalDoCabecalho };
            }

            var textosLegaisLinhas = _doc
                .Lines
                .Select((Line c) => c.LegalText)
                .Where(c => !string.IsNullOrEmpty(c))
                .GroupBy((string d) => d)
                .Select((IGrouping<string, string> d) => d.Key)
                .ToList();

            return textosLegaisLinhas;
        }

        /// <summary>
        /// Returns the distinct, trimmed, non-empty predefined texts linked to the distinct
        /// StaCodes in _taxAmounts. The result is empty when _taxAmounts is null, when no code is
        /// present, or when the query fails (the failure is logged).
        /// </summary>
        private List<string> ObterTextosPreDefinidosDoCodigoDeImposto()
        {
            if (_taxAmounts == null)
            {
                return new List<string>();
            }

            var codigosDeImpostos = _taxAmounts
                    .Select(c => c.StaCode.SafeTrim())
                    .Where(c => !string.IsNullOrEmpty(c))
                    .Distinct()
                    .ToList();

            if (!codigosDeImpostos.Any())
            {
                return new List<string>();
            }

            // Obtém os textos pré definidos do código de imposto
            var generator = SqlDialectFactory.Generator;

            var tabelaCodigosDeImposto = generator.MakeFullTableName(_entidade.CompanyDb, "OSTA");
            var tabelaTextosPreDefinidos = generator.MakeFullTableName(_entidade.CompanyDb, "OPDT");
            // Each code is quoted and its single quotes are doubled, so A'B becomes 'A''B' inside
            // the IN list.
            var codigosFormatados = string.Join(", ", codigosDeImpostos.Select(c => $"'{c.Replace("'", "''")}'"));

            // OSTA.TextCode is joined to OPDT.AbsEntry to reach the text of each tax code.
            var sql = $@"
Select T1.{generator.SetQuote("Text")} 
  From {tabelaCodigosDeImposto} T0 
 Inner Join {tabelaTextosPreDefinidos} T1 
    On T1.{generator.SetQuote("AbsEntry")} = T0.{generator.SetQuote("TextCode")}
 Where T0.{generator.SetQuote("Code")} In ({codigosFormatados})";

            try
            {
                return Connection.Instance.SqlServerQuery(sql).Rows
                    .Cast<DataRow>()
                    .Select(c => c["Text"].ToString().SafeTrim())
                    .Where(c => !string.IsNullOrEmpty(c))
                    .Distinct()
                    .ToList();
            }
            catch (Exception ex)
            {
                LOG.Error("Erro ao obter o texto pré-definido do código de imposto.", ex);
                return new List<string>();
            }
        }

        /// <summary>
        /// Drops any text that is a case-insensitive prefix of a longer text in the list. Two texts
        /// of equal length never remove each other, so exact duplicates would both survive.
        /// Example: "Isento" is dropped when "ISENTO conforme lei" is present.
        /// </summary>
        private static List<string> DescartarTextosTruncados(List<string> textos)
        {
            return textos
                .Where(texto => !textos.Any(outro => outro.Length > texto.Length && outro.StartsWith(texto, StringComparison.InvariantCultureIgnoreCase)))
                .ToList();
        }

        /// <summary>
        /// Reads DANFELgTxt from the document header table. It returns an empty string when the
        /// query fails or no row matches. One trailing period is removed: "Texto." becomes "Texto",
        /// and "Texto.." becomes "Texto.".
        /// </summary>
        private string ObterTextoLegalDoCabecalho()
        {
            const string CAMPO_TEXTO_LEGAL = "DANFELgTxt";
            const string PONTO = ".";

            var tableName = DocumentObjectType.GetTableNameMaster(_doc.ObjType, _doc.DBName);

            // The HANA variant quotes identifiers; the SQL Server variant reads with nolock.
            var sql = Connection.Instance.IsHana
                          ? $@"Select ""{CAMPO_TEXTO_LEGAL}"" From {tableName} Where ""DocEntry"" = {_doc.DocEntry}"
                          : $@"Select {CAMPO_TEXTO_LEGAL} From {tableName} with (nolock) Where DocEntry = {_doc.DocEntry}";

            var dt = new DataTable();

            try
            {
                dt = Connection.Instance.SqlServerQuery(sql);
            }
            catch (Exception)
            {
                return string.Empty;
            }

            if (dt.Rows.Count <= 0)
            {
                return string.Empty;
            }

            var texto = dt.Rows[0][CAMPO_TEXTO_LEGAL].ToString().SafeTrim();

            if (!texto.EndsWith(PONTO))
            {
                return texto;
            }

            return texto.Substring(0, texto.Length - PONTO.Length);
        }

        /// <summary>
        /// Compares the trimmed start of the text case-insensitively.
        /// </summary>
        private bool EhTextoDoValorAproximadoDosTributosDoSap(string texto)
        {
            return texto.SafeTrim().StartsWith("Valor aproximado dos tributos", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Returns true only for sales and purchase invoices, credit notes and delivery notes, and
        /// for sales returns. Every other type gives false.
        /// </summary>
        private bool DeveConsiderarObservacoesDoImpostoParaDocumentoDeMarketing()
        {
            switch (_doc.ObjType)
            {
                case eDocumentObjectType.oInvoices:
                case eDocumentObjectType.oCreditNotes:
                case eDocumentObjectType.oDeliveryNotes:
                case eDocumentObjectType.oReturns:
                case eDocumentObjectType.oPurchaseInvoices:
                case eDocumentObjectType.oPurchaseCreditNotes:
                case eDocumentObjectType.oPurchaseDeliveryNotes:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Looks up the tax row for this line's DocEntry and LineNum within the given categories,
        /// passing false as the last argument.
        /// </summary>
        private DocumentTaxAmount GetTaxAmountByLine(Line pLine, List<int> pNotaFiscalCategoryId)
        {
            return GetTaxAmount(pLine.DocEntry, pLine.LineNum, pNotaFiscalCategoryId, false);
        }
    }
}
