/*
 * Gathers correction-letter XML strings into Xmls for a set of NF-e events, on a BackgroundWorker
 * that receives progress and cancellation. IniciarConsultaDoXml groups the events by company and
 * loads each company's settings, throwing if they are missing. For the InHouse provider it reads
 * matching XML files from the configured folder. If that finds nothing, it falls back to the
 * authorized return XML stored in the event history. For any other provider it queries SEFAZ event
 * by event until the event status shows the query is done. Xmls is reset at the start of each run
 * and filled by all the helpers.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Events;
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Services
{
	public class ServicoDeConsultaDoXmlDaCartaDeCorrecaoSefaz
	{
		private readonly BackgroundWorker _controleConsultaXmlWorker;
		private readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();
		private readonly ProcessService _serviceProcess = new ProcessService();
		public ServicoDeConsultaDoXmlDaCartaDeCorrecaoSefaz(BackgroundWorker controleConsultaXmlWorker)
		{
			_controleConsultaXmlWorker = controleConsultaXmlWorker;
		}

		/// <summary>
		/// Read by the caller after IniciarConsultaDoXml returns; each new run replaces it, so
		/// earlier results are lost.
		/// </summary>
		public List<string> Xmls { get; set; }

		internal void IniciarConsultaDoXml(ParametrosDoEvento parametros)
		{
			Xmls = new List<string>();

			// Grouping lets each company's settings be loaded once for all of its events.
			var bachIdsGroupedByCompany = parametros.Eventos.GroupBy(x => x.CompanyId);
			foreach (var bachIds in bachIdsGroupedByCompany)
			{
				if (_controleConsultaXmlWorker.CancellationPending) return;
				var setting = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, bachIds.Key)).FirstOrDefault();

				if (setting == null)
				{
					throw new Exception(string.Format("Não encontrado Configuração da Empresa com o código [{0}]", bachIds.Key));
				}

				if (setting.ProvedorSefazIdEnum == ProvedorSefazEnum.InHouse)
				{
					ObterXmlCartaCorrecaoInHouse(bachIds, setting);
					// Xmls accumulates across companies, so this fallback runs only when no XML
					// has been collected for any company handled so far in this run.
					if (!Xmls.Any() || Xmls == null)
					{
						foreach (var bach in bachIds)
						{
							ObterXmlPeloHistorico(bach.Id);
						}
					}
					// InHouse companies never reach the SEFAZ query below.
					continue;
				}

				foreach (var bach in bachIds)
				{
					EnviarConsultaParaSefaz(bach, parametros.BatchIds);
				}
			}
		}

		private void ObterXmlCartaCorrecaoInHouse(IGrouping<int, EventProcessNfe> bachIdsGroupedByCompany, SettingCompany setting)
		{
			// Lists every .xml file under the configured folder, including subfolders, once per
			// company; Directory.GetFiles throws when the folder does not exist.
			var allFilesPaths = Directory.GetFiles(setting.GetPathToSefazXml(),"*.xml",SearchOption.AllDirectories).ToList();

			if (!allFilesPaths.Any() || allFilesPaths == null)
			{
				throw new Exception("Nenhum arquivo foi encontrado no diretório configurado!");
			}

			foreach (var ev in bachIdsGroupedByCompany)
			{
				// The process is loaded only to get its NF-e key, and it is also stored on the
				// event.
				ev.Process = _serviceProcess.GetProcess(ev.ProcessBatchId);
				var chaveNfeSaida = ev.Process.KeyNfe;
				var dataHoraSaida = ev.DateHourEvent;
				// The expected ID is a fixed numeric prefix, then the event timestamp, then the
				// NF-e key. The timestamp is formatted with colon separators that are then
				// stripped, leaving 14 digits as yyyyMMddHHmmss.
				var idLoteCarta = $"110110{dataHoraSaida:yyyy:MM:dd:HH:mm:ss}{chaveNfeSaida}".RemoveCharacter(":");

				// Every file is compared, so several files with the same ID all get added.
				foreach (var path in allFilesPaths)
				{
					var idLote = GetIdLote(path);
					if (idLote == idLoteCarta)
					{
						var xml = File.ReadAllText(path);
						Xmls.Add(xml);
					}
				}
			}
		}

		/// <summary>
		/// Returns the first run of digits in the file name, for example "12345" from
		/// "ID12345-evento.xml". A name without digits gives an empty string, because a failed
		/// Regex.Match has an empty Value.
		/// </summary>
		private string GetIdLote(string fileName)
		{
			var filename = Path.GetFileName(fileName);
			if (string.IsNullOrWhiteSpace(filename))
			{
				return string.Empty;
			}

			return Regex.Match(filename, @"\d+").Value;
		}

		/// <summary>
		/// Looks up history rows for the event with Authorized status and a non-null return XML,
		/// then unzips the newest one by DateAdd and appends it. When no row matches, it returns
		/// without adding anything.
		/// </summary>
		private void ObterXmlPeloHistorico(int eventId)
		{
			var eventProcess = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Processo");
			var histories = DBInvOne.CreateObject<EventProcessHistNfe>();

			var queryProc = new TableQuery(histories);
			queryProc.Where.Add(new QueryParam(histories.Collumns[EventProcessHistNfe.FieldsName.EventId], eventProcess.Id));
			queryProc.Where.Add(new QueryParam(histories.Collumns[EventProcessHistNfe.FieldsName.StatusId], ProcessStatusEnum.Authorized));
			queryProc.Where.Add(new QueryParam(histories.Collumns[EventProcessHistNfe.FieldsName.XmlDeRetorno], eCondition.IsNotNull));
			var hists = histories.FillCollection<EventProcessHistNfe>(queryProc);
			if (!hists.Any())
			{
				return;
			}

			var orderHistories = hists.OrderByDescending(c => c.DateAdd);
			var hist = orderHistories.FirstOrDefault();

			if (hist == null)
			{
				return;
			}
			var xml = hist.XmlDeRetorno.UnZipStr();
			Xmls.Add(xml);

			if (!Xmls.Any() || Xmls == null)
			{
				throw new Exception("Nenhum Documento foi encontrado!");
			}
		}

		/// <summary>
		/// Repeats a SEFAZ XML query for one event until its status is in the completion list or
		/// the worker is cancelled. There is no pause between rounds, and any exception other than
		/// ThreadAbortException propagates and ends the whole run.
		/// </summary>
		private void EnviarConsultaParaSefaz(EventProcessNfe evento, List<long> brachIds)
		{
			try
			{
				var tick = 0;
				ProcessStatusEnum[] itensQueDevemSerEnviados =
				{
					ProcessStatusEnum.EnviadoDeAshx,
					ProcessStatusEnum.DisablingWaitSAP,
					ProcessStatusEnum.Authorized,
					ProcessStatusEnum.CancelamentoWaitingSAP,
					ProcessStatusEnum.Erro
				};

				ProcessStatusEnum[] itensQueConsultaAindaNaoFoiEfetivada =
				{
					ProcessStatusEnum.CancelaSAP,
					ProcessStatusEnum.CancelaInutilizacao,
					ProcessStatusEnum.Authorized,
					ProcessStatusEnum.CancelaInutilizando,
					ProcessStatusEnum.Disabled,
					ProcessStatusEnum.CancelamentoOk,
					ProcessStatusEnum.CancelRejected,
					ProcessStatusEnum.DisablingErrorSAP,
					ProcessStatusEnum.Erro
				};

				// This first read only supplies the batch ID for the opening progress message; the
				// loop re-reads the event every round.
				var Evento = ObterEvento(evento.Id);

				//Adicionado uma validação para verificar se há uma empresa antiga com Api Ligada.
				_fabricaDeServicos.VerificaSeEnviarApiEstaHabilitadoParaEmpresa(evento.CompanyId);
				AnuncieProgressso($"... Iniciando comunicação com a SEFAZ ...", Evento.BatchId, brachIds);
				do
				{
					tick++;
					if (_controleConsultaXmlWorker.CancellationPending) return;
					Evento = ObterEvento(evento.Id);
					var settingsCompany = _fabricaDeServicos.GetSettingByCompanyId(Evento.CompanyId);
					var comunicacao = _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(settingsCompany);

					if (itensQueDevemSerEnviados.Contains(Evento.StatusEnum))
					{
						AnuncieProgressso($"[{tick}] Consultando o Xml na SEFAZ ... ", Evento.BatchId, brachIds);
						// The scope is completed only when the query returns without throwing; an
						// empty or null result is skipped but still completes.
						using (var scope = TransManager.GetTrans())
						{
							var xml = comunicacao.ConsultarRetornoXmlCartaCorrecao(Evento.Id, settingsCompany);
							if (!string.IsNullOrEmpty(xml))
							{
								Xmls.Add(xml);
							}
							scope.Complete();
						}
						AnuncieProgressso($"[{tick}] Concluido o processo de consulta... ", Evento.BatchId, brachIds);
					}

					if (_controleConsultaXmlWorker.CancellationPending) { return; }
					Evento = ObterEvento(evento.Id);
					// continua voltando pois é uma consulta de xml
				} while (!itensQueConsultaAindaNaoFoiEfetivada.Contains(Evento.StatusEnum));
			}
			catch (ThreadAbortException) { }
		}

		private EventProcessNfe ObterEvento(int eventId)
		{
			return DBInvOne.GetByKey<EventProcessNfe>(eventId);
		}

		/// <summary>
		/// Reports a one-based position within the batch list, which is 0 when the batch is not in
		/// it.
		/// </summary>
		private void AnuncieProgressso(string mensagem, long process, List<long> todosOsLotes)
		{
			var indice = todosOsLotes.IndexOf(process) + 1;
			var total = todosOsLotes.Count;

			_controleConsultaXmlWorker.ReportProgress(indice, new StatusDoProgressoDeEnvio
			{
				LoteCorrente = process,
				IndiceDoLoteCorrente = indice,
				Mensagem = mensagem,
				TotalDeLotes = total
			});
		}
	}
}
