/*
 * Builds and e-mails a periodic NF-e summary for one company. EnviarResumoNfe loads the recipients
 * and asks ObterRelatorioNfe for a PDF path, which is null when the period has no documents. It
 * then tries EnviarEmail up to four times and, on success, stamps UltimoResumoNfe with the server
 * date. The PDF data comes from a query built in ObterItensDaNotaDoResumo from one GetDocQuery
 * subquery per document type, with columns from GetCollumns. ObterRelatorio feeds the header,
 * per-status counts and items to an embedded FastReport layout, and GerarRelatorioEmPdf exports it
 * to the temp folder.
 */
namespace InvoiceOne.DI.Processes
{
	using FastReport;
	using FastReport.Data;
	using FastReport.Export.Pdf;
	using InvoiceOne.DI.ResumoNfe;
	using InvoiceOne.DI.Settings;
	using Nampula.DI;
	using Nampula.DI.B1;
	using Nampula.DI.B1.BusinessPartners;
	using Nampula.DI.B1.Documents;
	using Nampula.DI.SqlDialects;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Net.Mail;
	using System.Reflection;
	using TaxOne.DI;
	using TaxOne.DI.Entidades;
	using TaxOne.Tipos;
	/// <summary> Serviço feito para enviar resumo das notas fiscais para empresa</summary>
	public class ServicoDoResumoNfe
	{
		//Envia e-mail com resumo das notas fiscais
		public void EnviarResumoNfe(SettingCompany entidade, DateTime dataInicio, DateTime dataFim)
		{
			// erro keeps the last failure message even if a later attempt succeeds, so the final
			// throw also requires enviado to be false.
			bool enviado = false;
			string erro = string.Empty;
			Exception exc = new Exception();
			// The recipients are the EmailDoResumo rows stored for this CompanyId. An empty list
			// makes ObterRelatorioNfe throw before any send is attempted.
			List<EmailDoResumo> emails = DBInvOne.GetAll<EmailDoResumo>(new KeyValuePair<string, object>(EmailDoResumo.FieldsName.CompanyId, entidade.CompanyId)).ToList();
			// The report is generated once, outside the retry loop, so every attempt attaches the
			// same PDF path.
			string arquivo = ObterRelatorioNfe(entidade, emails, dataInicio, dataFim);
			// Up to four attempts: a success breaks out, and a failure waits 3 seconds and
			// continues. Example: attempts 1 to 3 fail, each followed by a pause, and attempt 4
			// fails with no pause before the loop ends.
			for (int i = 0; i < 4; i++)
			{
				try
				{
					EnviarEmail(arquivo, entidade, emails, dataInicio, dataFim);
					enviado = true;
				}
				catch (Exception e)
				{
					if (i < 3)
					{
						System.Threading.Thread.Sleep(3000);
					}
					// Only the last failure's message, inner exception and stack trace survive,
					// because each attempt overwrites them.
					erro = $"Erro ao enviar o e-mail: [{e.Message}] [{e.InnerException}] \n [{e.StackTrace}]";
					exc = e;
					continue;
				}
				break;
			}
			if (!string.IsNullOrEmpty(erro) && !enviado)
			{
				// After four failures the last exception becomes the inner exception, and the
				// timestamp below is left unchanged.
				throw new Exception(erro, exc);
			}
			// The settings row is reloaded before writing. The summary time comes from the
			// database server clock, not the local one.
			entidade.GetByKey();
			entidade.UltimoResumoNfe = DataBaseAdapter.GetServerDate();
			entidade.Update();
		}

		public void EnviarEmail(string arquivo, SettingCompany entidade, List<EmailDoResumo> emails, DateTime dataInicio, DateTime dataFim)
		{
			try
			{
				string subject = GetSubject(entidade, dataInicio, dataFim);
				Dictionary<string, string> emailDeEnvio = ObterEmailDeEnvio(emails);
				using (var message = new MailMessage())
				{
					message.From = GetFrom(entidade);
					message.Subject = subject;
					AddAddressTo(message, emailDeEnvio);
					// A null report path selects the body saying there were no movements, and it
					// also skips the attachment below.
					message.Body = arquivo == null ? GetBodyWithoutInvoices(entidade, dataInicio, dataFim) : GetBody();
					message.IsBodyHtml = true;
					if (arquivo != null)
					{
						message.Attachments.Add(new Attachment(arquivo));
					}
					var smtpClient = GetSmtpClient(entidade);
					smtpClient.EnableSsl = entidade.MailSmtpSslEnabled;
					smtpClient.Send(message);
				}
			}
			catch (Exception e)
			{
				// Every failure, including address parsing in GetFrom or AddAddressTo, is
				// rewrapped here, and EnviarResumoNfe retries on it.
				throw new Exception("Erro ao enviar o e-mail: [" + e.Message + "]", e);
			}
		}

		private void AddAddressTo(MailMessage message, Dictionary<string, string> addressTo)
		{
			// Only the keys are used; each key is itself an address and becomes one To entry.
			foreach (var a in addressTo)
			{
				message.To.Add(a.Key);
			}
		}

		private string GetSubject(SettingCompany entidade, DateTime dataInicio, DateTime dataFim)
		{
			return $"Notificação de Movimento NF-e para a Empresa [{entidade.CompanyId}] - [{entidade.CompanyName}] no Período de {dataInicio.ToString("dd/MM/yyyy")} á {dataFim.ToString("dd/MM/yyyy")}";
		}

		private string GetBody()
		{
			var template = @"<p>Olá, em anexo está o Resumo das notas fiscais.</p>" +
							"<h5>Esse e-mail é de envio automático, por favor não responda.</h5> <h6>Nota Fiscal eletrônica emitida pelo sistema TaxPlus NF-e / NFC-e by Exemplo Sistemas.</h6>";

			return template;
		}

		private string GetBodyWithoutInvoices(SettingCompany entidade, DateTime dataInicio, DateTime dataFim)
		{
			var template =
				$@"<h3>Olá, não há movimentos entre às datas {dataInicio.ToString("dd/MM/yyyy")} à {dataFim.ToString("dd/MM/yyyy")} para empresa {entidade.CompanyId} - {entidade.CompanyName}</h3>" +
				"<h5>Esse e-mail é de envio automático, por favor não responda.</h5>";
			return template;
		}

		private static SmtpClient GetSmtpClient(SettingCompany SettingCompany)
		{
			// Host, port, user and password all come from SettingCompany. Default credentials are
			// turned off so the stored user and password are used.
			return new SmtpClient(SettingCompany.MailSmtpAddress, SettingCompany.MailSmtpPort) { UseDefaultCredentials = false, Credentials = new NetworkCredential(SettingCompany.MailSmtpUser, SettingCompany.MailSmtpPassword) };
		}

		private MailAddress GetFrom(SettingCompany entidade)
		{
			return GetMailAddress(entidade.MailSmtpMail, entidade.CompanyName);
		}

		/// <summary>Gets the mail address.</summary>
		/// <param name="email">The email.</param>
		/// <param name="displayName">Display Name of the user.</param>
		/// <returns>Instance of MailAddress class that is loaded with passed parameters.</returns>
		private MailAddress GetMailAddress(string email, string displayName)
		{
			// The MailAddress constructor throws on an empty or malformed address, and EnviarEmail
			// wraps that exception.
			return new MailAddress(email, displayName);
		}

		private Dictionary<string, string> ObterEmailDeEnvio(List<EmailDoResumo> emails)
		{
			Dictionary<string, string> emailsFormatados = new Dictionary<string, string>();
			foreach (var email in emails)
			{
				// Dictionary.Add throws ArgumentException when the same address is configured
				// twice, which fails the whole send attempt.
				emailsFormatados.Add(email.Email, email.Email);
			}
			return emailsFormatados;
		}

		public MemoryStream ObterLayout(string nomeDoArquivo)
		{
			//Busca no assembly o arquivo que tenha nome igual ao passado por parâmetro
			List<string> resourcesAssemblyNames = Assembly.GetExecutingAssembly().GetManifestResourceNames().Where(c => c.Contains(nomeDoArquivo)).ToList();

			// Names are matched with Contains, so a bare file name can match a manifest name that
			// carries a prefix. Zero matches and several matches both stop with an exception.
			if (!resourcesAssemblyNames.Any())
			{
				throw new Exception("Não foi encontrado arquivo com o nome [" + nomeDoArquivo + "]");
			}

			//se tiver mais de um arquivo com o mesmo nome, não há como escolher
			if (resourcesAssemblyNames.Count > 1)
			{
				throw new Exception($"Foi encontrado {resourcesAssemblyNames.Count} arquivos de recurso com o nome [{nomeDoArquivo}]");
			}

			//Carrega o arquivo e converte em memoryStream
			Stream laytoutArquivoResumo = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcesAssemblyNames[0].ToString(CultureInfo.InvariantCulture));
			// The whole resource is copied into a new MemoryStream whose position starts at zero,
			// ready for Report.Load.
			return new MemoryStream(new BinaryReader(laytoutArquivoResumo).ReadBytes(laytoutArquivoResumo.Length.To<int>()));
		}

		private string ObterRelatorio(NotaDoResumo notaResumo, List<StatusDoResumo> status, SettingCompany entidade)
		{
			// The three keys below become the names of the data sources registered in the report,
			// which the .frx layout refers to.
			MemoryStream arquivoLayout = ObterLayout("RelatorioResumoNotas.frx");

			Dictionary<string, IEnumerable> dadosDoRelatorio = new Dictionary<string, IEnumerable>();
			List<NotaDoResumo> notaDoResumo = new List<NotaDoResumo>();
			List<NotasPorStatus> notasPorStatus = ObterNotasPorStatus(notaResumo, status);
			// The logo is set before the summary is wrapped in a one-item list, so the header data
			// source carries it.
			notaResumo.LogoEmpresa = ObterLogoEmpresa(entidade);
			notaDoResumo.Add(notaResumo);
			dadosDoRelatorio.Add("NotaDoResumoCabecalho", notaDoResumo);
			dadosDoRelatorio.Add("NotaDoResumoStatus", notasPorStatus);
			dadosDoRelatorio.Add("NotaDoResumoLinha", notaResumo.ItensNotaDoResumo);
			return GerarRelatorioEmPdf(arquivoLayout, entidade, dadosDoRelatorio);
		}

		private string ObterLogoEmpresa(SettingCompany entidade)
		{
			// The TaxOne Entidade is looked up by the settings Id. An ImageArchiveId of 0 yields
			// an empty string; otherwise the string returned by ArchiveService.SaveFileAt is used.
			var dadosSap = DBTaxOne.GetByKey<Entidade>(entidade.Id);
			string logoDaEmpresa = string.Empty;
			if (dadosSap.ImageArchiveId != 0)
			{
				logoDaEmpresa = TaxOne.DI.Archives.ArchiveService.SaveFileAt(dadosSap.ImageArchiveId, null, false);
			}
			return logoDaEmpresa;
		}

		public List<NotasPorStatus> ObterNotasPorStatus(NotaDoResumo notaDoResumo, List<StatusDoResumo> status)
		{
			List<NotasPorStatus> notasDoResumoPorStatus = new List<NotasPorStatus>();
			// There is one entry per configured status, in configuration order. Items whose status
			// is not configured are not counted.
			foreach (var itemStatus in status)
			{
				NotasPorStatus notaPorStatus = new NotasPorStatus();
				notaPorStatus.Status = itemStatus.StatusId;
				notaPorStatus.StatusDescricao = itemStatus.Descricao;
				// Sum runs its selector once per matching item and each run increments the
				// counter; the sum itself is discarded. Example: items with statuses 100, 100 and
				// 200 against configured statuses 100 and 300 give one entry, 100 with count 2,
				// and 300 is dropped at zero.
				notaDoResumo.ItensNotaDoResumo.Where(nota => nota.StatusItem == itemStatus.StatusId).Sum(_ => notaPorStatus.QuantidadeNotasPorStatus++);
				if (notaPorStatus.QuantidadeNotasPorStatus > 0)
				{
					notasDoResumoPorStatus.Add(notaPorStatus);
				}
			}
			return notasDoResumoPorStatus;
		}

		public string GerarRelatorioEmPdf(MemoryStream bytesDoArquivoDoRelatorio, SettingCompany entidade, Dictionary<string, IEnumerable> dadosDoRelatorio)
		{
			using (Report report = new Report())
			{
				//Carrega o layout do arquivo
				report.Load(bytesDoArquivoDoRelatorio);

				//Registra todos os dados separados por chave em sua posição.
				foreach (var data in dadosDoRelatorio)
				{
					report.RegisterData(data.Value, data.Key);   // register your business objects in the report
				}

				//Coloca todos os dados como habilitado
				foreach (var data in dadosDoRelatorio)
				{
					// Each registered source is fetched by the same key and enabled before
					// Prepare, so the report can read its rows.
					DataSourceBase dataSource = report.GetDataSource(data.Key);
					dataSource.Enabled = true;
				}

				//Prepara o arquivo e o exporta.
				report.Prepare();
				string tempPath = Path.GetTempPath();
				var pDFExport = new PDFExport();
				// The name combines entidade.Id with the current tick count. The file stays in the
				// temp folder, and its path is returned for attaching.
				string nomeDoArquivo = Path.Combine(tempPath, entidade.Id + DateTime.Now.Ticks + ".pdf");
				report.Export(pDFExport, nomeDoArquivo);
				return nomeDoArquivo;
			}
		}

		private string ObterRelatorioNfe(SettingCompany entidade, List<EmailDoResumo> emails, DateTime dataInicio, DateTime dataFim)
		{
			// Statuses are loaded first, then both configurations are checked; either one missing
			// throws before the document query runs.
			List<StatusDoResumo> status = DBInvOne.GetAll<StatusDoResumo>(new KeyValuePair<string, object>(StatusDoResumo.FieldsName.CompanyId, entidade.CompanyId)).ToList();
			if (!emails.Any())
			{
				throw new Exception("Não encontrada configuração de e-mail!");
			}
			if (!status.Any())
			{
				throw new Exception("Não encontrada configuração de status!");
			}
			NotaDoResumo notasNaoConcluidas = ObterItensDaNotaDoResumo(entidade, dataInicio, dataFim);
			// When there are no documents the method returns null instead of a path, and
			// EnviarEmail treats that as the no-movement case.
			if (notasNaoConcluidas.ItensNotaDoResumo.Count <= 0)
			{
				return null;
			}
			return ObterRelatorio(notasNaoConcluidas, status, entidade);
		}

		private NotaDoResumo ObterItensDaNotaDoResumo(SettingCompany entidade, DateTime dataInicio, DateTime dataFim)
		{
			TableQuery geral = new TableQuery();
			// One subquery is added for each document type stored in InvOne, all nested under the
			// outer query aliased T_AL, which selects all fields.
			List<DocObjType> listaTipoDocs = DBInvOne.GetAll<DocObjType>();
			geral.Fields.AllFields = true;
			geral.Alias = "T_AL";
			foreach (var docType in listaTipoDocs)
			{
				geral.InternalQuery.Add(GetDocQuery(entidade.CompanyDb, docType, dataInicio, dataFim, entidade.CompanyId));
			}
			// The dialect generator returns the SQL text as Item1 and its parameters as Item2.
			var querys = SqlDialectFactory.Generator.GetSelectStatment(geral);
			var dtQueryResult = Connection.Instance.SqlServerQuery(querys.Item1, querys.Item2);
			var nota = new NotaDoResumo();
			if (dtQueryResult.Rows.Count > 0)
			{
				// The header values come from the first row. Every row belongs to the same entity
				// because each subquery filters on companyId.
				var linha = dtQueryResult.Rows[0];
				nota.IdEntidade = linha[Entidade.FieldsName.ID].To<int>();
				nota.NomeEntidade = linha[Entidade.FieldsName.NomeFantasia].To<string>();
				nota.CnpjEntidade = linha[Entidade.FieldsName.CNPJ].To<string>();
				nota.DataInicial = dataInicio;
				nota.DataFinal = dataFim;
				for (int i = 0; i < dtQueryResult.Rows.Count; i++)
				{
					var notaDoResumo = new NotaDoResumoItem();
					var item = dtQueryResult.Rows[i];
					notaDoResumo.Lote = item[Process.FieldsName.BatchId].To<long>();
					notaDoResumo.Serial = item[Document.FieldsName.Serial].To<string>();
					notaDoResumo.Serie = item[Document.FieldsName.SeriesStr].To<string>();
					notaDoResumo.ValorTotal = item[Document.FieldsName.NfeValue].To<decimal>();
					notaDoResumo.StatusItem = item[Process.FieldsName.StatusId].To<int>();
					// The status is kept as the raw int, which ObterNotasPorStatus groups on, and
					// is also cast to ProcessStatusEnum.
					notaDoResumo.StatusEnumItem = (ProcessStatusEnum)item[Process.FieldsName.StatusId].To<int>();
					notaDoResumo.Chave = item[Process.FieldsName.KeyNfe].To<string>();
					notaDoResumo.CodigoParceiro = item[Document.FieldsName.CardCode].To<string>();
					notaDoResumo.NomeParceiro = item[Document.FieldsName.CardName].To<string>();
					nota.ItensNotaDoResumo.Add(notaDoResumo);
				}
			}
			// With no rows, the summary is returned with no header values and no items.
			return nota;
		}

		private TableQuery GetDocQuery(string companyDb, DocObjType objTpe, DateTime dataInicio, DateTime dataFim, int companyId)
		{
			Document doc = new Document(companyDb, objTpe.IdEnum);
			BusinessPartner parceiroNegocio = new BusinessPartner(companyDb);
			var documentoIndividual = DBInvOne.CreateObject<Process>();
			var entidade = DBTaxOne.CreateObject<Entidade>();
			documentoIndividual.WithoutNotLock = true;
			// The aliases T0, T1, T2 and T5 must match those that GetCollumns uses to build its
			// field list.
			TableQuery individual = new TableQuery(documentoIndividual, false, "T0")
			{
				Fields = GetCollumns()
			};
			// The document join matches both DocEntry and ObjType, so a process row pairs only
			// with a document of its own type and entry.
			individual.Joins.Add(new Join(new TableQuery(doc, false, "T1"), new WhereCollection() {
				new QueryParam(doc.Collumns[Document.FieldsName.DocEntry]){
					 Value1Column = new  QueryParam(documentoIndividual.Collumns[Process.FieldsName.DocEntry])
				},
				new QueryParam(doc.Collumns[Document.FieldsName.ObjType]){
					Value1Column = new QueryParam(documentoIndividual.Collumns[Process.FieldsName.DocType])
				}
			}));
			// The entity is joined on the process CompanyId. Together with the companyId filter
			// below, only this company's rows remain.
			individual.Joins.Add(new Join(new TableQuery(entidade, false, "T2"), new WhereCollection(){
				new QueryParam(entidade.Collumns[Entidade.FieldsName.ID]){
					 Value1Column = new  QueryParam(documentoIndividual.Collumns[Process.FieldsName.CompanyId])
				}
			}));
			individual.Joins.Add(new Join(new TableQuery(parceiroNegocio, false, "T5"), new WhereCollection() {
				new QueryParam(parceiroNegocio.Collumns[BusinessPartner.FieldsName.CardCode])
				{
					 Value1Column = new  QueryParam(doc.Collumns[Document.FieldsName.CardCode])
				}
			}));
			// Last() is the business partner join just added, so only that join is left. Documents
			// whose CardCode has no partner row are kept.
			individual.Joins.Last().RelationShip = eJoinRelationShip.Left;
			// DocDate is limited by dataInicio and dataFim, passed as a single two-value
			// parameter.
			individual.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.DocDate], dataInicio, dataFim));
			individual.Where.Add(new QueryParam(entidade.Collumns[Entidade.FieldsName.ID], companyId));
			return individual;
		}

		public TableAdapterFieldCollection GetCollumns()
		{
			// These table objects only supply field definitions under the aliases used in
			// GetDocQuery.
			TableQuery documentoInvoiceOne = new TableQuery(new Process(), true, "T0");
			TableQuery documentoSap = new TableQuery(new Document(), true, "T1");
			TableQuery entidade = new TableQuery(DBTaxOne.CreateObject<Entidade>(), true, "T2");
			TableQuery parceiroNegocios = new TableQuery(new BusinessPartner(), true, "T5");
			// ObterItensDaNotaDoResumo reads BatchId, StatusId, KeyNfe, Serial, SeriesStr,
			// NfeValue, CardCode, CardName and the entity ID, NomeFantasia and CNPJ by name, so
			// removing any of these breaks that mapping.
			TableAdapterFieldCollection fields = new TableAdapterFieldCollection() {
				documentoInvoiceOne.Fields[Process.FieldsName.BatchId],
				documentoInvoiceOne.Fields[Process.FieldsName.ExigeImpressao],
				documentoInvoiceOne.Fields[Process.FieldsName.StatusId],
				documentoInvoiceOne.Fields[Process.FieldsName.CompanyId],
				entidade.Fields[Entidade.FieldsName.NomeFantasia],
				entidade.Fields[Entidade.FieldsName.CNPJ],
				entidade.Fields[Entidade.FieldsName.ID],
				documentoInvoiceOne.Fields[Process.FieldsName.DocType],
				documentoInvoiceOne.Fields[Process.FieldsName.KeyNfe],
				documentoInvoiceOne.Fields[Process.FieldsName.CreateDate],
				documentoInvoiceOne.Fields[Process.FieldsName.ModelId],
				documentoInvoiceOne.Fields[Process.FieldsName.LayoutVersion],
				documentoSap.Fields[Process.FieldsName.DocEntry],
				documentoSap.Fields[Document.FieldsName.DocNum],
				documentoSap.Fields[Document.FieldsName.Serial],
				documentoSap.Fields[Document.FieldsName.SeriesStr],
				documentoSap.Fields[Document.FieldsName.NfeValue],
				documentoSap.Fields[Document.FieldsName.DocDate],
				documentoSap.Fields[Document.FieldsName.CardCode],
				documentoSap.Fields[Document.FieldsName.CardName],
				parceiroNegocios.Fields[BusinessPartner.FieldsName.CardFName],
				documentoSap.Fields[Document.FieldsName.CANCELED],
				documentoSap.Fields[Document.FieldsName.DocStatus],
				documentoInvoiceOne.Fields[Process.FieldsName.NumeroDaRota],

			};
			return fields;
		}
	}
}
