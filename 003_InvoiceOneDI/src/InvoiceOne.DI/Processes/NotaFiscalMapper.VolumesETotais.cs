/*
 * Derives the nota's volumes, vehicle and totals from the SAP document, and saves the fiscal texts
 * back to the process record. Volume data comes from the tax extension, optionally overridden by
 * the U_TX_NoSU field and supplemented by per-package rows, with weights converted to kilograms
 * through the SAP weight-unit table. AtualizaTotais fills the withholding fields from _taxSum and
 * the invoice total from GetTotalNf. GetTotalNf gathers document tax amounts by category, zeroes
 * or reduces some of them under document-type, version and option rules, and removes line taxes
 * already included in price. It then adds the line values and subtracts discount and relief, so
 * _notaFiscal.Linhas must already be mapped.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using Nampula.DI.B1;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.WithholdingTaxes;
using Nampula.DI.SqlDialects;
using TaxOne.DI.Impostos;
using TaxOne.Tipos;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using Nampula.DI.B1.Address;
using System.Linq;
using Process = InvoiceOne.DI.Processes.Process;
using System.Data;

namespace InvoiceOne.DI.Processes
{
    public partial class NotaFiscalMapper
    {
        /// <summary>
        /// Loads a fresh copy of the process by BatchId and copies the fiscal and complementary
        /// texts to it. The nota keeps up to 2000 and 5000 characters, while the process record
        /// gets the complementary text cut to 4000. The record is saved only if at least one text
        /// is non-empty.
        /// </summary>
        private void SalvarInfoFisco()
        {
            Process process = DBInvOne.GetByKey<Process>(_process.BatchId);

            _notaFiscal.InfoAdcionaisFisco = _notaFiscal.InfoAdcionaisFisco.MaxLength(2000);
            _notaFiscal.InformacoesComplementares = _notaFiscal.InformacoesComplementares.MaxLength(5000);

            process.InfFisco = _notaFiscal.InfoAdcionaisFisco;
            process.InfComplementar = _notaFiscal.InformacoesComplementares.MaxLength(4000);

            if (!string.IsNullOrEmpty(process.InfFisco) || !string.IsNullOrEmpty(process.InfComplementar))
            {
                process.Update();
            }
        }

        /// <summary>
        /// Returns the history text of the first entry with ChargeBackRequest status for the batch,
        /// or an empty string when there is none.
        /// </summary>
        private string GetChargeBack(long pBatchId)
        {
            ProcessHist processHist = DBInvOne.GetAll<ProcessHist>(new KeyValuePair<string, object>(Process.FieldsName.BatchId, pBatchId), new KeyValuePair<string, object>(Process.FieldsName.StatusId, ProcessStatusEnum.ChargeBackRequest)).FirstOrDefault();
            return processHist != null ? processHist.Hist : string.Empty;
        }

        /// <summary>
        /// Same lookup as GetChargeBack, but for the SendCancel status.
        /// </summary>
        private string GetCancelReason(long pBatchId)
        {
            ProcessHist processHist = DBInvOne.GetAll<ProcessHist>(new KeyValuePair<string, object>(Process.FieldsName.BatchId, pBatchId), new KeyValuePair<string, object>(Process.FieldsName.StatusId, ProcessStatusEnum.SendCancel)).FirstOrDefault();
            return processHist != null ? processHist.Hist : string.Empty;
        }

        /// <summary>
        /// Both weights are converted using the document's weight unit before being assigned.
        /// </summary>
        private void PreencheVolumes()
        {
            decimal brutoInKg = GetWeightInKg(_doc.TaxExtension.GrsWeight, _doc.WeightUnit);
            decimal liquidoInKg = GetWeightInKg(_doc.TaxExtension.NetWeight, _doc.WeightUnit);

            string numeracaoVolumes = string.Empty;

            // Numbering comes from U_TX_NoSU only when that column exists. If the column exists
            // but is empty for this document, the NoSU number from the tax extension is used
            // instead.
            if (ExistemCamposNoSU())
            {
                numeracaoVolumes = ObterDadosNoSU();
            }

            _notaFiscal.Volumes = new NotaFiscalVolume
            {
                QuantidadeVolumes = _doc.TaxExtension.QoP,
                NumeracaoVolumes = !string.IsNullOrEmpty(numeracaoVolumes) ? numeracaoVolumes : _doc.TaxExtension.NoSU.ToString(),
                PesoBruto = brutoInKg,
                PesoLiquido = liquidoInKg,
                Especie = _doc.TaxExtension.PackDesc,
                Marca = _doc.TaxExtension.Brand,
            };
        }

        /// <summary>
        /// Builds one NotaFiscalVolume per package row, ordered by PackageNum, only when
        /// PermitirOutrosTiposEmbalagensXml is set and the U_TX_qVol column exists. With no rows,
        /// VolumesEmbalagens is not assigned.
        /// </summary>
        private void PreencheVolumesEmbalagens()
        {
            if (!_settingCompany.PermitirOutrosTiposEmbalagensXml)
            {
                return;
            }

            if (!ExistColumnInSboTable("INV7", "U_TX_qVol"))
            {
                return;
            }

            string tableSufix = DocumentObjectType.GetTableNameSufix(_doc.ObjType);

            ISqlQueryGenerator generator = SqlDialectFactory.Generator;

            // The table is the document's own suffix plus "7", while the column check above is
            // made on INV7.
            string fullTableName = generator.MakeFullTableName(_doc.DBName, $"{tableSufix}7");

            string sql = $"Select {generator.SetQuote("PackageTyp")}, " +
                         $"{generator.SetQuote("U_TX_qVol")}, " +
                         $"{generator.SetQuote("U_TX_Marca")}, " +
                         $"{generator.SetQuote("U_TX_nVol")}, " +
                         $"{generator.SetQuote("U_TX_PesoL")}, " +
                         $"{generator.SetQuote("U_TX_PesoB")} " +
                         $"From {fullTableName} " +
                         $"Where {generator.SetQuote("DocEntry")} = {_doc.DocEntry} " +
                         $"Order By {generator.SetQuote("PackageNum")} ";

            DataTable packageTable = Nampula.DI.Connection.Instance.SqlServerQuery(sql);

            if (packageTable.Rows.Count <= 0)
            {
                return;
            }

            // Null columns become an empty string or 0. The quantity passes through Int64 and
            // invariant culture, so a stored 3.0 becomes "3" whatever the locale.
            _notaFiscal.VolumesEmbalagens = packageTable.AsEnumerable().Select(item => new NotaFiscalVolume
            {
                QuantidadeVolumes = item.IsNull("U_TX_qVol") ? string.Empty : Convert.ToInt64(item["U_TX_qVol"]).ToString(System.Globalization.CultureInfo.InvariantCulture),
                Especie = item.IsNull("PackageTyp") ? string.Empty : item["PackageTyp"].ToString(),
                Marca = item.IsNull("U_TX_Marca") ? string.Empty : item["U_TX_Marca"].ToString(),
                NumeracaoVolumes = item.IsNull("U_TX_nVol") ? string.Empty : item["U_TX_nVol"].ToString(),
                PesoLiquido = item.IsNull("U_TX_PesoL") ? 0 : Convert.ToDecimal(item["U_TX_PesoL"]),
                PesoBruto = item.IsNull("U_TX_PesoB") ? 0 : Convert.ToDecimal(item["U_TX_PesoB"])
            }).ToList();
        }

        /// <summary>
        /// Converts a weight to kilograms. The kg unit is found by display name, trying "Kg", then
        /// "kg", then "KG", and an exception is thrown if none exists. A weight already in the kg
        /// unit is returned unchanged. Otherwise it is scaled by the ratio of milligram values: 500
        /// in a unit of 1000 mg, with kg at 1000000 mg, gives 500 × 0.001 = 0.5.
        /// </summary>
        private decimal GetWeightInKg(decimal weight, short weightUnit)
        {
            WeightUnit kg = B1Helper.GetAll<WeightUnit>(_settingCompany.CompanyDb,
                                    new KeyValuePair<string, object>(WeightUnit.FieldsName.UnitDisply, "Kg"))
                                .FirstOrDefault()
                                ?? B1Helper.GetAll<WeightUnit>(_settingCompany.CompanyDb,
                                    new KeyValuePair<string, object>(WeightUnit.FieldsName.UnitDisply, "kg"))
                                .FirstOrDefault()
                                ?? B1Helper.GetAll<WeightUnit>(_settingCompany.CompanyDb,
                                    new KeyValuePair<string, object>(WeightUnit.FieldsName.UnitDisply, "KG"))
                                .FirstOrDefault();

            if (kg is null)
            {
                throw new Exception("Não foi encontrado unidade de peso em Kg - " +
                                    "[Acesse o cadastro de Peso e veja se tem a unidade Kg cadastrada]");
            }

            if (kg.UnitCode == weightUnit)
            {
                return weight;
            }

            var unit = B1Helper.GetByKey<WeightUnit>(_settingCompany.CompanyDb, weightUnit, "Unidade de Peso");

            // Guards the division below: a zero kg factor raises a descriptive exception instead
            // of dividing by zero.
            if (kg.WightInMG == 0)
            {
                throw new Exception("Não foi definido valor do Peso (mg) para a unidade de peso KG");
            }

            return weight * (unit.WightInMG / kg.WightInMG);
        }

        /// <summary>
        /// True when every listed field exists on OINV; the list holds only U_TX_NoSU.
        /// </summary>
        private bool ExistemCamposNoSU()
        {
            var fields = new[]
            {
                    "U_TX_NoSU"
                };

            return fields.All(field => ExistColumnInSboTable("OINV", field));
        }

        /// <summary>
        /// Reads U_TX_NoSU from the document header table ("O" plus the type suffix) for this
        /// DocEntry. The result can be null or empty, which PreencheVolumes treats as not set.
        /// </summary>
        private string ObterDadosNoSU()
        {
            string noSu = "U_TX_NoSU";
            string tableSufix = DocumentObjectType.GetTableNameSufix(_doc.ObjType);

            ISqlQueryGenerator generator = SqlDialectFactory.Generator;

            string fullTableName = generator.MakeFullTableName(_doc.DBName, $"O{tableSufix}");

            string sql = $"Select {generator.SetQuote(noSu ?? string.Empty)} From {fullTableName} " +
                         $"Where {generator.SetQuote("DocEntry")} = {_doc.DocEntry} ";

            var result = Nampula.DI.Connection.Instance.SqlExecuteScalar<string>(sql);

            return result;
        }

        /// <summary>
        /// Without a plate nothing is filled. The state becomes null when it is empty or "-1". The
        /// ANTT code is read only when PermitirInformarCodigoAntt is on, from the configured user
        /// field on OCRD for the document's carrier.
        /// </summary>
        private void PreencheVeiculo()
        {
            if (string.IsNullOrEmpty(_doc.TaxExtension.Vehicle))
            {
                return;
            }

            _notaFiscal.VeiculoPlaca = _doc.TaxExtension.Vehicle;
            var uf = _doc.TaxExtension.VidState.GetNullIfIsEmpty();
            _notaFiscal.VeiculoUf = uf?.Trim() == "-1" ? null : uf;

            if (!_settingCompany.PermitirInformarCodigoAntt)
            {
                return;
            }

            string anttCode = _settService
                .GetUserFieldValue(_settingCompany.CodigoAnttFieldName, _settingCompany.CompanyDb,
                    "OCRD", _doc.TaxExtension.Carrier);

            _notaFiscal.CodigoAntt = anttCode;
        }

        /// <summary>
        /// For IRRF and INSS with baseCalculo true, returns the taxable base. For every other
        /// combination baseCalculo is ignored and the withheld amount is returned. A blank WTCode
        /// means the tax is absent and gives 0 in both branches.
        /// </summary>
        private decimal GetWtTaxSum(WtTypeEnum wtTypeEnum, bool baseCalculo = false)
        {
            var tax = _taxSum.GetWtTaxAmount(wtTypeEnum);

            if (wtTypeEnum == WtTypeEnum.Irrf && baseCalculo || wtTypeEnum == WtTypeEnum.Inss && baseCalculo)
            {
                if (string.IsNullOrWhiteSpace(tax.WTCode))
                {
                    return 0;
                }

                return tax.TaxbleAmnt;
            }

            if (string.IsNullOrWhiteSpace(tax.WTCode))
            {
                return 0;
            }

            return tax.WTAmnt;
        }

        /// <summary>
        /// Uses the parameterless GetWtTaxAmount, whose amount AtualizaTotais stores as other
        /// retentions; a blank WTCode gives 0.
        /// </summary>
        private decimal GetWtTaxSum()
        {
            var tax = _taxSum.GetWtTaxAmount();

            if (string.IsNullOrWhiteSpace(tax.WTCode))
            {
                return 0;
            }

            return tax.WTAmnt;
        }

        /// <summary>
        /// Fills the nota's total and withholding fields. Bases are stored separately and left out
        /// of TotalDeImpostosRetidos, which adds only withheld amounts: PIS 6.50, COFINS 30.00 and
        /// CSLL 10.00, with the rest zero, give 46.50.
        /// </summary>
        private void AtualizaTotais()
        {
            _notaFiscal.ValorTotalNf = GetTotalNf();
            _notaFiscal.ValorRetidoPis = GetWtTaxSum(WtTypeEnum.Pis);
            _notaFiscal.ValorRetidoCofins = GetWtTaxSum(WtTypeEnum.Cofins);
            _notaFiscal.ValorRetidoCsll = GetWtTaxSum(WtTypeEnum.Csll);
            _notaFiscal.ValorRetidoBaseIrrf = GetWtTaxSum(WtTypeEnum.Irrf, true);
            _notaFiscal.ValorRetidoImpostoIrrf = GetWtTaxSum(WtTypeEnum.Irrf);
            _notaFiscal.ValorRetidoBaseInss = GetWtTaxSum(WtTypeEnum.Inss, true);
            _notaFiscal.ValorRetidoImpostoInss = GetWtTaxSum(WtTypeEnum.Inss);
            _notaFiscal.ValorRetidoImpostoIss = GetWtTaxSum(WtTypeEnum.Iss);
            _notaFiscal.ValorOutrasRetencoes = GetWtTaxSum();

            _notaFiscal.TotalDeImpostosRetidos = _notaFiscal.ValorRetidoPis
                                                + _notaFiscal.ValorRetidoCofins
                                                + _notaFiscal.ValorRetidoCsll
                                                + _notaFiscal.ValorRetidoImpostoIrrf
                                                + _notaFiscal.ValorRetidoImpostoInss
                                                + _notaFiscal.ValorRetidoImpostoIss
                                                + _notaFiscal.ValorOutrasRetencoes;
        }

        /// <summary>
        /// Passes -1 and true to the four-argument overload; GetTaxAmount below differs only in
        /// passing false.
        /// </summary>
        private DocumentTaxAmount GetTaxAmountDontIncludeInPrice(Document pDoc, IEnumerable<int> pNotaFiscalCategoryId)
        {
            // Não inclui no preço pois é para ser usado no total da NF.
            return GetTaxAmount(pDoc.DocEntry, -1, pNotaFiscalCategoryId, true);
        }

        private DocumentTaxAmount GetTaxAmount(Document pDoc, List<int> pNotaFiscalCategoryId)
        {
            // Pode manter com os tipos de imposto filtrados por pNotaFiscalCategoryId pois o Nfe5
            // precisa incluir o IPI no preço e somar os valores salvos em tags distintas no XML.
            return GetTaxAmount(pDoc.DocEntry, -1, pNotaFiscalCategoryId, false);
        }

        /// <summary>
        /// Computes the nota's total value. Document tax totals are fetched per category. Several
        /// are then reset to an empty DocumentTaxAmount or reduced according to document type,
        /// version and options, and line taxes included in price or exempt are taken back out.
        /// Complement or transfer notas add only taxes and other charges. All other notas add line
        /// values and taxes, then subtract discount and ICMS relief.
        /// </summary>
        private decimal GetTotalNf()
        {
            var valorTotalProdutosIpiCodigos = GetNotaFiscalCategoryId(TipoImpostoEnum.ValorTotalProdutosIpi);
            var valorTotalProdutosPisCodigos = GetNotaFiscalCategoryId(TipoImpostoEnum.ValorTotalProdutosPis);
            var valorTotalProdutosCofinsCodigos = GetNotaFiscalCategoryId(TipoImpostoEnum.ValorTotalProdutosCofins);
            var iiCodigos = GetNotaFiscalCategoryId(TipoImpostoEnum.II);
            var icmsCodigos = GetNotaFiscalCategoryId(TipoImpostoEnum.ValorTotalIcmsST);
            var icmsStCodigos = GetNotaFiscalCategoryId(TipoImpostoEnum.ValorTotalST);
            var outrasRetencoesCodigos = GetNotaFiscalCategoryId(TipoImpostoEnum.OutrasRetencoes);
            var valorTotalProdutosPisStCodigos = GetNotaFiscalCategoryId(TipoImpostoEnum.ValorTotalProdutosPisST);
            var baseCalculoFcp = GetNotaFiscalCategoryId(TipoImpostoEnum.ValorTotalBaseCalculoFcp);

            // The "other expenses" amount is read from the ValorTotalBaseCalculoFcp categories.
            var docNfOutrasDespesas = GetTaxAmountDontIncludeInPrice(_doc, baseCalculoFcp);
            var docNfOutrasRetencoes = GetTaxAmountDontIncludeInPrice(_doc, outrasRetencoesCodigos);
            var docIpi = GetTaxAmount(_doc, valorTotalProdutosIpiCodigos);
            var docPis = GetTaxAmountDontIncludeInPrice(_doc, valorTotalProdutosPisCodigos);
            var docIcmsSt = GetTaxAmount(_doc, icmsStCodigos);
            var docCofins = GetTaxAmountDontIncludeInPrice(_doc, valorTotalProdutosCofinsCodigos);
            var docImpostoImportacao = GetTaxAmountDontIncludeInPrice(_doc, iiCodigos);
            var docIcms = GetTaxAmount(_doc, icmsCodigos);

            // For deliveries and returns marked as devolution, the non-deductible share of IPI and
            // ICMS ST is removed line by line. A line with tax 100 and NonDdctPrc 30 takes 30 off
            // the document total.
            if (_doc.ObjType == eDocumentObjectType.oDeliveryNotes || _doc.ObjType == eDocumentObjectType.oReturns)
            {
                if (_notaFiscal.Opcoes.IsNfDevolucao)
                {
                    if (docIpi.NonDdctPrc > 0 || docIcmsSt.NonDdctPrc > 0)
                    {
                        decimal valorNFDebitadoIPI = 0;
                        decimal valorNFDebitadoICMS = 0;

                        foreach (Nampula.DI.B1.Documents.Line docSapLine in _doc.Lines)
                        {
                            if (docIpi.NonDdctPrc > 0)
                            {
                                var docTaxAmountIpi = GetTaxAmountByLine(docSapLine, valorTotalProdutosIpiCodigos);
                                valorNFDebitadoIPI += docTaxAmountIpi.TaxSum * (docTaxAmountIpi.NonDdctPrc / 100);
                            }

                            if (docIcmsSt.NonDdctPrc > 0)
                            {
                                var docTaxAmountIcmsSt = GetTaxAmountByLine(docSapLine, icmsStCodigos);
                                valorNFDebitadoICMS += docTaxAmountIcmsSt.TaxSum * (docTaxAmountIcmsSt.NonDdctPrc / 100);
                            }
                        }

                        docIpi.TaxSum -= valorNFDebitadoIPI;
                        docIcmsSt.TaxSum -= valorNFDebitadoICMS;
                    }
                }
            }

            // Applies to deliveries linked to a future-delivery nota, with
            // InformarIpiStvOutroEntregaNfFutura set and some IPI or ICMS ST present. IPI and ICMS
            // are dropped, and ICMS ST is kept only when the emitter's state is in
            // _estadosPelaLeiNaoDestacarIcms.
            if (_notaFiscal.Opcoes.InformarIpiStvOutroEntregaNfFutura && _notaFiscal.Opcoes.IsEntregaVinculadaNfFutura && (docIpi.TaxSum > 0 || docIcmsSt.TaxSum > 0))
            {
                docIpi = new DocumentTaxAmount();
                docIcmsSt = _estadosPelaLeiNaoDestacarIcms.Contains(_notaFiscal.Emitente.Endereco.State) ? docIcmsSt : new DocumentTaxAmount();
                docIcms = new DocumentTaxAmount();
            }

            // In those same states, reserved invoices of any type other than oInvoices drop ICMS
            // ST.
            if (_estadosPelaLeiNaoDestacarIcms.Contains(_notaFiscal.Emitente.Endereco.State) && _notaFiscal.Opcoes.IsReservedInvoice && _doc.ObjType != eDocumentObjectType.oInvoices)
            {
                docIcmsSt = new DocumentTaxAmount();
            }

            if (_doc.ObjType == eDocumentObjectType.oInvoices || _doc.ObjType == eDocumentObjectType.oCreditNotes)
            {
                // Para Nota Fiscal de Saída de Devolução, a configuração GenerateTagDevolutionIpi deve estar ativa para
                // somar o valor do imposto no campo vDevTrib ao valor da NFe. A regra é buscada no cadastro de Modelos de NF.
                // Já para Nota Fiscal de Saída o parâmetro está sempre habilitado.
                if (_process.GenerateTagDevolutionIpi)
                {
                    // With the flag on, credit notes that are not a standalone reversal, and all
                    // invoices, drop IPI from this total.
                    if (_doc.ObjType == eDocumentObjectType.oCreditNotes && _notaFiscal.Opcoes.IsNfeEstornoAvulso == false)
                    {
                        docIpi = new DocumentTaxAmount();
                    }
                    else if (_doc.ObjType == eDocumentObjectType.oInvoices)
                    {
                        docIpi = new DocumentTaxAmount();
                    }
                }
            }

            // IPI is also dropped when HablitarDeterminacaoCst is on and EhDebitoOuCredito is
            // true.
            if (_notaFiscal.Opcoes.HablitarDeterminacaoCst && (_notaFiscal.EhDebitoOuCredito))
            {
                docIpi = new DocumentTaxAmount();
            }

            var docPisST = GetTaxAmountDontIncludeInPrice(_doc, valorTotalProdutosPisStCodigos);

            // bTemIpiEmitido below is true only for future-delivery notas whose line ValorOutros
            // sum equals the IPI total, meaning that amount already enters through the lines.
            var bDeveSomarTotal = DeveSomarTotal(_settingCompany);

            // Não somar o IPI caso a flag esteja ativada no configurador, caso já tenha sido emitido IPI no modelo antigo
            // (Nota Fiscal Futura de PR), a SEFAZ não aceitará a nota (o valor do IPI já foi incluído) para o modelo novo (Pedido Faturado de PR)
            var bTemIpiEmitido = _notaFiscal.Linhas.Sum(v => v.ValorOutros) == docIpi.TaxSum && _notaFiscal.Opcoes.IsEntregaVinculadaNfFutura;

            // When _equalOrMoreThenSap92Pl4 holds and DeveSomarTotal returned false, PIS, PIS ST,
            // COFINS and II drop out of the total.
            if (_equalOrMoreThenSap92Pl4 && !bDeveSomarTotal)
            {
                // Só somar 1 vez o imposto
                docPis = new DocumentTaxAmount();
                docPisST = new DocumentTaxAmount();
                docCofins = new DocumentTaxAmount();
                docImpostoImportacao = new DocumentTaxAmount();
            }

            // For future-delivery notas on these versions, a tax flagged both in price and exempt
            // is dropped. For IPI this applies only when DestacarIpiNaNfeFutura is off; IPI is
            // also dropped when it was already emitted. ICMS ST is kept for emitters in PR.
            if (_equalOrMoreThenSap92Pl4 && _notaFiscal.Opcoes.IsEntregaVinculadaNfFutura)
            {
                if ((docIpi.TaxInPrice == YesNoClass.ToYesNoString(eYesNo.ynYes) &&
                    docIpi.Exempt == YesNoClass.ToYesNoString(eYesNo.ynYes) &&
                    !_notaFiscal.Opcoes.DestacarIpiNaNfeFutura)
                    || bTemIpiEmitido)
                {
                    docIpi = new DocumentTaxAmount();
                }

                // The PR check exempts emitters in that state from dropping ICMS ST here.
                if (docIcmsSt.TaxInPrice == YesNoClass.ToYesNoString(eYesNo.ynYes) &&
                    docIcmsSt.Exempt == YesNoClass.ToYesNoString(eYesNo.ynYes) && _notaFiscal.Emitente.Endereco.State != "PR")
                {
                    docIcmsSt = new DocumentTaxAmount();
                }

                if (docIcms.TaxInPrice == YesNoClass.ToYesNoString(eYesNo.ynYes) &&
                    docIcms.Exempt == YesNoClass.ToYesNoString(eYesNo.ynYes))
                {
                    docIcms = new DocumentTaxAmount();
                }
            }

            // Reserved invoices apply the same IPI rule for taxes flagged both in price and
            // exempt.
            if (_equalOrMoreThenSap92Pl4 && _notaFiscal.Opcoes.IsReservedInvoice)
            {
                if (!_notaFiscal.Opcoes.DestacarIpiNaNfeFutura && (docIpi.TaxInPrice == YesNoClass.ToYesNoString(eYesNo.ynYes) && docIpi.Exempt == YesNoClass.ToYesNoString(eYesNo.ynYes)))
                {
                    docIpi = new DocumentTaxAmount();
                }
            }

            // Per-line correction. For lines whose CST suffix is in the retained list, retained
            // FCP is taken off docIcms, and retained ST (plus the monophasic values when
            // ConsiderarIcmsMonofasico is on) off docIcmsSt, each only if included in price or
            // exempt. Other lines take their own included or exempt ICMS ST off docIcmsSt.
            foreach (var item in _notaFiscal.Linhas)
            {
                if (InvoiceOne.DI.Models.Consts.ICMS_RETIDO_CST_60_500_61_15.Contains(item.CstSuffix))
                {
                    if (item.ICMSFCombatePobrezaRetidoSt.InclusoNoPreco || item.ICMSFCombatePobrezaRetidoSt.Isento)
                    {
                        docIcms.TaxSum -= item.ICMSFCombatePobrezaRetidoSt.ValorImposto;
                    }

                    if (item.IcmsRetidoSt.InclusoNoPreco || item.IcmsRetidoSt.Isento)
                    {
                        docIcmsSt.TaxSum -= item.IcmsRetidoSt.ValorImposto;
                    }

                    if (_notaFiscal.Opcoes.ConsiderarIcmsMonofasico)
                    {
                        if (item.IcmsMonofasicoRet.InclusoNoPreco || item.IcmsMonofasicoRet.Isento)
                        {
                            docIcmsSt.TaxSum -= item.IcmsMonofasicoRet.ValorImposto;
                        }

                        if (item.IcmsMonofasicoReten.InclusoNoPreco || item.IcmsMonofasicoReten.Isento)
                        {
                            docIcmsSt.TaxSum -= item.IcmsMonofasicoReten.ValorImposto;
                        }
                    }
                }
                else if (item.IcmsSt.InclusoNoPreco || item.IcmsSt.Isento)
                {
                    docIcmsSt.TaxSum -= item.IcmsSt.ValorImposto;
                }
            }

            // Line totals; returned IPI is added only when _deveGerarParametrosNfe400 is set.
            var valorDosProdutos = _notaFiscal.Linhas.Sum(v => v.ValorProduto);
            var valorDoFrete = _notaFiscal.Linhas.Sum(v => v.ValorFrete);
            var valorDoSeguro = _notaFiscal.Linhas.Sum(v => v.ValorSeguro);
            var valorDasOutras = _notaFiscal.Linhas.Sum(v => v.ValorOutros);
            var valorDoDesconto = _notaFiscal.Linhas.Sum(v => v.ValorDesconto);
            var valorTotalIpiDevolvido = _deveGerarParametrosNfe400 ? _notaFiscal.Linhas.Sum(v => v.ValIpiDevol) : 0;
            // ICMS relief from lines whose relief is not due to a retained tax.
            var iRGC = _notaFiscal.Linhas
                .Where(c => c.Icms.TemDesoneracao && !c.Icms.TemDesoneracaoPorImpostoRetido)
                .Sum(c => c.Icms.ValorDesoneracao);

            // Complement or transfer: product value, freight, insurance and discount do not enter
            // the total. Importers additionally add II, PIS and COFINS.
            if (_notaFiscal.Opcoes.IsTaxComplOrTransf)
            {
                if (!_notaFiscal.Destinatario.FiscalIds.IsImporter)
                {
                    return docIpi.TaxSum
                        + docIcmsSt.TaxSum
                        + valorDasOutras
                        + docNfOutrasRetencoes.TaxSum
                        + docIcms.TaxSum
                        + docNfOutrasDespesas.TaxSum;
                }

                return docIpi.TaxSum
                    + docIcmsSt.TaxSum
                    + valorDasOutras
                    + docNfOutrasRetencoes.TaxSum
                    + docImpostoImportacao.TaxSum
                    + docIcms.TaxSum
                    + docNfOutrasDespesas.TaxSum
                    + docPis.TaxSum
                    + docCofins.TaxSum;
            }

            // Example: products 1000, IPI 100 and freight 50, with everything else zero, give 1150
            // here; a discount of 20 later brings it to 1130.
            var totalNf = valorDosProdutos
                         + docImpostoImportacao.TaxSum
                         + docPis.TaxSum
                         + docCofins.TaxSum
                         + docIcmsSt.TaxSum
                         + docIpi.TaxSum
                         + docIcms.TaxSum
                         + docNfOutrasDespesas.TaxSum
                         + docNfOutrasRetencoes.TaxSum
                         + docPisST.TaxSum
                         + valorDoFrete
                         + valorDoSeguro
                         + valorDasOutras
                         + valorTotalIpiDevolvido;

            // Entry notas may add the line ICMS CIDE values, which are also recorded in ValorVCid.
            if (_notaFiscal.TipoNf == TipoDocumentoFiscalEnum.Entrada && _settingCompany.ConsiderarVcideVlrTotalNfeEntrada)
            {
                decimal valorIcmsCide = _notaFiscal.Linhas.Sum(l => l.IcmsCide.TemImposto ? l.IcmsCide.ValorImposto : 0);
                totalNf += valorIcmsCide;
                _notaFiscal.ValorVCid = valorIcmsCide;
            }

            // The discount is subtracted after every addition, including CIDE.
            totalNf -= valorDoDesconto;

            // The relief summed in iRGC is subtracted unless _temDesoneracaoPorCodigoDeImposto is
            // set.
            if (!_temDesoneracaoPorCodigoDeImposto)
            {
                totalNf -= iRGC;
            }

            // Relief on lines flagged by tax code is subtracted when DeveAbaterDesoneracao allows
            // it.
            if (DeveAbaterDesoneracao())
            {
                var vICMSDeson = _notaFiscal.Linhas
                    .Where(c => c.Icms.TemDesoneracao && c.Icms.TemDesoneracaoCodigoDeImposto)
                    .Sum(c => c.Icms.ValorDesoneracao);

                totalNf -= vICMSDeson;
            }

            // For entry notas, AFRMM from every import declaration on every line is added. Lines
            // without declarations count as zero, and a sum that is not positive is ignored.
            if (_settingCompany.SomarVafrmmAoTotalNfEntrada && _notaFiscal.TipoNf == TipoDocumentoFiscalEnum.Entrada)
            {
                decimal valorAFRMM = _notaFiscal.Linhas.Sum(l => (l.DeclaracoesImportacao ?? new List<NotaFiscalLinhaDi>()).Sum(di => di.ValorAfrmm));

                if (valorAFRMM > decimal.Zero)
                {
                    totalNf += valorAFRMM;
                }
            }

            return totalNf;
        }
    }
}
