/*
 * Loads the tax rows of the current document into the shared _taxAmounts field, one row per tax
 * line joined to its tax type. CarregarTaxAmounts builds a TableQuery over the document's tax
 * table (alias T0) joined to the tax-type table (alias T1). It adds each optional column only when
 * the matching flag field says that column exists or is configured. A per-row callback then reads
 * back exactly those optional columns and attaches a field for every optional column to each row,
 * whether it was read or not. The flag fields and shared _field templates must be set before the
 * call, and the guard that selects a column must stay identical to the guard that reads it.
 */
using Nampula.DI;
using Nampula.DI.Extentiosn;
using Nampula.DI.B1;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.SalesTaxCode;
using TaxOne.Tipos;
using System;
using System.Data;
using System.Linq;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Models;
using System.Linq.Expressions;
using System.Data.SqlClient;
using TaxOne.DI.Impostos;
using LicenseControlLib;
using System.Data.Common;
using System.Xml.Serialization;
using SAPbobsCOM;

namespace InvoiceOne.DI.Processes
{
  public partial class NotaFiscalMapper
  {
        /// <summary>
        /// Runs one query per document and stores its result in _taxAmounts; nothing is returned.
        /// To add a column, a maintainer needs four matching pieces: a template here, a guarded
        /// Fields.Add, a guarded read in the callback, and an unconditional Collumns.Add on the
        /// row.
        /// </summary>
        private void CarregarTaxAmounts()
        {
            // documentTaxAmount is the main table of the query (T0) and is also the object whose
            // FillCollection runs it at the end; taxType is the joined table (T1).
            var documentTaxAmount = new DocumentTaxAmount(_doc.DBName, _doc.ObjType);
            var taxType = new TaxAuthoritiesType(_doc.DBName);
            TableQuery taxAmountQuery = new TableQuery(documentTaxAmount, true, "T0");
            // Each TableAdapterField below is a template whose name serves as both the column and
            // its alias, with the DbType passed to the query. The callback builds a fresh field
            // from each template for every row, so these templates are never given row values
            // themselves.
            TableAdapterField fieldIcmsDiferido = new TableAdapterField(_campoValorIcmsDiferimento, _campoValorIcmsDiferimento, DbType.Decimal);
            TableAdapterField fieldIndicadorDeDesoneracaoCampo = new TableAdapterField(Consts.CampoIndicadorDeDesoneracao, Consts.CampoIndicadorDeDesoneracao, DbType.String);
            // There are two desoneração indicators: this one is typed Decimal and the one above is
            // typed String. The callback reads each with the matching type.
            TableAdapterField fieldIndicadorDeDesoneracaoXml = new TableAdapterField(Consts.IndicadorDeDeson, Consts.IndicadorDeDeson, DbType.Decimal);
            TableAdapterField fieldValorIcmsDesonerado = new TableAdapterField(Consts.CampoValorIcmsDesonerado, Consts.CampoValorIcmsDesonerado, DbType.Decimal);
            TableAdapterField fieldDescricaoDaDesoneracao = new TableAdapterField(Consts.CampoDescricaoDaDesoneracao, Consts.CampoDescricaoDaDesoneracao, DbType.Decimal);
            TableAdapterField fieldEnquadramentoLegalIpi = new TableAdapterField(Consts.CampoEnquadramentoLegalIpi, Consts.CampoEnquadramentoLegalIpi, DbType.String);
            TableAdapterField fieldAliqInternaUfDestinatario = new TableAdapterField(InvoiceOne.DI.Models.Consts.CamposIcmsOperacaoInterstadual.AliqInternaUfDestinatario, Consts.CamposIcmsOperacaoInterstadual.AliqInternaUfDestinatario, DbType.Decimal);
            TableAdapterField fieldAliqUfEnvolvida = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.AliqUfEnvolvida, Consts.CamposIcmsOperacaoInterstadual.AliqUfEnvolvida, DbType.Decimal);
            TableAdapterField fieldPercentualProvisorioPartilhaUf = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.PercentualProvisorioPartilhaUf, Consts.CamposIcmsOperacaoInterstadual.PercentualProvisorioPartilhaUf, DbType.Decimal);
            TableAdapterField fieldPercentualBaseIcmsUfDestinatario = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.PercentualBaseIcmsUfDestinatario, Consts.CamposIcmsOperacaoInterstadual.PercentualBaseIcmsUfDestinatario, DbType.Decimal);
            TableAdapterField fieldValorBaseIcmsUfDestinatario = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.BaseCalculoUfDestinatario, Consts.CamposIcmsOperacaoInterstadual.BaseCalculoUfDestinatario, DbType.Decimal);
            TableAdapterField fieldValorIcmsPartilhaUfDestinatario = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfDestinatario, Consts.CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfDestinatario, DbType.Decimal);
            TableAdapterField fieldValorIcmsPartilhaUfRemetente = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfRemetente, Consts.CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfRemetente, DbType.Decimal);
            TableAdapterField fieldValorIcmsFundoCombatePobreza = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.ValorIcmsFundoCombatePobreza, Consts.CamposIcmsOperacaoInterstadual.ValorIcmsFundoCombatePobreza, DbType.Decimal);
            TableAdapterField fieldPercentualIcmsFundoCombatePobreza = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.PercentualIcmsFundoCombatePobreza, Consts.CamposIcmsOperacaoInterstadual.PercentualIcmsFundoCombatePobreza, DbType.Decimal);
            TableAdapterField fieldBaseCalculoFundoCombatePobrezaDestinatario = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.BaseCalculoFundoCombatePobrezaDestinatario, Consts.CamposIcmsOperacaoInterstadual.BaseCalculoFundoCombatePobrezaDestinatario, DbType.Decimal);
            // This column is named by a literal instead of a constant, and the callback reads it
            // with the same literal, so both must change together.
            TableAdapterField fieldModalidadeBc = new TableAdapterField("U_TXModBc", "U_TXModBc", DbType.String);
            TableAdapterField campoValorFcpEfetivo = new TableAdapterField(Consts.ValorFcpEfetivo, Consts.ValorFcpEfetivo, DbType.Decimal);
            TableAdapterField campoValorAliquotaFcpDif = new TableAdapterField(Consts.ValorAliquotaFcpDif, Consts.ValorAliquotaFcpDif, DbType.Decimal);
            TableAdapterField campoValorFcpDif = new TableAdapterField(Consts.ValorFcpDif, Consts.ValorFcpDif, DbType.Decimal);
            TableAdapterField campoValorIcmsDesoneradoSt = new TableAdapterField(Consts.CampoValorIcmsDesoneradoSt, Consts.CampoValorIcmsDesoneradoSt, DbType.Decimal);
            // These names come from _entidade properties rather than Consts.
            TableAdapterField fieldQtUnPadraoTribIpi = new TableAdapterField(_entidade.CampoQtUnPadraoTribIpi, _entidade.CampoQtUnPadraoTribIpi, DbType.Decimal);
            TableAdapterField fieldValorUnTribIpi = new TableAdapterField(_entidade.CampoValorUnTribIpi, _entidade.CampoValorUnTribIpi, DbType.Decimal);
            TableAdapterField fieldVBcIpiQtd = new TableAdapterField(Consts.CampoIpiQuantidade.BaseCalculoIpiQtd, Consts.CampoIpiQuantidade.BaseCalculoIpiQtd, DbType.Decimal);
            TableAdapterField campoBcIcmsMonofasico = new TableAdapterField(_entidade.CampoBcIcmsMonofasico, _entidade.CampoBcIcmsMonofasico, DbType.Decimal);
            TableAdapterField campoAliquotaIcmsMonofasico = new TableAdapterField(_entidade.CampoAliquotaIcmsMonofasico, _entidade.CampoAliquotaIcmsMonofasico, DbType.Decimal);

            // The tax code id from T1 is always selected. The callback reads it on every row
            // without a flag, so removing it here would make every row fail to read.
            taxAmountQuery.Fields.Add(taxType.Collumns[TaxAuthoritiesType.FieldsName.NfTaxId]);

            // fieldItemExists tells whether the interstate ICMS columns exist in the tax table.
            // The callback captures it, so the same value decides both whether those columns are
            // selected and whether they are read.
            bool fieldItemExists = CheckExistsFieldsDifal(Consts.ListaCamposIcmsOperacaoInterstadual, documentTaxAmount.TableName);
            CheckExistsFieldsDifal(Consts.ListaCamposIcmsOperacaoInterstadual, documentTaxAmount.TableName);

            // Each optional column is added under its own flag. The callback repeats the same
            // condition before reading it, because a column that was not selected is not in the
            // result.
            if (_existeCampoBaseCalculoQtCst3)
            {
                taxAmountQuery.Fields.Add(fieldVBcIpiQtd);
            }

            if (_temValorPorUnTrib)
            {
                taxAmountQuery.Fields.Add(fieldQtUnPadraoTribIpi);
                taxAmountQuery.Fields.Add(fieldValorUnTribIpi);
            }

            if (_temModalidadeBc)
                taxAmountQuery.Fields.Add(fieldModalidadeBc);

            // The interstate columns are added as one group. The FCP destination base inside it
            // also needs _deveGerarParametrosNfe400, and the callback applies the same split when
            // reading.
            if (fieldItemExists)
            {
                taxAmountQuery.Fields.Add(fieldAliqInternaUfDestinatario);
                taxAmountQuery.Fields.Add(fieldAliqUfEnvolvida);
                taxAmountQuery.Fields.Add(fieldPercentualProvisorioPartilhaUf);
                taxAmountQuery.Fields.Add(fieldPercentualBaseIcmsUfDestinatario);
                taxAmountQuery.Fields.Add(fieldValorBaseIcmsUfDestinatario);
                taxAmountQuery.Fields.Add(fieldValorIcmsPartilhaUfDestinatario);
                taxAmountQuery.Fields.Add(fieldValorIcmsPartilhaUfRemetente);
                taxAmountQuery.Fields.Add(fieldValorIcmsFundoCombatePobreza);
                taxAmountQuery.Fields.Add(fieldPercentualIcmsFundoCombatePobreza);
                if (_deveGerarParametrosNfe400)
                {
                    taxAmountQuery.Fields.Add(fieldBaseCalculoFundoCombatePobrezaDestinatario);
                }
            }

            // The effective FCP flag takes precedence: with _temFcpEfetivo, all three FCP columns
            // are selected. Otherwise, with _temFcpAliquota alone, only the deferred FCP rate is
            // selected. With both flags off, none is selected.
            if (_temFcpEfetivo)
            {
                taxAmountQuery.Fields.Add(campoValorFcpEfetivo);
                taxAmountQuery.Fields.Add(campoValorAliquotaFcpDif);
                taxAmountQuery.Fields.Add(campoValorFcpDif);
            }
            else if (_temFcpAliquota)
            {
                taxAmountQuery.Fields.Add(campoValorAliquotaFcpDif);
            }

            // TemIcmsDiferidoConfigurado is called here and again for every row in the callback.
            // Both calls must give the same answer, or the column is read without being selected.
            if (TemIcmsDiferidoConfigurado())
            {
                taxAmountQuery.Fields.Add(fieldIcmsDiferido);
            }

            // The monofásico base and rate are selected together, under a single flag.
            if (_temConfiguracaoMonofasico)
            {
                taxAmountQuery.Fields.Add(campoBcIcmsMonofasico);
                taxAmountQuery.Fields.Add(campoAliquotaIcmsMonofasico);
            }
            // Receives the tax table name and runs just before the desoneração block; keep it
            // ahead of the flag checks that follow.
            SetDesoneracaoDeIcms(documentTaxAmount.TableName);

            // The desoneração columns are nested under _temDesoneracaoDeIcmsPadrao. The
            // description needs only that flag. The XML indicator also needs the technical-note
            // setting and _temCampoIndicadorDeson. The indicator field also needs
            // _equalOrMoreThenSap92Pl4. The value also needs _temDesoneracaoDeIcms.
            if (_temDesoneracaoDeIcmsPadrao)
            {
                taxAmountQuery.Fields.Add(fieldDescricaoDaDesoneracao);
                if (_settingCompany.ConsiderarNotaTecnica2023004 && _temCampoIndicadorDeson)
                {
                    taxAmountQuery.Fields.Add(fieldIndicadorDeDesoneracaoXml);
                }
                if (_equalOrMoreThenSap92Pl4)
                {
                    taxAmountQuery.Fields.Add(fieldIndicadorDeDesoneracaoCampo);
                }
                if (_temDesoneracaoDeIcms)
                {
                    taxAmountQuery.Fields.Add(fieldValorIcmsDesonerado);
                }
            }

            /*E-arv* - começo */

            if (_existeCampoCClasReforma)
            {
                // These columns come from shared _field templates with _existeCampo flags, not
                // from local templates. In the callback each one is read as a string by its
                // template's Name.
                taxAmountQuery.Fields.Add(_fieldCClasReforma);
            }

            if (_existeCampoReducaoAliquotaGoverno)
            {
                taxAmountQuery.Fields.Add(_fieldReducaoAliquotaGoverno);
            }

            if (_existeCampoReducao2)
            {
                taxAmountQuery.Fields.Add(_fieldReducao2);
            }

            if (_existeCampoAliquotaEfetiva)
            {
                taxAmountQuery.Fields.Add(_fieldPercentualAliqReduzida);
            }

            if (_temCampoValorDesonecaoSt)
            {
                // Unlike its neighbours in this block, this column uses a local template, and its
                // read in the callback sits outside the matching block there.
                taxAmountQuery.Fields.Add(campoValorIcmsDesoneradoSt);
            }

            if (_existeCampoCClassRegular)
            {
                taxAmountQuery.Fields.Add(_fieldCClasRegular);
            }

            if (_existeCampoTribRegular)
            {
                taxAmountQuery.Fields.Add(_fieldTribRegular);
            }

            if (_existeCampoValorBaseOutras)
            {
                taxAmountQuery.Fields.Add(_fieldValoBaseOutras);
            }

            if (_existeCampoPerOpPropria)
            {
                taxAmountQuery.Fields.Add(_fieldPerOpPropria);
            }

            if (_existeCampoCodigoCredPresOper)
            {
                taxAmountQuery.Fields.Add(_fieldCodigoCredPresOper);
            }

            if (_existeCampoPercentualCredPresOper)
            {
                taxAmountQuery.Fields.Add(_fieldPercentualCredPresOper);
            }

            if (_existeCampoValorCredPresOper)
            {
                taxAmountQuery.Fields.Add(_fieldValorCredPresOper);
            }

            if (_existeCampoCodigoCreditoPresumidoImposto)
            {
                taxAmountQuery.Fields.Add(_fieldCodigoCreditoPresumidoImposto);
            }

            if (_existeCampoCodigoBeneficioRbcImposto)
            {
                taxAmountQuery.Fields.Add(_fieldCodigoBeneficioRbcImposto);
            }

            /*E-arv* - fim */

            if (TratarEnquadramentoLegalIpi())
            {
                // When IPI legal framing is handled, the TX_cEnq column must exist in the tax
                // table. If it is missing, the whole load stops with an exception that asks for
                // that configuration.
                if (!ExisteCampo("TX_cEnq", documentTaxAmount.TableName))
                    throw new Exception("Não foi realizada a configuração do Enquadramento Legal do IPI.\nDocumentação: http://docs.produto.example/TaxOne.Nfe/DocumentosMarketing.html#nota-fiscal-com-enquadramento-legal-do-ipi");

                taxAmountQuery.Fields.Add(fieldEnquadramentoLegalIpi);
            }

            // Links each tax row to its tax type: T0's staType must equal T1's AbsId. Value1Column
            // makes this a column-to-column comparison, and the join is what lets T1's NfTaxId be
            // selected and filtered on.
            taxAmountQuery.Joins.Add(new Join(new TableQuery(taxType, false, "T1"), new WhereCollection(new QueryParam(documentTaxAmount.Collumns[DocumentTaxAmount.FieldsName.staType])
            {
                Value1Column = new QueryParam(taxType.Collumns[TaxAuthoritiesType.FieldsName.AbsId])
            })));
            // Rows are limited to this document's entry and to RelateType 1. The callback tests
            // RelateType == 1 again before reading the IPI framing code.
            taxAmountQuery.Where.Add(new QueryParam(documentTaxAmount.Collumns[DocumentTaxAmount.FieldsName.DocEntry], _doc.DocEntry));
            taxAmountQuery.Where.Add(new QueryParam(documentTaxAmount.Collumns[DocumentTaxAmount.FieldsName.RelateType], eCondition.Equal, 1));

            // Flattens every tax id list held in _taxCategories into one list. Example: two
            // categories holding [1, 2] and [3] give [1, 2, 3], and the loop below builds NfTaxId
            // = 1 OR NfTaxId = 2 OR NfTaxId = 3.
            var taxOneTaxCategories = _taxCategories.SelectMany(c => c.Value).ToList();
            WhereCollection whereTaxOne = new WhereCollection();
            // With no categories configured, id 0 is added so the OR group still has one
            // condition. The query then filters on NfTaxId = 0 instead of losing the filter, which
            // would return every tax row of the document.
            if (taxOneTaxCategories.IsEmpty())
            {
                taxOneTaxCategories.Add(0);
            }
            foreach (var taxId in taxOneTaxCategories)
            {
                whereTaxOne.Add(new QueryParam(taxType.Collumns[TaxAuthoritiesType.FieldsName.NfTaxId], taxId));
                // Each condition is marked Or so the group matches any listed id. The group is
                // added to Wheres as its own group, apart from the Where conditions on entry and
                // relation type.
                whereTaxOne.Last().Relationship = eRelationship.Or;
            }
            if (!whereTaxOne.IsEmpty())
            {
                taxAmountQuery.Wheres.Add(whereTaxOne);
            }

            // FillCollection runs the query and calls this callback once per result row, passing
            // the reader and that row's DocumentTaxAmount. The extra fields are attached to that
            // object as columns.
            var taxAmounts = documentTaxAmount.FillCollection<DocumentTaxAmount>(taxAmountQuery, (reader, taxAmount) =>
            {
                // Fresh fields are built from the templates for each row, so no two rows share a
                // field instance. A field whose column was not selected keeps whatever value its
                // constructor gives it.
                var valueIcmsDiferido = new TableAdapterField(fieldIcmsDiferido);
                var valorIcmsDesonerado = new TableAdapterField(fieldValorIcmsDesonerado);
                var descricaoDaDesoneracao = new TableAdapterField(fieldDescricaoDaDesoneracao);
                var tableCampoIndicadorDeDesoneracao = new TableAdapterField(fieldIndicadorDeDesoneracaoCampo);
                var indicadorDeDesoneracaoXml = new TableAdapterField(fieldIndicadorDeDesoneracaoXml);
                var tableAdapterFieldEnquadramentoLegalIpi = new TableAdapterField(fieldEnquadramentoLegalIpi);
                var tableAdapterFieldAliqInternaUfDestinatario = new TableAdapterField(fieldAliqInternaUfDestinatario);
                var tableAdapterFieldAliqUfEnvolvida = new TableAdapterField(fieldAliqUfEnvolvida);
                var tableAdapterFieldPercentualProvisorioPartilhaUf = new TableAdapterField(fieldPercentualProvisorioPartilhaUf);
                var tableAdapterFieldPercentualBaseIcmsUfDestinatario = new TableAdapterField(fieldPercentualBaseIcmsUfDestinatario);
                var tableAdapterFieldValorBaseIcmsUfDestinatario = new TableAdapterField(fieldValorBaseIcmsUfDestinatario);
                var tableAdapterFieldValorIcmsPartilhaUfDestinatario = new TableAdapterField(fieldValorIcmsPartilhaUfDestinatario);
                var tableAdapterFieldValorIcmsPartilhaUfRemetente = new TableAdapterField(fieldValorIcmsPartilhaUfRemetente);
                var tableAdapterFieldValorIcmsFundoCombatePobreza = new TableAdapterField(fieldValorIcmsFundoCombatePobreza);
                var tableAdapterFieldPercentualIcmsFundoCombatePobreza = new TableAdapterField(fieldPercentualIcmsFundoCombatePobreza);
                var tableAdapterFieldBaseCalculoFundoCombatePobrezaDestinatario = new TableAdapterField(fieldBaseCalculoFundoCombatePobrezaDestinatario);
                var valueModalidadeBc = new TableAdapterField(fieldModalidadeBc);
                var tableValorFcpEfetivo = new TableAdapterField(campoValorFcpEfetivo);
                var tableValorAliquotaFcpDif = new TableAdapterField(campoValorAliquotaFcpDif);
                var tableValorFcpDif = new TableAdapterField(campoValorFcpDif);
                var tableValorIcmsDesoneradoSt = new TableAdapterField(campoValorIcmsDesoneradoSt);
                var tableQtUnPadraoTribIpi = new TableAdapterField(fieldQtUnPadraoTribIpi);
                var tableValorUnTribIpi = new TableAdapterField(fieldValorUnTribIpi);
                var tableBaseCalculoIpiQtd = new TableAdapterField(fieldVBcIpiQtd);
                var tableBcIcmsMonofasico = new TableAdapterField(campoBcIcmsMonofasico);
                var tableAliqIcmsMonofasico = new TableAdapterField(campoAliquotaIcmsMonofasico);
                TableAdapterField valueCClasReforma = new TableAdapterField(_fieldCClasReforma);
                TableAdapterField valueReducao = new TableAdapterField(_fieldReducaoAliquotaGoverno);
                TableAdapterField valueReducao2 = new TableAdapterField(_fieldReducao2);
                TableAdapterField fieldPercentualAliqReduzida = new TableAdapterField(_fieldPercentualAliqReduzida);
                TableAdapterField fieldCClasRegular = new TableAdapterField(_fieldCClasRegular);
                TableAdapterField fieldTribRegular = new TableAdapterField(_fieldTribRegular);
                TableAdapterField fieldValBaseOutras = new TableAdapterField(_fieldValoBaseOutras);
                TableAdapterField fieldPerOpPropria = new TableAdapterField(_fieldPerOpPropria);
                TableAdapterField fieldCodigoCredPresOper = new TableAdapterField(_fieldCodigoCredPresOper);
                TableAdapterField fieldPercentualCredPresOper = new TableAdapterField(_fieldPercentualCredPresOper);
                TableAdapterField fieldValorCredPresOper = new TableAdapterField(_fieldValorCredPresOper);
                TableAdapterField fieldCodigoCreditoPresumidoImposto = new TableAdapterField(_fieldCodigoCreditoPresumidoImposto);
                TableAdapterField fieldCodigoBeneficioRbcImposto = new TableAdapterField(_fieldCodigoBeneficioRbcImposto);

                // These reads mirror the select block above condition for condition. For example,
                // with fieldItemExists false, none of these nine or ten columns was selected and
                // none is read.
                if (fieldItemExists)
                {
                    tableAdapterFieldAliqInternaUfDestinatario.Value = reader.Field<decimal>(Consts.CamposIcmsOperacaoInterstadual.AliqInternaUfDestinatario);
                    tableAdapterFieldAliqUfEnvolvida.Value = reader.Field<decimal>(Consts.CamposIcmsOperacaoInterstadual.AliqUfEnvolvida);
                    tableAdapterFieldPercentualProvisorioPartilhaUf.Value = reader.Field<decimal>(Consts.CamposIcmsOperacaoInterstadual.PercentualProvisorioPartilhaUf);
                    tableAdapterFieldPercentualBaseIcmsUfDestinatario.Value = reader.Field<decimal>(Consts.CamposIcmsOperacaoInterstadual.PercentualBaseIcmsUfDestinatario);
                    tableAdapterFieldValorBaseIcmsUfDestinatario.Value = reader.Field<decimal>(Consts.CamposIcmsOperacaoInterstadual.BaseCalculoUfDestinatario);
                    tableAdapterFieldValorIcmsPartilhaUfDestinatario.Value = reader.Field<decimal>(Consts.CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfDestinatario);
                    tableAdapterFieldValorIcmsPartilhaUfRemetente.Value = reader.Field<decimal>(Consts.CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfRemetente);
                    tableAdapterFieldValorIcmsFundoCombatePobreza.Value = reader.Field<decimal>(Consts.CamposIcmsOperacaoInterstadual.ValorIcmsFundoCombatePobreza);
                    tableAdapterFieldPercentualIcmsFundoCombatePobreza.Value = reader.Field<decimal>(Consts.CamposIcmsOperacaoInterstadual.PercentualIcmsFundoCombatePobreza);
                    if (_deveGerarParametrosNfe400)
                    {
                        tableAdapterFieldBaseCalculoFundoCombatePobrezaDestinatario.Value = reader.Field<decimal>(Consts.CamposIcmsOperacaoInterstadual.BaseCalculoFundoCombatePobrezaDestinatario);
                    }
                }

                if (_temFcpEfetivo)
                {
                    // Same precedence as the select: the effective FCP flag reads all three
                    // values, and the rate-only flag reads just the deferred FCP rate.
                    tableValorFcpEfetivo.Value = reader.Field<decimal>(Consts.ValorFcpEfetivo);
                    tableValorAliquotaFcpDif.Value = reader.Field<decimal>(Consts.ValorAliquotaFcpDif);
                    tableValorFcpDif.Value = reader.Field<decimal>(Consts.ValorFcpDif);
                }
                else if (_temFcpAliquota)
                {
                    tableValorAliquotaFcpDif.Value = reader.Field<decimal>(Consts.ValorAliquotaFcpDif);
                }

                if (_temValorPorUnTrib)
                {
                    tableQtUnPadraoTribIpi.Value = reader.Field<decimal>(_entidade.CampoQtUnPadraoTribIpi);
                    tableValorUnTribIpi.Value = reader.Field<decimal>(_entidade.CampoValorUnTribIpi);
                }

                if (_temModalidadeBc)
                {
                    // Read as a string, matching the String DbType of its template.
                    valueModalidadeBc.Value = reader.Field<string>("U_TXModBc");
                }

                if (TemIcmsDiferidoConfigurado())
                {
                    // Relies on TemIcmsDiferidoConfigurado returning the same result it returned
                    // when the column was selected.
                    valueIcmsDiferido.Value = reader.Field<decimal>(_campoValorIcmsDiferimento);
                }

                // The nesting matches the select exactly: each inner read needs both the outer
                // flag and its own condition. The XML indicator is read as decimal and the field
                // indicator as string.
                if (_temDesoneracaoDeIcmsPadrao)
                {
                    descricaoDaDesoneracao.Value = reader.Field<decimal>(Consts.CampoDescricaoDaDesoneracao);
                    if (_settingCompany.ConsiderarNotaTecnica2023004 && _temCampoIndicadorDeson)
                    {
                        indicadorDeDesoneracaoXml.Value = reader.Field<decimal>(Consts.IndicadorDeDeson);
                    }
                    if (_equalOrMoreThenSap92Pl4)
                    {
                        tableCampoIndicadorDeDesoneracao.Value = reader.Field<string>(Consts.CampoIndicadorDeDesoneracao);
                    }
                    if (_temDesoneracaoDeIcms)
                    {
                        descricaoDaDesoneracao.Value = reader.Field<decimal>(Consts.CampoDescricaoDaDesoneracao);
                        valorIcmsDesonerado.Value = reader.Field<decimal>(Consts.CampoValorIcmsDesonerado);
                    }
                }

                if (_temCampoValorDesonecaoSt)
                {
                    tableValorIcmsDesoneradoSt.Value = reader.Field<decimal>(Consts.CampoValorIcmsDesoneradoSt);
                }

                // The IPI framing code is read only for rows whose RelateType is 1, on top of the
                // same TratarEnquadramentoLegalIpi check that added the column.
                if (TratarEnquadramentoLegalIpi() && reader.Field<int>(DocumentTaxAmount.FieldsName.RelateType) == 1)
                {
                    tableAdapterFieldEnquadramentoLegalIpi.Value = reader.Field<string>(Consts.CampoEnquadramentoLegalIpi);
                }

                if (_existeCampoBaseCalculoQtCst3)
                {
                    tableBaseCalculoIpiQtd.Value = reader.Field<decimal>(Consts.CampoIpiQuantidade.BaseCalculoIpiQtd);
                }

                if (_temConfiguracaoMonofasico)
                {
                    tableBcIcmsMonofasico.Value = reader.Field<decimal>(_entidade.CampoBcIcmsMonofasico);
                    tableAliqIcmsMonofasico.Value = reader.Field<decimal>(_entidade.CampoAliquotaIcmsMonofasico);
                }

                /*E-arv* - começo*/
                if (_existeCampoCClasReforma)
                {
                    // Every field in this block is read as a string by its template's Name, so the
                    // stored Value is text even for rates and amounts.
                    valueCClasReforma.Value = reader.Field<string>(_fieldCClasReforma.Name);
                }

                if (_existeCampoReducaoAliquotaGoverno)
                {
                    valueReducao.Value = reader.Field<string>(_fieldReducaoAliquotaGoverno.Name);
                }

                if (_existeCampoReducao2)
                {
                    valueReducao2.Value = reader.Field<string>(_fieldReducao2.Name);
                }

                if (_existeCampoAliquotaEfetiva)
                {
                    fieldPercentualAliqReduzida.Value = reader.Field<string>(_fieldPercentualAliqReduzida.Name);
                }

                if (_existeCampoCClassRegular)
                {
                    fieldCClasRegular.Value = reader.Field<string>(_fieldCClasRegular.Name);
                }

                if (_existeCampoTribRegular)
                {
                    fieldTribRegular.Value = reader.Field<string>(_fieldTribRegular.Name);
                }

                if (_existeCampoValorBaseOutras)
                {
                    fieldValBaseOutras.Value = reader.Field<string>(_fieldValoBaseOutras.Name);
                }

                if (_existeCampoPerOpPropria)
                {
                    fieldPerOpPropria.Value = reader.Field<string>(_fieldPerOpPropria.Name);
                }

                if (_existeCampoCodigoCredPresOper)
                {
                    fieldCodigoCredPresOper.Value = reader.Field<string>(_fieldCodigoCredPresOper.Name);
                }

                if (_existeCampoPercentualCredPresOper)
                {
                    fieldPercentualCredPresOper.Value = reader.Field<string>(_fieldPercentualCredPresOper.Name);
                }

                if (_existeCampoValorCredPresOper)
                {
                    fieldValorCredPresOper.Value = reader.Field<string>(_fieldValorCredPresOper.Name);
                }

                if (_existeCampoCodigoCreditoPresumidoImposto)
                {
                    fieldCodigoCreditoPresumidoImposto.Value = reader.Field<string>(_fieldCodigoCreditoPresumidoImposto.Name);
                }

                if (_existeCampoCodigoBeneficioRbcImposto)
                {
                    fieldCodigoBeneficioRbcImposto.Value = reader.Field<string>(_fieldCodigoBeneficioRbcImposto.Name);
                }

                /*E-arv* - fim*/

                taxAmount.Collumns.Add(valueIcmsDiferido);
                // Every per-row field is attached, whether its column was selected or not, so each
                // row carries the same set of extra columns whatever the configuration. Code
                // looking one up by name finds the field, just without a value read here.
                taxAmount.Collumns.Add(valorIcmsDesonerado);
                taxAmount.Collumns.Add(tableValorIcmsDesoneradoSt);
                taxAmount.Collumns.Add(descricaoDaDesoneracao);
                taxAmount.Collumns.Add(tableCampoIndicadorDeDesoneracao);
                taxAmount.Collumns.Add(indicadorDeDesoneracaoXml);
                taxAmount.Collumns.Add(tableBaseCalculoIpiQtd);
                taxAmount.Collumns.Add(tableAdapterFieldEnquadramentoLegalIpi);
                taxAmount.Collumns.Add(tableAdapterFieldAliqInternaUfDestinatario);
                taxAmount.Collumns.Add(tableAdapterFieldAliqUfEnvolvida);
                taxAmount.Collumns.Add(tableAdapterFieldPercentualProvisorioPartilhaUf);
                taxAmount.Collumns.Add(tableAdapterFieldPercentualBaseIcmsUfDestinatario);
                taxAmount.Collumns.Add(tableAdapterFieldValorBaseIcmsUfDestinatario);
                taxAmount.Collumns.Add(tableAdapterFieldValorIcmsPartilhaUfDestinatario);
                taxAmount.Collumns.Add(tableAdapterFieldValorIcmsPartilhaUfRemetente);
                taxAmount.Collumns.Add(tableAdapterFieldValorIcmsFundoCombatePobreza);
                taxAmount.Collumns.Add(tableAdapterFieldPercentualIcmsFundoCombatePobreza);
                taxAmount.Collumns.Add(tableAdapterFieldBaseCalculoFundoCombatePobrezaDestinatario);
                taxAmount.Collumns.Add(valueModalidadeBc);
                taxAmount.Collumns.Add(tableQtUnPadraoTribIpi);
                taxAmount.Collumns.Add(tableValorUnTribIpi);
                taxAmount.Collumns.Add(tableValorFcpEfetivo);
                taxAmount.Collumns.Add(tableValorAliquotaFcpDif);
                taxAmount.Collumns.Add(tableValorFcpDif);
                taxAmount.Collumns.Add(tableBcIcmsMonofasico);
                taxAmount.Collumns.Add(tableAliqIcmsMonofasico);

                /*E-arv* - começo*/
                taxAmount.Collumns.Add(valueCClasReforma);
                taxAmount.Collumns.Add(valueReducao);
                taxAmount.Collumns.Add(valueReducao2);
                taxAmount.Collumns.Add(fieldPercentualAliqReduzida);
                taxAmount.Collumns.Add(fieldCClasRegular);
                taxAmount.Collumns.Add(fieldTribRegular);
                taxAmount.Collumns.Add(fieldValBaseOutras);
                taxAmount.Collumns.Add(fieldPerOpPropria);
                taxAmount.Collumns.Add(fieldCodigoCredPresOper);
                taxAmount.Collumns.Add(fieldPercentualCredPresOper);
                taxAmount.Collumns.Add(fieldValorCredPresOper);
                taxAmount.Collumns.Add(fieldCodigoCreditoPresumidoImposto);
                taxAmount.Collumns.Add(fieldCodigoBeneficioRbcImposto);
                /*E-arv* - fim*/

                TableAdapterField fieldNfTaxId = new TableAdapterField(taxType.Collumns[TaxAuthoritiesType.FieldsName.NfTaxId]);
                // The tax code id is read last and without a flag, because its column is always
                // selected. This id is what ties each row back to the ids gathered from
                // _taxCategories.
                fieldNfTaxId.Value = reader.Field<int>(fieldNfTaxId.Name);
                taxAmount.Collumns.Add(fieldNfTaxId);
            });

            // Stores the rows in the shared field, replacing any earlier load.
            _taxAmounts = taxAmounts;
        }
  }
}
