/*
 * Fills the tax data of each invoice line. On debit or credit adjustment notes, every tax is
 * cleared. Presumed-credit ICMS codes are resolved from line fields or the tax row. The
 * approximate tax burden comes either from the IBPT table or from a line user field. PIS/COFINS
 * and effective-ICMS values are read from the line and tax tables, and taxes not included in the
 * price are summed. ISS is taken from the withheld amount first and from the regular tax
 * otherwise, with its indicators set, and the CST suffix is mapped to a CSOSN. The IBPT path adds
 * into the shared fields _totalTribFedIbpt, _totalTribEstIbpt and _totalTribMunIbpt, so processing
 * a line twice counts it twice.
 */
using Nampula.DI;
using Newtonsoft.Json;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Security.Claims;
using System.Security.Policy;
using TaxOne.DI.Entidades;
using TaxOne.DI.Impostos;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using Nampula.DI.B1;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.WithholdingTaxes;
using Nampula.DI.SqlDialects;
using InvoiceOne.DI.Settings;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Models;


namespace InvoiceOne.DI.Processes
{
    public partial class NotaFiscalMapper
    {
        /// <summary>
        /// Does nothing unless the invoice is a debit or credit adjustment. In that case it blanks
        /// every CST field and replaces every tax with a new object whose TemImposto is false, so
        /// ValidaImposto later treats each of them as absent.
        /// </summary>
        private void RemoverImpostoPadrao(NotaFiscalLinha linha)
        {
            if (!_notaFiscal.EhDebitoOuCredito)
                return;

            linha.CstCode = string.Empty;

            // Limpa suffixo do cst de produto ou servico quando preenchido indepentente de ser nf de remessa ou nf de ressarcimento
            linha.CstCofins = string.Empty;
            linha.CstIpi = string.Empty;
            linha.CstPis = string.Empty;
            linha.CstSuffix = string.Empty;

            // Remove impostos apenas quando for nota fiscal usado para ajustes DEBITO OU CREDITO
            linha.Icms = new NotaFiscalImposto() { TemImposto = false };
            linha.IcmsSt = new NotaFiscalImposto() { TemImposto = false };
            linha.IcmsRetidoSt = new NotaFiscalImposto() { TemImposto = false };
            linha.Ipi = new NotaFiscalImposto() { TemImposto = false };
            linha.Ii = new NotaFiscalImposto() { TemImposto = false };
            linha.Iss = new NotaFiscalImposto() { TemImposto = false };
            linha.Csll = new NotaFiscalImposto() { TemImposto = false };
            linha.Inss = new NotaFiscalImposto() { TemImposto = false };
            linha.Ir = new NotaFiscalImposto { TemImposto = false };
            linha.Pis = new NotaFiscalImposto { TemImposto = false };
            linha.PisSt = new NotaFiscalImposto { TemImposto = false };
            linha.Cofins = new NotaFiscalImposto { TemImposto = false };
            linha.CofinsSt = new NotaFiscalImposto { TemImposto = false };
            linha.Simples = new NotaFiscalImposto { TemImposto = false };
            linha.ICMSFCombatePobreza = new NotaFiscalImposto { TemImposto = false };
            linha.ICMSFCombatePobrezaSt = new NotaFiscalImposto { TemImposto = false };
            linha.ICMSFCombatePobrezaRetidoSt = new NotaFiscalImposto { TemImposto = false };

            // Remove campos NT 2013/020 (PARTILHA ICMS INTERESTADUAL)
            linha.IcmsEfetivo = new NotaFiscalImposto { TemImposto = false };
            linha.IcmsStDest = new NotaFiscalImposto { TemImposto = false };
            linha.IcmsCide = new NotaFiscalImposto { TemImposto = false };
            linha.IcmsMonofasico = new NotaFiscalImposto { TemImposto = false };
            linha.IcmsMonofasicoDif = new NotaFiscalImposto { TemImposto = false };
            linha.IcmsMonofasicoReten = new NotaFiscalImposto { TemImposto = false };
            linha.IcmsMonofasicoRet = new NotaFiscalImposto { TemImposto = false };

            // Remove campo ICMSCreditoPresumido
            linha.ICMSCreditoPresumido = new NotaFiscalImposto { TemImposto = false };
        }

        /// <summary>
        /// Builds the presumed-credit ICMS from the tax row for the given categories. It then
        /// resolves each code from the line's own fields first, falling back to the tax row.
        /// GerarCreditoPresumido is true only when a presumed-credit code results.
        /// </summary>
        private void GetTaxPresumedCredit(NotaFiscalLinha linha, Line line, List<int> nftaxIdPresumedCredit)
        {
            // CREDITO PRESUMIDO ICMS
            DocumentTaxAmount creditoPresumidoIcmsAmount = GetTaxAmountByLine(line, nftaxIdPresumedCredit);
            linha.ICMSCreditoPresumido = GetNotaFiscalImpostoByTaxAmount(creditoPresumidoIcmsAmount);

            // When no line fields match this LineNum, camposLinhas is null and both codes come
            // from the tax row.
            var camposLinhas = _notaFiscalCamposLinha
                            .FirstOrDefault(x => x.LineNum == linha.LineNum);

            linha.ICMSCreditoPresumido.CodigoCreditoPresumido = ObterCodigoDaLinhaOuDoImposto(camposLinhas?.cCredPresumido, linha.ICMSCreditoPresumido.CodigoCreditoPresumidoDoImposto);
            linha.ICMSCreditoPresumido.CodigoBeneficioRbc = ObterCodigoDaLinhaOuDoImposto(camposLinhas?.cBenefRBC, linha.ICMSCreditoPresumido.CodigoBeneficioRbcDoImposto);

            linha.ICMSCreditoPresumido.GerarCreditoPresumido = !string.IsNullOrEmpty(linha.ICMSCreditoPresumido.CodigoCreditoPresumido);
            linha.ICMSCreditoPresumido.NaoDestacarTagPcVcPresumido = _process.NaoDestacarTagPcVcPresumido;
        }

        /// <summary>
        /// The trimmed line code wins when it is non-empty; otherwise the trimmed tax code is used.
        /// Example: line " " with tax " C1 " gives "C1". The ?? turns a null result into an empty
        /// string.
        /// </summary>
        private static string ObterCodigoDaLinhaOuDoImposto(string codigoDaLinha, string codigoDoImposto)
        {
            string codigoNaoVazio = codigoDaLinha.SafeTrim();

            if (!string.IsNullOrEmpty(codigoNaoVazio))
                return codigoNaoVazio;

            return codigoDoImposto.SafeTrim() ?? string.Empty;
        }

        /// <summary>
        /// Uses one of two modes. With the IBPT setting on, it computes the burden from the IBPT
        /// rates for the line's NCM and destination state and adds each share to the document
        /// totals. Otherwise it reads U_TX_vProTrib from the line table. Every failure path returns
        /// 0.
        /// </summary>
        private decimal ObterValorAproximadoTributo(Line line, NotaFiscalLinha linha)
        {
            if (_settingCompany.ConsiderarValorTribIbpt)
            {
                // The part of CSTCode taken below is compared with these origin codes: 0, 3, 4, 5
                // and 8 use the domestic federal rate, and 1, 2, 6 and 7 use the imported rate.
                List<string> cstNacionais = new List<string> { "0", "3", "4", "5", "8" };
                List<string> cstImportado = new List<string> { "1", "2", "6", "7" };

                var cstVpr = (line.CSTCode ?? string.Empty).BeforeOrEmpty(".");

                string ufDest = _notaFiscal?.Destinatario?.Endereco?.State?.SafeTrim();
                string ncmProduto = linha?.Ncm?.SafeTrim();

                // A missing state or NCM, or no IBPT row for the pair, returns 0 without touching
                // the totals.
                if (string.IsNullOrEmpty(ufDest) || string.IsNullOrEmpty(ncmProduto))
                {
                    LOG.Debug($"IBPT não considerado. UF/NCM inválidos. UF: '{ufDest}', NCM: '{ncmProduto}'. Valores serão zerados.");
                    return 0m;
                }

                var settingsCargaTributaria = DBInvOne.GetAll<CargaTributariaIbpt>
                (
                    new KeyValuePair<string, object>(CargaTributariaIbpt.FieldsName.Codigo, ncmProduto),
                    new KeyValuePair<string, object>(CargaTributariaIbpt.FieldsName.UF, ufDest)
                ).FirstOrDefault();

                if (settingsCargaTributaria == null || settingsCargaTributaria.Id.IsZeroOrNull())
                {
                    LOG.Debug($"Carga tributária IBPT não encontrada para NCM '{ncmProduto}' e UF '{ufDest}'. Valores serão zerados.");
                    return 0m;
                }

                var vProd = line.LineTotal;

                // Domestic example: LineTotal 1000 with municipal 0, federal 13.45 and state 18
                // gives 0 + 134.5 + 180 = 314.5. _chaveIbpt keeps the key of the last line
                // processed.
                if (cstNacionais.Contains(cstVpr))
                {
                    var totalMun = vProd * (settingsCargaTributaria.TribMunicipal / 100);
                    var totalFed = vProd * (settingsCargaTributaria.TribFedNacionais / 100);
                    var totalEst = vProd * (settingsCargaTributaria.TribEstadual / 100);

                    _totalTribFedIbpt += totalFed;
                    _totalTribEstIbpt += totalEst;
                    _totalTribMunIbpt += totalMun;
                    _chaveIbpt = settingsCargaTributaria.Chave;

                    return new List<decimal>() { totalMun, totalFed, totalEst }.Sum();
                }
                else if (cstImportado.Contains(cstVpr))
                {
                    // For imported goods the base is customs expenses plus LineTotal. For example,
                    // 100 + 1000 = 1100 at an imported federal rate of 10 gives 110 federal.
                    decimal despAduaneira = ObterDespAduaneira(line);

                    var totalFrete = despAduaneira + vProd;
                    var totalMun = totalFrete * (settingsCargaTributaria.TribMunicipal / 100);
                    var totalFed = totalFrete * (settingsCargaTributaria.TribFedImportado / 100);
                    var totalEst = totalFrete * (settingsCargaTributaria.TribEstadual / 100);

                    _totalTribFedIbpt += totalFed;
                    _totalTribEstIbpt += totalEst;
                    _totalTribMunIbpt += totalMun;
                    _chaveIbpt = settingsCargaTributaria.Chave;

                    return new List<decimal>() { totalMun, totalFed, totalEst }.Sum();
                }

                // Any other origin code returns 0 and adds nothing to the totals.
                LOG.Debug($"CST '{cstVpr}' não classificado como nacional/importado para cálculo IBPT. Valores serão zerados.");
                return 0m;
            }

            // Without IBPT, the value is read from the user field of the document line. Query
            // errors are logged at debug level and give 0.
            ISqlQueryGenerator generator = SqlDialectFactory.Generator;

            // Define nome tabela baseado do tipo de documento
            string tableNameFul = generator.MakeFullTableName(_companySource.CompanyDb, ((TableAdapter)line).TableName);

            // Monta comando select para ser executado
            string comandoSql = $"Select T0.{generator.SetQuote("U_TX_vProTrib")} From {tableNameFul} T0 " +
                    $"Where T0.{generator.SetQuote("DocEntry")} = {line.DocEntry} " +
                    $"And T0.{generator.SetQuote("LineNum")} = {line.LineNum} ";
            try
            {
                return Connection.Instance.SqlExecuteScalar<decimal>(comandoSql);
            }
            catch (Exception ex)
            {
                LOG.Debug("Erro ao obter alíquota pelo campo de usuário: " + ex.Message);
                return 0.00m;
            }
        }

        /// <summary>
        /// Reads one value from the tax-line table (type suffix plus "4") for this line, StaCode
        /// and staType. Spaces are removed from the column name first. A null StaCode becomes an
        /// empty literal. Any error is logged and returns 0.
        /// </summary>
        private decimal ObterValoresPisCofins(Line line, string campo, DocumentTaxAmount pisAmount)
        {
            ISqlQueryGenerator generator;
            string tableNameFul, tableName, comandoSql;

            generator = SqlDialectFactory.Generator;
            campo = campo.NoSpaces();

            tableName = DocumentObjectType.GetTableNameSufix(_doc.ObjType);
            tableNameFul = generator.MakeFullTableName(_companySource.CompanyDb, tableName + "4");
            comandoSql = $"Select T0.{generator.SetQuote(campo ?? "")} From {tableNameFul} T0 " +
             $"Where T0.{generator.SetQuote("DocEntry")} = {line.DocEntry} " +
             $"And T0.{generator.SetQuote("LineNum")} = {line.LineNum} " +
             $"And T0.{generator.SetQuote("StaCode")} = '{pisAmount.StaCode?.Replace("'", "''")}' " +
             $"And T0.{generator.SetQuote("staType")} = '{pisAmount.staType}'";

            try { return Connection.Instance.SqlExecuteScalar<decimal>(comandoSql); }
            catch (Exception ex)
            {
                LOG.Debug("Erro ao obter alíquota pelo campo de usuário: " + ex.Message);
                return 0.00m;
            }
        }

        /// <summary>
        /// Reads the thirteen effective-ICMS and withheld-ST user fields of the line. It returns an
        /// empty IcmsEfetivoLinha when no row matches. Query errors are not caught here and reach
        /// the caller.
        /// </summary>
        private IcmsEfetivoLinha ObterIcmsEfetivoDaLinha(Line line)
        {
            ISqlQueryGenerator generator;
            string tableNameFul;
            string strSql;

            generator = SqlDialectFactory.Generator;
            tableNameFul = generator.MakeFullTableName(_companySource.CompanyDb, ((TableAdapter)line).TableName);
            strSql = $"Select T0.{generator.SetQuote("U_TX_vBCSTRet")}, T0.{generator.SetQuote("U_TX_pST")}, T0.{generator.SetQuote("U_TX_vICMSSubst")}, T0.{generator.SetQuote("U_TX_vICMSSTRet")}, T0.{generator.SetQuote("U_TX_vBCFCPSTRet")}, T0.{generator.SetQuote("U_TX_pFCPSTRet")}, T0.{generator.SetQuote("U_TX_vFCPSTRet")}, T0.{generator.SetQuote("U_TX_pRedBCEfet")}, T0.{generator.SetQuote("U_TX_vBCEfet")}, T0.{generator.SetQuote("U_TX_pICMSEfet")}, T0.{generator.SetQuote("U_TX_vICMSEfet")}, T0.{generator.SetQuote("U_TX_vBCSTDest")}, T0.{generator.SetQuote("U_TX_vICMSSTDest")} From {tableNameFul} T0 " +
                     $"Where T0.{generator.SetQuote("DocEntry")} = '{line.DocEntry}'" +
                     $"And T0.{generator.SetQuote("LineNum")} = '{line.LineNum}'";
            var tabResult = Connection.Instance.SqlServerQuery(strSql);
            if (tabResult.Rows.Count > 0)
            {
                var result = tabResult.Rows[0];
                return new IcmsEfetivoLinha
                {
                    vBCSTRet = result["U_TX_vBCSTRet"].To<decimal>(),
                    pST = result["U_TX_pST"].To<decimal>(),
                    vICMSSubst = result["U_TX_vICMSSubst"].To<decimal>(),
                    vICMSSTRet = result["U_TX_vICMSSTRet"].To<decimal>(),
                    vBCFCPSTRet = result["U_TX_vBCFCPSTRet"].To<decimal>(),
                    pFCPSTRet = result["U_TX_pFCPSTRet"].To<decimal>(),
                    vFCPSTRet = result["U_TX_vFCPSTRet"].To<decimal>(),
                    pRedBCEfet = result["U_TX_pRedBCEfet"].To<decimal>(),
                    vBCEfet = result["U_TX_vBCEfet"].To<decimal>(),
                    pICMSEfet = result["U_TX_pICMSEfet"].To<decimal>(),
                    vICMSEfet = result["U_TX_vICMSEfet"].To<decimal>(),
                    vBCSTDest = result["U_TX_vBCSTDest"].To<decimal>(),
                    vICMSSTDest = result["U_TX_vICMSSTDest"].To<decimal>(),
                };
            }

            return new IcmsEfetivoLinha();
        }

        /// <summary>
        /// Sums ValorImposto over eight taxes: both FCP, ICMS, ICMS ST, IPI, PIS, COFINS and II,
        /// counting only those not included in the price. For example, ICMS 18 included and IPI 10
        /// not included gives 10. All eight objects must be non-null.
        /// </summary>
        private decimal ObterTotalNaoInclusoNoPreco(NotaFiscalLinha linha)
        {
            decimal valor = 0;

            if (!linha.ICMSFCombatePobreza.InclusoNoPreco)
                valor += linha.ICMSFCombatePobreza.ValorImposto;

            if (!linha.ICMSFCombatePobrezaSt.InclusoNoPreco)
                valor += linha.ICMSFCombatePobrezaSt.ValorImposto;

            if (!linha.Icms.InclusoNoPreco)
                valor += linha.Icms.ValorImposto;

            if (!linha.IcmsSt.InclusoNoPreco)
                valor += linha.IcmsSt.ValorImposto;

            if (!linha.Ipi.InclusoNoPreco)
                valor += linha.Ipi.ValorImposto;

            if (!linha.Pis.InclusoNoPreco)
                valor += linha.Pis.ValorImposto;

            if (!linha.Cofins.InclusoNoPreco)
                valor += linha.Cofins.ValorImposto;

            if (!linha.Ii.InclusoNoPreco)
                valor += linha.Ii.ValorImposto;

            return valor;
        }

        //Imposto sobre item de registro RI.
        private bool ImpostoSobreRi(DocumentTaxAmount taxAmount, TipoImpostoEnum absId)
        {
            // Builds the tax-line table name from characters 1 to 3 of the header table name plus
            // "4", so "OINV" becomes "INV4".
            string tableNameFul = ((TableAdapter)_doc).TableName.Substring(1, 3) + "4";

            List<int> nftaxIdIcms = GetNotaFiscalCategoryId(absId);

            // With no category configured for the tax type, the answer is true.
            if (!nftaxIdIcms.Any())
                return true;

            int nftaxIdIcmsFirst = nftaxIdIcms.First();

            // Only rows with RelateType 1 and TaxInPrice 'Y' for the first category are
            // considered. MAX picks the highest TaxOnRI among them.
            var sql = Connection.Instance.IsHana
                ? $@"Select Max(D4.""TaxOnRI"") As ""TaxOnRI"" From ""{_entidade.CompanyDb}"".""{tableNameFul}"" D4 Inner Join ""{_entidade.CompanyDb}"".""OSTT"" ST  On D4.""staType"" = ST.""AbsId"" Inner Join ""{_entidade.CompanyDb}"".""ONFT"" NF On ST.""NfTaxId"" = NF.""AbsId"" Where D4.""RelateType"" = 1 and D4.""TaxInPrice"" ='Y'  " +
                $"and D4.\"DocEntry\" = {taxAmount.DocEntry} " +
                $"and D4.\"LineNum\" = {taxAmount.LineNum} " +
                $"and NF.\"AbsId\" = {nftaxIdIcmsFirst}"
                : $"Select Max(D4.TaxOnRI) As 'TaxOnRI' From [{_entidade.CompanyDb}]..[{tableNameFul}] D4 Inner Join [{_entidade.CompanyDb}]..[OSTT] ST  On D4.staType = ST.AbsId Inner Join [{_entidade.CompanyDb}]..[ONFT] NF On ST.NfTaxId=NF.AbsId Where D4.RelateType = 1 and D4.TaxInPrice ='Y'  " +
                $"and D4.DocEntry = {taxAmount.DocEntry} " +
                $"and D4.LineNum = {taxAmount.LineNum} " +
                $"and NF.AbsId = {nftaxIdIcmsFirst}";

            var value = Connection.Instance.SqlExecuteScalar<string>(sql);

            // A missing value or "Y" counts as tax on RI; any other value gives false.
            if (string.IsNullOrEmpty(value) || value == "Y")
                return true;

            return false;
        }

        /// <summary>
        /// Returns true when GetNomeDosCamposInvalidos reports no invalid names for the interstate
        /// ICMS field list in INV4.
        /// </summary>
        private bool ValidaCamposIcmsOperacaoInterstaduais()
        {
            var camposPreenchidos = Models.Consts.ListaCamposIcmsOperacaoInterstadual;

            var camposInvalidos = GetNomeDosCamposInvalidos(camposPreenchidos, "INV4");

            return string.IsNullOrWhiteSpace(camposInvalidos);
        }

        /// <summary>
        /// Uses the same rule that decides whether the CEST code is required for the line.
        /// </summary>
        private bool DeveInformarIcmsOperacoesInterestaduais(NotaFiscalLinha linha)
        {
            return DeveInormarCodigoCestParaLinha(linha);
        }

        /// <summary>
        /// A CFOP starting with "3" counts as foreign. A null cfop throws.
        /// </summary>
        private bool IsCfopExterior(string cfop)
        {
            return cfop.StartsWith("3");
        }

        /// <summary>
        /// A tax counts only when TemImposto is set and at least one of base, value, rate or IOF is
        /// non-zero.
        /// </summary>
        private static bool ValidaImposto(NotaFiscalImposto notaFiscalImposto)
        {
            if (!notaFiscalImposto.TemImposto) return false;
            if (notaFiscalImposto.BaseCalculo == 0 &&
                notaFiscalImposto.ValorImposto == 0 &&
                notaFiscalImposto.Aliquota == 0 &&
                notaFiscalImposto.ValorIof == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Withheld ISS takes priority: a non-blank WTCode uses the withholding base, rate and
        /// amount, and sets TemImposto even when the amounts are zero. Otherwise the regular ISS
        /// row is used, and TemImposto requires a positive base or value. Both paths set the
        /// document date, the line's temporary discount as unconditional, and 0 as conditional.
        /// </summary>
        private NotaFiscalImposto GetIssQn(Line pLine)
        {
            var taxAmountStore = _taxSum;
            var qnRetido = taxAmountStore.GetWtTaxAmount(WtTypeEnum.Iss, pLine.LineNum);
            var issNotaFiscalImposto = new NotaFiscalImposto();

            if (!string.IsNullOrWhiteSpace(qnRetido.WTCode))
            {
                issNotaFiscalImposto.BaseCalculo = qnRetido.TaxbleAmnt;
                issNotaFiscalImposto.Aliquota = qnRetido.Rate;
                issNotaFiscalImposto.ValorImposto = qnRetido.WTAmnt;
                issNotaFiscalImposto.IsImpostoRetido = true;
                issNotaFiscalImposto.DataPrestacaoServico = _doc.DocDate;
                issNotaFiscalImposto.ValorDescontoCondicionado = 0m;
                issNotaFiscalImposto.ValorDescontoIncondicionado = pLine.DiscSumTemp;
                issNotaFiscalImposto.TemImposto = true;
                issNotaFiscalImposto.IndicadorExigibilidadeIss = ObterExigibilidadeIss();
                issNotaFiscalImposto.IndicadorIncentivoFiscal = ObterIncentivoFiscal();

                return issNotaFiscalImposto;
            }

            var issCategories = GetNotaFiscalCategoryId(TipoImpostoEnum.ISS);
            var issTaxAmount = GetTaxAmountByLine(pLine, issCategories);

            issNotaFiscalImposto.BaseCalculo = issTaxAmount.BaseSum;
            issNotaFiscalImposto.Aliquota = issTaxAmount.TaxRate;
            issNotaFiscalImposto.ValorImposto = issTaxAmount.TaxSum;
            issNotaFiscalImposto.IsImpostoRetido = false;
            issNotaFiscalImposto.DataPrestacaoServico = _doc.DocDate;
            issNotaFiscalImposto.ValorDescontoCondicionado = 0m;
            issNotaFiscalImposto.ValorDescontoIncondicionado = pLine.DiscSumTemp;
            issNotaFiscalImposto.TemImposto = issTaxAmount.BaseSum > 0 || issTaxAmount.TaxSum > 0;
            issNotaFiscalImposto.IndicadorExigibilidadeIss = ObterExigibilidadeIss();
            issNotaFiscalImposto.IndicadorIncentivoFiscal = ObterIncentivoFiscal();

            return issNotaFiscalImposto;
        }

        /// <summary>
        /// Starts from Exportacao for export invoices and Exigivel otherwise. An explicit indicator
        /// on the invoice overrides this default, while unmatched values keep it.
        /// </summary>
        private IndicadorExigibilidadeIssEnum ObterExigibilidadeIss()
        {
            var indicadorExigIss = _notaFiscal.IsExportation() ? IndicadorExigibilidadeIssEnum.Exportacao : IndicadorExigibilidadeIssEnum.Exigivel;

            switch (_notaFiscal.IndicadorDeExigibilidadeIssNfe)
            {
                case (int)EnumIndExigIss.Exigivel:
                    indicadorExigIss = IndicadorExigibilidadeIssEnum.Exigivel;
                    break;

                case (int)EnumIndExigIss.NaoIncidencia:
                    indicadorExigIss = IndicadorExigibilidadeIssEnum.NaoIncidencia;
                    break;

                case (int)EnumIndExigIss.Isencao:
                    indicadorExigIss = IndicadorExigibilidadeIssEnum.Isencao;
                    break;

                case (int)EnumIndExigIss.Exportacao:
                    indicadorExigIss = IndicadorExigibilidadeIssEnum.Exportacao;
                    break;

                case (int)EnumIndExigIss.Imunidade:
                    indicadorExigIss = IndicadorExigibilidadeIssEnum.Imunidade;
                    break;

                case (int)EnumIndExigIss.ExigibilidadeSuspensaDecisaoJudicial:
                    indicadorExigIss = IndicadorExigibilidadeIssEnum.ExigibilidadeSuspensaDecisaoJudicial;
                    break;

                case (int)EnumIndExigIss.ExigibilidadeSuspensaDecisaoProcessoAdministrativo:
                    indicadorExigIss = IndicadorExigibilidadeIssEnum.ExigibilidadeSuspensaDecisaoProcessoAdministrativo;
                    break;

            }

            return indicadorExigIss;
        }

        /// <summary>
        /// Only an explicit Sim indicator changes the default of Nao.
        /// </summary>
        private IndicadorIncentivoFiscalEnum ObterIncentivoFiscal()
        {
            var incentivoFiscal = IndicadorIncentivoFiscalEnum.Nao;

            switch (_notaFiscal.IndicadorDeIncentivoFiscalNfe)
            {
                case (int)EnumIncentivador.Sim:
                    incentivoFiscal = IndicadorIncentivoFiscalEnum.Sim;
                    break;

                case (int)EnumIncentivador.Nao:
                    incentivoFiscal = IndicadorIncentivoFiscalEnum.Nao;
                    break;
            }

            return incentivoFiscal;
        }

        private List<Importer> GetImporters(Line pLine)
        {
            var importerService = new ImporterService();
            return importerService.GetByLine(pLine.ObjType, pLine.DocEntry, pLine.LineNum, _settingCompany.CompanyId);
        }

        /// <summary>
        /// Null stays null. The IPI row is also discarded when the line has no IPI CST and its base
        /// is zero.
        /// </summary>
        private static DocumentTaxAmount ValidaIpi(Line pLine, DocumentTaxAmount taxAmount)
        {
            if (taxAmount == null)
                return null;

            if (string.IsNullOrEmpty(pLine.CSTfIPI) && taxAmount.BaseSum == 0)
                taxAmount = null;

            return taxAmount;
        }

        /// <summary>
        /// A blank CST is returned unchanged for service items and throws for any other item. The
        /// source type is national by default, then import for importers, then export for
        /// exporters, so export wins when both apply. Among the settings for the CST and source,
        /// the first match on this CFOP is preferred, then the first with no CFOP, then the first
        /// overall. Symbols are stripped from the result.
        /// </summary>
        private string GetRelationCsosnByCst(string pCstSuffix, string cfop, bool isServiceItem)
        {
            if (string.IsNullOrWhiteSpace(pCstSuffix))
            {
                if (isServiceItem)
                    return pCstSuffix;

                throw new Exception("CST do ICMS não está informado na nota fiscal");
            }

            var sourceType = CstCsosnSourceEnum.Nacional;

            if (_notaFiscal.Destinatario.FiscalIds.IsImporter)
            {
                sourceType = CstCsosnSourceEnum.Import;
            }

            if (_notaFiscal.Destinatario.FiscalIds.IsExporter)
            {
                sourceType = CstCsosnSourceEnum.Export;
            }

            var settings = DBInvOne.GetAll<SettingRelationCstCsosn>(
                new KeyValuePair<string, object>(SettingRelationCstCsosn.FieldsName.CstSuffix, pCstSuffix),
                new KeyValuePair<string, object>(SettingRelationCstCsosn.FieldsName.SourceId, sourceType.To<int>())
            );

            // Having no mapping at all for the CST and source type is an error.
            if (settings.IsEmpty())
            {
                throw new Exception("Não foi encontrado CSOSN para o CST {0}.".Fmt(pCstSuffix));
            }

            var conditionalSettings = settings
                .Where(c => c.CsonCfop == cfop)
                .ToList();

            if (conditionalSettings.Any())
                return conditionalSettings.First().CsosnSuffix.NoSimbols();

            var nonConditionalSettings = settings
                .Where(c => string.IsNullOrEmpty(c.CsonCfop))
                .ToList();

            if (!nonConditionalSettings.Any())
                return settings.First().CsosnSuffix.NoSimbols();

            return nonConditionalSettings.First().CsosnSuffix.NoSimbols();
        }
    }
}
