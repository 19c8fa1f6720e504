/*
 * Part of NotaFiscalMapper that fills the invoice header in _notaFiscal and holds lookups used
 * while mapping lines, such as tax amounts per category, extra freight and IPI expenses, NCM,
 * barcode and item code. PreencheCabecalho sets the model, emission and contingency options, the
 * exit date and time, and the purchase and government data. Its first steps set some of these
 * fields directly, and later steps call other fillers. PreencherCamposDeUsuario reads optional
 * header user fields in one query, with a placeholder for each missing column. If no debit or
 * credit purpose is set there, PreencherDebitoOuCreditoPelaUtilizacao takes it from the main
 * usage. SQL is built with the current dialect's quoting, and string values are escaped by
 * SqlLiteral.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Models;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.AdditionalExpenses;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Itens;
using Nampula.DI.B1.SalesTaxCode;
using Nampula.DI.B1.Usages;
using Nampula.DI.SqlDialects;
using TaxOne.DI.Entidades;
using TaxOne.DI.Impostos;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using InvoiceOne.DI.Settings;
using static Nampula.DI.B1.Documents.DocumentObjectType;

namespace InvoiceOne.DI.Processes
{
    public partial class NotaFiscalMapper
    {
        /// <summary>
        /// Maps NF tax category ids to the AbsId of matching tax authorities, then returns the
        /// document tax amounts whose staType is one of them. No ids gives an empty list.
        /// </summary>
        private List<DocumentTaxAmount> GetTaxPerCategory(IEnumerable<int> categoryIds)
        {
            var staTypes = _taxAutorithies.Where(c => categoryIds.Contains(c.NfTaxId.To<int>())).Select(c => c.AbsId);

            return _taxAmounts.Where(c => staTypes.Contains(c.staType)).ToList();
        }

        /// <summary>
        /// Checks CUFD in the entity's company database for a user field with this alias on this
        /// table.
        /// </summary>
        private bool ExisteCampo(string campo, string tableName)
        {
            var dialect = SqlDialectFactory.Generator;
            var fullCufdTableName = dialect.MakeFullTableName(_entidade.CompanyDb, "CUFD");
            // FieldID + 1 is selected so that a match on FieldID 0 still gives a non-zero value;
            // the method counts any result other than 0 as existing.
            var sql = "Select " + dialect.SetQuote("FieldID") + " + 1 From " + fullCufdTableName + " Where " + dialect.SetQuote("TableID") + " = '" + SqlLiteral(tableName) + "' And " + dialect.SetQuote("AliasID") + " = '" + SqlLiteral(campo) + "'";

            return Connection.Instance.SqlExecuteScalar<int>(sql) != 0;
        }

        /// <summary>
        /// Doubles single quotes for use inside a SQL string literal. A null value returns null.
        /// </summary>
        private static string SqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        private bool TemIcmsDiferidoConfigurado()
        {
            return !string.IsNullOrEmpty(_entidade.CampoValorIcmsDiferimento);
        }

        private bool TratarEnquadramentoLegalIpi()
        {
            return _settingCompany.InformarEnquadramentoIPI;
        }

        /// <summary>
        /// Returns the category id list mapped to a tax type, or a new empty list. A found list is
        /// the dictionary's own instance, so changes to it change the map.
        /// </summary>
        private List<int> GetNotaFiscalCategoryId(TipoImpostoEnum pTaxType)
        {
            if (!_taxCategories.TryGetValue(pTaxType, out var notaFiscalCategoryId))
            {
                return new List<int>();
            }

            return notaFiscalCategoryId;
        }

        /// <summary>
        /// Sums the LineTotal of document-level and line-level additional expenses that have this
        /// line number and expense type.
        /// </summary>
        private decimal GetAdditionalFreight(Line pLine, ExpensesFreightTypeEnum pExp)
        {
            var docExp = _docAdditionalExpenseses.Where(c => c.LineNum == pLine.LineNum && c.Collumns[AdditionalExpense.FieldsName.ExpnsType].Value.To<int>() == pExp.To<int>()).Sum(c => c.LineTotal);
            var lineFreightExpenses = _lineAdditionalExpenseses.Where(c => c.LineNum == pLine.LineNum && c.Collumns[AdditionalExpense.FieldsName.ExpnsType].Value.To<int>() == pExp.To<int>()).Sum(c => c.LineTotal);

            return docExp + lineFreightExpenses;
        }

        /// <summary>
        /// Sums the IPI-type expenses of one document line, counting only those whose expense code
        /// equals the entity's configured IPI expense code (DespesaAdicionalIPI).
        /// </summary>
        private decimal GetAdditionaIpi(string dbName, eDocumentObjectType objType, int docEntry, int lineNum)
        {
            var expenseIpi = GetExpensesDocLine(dbName, objType, docEntry, lineNum, ExpensesFreightTypeEnum.Ipi);
            var sum = 0M;

            foreach (DataRow row in expenseIpi.Rows)
            {
                if (row.Field<int>(LineFreightRow.FieldsName.ExpnsCode) == _entidade.DespesaAdicionalIPI)
                {
                    sum += row.Field<decimal>(LineFreightRow.FieldsName.LineTotal);
                }
            }

            return sum;
        }

        /// <summary>
        /// Joins the document's freight lines (T0) to the expense master (T1) on ExpnsCode. It
        /// returns ExpnsCode and LineTotal for one DocEntry, one LineNum and one expense type.
        /// </summary>
        private static DataTable GetExpensesDocLine(string dbName, eDocumentObjectType objType, int docEntry, int lineNum, ExpensesFreightTypeEnum pExp)
        {
            var docExpense = new LineFreightRow(dbName, objType);
            var parExpense = new AdditionalExpense(dbName);
            var q = new TableQuery(docExpense, false, "T0");
            var q1 = new TableQuery(parExpense, false, "T1");
            q.Fields.Add(new TableAdapterField(docExpense.Collumns[LineFreightRow.FieldsName.ExpnsCode]));
            q.Fields.Add(new TableAdapterField(docExpense.Collumns[LineFreightRow.FieldsName.LineTotal]));
            q.Joins.Add(new Join(q1, new WhereCollection(new QueryParam(docExpense.Collumns[LineFreightRow.FieldsName.ExpnsCode]) { Value1Column = new QueryParam(parExpense.Collumns[AdditionalExpense.FieldsName.ExpnsCode]) })));

            q.Where.Add(new QueryParam(docExpense.Collumns[LineFreightRow.FieldsName.DocEntry], docEntry));
            q.Where.Add(new QueryParam(docExpense.Collumns[LineFreightRow.FieldsName.LineNum], lineNum));
            q.Where.Add(new QueryParam(parExpense.Collumns[AdditionalExpense.FieldsName.ExpnsType], pExp.To<int>()));
            return docExpense.GetData(q);
        }

        /// <summary>
        /// Services always get "00". For other items, _ncmCodeDefault (set by SetNcmCodeIfExists)
        /// wins over the item's NCM lookup. Any lookup failure leaves "00".
        /// </summary>
        private string GetNcm(NotaFiscalLinha linha)
        {
            if (linha.Item.ItemClass == ItemClassType.Services)
            {
                return "00";
            }

            var ncmCode = "00";

            try
            {
                ncmCode = _ncmCodeDefault ?? B1Helper.GetNCMCode(linha.Item.NCMCode, _notaFiscal.CompanyDb).NcmCode;
            }
            catch
            {
                // ignored
            }

            return ncmCode;
        }

        /// <summary>
        /// The barcode comes from the document line when CodeBarFromLine is set. Otherwise it comes
        /// from the configured item field or from the item's own CodeBars, and is then checked for
        /// a valid length.
        /// </summary>
        private string GetCodeBars(Item item, Line line)
        {
            string codeBars;

            if (!_settingCompany.CodeBarFromLine)
            {
                codeBars = _settingCompany.CodeBarSourceChanged ? GetCodeBarsChanged(item) : item.CodeBars;
            }
            else
            {
                codeBars = line.CodeBars;
            }

            return GetCodeBars(codeBars);
        }

        /// <summary>
        /// Reads the configured barcode field from OITM in the configured company database for this
        /// item code.
        /// </summary>
        private string GetCodeBarsChanged(Item item)
        {
            _settingCompany.ChekcIfChangedItemNull();

            var codeBarSourceCompanyDb = _settingCompany.CompanyDb;
            var codeBarSourceFieldName = _settingCompany.CodeBarSourceFieldName;

            var qeryCodeBars = "Select " + codeBarSourceFieldName.Quote() +
                               " From " + SqlQueryExtentions.TblFullName(codeBarSourceCompanyDb, "OITM") +
                               " Where " + "ItemCode".Quote() + " = '" + SqlLiteral(item.ItemCode) + "'";

            var returno = Connection.Instance.SqlExecuteScalar<string>(qeryCodeBars);

            return returno;
        }

        /// <summary>
        /// Only lengths 8, 12, 13 and 14 are accepted; any other length returns empty. The list
        /// holds short? so that FirstOrDefault gives null, not 0, when no length matches. For
        /// example, a 13-character code is kept, after accents and symbols are handled, and capped
        /// at 13.
        /// </summary>
        private static string GetCodeBars(string codeBar)
        {
            var barra = new List<short?> { 8, 12, 13, 14 }.FirstOrDefault(c => codeBar.Length == c);

            if (!barra.HasValue)
            {
                return string.Empty;
            }

            return codeBar.NoAccents().ToParserSimbol(false).MaxLength(barra.Value);
        }

        /// <summary>
        /// Sets _ncmCodeDefault from the first NCM-by-usage setting whose usage appears on any
        /// document line, with symbols and spaces removed. GetNcm uses that value for every
        /// non-service line, so this must run before NCMs are resolved.
        /// </summary>
        private void SetNcmCodeIfExists(List<Line> pLines)
        {
            var usages = DBInvOne.GetAll<SettingUsageNCMCode>(new KeyValuePair<string, object>(SettingUsageNCMCode.FieldsName.CompanyId, _notaFiscal.CompanyId));

            foreach (var usage in usages)
            {
                if (pLines.All(pC => pC.Usage != usage.UsageId))
                {
                    continue;
                }

                _ncmCodeDefault = usage.NcmCode.NoSimbols().NoSpaces();
                return;
            }
        }

        /// <summary>
        /// The code is built in steps, and each later step overrides the earlier ones. A pattern
        /// text replaces the line's ItemCode, and symbols are then removed if configured. The
        /// supplier catalog number overrides that when set. For configured catalog object types,
        /// the line's SubCatNum overrides last. The two catalog values are not stripped of symbols.
        /// </summary>
        private string GetItemCode(Line line, Item item)
        {
            var code = line.ItemCode;
            var pattern = _pattern.FirstOrDefault(c => c.FieldName == Line.FieldsName.ItemCode);
            if (pattern != null)
            {
                var objName = GetTableNameLines(line.ObjType).RemoveCharacter("[]", "");
                code = _settService.GetPatternText(pattern.TextPattern, line.DBName, objName, line.DocEntry, line.LineNum);
            }

            if (_companySource.DelSpecialCharFromItemCode)
            {
                code = code.NoSimbols();
            }

            if (_settingCompany.UseSuppCatNumForItemCode && !item.SuppCatNum.IsEmpty())
            {
                code = item.SuppCatNum;
            }
            if (_settingCompany.UseSuppCatNumForItemCodeOnlyCredit && !line.SubCatNum.IsEmpty() && _catalogObjTypes.Any(obj => obj.ObjTypeId == line.ObjType.To<int>()))
            {
                code = line.SubCatNum;
            }
            return code;
        }

        /// <summary>
        /// The IBGE code is checked before anything else is filled.
        /// </summary>
        private void PreencheCabecalho()
        {
            _companySource.CheckIbgeCodeIsEmpty();

            //cabeçalho
            _notaFiscal.MotivoCancelamento = _process.IsCanceledProcess() ? GetCancelReason(_process.BatchId) : string.Empty;
            _notaFiscal.CodigoIbge = _companySource.IbgeCode;
            _notaFiscal.TableName = _companySource.TableName;
            _notaFiscal.DocTotal = _doc.DocTotal;

            _notaFiscal.ModeloFiscal = _process.ModelId;

            // Model 65 marks an NFC-e, which decides whether the NFC-e or the NF-e setting is used
            // below.
            _notaFiscal.Opcoes.IsNfce = _notaFiscal.ModeloFiscal == "65";
            _notaFiscal.Opcoes.SetEndNfce = DeveDestacarEndDest();
            _notaFiscal.Opcoes.SetIndFiscalNfce = DeveDestacarIdFiscalDest();
            _notaFiscal.IndSinc = _notaFiscal.Opcoes.IsNfce ? _settingCompany.IndSincNfce : _settingCompany.IndSinc;

            _notaFiscal.NaoDestacarDescontoDeRodape = _process.NotPrintFooterDisc;
            _notaFiscal.Opcoes.ConsiderarNotaTecnica2020005v1 = _settingCompany.ConsiderarNotaTecnica2020005v1;
            _notaFiscal.Opcoes.ConsiderarIcmsMonofasico = _entidade.ConsiderarIcmsMonofasico;

            PreencherInormacoesDoIss();
            PreencherDadosDeSigilo();

            PreencherDataDeCompetenciaApuracaoRetroativa();
            //Emissão em Contingência
            if (_notaFiscal.Opcoes.IsNfce && _settingCompany.EmissionNfceIdEnum != EmissionTypeNfceEnum.Normal)
            {
                _notaFiscal.Opcoes.IsContingencia = true;
            }

            if (!_notaFiscal.Opcoes.IsNfce && _settingCompany.EmissionIdEnum != EmissionTypeEnum.Normal)
            {
                _notaFiscal.Opcoes.IsContingencia = true;
            }

            if (_notaFiscal.Opcoes.CreateDateOutTag)
            {
                //data de entrada/saida
                _notaFiscal.DataEntradaSaida = _doc.DocDate;
                _notaFiscal.HoraEntradaSaida = (short)_doc.DocTime;

                // The U_TX_DtSaid and U_TX_HoraSaid user fields can override the exit date and
                // time; -1 is passed in the line-number position.
                var userDateEntSaida = _settService.GetUserFieldValue("U_TX_DtSaid", _doc.DBName, _doc.TableName, _doc.DocEntry, -1);
                var userTimeEntSaida = _settService.GetUserFieldValue("U_TX_HoraSaid", _doc.DBName, _doc.TableName, _doc.DocEntry, -1);

                _notaFiscal.Opcoes.NaoFoiInformadoHorarioSaida = string.IsNullOrEmpty(userTimeEntSaida);

                if (!string.IsNullOrEmpty(userDateEntSaida))
                {
                    var userDateEntSaidaB1 = userDateEntSaida.To<DateTime>();
                    _notaFiscal.DataManualSaida = userDateEntSaidaB1;
                }

                // With no manual date given and the field still at MinValue, the current date and
                // time are used.
                if (_notaFiscal.DataManualSaida == DateTime.MinValue)
                {
                    _notaFiscal.DataManualSaida = DateTime.Now;
                }

                if (!string.IsNullOrEmpty(userTimeEntSaida))
                {
                    var userTimeEntSaidaB1 = userTimeEntSaida.To<short>();
                    _notaFiscal.HoraManualSaida = userTimeEntSaidaB1;

                    // When a manual time exists, the date is cut to midnight first so the time is
                    // not added to an existing time of day. For example, 1030 gives that day at
                    // 10:30.
                    _notaFiscal.DataManualSaida = _notaFiscal.DataManualSaida.Date;
                    _notaFiscal.DataManualSaida = AdicionaHoraDoSapEmUmaData(_notaFiscal.DataManualSaida, userTimeEntSaidaB1);
                }

            }

            //nat. operação
            _notaFiscal.NatOp = GetNatOp();
            PreencherCamposDeUsuario();
            GetTipoFrete();
            PreencheInformacoesReferencia();
            PreencherReferenciasNaoReferenciadasNoXml();

            CarregarAntecipacao();

            if (_existeIndPagmento)
            {
                _notaFiscal.DeveInformarIndPag = GetIndPag();
            }

            if (_existeFinalidadeCfop)
            {
                _notaFiscal.DeveInformarFinCfop = GetFinCfop();
            }

            _notaFiscal.IndIntermediador = ObterIndIntermediador();

            if (!string.IsNullOrEmpty(_doc.BPChCode))
            {
                PrencherIntermediario();
            }

            // A per-document emission type replaces the company setting only when
            // InformarTipoDeEmissaoAbNfe is on. It then sets contingency from its own NFC-e or
            // NF-e type, even to false. The contingency date and reason come from whichever source
            // is used.
            var modelTypeOfEmission = new SettingTypeOfEmission();
            var typeOfEmission = modelTypeOfEmission.GetTypeEmession(_process.CompanyId, _process.DocEntry, _process.DocType);
            if (_settingCompany.InformarTipoDeEmissaoAbNfe && typeOfEmission != null)
            {
                if (_notaFiscal.Opcoes.IsNfce && typeOfEmission.EmissionNfceIdEnum != EmissionTypeNfceEnum.Normal)
                {
                    _notaFiscal.Opcoes.IsContingencia = true;
                }
                else if (!_notaFiscal.Opcoes.IsNfce && typeOfEmission.EmissionIdEnum != EmissionTypeEnum.Normal)
                {
                    _notaFiscal.Opcoes.IsContingencia = true;
                }
                else
                {
                    _notaFiscal.Opcoes.IsContingencia = false;
                }

                _notaFiscal.TipoEmissaoNfe = typeOfEmission.EmissionIdEnum;
                _notaFiscal.TipoEmissaoNfce = typeOfEmission.EmissionNfceIdEnum;

                if (_notaFiscal.Opcoes.IsContingencia)
                {
                    _notaFiscal.DataHoraContingencia = typeOfEmission.DataHoraContingencia;
                    _notaFiscal.JustificativaContingencia = typeOfEmission.JustificativaContingencia;
                }
            }
            else
            {
                _notaFiscal.TipoEmissaoNfe = _settingCompany.EmissionIdEnum;
                _notaFiscal.TipoEmissaoNfce = _settingCompany.EmissionNfceIdEnum;

                if (_notaFiscal.Opcoes.IsContingencia)
                {
                    _notaFiscal.DataHoraContingencia = _settingCompany.DataHoraContingencia;
                    _notaFiscal.JustificativaContingencia = _settingCompany.JustificativaContingencia;
                }
            }

            _notaFiscal.Compra = ObterCompra();
            _notaFiscal.TipoEnteGovernamental = ObterTipoEnteGovernamental(_doc);
        }

        /// <summary>
        /// Builds one SELECT on the document header where each optional user column appears only if
        /// it exists; otherwise a literal null, 0 or '' takes its place under the same alias. This
        /// keeps the result shape fixed for mapping to NotaFiscalCamposCabecalho.
        /// </summary>
        private void PreencherCamposDeUsuario()
        {
            var dialect = SqlDialectFactory.Generator;
            var docCompanyTable = dialect.MakeFullTableName(_companySource.CompanyDb, _doc.TableName);
            var fnc = Connection.Instance.IsHana ? "IfNull" : "IsNull";

            var sql = "Select ";

            if (_existeCampoDataEntrega)
            {
                sql += fnc + "(" + dialect.SetQuote("U_TX_dPreEntrega") + ", null) AS " + dialect.SetQuote("DataEntrega");
            }
            else
            {
                sql += " null AS " + dialect.SetQuote("DataEntrega") + " ";
            }

            if (_existeFieldIndPres)
            {
                sql += ", " + fnc + "(" + dialect.SetQuote("U_TX_IndPres") + ", null) AS " + dialect.SetQuote("IndPres");
            }
            else
            {
                sql += ", null AS " + dialect.SetQuote("IndPres") + " ";
            }

            if (_existeCamposDebitoCredito)
            {
                sql += ", " + fnc + "(" + dialect.SetQuote("U_TX_finNFe") + ", null) AS " + dialect.SetQuote("FinalidadeNfe") +
                       ", " + fnc + "(" + dialect.SetQuote("U_TX_tpNFDebito") + ", null) AS " + dialect.SetQuote("TipoDebito") +
                       ", " + fnc + "(" + dialect.SetQuote("U_TX_tpNFCredito") + ", null) AS " + dialect.SetQuote("TipoCredito");
            }
            else
            {
                sql += ", null AS " + dialect.SetQuote("FinalidadeNfe") +
                       " , null AS " + dialect.SetQuote("TipoDebito") +
                       " , null AS " + dialect.SetQuote("TipoCredito");
            }

            if (_existeCampoValorServico)
            {
                sql += ", " + fnc + "(" + dialect.SetQuote("U_TX_vServ") + ", 0) AS " + dialect.SetQuote("ValorDoServicoRetencaoTransporte") +
                       ", " + fnc + "(" + dialect.SetQuote("U_TX_vBCRet") + ", 0) AS " + dialect.SetQuote("BCRetencaoTransporte") +
                       ", " + fnc + "(" + dialect.SetQuote("U_TX_CFOP") + ", 0) AS " + dialect.SetQuote("CfopRetencaoTransporte") +
                       ", " + fnc + "(" + dialect.SetQuote("U_TX_cMunFG") + ", 0) AS " + dialect.SetQuote("CodigoMunicipioRetencaoTransporte") +
                       ", " + fnc + "(" + dialect.SetQuote("U_TX_pICMSRet") + ", 0) AS " + dialect.SetQuote("AliquotaRetencaoRetencaoTransporte");
            }
            else
            {
                sql += ", 0 AS " + dialect.SetQuote("ValorDoServicoRetencaoTransporte") + " , 0 AS " + dialect.SetQuote("BCRetencaoTransporte") + " , 0 AS " + dialect.SetQuote("CfopRetencaoTransporte") +
                       " , 0 AS " + dialect.SetQuote("CodigoMunicipioRetencaoTransporte") + " , 0 AS " + dialect.SetQuote("AliquotaRetencaoRetencaoTransporte");
            }

            if (_existeCampoTipoOperacaoGovernamental)
            {
                sql += ", " + fnc + "(" + dialect.SetQuote(_fieldTipoOperacaoGovernamental.Name) + ", 0) AS " + dialect.SetQuote("TipoOperacaoGovernamental");
            }
            else
            {
                sql += ", 0 AS " + dialect.SetQuote("TipoOperacaoGovernamental") + " ";
            }

            if (_existeCampoChaveDFeAnteriorCompraGov)
            {
                sql += ", " + fnc + "(" + dialect.SetQuote(_fieldChaveDFeAnteriorCompraGov.Name) + ", '') AS " + dialect.SetQuote("ChaveDFeAnteriorCompraGov");
            }
            else
            {
                sql += ", '' AS " + dialect.SetQuote("ChaveDFeAnteriorCompraGov") + " ";
            }

            sql += " From " + docCompanyTable + " " +
                   $"Where {dialect.SetQuote("DocEntry")} = {_doc.DocEntry} ";

            var usuarioCabecalho = new List<NotaFiscalCamposCabecalho>();
            // A failing query is only logged, and the default NotaFiscalCamposCabecalho then
            // leaves every field at its default.
            try
            {
                usuarioCabecalho = Connection.Instance.Select<NotaFiscalCamposCabecalho>(sql);
            }
            catch (Exception ex)
            {
                LOG.Info("Erro: " + ex.Message + " :: Query: " + sql);
            }

            var campoUsuario = usuarioCabecalho.FirstOrDefault() ?? new NotaFiscalCamposCabecalho();

            _notaFiscal.DataEntrega = campoUsuario.DataEntrega;
            _notaFiscal.IndPres = campoUsuario.IndPres;
            _notaFiscal.FinalidadeNfe = campoUsuario.FinalidadeNfe;
            _notaFiscal.TipoDebito = campoUsuario.TipoDebito;
            _notaFiscal.TipoCredito = campoUsuario.TipoCredito;
            _notaFiscal.ValorDoServicoRetencaoTransporte = campoUsuario.ValorDoServicoRetencaoTransporte;
            _notaFiscal.BCRetencaoTransporte = campoUsuario.BCRetencaoTransporte;
            _notaFiscal.CfopRetencaoTransporte = campoUsuario.CfopRetencaoTransporte;
            _notaFiscal.CodigoMunicipioRetencaoTransporte = campoUsuario.CodigoMunicipioRetencaoTransporte;
            _notaFiscal.AliquotaRetencaoRetencaoTransporte = campoUsuario.AliquotaRetencaoRetencaoTransporte;
            // A purpose value above 0 marks a debit or credit note. If there is none, the main
            // usage of the document may supply it.
            _notaFiscal.EhDebitoOuCredito = _notaFiscal.FinalidadeNfe.To<int>() > 0;

            if (!_notaFiscal.EhDebitoOuCredito)
            {
                PreencherDebitoOuCreditoPelaUtilizacao();
            }

            _notaFiscal.TipoOperacaoGovernamental = (TipoOperacaoGovernamentalEnum)campoUsuario.TipoOperacaoGovernamental;
            _notaFiscal.ChavesDFeAnteriorCompraGov = ObterChavesDFeAnteriorCompraGov(campoUsuario.ChaveDFeAnteriorCompraGov);
        }

        /// <summary>
        /// Reads the debit and credit note types from the usage (OUSG) linked by MainUsage on the
        /// document's tax extension header. Nothing happens when those fields are absent, the query
        /// fails or no row matches.
        /// </summary>
        private void PreencherDebitoOuCreditoPelaUtilizacao()
        {
            if (!_existeCamposDebitoCreditoNaUtilizacao)
            {
                return;
            }

            var dialect = SqlDialectFactory.Generator;
            var fnc = Connection.Instance.IsHana ? "IfNull" : "IsNull";
            var fullHeaderTable = dialect.MakeFullTableName(_companySource.CompanyDb, _doc.TaxExtension.TableName);
            var fullUsagesTable = dialect.MakeFullTableName(_companySource.CompanyDb, "OUSG");

            var sql = "Select "
                + fnc + "(U." + dialect.SetQuote("U_TX_tpNFDebito") + ", '') AS " + dialect.SetQuote("TipoDebito")
                + ", " + fnc + "(U." + dialect.SetQuote("U_TX_tpNFCredito") + ", '') AS " + dialect.SetQuote("TipoCredito")
                + " From " + fullHeaderTable + " T"
                + " Inner Join " + fullUsagesTable + " U On U." + dialect.SetQuote("ID") + " = T." + dialect.SetQuote("MainUsage")
                + $" Where T.{dialect.SetQuote("DocEntry")} = {_doc.DocEntry}";

            DataTable usageCampos;
            try
            {
                usageCampos = Connection.Instance.SqlServerQuery(sql);
            }
            catch (Exception ex)
            {
                LOG.Info("Erro: " + ex.Message + " :: Query: " + sql);
                return;
            }

            if (usageCampos.Rows.Count == 0)
            {
                return;
            }

            var tipoDebito = ObterTipoDeNotaInformado(usageCampos.Rows[0]["TipoDebito"]);
            var tipoCredito = ObterTipoDeNotaInformado(usageCampos.Rows[0]["TipoCredito"]);
            var debitoInformado = !string.IsNullOrEmpty(tipoDebito);
            var creditoInformado = !string.IsNullOrEmpty(tipoCredito);

            // The purpose is set only when exactly one of the two types is given; both or neither
            // leave the note unchanged.
            if (debitoInformado == creditoInformado)
            {
                return;
            }

            _notaFiscal.FinalidadeNfe = debitoInformado
                ? Models.Consts.FINALIDADE_NOTA_DEBITO
                : Models.Consts.FINALIDADE_NOTA_CREDITO;
            _notaFiscal.TipoDebito = tipoDebito;
            _notaFiscal.TipoCredito = tipoCredito;
            _notaFiscal.EhDebitoOuCredito = true;
        }

        /// <summary>
        /// Null, DBNull, blank and "-1" all count as not given and return an empty string; other
        /// values are trimmed.
        /// </summary>
        private static string ObterTipoDeNotaInformado(object valor)
        {
            var texto = valor == null || valor == DBNull.Value ? string.Empty : valor.ToString().Trim();
            return texto == "-1" ? string.Empty : texto;
        }

        /// <summary>
        /// Splits on commas and semicolons, trims, drops blanks and removes exact duplicates. For
        /// example, "k1; k2,k1" gives [k1, k2].
        /// </summary>
        private static List<string> ObterChavesDFeAnteriorCompraGov(string chaves)
        {
            if (string.IsNullOrWhiteSpace(chaves))
            {
                return new List<string>();
            }

            return chaves
                .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(c => c.Trim())
                .Where(c => !string.IsNullOrWhiteSpace(c))
                .Distinct()
                .ToList();
        }
    }
}
