using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using InvoiceOne.DI.Models;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.Documents;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
  #region Classes

  public partial class NotaFiscalMapper
  {
    #region Methods

    /// <summary>
    /// pLineNum of -1 or lower keeps the rows of every line. The result is never null: it always
    /// carries the fixed columns. When no rows survive the filters, its values, DocEntry and
    /// LineNum are left unset. The method also overwrites the three desoneração instance fields
    /// when the totalizer branch runs, so callers reading those fields depend on the last call that
    /// took that branch.
    /// </summary>
    private DocumentTaxAmount GetTaxAmount(int pDocEntry, int pLineNum, IEnumerable<int> categoryIds,
     bool onlyDontTaxInPrice = false)
    {
     
      // Each category id in categoryIds feeds the query in GetTaxPerCategory. All later filters
      // work on the list it returns.
      var valuesOfTaxAmount = GetTaxPerCategory(categoryIds);

      // Any value from 0 up selects one line. For example, 3 keeps only rows with LineNum 3, while
      // -1 leaves rows from all lines to be aggregated together.
      if (pLineNum > -1)
        valuesOfTaxAmount = valuesOfTaxAmount.Where(c => c.LineNum == pLineNum).ToList();

      // The filter runs when the caller asks for it, or when _equalOrMoreThenSap92Pl4 is false and
      // the invoice is a reserved one. Otherwise tax-in-price and exempt rows stay in the totals.
      var onlyTaxesNonZeroAndNonTaxInPrice = onlyDontTaxInPrice || (!_equalOrMoreThenSap92Pl4 && _notaFiscal.Opcoes.IsReservedInvoice);
      
      // A row is kept only if both TaxInPrice and Exempt are the No string. A row with either flag
      // set to Yes drops out of every later sum and maximum.
      if (onlyTaxesNonZeroAndNonTaxInPrice)
        valuesOfTaxAmount = valuesOfTaxAmount
          .Where(c => c.TaxInPrice == YesNoClass.ToYesNoString(eYesNo.No) &&
                      c.Exempt == YesNoClass.ToYesNoString(eYesNo.No)).ToList();

      // These are the rows whose desoneração indicator column reads Yes, taken after the filters
      // above. The list is used twice: to decide the totalizer branch, and later to set the
      // indicator column of the result.
      var listaDeTaxAmountComDeson = valuesOfTaxAmount
        .Where(c => c.Collumns[Consts.CampoIndicadorDeDesoneracao].Value.To<string>() == YesNoClass.ToYesNoString(eYesNo.Yes)).ToList();
      
      // The totalizer branch needs at least one Yes-flagged row, and both
      // _temDesoneracaoDeIcmsPadrao and _equalOrMoreThenSap92Pl4 must be true.
      var isTotalizadorIcmsDeson = listaDeTaxAmountComDeson.Any() && _temDesoneracaoDeIcmsPadrao  && _equalOrMoreThenSap92Pl4;
      
      var documentTaxAmount = new DocumentTaxAmount();

      if (isTotalizadorIcmsDeson)
      {
        // This field is only assigned here, so it keeps its previous value on calls that skip this
        // branch. For example, Yes rows with TaxSum 30 and 20 store 50.
        _totalDesoneradoPadrao = listaDeTaxAmountComDeson.Sum(c => c.TaxSum);

        // This applies the same Yes test to the same list, so it yields the same rows as
        // listaDeTaxAmountComDeson.
        var listaDeTaxAmountComDesonMotivo = valuesOfTaxAmount
          .Where(c => c.Collumns[Consts.CampoIndicadorDeDesoneracao].Value.To<string>() == YesNoClass.ToYesNoString(eYesNo.Yes)).ToList();
        
        // Max on strings returns the greatest text under the default string comparison; between
        // "A" and "B" it returns "B". The list is known to be non-empty because of the Any() check
        // above.
        _motivoDesoneracaoPadrao = listaDeTaxAmountComDesonMotivo.Max(c => c.Collumns[Consts.CampoDescricaoDaDesoneracao].Value.To<string>());
        
        _indicadorDesoneracaoXml = listaDeTaxAmountComDesonMotivo.Max(c => c.Collumns[Consts.IndicadorDeDeson].Value.To<string>());
        
         // Only rows whose indicator reads exactly No remain, so rows with any other indicator
         // value are dropped as well. If every row was Yes, the list becomes empty and the fill
         // block below is skipped.
         valuesOfTaxAmount = valuesOfTaxAmount
        .Where(c => c.Collumns[Consts.CampoIndicadorDeDesoneracao].Value.To<string>() == YesNoClass.ToYesNoString(eYesNo.No)).ToList();
      }
      
      // Each column is built with the same text as both of its names. The fill block later looks
      // columns up by that name, so every column must be added to Collumns before its Value is
      // assigned.
      var cvalorIcmsDescCampoDiferimento = new TableAdapterField(_campoValorIcmsDiferimento, _campoValorIcmsDiferimento,
        DbType.Decimal);

      var cvalorIcmsDesonerado = new TableAdapterField(Consts.CampoValorIcmsDesonerado, Consts.CampoValorIcmsDesonerado,
        DbType.Decimal);

      var cdescricaoDesoneracao = new TableAdapterField(Consts.CampoDescricaoDaDesoneracao,
        Consts.CampoDescricaoDaDesoneracao, DbType.Decimal);

      var cmotivoDesoneracaoICMS =
        new TableAdapterField(Consts.MotivoDesoneracao, Consts.MotivoDesoneracao, DbType.Decimal);
     
      var cEnquadramentoLegalIpi = new TableAdapterField(Consts.CampoEnquadramentoLegalIpi,
        Consts.CampoEnquadramentoLegalIpi, DbType.String);

      var cindDeson = new TableAdapterField(Consts.IndicadorDeDeson, Consts.IndicadorDeDeson, DbType.Decimal);
      
      var cindicadorDesoneracao =
        new TableAdapterField(Consts.CampoIndicadorDeDesoneracao, Consts.CampoIndicadorDeDesoneracao, DbType.String);
      
      var caliqInternaUfDestinatario = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.AliqInternaUfDestinatario,
        Consts.CamposIcmsOperacaoInterstadual.AliqInternaUfDestinatario, DbType.Decimal);
      
      var caliqUfEnvolvida = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.AliqUfEnvolvida,
        Consts.CamposIcmsOperacaoInterstadual.AliqUfEnvolvida, DbType.Decimal);
      
      var cpercentualProvisorioPartilhaUf = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.PercentualProvisorioPartilhaUf,
        Consts.CamposIcmsOperacaoInterstadual.PercentualProvisorioPartilhaUf, DbType.Decimal);
      
      var cpercentualBaseIcmsUfDestinatario = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.PercentualBaseIcmsUfDestinatario,
        Consts.CamposIcmsOperacaoInterstadual.PercentualBaseIcmsUfDestinatario, DbType.Decimal);
      
      var cbaseCalculoUfDestinatario = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.BaseCalculoUfDestinatario,
        Consts.CamposIcmsOperacaoInterstadual.BaseCalculoUfDestinatario, DbType.Decimal);

      var cvalorIcmsPartilhaUfDestinatario = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfDestinatario,
        Consts.CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfDestinatario, DbType.Decimal);
      
      var cvalorIcmsPartilhaUfRemetente = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfRemetente,
        Consts.CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfRemetente, DbType.Decimal);
      
      var cvalorIcmsFundoCombatePobreza = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.ValorIcmsFundoCombatePobreza,
        Consts.CamposIcmsOperacaoInterstadual.ValorIcmsFundoCombatePobreza, DbType.Decimal);
      
      var cpercentualIcmsFundoCombatePobreza = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.PercentualIcmsFundoCombatePobreza,
        Consts.CamposIcmsOperacaoInterstadual.PercentualIcmsFundoCombatePobreza, DbType.Decimal);
      
      var cbaseCalculoFundoCombatePobrezaDestinatario = new TableAdapterField(Consts.CamposIcmsOperacaoInterstadual.BaseCalculoFundoCombatePobrezaDestinatario,
        Consts.CamposIcmsOperacaoInterstadual.BaseCalculoFundoCombatePobrezaDestinatario, DbType.Decimal);
      
      // This column name is a literal rather than a Consts entry. It must match the literal used
      // when the value is filled, and in the source rows.
      var cMotBcIcmsSTS = new TableAdapterField("U_TXModBc",
        "U_TXModBc", DbType.String);
      
      
      var caValorFcpEfetivo = new TableAdapterField(Consts.ValorFcpEfetivo,
        Consts.ValorFcpEfetivo, DbType.Decimal);
      
      var cValorAliquotaFcpDif = new TableAdapterField(Consts.ValorAliquotaFcpDif,
        Consts.ValorAliquotaFcpDif, DbType.Decimal);
      
      var cValorFcpDif = new TableAdapterField(Consts.ValorFcpDif,
        Consts.ValorFcpDif, DbType.Decimal);
      
      var cValorIcmsDesonoradoSt = new TableAdapterField(Consts.CampoValorIcmsDesoneradoSt,
        Consts.CampoValorIcmsDesoneradoSt, DbType.Decimal);

      // The two IPI unit columns take their names from _entidade. The same flag guards their
      // filling further down, which keeps the indexer from looking up a column that was never
      // added.
      if (_temValorPorUnTrib)
      {
        var cqtUnTrib = new TableAdapterField(_entidade.CampoQtUnPadraoTribIpi, _entidade.CampoQtUnPadraoTribIpi,
          DbType.Decimal);

        var cvUnTrib = new TableAdapterField(_entidade.CampoValorUnTribIpi, _entidade.CampoValorUnTribIpi,
          DbType.Decimal);

        documentTaxAmount.Collumns.Add(cqtUnTrib);
        documentTaxAmount.Collumns.Add(cvUnTrib);
      }

      // The monofásico base and rate columns are added only under this flag. The flag is checked
      // again before they are filled.
      if (_temConfiguracaoMonofasico)
      {
        var cBcIcmsMonofasico = new TableAdapterField(_entidade.CampoBcIcmsMonofasico,
          _entidade.CampoBcIcmsMonofasico, DbType.Decimal);

        var cAliquotaIcmsMonofasico = new TableAdapterField(_entidade.CampoAliquotaIcmsMonofasico,
          _entidade.CampoAliquotaIcmsMonofasico, DbType.Decimal);
        
        documentTaxAmount.Collumns.Add(cBcIcmsMonofasico);
        documentTaxAmount.Collumns.Add(cAliquotaIcmsMonofasico);
      }

      #region Nova versao de ipi

      // The quantity-based IPI base column exists only when _existeCampoBaseCalculoQtCst3 is true.
      // The fill step below checks the same flag.
      if (_existeCampoBaseCalculoQtCst3)
      {
        var cBaseCalculoIpiQtd = new TableAdapterField(Consts.CampoIpiQuantidade.BaseCalculoIpiQtd,
          Consts.CampoIpiQuantidade.BaseCalculoIpiQtd, DbType.Decimal);

        documentTaxAmount.Collumns.Add(cBaseCalculoIpiQtd);
      }

      #endregion

      #region Campo de classificação tributária IVA

      // From here on, the optional columns are class-level _field* objects rather than fields
      // built in this method. Their values are later found through each field's Name.
      if (_existeCampoCClasReforma)
      {
        documentTaxAmount.Collumns.Add(_fieldCClasReforma);
      }      
      #endregion

      #region Campo de reducao aliq do governo
      if (_existeCampoReducaoAliquotaGoverno)
      {
        documentTaxAmount.Collumns.Add(_fieldReducaoAliquotaGoverno);
      }
      #endregion
      
      #region campo reducao2,campo Aliq. efetiva (p. reduzida),Campo CST-CLASSIF.REGULAR,IMPOSTO-REGULAR, Valor base outras e Operação própria 
      // Each optional column is paired with its own _existe* flag, and the matching fill step
      // below checks the same flag.
      if (_existeCampoReducao2)
      {
        documentTaxAmount.Collumns.Add(_fieldReducao2);
      }
      
      if (_existeCampoAliquotaEfetiva)
      {
        documentTaxAmount.Collumns.Add(_fieldPercentualAliqReduzida);
      }
      
      if (_existeCampoCClassRegular)
      {
        documentTaxAmount.Collumns.Add(_fieldCClasRegular);
      }
      if (_existeCampoTribRegular)
      {
        documentTaxAmount.Collumns.Add(_fieldTribRegular);
      }
      
      if (_existeCampoValorBaseOutras)
      {
        documentTaxAmount.Collumns.Add(_fieldValoBaseOutras);
      }

      if (_existeCampoPerOpPropria)
      {
        documentTaxAmount.Collumns.Add(_fieldPerOpPropria);
      }
      #endregion     
      #region Campos de credito presumido da operacao
      if (_existeCampoCodigoCredPresOper)
      {
        documentTaxAmount.Collumns.Add(_fieldCodigoCredPresOper);
      }
      if (_existeCampoPercentualCredPresOper)
      {
        documentTaxAmount.Collumns.Add(_fieldPercentualCredPresOper);
      }
      if (_existeCampoValorCredPresOper)
      {
        documentTaxAmount.Collumns.Add(_fieldValorCredPresOper);
      }
      #endregion

      #region Campos de credito presumido do imposto
      if (_existeCampoCodigoCreditoPresumidoImposto)
      {
        documentTaxAmount.Collumns.Add(_fieldCodigoCreditoPresumidoImposto);
      }
      #endregion

      #region Campos codigo benef RBC do imposto
      if (_existeCampoCodigoBeneficioRbcImposto)
      {
        documentTaxAmount.Collumns.Add(_fieldCodigoBeneficioRbcImposto);
      }
      #endregion

      // These columns are added whatever the flags are. Even an empty result exposes them, with
      // their values unset.
      documentTaxAmount.Collumns.Add(cvalorIcmsDescCampoDiferimento);
      documentTaxAmount.Collumns.Add(cvalorIcmsDesonerado);
      documentTaxAmount.Collumns.Add(cdescricaoDesoneracao);
      documentTaxAmount.Collumns.Add(cmotivoDesoneracaoICMS);
      documentTaxAmount.Collumns.Add(cindicadorDesoneracao);
      documentTaxAmount.Collumns.Add(cEnquadramentoLegalIpi);
      documentTaxAmount.Collumns.Add(cindDeson);
      documentTaxAmount.Collumns.Add(caliqInternaUfDestinatario);
      documentTaxAmount.Collumns.Add(caliqUfEnvolvida);
      documentTaxAmount.Collumns.Add(cpercentualProvisorioPartilhaUf);
      documentTaxAmount.Collumns.Add(cpercentualBaseIcmsUfDestinatario);
      documentTaxAmount.Collumns.Add(cbaseCalculoUfDestinatario);
      documentTaxAmount.Collumns.Add(cvalorIcmsPartilhaUfDestinatario);
      documentTaxAmount.Collumns.Add(cvalorIcmsPartilhaUfRemetente);
      documentTaxAmount.Collumns.Add(cvalorIcmsFundoCombatePobreza);
      documentTaxAmount.Collumns.Add(cpercentualIcmsFundoCombatePobreza);
      documentTaxAmount.Collumns.Add(cbaseCalculoFundoCombatePobrezaDestinatario);
      documentTaxAmount.Collumns.Add(cMotBcIcmsSTS);
      documentTaxAmount.Collumns.Add(caValorFcpEfetivo);
      documentTaxAmount.Collumns.Add(cValorAliquotaFcpDif);
      documentTaxAmount.Collumns.Add(cValorFcpDif);
      documentTaxAmount.Collumns.Add(cValorIcmsDesonoradoSt);


      // With no surviving rows, nothing below runs, so DocEntry, LineNum and every value stay at
      // their defaults.
      if (valuesOfTaxAmount.Any())
      {
        // The indicator is taken from the list built before the totalizer removed the Yes rows. It
        // therefore reads Yes whenever any Yes row existed, even if those rows are no longer in
        // valuesOfTaxAmount.
        documentTaxAmount.Collumns[Consts.CampoIndicadorDeDesoneracao].Value =
          listaDeTaxAmountComDeson.Any()
            ? YesNoClass.ToYesNoString(eYesNo.Yes)
            : YesNoClass.ToYesNoString(eYesNo.No);

        // Exempt and TaxInPrice are copied from the first remaining row only; when the filter at
        // the top ran, both are the No string.
        documentTaxAmount.Exempt = valuesOfTaxAmount.First().Exempt;
        documentTaxAmount.TaxInPrice = valuesOfTaxAmount.First().TaxInPrice;
        documentTaxAmount.NonDdctPrc = valuesOfTaxAmount.Max(c => c.NonDdctPrc);
        // The base is forced to zero for tax-complement or transfer invoices unless the company
        // setting asks to print it. Otherwise the bases are added up; for example, bases of 100
        // and 50 give 150.
        documentTaxAmount.BaseSum = _notaFiscal.Opcoes.IsTaxComplOrTransf && !_settingCompany.PrintBaseCalcWhenTaxComp ? 0.00M : valuesOfTaxAmount.Sum(c => c.BaseSum);
        documentTaxAmount.DocEntry = pDocEntry;
        documentTaxAmount.LineNum = pLineNum;
        // The first row related per line supplies the rate. Without such a row, the highest rate
        // wins. For example, a RatePerLine row at 12 and another row at 18 give 12; with no
        // RatePerLine row they give 18.
        documentTaxAmount.TaxRate = valuesOfTaxAmount.Any(c => c.RelateType == RelationTypeEnum.RatePerLine) ?
          valuesOfTaxAmount.First(c => c.RelateType == RelationTypeEnum.RatePerLine).TaxRate : valuesOfTaxAmount.Max(c => c.TaxRate);
        documentTaxAmount.StaCode = valuesOfTaxAmount.Max(c => c.StaCode);
        // The pattern throughout is that money amounts and bases are summed across rows, while
        // rates, percentages, codes and descriptions take the maximum.
        documentTaxAmount.TaxSum = valuesOfTaxAmount.Sum(c => c.TaxSum);
        documentTaxAmount.U_Lucro = valuesOfTaxAmount.Max(c => c.U_Lucro);
        documentTaxAmount.U_Reducao1 = valuesOfTaxAmount.Max(c => c.U_Reducao1);
        documentTaxAmount.U_Base = valuesOfTaxAmount.Max(c => c.U_Base);
        documentTaxAmount.U_PrecoMin = valuesOfTaxAmount.Max(c => c.U_PrecoMin);
        documentTaxAmount.staType = valuesOfTaxAmount.Max(c => c.staType);

        // The deferral amount column is summed. For example, rows holding 10 and 5 give 15.
        documentTaxAmount.Collumns[_campoValorIcmsDiferimento].Value =
          valuesOfTaxAmount.Sum(c => c.Collumns[_campoValorIcmsDiferimento].Value.To<decimal>());
        
        documentTaxAmount.U_ReduICMS = valuesOfTaxAmount.Max(c => c.U_ReduICMS);

        documentTaxAmount.Collumns[Consts.CampoValorIcmsDesonerado].Value =
          valuesOfTaxAmount.Sum(c => c.Collumns[Consts.CampoValorIcmsDesonerado].Value.To<decimal>());

        // The description, indicator and IPI legal-framework columns compare the raw Value objects
        // without conversion, so the largest value under their default comparison is kept.
        documentTaxAmount.Collumns[Consts.CampoDescricaoDaDesoneracao].Value = valuesOfTaxAmount.Max(c =>
          c.Collumns[Consts.CampoDescricaoDaDesoneracao].Value);

        documentTaxAmount.Collumns[Consts.IndicadorDeDeson].Value =
          valuesOfTaxAmount.Max(c => c.Collumns[Consts.IndicadorDeDeson].Value);

        documentTaxAmount.Collumns[Consts.CampoEnquadramentoLegalIpi].Value =
          valuesOfTaxAmount.Max(c => c.Collumns[Consts.CampoEnquadramentoLegalIpi].Value);

        // The interstate ICMS rates and percentages take the highest row value. The bases and
        // shared amounts from 310 onward are summed instead.
        documentTaxAmount.Collumns[Consts.CamposIcmsOperacaoInterstadual.AliqInternaUfDestinatario].Value =
          valuesOfTaxAmount.Max(c => c.Collumns[Consts.CamposIcmsOperacaoInterstadual.AliqInternaUfDestinatario].Value.To<decimal>());
        
        documentTaxAmount.Collumns[Consts.CamposIcmsOperacaoInterstadual.AliqUfEnvolvida].Value =
          valuesOfTaxAmount.Max(c => c.Collumns[Consts.CamposIcmsOperacaoInterstadual.AliqUfEnvolvida].Value.To<decimal>());
        
        documentTaxAmount.Collumns[Consts.CamposIcmsOperacaoInterstadual.PercentualProvisorioPartilhaUf].Value =
          valuesOfTaxAmount.Max(c => c.Collumns[Consts.CamposIcmsOperacaoInterstadual.PercentualProvisorioPartilhaUf].Value.To<decimal>());
        
        documentTaxAmount.Collumns[Consts.CamposIcmsOperacaoInterstadual.PercentualBaseIcmsUfDestinatario].Value =
          valuesOfTaxAmount.Max(c => c.Collumns[Consts.CamposIcmsOperacaoInterstadual.PercentualBaseIcmsUfDestinatario].Value.To<decimal>());
        
        documentTaxAmount.Collumns[Consts.CamposIcmsOperacaoInterstadual.BaseCalculoUfDestinatario].Value =
          valuesOfTaxAmount.Sum(c => c.Collumns[Consts.CamposIcmsOperacaoInterstadual.BaseCalculoUfDestinatario].Value.To<decimal>());
        
        documentTaxAmount.Collumns[Consts.CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfDestinatario].Value =
          valuesOfTaxAmount.Sum(c => c.Collumns[Consts.CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfDestinatario].Value.To<decimal>());
        
        documentTaxAmount.Collumns[Consts.CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfRemetente].Value =
          valuesOfTaxAmount.Sum(c => c.Collumns[Consts.CamposIcmsOperacaoInterstadual.ValorIcmsPartilhaUfRemetente].Value.To<decimal>());
        
        documentTaxAmount.Collumns[Consts.CamposIcmsOperacaoInterstadual.ValorIcmsFundoCombatePobreza].Value =
          valuesOfTaxAmount.Sum(c => c.Collumns[Consts.CamposIcmsOperacaoInterstadual.ValorIcmsFundoCombatePobreza].Value.To<decimal>());
        
        documentTaxAmount.Collumns[Consts.CamposIcmsOperacaoInterstadual.PercentualIcmsFundoCombatePobreza].Value =
          valuesOfTaxAmount.Max(c => c.Collumns[Consts.CamposIcmsOperacaoInterstadual.PercentualIcmsFundoCombatePobreza].Value.To<decimal>());
        
        documentTaxAmount.Collumns[Consts.CamposIcmsOperacaoInterstadual.BaseCalculoFundoCombatePobrezaDestinatario].Value =
          valuesOfTaxAmount.Sum(c => c.Collumns[Consts.CamposIcmsOperacaoInterstadual.BaseCalculoFundoCombatePobrezaDestinatario].Value.To<decimal>());
        
        // This literal column name must match the one added at 108. Its raw values are compared as
        // they are stored.
        documentTaxAmount.Collumns["U_TXModBc"].Value =
          valuesOfTaxAmount.Max(c => c.Collumns["U_TXModBc"].Value);


        documentTaxAmount.Collumns[Consts.ValorFcpEfetivo].Value =
          valuesOfTaxAmount.Max(c => c.Collumns[Consts.ValorFcpEfetivo].Value.To<decimal>());
        
        documentTaxAmount.Collumns[Consts.ValorAliquotaFcpDif].Value =
          valuesOfTaxAmount.Max(c => c.Collumns[Consts.ValorAliquotaFcpDif].Value.To<decimal>());
        
        documentTaxAmount.Collumns[Consts.ValorFcpDif].Value =
          valuesOfTaxAmount.Sum(c => c.Collumns[Consts.ValorFcpDif].Value.To<decimal>());
        
        // This column takes the largest row value, unlike the non-ST desoneração amount at 286,
        // which is summed.
        documentTaxAmount.Collumns[Consts.CampoValorIcmsDesoneradoSt].Value =
          valuesOfTaxAmount.Max(c => c.Collumns[Consts.CampoValorIcmsDesoneradoSt].Value.To<decimal>());

        #region Nova versão de ipi
        // The flag matches the one used when the column was added at 150, so the lookup by name
        // finds it.
        if (_existeCampoBaseCalculoQtCst3)
        {
          documentTaxAmount.Collumns[Consts.CampoIpiQuantidade.BaseCalculoIpiQtd].Value =
            valuesOfTaxAmount.Sum(c => c.Collumns[Consts.CampoIpiQuantidade.BaseCalculoIpiQtd].Value.To<decimal>());
        }
        #endregion

        if (_temValorPorUnTrib)
        {
          documentTaxAmount.Collumns[_entidade.CampoQtUnPadraoTribIpi].Value =
            valuesOfTaxAmount.Sum(c => c.Collumns[_entidade.CampoQtUnPadraoTribIpi].Value.To<decimal>());

          documentTaxAmount.Collumns[_entidade.CampoValorUnTribIpi].Value =
            valuesOfTaxAmount.Sum(c => c.Collumns[_entidade.CampoValorUnTribIpi].Value.To<decimal>());
        }

        // Both monofásico columns are filled by summing across rows, the rate included.
        if (_temConfiguracaoMonofasico)
        {
          documentTaxAmount.Collumns[_entidade.CampoBcIcmsMonofasico].Value =
            valuesOfTaxAmount.Sum(X => X.Collumns[_entidade.CampoBcIcmsMonofasico].Value.To<decimal>());

          documentTaxAmount.Collumns[_entidade.CampoAliquotaIcmsMonofasico].Value =
            valuesOfTaxAmount.Sum(X => X.Collumns[_entidade.CampoAliquotaIcmsMonofasico].Value.To<decimal>());
        }

        #region Campo de classificação tributária IVA

        // The classification code is read as text, so the greatest string under default comparison
        // is kept.
        if (_existeCampoCClasReforma)
        {
          documentTaxAmount.Collumns[_fieldCClasReforma.Name].Value =
            valuesOfTaxAmount.Max(a => a.Collumns[_fieldCClasReforma.Name].Value.To<string>());
        }        
        #endregion

        #region Campo de reducao aliq do governo
        // The government rate reduction takes the highest decimal among the rows.
        if (_existeCampoReducaoAliquotaGoverno)
        {
          documentTaxAmount.Collumns[_fieldReducaoAliquotaGoverno.Name].Value =
            valuesOfTaxAmount.Max(a => a.Collumns[_fieldReducaoAliquotaGoverno.Name].Value.To<decimal>());
        }
        #endregion

        #region campo reducao2,campo Aliq. efetiva (p. reduzida),Campo CST-CLASSIF.REGULAR,IMPOSTO-REGULAR, Valor base outras e Operação própria 
        if (_existeCampoReducao2)
        {
          documentTaxAmount.Collumns[_fieldReducao2.Name].Value = valuesOfTaxAmount.Max(c => c.Collumns[_fieldReducao2.Name].Value.To<decimal>());
        }
        
        if (_existeCampoAliquotaEfetiva)
        {
          documentTaxAmount.Collumns[_fieldPercentualAliqReduzida.Name].Value = valuesOfTaxAmount.Max(c => c.Collumns[_fieldPercentualAliqReduzida.Name].Value.To<decimal>());
        }
        
        if (_existeCampoCClassRegular) 
        {
          documentTaxAmount.Collumns[_fieldCClasRegular.Name].Value = valuesOfTaxAmount.Max(c => c.Collumns[_fieldCClasRegular.Name].Value.To<string>());
        }
        
        // The regular tax, base-other and own-operation columns are summed across rows, whereas
        // the reduction and rate columns above take the maximum.
        if (_existeCampoTribRegular) 
        {
          documentTaxAmount.Collumns[_fieldTribRegular.Name].Value = valuesOfTaxAmount.Sum(c => c.Collumns[_fieldTribRegular.Name].Value.To<decimal>());
        }
        
        if (_existeCampoValorBaseOutras)
        {
          documentTaxAmount.Collumns[_fieldValoBaseOutras.Name].Value = valuesOfTaxAmount.Sum(c => c.Collumns[_fieldValoBaseOutras.Name].Value.To<decimal>());
        }

        if (_existeCampoPerOpPropria) 
        {
          documentTaxAmount.Collumns[_fieldPerOpPropria.Name].Value = valuesOfTaxAmount.Sum(c => c.Collumns[_fieldPerOpPropria.Name].Value.To<decimal>());
        }
        #endregion

        #region campos de credito presumido da operacao
        // The presumed-credit code and percentage take the maximum, while the presumed-credit
        // value is summed.
        if (_existeCampoCodigoCredPresOper)
        {
          documentTaxAmount.Collumns[_fieldCodigoCredPresOper.Name].Value = valuesOfTaxAmount.Max(c => c.Collumns[_fieldCodigoCredPresOper.Name].Value.To<string>());
        }
        if (_existeCampoPercentualCredPresOper)
        {
          documentTaxAmount.Collumns[_fieldPercentualCredPresOper.Name].Value = valuesOfTaxAmount.Max(c => c.Collumns[_fieldPercentualCredPresOper.Name].Value.To<decimal>());
        }
        if (_existeCampoValorCredPresOper)
        {
          documentTaxAmount.Collumns[_fieldValorCredPresOper.Name].Value = valuesOfTaxAmount.Sum(c => c.Collumns[_fieldValorCredPresOper.Name].Value.To<decimal>());
        }
        #endregion

        #region campos de credito presumido do imposto
        if (_existeCampoCodigoCreditoPresumidoImposto)
        {
          documentTaxAmount.Collumns[_fieldCodigoCreditoPresumidoImposto.Name].Value = valuesOfTaxAmount.Max(c => c.Collumns[_fieldCodigoCreditoPresumidoImposto.Name].Value.To<string>());
        }
        #endregion

        #region campos codigo beneficio RBC do imposto
        // The RBC benefit code is compared as text, like the other code columns, and the greatest
        // one is kept.
        if (_existeCampoCodigoBeneficioRbcImposto)
        {
          documentTaxAmount.Collumns[_fieldCodigoBeneficioRbcImposto.Name].Value =
            valuesOfTaxAmount.Max(c =>
              c.Collumns[_fieldCodigoBeneficioRbcImposto.Name].Value.To<string>());
        }
        #endregion

      }

      // Once the rows have been merged, the result holds one line's worth of values, or the whole
      // document's when pLineNum is -1.
      return documentTaxAmount;
    }
    #endregion
  }
  #endregion
}
