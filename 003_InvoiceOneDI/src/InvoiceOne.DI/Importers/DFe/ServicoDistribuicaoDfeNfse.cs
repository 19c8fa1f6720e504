/*
 * Downloads NFS-e documents and events for one company from the national ADN distribution service,
 * paged by the last NSU saved in the company's ReceiptSetting, and sends a taker-rejection
 * manifest for a received NFS-e. DownloadDeEventosNfse checks the licence and builds a
 * certificate-signed request. It classifies empty or failed answers, and otherwise writes every
 * batch to disk, turns NFS-e batches into DocReceived records, applies event batches to existing
 * records, and then stores the highest NSU. The ReceiptSetting row is shared state: it is reloaded
 * with GetByKey and written by several helpers, and AtualizarTempoDeConsulta always runs last from
 * the finally block. RecusaNfse builds a signed pedRegEvento XML, sends it through
 * ServicoComunicacaoAdn and maps the answer onto the document's status and history.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Importers.DFe.NFSe;
using InvoiceOne.DI.Importers.DFe.NFSe.Modelo;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls.NFSe;
using InvoiceOne.DI.Importers.Xmls.NFSe.Nacional;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Sefaz;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using ProcessoDaNfe = TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.ProcessoDaNfe;

namespace InvoiceOne.DI.Importers.DFe
{
public class ServicoDistribuicaoDfeNfse
{
  private readonly ServicoDoCertificado _servicoDoCertificado = new ServicoDoCertificado();
  private readonly ServicoComunicacaoAdn _servicoDeComunicacao = new ServicoComunicacaoAdn();
  private readonly NfseImporterService _importServiceNfse = new NfseImporterService();
  private readonly XmlProcService _xmlService = new XmlProcService();
  private readonly CompanySourceService _companyService = new CompanySourceService();
  private readonly ServicoDeCancelamentoDfe _servicoDeCancelamentoDfe = new ServicoDeCancelamentoDfe();
  private readonly ReceivedHistStore _histStore = new ReceivedHistStore();
  private readonly Assinador _assinador = new Assinador();
  /// <summary>
  /// Instance state rather than per call: ObterXmlEnvioManifesto reloads it with the document's
  /// unzipped XML each time a manifest is built.
  /// </summary>
  private XmlDocument _xmlDoc = new XmlDocument();
  private static readonly ILog Log = LogFactory.GetLog<ServicoDistribuicaoDfeNfse>();
  public const string VERSAO_XSD_101 = "1.01";
  public const string VERSAO_XSD_100 = "1.00";
  /// <summary>
  /// RecusaNfse compares the first returned error against this same code as a literal; on a match
  /// it writes a history entry and leaves the document status as it was.
  /// </summary>
  public const string EVENTO_DUPLICADO = "E0866";

  /// <summary>
  /// Returns either Erro and Menssagem, or DocReceiveds holding the records created in this run.
  /// The settings and entity are loaded before the try, so exceptions from those loads reach the
  /// caller. Every later exception is turned into Erro = true. Because finally calls
  /// AtualizarTempoDeConsulta again, the early-return paths write the consult time twice. That
  /// second call passes false, so a DataDoUltimoDocAdnNfse already stamped earlier is kept and not
  /// changed.
  /// </summary>
  public RetornoDaConsultaDfe DownloadDeEventosNfse(ReceiptSetting receiptSetting)
  {
    // Only EntityId of the argument is used; the object is replaced by a fresh load, so later
    // helpers work on the stored row.
    receiptSetting = this.ObterConfiguracoes(receiptSetting.EntityId);
    RetornoDaConsultaDfe retornoDaConsultaDfe = new RetornoDaConsultaDfe();
    Entidade entidade = this.ObterEntidade(receiptSetting.EntityId);
    try
    {
      if (this.NaoEstaLicenciadoParaBaixarDaSefaz(receiptSetting, entidade, retornoDaConsultaDfe))
        return retornoDaConsultaDfe;
      // The request carries the company certificate and UltimoNsuAdn, so the service answers from
      // the last NSU already processed.
      RequisicaoDfe requisicaoDaDistribuicaoDfe = this.ObterRequisicaoDaDistribuicaoDfe(receiptSetting, entidade);
      RetornoDaRequsicaoDfe distNSU = this._servicoDeComunicacao.ConsultaDFe(requisicaoDaDistribuicaoDfe);
      if (distNSU == null)
      {
        retornoDaConsultaDfe.Erro = true;
        retornoDaConsultaDfe.Menssagem = string.Format("[{0}] - [{1}]\nParâmetros de retorno nulo!", new object[2]
        {
          (object) entidade.ID,
          (object) entidade.NomeFantasia
        });
        // The consult time is still stamped on a null answer, so the next scheduled run treats
        // this attempt as done.
        this.AtualizarTempoDeConsulta(receiptSetting);
        ServicoDistribuicaoDfeNfse.Log.Error((object) ("Falha no processo de download por NSU: " + retornoDaConsultaDfe.Menssagem));
        return retornoDaConsultaDfe;
      }
      // No batches came back: decide whether this is a normal "nothing new" answer or a real
      // failure before returning.
      if (distNSU.LoteDFe == null || !distNSU.LoteDFe.Any<LoteDFe>())
      {
        // && binds before ||, so this reads (no Erros and no erro) or status
        // NENHUM_DOCUMENTO_LOCALIZADO or any Erros code E2220. Example: Erros empty and erro null
        // gives true, so Erro stays false and, with a blank status, the message is "Nenhum
        // documento localizado."
        bool nenhumDocEncontrado = (distNSU.Erros == null || !distNSU.Erros.Any<Menssagem>()) && (distNSU.erro == null || !distNSU.erro.Any<ErroRet>()) || distNSU.StatusProcessamento == "NENHUM_DOCUMENTO_LOCALIZADO" || distNSU.Erros.Any<Menssagem>((Func<Menssagem, bool>) (c => c.Codigo == "E2220"));
        // True when Erros has entries; it selects the detailed error report below instead of a
        // plain log line.
        bool retorno = !this.SucessoSolicitacao(distNSU);
        // Joins the descriptions from both error lists, skipping blank ones, e.g. "a" and "b"
        // become "a | b"; with none, the processing status is used instead.
        List<string> descricoesDosErros = (distNSU.Erros ?? new List<Menssagem>()).Select<Menssagem, string>((Func<Menssagem, string>) (c => c.Descricao)).Concat<string>((distNSU.erro ?? new List<ErroRet>()).Select<ErroRet, string>((Func<ErroRet, string>) (c => c.Descricao))).Where<string>((Func<string, bool>) (c => !string.IsNullOrWhiteSpace(c))).ToList<string>();
        string mensagem = descricoesDosErros.Any<string>() ? string.Join(" | ", (IEnumerable<string>) descricoesDosErros) : distNSU.StatusProcessamento;
        if (string.IsNullOrWhiteSpace(mensagem))
          mensagem = nenhumDocEncontrado ? "Nenhum documento localizado." : "Retorno do ADN sem detalhes.";
        retornoDaConsultaDfe.Erro = !nenhumDocEncontrado;
        retornoDaConsultaDfe.Menssagem = string.Format("[{0}] - [{1}]\n{2}", new object[3]
        {
          (object) entidade.ID,
          (object) entidade.NomeFantasia,
          (object) mensagem
        });
        // Passing nenhumDocEncontrado also stamps DataDoUltimoDocAdnNfse when the service reported
        // nothing new.
        this.AtualizarTempoDeConsulta(receiptSetting, nenhumDocEncontrado);
        // When Erros has entries, ObterErroDoRetornoDaConsulta replaces the message built above
        // with its code and description list.
        if (nenhumDocEncontrado)
          ServicoDistribuicaoDfeNfse.Log.Info((object) ("Retorno do processo de download por NSU: " + retornoDaConsultaDfe.Menssagem));
        else if (retorno)
          this.ObterErroDoRetornoDaConsulta(receiptSetting, retornoDaConsultaDfe, entidade, distNSU);
        else
          ServicoDistribuicaoDfeNfse.Log.Error((object) ("Falha no processo de download por NSU: " + distNSU.StatusProcessamento + " " + retornoDaConsultaDfe.Menssagem));
        return retornoDaConsultaDfe;
      }
      // Batches came with errors: nothing is saved and the NSU is not advanced, so the same range
      // is requested again next time.
      if (!this.SucessoSolicitacao(distNSU))
      {
        this.ObterErroDoRetornoDaConsulta(receiptSetting, retornoDaConsultaDfe, entidade, distNSU);
        return retornoDaConsultaDfe;
      }
      // The order matters. Disk first, then records, then the NSU. If saving or adding an NFS-e
      // throws, SalvarUltimoNsu is skipped and the batch is downloaded again.
      this.SalvarXmlNoDisco(receiptSetting, distNSU, entidade);
      List<DocReceived> docsRecebidos = this.AddPorSchema(receiptSetting, distNSU, entidade);
      // AddProcNFSe returns empty placeholder objects for skipped notes; filtering on KeyNfe keeps
      // only records that were really created.
      retornoDaConsultaDfe.DocReceiveds = docsRecebidos.Where<DocReceived>((Func<DocReceived, bool>) (c => !string.IsNullOrEmpty(c.KeyNfe))).ToList<DocReceived>();
      this.SalvarUltimoNsu(receiptSetting, distNSU);
    }
    catch (Exception ex)
    {
      ServicoDistribuicaoDfeNfse.Log.Error((object) ("Erro ao realizar download NSU.\n " + ex.Message), ex);
      retornoDaConsultaDfe.Erro = true;
      retornoDaConsultaDfe.Menssagem = string.Format("[{0}] - [{1}]\n{2}", new object[3]
      {
        (object) entidade.ID,
        (object) entidade.NomeFantasia,
        (object) ex.Message
      });
    }
    finally
    {
      this.AtualizarTempoDeConsulta(receiptSetting);
    }
    return retornoDaConsultaDfe;
  }

  /// <summary>
  /// Returns true when the download must stop. Any validation text is logged even when the licence
  /// check passes.
  /// </summary>
  private bool NaoEstaLicenciadoParaBaixarDaSefaz(
    ReceiptSetting receiptSetting,
    Entidade entidade,
    RetornoDaConsultaDfe retornoDaConsulta)
  {
    string validationErroMessages;
    bool flag = receiptSetting.VerificarLicenciamentoDfe(out validationErroMessages);
    if (!string.IsNullOrEmpty(validationErroMessages))
      ServicoDistribuicaoDfeNfse.Log.Error((object) ("Licenciamento do TaxPlus - DF-e: " + validationErroMessages));
    if (flag)
      return false;
    retornoDaConsulta.Erro = true;
    retornoDaConsulta.Menssagem = string.Format("[{0}] - [{1}]\n{2}", new object[3]
    {
      (object) entidade.ID,
      (object) entidade.NomeFantasia,
      (object) validationErroMessages
    });
    return true;
  }

  /// <summary>
  /// Entries are concatenated with no separator between them. For example, codes E1 "x" and E2 "y"
  /// give "E1 - xE2 - y". This method also stamps the consult time and logs the failure.
  /// </summary>
  private void ObterErroDoRetornoDaConsulta(
    ReceiptSetting receiptSetting,
    RetornoDaConsultaDfe retornoDaConsulta,
    Entidade entidade,
    RetornoDaRequsicaoDfe retornoDaRequisicao)
  {
    string erros = string.Empty;
    foreach (Menssagem erro in retornoDaRequisicao.Erros)
      erros = erros + erro.Codigo + " - " + erro.Descricao;
    retornoDaConsulta.Erro = true;
    retornoDaConsulta.Menssagem = string.Format("[{0}] - [{1}]\n {2}", new object[3]
    {
      (object) entidade.ID,
      (object) entidade.NomeFantasia,
      (object) erros
    });
    this.AtualizarTempoDeConsulta(receiptSetting);
    ServicoDistribuicaoDfeNfse.Log.Error((object) ("Falha no processo de download por NSU: " + retornoDaConsulta.Menssagem));
  }

  /// <summary>
  /// NFS-e batches are processed before event batches, so an event that arrives in the same answer
  /// as its note finds the record just created. A failing NFS-e is logged and rethrown, which
  /// aborts the run. A failing event is only logged and skipped. Batches whose TipoDocumento is
  /// neither NFSE nor EVENTO are ignored.
  /// </summary>
  private List<DocReceived> AddPorSchema(
    ReceiptSetting receiptSetting,
    RetornoDaRequsicaoDfe retornoDaRequisicao,
    Entidade entidade)
  {
    List<DocReceived> docReceivedList = new List<DocReceived>();
    List<LoteDFe> lotesNfse = retornoDaRequisicao.LoteDFe.Where<LoteDFe>((Func<LoteDFe, bool>) (c => c.TipoDocumento.Equals("NFSE"))).ToList<LoteDFe>();
    List<LoteDFe> lotesEvento = retornoDaRequisicao.LoteDFe.Where<LoteDFe>((Func<LoteDFe, bool>) (c => c.TipoDocumento.Equals("EVENTO"))).ToList<LoteDFe>();
    foreach (LoteDFe lote in lotesNfse)
    {
      try
      {
        DocReceived docReceived = this.AddProcNFSe(receiptSetting, lote, entidade, retornoDaRequisicao.TipoAmbiente);
        docReceivedList.Add(docReceived);
      }
      catch (Exception ex)
      {
        ServicoDistribuicaoDfeNfse.Log.Error((object) string.Format("Erro ao adicionar NFS-e por schema. NSU: {0}.\n{1}", (object) lote.NSU, (object) ex.Message), ex);
        throw;
      }
    }
    foreach (LoteDFe nfe in lotesEvento)
    {
      try
      {
        this.AddEventosNFSe(nfe, entidade, receiptSetting);
      }
      catch (Exception ex)
      {
        ServicoDistribuicaoDfeNfse.Log.Error((object) string.Format("Erro ao adicionar evento NFS-e por schema. NSU: {0}.\n{1}", (object) nfe.NSU, (object) ex.Message), ex);
      }
    }
    return docReceivedList;
  }

  /// <summary>
  /// Events are matched to a record by key and company, not by environment. When no record exists,
  /// the empty object comes back unchanged and nothing is written.
  /// </summary>
  private DocReceived AddEventosNFSe(LoteDFe nfe, Entidade entidade, ReceiptSetting receiptSetting)
  {
    string xml = ServicoDistribuicaoDfeNfse.ObterXmlDoLote(nfe).Replace("|", "");
    IXmlNfse xmlNfse = this._xmlService.GetXmlNfse(xml, ((int) MunicipioDfeEnum.EventoNacional).To<int>());
    ServicoDistribuicaoDfeNfse.Log.Info((object) string.Format("Entidade: {0}. NSU: {1}. Chave: {2}", (object) entidade.ID, (object) nfe.NSU.ToString().PadLeft(15, '0'), (object) xmlNfse?.ChaveNfse));
    DocReceived docReceived = this.ObterDocumentoPorChave(xmlNfse.ChaveNfse, entidade.ID);
    if (string.IsNullOrEmpty(docReceived.KeyNfe))
      return docReceived;
    // TipoDoEvento is read only when the parsed object is an EventoNacional; otherwise tipo is
    // null and the default branch below only writes history.
    string tipo = (xmlNfse as EventoNacional)?.TipoDoEvento;
    this.AtualizarPorEvento(docReceived, nfe.NSU, receiptSetting, tipo);
    return docReceived;
  }

  private void AtualizarPorEvento(
    DocReceived docReceived,
    int cdNsu,
    ReceiptSetting receiptSetting,
    string tipo)
  {
    // A cancelled document ignores every later event, so a confirmation arriving after a
    // cancellation cannot overwrite the Canceled status.
    if (docReceived.StatusEnum == DocReceivedStatusEnum.Canceled)
      return;
    // NSU is stored as 15 digits with leading zeros, e.g. 42 becomes "000000000000042".
    string nsuComZeros = cdNsu.ToString().PadLeft(15, '0');
    switch (tipo)
    {
      case "Cancelamento de NFS-e":
      case "Cancelamento de NFS-e por Substituição":
      case "Cancelamento de NFS-e Deferido por Análise Fiscal":
      case "Cancelamento de NFS-e por Ofício":
        this.AtualizarStatusPorManifesto(docReceived, receiptSetting, DocReceivedStatusEnum.Canceled, tipo, nsuComZeros, true);
        break;
      case "Manifestação de NFS-e - Confirmação do Tomador":
        this.AtualizarStatusPorManifesto(docReceived, receiptSetting, DocReceivedStatusEnum.LinkedManifestConfirmacaoTomador, tipo, nsuComZeros);
        break;
      case "Manifestação de NFS-e - Rejeição do Tomador":
        this.AtualizarStatusPorManifesto(docReceived, receiptSetting, DocReceivedStatusEnum.LinkedManifestRejeicaoTomador, tipo, nsuComZeros);
        break;
      // Unrecognised event descriptions leave the status untouched and only add a history entry
      // under the current status.
      default:
        this.AddHistoricoEvento(docReceived, tipo, DocReceivedEventEnum.DowloadNsu, nsuComZeros, string.Empty, string.Empty);
        break;
    }
  }

  /// <summary>
  /// Writes the history entry and the new status through UpdateStatus. For cancellations it first
  /// sets SefazId to "101", and it cancels the note in SAP only when the settings flag
  /// DeveCanelarNfeNoSapViaEventoSefaz is on.
  /// </summary>
  private void AtualizarStatusPorManifesto(
    DocReceived docReceived,
    ReceiptSetting receiptSetting,
    DocReceivedStatusEnum statusManifesto,
    string tipo,
    string nsu,
    bool ehCancelamento = false)
  {
    if (ehCancelamento)
      docReceived.SefazId = 101.ToString();
    this.UpdateStatus(docReceived, statusManifesto, tipo, nsu, DocReceivedEventEnum.DowloadNsu, string.Empty, string.Empty);
    if (!ehCancelamento || !receiptSetting.DeveCanelarNfeNoSapViaEventoSefaz)
      return;
    this._servicoDeCancelamentoDfe.CancelarNfeNoSap(docReceived, false);
  }

  /// <summary>
  /// Returns an empty object, which the caller drops, in three cases: the company is not the taker,
  /// a record with the same key and ADN environment exists, or the importer already knows the key
  /// for this company. The importer receives the decoded XML with "|" kept, while parsing and the
  /// history entry use the stripped copy.
  /// </summary>
  private DocReceived AddProcNFSe(
    ReceiptSetting receiptSetting,
    LoteDFe nfe,
    Entidade entidade,
    string tipoAmbiente)
  {
    string xmlDoLote = ServicoDistribuicaoDfeNfse.ObterXmlDoLote(nfe);
    string xml = xmlDoLote.Replace("|", "");
    IXmlNfse xmlNfse = this._xmlService.GetXmlNfse(xml, ((int) MunicipioDfeEnum.NotaNacional).To<int>());
    ServicoDistribuicaoDfeNfse.Log.Info((object) string.Format("Entidade: {0}. NSU: {1}. Chave: {2}", (object) entidade.ID, (object) nfe.NSU.ToString().PadLeft(15, '0'), (object) xmlNfse?.ChaveNfse));
    if (!this.EntidadeTomadora(entidade, xmlNfse))
      return DBInvOne.CreateObject<DocReceived>();
    DocReceived docReceived = this.ObterDocumentoPorChave(xmlNfse, receiptSetting.AmbienteAdnNfse.To<short>());
    if (!string.IsNullOrEmpty(docReceived.KeyNfe))
      return DBInvOne.CreateObject<DocReceived>();
    if (this._importServiceNfse.Exists(xmlNfse.ChaveNfse, entidade.ID))
      return DBInvOne.CreateObject<DocReceived>();
    InvoiceOne.DI.Companies.CompanySource byKey = this._companyService.GetByKey(entidade.ID);
    docReceived = this._importServiceNfse.AddDfe(xmlNfse, byKey, xmlDoLote, xmlNfse.CodigoIbgePrestador.To<int>(), InOrOutEnum.Entrada);
    string cdNsu = nfe.NSU.ToString().PadLeft(15, '0');
    this.AddHistoricoEvento(docReceived, "O documento xml recebido com sucesso.", DocReceivedEventEnum.DowloadNsu, cdNsu, string.Empty, xml);
    ServicoDistribuicaoDfeNfse.Log.InfoFormat("O arquivo com a chave [{0}] foi adicionado aos documentos recebidos", new object[1]
    {
      (object) docReceived.KeyNfe
    });
    // Reloads the record AddDfe stored so that the fields below are written on top of the
    // persisted row by Update.
    docReceived.GetByKey();
    docReceived.ImportSource = ImportSourceEnum.ADN;
    docReceived.CodigoNsu = cdNsu;
    // Only the exact text "HOMOLOGACAO" from the service's TipoAmbiente selects homologation; any
    // other value, including null, is treated as production.
    docReceived.EnvironmentEnum = !(tipoAmbiente == "HOMOLOGACAO") ? ProcessEnviromentEnum.Production : ProcessEnviromentEnum.Homologation;
    docReceived.SefazId = ((short) 100).To<string>();
    docReceived.IncludeDocument = receiptSetting.DocNfseInputEnabled;
    docReceived.StatusEnum = DocReceivedStatusEnum.DocFoundSefaz;
    docReceived.Update();
    return docReceived;
  }

  /// <summary>
  /// A 14-character taker document is compared with the company CNPJ, ignoring case. Any other
  /// length is compared with the company CPF digits. A missing taker document means the note is not
  /// for this company.
  /// </summary>
  private bool EntidadeTomadora(Entidade entidade, IXmlNfse nfeProc)
  {
    string cpfCnpjTomador = nfeProc.CpfCnpjTomador?.NoSimbols();
    if (cpfCnpjTomador == null)
      return false;
    string cnpjDaEntidade = entidade.CNPJ.NoSimbols();
    string cpfDaEntidade = entidade.CPF.SomenteNumeros();
    return cpfCnpjTomador.Length == 14 ? cpfCnpjTomador.Equals(cnpjDaEntidade, StringComparison.OrdinalIgnoreCase) : cpfCnpjTomador.Equals(cpfDaEntidade);
  }

  /// <summary>
  /// Looks up by key and environment. It gives a fresh empty object when nothing matches, and the
  /// first row when several do.
  /// </summary>
  private DocReceived ObterDocumentoPorChave(IXmlNfse xml, short ambiente)
  {
    DocReceived objeto = DBInvOne.CreateObject<DocReceived>();
    DocReceived instanceObject = DBInvOne.CreateObject<DocReceived>();
    List<DocReceived> docReceivedList = instanceObject.FillCollection<DocReceived>(new TableQuery((TableAdapter) instanceObject, false)
    {
      Where = {
        new QueryParam(instanceObject.Collumns[DocReceived.FieldsName.KeyNfe], (object) xml.ChaveNfse),
        new QueryParam(instanceObject.Collumns[DocReceived.FieldsName.EnvironmentId], (object) ambiente)
      }
    });
    if (!docReceivedList.Any<DocReceived>())
      return objeto;
    objeto = docReceivedList.First<DocReceived>();
    return objeto;
  }

  /// <summary>
  /// Same lookup shape as the overload above, but filtered by company instead of environment.
  /// </summary>
  private DocReceived ObterDocumentoPorChave(string chaveNfe, int entidadeId)
  {
    DocReceived objeto = DBInvOne.CreateObject<DocReceived>();
    DocReceived instanceObject = DBInvOne.CreateObject<DocReceived>();
    List<DocReceived> docReceivedList = instanceObject.FillCollection<DocReceived>(new TableQuery((TableAdapter) instanceObject, false)
    {
      Where = {
        new QueryParam(instanceObject.Collumns[DocReceived.FieldsName.KeyNfe], (object) chaveNfe),
        new QueryParam(instanceObject.Collumns[DocReceived.FieldsName.CompanyId], (object) entidadeId)
      }
    });
    if (!docReceivedList.Any<DocReceived>())
      return objeto;
    objeto = docReceivedList.First<DocReceived>();
    return objeto;
  }

  /// <summary>
  /// Success means only that the Erros list is empty; the lower-case erro list is not consulted
  /// here.
  /// </summary>
  private bool SucessoSolicitacao(RetornoDaRequsicaoDfe retornoDaRequisicao)
  {
    return !retornoDaRequisicao.Erros.Any<Menssagem>();
  }

  /// <summary>
  /// Reloads the setting and saves the highest NSU among the batches, e.g. NSUs 41, 42 and 45 store
  /// "45". Nothing is written when the value is unchanged or pads to all zeros, so
  /// UltimaConsultaAdnPorNsu is then set only in memory.
  /// </summary>
  private void SalvarUltimoNsu(ReceiptSetting receiptSetting, RetornoDaRequsicaoDfe retornoDaRequisicao)
  {
    receiptSetting.GetByKey();
    receiptSetting.SetAutoLog(false);
    string ultimoNsu = retornoDaRequisicao.LoteDFe.Max<LoteDFe>((Func<LoteDFe, int>) (c => c.NSU)).To<string>();
    receiptSetting.UltimaConsultaAdnPorNsu = DateTime.Now;
    if (receiptSetting.UltimoNsuAdn.Equals(ultimoNsu) || ultimoNsu.PadLeft(15, '0').Equals("000000000000000"))
      return;
    receiptSetting.UltimoNsuAdn = ultimoNsu;
    receiptSetting.Update();
  }

  /// <summary>
  /// Any disk failure is logged and rethrown as a new Exception carrying the same message, which
  /// stops the download before any record is created.
  /// </summary>
  private void SalvarXmlNoDisco(
    ReceiptSetting receiptSetting,
    RetornoDaRequsicaoDfe retornoDaRequisicao,
    Entidade entidade)
  {
    try
    {
      string path = receiptSetting.CaminhoXmlNsu;
      List<LoteDFe> lotesNfse = retornoDaRequisicao.LoteDFe.Where<LoteDFe>((Func<LoteDFe, bool>) (c => c.TipoDocumento.Equals("NFSE"))).ToList<LoteDFe>();
      List<LoteDFe> lotesEvento = retornoDaRequisicao.LoteDFe.Where<LoteDFe>((Func<LoteDFe, bool>) (c => c.TipoDocumento.Equals("EVENTO"))).ToList<LoteDFe>();
      this.Salvar(lotesEvento, entidade, path, "EVENTO");
      this.Salvar(lotesNfse, entidade, path, "NFSE");
    }
    catch (Exception ex)
    {
      string message = "Erro ao adicionar por schema.\n" + ex.Message;
      ServicoDistribuicaoDfeNfse.Log.Error((object) message, ex);
      throw new Exception(message);
    }
  }

  /// <summary>
  /// Files go to
  /// &lt;CaminhoXmlNsu&gt;/ENTIDADE_&lt;id&gt;/&lt;tipo&gt;/&lt;tipo&gt;&lt;ChaveAcesso&gt;.xml,
  /// and the folder is created on demand. A later download of the same key overwrites the file. The
  /// XML is written decoded, with "|" characters kept.
  /// </summary>
  private void Salvar(
    List<LoteDFe> arquivosEventos,
    Entidade entidade,
    string diretorio,
    string tipo)
  {
    string path2 = Path.Combine(Path.Combine(diretorio, string.Format("ENTIDADE_{0}", (object) entidade.ID)), tipo);
    if (!Directory.Exists(path2))
      Directory.CreateDirectory(path2);
    foreach (LoteDFe lote in arquivosEventos)
      File.WriteAllText(Path.Combine(path2, tipo + lote.ChaveAcesso + ".xml"), ServicoDistribuicaoDfeNfse.ObterXmlDoLote(lote));
  }

  /// <summary>
  /// Every consumer of a batch's XML goes through here: disk saving, NFS-e parsing and event
  /// parsing all get the same decoded text.
  /// </summary>
  private static string ObterXmlDoLote(LoteDFe lote)
  {
    return lote.ArquivoXml.Desencriptar().ConvertNullCharacterToEmpty();
  }

  /// <summary>
  /// Reloads the row before writing so values saved by other helpers in the same run are not lost.
  /// Failures are only logged, so the call from finally never throws.
  /// </summary>
  private void AtualizarTempoDeConsulta(ReceiptSetting receiptSetting, bool nehumDocEncontrado = false)
  {
    try
    {
      DateTime now = DateTime.Now;
      receiptSetting.GetByKey();
      receiptSetting.SetAutoLog(false);
      receiptSetting.UltimaConsultaNfsePorNsu = now;
      if (nehumDocEncontrado)
        receiptSetting.DataDoUltimoDocAdnNfse = now;
      receiptSetting.Update();
    }
    catch (Exception ex)
    {
      ServicoDistribuicaoDfeNfse.Log.Error((object) ("Erro ao realizar atualização do tempo de consulta.\n " + ex.Message), ex);
    }
  }

  /// <summary>
  /// CnpjConsulta is sent with symbols removed; the environment code comes from AmbienteAdnNfse
  /// converted to short.
  /// </summary>
  private RequisicaoDfe ObterRequisicaoDaDistribuicaoDfe(
    ReceiptSetting receiptSetting,
    Entidade entidade)
  {
    return new RequisicaoDfe(this._servicoDoCertificado.CarregarCertificadoMais(entidade.ID))
    {
      ultNSU = receiptSetting.UltimoNsuAdn,
      tpAmb = receiptSetting.AmbienteAdnNfse.To<short>(),
      versaoSchema = "PL_009",
      CnpjConsulta = entidade.CNPJ.NoSimbols()
    };
  }

  public Entidade ObterEntidade(int entidadeId)
  {
    return DBTaxOne.GetByKey<Entidade>((object) entidadeId, "Entidade");
  }

  private ReceiptSetting ObterConfiguracoes(int companyId)
  {
    return DBInvOne.GetByKey<ReceiptSetting>((object) companyId, null);
  }

  /// <summary>
  /// The history entry records the document's current status, not a new one.
  /// </summary>
  private void AddHistoricoEvento(
    DocReceived docReceved,
    string messageHist,
    DocReceivedEventEnum eventEnum,
    string cdNsu,
    string xmlEnvio,
    string xmlRetorno)
  {
    this._histStore.AddHistoricEventBy(docReceved.Id, messageHist, docReceved.StatusEnum, eventEnum, cdNsu, xmlEnvio, xmlRetorno, "", "");
  }

  /// <summary>
  /// The history row is written before and outside the transaction, so it stays even if the status
  /// update then fails. Only the status change is committed inside the "default" transaction.
  /// </summary>
  private void UpdateStatus(
    DocReceived docReceved,
    DocReceivedStatusEnum receivedStatusEnum,
    string messageHist,
    string cdNsu,
    DocReceivedEventEnum eventEnum,
    string xmlEnv,
    string xmlRet,
    bool deveAtualizarEvento = true)
  {
    if (deveAtualizarEvento)
      this._histStore.AddHistoricEventBy(docReceved.Id, messageHist, receivedStatusEnum, eventEnum, cdNsu, xmlEnv, xmlRet, "", "");
    using (TransManager trans = TransManager.GetTrans("default", true))
    {
      docReceved.StatusEnum = receivedStatusEnum;
      docReceved.Update();
      trans.Complete();
    }
  }

  /// <summary>
  /// A non-empty error list is judged by its first entry only. E0866 adds history and keeps the
  /// status, while any other code marks the document as a rejected manifest. With no errors, a
  /// returned event XML marks it as linked and stores the decoded event as the return XML. Without
  /// one, it is marked as rejected.
  /// </summary>
  public void RecusaNfse(
    Entidade entidade,
    DocReceived doc,
    ParametrosDaRejeicaoNfse parametros)
  {
    ServicoDistribuicaoDfeNfse.Log.InfoFormat("Inicio do processo de Rejeição do Tomador.", Array.Empty<object>());
    TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.EventoManifestoDestinatario mdsNfsReceipt = (TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.EventoManifestoDestinatario) null;
    try
    {
      X509Certificate2 certificate = this._servicoDoCertificado.CarregarCertificadoMais(entidade.ID);
      ServicoDistribuicaoDfeNfse.Log.InfoFormat("Rejeição do Tomador para empresa : [{0}] - [{1}].", new object[2]
      {
        (object) entidade.ID,
        (object) entidade.NomeFantasia
      });
      mdsNfsReceipt = this.ObterRequisicaoManifesto(doc, entidade, parametros, certificate, "203216");
      TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RequisicaoDoManifesto requisicaoDoManifesto = new TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.RequisicaoDoManifesto(mdsNfsReceipt, certificate);
      ServicoDistribuicaoDfeNfse.Log.InfoFormat("Processando o pedido de manifesto de recusa da NFSe.", Array.Empty<object>());
      RetornoDoEnvio mdsProcResp = this._servicoDeComunicacao.ManifestoRecusaNfse(requisicaoDoManifesto);
      if (!mdsProcResp.erro.IsEmpty<ErroRet>())
      {
        ErroRet erroRet = mdsProcResp.erro.First<ErroRet>();
        if (erroRet.Codigo == "E0866")
        {
          this.AddHistoricoEvento(doc, erroRet.Codigo + ": " + erroRet.Descricao, DocReceivedEventEnum.RejeicaoTomador, string.Empty, ((ProcessoDaNfe) mdsNfsReceipt).XmlDeEnvio, string.Empty);
        }
        else
        {
          this.UpdateStatus(doc, DocReceivedStatusEnum.RejectManifestRejeicaoTomador, erroRet.Descricao, string.Empty, DocReceivedEventEnum.RejeicaoTomador, ((ProcessoDaNfe) mdsNfsReceipt).XmlDeEnvio, string.Empty);
        }
      }
      else
      {
        if (!string.IsNullOrEmpty(mdsProcResp.eventoXmlGZipB64))
        {
          this.UpdateStatus(doc, DocReceivedStatusEnum.LinkedManifestRejeicaoTomador, "Manifesto vinculado a NFS-e", string.Empty, DocReceivedEventEnum.RejeicaoTomador, ((ProcessoDaNfe) mdsNfsReceipt).XmlDeEnvio, mdsProcResp.eventoXmlGZipB64.Desencriptar().ConvertNullCharacterToEmpty());
        }
        else
        {
          this.UpdateStatus(doc, DocReceivedStatusEnum.RejectManifestRejeicaoTomador, "Erro na tentativa de emissão do manifesto", string.Empty, DocReceivedEventEnum.RejeicaoTomador, ((ProcessoDaNfe) mdsNfsReceipt).XmlDeEnvio, string.Empty);
        }
      }
    }
    catch (Exception ex)
    {
      // Exceptions are absorbed here. When the manifest was never built, for instance because an
      // unknown reason threw below, the status is still set with an empty sent XML.
      ServicoDistribuicaoDfeNfse.Log.Error((object) ("Erro no processo de rejeição do tomador.\n" + ex.Message), ex);
      if (doc != null)
        this.UpdateStatus(doc, DocReceivedStatusEnum.RejectManifestRejeicaoTomador, ex.Message, string.Empty, DocReceivedEventEnum.RejeicaoTomador, ((ProcessoDaNfe) mdsNfsReceipt)?.XmlDeEnvio ?? string.Empty, string.Empty);
    }
  }

  /// <summary>
  /// IdLote reuses the document's own Id, and the environment comes from the stored document, not
  /// from the ADN settings.
  /// </summary>
  private TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.EventoManifestoDestinatario ObterRequisicaoManifesto(DocReceived doc, Entidade entidade, ParametrosDaRejeicaoNfse parametros, X509Certificate2 certificado, string tipoDoProcesso)
  {
    return new TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz.EventoManifestoDestinatario()
    {
      IdLote = doc.Id.To<ulong>(),
      versao = "4.00",
      cUF = (short) 91,
      tpAmb = doc.EnvironmentId.To<short>(),
      versaoSchema = "PL_009",
      CNPJ = entidade.CNPJ,
      CPF = entidade.CPF,
      ChaveDeAcesso = doc.KeyNfe,
      TipoDoProcesso = tipoDoProcesso,
      XmlDeEnvio = this.ObterXmlEnvioManifesto(doc, parametros, certificado)
    };
  }

  /// <summary>
  /// The event Id is "PRE" followed by the key and "203206". Homologation is chosen when
  /// EnvironmentId is 2.
  /// </summary>
  private string ObterXmlEnvioManifesto(
    DocReceived doc,
    ParametrosDaRejeicaoNfse parametros,
    X509Certificate2 certificado)
  {
    string idEvento = "PRE" + doc.KeyNfe + "203206";
    bool ehHomologacao = doc.EnvironmentId == 2;
    this._xmlDoc.LoadXml(doc.XmlFile.UnZipStr());
    string xmlDoPedido = new TCPedRegEvt()
    {
      versao = "1.00",
      infPedReg = this.ObterInfPedReg(doc, idEvento, ehHomologacao, parametros)
    }.GetXmlByObject<TCPedRegEvt>();
    // The namespace is added by plain text replacement of the opening infPedReg tag, so it only
    // takes effect when the serializer writes that tag exactly as <infPedReg Id="...">.
    string oldValue = "<infPedReg Id=\"" + idEvento + "\">";
    string newValue = "<infPedReg xmlns=\"http://www.sped.fazenda.gov.br/nfse\" Id=\"" + idEvento + "\">";
    string xmlComNamespace = xmlDoPedido.Replace(oldValue, newValue);
    string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + xmlComNamespace;
    // Signs the infPedReg element inside pedRegEvento. Without a certificate, the unsigned XML is
    // returned.
    if (certificado != null)
      xml = this._assinador.Assinar(certificado, xml, "pedRegEvento", "infPedReg");
    return xml;
  }

  /// <summary>
  /// The event time is local time with a fixed "-03:00" suffix, not an offset computed from the
  /// machine's zone. The author CNPJ is read from the company loaded by doc.CompanyId.
  /// </summary>
  private TCInfPedReg ObterInfPedReg(
    DocReceived doc,
    string idEvento,
    bool ehHomologacao,
    ParametrosDaRejeicaoNfse parametros)
  {
    return new TCInfPedReg()
    {
      Id = idEvento,
      tpAmb = ehHomologacao ? TSTipoAmbiente.Item2 : TSTipoAmbiente.Item1,
      verAplic = "TaxPlus NFSe",
      dhEvento = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss-03:00"),
      ItemElementName = ItemChoiceType9.CNPJAutor,
      Item = DBTaxOne.GetByKey<Entidade>((object) doc.CompanyId, "Entidade").CNPJ.NoSimbols(),
      chNFSe = doc.KeyNfe,
      Item1 = this.ObterOpcaoDoEvento(doc, parametros)
    };
  }

  /// <summary>
  /// A free-text reason is sent only for MotivoDaRejeicaoNfseEnum.Outros; every other reason sends
  /// null.
  /// </summary>
  private object ObterOpcaoDoEvento(DocReceived doc, ParametrosDaRejeicaoNfse parametros)
  {
    return (object) new TE203206()
    {
      xDesc = TE203206XDesc.RejeiçãodoTomador,
      cMotivo = this.ObterCodigoDoMotivoDaRejeicao(parametros.Motivo),
      xMotivo = parametros.Motivo == MotivoDaRejeicaoNfseEnum.Outros ? parametros.DescricaoMotivo : (string) null
    };
  }

  /// <summary>
  /// Any reason value without a case throws InvalidOperationException. In RecusaNfse that lands in
  /// the catch block and marks the document as a rejected manifest.
  /// </summary>
  private TSCodMotivoRejeicao ObterCodigoDoMotivoDaRejeicao(MotivoDaRejeicaoNfseEnum motivo)
  {
    switch (motivo)
    {
      case MotivoDaRejeicaoNfseEnum.NfseEmDuplicidade:
        return TSCodMotivoRejeicao.Item1;
      case MotivoDaRejeicaoNfseEnum.NfseJaEmitidaPeloTomador:
        return TSCodMotivoRejeicao.Item2;
      case MotivoDaRejeicaoNfseEnum.NaoOcorrenciaDoFatoGerador:
        return TSCodMotivoRejeicao.Item3;
      case MotivoDaRejeicaoNfseEnum.ErroQuantoResponsabilidadeTributaria:
        return TSCodMotivoRejeicao.Item4;
      case MotivoDaRejeicaoNfseEnum.ErroQuantoValorServicoOuDeducoesOuDataFatoGerador:
        return TSCodMotivoRejeicao.Item5;
      case MotivoDaRejeicaoNfseEnum.Outros:
        return TSCodMotivoRejeicao.Item9;
      default:
        throw new InvalidOperationException(string.Format("Motivo da rejeição da NFSe inválido para o manifesto: {0}.", (object) motivo));
    }
  }
}
}
