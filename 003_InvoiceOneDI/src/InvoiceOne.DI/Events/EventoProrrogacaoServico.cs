/*
 * Keeps the history, item rows and status of NF-e ICMS extension events, and builds the event XML
 * sent to SEFAZ. Sending and cancelling both build a TEnvEvento through ProrrogacaoIcmsXml,
 * serialize it, patch the namespace and may write it to a file. After a SEFAZ return or
 * consultation, a history row is saved whose StatusId comes from a code lookup or from the item
 * results. UpdateStatusByHist then copies that status onto the event. A new event must be saved
 * before its items, because the items take its generated Id as EventId. The file and setting
 * services are static, so all instances share them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Importers.NfseWeb.ApiInvent;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.DI.Sbo;
using TaxOne.Tipos;
using InvoiceOne.DI.Events.Schemes.Prorrogacao;


namespace InvoiceOne.DI.Events
{
	public class EventoProrrogacaoServico
	{
		/// <summary>
		/// One FileService is shared by every instance; CriarXml and CriarXmlCancelamento use it to
		/// write the event files.
		/// </summary>
		private static readonly FileService FileService = new FileService();
		/// <summary>
		/// Stands for a missing cStat, and is the cStat of the fallback row that
		/// ObterCodigoMensagemSefaz builds.
		/// </summary>
		private const int NENHUM = 0;
		private readonly Assinador _assinador = new Assinador();
		private static readonly SettingService SettingService = new SettingService();

		/// <summary>
		/// Returns the history rows for one event and DocEntry as a raw DataTable, newest DateAdd
		/// first, so row 0 is the latest entry.
		/// </summary>
		public DataTable ObterHistoricoProrrogacao(int idProrrogacao, int docEnty)
		{
			var dbInvoice = DBInvOne.CreateObject<EventProcessHistNfe>();
			var table = new TableQuery(dbInvoice);

			table.Where.Add(new QueryParam(dbInvoice.Collumns[EventProcessHistNfe.FieldsName.IdProrrogacao], idProrrogacao));
			table.Where.Add(new QueryParam(dbInvoice.Collumns[EventProcessHistNfe.FieldsName.DocEntry], docEnty));

			table.OrderBy.Add(new OrderBy(new QueryParam(dbInvoice.Collumns[EventProcessHistNfe.FieldsName.DateAdd]), eOrder.DESC));

			return dbInvoice.GetData(table);
		}

		/// <summary>
		/// The query filters on the event id alone, so it returns item rows for that id whatever
		/// their DocEntry.
		/// </summary>
		public List<EventProcessSuspensaoIcmsItensNfe> ObterItensDaProrrogacao(int idEvento, int docEntry, List<Line> itens)
		{
			var dbInvoice = DBInvOne.CreateObject<EventProcessSuspensaoIcmsItensNfe>();
			var table = new TableQuery(dbInvoice);

			table.Where.Add(new QueryParam(dbInvoice.Collumns[EventProcessSuspensaoIcmsItensNfe.FieldsName.EventId], idEvento));

			return dbInvoice.FillCollection<EventProcessSuspensaoIcmsItensNfe>(table);
		}

		/// <summary>
		/// Filters on both the event id and the DocEntry; AdicionarHistoricoDeConsulta uses this
		/// list to match the item results that SEFAZ sends back.
		/// </summary>
		public List<EventProcessSuspensaoIcmsItensNfe> ObterItensProrrogacao(int idProrrogacao, int docEntry)
		{
			var dbInvoice = DBInvOne.CreateObject<EventProcessSuspensaoIcmsItensNfe>();
			var table = new TableQuery(dbInvoice);

			table.Where.Add(new QueryParam(dbInvoice.Collumns[EventProcessSuspensaoIcmsItensNfe.FieldsName.EventId], idProrrogacao));
			table.Where.Add(new QueryParam(dbInvoice.Collumns[EventProcessSuspensaoIcmsItensNfe.FieldsName.DocEntry], docEntry));

			var dataTable = dbInvoice.GetData(table);

			return dbInvoice.FillCollection<EventProcessSuspensaoIcmsItensNfe>(dataTable.Rows);
		}

		/// <summary>
		/// True when at least one item row exists for this event id and DocEntry pair.
		/// </summary>
		public bool TemItensPorrogados(int idProrrogacao, int docEntry)
		{
			var itensProrrogacao = DBInvOne.GetAll<EventProcessSuspensaoIcmsItensNfe>(
				new KeyValuePair<string, object>(EventProcessSuspensaoIcmsItensNfe.FieldsName.EventId, idProrrogacao),
				new KeyValuePair<string, object>(EventProcessSuspensaoIcmsItensNfe.FieldsName.DocEntry, docEntry)
			);

			return !itensProrrogacao.ToList().IsEmpty();
		}

		/// <summary>
		/// Saves one history row holding the event's current status, with the environment taken
		/// from the company setting. A null or whitespace message is stored as an empty string;
		/// longer text is cut to the size of the Hist column.
		/// </summary>
		public void AddHistoric(EventProcessNfe pEventProces, string message = null)
		{
			var setting = SettingService.GetSettingByCompanyId(pEventProces.CompanyId);

			var dbEventoHist = DBInvOne.CreateObject<EventProcessHistNfe>();
			dbEventoHist.EventId = pEventProces.Id;
			dbEventoHist.DocEntry = pEventProces.DocEntry;
			dbEventoHist.BatchId = pEventProces.BatchId;
			dbEventoHist.EnviromentId = setting.EnviromentId;
			dbEventoHist.DateAdd = DateTime.Now;
			dbEventoHist.Machine = Environment.MachineName;
			dbEventoHist.UserName = Connection.Instance.ConnectionParameter.UserName;
			dbEventoHist.StatusIdEnum = pEventProces.StatusEnum;
			dbEventoHist.Hist = string.IsNullOrWhiteSpace(message) ? string.Empty : message.MaxLength(dbEventoHist.Collumns[EventProcessHistNfe.FieldsName.Hist].Size);;
			dbEventoHist.Add();
		}

		/// <summary>
		/// Gives 37 when there is no emission result and 3 for any result, since both switch
		/// branches return 3.
		/// </summary>
		private int ObterStatus(EmitirEventoDfe emitirEventoDfe)
		{
			if (emitirEventoDfe == null)
				return 37;

			switch (emitirEventoDfe.Codigo)
			{
				case 3:
					return 3;
				default:
					return 3;
			}
		}

		/// <summary>
		/// The serialized detEvento tag gets the NF-e namespace by exact string replacement. If the
		/// serializer writes that tag in any other form, such as another version or attribute
		/// order, the text comes back unchanged.
		/// </summary>
		public string ObterXmlProrrogacao(EventProcessNfe eventoProrrogacaos)
		{
			var prorrogacaoXml = new ProrrogacaoIcmsXml(eventoProrrogacaos);
			var envProrrogacao = prorrogacaoXml.ObterXmlEnvioProrrogacao(eventoProrrogacaos.ProcessBatchId);

			var serializer = new Processes.XmlSerializer<TEnvEvento>();

			var xmlContexto = serializer.Serialize(envProrrogacao);

			return xmlContexto.Replace("<detEvento versao=\"1.00\">", "<detEvento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">"); ;
		}

		/// <summary>
		/// Names the file loteEvento-{ProcessBatchId}.xml and returns the path that WriteFile gives
		/// back rather than the combined one.
		/// </summary>
		public string CriarXml(EventProcessNfe eventoProrrogacao, string diretorioFile)
		{
			var xmlEnvioEvento = ObterXmlProrrogacao(eventoProrrogacao);

			var pathFile = Path.Combine(diretorioFile, $"loteEvento-{eventoProrrogacao.ProcessBatchId}.xml");

			pathFile = FileService.WriteFile(pathFile, xmlEnvioEvento);

			return pathFile;
		}

		/// <summary>
		/// The file name uses evento.Process.BatchId, so Process must be loaded on the event.
		/// </summary>
		public string CriarXmlCancelamento(EventProcessNfe evento, string diretorio)
		{
			var xmlEnvioEvento = ObterXmlCancelProrroga(evento);

			var pathFile = Path.Combine(diretorio, $"CanceLoteEvento-{evento.Process.BatchId}.xml");

			pathFile = FileService.WriteFile(pathFile, xmlEnvioEvento);

			return pathFile;
		}

		public string ObterXmlCancelProrroga(EventProcessNfe eventoProrroga)
		{
			var prorrogacaoXml = new ProrrogacaoIcmsXml(eventoProrroga);
			var envProrrogacao = prorrogacaoXml.ObterXmlCancelamento(eventoProrroga);

			var serializer = new Processes.XmlSerializer<TEnvEvento>();

			var xmlContexto = serializer.Serialize(envProrrogacao);

			return xmlContexto.Replace("<detEvento versao=\"1.00\">", "<detEvento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">"); ;
		} 

		/// <summary>
		/// Only the first per-event return is used. RetornoId takes that return's cStat, or the
		/// batch cStat when the list is empty. In that case StatusId is mapped from a null cStat,
		/// which becomes 0 and, without a lookup row for 0, maps to Rejected.
		/// </summary>
		public EventProcessHistNfe AdicionarHistoricoDeRetorno(EventProcessNfe pEvento, RetornoDaProrrogacaoDoIcms retornoProrrogacao, SettingCompany setting)
		{
			var retornoEvento = retornoProrrogacao.RetornosDosEventos.FirstOrDefault();

			var dbEventoHist = DBInvOne.CreateObject<EventProcessHistNfe>();
			dbEventoHist.EventId = pEvento.Id;
			dbEventoHist.DocEntry = pEvento.DocEntry;
			dbEventoHist.ProvedorSefazId = setting.ProvedorSefazId;
			dbEventoHist.RetornoId = retornoEvento?.cStat.To<int>() ?? retornoProrrogacao.cStat.To<int>();
			// The history text is the code, then the reason, then the return URL on a new line.
			dbEventoHist.Hist = $"Cód. {dbEventoHist.RetornoId} - {ObterMotivo(retornoProrrogacao)}\n{retornoProrrogacao.url}";
			dbEventoHist.DataRetorno = retornoEvento?.dhRegEvento;
			dbEventoHist.DateAdd = DateTime.Now;
			dbEventoHist.ProtocolNumber = retornoEvento?.nProt;
			dbEventoHist.UserName = Connection.Instance.ConnectionParameter.UserName;
			dbEventoHist.Machine = Environment.MachineName;
			dbEventoHist.StatusId = (int)ObterRetornoDoStatusDaProrrogacao(retornoEvento?.cStat, pEvento.EhEnvioCancel);

			// Each XML is stored compressed, and only when it is non-empty; empty ones leave their
			// column as it was.
			if (!string.IsNullOrEmpty(retornoProrrogacao.XmlEnvio))
				dbEventoHist.XmlDeEnvio = retornoProrrogacao.XmlEnvio.ZipStr();

			if (!string.IsNullOrEmpty(retornoProrrogacao.XmlRetorno))
				dbEventoHist.XmlDeRetorno = retornoProrrogacao.XmlRetorno.ZipStr();

			if (!string.IsNullOrEmpty(retornoProrrogacao.XmlProcEvento))
				dbEventoHist.XmlProcEvento = retornoProrrogacao.XmlProcEvento.ZipStr();

			// The registration time comes from the event's dhRegEvento, or falls back to the
			// current time when there is no per-event return.
			dbEventoHist.DateHourRegEvent = retornoEvento != null ? retornoEvento.dhRegEvento.To<DateTime>() : DateTime.Now;
			dbEventoHist.Add();

			return dbEventoHist;
		}

		/// <summary>
		/// Prefers the reason from the first per-event return; the batch-level xMotivo is used only
		/// when that list is null or empty.
		/// </summary>
		private string ObterMotivo(RetornoDaProrrogacaoDoIcms retornoProrrogacao)
		{
			if (retornoProrrogacao.RetornosDosEventos == null || !retornoProrrogacao.RetornosDosEventos.Any())
				return retornoProrrogacao.xMotivo;

			return retornoProrrogacao.RetornosDosEventos.Select(c => c.xMotivo).FirstOrDefault();
		}

		/// <summary>
		/// A null consultation result means SEFAZ has not answered yet: the row is saved as
		/// AwaintingReturn with a waiting text, and no item is touched.
		/// </summary>
		public EventProcessHistNfe AdicionarHistoricoDeConsulta(EventProcessNfe pEvento, RequisicaoDoEvento retornoDoEvento, SettingCompany setting)
		{
			var semRetorno = retornoDoEvento == null;

			var dbEventoHist = DBInvOne.CreateObject<EventProcessHistNfe>();
			dbEventoHist.BatchId = pEvento.BatchId;
			dbEventoHist.EventId = pEvento.Id;
			dbEventoHist.DocEntry = pEvento.DocEntry;
			dbEventoHist.ProvedorSefazId = setting.ProvedorSefazId;
			dbEventoHist.Hist = !semRetorno ? retornoDoEvento.respPedido.Select(c => c.justStaOutra).FirstOrDefault() ?? "" : "Aguardando resposta do Fisco";
			dbEventoHist.DataRetorno = !semRetorno ? retornoDoEvento?.dhEvento : null;
			dbEventoHist.DateAdd = DateTime.Now;
			dbEventoHist.ProtocolNumber = retornoDoEvento?.detEvento_nProt;
			dbEventoHist.UserName = Connection.Instance.ConnectionParameter.UserName;
			dbEventoHist.Machine = Environment.MachineName;
			dbEventoHist.StatusId = semRetorno ? (int) ProcessStatusEnum.AwaintingReturn : ObterStatusDaProrrogacao(retornoDoEvento, pEvento);

			if (!semRetorno)
			{
				var listItem = ObterItensProrrogacao(pEvento.Id.To<int>(), pEvento.DocEntry);
				foreach (var item in retornoDoEvento.respPedido)
				{
					// ItemNum in the response is 1-based and LineNum is 0-based, so ItemNum "1"
					// matches LineNum 0. Response items with no matching row are skipped.
					var itemEvento = listItem.FirstOrDefault(x => x.LineNum == item.ItemNum.To<int>() - 1);
					if (itemEvento != null)
					{
						itemEvento.StatusId = item.statPedido.To<int>();
						// For cancellations the justification is forced to 0 and the one from the
						// response is ignored.
						itemEvento.Justificativa = pEvento.EhEnvioCancel ? 0 : item.justStatus.To<int>();
						itemEvento.JustificativaOutras = item.justStaOutra;
						itemEvento.DocEntry = pEvento.DocEntry;
						itemEvento.Update();
					}
				}
			}

			// The history row is added only after the item updates, and neither is wrapped in a
			// transaction here.
			dbEventoHist.Add();

			return dbEventoHist;
		}

		/// <summary>
		/// If every item has statPedido 1, the result is 42 for a cancellation or 35 otherwise. If
		/// any item has 2, it is 43 or 36. A null statPedido counts as 0. An empty respPedido
		/// satisfies All and gives 42 or 35. A mix such as 1 and 3 falls through to 43 or 36.
		/// </summary>
		private int ObterStatusDaProrrogacao(RequisicaoDoEvento retornoDoEvento, EventProcessNfe pEvento)
		{
			if (pEvento.EhEnvioCancel)
			{
				if (retornoDoEvento.respPedido.All(c => c.statPedido.GetValueOrDefault() == 1))
					return 42;

				if (retornoDoEvento.respPedido.Any(c => c.statPedido.GetValueOrDefault() == 2))
					return 43;
			}
			else
			{
				if (retornoDoEvento.respPedido.All(c => c.statPedido.GetValueOrDefault() == 1))
					return 35;

				if (retornoDoEvento.respPedido.Any(c => c.statPedido.GetValueOrDefault() == 2))
					return 36;
			}

			return pEvento.EhEnvioCancel ? 43 : 36;
		}

		/// <summary>
		/// A null cStat is looked up as 0. EMPR means a registered cancellation when cancelling but
		/// AwaintingReturn when sending. Any effect code not listed maps to Rejected.
		/// </summary>
		private ProcessStatusEnum ObterRetornoDoStatusDaProrrogacao(short? cStat, bool ehCancelamento)
		{
			var cSat = cStat != null ? cStat.To<int>() : NENHUM;

			var cSituacao = ObterCodigoMensagemSefaz(cSat);

			if (ehCancelamento)
			{
				switch (cSituacao.CodigoStatusEfeito)
				{
					case "VINC":
						return ProcessStatusEnum.CancelamentoRegistradoSEFAZ;
					case "REJT":
						return ProcessStatusEnum.Rejected;
					case "ERRO":
						return ProcessStatusEnum.ErrorInternal;
					case "EMPR":
						return ProcessStatusEnum.CancelamentoRegistradoSEFAZ;
					default:
						return ProcessStatusEnum.Rejected;
				}
			}
			else
			{
				switch (cSituacao.CodigoStatusEfeito)
				{
					case "VINC":
						return ProcessStatusEnum.Authorized;
					case "REJT":
						return ProcessStatusEnum.Rejected;
					case "ERRO":
						return ProcessStatusEnum.ErrorInternal;
					case "EMPR":
						return ProcessStatusEnum.AwaintingReturn;
					default:
						return ProcessStatusEnum.Rejected;
				}
			}

		}

		/// <summary>
		/// Reads the effect code for a cStat. When no row matches, it returns an unsaved row with
		/// cStat 0 and effect REJT, so callers always get a non-null result.
		/// </summary>
		public CodigoSituacaoDaNfeNaSefaz ObterCodigoMensagemSefaz(int cSat)
		{
			var cSefaz = DBInvOne.CreateObject<CodigoSituacaoDaNfeNaSefaz>();
			var tSefaz = new TableQuery(cSefaz);
			tSefaz.Where.Add(new QueryParam(cSefaz.Collumns[CodigoSituacaoDaNfeNaSefaz.FieldsName.cStat], cSat));

			var ret = cSefaz.FillCollection<CodigoSituacaoDaNfeNaSefaz>(tSefaz).FirstOrDefault();

			if (ret == null)
			{
				ret = new CodigoSituacaoDaNfeNaSefaz();
				ret.cStat = NENHUM;
				ret.CodigoStatusEfeito = "REJT";
			}

			return ret;
		}

		/// <summary>
		/// Reloads the event by key and returns silently if it no longer exists. DateHourEvent is
		/// changed only when the new status is Authorized.
		/// </summary>
		public void UpdateStatusByHist(EventProcessHistNfe hist, EventProcessNfe pEvento)
		{
			if (!pEvento.GetByKey())
				return;

			using (new ConnTrans())
			{
				pEvento.UptadeStatusEvento(hist.StatusId);
				pEvento.StatusId = hist.StatusId;

				if (hist.StatusId == (int)ProcessStatusEnum.Authorized)
					pEvento.DateHourEvent = hist.DateHourRegEvent;

				pEvento.Update();
			}
		}

		/// <summary>
		/// Does nothing when no SEFAZ XML folder is set. Otherwise it needs a history row with
		/// return XML, writes the file only if it is not already there, and opens the path with the
		/// shell. An existing file is opened as it stands.
		/// </summary>
		public void VisualizarXmlSefaz(SettingCompany pSetting, EventProcessNfe pEvento)
		{
			if (string.IsNullOrEmpty(pSetting.PathToSefazXml))
				return;

			var pathFileXml = ObterNomeDoArquivo(pSetting, pEvento);
			var hist = GetHist(pEvento);

			if (hist == null || hist.XmlDeRetorno.Count() <= 0)
			{
				throw new Exception($"Não foi encontrado o XML de autorização para o evento {pEvento.ProcessBatchId}");
			}

			var xmlContent = hist.XmlDeRetorno.UnZipStr();
			if (!File.Exists(pathFileXml))
			{
				if (String.IsNullOrEmpty(xmlContent))
				{
					throw new Exception($"Não encontrado XML de autorização para o evento {pEvento.DocEntry}.");
				}
				File.WriteAllText(pathFileXml, xmlContent);
			}

			System.Diagnostics.Process.Start(pathFileXml);
		}

		/// <summary>
		/// Takes the first history row of this event and DocEntry whose return XML is non-empty, in
		/// the order GetAll yields them.
		/// </summary>
		private EventProcessHistNfe GetHist(EventProcessNfe pEvento)
		{
			return DBInvOne.GetAll<EventProcessHistNfe>(
				new KeyValuePair<string, object>(EventProcessHistNfe.FieldsName.EventId, pEvento.Id),
				new KeyValuePair<string, object>(EventProcessHistNfe.FieldsName.DocEntry, pEvento.DocEntry))
				.Where(c => c.XmlDeRetorno.Count() > 0).FirstOrDefault();
		}

		/// <summary>
		/// The file name is evento{ProcessBatchId}; the folder depends on the authorization month
		/// found for that batch.
		/// </summary>
		private string ObterNomeDoArquivo(SettingCompany pSetting, EventProcessNfe pEvento)
		{
			var mesFile = Arquivos.DataDeAutorizacaoDaNota.ObterPor(pEvento.ProcessBatchId, pSetting);

			return pSetting.ObterCaminhoDoXmlSefaz($"evento{pEvento.ProcessBatchId}", mesFile, true);
		}

		/// <summary>
		/// Throws when the list is null or empty. For each event, every stored row with the same
		/// DocEntry and Id gets the new status. The passed object is then updated in memory before
		/// AddHistoric records a row with a manual-change text.
		/// </summary>
		public void AtualizarStatusDaProrrogacao(List<EventProcessNfe> pEventos, ProcessStatusEnum pNovoStaus)
		{
			if (pEventos == null || !pEventos.Any())
				throw new Exception("Nenhum evento foi selecionado!");

			foreach (var evento in pEventos)
			{
				var registros = DBInvOne.GetAll<EventProcessNfe>(
					new KeyValuePair<string, object>(EventProcessNfe.FieldsName.DocEntry, evento.DocEntry),
					new KeyValuePair<string, object>(EventProcessNfe.FieldsName.Id, evento.Id));

				registros.ForEach(e => e.StatusId = (int)pNovoStaus);
				registros.ForEach(e => e.Update());

				evento.StatusId = (int)pNovoStaus;
				AddHistoric(evento, "Alteração de Status manual");
			}
		}

		/// <summary>
		/// The event is saved first so that its Id is set before it is copied into each item's
		/// EventId. The event, its items and the history row are saved in one transaction, which is
		/// completed only if no call throws.
		/// </summary>
		public void AddEventoSuspencaoIcms(EventProcessNfe eventProcess, List<EventProcessSuspensaoIcmsItensNfe> listItem)
		{
			using (var trans = TransManager.GetTrans("default", true))
			{
				DBInvOne.Save(eventProcess);

				listItem.ForEach(item =>
				{
					item.EventId = eventProcess.Id;
					DBInvOne.Save(item);
				});

				AddHistoric(eventProcess);

				trans.Complete();
			}
		}

		/// <summary>
		/// Saves a history row with ErrorInternal and a fixed text asking the user to retry, then
		/// sets the event itself to ErrorInternal. Unlike the other history writers, it records the
		/// operating-system user name.
		/// </summary>
		internal void UpdateStatusInternal(EventProcessNfe pEvento, string message)
		{
			var mesRetorno = "Erro na comunicação com a SEFAZ. Por favor tente novamente ou entre em contato com o suporte.";

			var dbEventoHist = DBInvOne.CreateObject<EventProcessHistNfe>();
			dbEventoHist.EventId = pEvento.Id;
			dbEventoHist.DocEntry = pEvento.DocEntry;
			dbEventoHist.DateAdd = DateTime.Now;
			dbEventoHist.Hist = mesRetorno;
			dbEventoHist.StatusId = (int)ProcessStatusEnum.ErrorInternal;
			dbEventoHist.UserName = Environment.UserName;
			dbEventoHist.Machine = Environment.MachineName;
			dbEventoHist.Add();

			pEvento.StatusId = (int)ProcessStatusEnum.ErrorInternal;
			pEvento.Update();
		}
	}
}
