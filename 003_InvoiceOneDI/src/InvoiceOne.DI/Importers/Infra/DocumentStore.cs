/*
 * Turns an imported fiscal document (a Document with lines, installments, expenses and user fields
 * built from a received XML) into an SAP Business One document or draft through the DI API, and
 * answers lookups about documents already in the company database. AddSboDoc drives the flow: it
 * loads the entity and receipt settings, fills the DI object through FillDoc and its helpers, sets
 * user fields and attachments, runs the draft, manifest and restriction checks, and calls Add
 * inside a ConnTrans. After Add it patches base-document user fields and CST codes, commits, and
 * then tries to close the related orders. The static _docReceived holds the DocReceived of the
 * latest AddSboDoc call, and many static helpers read it to write history entries, so every
 * instance and thread shares it. The remaining methods find documents by access key, DocEntry or
 * approval status using direct SQL, either as T-SQL passed through ConvertSql or built per dialect
 * for HANA.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Transactions;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Exceptions;
using InvoiceOne.DI.Importers.DFe.Integracoes._pribeDex.Api;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Processes;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BlanketAgreements;
using Nampula.DI.B1.BatchNumbers;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Itens;
using Nampula.DI.B1.NotaFiscal;
using Nampula.DI.SqlDialects;
using SAPbobsCOM;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Helpers;
using TaxOne.DI.Impostos;
using TaxOne.DI.Sbo;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using BlanketAgreement = Nampula.DI.B1.BlanketAgreements.BlanketAgreement;
using Document = Nampula.DI.B1.Documents.Document;
using DocReceived = InvoiceOne.DI.Importers.DocReceived;
using DocReceivedAttach = InvoiceOne.DI.Importers.DocReceivedAttach;
using DocReceivedEventHist = InvoiceOne.DI.Importers.DocReceivedEventHist;
using DocReceivedStatusEnum = InvoiceOne.DI.Importers.DocReceivedStatusEnum;
using ImportSourceEnum = InvoiceOne.DI.Importers.ImportSourceEnum;
using InOrOutEnum = InvoiceOne.DI.Importers.InOrOutEnum;
using ReceiptSetting = InvoiceOne.DI.Importers.ReceiptSetting;
using ReceiptSettingUserField = InvoiceOne.DI.Importers.ReceiptSettingUserField;
using ReceivedHistStore = InvoiceOne.DI.Importers.Infra.ReceivedHistStore;
using TaxStore = InvoiceOne.DI.Importers.TaxStore;
using DocBaseType = Nampula.DI.B1.Documents.eDocumentObjectType;
using eTransactionType = Nampula.DI.B1.Documents.eTransactionType;

namespace InvoiceOne.DI.Importers.Infra
{
	/// <summary>
	/// Holds no instance state; all collaborators below are static and shared by every instance, so
	/// instances are interchangeable.
	/// </summary>
	internal class DocumentStore
	{
		/// <summary>
		/// Logger used for debug traces and for errors when no DocReceived is available to receive
		/// a history entry.
		/// </summary>
		private static readonly ILog Log = LogFactory.GetLog<DocumentStore>();
		/// <summary>
		/// Writes history entries against a DocReceived id; most recoverable errors in this class
		/// end up here instead of being thrown.
		/// </summary>
		private static readonly ReceivedHistStore _histStore = new ReceivedHistStore();
		/// <summary>
		/// Builds the reference-document XML fragment that CarregarDocReferencia splices into the
		/// exported DI XML.
		/// </summary>
		private static readonly ConversorDeXmlDoDfe _conversorDeXmlDoDfe = new ConversorDeXmlDoDfe();
		/// <summary>
		/// Supplies the user field list of a layout, which replaces the stored receipt setting user
		/// fields in ObterConfiguracoes.
		/// </summary>
		private static readonly ServicoDeCamposDeUsuarioDoLayout _servicoCamposUsuarios = new ServicoDeCamposDeUsuarioDoLayout();
		private static readonly TaxStore _taxStore = new TaxStore();
		/// <summary>
		/// Currency service used by PreencherMoeda, the line rate and the installment rate to
		/// decide foreign currency and find rates.
		/// </summary>
		private static readonly ServicoDeMoedaDoDocumento _servicoDeMoeda = new ServicoDeMoedaDoDocumento();

		/// <summary>
		/// Set at the start of AddSboDoc and read by static helpers (FillUserField, history
		/// writers, AtualizarCST, PreencherLinha) that have no DocReceived parameter; methods
		/// called outside AddSboDoc see whatever value the last import left here.
		/// </summary>
		private static DocReceived _docReceived;

		/// <summary>
		/// Creates the SAP document (or draft when docReceived.IsDraft) and returns its new
		/// DocEntry. listAttach is modified in place, because base-document attachments are
		/// appended to it. payToCode is used only when the IE address settings ask for it. Any
		/// validation or DI failure before Commit is thrown to the caller; only the order closing
		/// after Commit reports its errors to history instead of throwing.
		/// </summary>
		public int AddSboDoc(DocReceived docReceived, List<DocReceivedAttach> listAttach, Document document, string payToCode = "", bool carregarAnexosDoDocumentoBase = true)
		{
			// Must happen before ObterConfiguracoes, which reads the layout code and company from
			// this field.
			_docReceived = docReceived;
			int companyId = docReceived.CompanyId;
			var entity = DBTaxOne.GetByKey<Entidade>(companyId);
			var configuracoes = ObterConfiguracoes(entity);

			// The holiday calendar check works on the Document before any DI object exists, so
			// whatever it changes there is what FillDoc later copies.
			if (configuracoes.ConsiderarConfigFeriadoSap)
			{
				VerificarVencimentoCalendarioSap(docReceived, document, entity.CompanyDb);
			}

			Log.InfoFormat("Inicio do Preenchimento do Documento no banco do SAP");

			var isDraft = docReceived.IsDraft;
			// For XmlTypeEnum.NfeDI400 the access key user field is written empty; every other XML
			// type writes KeyNfe.
			var chaveAcesso = docReceived.XmlTypeEnum == XmlTypeEnum.NfeDI400 ? string.Empty : docReceived.KeyNfe;
			var codigoCte = docReceived.CodeCte;
			var sboCompany = CompanyExtentions.Connect(companyId);
			// isDraft picks between the draft business object and the regular one for ObjType.
			var sboDoc = CompanyExtentions.GetSboDoc(sboCompany, document.ObjType.To<int>(), isDraft);

			try
			{
				// Commit is reached only after Add, the user-field update and the CST update
				// succeed; FecharPedidoRelacionado runs after Commit and cannot undo the import.
				using (var connTrans = new ConnTrans())
				{
					// FillDoc must come first: the checks below read SequenceModel and rely on the
					// lines and header it writes.
					FillDoc(sboDoc, document, entity, configuracoes, payToCode, docReceived, sboCompany);

					Log.Debug("Atribuindo campo de usuário na empresa");
					Log.Debug(sboCompany.CompanyDB);

					// The alias comes from CUFD for the document's header table unless the entity
					// uses the lowercase alias; FillUserField adds the U_ prefix to whatever name
					// is returned.
					FillUserField(
						sboDoc.UserFields,
						ObterCampoChaveDeAcesso(entity, document.TableName, "ChaveAcesso"),
						chaveAcesso);

					// Reads back the SequenceModel that FillDoc set, including the replacement for
					// model 62, so this check depends on FillDoc having run.
					if (sboDoc.SequenceModel == "46")
					{
						FillUserField(sboDoc.UserFields, "TX_NDfe", docReceived.Serial);
					}

					if (configuracoes.PreencherTagCte)
					{
						FillUserField(sboDoc.UserFields, "TX_TagCTe", codigoCte);
					}

					// The two IBGE municipality fields are written only when the received document
					// carries them.
					if (!string.IsNullOrEmpty(docReceived.IbgeCodeMuniIni))
					{
						FillUserField(sboDoc.UserFields, "B1SYS_BPSenIBGE", docReceived.IbgeCodeMuniIni);
					}

					if (!string.IsNullOrEmpty(docReceived.IbgeCodeMuniFim))
					{
						FillUserField(sboDoc.UserFields, "B1SYS_BPRecIBGE", docReceived.IbgeCodeMuniFim);
					}

					// Creates the attachment record immediately and links it to sboDoc through
					// AttachmentEntry, so it has to happen before Add for the link to be saved.
					AddAttachments(sboCompany, listAttach, document, entity, sboDoc, carregarAnexosDoDocumentoBase);

					Log.InfoFormat("Tentando incluir documento no SAP [{0}] Chave de NFE [{1}]", sboCompany.CompanyDB, chaveAcesso);

					// The three steps below run right before Add; the first two throw to stop the
					// import, the third reloads the DI object from XML.
					ValidarRascunho(document, configuracoes, entity);
					ValidarManifesto(docReceived, configuracoes, entity);
					// Must follow every earlier field assignment, because the DI object is rebuilt
					// from its own exported XML plus the references.
					CarregarDocReferencia(sboDoc, sboCompany, document, configuracoes);

					// The restriction check is skipped for connections whose user name begins with
					// "Serviço"; it receives connTrans so it can work inside the same transaction.
					if (!Connection.Instance.ConnectionParameter.UserName.StartsWith("Serviço"))
					{
						new RestricaoService().VerificarRestricao(docReceived, sboDoc, sboCompany, connTrans);
					}

					// Base-line user fields are applied again after the XML reload in
					// CarregarDocReferencia, on the object that will actually be added.
					if (configuracoes.ConsiderarTodosCamposUsuarioSapB1)
					{
						ReaplicarCamposUsuarioDoDocumentoBaseNoSap(sboDoc, document, entity.CompanyDb, configuracoes);
					}

					// Add returns non-zero on failure; code -2038 is raised as its own
					// ExceptionSapDi with the text "Lock de registro" so callers can tell it apart
					// from other DI errors.
					if (sboDoc.Add() != 0)
					{
						var lastErrorCode = sboCompany.GetLastErrorCode();
						if (-2038 == lastErrorCode)
						{
							throw new ExceptionSapDi(lastErrorCode, "Lock de registro");
						}

						sboCompany.ThrowLastError("Erro ao tentar inserir um documento através do Xml");
					}

					// Only integration-sourced documents are recorded in the monitor table, and
					// this happens inside the transaction, before Commit.
					RegistrarHitoricoImportacao4Unity(docReceived, entity, sboCompany);

					// Read immediately after Add, when the company still reports the key of the
					// object just created.
					var newObjectKey = sboCompany.GetNewObjectKey();
			
                    if (configuracoes.ConsiderarTodosCamposUsuarioSapB1)
                    {
                        // Writes base-line user fields straight into the line table of the new
                        // document by SQL, for fields the DI API may not have accepted.
                        AtualizarCamposUsuarioDoDocumentoBaseNoBanco(newObjectKey.To<int>(), document, entity.CompanyDb, isDraft, configuracoes);
                    }

                    AtualizarCST(document, entity, configuracoes, isDraft, sboCompany, newObjectKey);
					connTrans.Commit();

					// Runs after Commit; its errors are written to history, so a failure here
					// still returns the new DocEntry.
					FecharPedidoRelacionado(sboCompany, configuracoes, document);

					Log.InfoFormat("Fim da Inserção do Documento no banco do SAP");

					return newObjectKey.To<int>();
				}
			}
			finally
			{
				if (sboDoc != null && Marshal.IsComObject(sboDoc)) // fora do Windows (Mono) o objeto da DI não é COM
				{
					Marshal.FinalReleaseComObject(sboDoc);
				}
			}
		}

		/// <summary>
		/// Enforced only when the setting is on. For models 55, 57 and 99 it throws when the
		/// document's event history holds an event with the listed statuses; any other model throws
		/// whenever the setting is on, so the setting effectively limits imports to those three
		/// models.
		/// </summary>
		private void ValidarManifesto(DocReceived docReceived, ReceiptSetting receiptSetting, Entidade entity)
		{
			if (!receiptSetting.ValidarManifesto)
			{
				return;
			}

			switch (docReceived.Modelo)
			{
				case "55":
					if (!ValidarManifestoDoc(
						    docReceived,
						    entity,
						    new[] { DocReceivedStatusEnum.LinkedManifestDesconhecimento, DocReceivedStatusEnum.LinkedManifestOpNaoRealizada }))
					{
						throw new Exception("Não é possível importar um documento com manifesto vinculado de Desconhecimento ou Operação não realizada.");
					}

					break;

				case "57":
					if (!ValidarManifestoDoc(docReceived, entity, new[] { DocReceivedStatusEnum.Disagreement }))
					{
						throw new Exception("Não é possível importar o documento com manifesto vinculado de Desacordo CT-e.");
					}

					break;

				case "99":
					if (!ValidarManifestoDoc(docReceived, entity, new[] { DocReceivedStatusEnum.LinkedManifestRejeicaoTomador }))
					{
						throw new Exception("Não é possível importar o documento com manifesto vinculado de Rejeição do Tomador NFs-e.");
					}

					break;

				default:
					throw new Exception("Modelo do documento não é válido para validação de manifesto.");
			}
		}

		/// <summary>
		/// Runs only when order utilization is ignored, the result is a draft, and at least one
		/// line has a base document. It reloads the new draft through DI, fills empty PIS, COFINS
		/// and IPI CST fields on lines with a base entry, and calls Update only when something
		/// changed.
		/// </summary>
		private static void AtualizarCST(
			Document document,
			Entidade entity,
			ReceiptSetting receiptSetting,
			bool isDraft,
			Company sboCompany,
			string docEntry)
		{
			// The per-document flag on _docReceived wins; the receipt setting is used when
			// _docReceived is null or the flag yields null.
			if (!(_docReceived?.NaoConsiderarUtilizacaoDoPedidoNaImportacao ?? receiptSetting.NaoConsiderarUtilizacaoDoPedido))
			{
				return;
			}

			if (!isDraft)
			{
				return;
			}

			if (document.Lines.All(c => c.BaseEntry == 0))
			{
				return;
			}

			// Math.Abs turns a negative object type into its positive DI value before the cast.
			var docType = (BoObjectTypes)Math.Abs(document.ObjType.To<int>());
			// isDraft is known true at this point, so the draft object is always the one reloaded.
			var objectType = isDraft ? BoObjectTypes.oDrafts : docType;
			var sboDoc = (Documents)sboCompany.GetBusinessObject(objectType);
			sboDoc.GetByKey(docEntry.To<int>());
			var transactionType = DocumentObjectType.GetDocTransactionType(document.ObjType);
			bool foiModificado = false;

			foiModificado = AtualizarLinhasCST(entity, sboDoc, transactionType, foiModificado);

			if (foiModificado)
			{
				sboDoc.Update();
			}
		}

		/// <summary>
		/// Returns true when any CST was assigned or when foiModificado came in true. A field still
		/// counts as modified when ObterCst finds nothing, because it is then set to string.Empty.
		/// Lines without a base entry are skipped even if their CST fields are empty.
		/// </summary>
		private static bool AtualizarLinhasCST(Entidade entity, Documents sboDoc, eTransactionType transactionType, bool foiModificado)
		{
			for (var i = 0; i < sboDoc.Lines.Count; i++)
			{
				sboDoc.Lines.SetCurrentLine(i);

				// Read before the base check because all three lookups for the line use the same
				// tax code.
				var taxCode = sboDoc.Lines.TaxCode;

				if (sboDoc.Lines.BaseEntry <= 0)
				{
					continue;
				}

				if (string.IsNullOrEmpty(sboDoc.Lines.CSTforCOFINS))
				{
					sboDoc.Lines.CSTforCOFINS = ObterCst(entity, taxCode, transactionType, TipoImpostoEnum.Cofins);
					foiModificado = true;
				}

				if (string.IsNullOrEmpty(sboDoc.Lines.CSTforPIS))
				{
					sboDoc.Lines.CSTforPIS = ObterCst(entity, taxCode, transactionType, TipoImpostoEnum.Pis);
					foiModificado = true;
				}

				if (string.IsNullOrEmpty(sboDoc.Lines.CSTforIPI))
				{
					sboDoc.Lines.CSTforIPI = ObterCst(entity, taxCode, transactionType, TipoImpostoEnum.Ipi);
					foiModificado = true;
				}
			}

			return foiModificado;
		}

		private static IEnumerable<int> ObterCategoriaDeImposto(TipoImpostoEnum taxType, Entidade entidade)
		{
			return NfTaxCategoryService.GetNotaFiscalCategoryId(taxType, entidade.ID);
		}

		/// <summary>
		/// Tries each tax category of the given tax type in the order the service returns them and
		/// returns the first non-blank CST for the tax code. Returns string.Empty when there are no
		/// categories or none gives a CST.
		/// </summary>
		private static string ObterCst(Entidade entidade, string taxCode, eTransactionType transactionType,
			TipoImpostoEnum taxType)
		{
			foreach (int categoriaId in ObterCategoriaDeImposto(taxType, entidade))
			{
				var cfopParameter = new CfopDetermination(entidade.CompanyDb, transactionType);

				string cst = cfopParameter.GetCst(taxCode, categoriaId);
				if (!string.IsNullOrWhiteSpace(cst))
				{
					return cst;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Only documents from ImportSourceEnum.Integracao are recorded; drafts are stored with the
		/// Dispensado status and documents with the Salvo status.
		/// </summary>
		private static void RegistrarHitoricoImportacao4Unity(DocReceived docReceived, Entidade entidade, Company sboCompany)
		{
			if (docReceived.ImportSource != ImportSourceEnum.Integracao)
			{
				return;
			}

			const string Dispensado = "2";
			const string Salvo = "3";
			var statusProcessado = docReceived.IsDraft ? Dispensado : Salvo;

			AtualizacoesTabelas4Unity.SalvarMonitorXML(docReceived, sboCompany, docReceived.IntegracaoId, entidade, statusProcessado);
		}

		public void VerificarVencimentoCalendarioSap(DocReceived received, Document doc, string companyDB)
		{
			var serviceCalendarioSap = new CalendarioSap.ServicoCalendarioFeriadoSap(received, companyDB);

			serviceCalendarioSap.VerificarCalendarioDeFeriadoSap(doc);
		}

		/// <summary>
		/// Skipped when the setting is off or the document has no references. The DI object is
		/// exported as XML in import/export mode, the reference XML is inserted just before the
		/// closing &lt;/BO&gt; tag, and the object is reread from the merged text. Fields set after
		/// this call are written onto the reloaded object.
		/// </summary>
		private void CarregarDocReferencia(Documents doc, Company sboCompany, Document document, ReceiptSetting setting)
		{
			if (!setting.ConsiderarDocumentoDeReferencia || !document.DocumentRefenceList.Any())
			{
				return;
			}

			var xmlReferencia = _conversorDeXmlDoDfe.ObterXmlReferencia(document);

			// These two settings stay on the company object after this call, and ObterXmlDoSapBom
			// sets them again before its own export.
			sboCompany.XmlExportType = BoXmlExportTypes.xet_ExportImportMode;
			sboCompany.XMLAsString = true;
			var xmlDocAsString = doc.GetAsXML();
			// Replace acts on every "</BO>" in the string, so the fragment is inserted before each
			// occurrence.
			xmlDocAsString = xmlDocAsString.Replace("</BO>", xmlReferencia + "</BO>");

			doc.Browser.ReadXml(xmlDocAsString, 0);
		}

		/// <summary>
		/// When the setting forbids more than one draft per purchase order, throws if open drafts
		/// based on the same order already cover the open quantity of any of this document's items.
		/// Only the base entry of the first purchase-order line is checked, which relies on all
		/// such lines sharing one order, as the comment below states.
		/// </summary>
		private void ValidarRascunho(Document document, ReceiptSetting receiptSetting, Entidade entity)
		{
			if (!receiptSetting.NaoVincularMaiDeUmEsbocoNoPedido)
			{
				return;
			}

			var linhasPedido = document.Lines.Where(c => c.BaseType == DocBaseType.oPurchaseOrders).ToList();

			if ((linhasPedido == null) || !linhasPedido.Any())
			{
				return;
			}

			// Builds the IN list of quoted item codes with single quotes doubled: codes A1 and B'2
			// give 'A1','B''2'. A null ItemCode adds ''.
			var listaItens = linhasPedido.Select(c => c.ItemCode).ToList();
			string codItem = "";

			var count = 0;
			foreach (var item in listaItens)
			{
				count++;
				if (count == listaItens.Count)
				{
					codItem = codItem + "'" + item?.Replace("'", "''") + "'";
				}
				else
				{
					codItem = codItem + "'" + item?.Replace("'", "''") + "',";
				}
			}

			var primeiraLinhaPedido = linhasPedido.First(); // Cláusula first é utilizada porque nos casos de vincular pedido, todos os itens terão o mesmo pedido base

			// DOC lists open, non-cancelled draft lines based on the order; DRF sums them per item
			// and keeps the smallest draft entry; PO sums the order's open quantity per item. The
			// outer MAX returns the largest of those per-item draft entries whose summed quantity
			// reaches the open quantity. Example: item X open 10, drafts 7 (qty 5) and 9 (qty 6)
			// give 11 >= 10, so 7 is returned.
			string query = $@"SELECT MAX(DRF.[DocEntry_Drf]) AS [DocEntry_Drf]
			        FROM 
			        (SELECT DOC.[BaseEntry],
				        DOC.[ItemCode],
				        MIN(DOC.[DocEntry_Drf]) AS [DocEntry_Drf],
				        SUM(DOC.[Qty_Doc]) AS [Qty_Doc]
				        FROM 
				        (SELECT T1.[BaseEntry],
					        T0.[DocEntry] AS [DocEntry_Drf],
					        T1.[ItemCode],
					        T1.[Quantity] AS [Qty_Doc]
					        FROM [{entity.CompanyDb}]..[ODRF] T0
				        INNER JOIN [{entity.CompanyDb}]..[DRF1] T1 ON T1.[DocEntry] = T0.[DocEntry]
				        WHERE T0.[CANCELED] = 'N'
					        AND T0.[DocStatus] = 'O'
					        AND T1.[BaseType] = 22
					        AND T1.[BaseEntry] = {primeiraLinhaPedido.BaseEntry}) DOC
				        GROUP BY Doc.[BaseEntry], Doc.[ItemCode]) DRF
					        INNER JOIN 
					        (SELECT 
						        T0.[DocEntry],
						        T1.[ItemCode],
						        SUM(T1.[OpenQty]) AS [OpenQty] 
					        FROM[{entity.CompanyDb}]..[OPOR] T0
					        INNER JOIN [{entity.CompanyDb}]..[POR1] T1 ON T0.[DocEntry] = T1.[DocEntry]
					        WHERE T0.[DocEntry] = {primeiraLinhaPedido.BaseEntry} 
                            GROUP BY T0.[DocEntry], T1.[ItemCode]) PO
						        ON PO.[DocEntry] = DRF.[BaseEntry]
						        AND PO.[ItemCode] = DRF.[ItemCode]
						        AND PO.[ItemCode] IN ({codItem})
						        WHERE DRF.[Qty_Doc] >= PO.[OpenQty] ";

			// The query uses bracketed T-SQL names and the Db..Table form; ConvertSql adapts it
			// for the active database.
			string rascunhoPedido = query.ConvertSql();

			int existeRascunho = Connection.Instance.SqlExecuteScalar<int>(rascunhoPedido);

			// A positive result is the draft number reported in the message.
			if (existeRascunho > 0)
			{
				throw new Exception($"Existem documentos de Rascunho que superam a quantidade de itens disponíveis no pedido de compra. Esboço nº {existeRascunho}.");
			}
		}
		
		/// <summary>
		/// Returns string.Empty for a blank card code without querying; otherwise returns the
		/// partner's currency field as stored.
		/// </summary>
		private static string ObterCodigoDeMoedaPN(string cardCode, string companyDB)
		{
			if (string.IsNullOrWhiteSpace(cardCode))
			{
				return string.Empty;
			}
			
			var businessPartner = B1Helper.GetBusinessPartner(cardCode, companyDB);
			return businessPartner.Currency;
		}

		/// <summary>
		/// Falls back to a default ReceiptSetting when none is stored for the entity. When the
		/// received document has a layout code, the user field list is replaced by that layout's
		/// fields, so only those fields are written by AtribuirCamposDeUsuarios.
		/// </summary>
		private ReceiptSetting ObterConfiguracoes(Entidade entity)
		{
			var configuracoes = DBInvOne.GetByKey<ReceiptSetting>(entity.ID) ?? new ReceiptSetting();

			if (!string.IsNullOrEmpty(_docReceived.CodigoLayout))
			{
				configuracoes.UserFields = _servicoCamposUsuarios.ObterCamposDeUsuariosDoLayout(_docReceived.CodigoLayout, _docReceived.CompanyId);
			}

			return configuracoes;
		}

		/// <summary>
		/// Closes base documents when the setting asks for it. Each distinct base type and entry
		/// pair is handled once, in ascending entry order. The first exception stops the remaining
		/// closes and is written only to history, because the import has already been committed.
		/// </summary>
		private void FecharPedidoRelacionado(Company sboCompany, ReceiptSetting receiptSetting, Document document)
		{
			try
			{
				if (!receiptSetting.FecharPedidoComDespesa)
				{
					return;
				}

				var documentLines = document.Lines
					.Where(a => a.BaseEntry > 0)
					.GroupBy(c => new
					{
						c.BaseType,
						c.BaseEntry
					})
					.Select(d => new Line
					{
						BaseType = d.Key.BaseType,
						BaseEntry = d.Key.BaseEntry
					})
					.OrderBy(c => c.BaseEntry)
					.ToList();

				foreach (var line in documentLines)
				{
					AtualizarDocumento(line, sboCompany);
				}
			}
			catch (Exception ex)
			{
				_histStore.AddHistoricBy(_docReceived.Id, "Erro ao fecha pedido no SAP. Err: " + ex.Message + " " + ex.StackTrace, _docReceived.StatusEnum);
			}
		}

		/// <summary>
		/// Closes a base document only when it exists and is open, all of its lines are closed, and
		/// it has at least one additional-expense row. The last two failed conditions are written
		/// to history; a missing or already closed document is skipped silently. A -2038 error on
		/// Close raises the same lock exception used by AddSboDoc.
		/// </summary>
		private void AtualizarDocumento(Line line, Company sboCompany)
		{
			var documentToClose = new Document(sboCompany.CompanyDB, line.BaseType)
			{
				DocEntry = line.BaseEntry
			};

			if (!documentToClose.GetByKey() || (documentToClose.DocStatus == eDocStatus.Closed))
			{
				return;
			}

			documentToClose.FillLines();

			if (documentToClose.Lines.Any(c => c.LineStatus != eDocStatus.Closed))
			{
				_histStore.AddHistoricBy(_docReceived.Id, "Linha do documento base não se encontra totalmente encerrada no SAP para fechamento.", _docReceived.StatusEnum);
				return;
			}

			if (!ExisteDespesasNaLinha(documentToClose))
			{
				_histStore.AddHistoricBy(_docReceived.Id, "Não Existe despesa no Documento Base.", _docReceived.StatusEnum);
				return;
			}

			// The closing goes through the DI API object, not the Document wrapper used for the
			// checks above.
			var docType = (BoObjectTypes)Math.Abs(line.BaseType.To<int>());
			var sboDoc = (Documents)sboCompany.GetBusinessObject(docType);
			sboDoc.GetByKey(line.BaseEntry);

			if (sboDoc.Close() != 0)
			{
				var lastErrorCode = sboCompany.GetLastErrorCode();
				if (-2038 == lastErrorCode)
				{
					throw new ExceptionSapDi(lastErrorCode, "Lock de registro");
				}

				sboCompany.ThrowLastError("Erro ao tentar inserir um documento através do Xml");
			}
		}

		/// <summary>
		/// Looks up the additional-expense line table of the document's type by DocEntry and
		/// returns true when at least one row exists.
		/// </summary>
		private bool ExisteDespesasNaLinha(Document doc)
		{
			var documentLinesAdditionalExpenses = new DocumentLinesAdditionalExpenses(doc.DBName, doc.ObjType);
			var query = new TableQuery(documentLinesAdditionalExpenses);

			query.Where.Add(new QueryParam(documentLinesAdditionalExpenses.Collumns[DocumentLinesAdditionalExpenses.FieldsName.DocEntry], doc.DocEntry));
			var documentDocumentLinesAdditionalExpenses = documentLinesAdditionalExpenses.FillCollection<DocumentLinesAdditionalExpenses>(query).FirstOrDefault();

			return documentDocumentLinesAdditionalExpenses != null;
		}

		/// <summary>
		/// When carregarAnexosDoDocumentoBase is set, base-document attachments are merged into
		/// listAttach, skipping entries with the same file name and path. One Attachments2 record
		/// is then added with every attachment flagged CopiarParaDocumentoDestino, and its key is
		/// stored in doc.AttachmentEntry. Nothing is created when no attachment is flagged or the
		/// business object cannot be obtained.
		/// </summary>
		private void AddAttachments(Company sboCompany, List<DocReceivedAttach> listAttach, Document document, Entidade entity, Documents doc, bool carregarAnexosDoDocumentoBase)
		{
			if (carregarAnexosDoDocumentoBase)
			{
				foreach (DocReceivedAttach anexo in ObterAnexosDoDocumentoBase(document, entity))
				{
					if (listAttach.Any(c => (c.FileName == anexo.FileName) && (c.FilePath == anexo.FilePath)))
					{
						continue;
					}

					listAttach.Add(anexo);
				}
			}

			var anexosComDestino = listAttach.Where(c => c.CopiarParaDocumentoDestino).ToList();
			if (!anexosComDestino.Any())
			{
				return;
			}

			var attachs2 = sboCompany.GetBusinessObject(BoObjectTypes.oAttachments2) as Attachments2;
			if (attachs2 == null)
			{
				return;
			}

			try
			{
				foreach (var anexo in anexosComDestino)
				{
					// Each attachment fills the current attachment line and then Add opens a new
					// one, so every flagged file becomes its own line.
					attachs2.Lines.SourcePath = anexo.FilePath;
					attachs2.Lines.FileName = anexo.FileName;
					// DI wants the extension without the dot: ".pdf" becomes "pdf".
					attachs2.Lines.FileExtension = anexo.FileExt.Replace(".", "");
					attachs2.Lines.FreeText = anexo.TextoLivre;
					// Override lets the file replace one with the same name in the attachment
					// folder.
					attachs2.Lines.Override = BoYesNoEnum.tYES;
					attachs2.Lines.Add();
				}

				// A failed Add throws with the DI error description; doc is left without an
				// attachment link.
				if (attachs2.Add() != 0)
				{
					sboCompany.ThrowLastError(sboCompany.GetLastErrorDescription());
				}

				var attachmentEntry = sboCompany.GetNewObjectKey().To<int>();
				doc.AttachmentEntry = attachmentEntry;
			}
			finally
			{
				if (attachs2 != null && Marshal.IsComObject(attachs2))
				{
					Marshal.FinalReleaseComObject(attachs2);
				}
			}
		}

		/// <summary>
		/// Returns attachments of every distinct base document referenced by the lines, one query
		/// per base type and entry pair; files that do not exist on disk are left out.
		/// </summary>
		public List<DocReceivedAttach> ObterAnexosDoDocumentoBase(Document document, Entidade entity)
		{
			var listAttach = new List<DocReceivedAttach>();

			var documentLines = document.Lines
				.Where(c => c.BaseEntry > 0)
				.GroupBy(c => new
				{
					c.BaseType,
					c.BaseEntry
				})
				.Select(c => c.First())
				.ToList();

			foreach (var line in documentLines)
			{
				AddAnexoBase(line, listAttach, entity);
			}

			return listAttach;
		}

		/// <summary>
		/// Adds the base document's attachments whose file exists at path plus name plus extension
		/// (directory "dir", name "nota", extension ".pdf" give dir\nota.pdf on Windows) and that
		/// are not already listed by name and path. Any exception is logged at debug level and
		/// swallowed, so that base document contributes no attachments.
		/// </summary>
		private void AddAnexoBase(Line line, List<DocReceivedAttach> listAttach, Entidade entity)
		{
			try
			{
				var anexos = ObterNovosAnexos(line, entity);
				if (!anexos.Any())
				{
					return;
				}

				foreach (var anexo in anexos)
				{
					var anexoCompleto = Path.Combine(anexo.FilePath, anexo.FileName + anexo.FileExt);

					if (!File.Exists(anexoCompleto) || listAttach.Any(c => (c.FileName == anexo.FileName) && (c.FilePath == anexo.FilePath)))
					{
						continue;
					}

					listAttach.Add(anexo);
				}
			}
			catch (Exception exp)
			{
				Log.Debug("Erro ao carregar os anexos do documento base: " + exp.Message);
			}
		}

		/// <summary>
		/// Reads the attachment lines of a base document: the header table is "O" plus the type's
		/// table suffix, joined to OATC and ATC1 on the attachment entry. FilePath takes the target
		/// path, not the source path; FileExt gets a leading dot so it can be appended to FileName;
		/// CopyToTrgt equal to "Y" in any case sets the copy flag. Names are quoted by the dialect,
		/// so no ConvertSql is needed.
		/// </summary>
		private List<DocReceivedAttach> ObterNovosAnexos(Line line, Entidade entity)
		{
			var anexos = new List<DocReceivedAttach>();
			var prefix = DocumentObjectType.GetTableNameSufix(line.BaseType);

			ISqlQueryGenerator dialect = SqlDialectFactory.Generator;
			var ordDbName = dialect.MakeFullTableName(entity.CompanyDb, "O" + prefix);
			var oatdbName = dialect.MakeFullTableName(entity.CompanyDb, "OATC");
			var atcdbName = dialect.MakeFullTableName(entity.CompanyDb, "ATC1");

			string query = "Select T0." + dialect.SetQuote("AtcEntry") +
			               ", T1." + dialect.SetQuote("AbsEntry") +
			               ", T2." + dialect.SetQuote("srcPath") +
			               ", T2." + dialect.SetQuote("trgtPath") +
			               ", T2." + dialect.SetQuote("FileName") +
			               ", T2." + dialect.SetQuote("FileExt") +
			               ", T2." + dialect.SetQuote("CopyToTrgt") +
			               ", T2." + dialect.SetQuote("FreeText") +
			               " From " + ordDbName + " T0 Inner Join " + oatdbName + " T1 On T0." + dialect.SetQuote("AtcEntry") + " = T1." + dialect.SetQuote("AbsEntry") +
			               " Inner Join " + atcdbName + " T2 On T1." + dialect.SetQuote("AbsEntry") + " = T2." + dialect.SetQuote("AbsEntry") + " " +
			               $"Where T0.{dialect.SetQuote("DocEntry")} = {line.BaseEntry} ";

			var retorno = Connection.Instance.SqlServerQuery(query);
			if (retorno.Rows.Count <= 0)
			{
				return anexos;
			}

			anexos = retorno.AsEnumerable()
				.Select(item =>
					new DocReceivedAttach
					{
						FilePath = item.IsNull("trgtPath") ? string.Empty : item.Field<string>("trgtPath"),
						FileName = item.IsNull("FileName") ? string.Empty : item.Field<string>("FileName"),
						FileExt = item.IsNull("FileExt") ? string.Empty : "." + item.Field<string>("FileExt"),
						DateAdd = DateTime.Now.Date,
						TextoLivre = item.IsNull("FreeText") ? string.Empty : item.Field<string>("FreeText"),
						CopiarParaDocumentoDestino = !item.IsNull("CopyToTrgt") && item["CopyToTrgt"].ToString().Trim().Equals("Y", StringComparison.OrdinalIgnoreCase)
					}).ToList();

			return anexos;
		}

		/// <summary>
		/// Sets the user field "U_" + userField on the DI object. A null value leaves the field
		/// untouched. If the direct assignment throws a COMException, the value is retried as an
		/// invariant-culture string, so 12.5m becomes "12.5". Any failure of the lookup or the
		/// retry is written to the history of _docReceived and not rethrown, so a missing user
		/// field does not stop the import.
		/// </summary>
		private static void FillUserField(UserFields userFields, string userField, object value)
		{
			try
			{
				if (value == null)
				{
					return;
				}

				var field = userFields.Fields.Item("U_" + userField);
				try
				{
					field.Value = value;
				}
				catch (COMException)
				{
					field.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
				}
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				string message = "Erro ao tentar atribuir o campo [" + userField + "] é possível que o campo tenha sido criado recentemente. Por favor, reinicie o SAP. Erro: " + ex.Message;
				_histStore.AddHistoricBy(_docReceived.Id, message, _docReceived.StatusEnum);
			}
			catch (Exception ex)
			{
				string message = "Erro ao tentar atribuir o campo [" + userField + "] verifique se o campo de usuário existe. Erro: " + ex.Message;
				_histStore.AddHistoricBy(_docReceived.Id, message, _docReceived.StatusEnum);
			}
		}

		/// <summary>
		/// Copies the header, lines, down payments, remarks, sequence, tax extension, addresses and
		/// user fields of doc onto sboDoc. The order matters: currency and rate are set before
		/// installments and lines, which are converted with that rate. Besides sboDoc, it may
		/// change doc.Project, the lines' batch and serial lists, and docReceived.TipoDocBase and
		/// DocBaseEntry.
		/// </summary>
		private static void FillDoc(
			Documents sboDoc,
			Document doc,
			Entidade entity,
			ReceiptSetting receiptSetting,
			string payToCode,
			DocReceived docReceived,
			Company sboCompany)
		{
			// Must run before the lines are filled, because PreencherLinha copies doc.Project to
			// every line.
			CarregarProjectCode(doc, receiptSetting, entity, docReceived);

			var inOrOut = docReceived.InOrOut;
			var modelo = docReceived.Modelo;
			// ICMS categories are looked up once per document and reused by every line to choose
			// which tax amounts become ICMS expenses.
			var categoriesForIcms = NfTaxCategoryService.GetNotaFiscalCategoryId(TipoImpostoEnum.Icms, entity.ID);
			var servicoDeDespesaDeIpi = new ServicoDeDespesaAdicionalDeIpi(entity, doc);
			var servicoDeVinculoDaDespesa = new ServicoDeVinculoDaDespesaComDocumentoBase(entity);

			sboDoc.CardCode = doc.CardCode;
			sboDoc.CardName = doc.CardName;
			sboDoc.PaymentMethod = doc.PeyMethod;

			// Zero values in the Document mean "not informed" and leave the DI default in place;
			// the same rule applies to SlpCode and BPLId below.
			if (doc.GroupNum != 0)
			{
				sboDoc.PaymentGroupCode = doc.GroupNum;
			}

			if (!string.IsNullOrEmpty(doc.NumAtCard))
			{
				sboDoc.NumAtCard = doc.NumAtCard;
			}

			sboDoc.DocDate = doc.DocDate;
			sboDoc.DocDueDate = doc.DocDueDate;
			sboDoc.TaxDate = doc.TaxDate;

			if (doc.SlpCode != 0)
			{
				sboDoc.SalesPersonCode = doc.SlpCode;
			}

			sboDoc.TaxExtension.NFRef = doc.TaxExtension.NfRef;

			if (doc.BPLId != 0)
			{
				sboDoc.BPL_IDAssignedToInvoice = doc.BPLId;
			}

			if (!string.IsNullOrEmpty(doc.Project) && (doc.Project != "0"))
			{
				sboDoc.Project = doc.Project;
			}

			// Currency must be set before installments and lines, which read DocCurrency and
			// DocRate.
			PreencherMoeda(sboDoc, doc, entity, receiptSetting);
			AddInstallments(sboDoc, doc, receiptSetting, docReceived);
			double taxaDeCambio = ObterTaxaDeCambioDaLinha(sboDoc);

			// A DI line collection starts with one current line, so Add is called only before the
			// second and later lines; the same pattern is used for down payments, batches,
			// serials, expenses and installments.
			var firstLine = true;
			var considerarCstIcmsXml = receiptSetting.DeveConsiderarCstIcmsDoXml(modelo);
			var considerarUmComercialDoXmlNaNota = receiptSetting.ConsiderarUmComercialDoXmlNaNota && !docReceived.XmlTypeEnum.IsCte();
			// Shared by every line and by the header so that each base-document row is queried
			// only once during FillDoc.
			var cacheDeCamposUsuarioDosDocumentosBase = new Dictionary<string, Dictionary<string, object>>();
			foreach (Line line in doc.Lines)
			{
				if (firstLine)
				{
					firstLine = false;
				}
				else
				{
					sboDoc.Lines.Add();
				}

				PreencherLinha(sboDoc, doc, entity, line, categoriesForIcms, servicoDeDespesaDeIpi, servicoDeVinculoDaDespesa, considerarCstIcmsXml, considerarUmComercialDoXmlNaNota, inOrOut, receiptSetting, docReceived, taxaDeCambio.To<decimal>());

				// The rate is set per line only for a foreign currency with a positive document
				// rate, because ObterTaxaDeCambioDaLinha returns 0 otherwise.
				if (taxaDeCambio > 0)
				{
					sboDoc.Lines.Rate = taxaDeCambio;
				}

				AtribuirCamposDeUsuarios(sboDoc.Lines.UserFields, line.Collumns, receiptSetting, entity, porLinha: true);
				AplicarCamposUsuarioLinhaDoDocumentoBaseNoSap(sboDoc.Lines.UserFields, line, entity.CompanyDb, line.Collumns, cacheDeCamposUsuarioDosDocumentosBase, receiptSetting);
			}

			var firstDownPaymentLine = true;
			foreach (var downPaymentLine in doc.DownPaymentsToDraw)
			{
				if (firstDownPaymentLine)
				{
					firstDownPaymentLine = false;
				}
				else
				{
					sboDoc.DownPaymentsToDraw.Add();
				}

				sboDoc.DownPaymentsToDraw.DocEntry = downPaymentLine.DocEntry;
				sboDoc.DownPaymentsToDraw.AmountToDraw = downPaymentLine.DrawnSum.To<double>();
			}

			if (!string.IsNullOrEmpty(doc.Comments))
			{
				// Comments are trimmed and cut to 254 characters before being sent.
				sboDoc.Comments = doc.Comments.SafeTrim().MaxLength(254);
			}

			if (!string.IsNullOrWhiteSpace(doc.Header))
			{
				sboDoc.OpeningRemarks = doc.Header;
			}

			if (!string.IsNullOrWhiteSpace(doc.Footer))
			{
				sboDoc.ClosingRemarks = doc.Footer;
			}

			sboDoc.SequenceCode = doc.SeqCode;
			sboDoc.SequenceSerial = doc.Serial;
			sboDoc.SeriesString = doc.SeriesStr;
			sboDoc.SubSeriesString = doc.SubStr;
			sboDoc.SequenceModel = doc.Model.To<int>().ToString(CultureInfo.InvariantCulture);

			// For model 62 the model written is the SAP code configured for the entity instead of
			// the XML value.
			if (docReceived.Modelo == "62")
			{
				sboDoc.SequenceModel = CarregarModeloDoSap(entity);
			}

			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.Carrier))
			{
				sboDoc.TaxExtension.Carrier = doc.TaxExtension.Carrier;
			}

			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.Incoterms))
			{
				sboDoc.TaxExtension.Incoterms = doc.TaxExtension.Incoterms;
			}

			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.Vehicle))
			{
				sboDoc.TaxExtension.Vehicle = doc.TaxExtension.Vehicle;
			}

			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.VidState))
			{
				sboDoc.TaxExtension.VehicleState = doc.TaxExtension.VidState;
			}

			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.Carrier))
			{
				sboDoc.TaxExtension.Carrier = doc.TaxExtension.Carrier;
			}

			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.PackDesc))
			{
				sboDoc.TaxExtension.PackDescription = doc.TaxExtension.PackDesc;
			}

			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.QoP))
			{
				sboDoc.TaxExtension.PackQuantity = doc.TaxExtension.QoP.To<int>();
			}

			if (doc.TaxExtension.NoSU != 0)
			{
				sboDoc.TaxExtension.ShipUnitNo = doc.TaxExtension.NoSU;
			}

			if (doc.TaxExtension.NetWeight != 0)
			{
				sboDoc.TaxExtension.NetWeight = doc.TaxExtension.NetWeight.To<double>();
			}

			if (doc.TaxExtension.GrsWeight != 0)
			{
				sboDoc.TaxExtension.GrossWeight = doc.TaxExtension.GrsWeight.To<double>();
			}

			if (receiptSetting.ValidarEndIeDocBase && !string.IsNullOrWhiteSpace(doc.TaxExtension.TaxId1))
			{
				sboDoc.TaxExtension.TaxId1 = doc.TaxExtension.TaxId1;
			}

			// Either the IE address validation setting with a non-blank payToCode argument, or
			// IE-based address identification (even with a blank argument), makes the argument the
			// PayToCode and skips both FillAddress and doc.PayToCode.
			var isPayToCodeSettingON = (receiptSetting.ValidarEndIeDocBase && !string.IsNullOrWhiteSpace(payToCode)) || receiptSetting.IdentificarEnderecoPnPorIe;

			if (isPayToCodeSettingON)
			{
				sboDoc.PayToCode = payToCode;
			}
			else
			{
				FillAddress(sboDoc, doc);
			}

			if (!string.IsNullOrWhiteSpace(doc.ShipToCode))
			{
				sboDoc.ShipToCode = doc.ShipToCode;
			}

			if (!isPayToCodeSettingON)
			{
				if (!string.IsNullOrWhiteSpace(doc.PayToCode))
				{
					sboDoc.PayToCode = doc.PayToCode;
				}
			}

			// MainUsage is written only when its text is non-blank and its numeric value is not 0.
			if ((doc.TaxExtension.MainUsage.ToString(CultureInfo.InvariantCulture).Trim() != string.Empty) &&
			    (doc.TaxExtension.MainUsage.To<int>() != 0))
			{
				sboDoc.TaxExtension.MainUsage = doc.TaxExtension.MainUsage.To<int>();
			}

			if (!string.IsNullOrWhiteSpace(doc.JrnlMemo))
			{
				// The journal memo is cut to 50 characters.
				sboDoc.JournalMemo = doc.JrnlMemo.MaxLength(50);
			}

			// After the loop the current DI line is the last one filled, so this records the base
			// type and entry of the last line on docReceived.
			if (sboDoc.Lines.BaseEntry > 0)
			{
				docReceived.TipoDocBase = sboDoc.Lines.BaseType;
				docReceived.DocBaseEntry = sboDoc.Lines.BaseEntry;
			}

			// Header user fields come first from the layout settings, then from the base document
			// for fields the Document has no value for.
			AtribuirCamposDeUsuarios(sboDoc.UserFields, doc.Collumns, receiptSetting, entity);
			AplicarCamposUsuarioCabecalhoDoDocumentoBaseNoSap(sboDoc.UserFields, doc, entity.CompanyDb, cacheDeCamposUsuarioDosDocumentosBase, receiptSetting);
		}

		/// <summary>
		/// Enabled only by ConsiderarTodosCamposUsuarioSapB1. The header user fields of the base
		/// document of the first line that has one are copied to the DI header, except for fields
		/// the Document already holds with a non-null value.
		/// </summary>
		private static void AplicarCamposUsuarioCabecalhoDoDocumentoBaseNoSap(UserFields userFields, Document doc, string companyDb, Dictionary<string, Dictionary<string, object>> cache, ReceiptSetting receiptSetting)
		{
			if (!receiptSetting.ConsiderarTodosCamposUsuarioSapB1)
			{
				return;
			}

			var documentoBase = doc.Lines.FirstOrDefault(c => (c.BaseEntry > 0) && (c.BaseType != DocBaseType.None));
			if (documentoBase == null)
			{
				return;
			}

			var valores = ObterCamposUsuarioDoDocumentoBase(companyDb, documentoBase.BaseType, documentoBase.BaseEntry, null, cache);

			PreencherCamposUsuarioNoSap(userFields, doc.Collumns, valores);
		}

		/// <summary>
		/// Copies the user fields of the line's base-document line to the current DI line, except
		/// for fields the line already holds with a non-null value. A history entry lists the
		/// values found or says none were found; since both FillDoc and
		/// ReaplicarCamposUsuarioDoDocumentoBaseNoSap call this, a line can get two entries per
		/// import.
		/// </summary>
		private static void AplicarCamposUsuarioLinhaDoDocumentoBaseNoSap(UserFields userFields, Line line, string companyDb, List<TableAdapterField> collumns, Dictionary<string, Dictionary<string, object>> cache, ReceiptSetting receiptSetting)
		{
			if (!receiptSetting.ConsiderarTodosCamposUsuarioSapB1)
			{
				return;
			}

			if (line.BaseEntry <= 0 || line.BaseType == DocBaseType.None)
			{
				return;
			}

			var valores = ObterCamposUsuarioDoDocumentoBase(companyDb, line.BaseType, line.BaseEntry, line.BaseLine, cache);
			if (valores.Count > 0 && _docReceived != null)
			{
				var camposFormatados = string.Join(", ", valores.Select(v => $"{v.Key}={v.Value}"));
				_histStore.AddHistoricBy(_docReceived.Id, $"Campos de usuário do documento base (linha {line.BaseLine}): {camposFormatados}", _docReceived.StatusEnum);
			}
			else if (_docReceived != null)
			{
				// Line tables are the type's table suffix plus "1", used here only to name the
				// source in the message.
				var tabelaOrigem = DocumentObjectType.GetTableNameSufix(line.BaseType) + "1";
				_histStore.AddHistoricBy(_docReceived.Id, $"Nenhum campo de usuário preenchido no documento base [{tabelaOrigem}] DocEntry={line.BaseEntry} LineNum={line.BaseLine}", _docReceived.StatusEnum);
			}

			PreencherCamposUsuarioNoSap(userFields, collumns, valores);
		}

		/// <summary>
		/// Pairs DI line i with document.Lines[i], relying on FillDoc having created the DI lines
		/// in the same order. A fresh cache is used, so every base line is queried again.
		/// </summary>
		private static void ReaplicarCamposUsuarioDoDocumentoBaseNoSap(Documents sboDoc, Document document, string companyDb, ReceiptSetting receiptSetting)
		{
			if (!receiptSetting.ConsiderarTodosCamposUsuarioSapB1)
			{
				return;
			}

			var cache = new Dictionary<string, Dictionary<string, object>>();
			for (var i = 0; i < document.Lines.Count; i++)
			{
				sboDoc.Lines.SetCurrentLine(i);

				var documentLine = document.Lines[i];
				AplicarCamposUsuarioLinhaDoDocumentoBaseNoSap(sboDoc.Lines.UserFields, documentLine, companyDb, documentLine.Collumns, cache, receiptSetting);
			}
		}

		/// <summary>
		/// After Add, writes base-line user field values straight into the line table of the new
		/// document (DRF1 for drafts, else suffix plus "1") with one UPDATE per line. LineNum is
		/// taken as the index i in document.Lines. Fields the line already holds with a non-null
		/// value are left out. A failing line is written to history, or to the log without a
		/// DocReceived, and the loop continues.
		/// </summary>
		private void AtualizarCamposUsuarioDoDocumentoBaseNoBanco(int docEntry, Document document, string companyDb, bool isDraft, ReceiptSetting receiptSetting)
		{
			if (!receiptSetting.ConsiderarTodosCamposUsuarioSapB1)
			{
				return;
			}

			var tabelaLinha = isDraft ? "DRF1" : DocumentObjectType.GetTableNameSufix(document.ObjType) + "1";
			var cache = new Dictionary<string, Dictionary<string, object>>();
			var dialect = SqlDialectFactory.Generator;
			var tabelaDestino = dialect.MakeFullTableName(companyDb, tabelaLinha);

			for (var i = 0; i < document.Lines.Count; i++)
			{
				var documentLine = document.Lines[i];
				if (documentLine.BaseEntry <= 0 || documentLine.BaseType == DocBaseType.None)
				{
					continue;
				}

				var valores = ObterCamposUsuarioDoDocumentoBase(companyDb, documentLine.BaseType, documentLine.BaseEntry, documentLine.BaseLine, cache);
				var valoresParaAplicar = FiltrarValoresCamposUsuarioParaAplicacao(documentLine.Collumns, valores);
				if (valoresParaAplicar.Count == 0)
				{
					continue;
				}

				try
				{
					// Each pair becomes a quoted U_ column assignment: key Lote with value "A'1"
					// gives the quoted U_Lote = 'A''1'.
					var atribuicoes = valoresParaAplicar.Select(v => dialect.SetQuote("U_" + v.Key) + " = " + FormatarValorSqlCampoUsuario(v.Value));
					var sql = "Update " + tabelaDestino + " Set " + string.Join(", ", atribuicoes) + " " +
							  $"Where {dialect.SetQuote("DocEntry")} = {docEntry} " +
							  $"And {dialect.SetQuote("LineNum")} = {i}";

					Connection.Instance.SqlServerExecute(sql);

					if (_docReceived != null)
					{
						var camposFormatados = string.Join(", ", valoresParaAplicar.Select(v => $"{v.Key}={v.Value}"));
						_histStore.AddHistoricBy(_docReceived.Id, $"Campos de usuário gravados no documento [{tabelaLinha}] linha {i}: {camposFormatados}", _docReceived.StatusEnum);
					}
				}
				catch (Exception ex)
				{
					var message = $"Erro ao gravar campos de usuário no documento [{tabelaLinha}] linha {i}. Erro: {ex.Message}";
					if (_docReceived != null)
					{
						_histStore.AddHistoricBy(_docReceived.Id, message, _docReceived.StatusEnum);
					}
					else
					{
						Log.Error(message, ex);
					}
				}
			}
		}

		/// <summary>
		/// Returns a case-insensitive dictionary without the keys that some column already holds
		/// with a non-null value. A null or empty input gives an empty dictionary; a null column
		/// list returns valores itself, not a copy.
		/// </summary>
		private static Dictionary<string, object> FiltrarValoresCamposUsuarioParaAplicacao(List<TableAdapterField> collumns, Dictionary<string, object> valores)
		{
			if ((valores == null) || (valores.Count == 0))
			{
				return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			}

			if (collumns == null)
			{
				return valores;
			}

			return valores
				.Where(v => !collumns.Any(c => c.Name.Equals(v.Key, StringComparison.OrdinalIgnoreCase) && (c.Value != null)))
				.ToDictionary(v => v.Key, v => v.Value, StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Renders a value as a SQL literal: null gives NULL, "a'b" gives 'a''b', dates keep only
		/// the day as 'yyyy-MM-dd', true gives 'Y', and numbers use the invariant culture, so 3.5m
		/// gives 3.5.
		/// </summary>
		private static string FormatarValorSqlCampoUsuario(object valor)
		{
			if (valor == null)
			{
				return "NULL";
			}

			if (valor is string stringValue)
			{
				return "'" + stringValue.Replace("'", "''") + "'";
			}

			if (valor is DateTime dateTimeValue)
			{
				return $"'{dateTimeValue:yyyy-MM-dd}'";
			}

			if (valor is bool boolValue)
			{
				return boolValue ? "'Y'" : "'N'";
			}

			return Convert.ToString(valor, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Writes each value through FillUserField unless a column of the same name
		/// (case-insensitive) already has a non-null value; with a null column list every value is
		/// written.
		/// </summary>
		private static void PreencherCamposUsuarioNoSap(UserFields userFields, List<TableAdapterField> collumns, Dictionary<string, object> valores)
		{
			if ((valores == null) || (valores.Count == 0))
			{
				return;
			}

			foreach (var valor in valores)
			{
				if ((collumns == null) || !collumns.Any(c => c.Name.Equals(valor.Key, StringComparison.OrdinalIgnoreCase) && (c.Value != null)))
				{
					FillUserField(userFields, valor.Key, valor.Value);
				}
			}
		}

		/// <summary>
		/// Works on the Document before conversion: base-document user fields not yet present as
		/// columns are added as typed TableAdapterFields, header values from the base of the first
		/// line with a base and line values from each line's own base line. Unlike
		/// PreencherCamposUsuarioNoSap, an existing column is kept even when its value is null.
		/// </summary>
		public static void PreencherCamposUsuarioDoDocumentoBaseNoDocumento(Document doc, ReceiptSetting receiptSetting, string companyDb)
		{
			if (!receiptSetting.ConsiderarTodosCamposUsuarioSapB1)
			{
				return;
			}

			var documentoBase = doc.Lines.FirstOrDefault(c => (c.BaseEntry > 0) && (c.BaseType != DocBaseType.None));
			if (documentoBase == null)
			{
				return;
			}

			var cache = new Dictionary<string, Dictionary<string, object>>();
			var tabelaCabecalho = ObterTabelaCabecalhoPorObjType(doc.ObjType);
			var tabelaLinha = ObterTabelaLinhaPorObjType(doc.ObjType);
			var valoresCabecalho = ObterCamposUsuarioDoDocumentoBase(companyDb, documentoBase.BaseType, documentoBase.BaseEntry, null, cache);
			AdicionarValoresNasCollumns(doc.Collumns, valoresCabecalho, companyDb, tabelaCabecalho);

			var linhasComDocumentoBase = doc.Lines.Where(c => (c.BaseEntry > 0) && (c.BaseType != DocBaseType.None));
			foreach (var linha in linhasComDocumentoBase)
			{
				var valoresLinha = ObterCamposUsuarioDoDocumentoBase(companyDb, linha.BaseType, linha.BaseEntry, linha.BaseLine, cache);
				AdicionarValoresNasCollumns(linha.Collumns, valoresLinha, companyDb, tabelaLinha);
			}
		}

		/// <summary>
		/// A table suffix X gives the header table OX; ObterTabelaLinhaPorObjType gives X1 for the
		/// same suffix.
		/// </summary>
		private static string ObterTabelaCabecalhoPorObjType(DocBaseType objType)
		{
			return "O" + DocumentObjectType.GetTableNameSufix(objType);
		}

		private static string ObterTabelaLinhaPorObjType(DocBaseType objType)
		{
			return DocumentObjectType.GetTableNameSufix(objType) + "1";
		}

		/// <summary>
		/// Adds one column per value whose name is not already present. A field whose metadata
		/// cannot be found is reported to history, or to the log without a DocReceived, and skipped
		/// without stopping the others.
		/// </summary>
		private static void AdicionarValoresNasCollumns(List<TableAdapterField> collumns, Dictionary<string, object> valores, string companyDb, string tableName)
		{
			if ((collumns == null) || (valores == null) || (valores.Count == 0))
			{
				return;
			}

			foreach (var valor in valores)
			{
				if (collumns.Any(c => c.Name.Equals(valor.Key, StringComparison.OrdinalIgnoreCase)))
				{
					continue;
				}

				try
				{
					var coluna = CriarCampoDeUsuario(companyDb, tableName, valor.Key);
					coluna.Value = valor.Value;
					collumns.Add(coluna);
				}
				catch (Exception ex)
				{
					var message = "Erro ao preparar o campo de usuário [" + valor.Key + "] do documento base. Erro: " + ex.Message;
					if (_docReceived != null)
					{
						_histStore.AddHistoricBy(_docReceived.Id, message, _docReceived.StatusEnum);
					}
					else
					{
						Log.Error(message, ex);
					}
				}
			}
		}

		/// <summary>
		/// Throws when no metadata exists in either source, which AdicionarValoresNasCollumns turns
		/// into a history entry.
		/// </summary>
		private static TableAdapterField CriarCampoDeUsuario(string companyDb, string tableName, string nomeDoCampo)
		{
			var metadado = ObterMetadadoCampoDeUsuario(companyDb, tableName, nomeDoCampo);
			if (metadado == null)
			{
				throw new Exception("Campo de usuário [" + nomeDoCampo + "] não encontrado na tabela [" + tableName + "].");
			}

			return new TableAdapterField(nomeDoCampo, metadado.Descricao, metadado.Tipo);
		}

		/// <summary>
		/// Tries the B1Helper user field lookup first; any exception there falls back to reading
		/// CUFD directly.
		/// </summary>
		private static MetadadoCampoDeUsuario ObterMetadadoCampoDeUsuario(string companyDb, string tableName, string nomeDoCampo)
		{
			try
			{
				var userField = B1Helper.GetUserField(tableName, nomeDoCampo, companyDb);
				return new MetadadoCampoDeUsuario(userField.Descr, ConverterEditType(userField.EditType));
			}
			catch
			{
				return ObterMetadadoCampoDeUsuarioPorCufd(companyDb, tableName, nomeDoCampo);
			}
		}

		/// <summary>
		/// Reads the edit type and description from CUFD for the table and alias. Returns null with
		/// no row; a null description falls back to the field name.
		/// </summary>
		private static MetadadoCampoDeUsuario ObterMetadadoCampoDeUsuarioPorCufd(string companyDb, string tableName, string nomeDoCampo)
		{
			var dialect = SqlDialectFactory.Generator;
			var cufdTable = dialect.MakeFullTableName(companyDb, "CUFD");
			string query = "Select " + dialect.SetQuote("EditType") + " as " + dialect.SetQuote("EditType") +
			               ", " + dialect.SetQuote("Descr") + " as " + dialect.SetQuote("Descr") +
			               " From " + cufdTable +
			               " Where " + dialect.SetQuote("TableID") + " = '" + tableName + "'" +
			               " And " + dialect.SetQuote("AliasID") + " = '" + nomeDoCampo + "'";

			DataTable dataTable = Connection.Instance.SqlServerQuery(query);
			if (dataTable.Rows.Count == 0)
			{
				return null;
			}

			var row = dataTable.Rows[0];
			var editType = row.IsNull("EditType") ? string.Empty : row.Field<string>("EditType");

			return new MetadadoCampoDeUsuario(
				row.IsNull("Descr") ? nomeDoCampo : row.Field<string>("Descr"),
				ConverterEditType(editType));
		}

		/// <summary>
		/// Maps the edit type: "D" gives Date, "B" gives Decimal, "N" gives Int32, and anything
		/// else, including an empty string, gives String.
		/// </summary>
		private static DbType ConverterEditType(string editType)
		{
			switch (editType)
			{
				case "D":
					return DbType.Date;

				case "B":
					return DbType.Decimal;

				case "N":
					return DbType.Int32;

				default:
					return DbType.String;
			}
		}

		/// <summary>
		/// Reads the header row (O plus suffix) when baseLine is null, else the line row (suffix
		/// plus 1) filtered by LineNum. Only U_ columns with a meaningful value are kept, keyed
		/// without the prefix and case-insensitive. A query error is reported and an empty
		/// dictionary is cached, so it is not retried with the same cache.
		/// </summary>
		private static Dictionary<string, object> ObterCamposUsuarioDoDocumentoBase(string companyDb, DocBaseType baseType, int baseEntry, int? baseLine, Dictionary<string, Dictionary<string, object>> cache)
		{
			var prefixoTabela = DocumentObjectType.GetTableNameSufix(baseType);
			var nomeTabela = baseLine.HasValue ? prefixoTabela + "1" : "O" + prefixoTabela;
			var chaveCache = $"{baseType}|{baseEntry}|{(baseLine.HasValue ? baseLine.Value.ToString() : "H")}|{nomeTabela}";

			if (cache.TryGetValue(chaveCache, out var cached))
			{
				return cached;
			}

			var valores = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

			try
			{
				var dialect = SqlDialectFactory.Generator;
				var caminhoTabela = dialect.MakeFullTableName(companyDb, nomeTabela);
				var whereLinha = baseLine.HasValue
					? $" And {dialect.SetQuote("LineNum")} = {baseLine.Value}"
					: string.Empty;

				string query = "Select * From " + caminhoTabela + " " +
							   $"Where {dialect.SetQuote("DocEntry")} = {baseEntry}" + whereLinha;

				DataTable dataTable = Connection.Instance.SqlServerQuery(query);
				if (dataTable.Rows.Count > 0)
				{
					// Only the first row is used; a missing base row yields an empty dictionary.
					DataRow row = dataTable.Rows[0];
					foreach (DataColumn coluna in dataTable.Columns)
					{
						if (!coluna.ColumnName.StartsWith("U_", StringComparison.OrdinalIgnoreCase) || row.IsNull(coluna))
						{
							continue;
						}

						object valor = row[coluna];
						if (!CampoUsuarioPossuiValor(valor))
						{
							continue;
						}

						// Strips "U_", so U_Lote is stored as Lote, matching the names
						// FillUserField and the columns use.
						string nomeSemPrefixo = coluna.ColumnName.Substring(2);
						valores[nomeSemPrefixo] = valor;
					}
				}
			}
			catch (Exception ex)
			{
				var message = "Erro ao obter campos de usuário do documento base [" + nomeTabela + "]. Erro: " + ex.Message;
				if (_docReceived != null)
				{
					_histStore.AddHistoricBy(_docReceived.Id, message, _docReceived.StatusEnum);
				}
				else
				{
					Log.Error(message, ex);
				}
			}

			cache[chaveCache] = valores;
			return valores;
		}

		/// <summary>
		/// Blank strings, DateTime.MinValue and numeric zero count as empty, so a base field
		/// holding 0 or 0.0 is not copied. Booleans and any other type always count as filled.
		/// </summary>
		private static bool CampoUsuarioPossuiValor(object valor)
		{
			if (valor == null)
			{
				return false;
			}

			if (valor is string stringValue)
			{
				return !string.IsNullOrWhiteSpace(stringValue);
			}

			if (valor is DateTime dateTimeValue)
			{
				return dateTimeValue != DateTime.MinValue;
			}

			if (valor is bool)
			{
				return true;
			}

			if (valor is byte || valor is sbyte || valor is short || valor is ushort || valor is int || valor is uint || valor is long || valor is ulong)
			{
				return Convert.ToInt64(valor, CultureInfo.InvariantCulture) != 0;
			}

			if (valor is float || valor is double || valor is decimal)
			{
				return Convert.ToDecimal(valor, CultureInfo.InvariantCulture) != 0m;
			}

			return true;
		}

		/// <summary>
		/// With the current-currency setting off and currency data found for the base document,
		/// uses that currency. For a foreign currency the rate comes first from the lines, then
		/// from the service lookup, and DocRate is set only when positive. Otherwise the currency
		/// is "R$", or "BRL" when the business partner's currency is "BRL".
		/// </summary>
		private static void PreencherMoeda(Documents sboDoc, Document doc, Entidade entity, ReceiptSetting receiptSetting)
		{
			if (!receiptSetting.ConsiderarMoedaCorrente && _servicoDeMoeda.TryObterDadosMoedaDocBase(doc, entity.CompanyDb, out var moedaSistema, out var dataTaxaConversao, out var taxaConversao))
			{
				sboDoc.DocCurrency = moedaSistema;
				if (_servicoDeMoeda.EhMoedaEstrangeira(moedaSistema))
				{
					var taxa = _servicoDeMoeda.ObterTaxaInformadaNasLinhas(doc).To<double>();
					if (taxa <= 0)
					{
						taxa = _servicoDeMoeda.ObterTaxaDeCambio(entity.CompanyDb, moedaSistema, sboDoc.DocDate, dataTaxaConversao, taxaConversao);
					}

					if (taxa > 0)
					{
						sboDoc.DocRate = taxa;
					}
				}

				return;
			}

			var moedaPadrao = "R$";

			if (ObterCodigoDeMoedaPN(sboDoc.CardCode, entity.CompanyDb) == "BRL")
			{
				moedaPadrao = "BRL";
			}

			sboDoc.DocCurrency = moedaPadrao;
		}

		/// <summary>
		/// Returns the document rate only for a foreign currency with a positive rate, else 0,
		/// which PreencherLinha reads as "no conversion".
		/// </summary>
		private static double ObterTaxaDeCambioDaLinha(Documents sboDoc)
		{
			if (!_servicoDeMoeda.EhMoedaEstrangeira(sboDoc.DocCurrency))
			{
				return 0;
			}

			var taxa = sboDoc.DocRate;
			return taxa > 0 ? taxa : 0;
		}

		private static string CarregarModeloDoSap(Entidade entity)
		{
			return _taxStore.ObterCodModeloSap(entity, "62");
		}

		/// <summary>
		/// Copies only non-blank bill-to address parts, leaving the DI defaults for the rest.
		/// </summary>
		private static void FillAddress(Documents sboDoc, Document doc)
		{
			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.AddrTypeB))
			{
				sboDoc.AddressExtension.BillToAddressType = doc.TaxExtension.AddrTypeB;
			}

			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.BlockB))
			{
				sboDoc.AddressExtension.BillToBlock = doc.TaxExtension.BlockB;
			}

			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.BuildingB))
			{
				sboDoc.AddressExtension.BillToBuilding = doc.TaxExtension.BuildingB;
			}

			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.CityB))
			{
				sboDoc.AddressExtension.BillToCity = doc.TaxExtension.CityB;
			}

			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.CountryB))
			{
				sboDoc.AddressExtension.BillToCountry = doc.TaxExtension.CountryB;
			}

			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.CountyB))
			{
				sboDoc.AddressExtension.BillToCounty = doc.TaxExtension.CountyB;
			}

			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.StateB))
			{
				sboDoc.AddressExtension.BillToState = doc.TaxExtension.StateB;
			}

			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.StreetB))
			{
				sboDoc.AddressExtension.BillToStreet = doc.TaxExtension.StreetB;
			}

			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.StreetNoB))
			{
				sboDoc.AddressExtension.BillToStreetNo = doc.TaxExtension.StreetNoB;
			}

			if (!string.IsNullOrWhiteSpace(doc.TaxExtension.ZipCodeB))
			{
				sboDoc.AddressExtension.BillToZipCode = doc.TaxExtension.ZipCodeB;
			}
		}

		/// <summary>
		/// Takes the business partner's project only when the setting is on and no line has a base
		/// document; an empty project or "0" leaves doc.Project unchanged.
		/// </summary>
		private static void CarregarProjectCode(Document doc, ReceiptSetting receiptSetting, Entidade entity, DocReceived docReceived)
		{
			if (!receiptSetting.PreencherProjetoPn || doc.Lines.Any(c => c.BaseEntry > 0))
			{
				return;
			}

			var projeto = ObterProjetoPN(entity, docReceived);
			if (!string.IsNullOrEmpty(projeto) && projeto != "0")
			{
				doc.Project = projeto;
			}
		}

		/// <summary>
		/// Determines the tax code from the line's usage, partner, item, warehouse, branch,
		/// address, date and user fields. Returns string.Empty when usage is 0 or nothing is found.
		/// On success it sets the tax code, the CFOP and ICMS CST when present, and the PIS, COFINS
		/// and IPI CST from ObterCst, which may be empty.
		/// </summary>
		private static string PreencherImpostoPelaUtilizacao(Documents sboDoc, Document doc, Entidade entity, Line line)
		{
			if (line.Usage == 0)
			{
				return string.Empty;
			}

			var transactionType = DocumentObjectType.GetDocTransactionType(doc.ObjType);
			var servicoDeDeterminacao = new ServicoDeDeterminacaoDoCodigoDeImposto(entity.CompanyDb, transactionType);

			var parametros = new ParametrosDaDeterminacaoDoImposto
			{
				Utilizacao = line.Usage,
				CardCode = doc.CardCode,
				ItemCode = line.ItemCode,
				WhsCode = line.WhsCode,
				BplId = doc.BPLId,
				Endereco = doc.PayToCode,
				DataDoDocumento = doc.DocDate == default(DateTime) ? DateTime.Today : doc.DocDate,
				CamposDeUsuario = ServicoDeDespesaAdicionalDeIpi.ObterCamposDeUsuarioDaDeterminacao(doc, line)
			};

			var resultado = servicoDeDeterminacao.Determinar(parametros);
			if (resultado == null)
			{
				Log.DebugFormat("[Determinação por utilização] Código de imposto não encontrado para o item [{0}] com a utilização [{1}].", line.ItemCode, line.Usage);
				return string.Empty;
			}

			sboDoc.Lines.TaxCode = resultado.TaxCode;
			if (!string.IsNullOrWhiteSpace(resultado.Cfop))
			{
				sboDoc.Lines.CFOPCode = resultado.Cfop;
			}

			if (!string.IsNullOrWhiteSpace(resultado.CstDeIcms))
			{
				sboDoc.Lines.CSTCode = resultado.CstDeIcms;
			}

			sboDoc.Lines.CSTforPIS = ObterCst(entity, resultado.TaxCode, transactionType, TipoImpostoEnum.Pis);
			sboDoc.Lines.CSTforCOFINS = ObterCst(entity, resultado.TaxCode, transactionType, TipoImpostoEnum.Cofins);
			sboDoc.Lines.CSTforIPI = ObterCst(entity, resultado.TaxCode, transactionType, TipoImpostoEnum.Ipi);

			return resultado.TaxCode;
		}

		/// <summary>
		/// Fills the current DI line from line: base link, costing codes, item, quantity, units,
		/// price and total converted to the document currency, batches, serials, expenses and
		/// withholding taxes. taxaDeCambio 0 or 1 leaves amounts unconverted. Throws when the line
		/// would get more than three additional expenses.
		/// </summary>
		private static void PreencherLinha(
			Documents sboDoc,
			Document doc,
			Entidade entity,
			Line line,
			List<int> categoriesForIcms,
			ServicoDeDespesaAdicionalDeIpi servicoDeDespesaDeIpi,
			ServicoDeVinculoDaDespesaComDocumentoBase servicoDeVinculoDaDespesa,
			bool considerarCstIcmsXml,
			bool considerarUmComercialDoXmlNaNota,
			InOrOutEnum inOrOut,
			ReceiptSetting receiptSetting,
			DocReceived docReceived,
			decimal taxaDeCambio)
		{
			var taxCodeDeterminadoPelaUtilizacao = string.Empty;
			if (line.BaseType != DocBaseType.None)
			{
				sboDoc.Lines.BaseEntry = line.BaseEntry;
				sboDoc.Lines.BaseLine = line.BaseLine;
				sboDoc.Lines.BaseType = line.BaseType.To<int>();

				// Same flag rule as AtualizarCST: the per-document flag wins and the setting is
				// the fallback. When usage determination finds no code, the line's tax code is set
				// to empty.
				if (docReceived?.NaoConsiderarUtilizacaoDoPedidoNaImportacao ?? receiptSetting.NaoConsiderarUtilizacaoDoPedido)
				{
					taxCodeDeterminadoPelaUtilizacao = PreencherImpostoPelaUtilizacao(sboDoc, doc, entity, line);

					if (string.IsNullOrWhiteSpace(taxCodeDeterminadoPelaUtilizacao))
					{
						sboDoc.Lines.TaxCode = string.Empty;
					}
				}
			}

			if (!string.IsNullOrEmpty(doc.Project) && (doc.Project != "0"))
			{
				sboDoc.Lines.ProjectCode = doc.Project;
			}

			if (!string.IsNullOrWhiteSpace(line.OcrCode))
			{
				sboDoc.Lines.CostingCode = line.OcrCode;
			}

			if (!string.IsNullOrWhiteSpace(line.OcrCode2))
			{
				sboDoc.Lines.CostingCode2 = line.OcrCode2;
			}

			if (!string.IsNullOrWhiteSpace(line.OcrCode3))
			{
				sboDoc.Lines.CostingCode3 = line.OcrCode3;
			}

			if (!string.IsNullOrWhiteSpace(line.OcrCode4))
			{
				sboDoc.Lines.CostingCode4 = line.OcrCode4;
			}

			if (!string.IsNullOrWhiteSpace(line.OcrCode5))
			{
				sboDoc.Lines.CostingCode5 = line.OcrCode5;
			}

			sboDoc.Lines.ItemCode = line.ItemCode;
			sboDoc.Lines.ItemDescription = line.Dscription;
			sboDoc.Lines.Quantity = line.Quantity.To<double>();
			sboDoc.Lines.DistributeExpense = BoYesNoEnum.tYES;

			// Only ImportLine carries an agreement number; other line types leave AgreementNo
			// untouched.
			if (((line as ImportLine)?.AgrNo ?? 0) != 0)
			{
				sboDoc.Lines.AgreementNo = (line as ImportLine)?.AgrNo ?? 0;
			}

			// A positive UoM entry takes precedence; units per measure are set directly only when
			// no entry is given.
			if (line.UomEntry > 0)
			{
				sboDoc.Lines.UoMEntry = line.UomEntry;
			}

			if (line.UomEntry <= 0 && line.NumPerMsr > 0)
			{
				sboDoc.Lines.UnitsOfMeasurment = line.NumPerMsr.To<double>();
			}

			// The commercial unit from the XML is applied unless NaoAtribuirUnidadeMedidaXML is on
			// and the item exists with a UoM group other than -1, in which case the current DI
			// values are kept.
			if (considerarUmComercialDoXmlNaNota && !string.IsNullOrWhiteSpace(line.unitMsr))
			{
				bool isTrue = true;

				if (receiptSetting.NaoAtribuirUnidadeMedidaXML)
				{
					Item item = new Item(entity.CompanyDb) { ItemCode = line.ItemCode };
					isTrue = !item.GetByKey() || item?.UgpEntry == -1;
				}

				sboDoc.Lines.MeasureUnit = isTrue ? line.unitMsr : sboDoc.Lines.MeasureUnit;
				sboDoc.Lines.UnitsOfMeasurment = isTrue ? line.NumPerMsr.To<double>() : sboDoc.Lines.UnitsOfMeasurment;
			}

			if (!string.IsNullOrWhiteSpace(line.AcctCode))
			{
				sboDoc.Lines.AccountCode = line.AcctCode;
			}

			if ((line.Usage.ToString(CultureInfo.InvariantCulture).Trim() != string.Empty) && (line.Usage != 0))
			{
				sboDoc.Lines.Usage = line.Usage.ToString(CultureInfo.InvariantCulture);
			}

			if (!string.IsNullOrWhiteSpace(line.WhsCode))
			{
				sboDoc.Lines.WarehouseCode = line.WhsCode;
			}

			// Price is rounded to 6 decimals and total to 2: with a rate of 5, a price of 100
			// becomes 20. The line total is not sent when line discounts are disregarded.
			sboDoc.Lines.UnitPrice = ConverterParaMoedaDoDocumento(line.PriceBefDi, taxaDeCambio, 6);
			if (!receiptSetting.DesconsiderarDescontoNaLinhaDoItem)
			{
				sboDoc.Lines.LineTotal = ConverterParaMoedaDoDocumento(line.LineTotal, taxaDeCambio, 2);
			}

			sboDoc.Lines.Currency = sboDoc.DocCurrency;

			if (considerarCstIcmsXml && !string.IsNullOrWhiteSpace(line.CSTCode))
			{
				sboDoc.Lines.CSTCode = line.CSTCode;
			}

			var firstBatchNumber = true;
			// Batch numbers are discarded for quotations, and the emptied list is left on the
			// line.
			if (doc.ObjType == DocBaseType.oQuotations)
			{
				line.BatchNumbes = new List<BatchNumber>();
			}

			foreach (BatchNumber batchNumbers in line.BatchNumbes)
			{
				if (firstBatchNumber)
				{
					firstBatchNumber = false;
				}
				else
				{
					sboDoc.Lines.BatchNumbers.Add();
				}

				// A missing expiry date (DateTime.MinValue) is replaced by the server date.
				sboDoc.Lines.BatchNumbers.ExpiryDate = batchNumbers.ExpDate == DateTime.MinValue
					? DataBaseAdapter.GetServerDate()
					: batchNumbers.ExpDate;
				sboDoc.Lines.BatchNumbers.ManufacturingDate = batchNumbers.ExpDate == DateTime.MinValue
					? DataBaseAdapter.GetServerDate()
					: batchNumbers.PrdDate;
				sboDoc.Lines.BatchNumbers.Quantity = batchNumbers.Quantity.To<double>();
				sboDoc.Lines.BatchNumbers.BatchNumber = batchNumbers.BatchNum;
			}

			var firstSerialNumber = true;
			// A null serial list is replaced on the line itself by an empty one.
			if (line.SerialNumbers == null)
			{
				line.SerialNumbers = new List<LineSerialNumber>();
			}

			foreach (LineSerialNumber serialNumbers in line.SerialNumbers)
			{
				if (firstSerialNumber)
				{
					firstSerialNumber = false;
				}
				else
				{
					sboDoc.Lines.SerialNumbers.Add();
				}

				sboDoc.Lines.SerialNumbers.SystemSerialNumber = serialNumbers.SystemSerialNumber;
			}

			List<DocumentLinesAdditionalExpenses> documentLinesAdditionalExpenses = new List<DocumentLinesAdditionalExpenses>();
			documentLinesAdditionalExpenses.AddRange(line.AdditionalExpenses);

			// IPI and ICMS amounts become additional expenses only on inbound documents, with
			// BaseGroup -1 so they go to the line, not the header.
			if (inOrOut == InOrOutEnum.Entrada)
			{
				if (entity.DespesaAdicionalIPI > 0)
				{
					var ipiExpense = servicoDeDespesaDeIpi.ObterValoresDeIpi(line, taxCodeDeterminadoPelaUtilizacao)
						.Select(valorDoIpi => new DocumentLinesAdditionalExpenses
						{
							BaseGroup = -1,
							LineTotal = valorDoIpi,
							ExpnsCode = entity.DespesaAdicionalIPI
						})
						.ToList();

					documentLinesAdditionalExpenses.AddRange(ipiExpense);
				}

				if (entity.IsDespesaAdicionalICMS && (entity.DespesaAdicionalICMS > 0))
				{
					// Each tax amount with a positive sum whose tax type is an ICMS category
					// becomes one ICMS expense.
					var icmsExpense = line.TaxAmounts.Where(
							c => (c.TaxSum > 0) && categoriesForIcms.Contains(c.staType))
						.Select(
							docTaxAmount => new DocumentLinesAdditionalExpenses
							{
								BaseGroup = -1,
								LineTotal = docTaxAmount.TaxSum,
								ExpnsCode = entity.DespesaAdicionalICMS
							})
						.ToList();

					documentLinesAdditionalExpenses.AddRange(icmsExpense);
				}
			}

			var firstAdditionalExpense = true;
			// The limit counts expenses from the XML, generated IPI and ICMS expenses and header
			// ones (BaseGroup 99) together: 2 from the XML plus 1 IPI plus 1 ICMS gives 4 and
			// throws.
			if (documentLinesAdditionalExpenses.Count > 3)
			{
				throw new Exception("A DI API do SAP não permite mais de 3 Despesas Adicionais na linha do documento.");
			}

			// Base groups are linked only when closing with expense is on and the result is a
			// draft; header expenses are excluded from the lookup.
			var gruposDasDespesas = receiptSetting.FecharPedidoComDespesa && docReceived.IsDraft
				? servicoDeVinculoDaDespesa.ObterGruposDoDocumentoBase(line, documentLinesAdditionalExpenses.Where(c => c.BaseGroup != 99))
				: new Dictionary<DocumentLinesAdditionalExpenses, int>();

			foreach (DocumentLinesAdditionalExpenses additionalExpense in documentLinesAdditionalExpenses)
			{
				// BaseGroup 99 goes to the document-level expense collection, linked to the base
				// document line. A new row is added when the current one already has a code, so
				// header expenses from several lines accumulate.
				if ((additionalExpense.BaseGroup == 99))
				{
					if (sboDoc.Expenses.ExpenseCode != 0)
					{
						sboDoc.Expenses.Add();
					}

					sboDoc.Expenses.LineTotal = ConverterParaMoedaDoDocumento(additionalExpense.LineTotal, taxaDeCambio, 2);
					sboDoc.Expenses.ExpenseCode = additionalExpense.ExpnsCode;
					sboDoc.Expenses.BaseDocLine = additionalExpense.LineNum;
					sboDoc.Expenses.BaseDocType = additionalExpense.ObjType.To<int>();
					sboDoc.Expenses.BaseDocEntry = additionalExpense.DocEntry;

					if (!string.IsNullOrEmpty(additionalExpense.TaxCode))
					{
						sboDoc.Expenses.TaxCode = additionalExpense.TaxCode;
					}
				}
				else
				{
					if (firstAdditionalExpense)
					{
						firstAdditionalExpense = false;
					}
					else
					{
						sboDoc.Lines.Expenses.Add();
					}

					if (!string.IsNullOrWhiteSpace(additionalExpense.TaxCode))
					{
						sboDoc.Lines.Expenses.TaxCode = additionalExpense.TaxCode;
					}

					sboDoc.Lines.Expenses.LineTotal = ConverterParaMoedaDoDocumento(additionalExpense.LineTotal, taxaDeCambio, 2);
					sboDoc.Lines.Expenses.ExpenseCode = additionalExpense.ExpnsCode;

					// Applied only when the linking service returned a group for this expense.
					if (gruposDasDespesas.TryGetValue(additionalExpense, out int grupoDaDespesa))
					{
						sboDoc.Lines.Expenses.BaseGroup = grupoDaDespesa;
					}
				}
			}

			// The line is marked liable when flagged or when it has any withholding lines, and
			// each tax is written to the current row before Add opens the next.
			if ((line.WtLiable == eYesNo.Yes) || line.WithholdingTaxes.Any())
			{
				sboDoc.Lines.WTLiable = BoYesNoEnum.tYES;
				foreach (var whTax in line.WithholdingTaxes)
				{
					sboDoc.Lines.WithholdingTaxLines.WTCode = whTax.WTCode;
					sboDoc.Lines.WithholdingTaxLines.TaxableAmount = whTax.TaxbleAmnt.To<double>();
					sboDoc.Lines.WithholdingTaxLines.WTAmount = whTax.WTAmnt.To<double>();
					sboDoc.Lines.WithholdingTaxLines.Add();
				}
			}
		}

		/// <summary>
		/// Writes only the columns whose names appear in the settings' user field list. For lines,
		/// when the line has TX_pGLP and the entity generates fuel tags, every field in
		/// Consts.ListaCamposCombustivel present on the line is added too, without duplicates.
		/// </summary>
		private static void AtribuirCamposDeUsuarios(UserFields userFields, List<TableAdapterField> collumns, ReceiptSetting receiptSetting, Entidade entity, bool porLinha = false)
		{
			var listaParametros = new List<TableAdapterField>();

			var possuiCampoDeCombustivel = collumns.Any(c => c.Name == "TX_pGLP") && entity.GerarTagsCombustivel;
			var possuiCamposDeCombustivel = possuiCampoDeCombustivel && porLinha;

			var camposEncontrados = collumns
				.Where(c => receiptSetting.UserFields.Any(userField => c.Name == userField.UserFieldName));
			listaParametros.AddRange(camposEncontrados);

			if (possuiCamposDeCombustivel)
			{
				foreach (string campo in Consts.ListaCamposCombustivel)
				{
					TableAdapterField adapterField = collumns.FirstOrDefault(c => c.Name == campo);
					if (!listaParametros.Any(c => c.Name == campo) && (adapterField != null))
					{
						listaParametros.Add(adapterField);
					}
				}
			}

			foreach (var parametro in listaParametros)
			{
				FillUserField(userFields, parametro.Name, parametro.Value);
			}
		}

		/// <summary>
		/// Skipped when there are no installments, the usage is free of charge, or the type is one
		/// of the listed types. Totals are converted with the installment rate. With net value on
		/// and withholding present, each installment loses its share of withholding: withholding 30
		/// over 600 and 400 gives 582 and 388; with a zero sum it is split evenly.
		/// </summary>
		private static void AddInstallments(
			Documents sboDoc,
			Document doc,
			ReceiptSetting receiptSetting,
			DocReceived docReceived)
		{
			if (doc.Installmnt <= 0 || UtilizacaoGratuita(doc))
			{
				return;
			}

			if (doc.ObjType == DocBaseType.oDeliveryNotes ||
			    doc.ObjType == DocBaseType.oReturns ||
			    doc.ObjType == DocBaseType.oOrders ||
			    doc.ObjType == DocBaseType.oPurchaseDeliveryNotes ||
			    doc.ObjType == DocBaseType.oPurchaseReturns ||
			    doc.ObjType == DocBaseType.oCreditNotes ||
			    doc.ObjType == DocBaseType.oPurchaseOrders)
			{
				return;
			}

			var firstInstallment = true;
			sboDoc.NumberOfInstallments = doc.Installmnt;
			var considerarValorLiq = ConsiderarValorLiq(receiptSetting, docReceived);

			var ehMoedaEstrangeira = _servicoDeMoeda.EhMoedaEstrangeira(sboDoc.DocCurrency);
			decimal taxaDeCambio = ObterTaxaDeCambioDaParcela(sboDoc, ehMoedaEstrangeira);
			var parcelasOrdenadas = doc.Installments.OrderBy(c => c.InstlmntID).ToList();
			// Percentages are recomputed only for a foreign currency without net value, so the
			// split survives rounding of the converted totals.
			var percentuaisDasParcelas = ehMoedaEstrangeira && !considerarValorLiq
				? ObterPercentuaisDasParcelas(parcelasOrdenadas)
				: new List<double>();

			for (int i = 0; i < parcelasOrdenadas.Count; i++)
			{
				Installment installment = parcelasOrdenadas[i];

				if (firstInstallment)
				{
					firstInstallment = false;
				}
				else
				{
					sboDoc.Installments.Add();
				}

				sboDoc.Installments.DueDate = installment.DueDate;
				sboDoc.Installments.Total = ConverterParaMoedaDoDocumento(installment.InsTotal, taxaDeCambio, 2);

				if (considerarValorLiq && doc.Lines.Any(c => !c.WithholdingTaxes.IsEmpty()))
				{
					var impostos = doc.Lines.Sum(c => c.WithholdingTaxes.Sum(x => x.WTAmnt));
					var totalDasParcelas = parcelasOrdenadas.Sum(c => c.InsTotal);
					var impostosDaParcela = totalDasParcelas != 0
						? impostos * installment.InsTotal / totalDasParcelas
						: impostos / parcelasOrdenadas.Count;

					sboDoc.Installments.Total = ConverterParaMoedaDoDocumento(installment.InsTotal - impostosDaParcela, taxaDeCambio, 2);
				}

				// An installment with zero total uses its own percentage, which takes precedence
				// over the recomputed list.
				if (installment.InsTotal == 0)
				{
					sboDoc.Installments.Percentage = Convert.ToDouble(installment.InstPrcnt);
				}
				else if (i < percentuaisDasParcelas.Count)
				{
					sboDoc.Installments.Percentage = percentuaisDasParcelas[i];
				}

				AddCamposParcela(
					sboDoc.Installments.UserFields,
					installment);
			}
		}

		/// <summary>
		/// Returns one percentage per installment. Informed percentages summing 100 are used;
		/// otherwise each total's share of the sum is rounded to 4 decimals. The last installment
		/// takes the remainder: three installments of 100 give 33.3333, 33.3333 and 33.3334.
		/// Returns an empty list for no installments, or when the percentages do not sum 100 and
		/// the totals sum 0 or less.
		/// </summary>
		private static List<double> ObterPercentuaisDasParcelas(List<Installment> parcelas)
		{
			var percentuais = new List<double>();
			if (parcelas.IsEmpty())
			{
				return percentuais;
			}

			var percentuaisInformados = parcelas.Sum(c => c.InstPrcnt) == 100;
			var totalDasParcelas = parcelas.Sum(c => c.InsTotal);

			if (!percentuaisInformados && (totalDasParcelas <= 0))
			{
				return percentuais;
			}

			decimal percentuaisAcumulados = 0;

			for (int i = 0; i < parcelas.Count; i++)
			{
				Installment parcela = parcelas[i];
				decimal percentual = i == (parcelas.Count - 1)
					? 100m - percentuaisAcumulados
					: (percentuaisInformados
						? parcela.InstPrcnt
						: Math.Round((parcela.InsTotal / totalDasParcelas) * 100m, 4));

				percentuaisAcumulados += percentual;
				percentuais.Add(Convert.ToDouble(percentual));
			}

			return percentuais;
		}

		/// <summary>
		/// Returns 1 for the local currency or a non-positive rate, which
		/// ConverterParaMoedaDoDocumento treats as no conversion.
		/// </summary>
		private static decimal ObterTaxaDeCambioDaParcela(Documents sboDoc, bool ehMoedaEstrangeira)
		{
			if (!ehMoedaEstrangeira)
			{
				return 1;
			}

			var taxa = Convert.ToDecimal(sboDoc.DocRate);
			return taxa > 0 ? taxa : 1;
		}

		/// <summary>
		/// Divides by the rate and rounds with Math.Round's default to-even midpoint rule: 1000
		/// with rate 5.25 gives 190.48. A rate of 0 or less, or exactly 1, returns the value
		/// unchanged.
		/// </summary>
		private static double ConverterParaMoedaDoDocumento(decimal valor, decimal taxaDeCambio, int casasDecimais = 2)
		{
			if ((taxaDeCambio <= 0) || (taxaDeCambio == 1))
			{
				return Convert.ToDouble(valor);
			}

			return Convert.ToDouble(Math.Round(valor / taxaDeCambio, casasDecimais));
		}

		/// <summary>
		/// Net value applies only to model 99 and when one of three settings matches: the IbgeCode
		/// 3550308 setting, the Excel-folder source setting, or the setting for XML containing
		/// "DPS". The XML is unzipped on every call, even for other models.
		/// </summary>
		private static bool ConsiderarValorLiq(ReceiptSetting receiptSetting, DocReceived docReceived)
		{
			var isDps = docReceived.XmlFile.UnZipStr().Contains("DPS");

			if (docReceived.Modelo != "99")
			{
				return false;
			}

			if (receiptSetting.ConsiderarValorLiquidoNfseSp && (docReceived.IbgeCode == 3550308))
			{
				return true;
			}

			if (receiptSetting.ConsiderarValorLiqNfseExcel && docReceived.ImportSource == ImportSourceEnum.PastaExcel)
			{
				return true;
			}

			if (receiptSetting.ConsiderarValorLiqNfseAdn & isDps)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns true when any OUSG row for the document's MainUsage has FreeChrgBP "Y"; false
		/// for a null document or an empty usage.
		/// </summary>
		public static bool UtilizacaoGratuita(Document doc)
		{
			var retorno = false;

			if (string.IsNullOrEmpty(doc?.TaxExtension?.MainUsage))
			{
				return retorno;
			}

			foreach (DataRow item in PegarDespesas(doc))
			{
				var chargeBP = item.IsNull("FreeChrgBP") ? "N" : item.Field<string>("FreeChrgBP");

				if (chargeBP.Equals("Y"))
				{
					retorno = true;
				}
			}

			return retorno;
		}

		/// <summary>
		/// Reads the usage row by ID with the usage value's quotes doubled, then passes it through
		/// ConvertSql.
		/// </summary>
		private static EnumerableRowCollection<DataRow> PegarDespesas(Document doc)
		{
			string query =
				$@"SELECT * FROM [{doc.DBName}]..[OUSG] 
                          WHERE [ID] ='{doc.TaxExtension.MainUsage.Replace("'", "''")}'";
			var queryDespesa = query.ConvertSql();
			var retorno = Connection.Instance.SqlServerQuery(queryDespesa);
			return retorno.AsEnumerable();
		}

		/// <summary>
		/// Writes the barcode and digitable line user fields of an installment; any exception, such
		/// as a missing column, is ignored, so installments are added without them.
		/// </summary>
		private static void AddCamposParcela(
			UserFields userFields,
			Installment documentInstallment)
		{
			try
			{
				FillUserField(userFields, documentInstallment.Collumns["CodigoDeBarras"].Name, documentInstallment.Collumns["CodigoDeBarras"].Value);
				FillUserField(userFields, documentInstallment.Collumns["LinhaDigitavel"].Name, documentInstallment.Collumns["LinhaDigitavel"].Value);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Removes the document or draft inside a ConnTrans. When Remove fails and the draft has an
		/// approval process, Cancel is tried, then Close only if Cancel fails; if either succeeds
		/// the method returns at once. Otherwise the last DI error is thrown.
		/// </summary>
		internal void RemoveSboDoc(int companyId, int docEntry, int objType, bool isDraft)
		{
			using (var connTrans = new ConnTrans())
			{
				bool existeProcessoAutorizacao = VerificarProcessoAutorizacao(docEntry, companyId);
				var sboCompany = CompanyExtentions.Connect(companyId);
				var sboDoc = CompanyExtentions.GetSboDoc(sboCompany, objType.To<int>(), isDraft, docEntry);
				if (sboDoc.Remove() != 0)
				{
					if (existeProcessoAutorizacao)
					{
						if (sboDoc.Cancel() == 0 || sboDoc.Close() == 0)
						{
							return;
						}
					}

					sboCompany.ThrowLastError("Erro ao tentar remover o documento");
				}

				connTrans.Commit();
			}
		}

		/// <summary>
		/// Counts drafts with this DocEntry whose WddStatus is not "-"; any such row means an
		/// approval process exists.
		/// </summary>
		private bool VerificarProcessoAutorizacao(int docEntry, int companyId)
		{
			var entidade = DBTaxOne.GetByKey<Entidade>(companyId);

			string queryForQuantity = ($"Select COUNT (*) from [{entidade.CompanyDb}]..[ODRF] where [WddStatus] != '-' and [DocEntry] = {docEntry}").ConvertSql();

			int quantidade = Connection.Instance.SqlExecuteScalar<int>(queryForQuantity);

			return quantidade != 0;
		}

		/// <summary>
		/// Works out whether the received document is now a draft pending approval or an effective
		/// document, updating IsDraft and DocEntry on docReceive, then reads its DocNum and
		/// DocDate. Throws when the query fails, finds no row, or DocNum is 0. For a pending
		/// approval, IsDraft is finally reloaded from the stored DocReceived.
		/// </summary>
		internal DocumentoId ObterDadosDoDocumento(DocReceived docReceive, CompanySource company)
		{
			bool existeProcessoAutorizacao = VerificarProcessoAutorizacaoSap(docReceive.KeyNfe, docReceive.CompanyId);

			if (existeProcessoAutorizacao)
			{
				docReceive.IsDraft = true;
			}
			else
			{
				// Only a positive DocEntry switches docReceive to the effective document;
				// otherwise its current IsDraft and DocEntry are kept.
				int docEntryEfetivado = ObterDocEntryDocumentoEfetivado(docReceive, company);

				if (docEntryEfetivado > 0)
				{
					docReceive.IsDraft = false;
					docReceive.DocEntry = docEntryEfetivado;
				}
			}

			var dbName = DocumentObjectType.GetTableNameMaster((DocBaseType)(docReceive.IsDraft ? 112 : docReceive.DocTypeId), company.CompanyDb);

			// HANA needs quoted identifiers; SQL Server reads with nolock so a document under
			// update does not block the lookup.
			var query = Connection.Instance.IsHana
				? $"Select \"DocNum\", \"DocDate\" From {dbName} Where \"DocEntry\" = {docReceive.DocEntry}"
				: $"Select DocNum, DocDate From {dbName} with (nolock) Where DocEntry = {docReceive.DocEntry}";

			var dataTable = new DataTable();
			try
			{
				dataTable = Connection.Instance.SqlServerQuery(query);
			}
			catch (Exception e)
			{
				throw new Exception($"Erro ao consultar número do documento. Erro: {e.Message} :: Query: {query}");
			}

			if (dataTable.Rows.Count <= 0)
			{
				throw new Exception("Documento de rascunho não foi encontrado.");
			}

			var docRow = dataTable.AsEnumerable()
				.Select(item => new DocumentoId
				    {
					    DocNum = item.IsNull("DocNum") ? 0 : item.Field<int>("DocNum"),
					    DocDate = item.IsNull("DocDate") ? DateTime.MinValue : item.Field<DateTime>("DocDate")
				    })
				.ToList()
				.FirstOrDefault();

			if (docRow == null)
			{
				docRow = new DocumentoId { DocNum = 0, DocDate = DateTime.MinValue };
			}

			if (docRow.DocNum == 0)
			{
				throw new Exception("Documento de rascunho não foi encontrado.");
			}

			if (existeProcessoAutorizacao)
			{
				AtulizarRascunho(docReceive);
			}

			docRow.EhRascunhoPorAutorizacao = existeProcessoAutorizacao;
			return docRow;
		}

		private bool VerificarProcessoAutorizacaoSap(string keyNfe, int companyId)
		{
			return ObterDocEntryRascunhoPendenteAutorizacao(keyNfe, companyId) > 0;
		}     

		/// <summary>
		/// Confirms that the stored DocEntry exists in the draft or type table with the same
		/// ObjType and, when present, the same access key and DocNum. Returns false on missing data
		/// and on query errors, which ConsultarDocEntry turns into 0.
		/// </summary>
		internal bool DocumentoCorrespondeAoDfe(DocReceived docReceived, bool ehRascunho)
		{
			if (docReceived == null || docReceived.DocEntry <= 0 || docReceived.CompanyId <= 0)
			{
				return false;
			}

			var entidade = DBTaxOne.GetByKey<Entidade>(docReceived.CompanyId);
			var campoChaveAcesso = ObterNomeCampoChaveAcesso(entidade);
			var dbName = DocumentObjectType.GetTableNameMaster((DocBaseType)(ehRascunho ? 112 : Math.Abs(docReceived.DocTypeId)), entidade.CompanyDb);
			var filtroChaveAcesso = string.IsNullOrWhiteSpace(docReceived.KeyNfe)
				? string.Empty
				: $" AND T0.[{campoChaveAcesso}] = '{docReceived.KeyNfe.Replace("'", "''")}'";
			var filtroDocNum = docReceived.DocNum > 0
				? $" AND T0.[DocNum] = {docReceived.DocNum}"
				: string.Empty;
			var filtroDocType = $" AND T0.[ObjType] = '{Math.Abs(docReceived.DocTypeId)}'";

			var query = $@"Select T0.[DocEntry]
                          from {dbName} T0
                            where T0.[DocEntry] = {docReceived.DocEntry}{filtroDocType}{filtroChaveAcesso}{filtroDocNum}";

			return ConsultarDocEntry(query) > 0;
		}

		/// <summary>
		/// Searches in order: non-cancelled drafts with this key and WddStatus "W"; drafts pending
		/// in OWDD; non-cancelled documents of the received type; any non-cancelled draft. The
		/// first hit wins, and DocNum narrows each search when positive. Returns an empty
		/// DocumentoId when nothing matches.
		/// </summary>
		internal DocumentoId ObterDocumentoPorChaveAcessoParaLinkedButton(DocReceived docReceived)
		{
			if (docReceived == null || docReceived.CompanyId <= 0 || string.IsNullOrWhiteSpace(docReceived.KeyNfe))
			{
				return new DocumentoId();
			}

			var entidade = DBTaxOne.GetByKey<Entidade>(docReceived.CompanyId);
			var campoChaveAcesso = ObterNomeCampoChaveAcesso(entidade);
			var companyDb = entidade.CompanyDb;
			var chaveAcesso = docReceived.KeyNfe.Replace("'", "''");
			var filtroDocNum = docReceived.DocNum > 0
				? $" AND T0.[DocNum] = {docReceived.DocNum}"
				: string.Empty;

			int docEntry = ConsultarDocEntry($@"Select T0.[DocEntry]
                          from [{companyDb}]..[ODRF] T0
                            where T0.[{campoChaveAcesso}] = '{chaveAcesso}'
                              AND T0.[CANCELED] = 'N'
                              AND T0.[WddStatus] = 'W'{filtroDocNum}");

			if (docEntry > 0)
			{
				return new DocumentoId { DocEntry = docEntry, EhRascunhoPorAutorizacao = true };
			}

			docEntry = ObterDocEntryRascunhoPendenteAutorizacao(docReceived.KeyNfe, docReceived.CompanyId);
			if (docEntry > 0)
			{
				return new DocumentoId { DocEntry = docEntry, EhRascunhoPorAutorizacao = true };
			}

			var dbName = DocumentObjectType.GetTableNameMaster((DocBaseType)Math.Abs(docReceived.DocTypeId), companyDb);
			docEntry = ConsultarDocEntry($@"Select T0.[DocEntry]
                          from {dbName} T0
                            where T0.[{campoChaveAcesso}] = '{chaveAcesso}'
                              AND T0.[CANCELED] = 'N'{filtroDocNum}");

			if (docEntry > 0)
			{
				return new DocumentoId { DocEntry = docEntry, EhRascunhoPorAutorizacao = false };
			}

			docEntry = ConsultarDocEntry($@"Select T0.[DocEntry]
                          from [{companyDb}]..[ODRF] T0
                            where T0.[{campoChaveAcesso}] = '{chaveAcesso}'
                              AND T0.[CANCELED] = 'N'{filtroDocNum}");

			return docEntry > 0
				? new DocumentoId { DocEntry = docEntry, EhRascunhoPorAutorizacao = true }
				: new DocumentoId();
		}

		/// <summary>
		/// Joins drafts to OWDD and returns the draft entry whose approval status is "W"; 0 for a
		/// blank key.
		/// </summary>
		private int ObterDocEntryRascunhoPendenteAutorizacao(string keyNfe, int companyId)
		{
			if (string.IsNullOrWhiteSpace(keyNfe))
			{
				return 0;
			}

			var entidade = DBTaxOne.GetByKey<Entidade>(companyId);
			var campoChaveAcesso = ObterNomeCampoChaveAcesso(entidade);
			var chaveAcesso = keyNfe.Replace("'", "''");

			string query = $@"Select T0.[DocEntry]
                          from [{entidade.CompanyDb}]..[ODRF] T0
                          INNER JOIN [{entidade.CompanyDb}]..OWDD T1 ON T0.[DocEntry] = T1.[DraftEntry]
                            where T0.[{campoChaveAcesso}] = '{chaveAcesso}'
                              AND T1.[Status] = 'W'".ConvertSql();

			return Connection.Instance.SqlExecuteScalar<int>(query);
		}

		/// <summary>
		/// True only when a non-cancelled draft with this DocEntry and ObjType exists, also
		/// matching the access key when one is set.
		/// </summary>
		internal bool EhRascunhoNoSap(DocReceived docReceived)
		{
			if (docReceived == null || docReceived.DocEntry <= 0 || docReceived.CompanyId <= 0)
			{
				return false;
			}

			var entidade = DBTaxOne.GetByKey<Entidade>(docReceived.CompanyId);
			var filtroChaveAcesso = string.IsNullOrWhiteSpace(docReceived.KeyNfe)
				? string.Empty
				: $" AND T0.[{ObterNomeCampoChaveAcesso(entidade)}] = '{docReceived.KeyNfe.Replace("'", "''")}'";

			var query = $@"Select T0.[DocEntry]
                          from [{entidade.CompanyDb}]..[ODRF] T0
                            where T0.[DocEntry] = {docReceived.DocEntry}
                              AND T0.[ObjType] = '{Math.Abs(docReceived.DocTypeId)}'
                              AND T0.[CANCELED] = 'N'{filtroChaveAcesso}";

			return ConsultarDocEntry(query) > 0;
		}

		/// <summary>
		/// Any error returns 0, so callers cannot tell a failed query from no match.
		/// </summary>
		private static int ConsultarDocEntry(string query)
		{
			try
			{
				return Connection.Instance.SqlExecuteScalar<int>(query.ConvertSql());
			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// Looks first by key in the type table without the draft fallbacks, then through OWDD rows
		/// approved with status "Y" that already point to a created DocEntry.
		/// </summary>
		private int ObterDocEntryDocumentoEfetivado(DocReceived docReceive, CompanySource company)
		{
			var docEntry = ObterDocEntryPorChave(docReceive, company, false);
			if (docEntry > 0)
			{
				return docEntry;
			}

			if (string.IsNullOrWhiteSpace(docReceive.KeyNfe))
			{
				return 0;
			}

			var entidade = DBTaxOne.GetByKey<Entidade>(docReceive.CompanyId);
			var campoChaveAcesso = ObterNomeCampoChaveAcesso(entidade);
			var chaveAcesso = docReceive.KeyNfe.Replace("'", "''");

			string query = $@"Select T1.[DocEntry]
                          from [{entidade.CompanyDb}]..[ODRF] T0
                          INNER JOIN [{entidade.CompanyDb}]..OWDD T1 ON T0.[DocEntry] = T1.[DraftEntry]
                            where T0.[{campoChaveAcesso}] = '{chaveAcesso}'
                              AND T1.[Status] = 'Y'
                              AND T1.[DocEntry] > 0".ConvertSql();

			return Connection.Instance.SqlExecuteScalar<int>(query);
		}

		/// <summary>
		/// Returns the column name with the U_ prefix, in lowercase when the entity uses that
		/// alias.
		/// </summary>
		private static string ObterNomeCampoChaveAcesso(Entidade entidade)
		{
			return entidade.ConsiderarChaveAcessoTripleOne ? "U_chaveacesso" : "U_ChaveAcesso";
		}

		/// <summary>
		/// Only IsDraft is refreshed from the stored record; other fields of docReceive keep their
		/// in-memory values.
		/// </summary>
		private void AtulizarRascunho(DocReceived docReceive)
		{
			var docAtualizado = DBInvOne.GetByKey<DocReceived>(docReceive.Id);
			docReceive.IsDraft = docAtualizado.IsDraft;
		}

		/// <summary>
		/// Loads every document of docType whose DocEntry is in the list.
		/// </summary>
		public List<Document> ObterDocumentos(CompanySource company, DocBaseType docType, List<int> codigosDosPedidos)
		{
			var doc = new Document(company.CompanyDb, docType);
			var query = new TableQuery(doc);
			query.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.DocEntry], eCondition.In, codigosDosPedidos));
			return doc.FillCollection<Document>(query);
		}

		/// <summary>
		/// Returns the first non-cancelled document of the received type with this access key, or
		/// an empty DocumentoId; a null key is searched as an empty string.
		/// </summary>
		public DocumentoId ObterDocumentoIdPorChave(DocReceived docReceived, CompanySource company)
		{
			var entidade = DBTaxOne.GetByKey<Entidade>(docReceived.CompanyId);
			var campoChaveAcesso = "U_ChaveAcesso";
			if (entidade.ConsiderarChaveAcessoTripleOne)
			{
				campoChaveAcesso = "U_chaveacesso";
			}

			var dbName = DocumentObjectType.GetTableNameMaster((DocBaseType)docReceived.DocTypeId, company.CompanyDb);
			var chaveAcesso = (docReceived.KeyNfe ?? string.Empty).Replace("'", "''");

			var query = Connection.Instance.IsHana
				? $"Select \"DocNum\", \"DocEntry\", \"CardCode\", \"CardName\", \"DocDate\"  From {dbName} Where \"{campoChaveAcesso}\" = '{chaveAcesso}' And \"CANCELED\" = 'N' "
				: $"Select DocNum, DocEntry, CardCode, CardName, DocDate From {dbName} with (nolock) Where {campoChaveAcesso} = '{chaveAcesso}' And CANCELED = 'N' ";

			var docRow = Connection.Instance.Select<DocumentoId>(query)
				.FirstOrDefault();

			return docRow ?? new DocumentoId();
		}

		/// <summary>
		/// Returns the agreement whose AbsID equals idContrato, or null when none exists.
		/// </summary>
		public BlanketAgreement ObterContratoGuardaChuva(CompanySource company, DocBaseType docType, int idContrato)
		{
			var retornoContratoGuardaChuva = new BlanketAgreement(company.CompanyDb);
			var query = new TableQuery(retornoContratoGuardaChuva);
			query.Where.Add(new QueryParam(retornoContratoGuardaChuva.Collumns[BlanketAgreement.FieldsName.AbsID], eCondition.Equal, idContrato));
			var contrato = retornoContratoGuardaChuva.FillCollection<BlanketAgreement>(query).FirstOrDefault();
			return contrato;
		}

		/// <summary>
		/// Tries, in order: key, serial, card and type in the type table; the same filter in the
		/// table chosen by IsDraft when drafts are allowed; the key alone in the type table; and
		/// the pending-approval draft when drafts are allowed. The first positive DocEntry wins,
		/// and any exception returns 0.
		/// </summary>
		public int ObterDocEntryPorChave(DocReceived docReceived, CompanySource company, bool considerarRascunhoAutorizacao = true)
		{
			var entidade = DBTaxOne.GetByKey<Entidade>(docReceived.CompanyId);
			var campoChaveAcesso = "U_ChaveAcesso";
			if (entidade.ConsiderarChaveAcessoTripleOne)
			{
				campoChaveAcesso = "U_chaveacesso";
			}

			var chaveAcesso = (docReceived.KeyNfe ?? string.Empty).Replace("'", "''");
			var serie = docReceived.Serial;
			var cardCode = (docReceived.CardCode ?? string.Empty).Replace("'", "''");
			
			var hana = Connection.Instance.IsHana;

			try
			{
				var dbName = DocumentObjectType.GetTableNameMaster((DocBaseType)docReceived.DocTypeId, company.CompanyDb);

				var query = hana
					? $"Select \"DocEntry\" From {dbName} Where \"{campoChaveAcesso}\" = '{chaveAcesso}' And \"CANCELED\" = 'N' And \"Serial\" = '{serie}' And \"CardCode\" = '{cardCode}' And \"ObjType\" = '{docReceived.DocTypeId}'"
					: $"Select DocEntry From {dbName} with (nolock) Where {campoChaveAcesso} = '{chaveAcesso}' And CANCELED = 'N' And Serial = '{serie}' And CardCode = '{cardCode}' And ObjType = '{docReceived.DocTypeId}'";

				int docEntry = Connection.Instance.SqlExecuteScalar<int>(query);
				if (docEntry > 0)
				{
					return docEntry;
				}

				if (considerarRascunhoAutorizacao)
				{
					var dbNameDrafts = DocumentObjectType.GetTableNameMaster((DocBaseType)(docReceived.IsDraft ? 112 : docReceived.DocTypeId), company.CompanyDb);

					var queryDrasts = hana
						? $"Select \"DocEntry\" From {dbNameDrafts} Where \"{campoChaveAcesso}\" = '{chaveAcesso}' And \"CANCELED\" = 'N' And \"Serial\" = '{serie}' And \"CardCode\" = '{cardCode}' And \"ObjType\" = '{docReceived.DocTypeId}'"
						: $"Select DocEntry From {dbNameDrafts} with (nolock) Where {campoChaveAcesso} = '{chaveAcesso}' And CANCELED = 'N' And Serial = '{serie}' And CardCode = '{cardCode}' And ObjType = '{docReceived.DocTypeId}'";

					docEntry = Connection.Instance.SqlExecuteScalar<int>(queryDrasts);
					if (docEntry > 0)
					{
						return docEntry;
					}
				}

				string query3 = hana ? $"Select \"DocEntry\" From {dbName} Where \"{campoChaveAcesso}\" = '{chaveAcesso}' And \"CANCELED\" = 'N'" : $"Select DocEntry From {dbName} with (nolock) Where {campoChaveAcesso} = '{chaveAcesso}' And CANCELED = 'N'";

				int docEntry3 = Connection.Instance.SqlExecuteScalar<int>(query3);
				if (docEntry3 > 0)
				{
					return docEntry3;
				}

				return considerarRascunhoAutorizacao
					? ObterDocEntryRascunhoPendenteAutorizacao(docReceived.KeyNfe, docReceived.CompanyId)
					: 0;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Returns the CUFD alias of the table whose name matches case-insensitively, without the
		/// U_ prefix that FillUserField adds; entities using the lowercase alias get "chaveacesso"
		/// without a query.
		/// </summary>
		private string ObterCampoChaveDeAcesso(Entidade entidade, string table, string name)
		{
			if (entidade.ConsiderarChaveAcessoTripleOne)
			{
				return "chaveacesso";
			}

			var dialect = SqlDialectFactory.Generator;
			var cufdTable = dialect.MakeFullTableName(entidade.CompanyDb, "CUFD");
			string query = "Select " + dialect.SetQuote("AliasID") +
						   " From " + cufdTable +
						   " Where " + dialect.SetQuote("TableID") + " = '" + table + "'" +
						   " And UPPER(" + dialect.SetQuote("AliasID") + ") = UPPER('" + name + "')";

			return Connection.Instance.SqlExecuteScalar<string>(query);
		}

		/// <summary>
		/// Reads the partner's project code; a null or empty result becomes string.Empty.
		/// </summary>
		public static string ObterProjetoPN(Entidade entidade, DocReceived docReceived)
		{
			string queryProjetoPN = ($"Select [ProjectCod] from [{entidade.CompanyDb}]..[OCRD] where [CardCode] = '{docReceived.CardCode?.Replace("'", "''")}'").ConvertSql();

			string projeto = Connection.Instance.SqlExecuteScalar<string>(queryProjetoPN);

			if (string.IsNullOrEmpty(projeto))
			{
				return string.Empty;
			}

			return projeto;
		}

		/// <summary>
		/// Builds the same DI object as AddSboDoc from the stored attachments and returns its XML
		/// without adding the document. AddAttachments still adds an attachment record in the
		/// company when any attachment is flagged for copy.
		/// </summary>
		public string ObterXmlDoSapBom(DocReceived docReceived, Document document, ReceiptSetting receiptSetting)
		{
			var chaveAcesso = docReceived.XmlTypeEnum == XmlTypeEnum.NfeDI400 ? string.Empty : docReceived.KeyNfe;
			var companyId = docReceived.CompanyId;
			var sboCompany = CompanyExtentions.Connect(companyId);
			var entity = DBTaxOne.GetByKey<Entidade>(companyId);
			var sboDoc = CompanyExtentions.GetSboDoc(sboCompany, document.ObjType.To<int>(), docReceived.EstaComoRascunhoNoSap());
			var listAttach = DBInvOne.GetAll<DocReceivedAttach>(new[]
				{
					new KeyValuePair<string, object>(DocReceivedAttach.FieldsName.DocReceivedId, docReceived.Id),
					new KeyValuePair<string, object>(DocReceivedAttach.FieldsName.CompanyId, docReceived.CompanyId)
				}) ??
			                 new List<DocReceivedAttach>();

			FillDoc(sboDoc, document, entity, receiptSetting, string.Empty, docReceived, sboCompany);

			FillUserField(
				sboDoc.UserFields,
				ObterCampoChaveDeAcesso(entity, document.TableName, "ChaveAcesso"),
				chaveAcesso);
			AddAttachments(sboCompany, listAttach, document, entity, sboDoc, true);

			CarregarDocReferencia(sboDoc, sboCompany, document, receiptSetting);

			sboCompany.XmlExportType = BoXmlExportTypes.xet_ExportImportMode;
			sboCompany.XMLAsString = true;
			return sboDoc.GetAsXML();
		}

		/// <summary>
		/// Reads the document's event history for status ids 15, 17, 20 and 25 and returns false
		/// when any of them has one of the given statuses. LastOrDefault with a predicate finds a
		/// match wherever it is, so the date ordering does not change the result.
		/// </summary>
		public bool ValidarManifestoDoc(DocReceived doc, Entidade entity, DocReceivedStatusEnum[] status)
		{
			var histEvValid = DBInvOne.CreateObject<DocReceivedEventHist>();
			var query = new TableQuery(histEvValid);

			var listaDeEventos = new List<string> { "15", "17", "20", "25" };

			query.Where.Add(new QueryParam(histEvValid.Collumns[DocReceivedEventHist.FieldsName.DocReceivedId], eCondition.Equal, doc.Id));
			query.Where.Add(new QueryParam(histEvValid.Collumns[DocReceivedEventHist.FieldsName.StatusId], eCondition.In, listaDeEventos));

			var retorno = histEvValid.FillCollection<DocReceivedEventHist>(query)
				.OrderBy(c => c.DateAdd)
				.LastOrDefault(c => status.Contains(c.StatusIdEnum));

			return retorno == null;
		}

		/// <summary>
		/// Description and DbType of a user field, from B1Helper or CUFD, used to build a typed
		/// TableAdapterField.
		/// </summary>
		private sealed class MetadadoCampoDeUsuario
		{
			public MetadadoCampoDeUsuario(string descricao, DbType tipo)
			{
				Descricao = descricao;
				Tipo = tipo;
			}

			public string Descricao { get; }

			public DbType Tipo { get; }
		}
	}
}
