/*
 * Maps a NotaFiscal to the emitter (emit) and identification (ide) groups of the NF-e/NFC-e 4.00
 * model. GetEmit copies registrations and address, stripping, capping and trimming each string.
 * GetIde chooses the operation nature, either as manual text or as the description of the CFOP
 * with the largest net value, then sets model, series and number. It passes the chosen CFOP to
 * SetFinNfe and runs the referenced-document helpers, then works out emission and exit timestamps
 * through the shared time-zone formatter, where later assignments override earlier ones.
 * Destination, presence, final-consumer, contingency, government-purchase and copy e-mail fields
 * follow. SetRefSigilo depends on ide.finNFe and ide.NFref, so it must stay after SetFinNfe and
 * the two reference helpers.
 */
using Nampula.DI;
using Nampula.DI.B1.Administrations;
using Nampula.DI.B1.Employees;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TaxOne.DI.Entidades;
using TaxOne.Nfe.Sefaz;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
  public partial class InvoiceMapper400 : IInvoiceMapper
  {
    /// <summary>
    /// ItemElementName and Item are chosen by the same PessoaFisica test, so the tag name and the
    /// value always agree: a CPF capped at 11 characters or a CNPJ capped at 14.
    /// </summary>
    private NfeOobj400.TNFeInfNFeEmit GetEmit(NotaFiscal notafiscal)
    {
      NfeOobj400.TNFeInfNFeEmit tnfeInfNfeEmit = new NfeOobj400.TNFeInfNFeEmit();
      tnfeInfNfeEmit.ItemElementName = notafiscal.Emitente.PessoaFisica ? NfeOobj400.ItemChoiceType2.CPF : NfeOobj400.ItemChoiceType2.CNPJ;
      tnfeInfNfeEmit.Item = notafiscal.Emitente.PessoaFisica ? notafiscal.Emitente.FiscalIds.Cpf.NoSimbols().MaxLength(11) : notafiscal.Emitente.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
      tnfeInfNfeEmit.xNome = notafiscal.Emitente.RazaoSocial.MaxLength(60).SafeTrim();
      tnfeInfNfeEmit.xFant = notafiscal.Emitente.NomeFantasia.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
      // CRT converts the regime code to int before parsing it to the schema enum, so a code
      // outside the enum fails there and reports the company's TaxRegimeId field.
      tnfeInfNfeEmit.CRT = notafiscal.Emitente.FiscalIds.CodigoRegimeTributario.To<int>().ParseEnumItem<NfeOobj400.TNFeInfNFeEmitCRT>("CRT", notafiscal.TableName, SettingCompany.FieldsName.TaxRegimeId);
      if (notafiscal.Emitente.FiscalIds.TemSuframa())
        tnfeInfNfeEmit.ISUFEmit = notafiscal.Emitente.FiscalIds.Suframa.NoSimbols().NoSpaces().MaxLength(9);
      tnfeInfNfeEmit.IE = notafiscal.Emitente.FiscalIds.InscricaoEstadual.NoSimbols().MaxLength(14).ToUpper().NoAccents().NoSpaces();
      // The municipal registration and CNAE are sent only for a conjugated NF-e or when the state
      // option IsStateIsDf is set.
      if (notafiscal.Opcoes.IsNfeConjugada || notafiscal.Opcoes.IsStateIsDf)
      {
        tnfeInfNfeEmit.IM = notafiscal.Emitente.FiscalIds.InscricaoMunicipal.NoSimbols().NoAccents().MaxLength(15);
        tnfeInfNfeEmit.CNAE = notafiscal.Emitente.FiscalIds.Cnae.NoSimbols().NoAccents().MaxLength(7);
      }
      string inscricaoEstatualSt = notafiscal.Emitente.FiscalIds.InscricaoEstatualST;
      if (!string.IsNullOrEmpty(inscricaoEstatualSt))
        tnfeInfNfeEmit.IEST = inscricaoEstatualSt.NoSimbols().MaxLength(14).ToUpper().NoAccents().NoSpaces();
      tnfeInfNfeEmit.enderEmit = new NfeOobj400.TEnderEmi();
      tnfeInfNfeEmit.enderEmit.CEP = notafiscal.Emitente.Endereco.ZipCode.NoSimbols().MaxLength(8);
      tnfeInfNfeEmit.enderEmit.UF = notafiscal.Emitente.Endereco.State.ParseEnum<NfeOobj400.TUfEmi>("enderEmit.UF", notafiscal.TableName, CompanySource.FieldsName.State);
      tnfeInfNfeEmit.enderEmit.cPais = notafiscal.Emitente.Endereco.BacenCountry.ParseEnumItem<NfeOobj400.TEnderEmiCPais>("enderEmit.cPais", notafiscal.TableName, CompanySource.FieldsName.State);
      tnfeInfNfeEmit.enderEmit.cPaisSpecified = true;
      // The area code and the number are each cleaned and then joined, area code first. The length
      // cap applies to the combined string, so an overlong result loses digits from the end of the
      // number.
      tnfeInfNfeEmit.enderEmit.fone = (notafiscal.Emitente.DddTelefone.NoSpaces().NoSimbols() + notafiscal.Emitente.Telefone.NoSpaces().NoSimbols()).MaxLength(14).SafeTrim();
      tnfeInfNfeEmit.enderEmit.nro = notafiscal.Emitente.Endereco.StreetNo.MaxLength(60).SafeTrim();
      tnfeInfNfeEmit.enderEmit.xBairro = notafiscal.Emitente.Endereco.Block.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
      // The address complement is assigned only when it is non-empty after cleaning, which keeps
      // an empty xCpl tag out of the XML.
      string complemento = notafiscal.Emitente.Endereco.Building.NoAccents().MaxLength(60).SafeTrim();
      if (!string.IsNullOrEmpty(complemento))
        tnfeInfNfeEmit.enderEmit.xCpl = complemento;
      tnfeInfNfeEmit.enderEmit.xLgr = this.FormatarXLgrEmitente(notafiscal.Emitente.Endereco.Street);
      tnfeInfNfeEmit.enderEmit.cMun = notafiscal.Emitente.Endereco.IbgeCode.NoSimbols().MaxLength(7).SafeTrim();
      tnfeInfNfeEmit.enderEmit.xMun = notafiscal.Emitente.Endereco.CountyName.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
      tnfeInfNfeEmit.enderEmit.xPais = NfeOobj400.TEnderEmiXPais.Brasil;
      tnfeInfNfeEmit.enderEmit.xPaisSpecified = true;
      return tnfeInfNfeEmit;
    }

    /// <summary>
    /// Returns null or empty input unchanged. When the ManterCaracteresEspeciaisLogradouroXml
    /// setting is on, the street is only capped at 60 and trimmed; otherwise accents are removed
    /// first. A null _setting takes the accent-removal path.
    /// </summary>
    private string FormatarXLgr(string logradouro)
    {
      if (string.IsNullOrEmpty(logradouro))
        return logradouro;
      return this._setting != null && this._setting.ManterCaracteresEspeciaisLogradouroXml ? logradouro.MaxLength(60).SafeTrim() : logradouro.NoAccents().MaxLength(60).SafeTrim();
    }

    /// <summary>
    /// Same as FormatarXLgr, but when special characters are not kept it also strips symbols, so
    /// the emitter's street is cleaned more strictly than the one handled by FormatarXLgr.
    /// </summary>
    private string FormatarXLgrEmitente(string logradouro)
    {
      if (string.IsNullOrEmpty(logradouro))
        return logradouro;
      return this._setting != null && this._setting.ManterCaracteresEspeciaisLogradouroXml ? logradouro.MaxLength(60).SafeTrim() : logradouro.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
    }

    private NfeOobj400.TNFeInfNFeIde GetIde(NotaFiscal notaFiscal, Process process)
    {
      NfeOobj400.TNFeInfNFeIde ide = new NfeOobj400.TNFeInfNFeIde();
      // The UF code is the first two characters of the municipal IBGE code, so a CodigoIbge
      // shorter than two characters throws here.
      ide.cUF = notaFiscal.CodigoIbge.Substring(0, 2).ParseEnumItem<NfeOobj400.TCodUfIBGE>("cUF", notaFiscal.TableName, CompanySource.FieldsName.IbgeCode);
      NotaFiscalCFOP cfopPredominante = new NotaFiscalCFOP();
      // For reversals, chargebacks, adjustments, complements, manual natOp and similar options,
      // natOp is the note's own text. In that case cfopPredominante stays an empty NotaFiscalCFOP
      // when it is handed to SetFinNfe.
      if (notaFiscal.Opcoes.IsNfeEstornoAvulso || notaFiscal.Opcoes.IsChargeBack || (notaFiscal.Opcoes.IsNfeAjusteCiapOuDifal || notaFiscal.Opcoes.IsRessarcimentoIcmsSt && !notaFiscal.Opcoes.IsDescUtilizacaoNatOp) || (notaFiscal.Opcoes.IsDescUtilizacaoNatOp || notaFiscal.Opcoes.ConsiderarNatOperacaoManual || (notaFiscal.Opcoes.IsNfeComplemento || notaFiscal.Opcoes.IsTaxComplOrTransf)))
      {
        ide.natOp = notaFiscal.NatOp.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
      }
      else
      {
        // Lines are grouped by CFOP and ranked by the sum of product value minus discount. For
        // example, CFOP A with 100 − 10 = 90 beats CFOP B with 50. With no lines, the result is an
        // empty NotaFiscalCFOP, whose Descrip becomes natOp.
        cfopPredominante = notaFiscal.Linhas.GroupBy(l => new
        {
          Cfop = l.Cfop
        }).Select(lCfop => new
        {
          Cfop = lCfop.Key.Cfop,
          Total = lCfop.Sum(c => c.ValorProduto - c.ValorDesconto)
        }).OrderByDescending(i => i.Total).FirstOrDefault()?.Cfop ?? new NotaFiscalCFOP();
        ide.natOp = cfopPredominante.Descrip.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
      }
      ide.modSpecified = true;
      ide.mod = notaFiscal.Opcoes.IsNfce ? NfeOobj400.TMod.Item65 : NfeOobj400.TMod.Item55;
      ide.serie = notaFiscal.Serie.MaxLength(3);
      ide.nNF = notaFiscal.NumeroNf.ToString(CultureInfo.InvariantCulture).MaxLength(9);
      ide.cMunFG = notaFiscal.CodigoIbge;
      SetFinNfe(notaFiscal, cfopPredominante, ide);
      RemoverNFrefNaoReferenciadoNoXml(notaFiscal, ide);
      AplicarRegraDFeReferenciado(notaFiscal, ide);
      this.SetRefSigilo(notaFiscal, ide);
      // dhEmi is decided in steps. First it is formatted from the NFC-e or NF-e date according to
      // the model. An EPEC note pending conciliation then takes DhEmissaoEpec when that is
      // non-empty.
      DateTime dataDeEmissao = ide.mod == NfeOobj400.TMod.Item65 ? notaFiscal.DataEmissaoNfce : notaFiscal.DataEmissaoNfe;
      ide.dhEmi = InvoiceMapper400._formatarDeFusoHorario.ObterFormatoW3C(dataDeEmissao, notaFiscal.FusoHorarioPersonalizado, notaFiscal.FusoHorarioId, notaFiscal.FusoHorarioDeVerao, notaFiscal.DataHoraUsuarilLogado);
      if (notaFiscal.Opcoes.IsNfce && notaFiscal.Opcoes.NaoEnviarDataNfce)
        ide.dhEmi = (string) null;
      if (process.StatusEpecIdEnum == StatusEpecEnum.PendenteDeConciliacaoEPEC && !string.IsNullOrEmpty(notaFiscal.DhEmissaoEpec))
        ide.dhEmi = notaFiscal.DhEmissaoEpec;
      // For NFC-e with NaoEnviarDataNfce, this block gives the final value, even over an EPEC
      // date. The Sefaz and CloudFiori providers get the database server's current date, formatted
      // as W3C; any other provider gets no dhEmi.
      if (notaFiscal.Opcoes.IsNfce && notaFiscal.Opcoes.NaoEnviarDataNfce)
      {
        if (notaFiscal.ProvedorSefazIdEnum == ProvedorSefazEnum.Sefaz || notaFiscal.ProvedorSefazIdEnum == ProvedorSefazEnum.CloudFiori)
        {
          dataDeEmissao = DataBaseAdapter.GetServerDate();
          ide.dhEmi = InvoiceMapper400._formatarDeFusoHorario.ObterFormatoW3C(dataDeEmissao, notaFiscal.FusoHorarioPersonalizado, notaFiscal.FusoHorarioId, notaFiscal.FusoHorarioDeVerao, notaFiscal.DataHoraUsuarilLogado);
        }
        else
          ide.dhEmi = (string) null;
      }
      // dhSaiEnt is written only for model 55 with CreateDateOutTag. When an exit time was
      // informed, the manual date is formatted with only the time-zone id, with the custom-zone,
      // daylight-saving and logged-user flags forced to false.
      if (notaFiscal.Opcoes.CreateDateOutTag && notaFiscal.ModeloFiscal == "55")
      {
        if (!notaFiscal.Opcoes.NaoFoiInformadoHorarioSaida)
          ide.dhSaiEnt = InvoiceMapper400._formatarDeFusoHorario.ObterFormatoW3C(notaFiscal.DataManualSaida, false, notaFiscal.FusoHorarioId, false, false);
        else
          ide.dhSaiEnt = InvoiceMapper400._formatarDeFusoHorario.ObterFormatoW3C(notaFiscal.DataManualSaida, notaFiscal.FusoHorarioPersonalizado, notaFiscal.FusoHorarioId, notaFiscal.FusoHorarioDeVerao, notaFiscal.DataHoraUsuarilLogado);
      }
      // The delivery forecast is sent for NF-e only, and only when the delivery date is after year
      // 1900. This excludes DateTime.MinValue and other placeholder dates.
      if (notaFiscal.DataEntrega > DateTime.MinValue && notaFiscal.DataEntrega.Year > 1900 && !notaFiscal.Opcoes.IsNfce)
        ide.dPrevEntrega = notaFiscal.DataEntrega.ToString("yyyy-MM-dd");
      ide.tpNF = !(notaFiscal.TipoNf == TipoDocumentoFiscalEnum.Entrada) ? NfeOobj400.TNFeInfNFeIdeTpNF.Item1 : NfeOobj400.TNFeInfNFeIdeTpNF.Item0;
      ide.tpNFSpecified = true;
      // An explicit DestinoOperacao maps internal to Item1 and interstate to Item2; any other
      // non-empty value gives Item3. With no explicit value, a recipient state of "EX" gives
      // Item3, the same state as the emitter gives Item1, and otherwise Item2.
      if (notaFiscal.DestinoOperacao != (int)NotaFiscalDestinoOperacaoEnum.Vazio)
      {
        ide.idDestSpecified = true;
        if (notaFiscal.DestinoOperacao == (int)NotaFiscalDestinoOperacaoEnum.OperacaoInterna)
          ide.idDest = NfeOobj400.TNFeInfNFeIdeIdDest.Item1;
        else if (notaFiscal.DestinoOperacao == (int)NotaFiscalDestinoOperacaoEnum.OperacaoInterestadual)
          ide.idDest = NfeOobj400.TNFeInfNFeIdeIdDest.Item2;
        else
          ide.idDest = NfeOobj400.TNFeInfNFeIdeIdDest.Item3;
      }
      else
      {
        ide.idDestSpecified = true;
        if (notaFiscal.Destinatario.Endereco.State == "EX")
          ide.idDest = NfeOobj400.TNFeInfNFeIdeIdDest.Item3;
        else if (notaFiscal.Emitente.Endereco.State == notaFiscal.Destinatario.Endereco.State)
          ide.idDest = NfeOobj400.TNFeInfNFeIdeIdDest.Item1;
        else
          ide.idDest = NfeOobj400.TNFeInfNFeIdeIdDest.Item2;
      }
      // A final consumer who is not a contributor, in an in-person operation with an internal
      // CFOP, is forced to Item1, overriding either rule above.
      if (notaFiscal.Destinatario.FiscalIds.IsConsumidor() && notaFiscal.Destinatario.FiscalIds.IndicadorIeEnum == IndicadorIeEnum.NaoContribuiente && (notaFiscal.IsIndPresPresencial() && notaFiscal.IsCfopInterno()))
        ide.idDest = NfeOobj400.TNFeInfNFeIdeIdDest.Item1;
      ide.tpImp = notaFiscal.Opcoes.IsNfce ? NfeOobj400.TNFeInfNFeIdeTpImp.Item4 : NfeOobj400.TNFeInfNFeIdeTpImp.Item1;
      InvoiceMapper400.SetIndFinalIndPres(notaFiscal, ide);
      // The contingency time and justification are filled only in contingency mode, using the same
      // time-zone settings as dhEmi.
      if (notaFiscal.Opcoes.IsContingencia)
      {
        ide.dhCont = InvoiceMapper400._formatarDeFusoHorario.ObterFormatoW3C(notaFiscal.DataHoraContingencia, notaFiscal.FusoHorarioPersonalizado, notaFiscal.FusoHorarioId, notaFiscal.FusoHorarioDeVerao, notaFiscal.DataHoraUsuarilLogado);
        ide.xJust = notaFiscal.JustificativaContingencia;
      }
      InvoiceMapper400.PreencherGrupoDeCompraGovernamental(notaFiscal, ide);
      this.SetCarrierEmailCopiaIfExists(ide, notaFiscal);
      this.SetContactEmailCopiaIfExists(ide, notaFiscal);
      this.SetSalesEmailCopyIfExists(ide, notaFiscal);
      this.SetEmitenteEmailCopyIfExists(ide, notaFiscal);
      return ide;
    }

    /// <summary>
    /// Does nothing when no government entity type is set. pRedutor is the largest CBS government
    /// rate reduction across the lines: lines without CBS yield null, which Max skips, and if every
    /// line gives null, pRedutor stays null.
    /// </summary>
    private static void PreencherGrupoDeCompraGovernamental(
      NotaFiscal notaFiscal,
      NfeOobj400.TNFeInfNFeIde ide)
    {
      if (notaFiscal.TipoEnteGovernamental == TipoEnteGovernamentalEnum.Nenhum)
        return;
      NfeOobj400.TCompraGov tcompraGov = new NfeOobj400.TCompraGov()
      {
        tpEnteGov = notaFiscal.TipoEnteGovernamental.To<int>().ParseEnumItem<NfeOobj400.TEnteGov>(),
        pRedutor = notaFiscal.Linhas.Max<NotaFiscalLinha>((Func<NotaFiscalLinha, Decimal?>) (c => c.CBS?.ReducaoAliquotaGoverno))?.ParseToString(2)
      };
      tcompraGov.tpOperGov = InvoiceMapper400.ObterTipoDeOperacaoGovernamental(notaFiscal.TipoOperacaoGovernamental);
      tcompraGov.refDFeAnt = InvoiceMapper400.ObterChavesDoDFeAnterior(notaFiscal);
      ide.gCompraGov = tcompraGov;
    }

    /// <summary>
    /// Maps the three named operation types to Item2, Item3 and Item4. Any other value, including
    /// new enum members, falls to Item1.
    /// </summary>
    private static NfeOobj400.TOperCompraGov ObterTipoDeOperacaoGovernamental(
      TipoOperacaoGovernamentalEnum tipoOperacao)
    {
      switch (tipoOperacao)
      {
        case TipoOperacaoGovernamentalEnum.RecebimentoDoPagamentoComFornecimentoRealizado:
          return NfeOobj400.TOperCompraGov.Item2;
        case TipoOperacaoGovernamentalEnum.FornecimentoComPagamentoRealizado:
          return NfeOobj400.TOperCompraGov.Item3;
        case TipoOperacaoGovernamentalEnum.RecebimentoDoPagamentoComFornecimentoPosterior:
          return NfeOobj400.TOperCompraGov.Item4;
        default:
          return NfeOobj400.TOperCompraGov.Item1;
      }
    }

    /// <summary>
    /// Previous-document keys are returned only for the two operation types checked here. A null or
    /// empty list gives null rather than an empty array.
    /// </summary>
    private static string[] ObterChavesDoDFeAnterior(NotaFiscal notaFiscal)
    {
      if (notaFiscal.TipoOperacaoGovernamental != TipoOperacaoGovernamentalEnum.RecebimentoDoPagamentoComFornecimentoRealizado && notaFiscal.TipoOperacaoGovernamental != TipoOperacaoGovernamentalEnum.FornecimentoComPagamentoRealizado)
        return (string[]) null;
      List<string> chavesDfeAnteriorCompraGov = notaFiscal.ChavesDFeAnteriorCompraGov;
      return chavesDfeAnteriorCompraGov == null || !chavesDfeAnteriorCompraGov.Any<string>() ? (string[]) null : chavesDfeAnteriorCompraGov.ToArray();
    }

    /// <summary>
    /// Applies only when reference secrecy is on and finNFe is Item1. Each referenced key that is a
    /// string with model "55" is replaced by its masked form, and its element name is switched to
    /// refNFeSig.
    /// </summary>
    private void SetRefSigilo(NotaFiscal notaFiscal, NfeOobj400.TNFeInfNFeIde ide)
    {
      if (!notaFiscal.Opcoes.ReferenciaComSigilo || ide.finNFe != NfeOobj400.TFinNFe.Item1 || ide?.NFref == null)
        return;
      foreach (NfeOobj400.TNFeInfNFeIdeNFref tnfeInfNfeIdeNfref in ide?.NFref)
      {
        if (tnfeInfNfeIdeNfref.Item is string chaveNfe && this.ModeloNfe(chaveNfe))
        {
          tnfeInfNfeIdeNfref.Item = (object) this.ObterChaveComSigilo(chaveNfe);
          tnfeInfNfeIdeNfref.ItemElementName = NfeOobj400.ItemChoiceType1.refNFeSig;
        }
      }
    }

    /// <summary>
    /// Reads the two characters at offset 20 of the key and compares them with "55", the code the
    /// document uses for ide.mod on non-NFC-e notes.
    /// </summary>
    private bool ModeloNfe(string chaveNfe) => this.ObterItemDaChave(chaveNfe, 20, 2) == "55";

    /// <summary>
    /// Builds the masked key by replacing the eight characters read at offset 35 with eight zeros.
    /// Null or empty input yields string.Empty.
    /// </summary>
    private string ObterChaveComSigilo(string chaveNfe)
    {
      if (string.IsNullOrEmpty(chaveNfe))
        return string.Empty;
      return chaveNfe.Replace(this.ObterItemDaChave(chaveNfe, 35, 8), "00000000");
    }

    /// <summary>
    /// The third argument is used as a length, not an end index. Keys shorter than 44 characters,
    /// or null or empty, are returned whole instead of being cut.
    /// </summary>
    private string ObterItemDaChave(string chaveNfe, int inicio, int fim)
    {
      if (string.IsNullOrEmpty(chaveNfe) || chaveNfe.Length < 44)
        return chaveNfe;
      return !string.IsNullOrEmpty(chaveNfe) ? chaveNfe.Substring(inicio, fim).To<string>() : string.Empty;
    }

    /// <summary>
    /// Branches are checked in order. Complement, adjustment and tax complement/transfer notes all
    /// get indPres Item0, with indFinal Item1 only for a consumer recipient. Otherwise NFC-e or a
    /// consumer recipient gets Item1 for both fields, and anything else gets Item0 for both.
    /// </summary>
    private static void SetIndFinalIndPres(NotaFiscal notaFiscal, NfeOobj400.TNFeInfNFeIde ide)
    {
      if (notaFiscal.Opcoes.IsNfeComplemento)
      {
        ide.indPresSpecified = true;
        ide.indPres = NfeOobj400.TNFeInfNFeIdeIndPres.Item0;
        ide.indFinalSpecified = true;
        ide.indFinal = notaFiscal.Destinatario.FiscalIds.IsConsumidor() ? NfeOobj400.TNFeInfNFeIdeIndFinal.Item1 : NfeOobj400.TNFeInfNFeIdeIndFinal.Item0;
      }
      else if (notaFiscal.Opcoes.IsNfeAjuste)
      {
        ide.indFinalSpecified = true;
        ide.indFinal = notaFiscal.Destinatario.FiscalIds.IsConsumidor() ? NfeOobj400.TNFeInfNFeIdeIndFinal.Item1 : NfeOobj400.TNFeInfNFeIdeIndFinal.Item0;
        ide.indPresSpecified = true;
        ide.indPres = NfeOobj400.TNFeInfNFeIdeIndPres.Item0;
      }
      else if (notaFiscal.Opcoes.IsTaxComplOrTransf)
      {
        ide.indFinalSpecified = true;
        ide.indFinal = notaFiscal.Destinatario.FiscalIds.IsConsumidor() ? NfeOobj400.TNFeInfNFeIdeIndFinal.Item1 : NfeOobj400.TNFeInfNFeIdeIndFinal.Item0;
        ide.indPresSpecified = true;
        ide.indPres = NfeOobj400.TNFeInfNFeIdeIndPres.Item0;
      }
      else if (notaFiscal.Opcoes.IsNfce || notaFiscal.Destinatario.FiscalIds.IsConsumidor())
      {
        ide.indFinalSpecified = true;
        ide.indFinal = NfeOobj400.TNFeInfNFeIdeIndFinal.Item1;
        ide.indPresSpecified = true;
        ide.indPres = NfeOobj400.TNFeInfNFeIdeIndPres.Item1;
      }
      else
      {
        ide.indFinalSpecified = true;
        ide.indFinal = NfeOobj400.TNFeInfNFeIdeIndFinal.Item0;
        ide.indPresSpecified = true;
        ide.indPres = NfeOobj400.TNFeInfNFeIdeIndPres.Item0;
      }
      // A non-empty IndPres on the note overrides the indPres chosen above, parsed from the
      // U_TX_IndPres field.
      if (!string.IsNullOrEmpty(notaFiscal.IndPres))
      {
        ide.indPresSpecified = true;
        ide.indPres = notaFiscal.IndPres.ParseEnumItem<NfeOobj400.TNFeInfNFeIdeIndPres>("indPres", notaFiscal.TableName, "U_TX_IndPres");
      }
      // The intermediary indicator is considered only under the 2020.006 option, and only when the
      // final indPres is not Item0. This test therefore uses the value after the IndPres override.
      // An empty indicator or "-1" leaves indIntermed unspecified.
      if (notaFiscal.Opcoes.DeveConsiderarNt2020006 && ide.indPres != NfeOobj400.TNFeInfNFeIdeIndPres.Item0)
      {
        if (string.IsNullOrEmpty(notaFiscal.IndIntermediador) || notaFiscal.IndIntermediador == "-1")
        {
          ide.indIntermedSpecified = false;
          ide.indIntermed = NfeOobj400.TNFeInfNFeIdeIndIntermed.Item0;
        }
        else
        {
          ide.indIntermedSpecified = true;
          ide.indIntermed = notaFiscal.IndIntermediador.ParseEnumItem<NfeOobj400.TNFeInfNFeIdeIndIntermed>("indIntermed", notaFiscal.TableName, "U_TX_IndInter");
        }
      }
      else
      {
        ide.indIntermedSpecified = false;
        ide.indIntermed = NfeOobj400.TNFeInfNFeIdeIndIntermed.Item0;
      }
    }
  }
}
