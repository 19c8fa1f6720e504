/*
 * Fills every tax group of one fiscal-note line (ICMS and its variants, IPI, IOF, PIS, COFINS,
 * Simples, ISS and the IS/CBS/IBS reform taxes) from the tax rows of the source document line.
 * Each group follows the same path: GetNotaFiscalCategoryId finds the categories for a tax type,
 * GetTaxAmountByLine picks the matching tax row and GetNotaFiscalImpostoByTaxAmount turns it into
 * a NotaFiscalImposto. Document-wide options and instance fields then zero, move or rebuild those
 * groups for special documents (transfers, reserved invoices, future deliveries, returns,
 * monophase ICMS). Some instance fields, such as the ICMS exemption flags, are changed here and
 * read again when later lines are mapped. The last step totals the approximate taxes for the
 * transparency tag.
 */
#region Using

using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.Documents;
using System;
using System.Data;
using System.Linq;
using System.Text;
using TaxOne.DI.Impostos;
using TaxOne.Tipos;

#endregion

namespace InvoiceOne.DI.Processes
{
    public partial class NotaFiscalMapper
    {
        /// <summary>
        /// Reads the tax rows of the document line and writes every tax field of linha; the order
        /// of the blocks matters because later blocks overwrite or zero what earlier ones set.
        /// </summary>
        private void GetlImpostosByLine(NotaFiscalLinha linha, Line line)
        {
            // Starts empty; it is replaced only when ConsiderarIcmsEfetivoDaLinha is on, and the
            // CST 60/500 retained-ST block reads it again under the same option.
            var icmsEfetivo = new IcmsEfetivoLinha();
            linha.CstCode = line.CSTCode;
            // The suffix, not the full code, drives every CST comparison below (60, 500, 02, 53,
            // 15, 61 and the Simples list).
            linha.CstSuffix = line.CSTCode.AfterOrEmpty(".");

            // Under the simple regime the suffix is swapped for the related CSOSN, chosen by CFOP
            // and by whether the item is a service, so all later suffix checks compare CSOSN
            // values.
            if (_settingCompany.IsSimpleRegime())
                linha.CstSuffix = GetRelationCsosnByCst(linha.CstSuffix, linha.Cfop.Code, linha.IsServiceItem());

            if (DeveInformarIcmsOperacoesInterestaduais(linha))
            {
                // The validation result is written to both the document-wide option and the line,
                // so the option keeps the value from the last line that passed this check.
                var valida = ValidaCamposIcmsOperacaoInterstaduais();
                _notaFiscal.Opcoes.InformarIcmsOperacaoInterestadual = valida;
                linha.InformarIcmsOperacaoInterestadual = valida;
            }
            else
            {
                // Lines that do not need the interstate group still get an object marked without
                // tax, so later code can read it without a null check.
                linha.IcmsOperacoesInterstaduais = new NotaFiscalImpostoIcmsOperacoesInterestaduais
                { TemImposto = false };
            }


            var categoryIdsIcms = GetNotaFiscalCategoryId(TipoImpostoEnum.Icms);
            var taxLineIcms = GetTaxAmountByLine(line, categoryIdsIcms);
            linha.Icms = GetNotaFiscalImpostoByTaxAmount(taxLineIcms);

            // Contains matches "51" anywhere in the full CST code, not only in the suffix.
            if (linha.CstCode.Contains("51"))
            {
                linha.Icms.TemDiferimento = true;

                // Operation value is base times rate percent, rounded to two places; for base
                // 1000.00 and rate 18 it is 180.00, and with a tax value of 120.00 the deferred
                // value becomes 60.00.
                var vicmsop = Math.Round(linha.Icms.BaseCalculo * (linha.Icms.Aliquota / 100), 2);
                var vicmsdif = vicmsop - linha.Icms.ValorImposto;

                linha.Icms.ValorDiferimento = vicmsdif;
                linha.Icms.ValorOperacaoDif = vicmsop;

            }

            // The default exemption needs three things at once: the row's indicator column set to
            // Yes, the default-exemption setting and the SAP 9.2 PL4-or-later flag.
            var temDesoneracaoPadrao = ((TableAdapter)taxLineIcms).Collumns[Consts.CampoIndicadorDeDesoneracao].GetString() == YesNoClass.ToYesNoString(Nampula.DI.B1.eYesNo.ynYes) && _temDesoneracaoDeIcmsPadrao && _equalOrMoreThenSap92Pl4;
            // The default exemption only applies when its total is positive; it then fixes the
            // indicator to "1".
            if (temDesoneracaoPadrao && _totalDesoneradoPadrao > decimal.Zero)
            {
                linha.Icms.TemDesoneracao = true;
                linha.Icms.DescricaoDaDesoneracao = _motivoDesoneracaoPadrao;
                linha.Icms.ValorDesoneracao = _totalDesoneradoPadrao;
                linha.Icms.IndicadorIcmsDesonerado = "1";
                // Clearing this field turns off the per-tax-code exemption block below, and since
                // it is an instance field it also stays off for the lines mapped after this one.
                _temDesoneracaoDeIcms = false;
            }

            //apenas se tem controle de desoneração
            if (_temDesoneracaoDeIcms)
            {
                // Exemption per tax code is taken as present when the exempted-value column is not
                // zero.
                linha.Icms.TemDesoneracao = ((TableAdapter)taxLineIcms).Collumns[Consts.CampoValorIcmsDesonerado].GetDecimal() != decimal.Zero;
                if (linha.Icms.TemDesoneracao)
                {
                    linha.Icms.TemDesoneracaoCodigoDeImposto = true;
                    linha.Icms.ValorDesoneracao = ((TableAdapter)taxLineIcms).Collumns[Consts.CampoValorIcmsDesonerado].GetDecimal();
                    // The reason column may be numeric or text depending on its database type; a
                    // numeric value is converted to an integer and then to text so both forms give
                    // the same string.
                    if (((TableAdapter)taxLineIcms).Collumns[Consts.CampoDescricaoDaDesoneracao].DbType == DbType.Decimal)
                    {
                        var motDesoneracao = ((TableAdapter)taxLineIcms).Collumns[Consts.CampoDescricaoDaDesoneracao].GetDecimal();
                        linha.Icms.DescricaoDaDesoneracao = motDesoneracao.To<int>().To<string>();
                    }
                    else
                    {
                        linha.Icms.DescricaoDaDesoneracao = ((TableAdapter)taxLineIcms).Collumns[Consts.CampoDescricaoDaDesoneracao].GetString();
                    }

                    // The indicator is only read when that column exists; otherwise
                    // IndicadorIcmsDesonerado keeps what the helper returned.
                    if (_temCampoIndicadorDeson)
                    {
                        if (((TableAdapter)taxLineIcms).Collumns[Consts.IndicadorDeDeson].DbType == DbType.Decimal)
                        {
                            var indicador = ((TableAdapter)taxLineIcms).Collumns[Consts.IndicadorDeDeson].GetDecimal();
                            linha.Icms.IndicadorIcmsDesonerado = indicador.To<int>().To<string>();
                        }
                        else
                        {
                            linha.Icms.IndicadorIcmsDesonerado = ((TableAdapter)taxLineIcms).Collumns[Consts.IndicadorDeDeson].GetString();
                        }
                    }
                    // Once any line used a per-tax-code exemption, this field stops the
                    // withheld-tax exemption below for this and later lines.
                    _temDesoneracaoPorCodigoDeImposto = true;
                }
            }

            // The AND only ever lowers the field: after a line with tax-code or default exemption
            // it stays false for every later line unless set elsewhere.
            _temDesoneracaoDeIcmsPorImpostoRetido = _temDesoneracaoDeIcmsPorImpostoRetido && !_temDesoneracaoPorCodigoDeImposto && !temDesoneracaoPadrao;
            if (_temDesoneracaoDeIcmsPorImpostoRetido)
            {
                // A null result means no withheld-tax exemption for this line; otherwise Item1 is
                // the value and Item2 the reason.
                var desoneradoRetido = _impostoRetidoNaFonteService.GetDesoneracaoPorImpostoRetido(line, _entidade);
                if (desoneradoRetido != null)
                {
                    linha.Icms.ValorDesoneracao = desoneradoRetido.Item1;
                    linha.Icms.DescricaoDaDesoneracao = desoneradoRetido.Item2;
                    linha.Icms.IndicadorIcmsDesonerado = "1";
                    linha.Icms.TemDesoneracaoPorImpostoRetido = true;
                    linha.Icms.TemDesoneracao = true;
                }
            }

            //desconsidera os valores abaixo caso a opção esteja ativo
            if (_notaFiscal.Opcoes.IsTaxTransf)
            {
                // Runs after the exemption steps, so only the ICMS base is cleared; rate, tax
                // value and exemption data stay.
                linha.Icms.BaseCalculo = decimal.Zero;
            }

            if (_notaFiscal.Opcoes.IsNfTransferenciaMercadoria)
            {
                // Merchandise transfers clear base and rate but keep the ICMS value computed for
                // the line.
                linha.Icms.BaseCalculo = decimal.Zero;
                linha.Icms.Aliquota = decimal.Zero;
            }

            if (_notaFiscal.Opcoes.IsNfeTransferenciaCreditoAculumado)
            {
                linha.Icms.BaseCalculo = decimal.Zero;
                linha.Icms.Aliquota = decimal.Zero;
                // For accumulated-credit transfers the ICMS value becomes the full product value,
                // with base and rate cleared.
                linha.Icms.ValorImposto = linha.ValorProduto;
            }

            // The option is document-wide, so this block can also run for a line that took the
            // else branch at the interstate check; that line then reuses the object created there.
            if (_notaFiscal.Opcoes.InformarIcmsOperacaoInterestadual)
            {
                var informarImpostos = true;
                if (_notaFiscal.Opcoes.IsReservedInvoice || _notaFiscal.Opcoes.IsNfDevolucaoDeEntregaFutura)
                {
                    // For reserved invoices and future-delivery returns the shared values are only
                    // reported when ImpostoSobreRi says ICMS applies; otherwise the value fields
                    // below are set to zero while the percentages are still read.
                    informarImpostos = ImpostoSobreRi(taxLineIcms, TipoImpostoEnum.Icms);
                }

                // Guards against a line whose interstate object was never created in this call.
                if (linha.IcmsOperacoesInterstaduais == null)
                    linha.IcmsOperacoesInterstaduais = new NotaFiscalImpostoIcmsOperacoesInterestaduais();

                linha.IcmsOperacoesInterstaduais.PercentualIcmsFundoCombateProbreza = ((TableAdapter)taxLineIcms).Collumns[Consts.CamposIcmsOperacaoInterstadual.PercentualIcmsFundoCombatePobreza].GetDecimal();
                linha.IcmsOperacoesInterstaduais.AliquotaInternaUfDestinatario = ((TableAdapter)taxLineIcms).Collumns[Consts.CamposIcmsOperacaoInterstadual.AliqInternaUfDestinatario].GetDecimal();
                linha.IcmsOperacoesInterstaduais.AliquotaInterestadualUfEnvolvidas = ((TableAdapter)taxLineIcms).Collumns[Consts.CamposIcmsOperacaoInterstadual.AliqUfEnvolvida].GetDecimal();

                //fazer essa verificação , pois caso contrario não irá gerar corretamente a xml 
                if (linha.IcmsOperacoesInterstaduais.AliquotaInterestadualUfEnvolvidas == 0)
                {
                    // A zero interstate rate turns off the group for this line only; the remaining
                    // fields are still filled.
                    linha.InformarIcmsOperacaoInterestadual = false;
                }
                linha.IcmsOperacoesInterstaduais.PercentualProvisorioPartilhaEntreEstados = ((TableAdapter)taxLineIcms).Collumns[Consts.CamposIcmsOperacaoInterstadual.PercentualProvisorioPartilhaUf].GetDecimal();
                linha.IcmsOperacoesInterstaduais.BaseCalculoUfDestinatario = informarImpostos ? ((TableAdapter)taxLineIcms).Collumns[Consts.CamposIcmsOperacaoInterstadual.BaseCalculoUfDestinatario].GetDecimal() : decimal.Zero;
                linha.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfDestinatario = informarImpostos ? ((TableAdapter)taxLineIcms).Collumns[Consts.CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfDestinatario].GetDecimal() : decimal.Zero;
                linha.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfRemetente = informarImpostos ? ((TableAdapter)taxLineIcms).Collumns[Consts.CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfRemetente].GetDecimal() : decimal.Zero;
                linha.IcmsOperacoesInterstaduais.ValorIcmsFundoCombatePobreza = informarImpostos ? ((TableAdapter)taxLineIcms).Collumns[Consts.CamposIcmsOperacaoInterstadual.ValorIcmsFundoCombatePobreza].GetDecimal() : decimal.Zero;
                linha.IcmsOperacoesInterstaduais.BaseCalculoFundoCombatePobrezaDestinatario = informarImpostos ? ((TableAdapter)taxLineIcms).Collumns[Consts.CamposIcmsOperacaoInterstadual.BaseCalculoFundoCombatePobrezaDestinatario].GetDecimal() : decimal.Zero;
            }

            if (_settingCompany.IsSimpleRegime())
            {
                // Credit rate and value are copied from ICMS before the CSOSN check, so the
                // Simples credit survives even when ICMS is zeroed next.
                linha.AliquotaCredSn = linha.Icms.Aliquota;
                linha.ValorCredSn = linha.Icms.ValorImposto;

                // For these CSOSN codes the ICMS value and base are cleared, leaving the rate and
                // the credit fields copied above.
                if (linha.CstSuffix.Equals(Consts.IcmsSn101) ||
                    linha.CstSuffix.Equals(Consts.IcmsSn201) ||
                    linha.CstSuffix.Equals(Consts.IcmsSn102) ||
                    linha.CstSuffix.Equals(Consts.IcmsSn202) ||
                    linha.CstSuffix.Equals(Consts.IcmsSn103) ||
                    linha.CstSuffix.Equals(Consts.IcmsSn203) ||
                    linha.CstSuffix.Equals(Consts.IcmsSn500))
                {
                    linha.Icms.ValorImposto = decimal.Zero;
                    linha.Icms.BaseCalculo = decimal.Zero;
                }
            }

            if (_notaFiscal.Opcoes.ConsiderarIcmsMonofasico)
            {
                // Validation runs before both monophase branches for every line once the option is
                // on.
                ValidarConfiguracaoIcmsMonofasico(linha);

                // For suffix 02 ICMS is moved to the monophase group only when the monophase rate
                // column is positive; base and rate come from the monophase columns and ICMS is
                // reset to an empty imposto.
                if (linha.CstSuffix == "02")
                {
                    var aliquotaIcmsMonofasico = ((TableAdapter)taxLineIcms).Collumns[_entidade.CampoAliquotaIcmsMonofasico].GetDecimal();
                    if (aliquotaIcmsMonofasico > decimal.Zero)
                    {
                        linha.IcmsMonofasico = linha.Icms;
                        linha.IcmsMonofasico.BaseCalculo = ((TableAdapter)taxLineIcms).Collumns[_entidade.CampoBcIcmsMonofasico].GetDecimal();
                        linha.IcmsMonofasico.Aliquota = aliquotaIcmsMonofasico;
                        linha.Icms = new NotaFiscalImposto();
                    }
                }

                // Suffix 53 moves ICMS to the monophase group without checking the rate, fills the
                // monophase deferral values and then resets ICMS.
                if (linha.CstSuffix == "53")
                {
                    linha.IcmsMonofasico = linha.Icms;
                    linha.IcmsMonofasico.BaseCalculo = ((TableAdapter)taxLineIcms).Collumns[_entidade.CampoBcIcmsMonofasico].GetDecimal();
                    linha.IcmsMonofasico.Aliquota = ((TableAdapter)taxLineIcms).Collumns[_entidade.CampoAliquotaIcmsMonofasico].GetDecimal();

                    // Operation value is base times the monophase rate column, rounded to two
                    // places; the deferred value is that minus the tax value carried over from
                    // ICMS.
                    var vicmsop = Math.Round(linha.IcmsMonofasico.BaseCalculo * linha.IcmsMonofasico.Aliquota, 2);
                    var vicmsdif = vicmsop - linha.IcmsMonofasico.ValorImposto;

                    linha.IcmsMonofasicoDif.ValorDiferimento = vicmsdif;
                    linha.IcmsMonofasicoDif.ValorOperacaoDif = vicmsop;

                    linha.Icms = new NotaFiscalImposto();
                }
            }

            var categoryIdsIcmsCide = GetNotaFiscalCategoryId(TipoImpostoEnum.IcmsCide);
            var taxLineIcmsCide = GetTaxAmountByLine(line, categoryIdsIcmsCide);
            linha.IcmsCide = GetNotaFiscalImpostoByTaxAmount(taxLineIcmsCide);
            // CIDE counts as present only when its tax value is positive.
            linha.IcmsCide.TemImposto = linha.IcmsCide.ValorImposto > 0;

            var categoryIdsIcmsEfetivo = GetNotaFiscalCategoryId(TipoImpostoEnum.IcmsEfetivo);
            var taxLineIcmsEfetivo = GetTaxAmountByLine(line, categoryIdsIcmsEfetivo);
            linha.IcmsEfetivo = GetNotaFiscalImpostoByTaxAmount(taxLineIcmsEfetivo);
            // Same rule as CIDE: effective ICMS is present only when its value is positive, unless
            // the next block overrides it.
            linha.IcmsEfetivo.TemImposto = linha.IcmsEfetivo.ValorImposto > 0;

            if (_notaFiscal.Opcoes.ConsiderarIcmsEfetivoDaLinha)
            {
                // With this option the effective ICMS and the substituted value come from
                // ObterIcmsEfetivoDaLinha instead of the tax row, and TemImposto is forced to
                // true.
                icmsEfetivo = ObterIcmsEfetivoDaLinha(line);
                linha.IcmsEfetivo.TemImposto = true;
                linha.IcmsEfetivo.U_Reducao1 = icmsEfetivo.pRedBCEfet;
                linha.IcmsEfetivo.BaseCalculo = icmsEfetivo.vBCEfet;
                linha.IcmsEfetivo.Aliquota = icmsEfetivo.pICMSEfet;
                linha.IcmsEfetivo.ValorImposto = icmsEfetivo.vICMSEfet;
                linha.ValorIcmsSubstituido = icmsEfetivo.vICMSSubst;
            }

            // For suffixes 60 and 500 the substituted value falls back to the ICMS value, but only
            // when the effective-ICMS step left it at zero.
            if (linha.CstSuffix == "60" || linha.CstSuffix == "500")
            {
                if (linha.ValorIcmsSubstituido == decimal.Zero)
                {
                    linha.ValorIcmsSubstituido = linha.Icms.ValorImposto;
                }
            }

            var categoryIdsICMSFCombatePobreza = GetNotaFiscalCategoryId(TipoImpostoEnum.ICMSFCombatePobreza);
            var taxLineICMSFCombatePobreza = GetTaxAmountByLine(line, categoryIdsICMSFCombatePobreza);
            linha.ICMSFCombatePobreza = GetNotaFiscalImpostoByTaxAmount(taxLineICMSFCombatePobreza);
            // FCP deferral needs both a positive deferred rate and the technical-note option;
            // either alone leaves it off.
            linha.ICMSFCombatePobreza.TemFcpDif = (linha.ICMSFCombatePobreza.ValorAliquotaFcpDif > decimal.Zero && _notaFiscal.Opcoes.ConsiderarNotaTecnica2020005v1);

            if (linha.ICMSFCombatePobreza.ValorImposto == decimal.Zero)
            {
                // A zero value forces TemImposto off; a positive value keeps whatever the helper
                // set.
                linha.ICMSFCombatePobreza.TemImposto = false;
            }

            var categoryIdsICMSFCombatePobrezaSt = GetNotaFiscalCategoryId(TipoImpostoEnum.ICMSFCombatePobrezaSt);
            var taxLineICMSFCombatePobrezaSt = GetTaxAmountByLine(line, categoryIdsICMSFCombatePobrezaSt);
            linha.ICMSFCombatePobrezaSt = GetNotaFiscalImpostoByTaxAmount(taxLineICMSFCombatePobrezaSt);

            if (linha.ICMSFCombatePobrezaSt.ValorImposto == decimal.Zero)
            {
                // Same zero-value rule for FCP under ST.
                linha.ICMSFCombatePobrezaSt.TemImposto = false;
            }


            var categoryIdsIcmsSt = GetNotaFiscalCategoryId(TipoImpostoEnum.IcmsSt);
            var taxLineIcmsSt = GetTaxAmountByLine(line, categoryIdsIcmsSt);
            linha.IcmsSt = GetNotaFiscalImpostoByTaxAmount(taxLineIcmsSt);

            // Retained ST, retained FCP-ST and destination ST always start as empty objects so
            // later code never meets null; only suffixes 60 and 500 fill them.
            linha.IcmsRetidoSt = new NotaFiscalImposto();
            linha.ICMSFCombatePobrezaRetidoSt = new NotaFiscalImposto();
            linha.IcmsStDest = new NotaFiscalImposto();

            if (linha.CstSuffix == "60" || linha.CstSuffix == "500")
            {
                // For suffixes 60 and 500 the retained groups take the ST and FCP-ST groups read
                // from the tax rows.
                linha.IcmsRetidoSt = linha.IcmsSt;
                linha.ICMSFCombatePobrezaRetidoSt = linha.ICMSFCombatePobrezaSt;

                // With effective ICMS on, retained values come from the same icmsEfetivo result
                // read earlier, and TemImposto follows whether each retained value is positive.
                if (_notaFiscal.Opcoes.ConsiderarIcmsEfetivoDaLinha)
                {
                    linha.ICMSFCombatePobrezaRetidoSt.BaseCalculo = icmsEfetivo.vBCFCPSTRet;
                    linha.ICMSFCombatePobrezaRetidoSt.Aliquota = icmsEfetivo.pFCPSTRet;
                    linha.ICMSFCombatePobrezaRetidoSt.ValorImposto = icmsEfetivo.vFCPSTRet;
                    linha.ICMSFCombatePobrezaRetidoSt.TemImposto = icmsEfetivo.vFCPSTRet > 0;

                    linha.IcmsRetidoSt.BaseCalculo = icmsEfetivo.vBCSTRet;
                    linha.IcmsRetidoSt.Aliquota = icmsEfetivo.pST;
                    linha.IcmsRetidoSt.ValorImposto = icmsEfetivo.vICMSSTRet;
                    linha.IcmsRetidoSt.TemImposto = icmsEfetivo.vICMSSTRet > 0;
                    // Retained ST is always marked as not included in price and not exempt in this
                    // path.
                    linha.IcmsRetidoSt.InclusoNoPreco = false;
                    linha.IcmsRetidoSt.Isento = false;

                    linha.IcmsStDest.BaseCalculo = icmsEfetivo.vBCSTDest;
                    linha.IcmsStDest.ValorImposto = icmsEfetivo.vICMSSTDest;
                }
            }


            // ST exemption is only read when the ST exempted-value column exists; a non-zero value
            // marks it present.
            if (_temCampoValorDesonecaoSt)
            {
                linha.IcmsSt.TemDesoneracaoSt = ((TableAdapter)taxLineIcmsSt).Collumns[Consts.CampoValorIcmsDesoneradoSt].GetDecimal() != decimal.Zero;
                if (linha.IcmsSt.TemDesoneracaoSt)
                {
                    linha.IcmsSt.ValorDesoneracaoSt = ((TableAdapter)taxLineIcmsSt).Collumns[Consts.CampoValorIcmsDesoneradoSt].GetDecimal();
                    // As for ICMS, a numeric reason is converted through int to text, otherwise
                    // the text column is used.
                    if (((TableAdapter)taxLineIcmsSt).Collumns[Consts.CampoDescricaoDaDesoneracao].DbType == DbType.Decimal)
                    {
                        var motDesoneracao = ((TableAdapter)taxLineIcmsSt).Collumns[Consts.CampoDescricaoDaDesoneracao].GetDecimal();
                        linha.IcmsSt.DescricaoDaDesoneracao = motDesoneracao.To<int>().To<string>();
                    }
                    else
                    {
                        linha.IcmsSt.DescricaoDaDesoneracao = ((TableAdapter)taxLineIcmsSt).Collumns[Consts.CampoDescricaoDaDesoneracao].GetString();
                    }

                    if (_temCampoIndicadorDeson)
                    {
                        // Unlike ICMS, the ST indicator is fixed to "1" whenever the indicator
                        // column exists, without reading it.
                        linha.IcmsSt.IndicadorIcmsDesonerado = "1";
                    }
                }
            }

            if (_notaFiscal.Opcoes.ConsiderarIcmsMonofasico)
            {
                // Suffix 15 can fill two groups: own monophase from the ICMS row and withheld
                // monophase from the ST row, each only when its monophase rate is positive.
                if (linha.CstSuffix == "15")
                {
                    var aliquotaIcmsMonofasico = ((TableAdapter)taxLineIcms).Collumns[_entidade.CampoAliquotaIcmsMonofasico].GetDecimal();
                    if (aliquotaIcmsMonofasico > decimal.Zero)
                    {
                        linha.IcmsMonofasico = linha.Icms;
                        linha.IcmsMonofasico.BaseCalculo = ((TableAdapter)taxLineIcms).Collumns[_entidade.CampoBcIcmsMonofasico].GetDecimal();
                        linha.IcmsMonofasico.Aliquota = aliquotaIcmsMonofasico;
                        linha.Icms = new NotaFiscalImposto();
                    }

                    var aliquotaIcmsMonofasicoRet = ((TableAdapter)taxLineIcmsSt).Collumns[_entidade.CampoAliquotaIcmsMonofasico].GetDecimal();
                    if (aliquotaIcmsMonofasicoRet > decimal.Zero)
                    {
                        // The withheld group takes the ST values, gets base and rate from the ST
                        // row's monophase columns, and then both ICMS and ST are reset.
                        linha.IcmsMonofasicoReten = linha.IcmsSt;
                        linha.IcmsMonofasicoReten.BaseCalculo = ((TableAdapter)taxLineIcmsSt).Collumns[_entidade.CampoBcIcmsMonofasico].GetDecimal();
                        linha.IcmsMonofasicoReten.Aliquota = aliquotaIcmsMonofasicoRet;
                        linha.Icms = new NotaFiscalImposto();
                        linha.IcmsSt = new NotaFiscalImposto();
                    }
                }

                // Suffix 61 fills only the previously-retained monophase group from the ST row,
                // again only when its rate is positive, and resets ICMS and ST.
                if (linha.CstSuffix == "61")
                {
                    var aliquotaIcmsMonofasicoRet = ((TableAdapter)taxLineIcmsSt).Collumns[_entidade.CampoAliquotaIcmsMonofasico].GetDecimal();
                    if (aliquotaIcmsMonofasicoRet > decimal.Zero)
                    {
                        linha.IcmsMonofasicoRet = linha.IcmsSt;
                        linha.IcmsMonofasicoRet.BaseCalculo = ((TableAdapter)taxLineIcmsSt).Collumns[_entidade.CampoBcIcmsMonofasico].GetDecimal();
                        linha.IcmsMonofasicoRet.Aliquota = aliquotaIcmsMonofasicoRet;
                        linha.Icms = new NotaFiscalImposto();
                        linha.IcmsSt = new NotaFiscalImposto();
                    }
                }
            }

            if (_ExisteConfiguracaoCreditoPresumido)
            {
                var categoryIdsPisSt = GetNotaFiscalCategoryId(TipoImpostoEnum.CreditoPresumido);

                // Presumed credit is computed only when the setting exists and at least one tax is
                // configured for its categories.
                if (GetTaxPerCategory(categoryIdsPisSt).Any())
                    GetTaxPresumedCredit(linha, line, categoryIdsPisSt);
            }

            linha.CstIpi = line.CSTfIPI;
            var categoryIdsIpi = GetNotaFiscalCategoryId(TipoImpostoEnum.Ipi);
            var taxLineIpi = GetTaxAmountByLine(line, categoryIdsIpi);
            // ValidaIpi may drop the IPI row; a null result leaves the line with an empty IPI
            // marked without tax.
            taxLineIpi = ValidaIpi(line, taxLineIpi);
            if (taxLineIpi != null)
            {
                linha.Ipi = GetNotaFiscalImpostoByTaxAmount(taxLineIpi);

                // The legal framework code is read only when TratarEnquadramentoLegalIpi allows
                // it.
                if (TratarEnquadramentoLegalIpi())
                    linha.Ipi.EnquadramentoLegalIpi = ((TableAdapter)taxLineIpi).Collumns[Consts.CampoEnquadramentoLegalIpi].GetString();

                if (_temValorPorUnTrib)
                {
                    // A positive per-unit value marks IPI as taxed by unit; quantity and unit
                    // value are then copied, otherwise both are left as the helper set them.
                    linha.Ipi.UnTribPorPauta = ((TableAdapter)taxLineIpi).Collumns[_entidade.CampoValorUnTribIpi].GetDecimal() > decimal.Zero;
                    if (linha.Ipi.UnTribPorPauta)
                    {
                        linha.Ipi.QuantidadeTribPauta = ((TableAdapter)taxLineIpi).Collumns[_entidade.CampoQtUnPadraoTribIpi].GetDecimal();
                        linha.Ipi.ValorPorUnTribPauta = ((TableAdapter)taxLineIpi).Collumns[_entidade.CampoValorUnTribIpi].GetDecimal();
                    }
                }
            }
            else
            {
                linha.Ipi = new NotaFiscalImposto { TemImposto = false };
            }

            var categoryIdsIof = GetNotaFiscalCategoryId(TipoImpostoEnum.Iof);
            // IOF is skipped for NFC-e and when no category exists; in both cases linha.Ii is an
            // empty imposto marked without tax.
            if (categoryIdsIof.Any() && !_notaFiscal.Opcoes.IsNfce)
            {
                var taxLineIof = GetTaxAmountByLine(line, categoryIdsIof);
                var Iof = GetNotaFiscalImpostoByTaxAmount(taxLineIof);

                var Importers = GetImporters(line);

                // With several importer entries the largest IOF value is used.
                if (Importers.Any()) { Iof.ValorIof = Importers.Max(v => v.IofValue); }
                // TemImposto is recalculated by ValidaImposto only for CFOPs that are not foreign;
                // for foreign CFOPs the helper's flag stays.
                if (!IsCfopExterior(linha.Cfop.Code))
                {
                    Iof.TemImposto = ValidaImposto(Iof);
                }

                // The IOF result is stored in the Ii field.
                linha.Ii = Iof;
            }
            else
            {
                linha.Ii = new NotaFiscalImposto { TemImposto = false };
            }


            linha.CstPis = line.CSTfPIS;
            var categoryIdsPis = GetNotaFiscalCategoryId(TipoImpostoEnum.Pis);
            var taxLinePis = GetTaxAmountByLine(line, categoryIdsPis);
            linha.Pis = GetNotaFiscalImpostoByTaxAmount(taxLinePis);
            // This block only runs for the unit-of-measure CST; the three steps below can
            // overwrite each other, and the last one that finds a positive value sets the base.
            if (line.CSTfPIS == CST_ALIQUOTA_UN_MEDIDA)
            {
                // With the value-rate option the rate comes from the configured field, and is kept
                // only when positive; a missing field name skips it.
                if (_entidade.ConsiderarAliqPisCofinsEmValor)
                {
                    if (!string.IsNullOrEmpty(_entidade.CampoAliqValorPISCOFINS))
                    {
                        var aliquotaValor = ObterValoresPisCofins(line, _entidade.CampoAliqValorPISCOFINS, taxLinePis);
                        if (aliquotaValor > decimal.Zero)
                        {
                            linha.Pis.Aliquota = aliquotaValor;
                        }
                    }
                }
                else
                {
                    if (linha.Pis.ValorImposto > decimal.Zero)
                    {
                        // Without that option the rate is value divided by base; a value of 15.00
                        // over a base of 100 gives 0.15. A positive value with a zero base would
                        // throw DivideByZeroException.
                        linha.Pis.Aliquota = linha.Pis.ValorImposto / linha.Pis.BaseCalculo;
                    }
                }

                // Base taken from the configured value field replaces the helper's base only when
                // positive.
                if (_entidade.ConsiderarBaseCalculoPisCofinsEmValor && !string.IsNullOrEmpty(_entidade.CampoBaseCalculoValorPISCOFINS))
                {
                    var baseCalculoValor = ObterValoresPisCofins(line, _entidade.CampoBaseCalculoValorPISCOFINS, taxLinePis);
                    if (baseCalculoValor > decimal.Zero)
                    {
                        linha.Pis.BaseCalculo = baseCalculoValor;
                    }
                }

                if (_existeCampoBaseCalculoQtCst3)
                {
                    // The quantity-base column, when present and positive, replaces any base set
                    // above.
                    var bcIpiQtd = ((TableAdapter)taxLinePis).Collumns[Consts.CampoIpiQuantidade.BaseCalculoIpiQtd].GetDecimal();
                    if (bcIpiQtd > decimal.Zero)
                    {
                        linha.Pis.BaseCalculo = bcIpiQtd;
                    }
                }
            }

            var categoryIdsPisSt1 = GetNotaFiscalCategoryId(TipoImpostoEnum.PisSt);
            // PIS ST is only read when a category exists; otherwise an empty imposto marked
            // without tax is stored.
            if (categoryIdsPisSt1.Any())
            {
                var taxLinePisST = GetTaxAmountByLine(line, categoryIdsPisSt1);
                linha.PisSt = GetNotaFiscalImpostoByTaxAmount(taxLinePisST);
            }
            else
            {
                linha.PisSt = new NotaFiscalImposto { TemImposto = false };
            }

            linha.CstCofins = line.CSTfCOFINS;
            var categoryIdsCofins = GetNotaFiscalCategoryId(TipoImpostoEnum.Cofins);
            var taxLineCofins = GetTaxAmountByLine(line, categoryIdsCofins);
            linha.Cofins = GetNotaFiscalImpostoByTaxAmount(taxLineCofins);
            // Same three-step rate and base handling as PIS, applied to the COFINS row.
            if (line.CSTfCOFINS == CST_ALIQUOTA_UN_MEDIDA)
            {
                if (_entidade.ConsiderarAliqPisCofinsEmValor)
                {
                    if (!string.IsNullOrEmpty(_entidade.CampoAliqValorPISCOFINS))
                    {
                        var aliquotaValor = ObterValoresPisCofins(line, _entidade.CampoAliqValorPISCOFINS, taxLineCofins);
                        if (aliquotaValor > decimal.Zero)
                        {
                            linha.Cofins.Aliquota = aliquotaValor;
                        }
                    }
                }
                else
                {
                    if (linha.Cofins.ValorImposto > decimal.Zero)
                    {
                        // Rate is value over base, as for PIS; a zero base with a positive value
                        // would throw DivideByZeroException.
                        linha.Cofins.Aliquota = linha.Cofins.ValorImposto / linha.Cofins.BaseCalculo;
                    }
                }

                if (_entidade.ConsiderarBaseCalculoPisCofinsEmValor && !string.IsNullOrEmpty(_entidade.CampoBaseCalculoValorPISCOFINS))
                {
                    var baseCalculoValor = ObterValoresPisCofins(line, _entidade.CampoBaseCalculoValorPISCOFINS, taxLineCofins);
                    if (baseCalculoValor > decimal.Zero)
                    {
                        linha.Cofins.BaseCalculo = baseCalculoValor;
                    }
                }

                if (_existeCampoBaseCalculoQtCst3)
                {
                    var bcIpiQtd = ((TableAdapter)taxLineCofins).Collumns[Consts.CampoIpiQuantidade.BaseCalculoIpiQtd].GetDecimal();
                    if (bcIpiQtd > decimal.Zero)
                    {
                        linha.Cofins.BaseCalculo = bcIpiQtd;
                    }
                }
            }

            // COFINS ST follows the PIS ST rule: without a category it is empty and marked without
            // tax.
            var categoryIdsCofindSt1 = GetNotaFiscalCategoryId(TipoImpostoEnum.CofinsSt);
            if (categoryIdsCofindSt1.Any())
            {
                var taxLineCofinsSt = GetTaxAmountByLine(line, categoryIdsCofindSt1);
                linha.CofinsSt = GetNotaFiscalImpostoByTaxAmount(taxLineCofinsSt);
            }
            else
            {
                linha.CofinsSt = new NotaFiscalImposto { TemImposto = false };
            }

            // The Simples Nacional group is filled only when its category exists.
            var simplesCategoriaIds = GetNotaFiscalCategoryId(TipoImpostoEnum.ICMSSimplesNacional);
            if (simplesCategoriaIds.Any())
            {
                var taxSimples = GetTaxAmountByLine(line, simplesCategoriaIds);
                linha.Simples = GetNotaFiscalImpostoByTaxAmount(taxSimples);
            }
            else
            {
                linha.Simples = new NotaFiscalImposto { TemImposto = false };
            }

            // Holds only the ISS value; it is added to the other taxes when the transparency total
            // falls back to a sum.
            var somaimpostos = 0.0m;

            linha.Iss = GetIssQn(line);
            somaimpostos += linha.Iss.ValorImposto;

            // The reform taxes are read from tax rows only when the tax-reform option is on and
            // CST determination is off; with determination on they are left empty here and handled
            // by the determination step further down.
            if (_notaFiscal.Opcoes.ConsiderarNtRefTributaria && !_notaFiscal.Opcoes.HablitarDeterminacaoCst)
            {
                var categoryIdsIs = GetNotaFiscalCategoryId(TipoImpostoEnum.IS);
                var existsConfigurationIs = GetTaxPerCategory(categoryIdsIs).Any();
                // IS needs both a category and a configured tax for it; TemImposto then depends
                // only on whether a classification code was found.
                if (categoryIdsIs.Any() && existsConfigurationIs)
                {
                    var taxLineIs = GetTaxAmountByLine(line, categoryIdsIs);
                    linha.IS = GetNotaFiscalImpostoByTaxAmount(taxLineIs);
                    var resultadoIs = ObterClassTrib(TipoImpostoEnum.IS, linha, line.ItemCode, linha.LineNum);
                    linha.IS.CclassTrib = resultadoIs.CClassTrib;
                    linha.IS.CclassTribRegular = resultadoIs.CClassTribReg;
                    linha.IS.CclassTribRegularInformadoNaLinha = resultadoIs.CClassTribRegInformadoNaLinha;
                    linha.IS.TemImposto =  !string.IsNullOrEmpty(linha.IS.CclassTrib);
                }
                else
                {
                    linha.IS = new NotaFiscalImposto { TemImposto = false };
                }

                var categoryIdsIbsCbs = GetNotaFiscalCategoryId(TipoImpostoEnum.IbsCbs);
                var existsConfigurationIbsCbs = GetTaxPerCategory(categoryIdsIbsCbs).Any();
                // CBS follows the same rule as IS; its deferred value is copied from ValorFcpDif
                // as filled by the helper.
                if (categoryIdsIbsCbs.Any() && existsConfigurationIbsCbs)
                {
                    var taxLineCbs = GetTaxAmountByLine(line, categoryIdsIbsCbs);
                    linha.CBS = GetNotaFiscalImpostoByTaxAmount(taxLineCbs);
                    var resultado = ObterClassTrib(TipoImpostoEnum.IbsCbs, linha, line.ItemCode, line.LineNum);
                    linha.CBS.CclassTrib = resultado.CClassTrib;
                    linha.CBS.CclassTribRegular = resultado.CClassTribReg;
                    linha.CBS.CclassTribRegularInformadoNaLinha = resultado.CClassTribRegInformadoNaLinha;
                    linha.CBS.TemImposto = !string.IsNullOrEmpty(linha.CBS.CclassTrib);
                    linha.CBS.ValorDiferimento = linha.CBS.ValorFcpDif;
                    // The presumed-credit code comes from the first line field entry with the same
                    // line number, or an empty string when none matches.
                    linha.CBS.CodigoCreditoPresumido = _notaFiscalCamposLinha.FirstOrDefault(x => x.LineNum == line.LineNum)?.cCredPresRTC ?? string.Empty; ;
                    // With the setting to validate classification, a missing cClassTrib for CBS
                    // stops the whole mapping with an exception.
                    if (_settingCompany.ValidarExistenciaCclass && string.IsNullOrEmpty(linha.CBS.CclassTrib))
                        throw new Exception("Código de Classificação Tributária (cClassTrib) não encontrado para IBSCBS.");
                }
                else
                {
                    linha.CBS = new NotaFiscalImposto { TemImposto = false };
                    
                    // Without a CBS configuration, a classification code can still come from the
                    // line's user field when ConsiderarCstClassTribDoSap is on.
                    if (_entidade.ConsiderarCstClassTribDoSap)
                    {
                        var campoUsuario = _camposDeUsuarioDaLinha.FirstOrDefault(c => c.ItemCode == line.ItemCode && c.LineNum == line.LineNum);
                        var cClassTrib = campoUsuario?.CstCbsIbsIsCampoDeUsuario;

                        if (!string.IsNullOrWhiteSpace(cClassTrib) && DeterminadorCclassTrib.EhCClassTribValido(cClassTrib))
                        {

                            // Only valid codes whose MaxLength(3) is "410" and that are in neither
                            // the presumed-credit nor the reversal group are accepted; the regular
                            // code counts as informed only when not blank.
                            if (cClassTrib.MaxLength(3) == "410"
                                && !Consts.GrupoCclassTribCredPresOper.Contains(cClassTrib)
                                && !Consts.GrupoCstEstorno.Contains(cClassTrib))
                            {
                                linha.CBS.CclassTrib = cClassTrib;
                                linha.CBS.CclassTribRegular = campoUsuario?.CstCbsIbsIsRegularCampoDeUsuario;
                                linha.CBS.CclassTribRegularInformadoNaLinha = !string.IsNullOrWhiteSpace(linha.CBS.CclassTribRegular);
                                linha.CBS.TemImposto = true;
                            }
                        }                        
                    }
                }
                var categoryIdsIbsUf = GetNotaFiscalCategoryId(TipoImpostoEnum.IbsUf);
                if (categoryIdsIbsUf.Any())
                {
                    
                    var taxLineIbsUf = GetTaxAmountByLine(line, categoryIdsIbsUf);
                    linha.IBSUF = GetNotaFiscalImpostoByTaxAmount(taxLineIbsUf);
                    // Besides filling IBS UF, this recomputes the CBS flag from its classification
                    // code.
                    linha.CBS.TemImposto = !string.IsNullOrEmpty(linha.CBS.CclassTrib);
                    linha.IBSUF.ValorDiferimento = linha.IBSUF.ValorFcpDif;
                }
                else
                {
                    linha.IBSUF = new NotaFiscalImposto { TemImposto = false };
                }

                var categoryIdsIbsMun = GetNotaFiscalCategoryId(TipoImpostoEnum.IbsMun);
                if (categoryIdsIbsMun.Any())
                {

                    var taxLineIbsMun = GetTaxAmountByLine(line, categoryIdsIbsMun);
                    linha.IBSMUN = GetNotaFiscalImpostoByTaxAmount(taxLineIbsMun);
                    // IBS municipal repeats the IBS UF steps, including the CBS flag
                    // recomputation.
                    linha.CBS.TemImposto = !string.IsNullOrEmpty(linha.CBS.CclassTrib);
                    linha.IBSMUN.ValorDiferimento = linha.IBSMUN.ValorFcpDif;
                }
                else
                {
                    linha.IBSMUN = new NotaFiscalImposto { TemImposto = false }; ;
                }

            }
            else
            {
                // With the option off or determination on, all four reform groups are empty and
                // marked without tax.
                linha.IS = new NotaFiscalImposto { TemImposto = false };
                linha.CBS = new NotaFiscalImposto { TemImposto = false };
                linha.IBSUF = new NotaFiscalImposto { TemImposto = false };
                linha.IBSMUN = new NotaFiscalImposto { TemImposto = false };
            }

            // A CFOP counts as exempt under the delivery rule only when it is in the list and the
            // issuer is in SP.
            var cfopIsentoLeiEntrega = _cfopsIsentosEntrega.Contains(linha.Cfop.Code) && _notaFiscal.Emitente.Endereco.State == "SP";

            // The RI-based adjustments below only run on SAP 9.2 PL4 or later; older versions use
            // the option-driven branch in the else.
            if (_equalOrMoreThenSap92Pl4)
            {
                // For reserved invoices and future-delivery returns, each tax that ImpostoSobreRi
                // reports as not applying is replaced by an empty imposto that still has
                // TemImposto true.
                if (_notaFiscal.Opcoes.IsReservedInvoice || _notaFiscal.Opcoes.IsNfDevolucaoDeEntregaFutura)
                {
                    if (taxLineIcms != null && !ImpostoSobreRi(taxLineIcms, TipoImpostoEnum.Icms))
                    {
                        var icmsTemp = linha.Icms;
                        linha.Icms = new NotaFiscalImposto { TemImposto = true };
                        // Withheld-tax exemption data is carried over so the exemption is still
                        // reported after the values are cleared.
                        if (icmsTemp.TemDesoneracaoPorImpostoRetido)
                        {
                            linha.Icms.TemDesoneracao = icmsTemp.TemDesoneracao;
                            linha.Icms.ValorDesoneracao = icmsTemp.ValorDesoneracao;
                            linha.Icms.DescricaoDaDesoneracao = icmsTemp.DescricaoDaDesoneracao;
                            linha.Icms.TemDesoneracaoPorImpostoRetido = icmsTemp.TemDesoneracaoPorImpostoRetido;
                        }
                    }

                    if (taxLineICMSFCombatePobreza != null && !ImpostoSobreRi(taxLineICMSFCombatePobreza,
                            TipoImpostoEnum.ICMSFCombatePobreza))
                    {
                        var icmsFCom = linha.ICMSFCombatePobreza;
                        // FCP keeps its rate when its values are cleared.
                        linha.ICMSFCombatePobreza = new NotaFiscalImposto
                        { TemImposto = true, Aliquota = icmsFCom.Aliquota };
                        if (icmsFCom.TemDesoneracaoPorImpostoRetido)
                        {
                            linha.ICMSFCombatePobreza.TemDesoneracao = icmsFCom.TemDesoneracao;
                            linha.ICMSFCombatePobreza.ValorDesoneracao = icmsFCom.ValorDesoneracao;
                            linha.ICMSFCombatePobreza.DescricaoDaDesoneracao = icmsFCom.DescricaoDaDesoneracao;
                            linha.ICMSFCombatePobreza.TemDesoneracaoPorImpostoRetido = icmsFCom.TemDesoneracaoPorImpostoRetido;
                        }
                    }


                    if (taxLinePis != null && !ImpostoSobreRi(taxLinePis, TipoImpostoEnum.Pis))
                    {
                        linha.Pis = new NotaFiscalImposto { TemImposto = true };
                    }

                    if (taxLineCofins != null && !ImpostoSobreRi(taxLineCofins, TipoImpostoEnum.Cofins))
                    {
                        linha.Cofins = new NotaFiscalImposto { TemImposto = true };
                    }
                }

                // On a reserved invoice, IPI that is neither in price nor exempt moves to other
                // expenses and its base, rate and value become zero, unless the option to
                // highlight IPI on the future invoice is on.
                if (_notaFiscal.Opcoes.IsReservedInvoice &&
                    taxLineIpi != null &&
                    taxLineIpi.TaxInPrice == YesNoClass.ToYesNoString(Nampula.DI.B1.eYesNo.ynNo) &&
                    taxLineIpi.Exempt == YesNoClass.ToYesNoString(Nampula.DI.B1.eYesNo.ynNo) &&
                    !_notaFiscal.Opcoes.DestacarIpiNaNfeFutura)
                {
                    linha.ValorOutros += linha.Ipi.ValorImposto;

                    linha.Ipi.BaseCalculo = decimal.Zero;
                    linha.Ipi.Aliquota = decimal.Zero;
                    linha.Ipi.ValorImposto = decimal.Zero;
                }

                // For deliveries linked to a future invoice the RI test is reversed: taxes that
                // ImpostoSobreRi reports as applying are cleared.
                if (_notaFiscal.Opcoes.IsEntregaVinculadaNfFutura)
                {
                    if (taxLineIcms != null && ImpostoSobreRi(taxLineIcms, TipoImpostoEnum.Icms))
                    {
                        linha.Icms = new NotaFiscalImposto { TemImposto = true };
                    }

                    if (taxLinePis != null && ImpostoSobreRi(taxLinePis, TipoImpostoEnum.Pis))
                    {
                        linha.Pis = new NotaFiscalImposto { TemImposto = true };
                    }
                    if (taxLineCofins != null && ImpostoSobreRi(taxLineCofins, TipoImpostoEnum.Cofins))
                    {
                        linha.Cofins = new NotaFiscalImposto { TemImposto = true };
                    }

                    if (taxLineIpi != null &&
                        taxLineIpi.TaxInPrice == YesNoClass.ToYesNoString(Nampula.DI.B1.eYesNo.ynNo) &&
                        taxLineIpi.Exempt == YesNoClass.ToYesNoString(Nampula.DI.B1.eYesNo.ynNo) &&
                        !_notaFiscal.Opcoes.DestacarIpiNaNfeFutura)
                    {
                        linha.ValorOutros += linha.Ipi.ValorImposto;

                        linha.Ipi.BaseCalculo = decimal.Zero;
                        linha.Ipi.Aliquota = decimal.Zero;
                        linha.Ipi.ValorImposto = decimal.Zero;
                    }

                    // ST moves to other expenses and is cleared, except for issuers in PR and for
                    // SP CFOPs exempt under the delivery rule.
                    if (taxLineIcmsSt != null &&
                        taxLineIcmsSt.TaxInPrice == YesNoClass.ToYesNoString(Nampula.DI.B1.eYesNo.ynNo) &&
                        taxLineIcmsSt.Exempt == YesNoClass.ToYesNoString(Nampula.DI.B1.eYesNo.ynNo) &&
                        _notaFiscal.Emitente.Endereco.State != "PR" &&
                        !cfopIsentoLeiEntrega)
                    {
                        linha.ValorOutros += linha.IcmsSt.ValorImposto;
                        linha.IcmsSt = new NotaFiscalImposto { TemImposto = false };
                    }
                    // FCP under ST has no state or CFOP exception; when not in price and not
                    // exempt it always moves to other expenses.
                    if (taxLineICMSFCombatePobrezaSt != null &&
                        taxLineICMSFCombatePobrezaSt.TaxInPrice == YesNoClass.ToYesNoString(Nampula.DI.B1.eYesNo.ynNo) &&
                        taxLineICMSFCombatePobrezaSt.Exempt == YesNoClass.ToYesNoString(Nampula.DI.B1.eYesNo.ynNo))
                    {
                        linha.ValorOutros += linha.ICMSFCombatePobrezaSt.ValorImposto;
                        linha.ICMSFCombatePobrezaSt = new NotaFiscalImposto { TemImposto = false };
                    }
                }
            }
            else
            {

                // Older versions: when the option to report IPI and ST as other expenses is on,
                // both values are added to ValorOutros and both groups are emptied, with the same
                // PR and exempt-CFOP exceptions.
                if (_notaFiscal.Opcoes.InformarIpiStvOutroEntregaNfFutura &&
                    _notaFiscal.Opcoes.IsEntregaVinculadaNfFutura &&
                    _notaFiscal.Emitente.Endereco.State != "PR" &&
                    !cfopIsentoLeiEntrega)
                {
                    linha.ValorOutros += linha.Ipi.ValorImposto;
                    linha.Ipi = new NotaFiscalImposto { TemImposto = false };

                    //caso seja entrega nao deve ser destacado o ST no xml
                    linha.ValorOutros += linha.IcmsSt.ValorImposto;
                    linha.IcmsSt = new NotaFiscalImposto { TemImposto = false };
                }

                //Se o Destacar IPI esta ativo , mas não é uma entrega vinculada a NF futura , deixa destacar
                if (_notaFiscal.Opcoes.IsEntregaVinculadaNfFutura &&
                    !_notaFiscal.Opcoes.InformarIpiStvOutroEntregaNfFutura &&
                    _notaFiscal.Emitente.Endereco.State != "PR" &&
                    !cfopIsentoLeiEntrega)
                {
                    // With the option off the groups are replaced by empty imposto objects still
                    // marked as taxed.
                    linha.Ipi = new NotaFiscalImposto { TemImposto = true };
                    linha.IcmsSt = new NotaFiscalImposto { TemImposto = true };
                }
            }

            // Purchase credit notes and returns only.
            if (line.ObjType == eDocumentObjectType.oPurchaseCreditNotes ||
                 line.ObjType == eDocumentObjectType.oPurchaseReturns)
            {
                if (_notaFiscal.Opcoes.IsNfDevolucao)
                {
                    // When ST is fully non-deductible its value moves to other expenses and base,
                    // rate and value are cleared.
                    if (linha.IcmsSt.PercNaoDedutivel == 100)
                    {
                        linha.ValorOutros += linha.IcmsSt.ValorImposto;
                        //caso sejá 100% , não deve ser calculado o tipo ST
                        linha.IcmsSt.BaseCalculo = decimal.Zero;
                        linha.IcmsSt.Aliquota = decimal.Zero;
                        linha.IcmsSt.ValorImposto = decimal.Zero;
                    }
                }
            }


            // Return documents move IPI into the devolution fields; sales returns use the line's
            // IPI, purchase returns use values from the source and current documents.
            switch (line.ObjType)
            {
                case eDocumentObjectType.oCreditNotes:
                case eDocumentObjectType.oReturns:
                    // Only runs when the process asks for the devolution IPI tag and the line has
                    // a positive IPI value.
                    if (_process.GenerateTagDevolutionIpi)
                    {
                        if (linha.Ipi.ValorImposto > decimal.Zero)
                        {
                            /* Nota de entrada(ctr de lote) em devolução de venda (faturas) (item com xml nfe), gera os mesmo vtags do IPI quando for entrada devolução de venda. */
                            if (line.ObjType == eDocumentObjectType.oReturns && !_notaFiscal.Opcoes.IsNfeEstornoAvulso)
                            {
                                // Rate and value of the line's IPI become the devolution rate and
                                // value.
                                linha.PercIpiDevol = linha.Ipi.Aliquota;
                                linha.ValIpiDevol = linha.Ipi.ValorImposto;
                                if (!_deveGerarParametrosNfe400)
                                {
                                    // Without NF-e 4.00 parameters, other expenses are set to the
                                    // IPI value, replacing any amount added earlier.
                                    linha.ValorOutros = linha.Ipi.ValorImposto;
                                }
                                // The initializer reads the old framework code before linha.Ipi is
                                // replaced, so it is kept; TemImposto depends on whether an IPI
                                // CST exists.
                                linha.Ipi = new NotaFiscalImposto { TemImposto = !string.IsNullOrEmpty(linha.CstIpi), EnquadramentoLegalIpi = linha.Ipi.EnquadramentoLegalIpi };
                                linha.DeveInformarDevolucaoIPI = true;
                            }
                            else if (line.ObjType == eDocumentObjectType.oCreditNotes)
                            {
                                linha.PercIpiDevol = linha.Ipi.Aliquota;
                                linha.ValIpiDevol = linha.Ipi.ValorImposto;
                                if (!_deveGerarParametrosNfe400)
                                {
                                    linha.ValorOutros = linha.Ipi.ValorImposto;
                                }
                                linha.Ipi = new NotaFiscalImposto { TemImposto = !string.IsNullOrEmpty(linha.CstIpi), EnquadramentoLegalIpi = linha.Ipi.EnquadramentoLegalIpi };
                                linha.DeveInformarDevolucaoIPI = true;
                            }
                        }
                    }
                    break;
                case eDocumentObjectType.oPurchaseCreditNotes:
                case eDocumentObjectType.oPurchaseReturns:
                    //calcula o IPI com base no % nao deduzivel do documento original
                    decimal baseItemCode = 0, vlrOutProd = 0;

                    // Without a base document both stay zero, which sends the flow to the else
                    // branch.
                    if (line.BaseEntry > 0)
                    {
                        baseItemCode = GetAdditionaIpi(line.DBName, line.BaseType, line.BaseEntry, line.BaseLine);
                        vlrOutProd = GetAdditionaIpi(line.DBName, line.ObjType, line.DocEntry, line.LineNum);
                    }

                    if (baseItemCode > decimal.Zero && vlrOutProd > decimal.Zero)
                    {
                        // Devolution rate is this line's amount as a percent of the base line's;
                        // 50 over 200 gives 25.
                        var pIpiDevol = (vlrOutProd * 100) / baseItemCode;

                        linha.PercIpiDevol = pIpiDevol > decimal.Zero ? pIpiDevol : 100;
                        linha.ValIpiDevol = vlrOutProd;

                        // Only returns marked as NF devolution keep the devolution fields; other
                        // documents have them cleared to zero.
                        if (_notaFiscal.Opcoes.IsNfDevolucao)
                        {
                            if (linha.ValorOutros > decimal.Zero)
                            {
                                // The line's amount is subtracted from other expenses only when
                                // they are already positive.
                                linha.ValorOutros -= vlrOutProd;
                            }

                            linha.Ipi = new NotaFiscalImposto { TemImposto = !string.IsNullOrEmpty(linha.CstIpi), EnquadramentoLegalIpi = linha.Ipi.EnquadramentoLegalIpi };
                            linha.DeveInformarDevolucaoIPI = true;
                        }
                        else
                        {
                            linha.ValIpiDevol = decimal.Zero;
                            linha.PercIpiDevol = decimal.Zero;
                            linha.DeveInformarDevolucaoIPI = false;
                        }
                    }
                    else
                    {
                        vlrOutProd = GetAdditionaIpi(line.DBName, line.ObjType, line.DocEntry, line.LineNum);
                        // Without usable base amounts, the non-deductible share of the line's IPI
                        // is used; value 100 with 40 percent non-deductible gives 40.
                        var linhaIpi = linha.Ipi.ValorImposto * (linha.Ipi.PercNaoDedutivel / 100);

                        if (linhaIpi > decimal.Zero || vlrOutProd > 0)
                        {
                            // The rate is the non-deductible percent when that share is positive,
                            // or 100 when only the additional amount exists; the value is the sum
                            // of both.
                            linha.PercIpiDevol = linhaIpi > decimal.Zero ? linha.Ipi.PercNaoDedutivel : 100;
                            linha.ValIpiDevol = linhaIpi + vlrOutProd;

                            if (!_deveGerarParametrosNfe400)
                            {
                                // Without NF-e 4.00 parameters the non-deductible share is added
                                // to other expenses before the additional amount is subtracted
                                // below.
                                linha.ValorOutros += linhaIpi;
                            }
                            if (_notaFiscal.Opcoes.IsNfDevolucao)
                            {
                                if (linha.ValorOutros > decimal.Zero)
                                {
                                    linha.ValorOutros -= vlrOutProd;
                                }

                                linha.Ipi = new NotaFiscalImposto { TemImposto = !string.IsNullOrEmpty(linha.CstIpi), EnquadramentoLegalIpi = linha.Ipi.EnquadramentoLegalIpi };
                                linha.DeveInformarDevolucaoIPI = true;
                            }
                            else
                            {
                                linha.ValIpiDevol = decimal.Zero;
                                linha.PercIpiDevol = decimal.Zero;
                                linha.DeveInformarDevolucaoIPI = false;
                            }
                        }
                    }

                    break;
            }

            // With CST determination on, the IS and IBS/CBS classification codes are resolved, a
            // missing IBS/CBS code throws when validation is on, and the tax service recalculates
            // the line before RemoverImpostoPadrao runs.
            if (_notaFiscal.Opcoes.HablitarDeterminacaoCst)
            {
                var resultadoIs = ObterClassTrib(TipoImpostoEnum.IS, linha, line.ItemCode, line.LineNum);
                var resultadoIbsCbs = ObterClassTrib(TipoImpostoEnum.IbsCbs, linha, line.ItemCode, line.LineNum);

                if (_settingCompany.ValidarExistenciaCclass && string.IsNullOrEmpty(resultadoIbsCbs.CClassTrib))
                    throw new Exception("Código de Classificação Tributária (cClassTrib) não encontrado para IBSCBS.");



                _servicoDoCalculoDeImpostos.CalcularImpostoDaLinha(line, linha, resultadoIs, resultadoIbsCbs);
                RemoverImpostoPadrao(linha);
            }

            // In states listed as not highlighting ICMS, reserved invoices other than purchase
            // invoices move ST to other expenses and empty both ICMS and ST.
            if (_estadosPelaLeiNaoDestacarIcms.Contains(_notaFiscal.Emitente.Endereco.State) &&
                _notaFiscal.Opcoes.IsReservedInvoice &&
                _doc.ObjType != eDocumentObjectType.oPurchaseInvoices)
            {
                var ehEstadoSP = _notaFiscal.Emitente.Endereco.State == "SP";
                var ehCfopIsentoNfFutura = _cfopsIsentosNfFutura.Contains(linha.Cfop.Code);

                // The negated condition keeps ICMS for SP only when the CFOP is not in the
                // future-invoice exempt list; every other listed state always clears.
                if (!(ehEstadoSP && !ehCfopIsentoNfFutura))
                {
                    linha.ValorOutros += linha.IcmsSt.ValorImposto;
                    linha.Icms = new NotaFiscalImposto();
                    linha.IcmsSt = new NotaFiscalImposto();
                }
            }
            
            // The approximate-tax total is only filled when the transparency option is on, the
            // vTotTrib tag is not suppressed, and either all customers get it or the recipient is
            // a consumer.
            if (!_notaFiscal.Opcoes.IsLeiTransparencia || _notaFiscal.Opcoes.NaoGerarTagvTotTrib ||
                (!_notaFiscal.Opcoes.HighlightTaxForAllCustomers &&
                 !_notaFiscal.Destinatario.FiscalIds.IsConsumidor()))
                return;
            // Lines that never went through the interstate step get an empty group so its three
            // values add as zero.
            if (linha.IcmsOperacoesInterstaduais == null)
                linha.IcmsOperacoesInterstaduais = new NotaFiscalImpostoIcmsOperacoesInterestaduais();

            // Sums the value of every ICMS-related, IPI, PIS, COFINS and IOF group as they stand
            // after all earlier adjustments.
            var valorImpostos = linha.ICMSFCombatePobreza.ValorImposto +
                                 linha.ICMSFCombatePobrezaSt.ValorImposto +
                                 linha.Icms.ValorImposto + linha.Ipi.ValorImposto +
                                 linha.Pis.ValorImposto + linha.Cofins.ValorImposto +
                                 linha.IcmsSt.ValorImposto + linha.Ii.ValorImposto +
                                 linha.IcmsOperacoesInterstaduais.ValorIcmsFundoCombatePobreza +
                                 linha.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfDestinatario +
                                 linha.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfRemetente;

            var valorAproxTributo = ObterValorAproximadoTributo(line, linha);
            // A positive approximate value wins; otherwise the total is the group sum plus ISS, so
            // approximate 0 with a sum of 120.00 and ISS of 5.00 gives 125.00.
            linha.ValorTotalImpostosTributados = valorAproxTributo > 0 ? valorAproxTributo : valorImpostos + somaimpostos;
            // The total not included in price is computed from the final state of linha.
            linha.ValorTotalImpostosNaoInclusoNoPreco = ObterTotalNaoInclusoNoPreco(linha);
        }
    }
}
