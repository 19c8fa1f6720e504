/*
 * Fills the whole fiscal note from the SAP document, the company settings and the process record.
 * FillNotaFiscal copies the header values, then calls the option, participant, line, expense,
 * transport, payment, total and validation steps in a fixed order on the shared _notaFiscal and
 * _doc. PreencheOpcoes runs before the participant steps because those read its flags. SetTaxCompl
 * classifies a document by the usage-process settings of each line into Opcoes flags that
 * PreencheOpcoes and PreencheTransportadora read. The remaining helpers load the document's
 * auxiliary additional expenses and the EPEC emission date from the process history.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.Extentiosn;
using Nampula.DI.B1;
using Nampula.DI.B1.AdditionalExpenses;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Linq;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using LogType = TaxOne.Tipos.Log.LogType;
using TaxOne.Dominio;

namespace InvoiceOne.DI.Processes
{
    public partial class NotaFiscalMapper
    {
        #region Escrituração

        /// <summary>
        /// Loads every usage-process record of the company and groups them by status. Each flag is
        /// true only when every line's Usage belongs to that group. TrueForAll returns true on an
        /// empty list, so a document with no lines gets every flag set.
        /// </summary>
        private void SetTaxCompl(Document pDoc)
        {
            var listaUsageProcess = DBTaxOne.GetAll<UtilizacaoProcesso>(new KeyValuePair<string, object>(UtilizacaoProcesso.FieldsName.EntidadeId, _settingCompany.CompanyId));
            var usagesCompl = listaUsageProcess.Where(c => c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.Usage_Complementar);
            var usagesTransf = listaUsageProcess.Where(c => c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.Usage_Transferencia);
            var usagesRessarcimentoSt = listaUsageProcess.Where(c => c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.Usage_RessarcimentoIcmsSt);
            var usagesDiferencialIcms = listaUsageProcess.Where(c => c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.Usage_DiferencialIcms);
            var usageNfeAjuste = listaUsageProcess.Where(c => c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.UsageNfeAjuste);
            var usageNfeAjusteSinief = listaUsageProcess.Where(c => c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.UsageNfeAjusteSinief);
            var nfeAjusteCiapOrDifal = listaUsageProcess.Where(c => c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.UsageNfeAjusteSinief_CIAP || c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.UsageNFeAjusteSinief_DIFAL);
            var usageNfeComplementar = listaUsageProcess.Where(c => c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.UsageNfeComplementar_Valor || c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.UsageNFeComplementar_Quantidade);
            var usageNfeComplementarQuantidade = listaUsageProcess.Where(c => c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.UsageNFeComplementar_Quantidade);
            var complementoDeValor = listaUsageProcess.Where(c => c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.UsageNfeComplementar_Valor);
            var usageNfeComplemtOutraEscrituracao = listaUsageProcess.Where(c => c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.UsageNfeComplemtOutraEscrituracao);
            var usageNfeRemessaTransferMercadoria = listaUsageProcess.Where(c => c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.UsageNFeRemessaTransferenciaMercadoria);
            var usageNfeTransferenciaCreditoAcumulado = listaUsageProcess.Where(c => c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.UsageNFeTransferenciaCreditoAcumulado);
            // The special-regime usages are kept as a list on the instance for later steps, not
            // turned into a flag here.
            _UtilizacoesRegimeEspecial = listaUsageProcess.Where(c => c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.UsageRegimeEspecial).ToList();

            // True when all lines fall into a single group: complementary, transfer or ICMS
            // differential. Two lines, one complementary and one transfer, give false.
            _notaFiscal!.Opcoes.IsTaxComplOrTransf = pDoc.Lines.TrueForAll(c => usagesCompl.Any(u => u.UsageId == c.Usage))
                                                    || pDoc.Lines.TrueForAll(c => usagesTransf.Any(u => u.UsageId == c.Usage))
                                                    || pDoc.Lines.TrueForAll(c => usagesDiferencialIcms.Any(u => u.UsageId == c.Usage));

            _notaFiscal.Opcoes.IsTaxTransf = pDoc.Lines.TrueForAll(c => usagesTransf.Any(u => u.UsageId == c.Usage));
            _notaFiscal.Opcoes.IsDiferencialIcms = pDoc.Lines.TrueForAll(c => usagesDiferencialIcms.Any(u => u.UsageId == c.Usage));
            _notaFiscal.Opcoes.IsRessarcimentoIcmsSt = pDoc.Lines.TrueForAll(c => usagesRessarcimentoSt.Any(u => u.UsageId == c.Usage));
            _notaFiscal.Opcoes.IsNfeAjuste = pDoc.Lines.TrueForAll(c => usageNfeAjuste.Any(p => p.UsageId == c.Usage));
            _notaFiscal.Opcoes.IsNfeAjusteSimbolico = pDoc.Lines.TrueForAll(c => usageNfeAjusteSinief.Any(p => p.UsageId == c.Usage));
            _notaFiscal.Opcoes.IsNfeAjusteCiapOuDifal = pDoc.Lines.TrueForAll(c => nfeAjusteCiapOrDifal.Any(p => p.UsageId == c.Usage));
            _notaFiscal.Opcoes.IsNfeComplemento = pDoc.Lines.TrueForAll(c => usageNfeComplementar.Any(p => p.UsageId == c.Usage));
            _notaFiscal.Opcoes.IsNfeComplementoDeQuantidade = pDoc.Lines.TrueForAll(c => usageNfeComplementarQuantidade.Any(p => p.UsageId == c.Usage));
            _notaFiscal.Opcoes.IsNfeComplementoDeValor = pDoc.Lines.TrueForAll(c => complementoDeValor.Any(p => p.UsageId == c.Usage));
            _notaFiscal.Opcoes.IsNFeComplementoOutrasEscrituracao = pDoc.Lines.TrueForAll(c => usageNfeComplemtOutraEscrituracao.Any(p => p.UsageId == c.Usage));
            _notaFiscal.Opcoes.IsNfTransferenciaMercadoria = pDoc.Lines.TrueForAll(c => usageNfeRemessaTransferMercadoria.Any(p => p.UsageId == c.Usage));
            _notaFiscal.Opcoes.IsNfeTransferenciaCreditoAculumado = pDoc.Lines.TrueForAll(c => usageNfeTransferenciaCreditoAcumulado.Any(p => p.UsageId == c.Usage));
            var nfeEstornoAvulso = listaUsageProcess.Where(c => c.UtilizacaoProcessoStatusEnum == UtilizacaoProcessoStatusEnum.UsageNFeEstornoAvulso);
            _notaFiscal.Opcoes.IsNfeEstornoAvulso = pDoc.Lines.TrueForAll(c => nfeEstornoAvulso.Any(p => p.UsageId == c.Usage));
        }

        private void FillNotaFiscal()
        {
            _notaFiscal!.Enviroment = (Models.Enviroment)_settingCompany.EnviromentId;
            _notaFiscal.BatchId = _process.BatchId;
            _notaFiscal.ProvedorSefazIdEnum = _settingCompany.ProvedorSefazIdEnum;
            _notaFiscal.AlterarDestinoOperacaoNfeSap = _settingCompany.AlterarDestinoOperacaoNfeSap;
            _notaFiscal.DestinoOperacao = _process.DestinoOperacao;

            _companySource.CheckIbgeCodeIsEmpty();

            // IndPag is always 2 here.
            _notaFiscal.IndPag = 2;
            // The series string is passed through MaxLength(3) before being assigned.
            _notaFiscal.Serie = _doc!.SeriesStr.MaxLength(3);
            _notaFiscal.NumeroNf = _doc.Serial;

            // In NFC-e (model "65") offline contingency, the number is one past the document's
            // Serial. For example, Serial 120 is sent as 121.
            if (_settingCompany.EmissionTypeNfceId == (int)EmissionTypeNfceEnum.ContingenciaOfflineNFCe
                && _process.ModelId == "65")
            {
                _notaFiscal.NumeroNf = _doc.Serial + 1;
            }

            _notaFiscal.CodigoIbge = _companySource.IbgeCode;

            // The deferred-ICMS value field name is copied only when deferral is configured,
            // otherwise _campoValorIcmsDiferimento keeps its previous value.
            if (TemIcmsDiferidoConfigurado())
            {
                _campoValorIcmsDiferimento = _entidade.CampoValorIcmsDiferimento;
            }

            _notaFiscal.DataVencimento = _doc.DocDueDate;
            _notaFiscal.DataEmissaoNfe = _doc.DocDate;
            // NF-e emission takes the document date plus the SAP document time, while NFC-e uses
            // the document date with the server's time.
            _notaFiscal.DataEmissaoNfe = AdicionaHoraDoSapEmUmaData(_notaFiscal.DataEmissaoNfe, (short)_doc.DocTime);
            _notaFiscal.DataEmissaoNfce = _doc.DocDate;
            _notaFiscal.DataEmissaoNfce = AdicionarDataDoSapComHoraDoServidor(_doc.DocDate);
            // Only the et_IncomingInvoice transaction type makes an inbound note. Every other type
            // is outbound.
            _notaFiscal.TipoNf = DocumentObjectType.GetDocTransactionType(_doc.ObjType) == eTransactionType.et_IncomingInvoice ? TipoDocumentoFiscalEnum.Entrada : TipoDocumentoFiscalEnum.Saida;
            _notaFiscal.DocEntry = _doc.DocEntry;
            _notaFiscal.CompanyId = _process.CompanyId;
            _notaFiscal.CompanyDb = _settingCompany.CompanyDb;
            _notaFiscal.DeliveryAddres = _process.DeliveryAddres;
            _notaFiscal.EndEntregaPadrao = _process.EndEntregaPadrao;

            // PreencheOpcoes must come first: PreencheEmitente, PreencheDestinatario and
            // PreencheTransportadora read flags it sets. Moving the calls around can change which
            // options the participants see.
            PreencheOpcoes();
            PreencheCabecalho();
            PreencheEmitente();
            PreencheDestinatario();
            PreencheAutorizacaoObterXml();
            PreencheListaDeVendedores();
            AdicionarCopiasParaEmail();
            CarregarTaxAuthorithiesType();
            CarregarTaxAmounts();
            CarregarDespesasAdicionaosLinha();
            CarregarDespesasAdicionaosDocumento();
            CarregarDespesasAdicionaosDocumentoAux();
            CarregarLotePorSerie();
            CarregarFci();
            CarregarIndTotal();
            CarregarInformacoesLinha();
            CarregarItemKit();
            CarregarItemCst();
            SetLocalDeRetiradaEEntrega();
            PreencheLinhas();
            PreencheRefExportacao();
            PreencheTransportadora();
            PreencheVeiculo();
            PreencheVolumes();
            PreencheVolumesEmbalagens();
            PreencheExporta();
            PreencheParcelas();
            PreencheObservacoes();
            PreenchePagamentos();
            PreencherAdiantamentos();
            CalcRateioDesconto();
            AtualizaTotais();
            ValidarDestinoOperacaoNfce();
            CarregarProdutosAgropecuario();
            CarregarDataEpec();
            PreencherRetencaoTransporte();
            PreencherDFeReferenciadoDevolucao();
            PreencherChavesDFeAnteriorCompraGov();
            ValidarCompraGovernamental();
        }

        private void CarregarDespesasAdicionaosDocumentoAux()
        {
            // Reads the document's additional-expense rows from the object's table suffix followed
            // by "3", joined to the expense master on ExpnsCode.
            var expensesAux = new DocumentAdditionalExpenses(_doc!.DBName, _doc.ObjType);
            var expense = new AdditionalExpense(_doc.DBName);
            expensesAux.TableName = DocumentObjectType.GetTableNameSufix(_doc.ObjType) + "3";

            var expensesActiveCollumn = new TableAdapterField()
            {
                Name = "DistrbMthd",
                Description = "Método de Distribuição",
            };
            // DistrbMthd is not among the adapter's default columns, so it is added to make the
            // filter below possible.
            expensesAux.Collumns.Add(expensesActiveCollumn);

            var queryExpensesAux = new TableQuery(expensesAux, true, "T0");
            var queryExternal = new TableQuery(expense, false, "T1");

            // Adds the master's ExpnsType to the selected fields, so the reader callback can read
            // it per row.
            queryExpensesAux.Fields.Add(new TableAdapterField(expense.Collumns[AdditionalExpense.FieldsName.ExpnsType]));

            queryExpensesAux.Joins.Add(new Join(queryExternal, new WhereCollection(
                                                    new QueryParam(expensesAux.Collumns[DocumentAdditionalExpenses.FieldsName.ExpnsCode])
                                                    {
                                                        Value1Column = new QueryParam(expense.Collumns[AdditionalExpense.FieldsName.ExpnsCode])
                                                    })));

            queryExpensesAux.Where.Add(new QueryParam(expensesAux.Collumns[DocumentAdditionalExpenses.FieldsName.DocEntry], _doc.DocEntry));
            // Only rows for this DocEntry whose DistrbMthd is "N" are loaded.
            queryExpensesAux.Where.Add(new QueryParam(expensesAux.Collumns[expensesActiveCollumn.Name], "N"));

            _docAdditionalExpensesesAux = expensesAux.FillCollection<DocumentAdditionalExpenses>(queryExpensesAux, (reader, expenses) =>
            {
                // Each loaded row gets an extra ExpnsType column carrying the joined master value.
                var exportacaoColumn = new TableAdapterField(expense.Collumns[AdditionalExpense.FieldsName.ExpnsType])
                {
                    Value = reader.Field<int>(AdditionalExpense.FieldsName.ExpnsType),
                };
                expenses.Collumns.Add(exportacaoColumn);
            });
        }

        private void CarregarDataEpec()
        {
            // Runs only for processes pending EPEC reconciliation. In every other status,
            // DhEmissaoEpec is left untouched.
            if (_process.StatusEpecIdEnum != StatusEpecEnum.PendenteDeConciliacaoEPEC)
            {
                return;
            }

            try
            {
                var xmlAutorizadoEpec = ObterXmlDeAltorizacaoEpc();

                if (string.IsNullOrEmpty(xmlAutorizadoEpec))
                {
                    return;
                }

                // Takes the first element in document order whose local name is dhEmi, ignoring
                // namespaces. Its text is stored as-is, without date parsing.
                var node = XDocument.Parse(xmlAutorizadoEpec)
                                    .Descendants()
                                    .FirstOrDefault(x => x.Name.LocalName == "dhEmi");

                var dataEmissao = node?.Value;

                // A missing XML or a missing or empty dhEmi leaves DhEmissaoEpec unchanged, while
                // an exception sets it to empty.
                if (string.IsNullOrEmpty(dataEmissao))
                {
                    return;
                }

                _notaFiscal!.DhEmissaoEpec = dataEmissao;
            }
            catch (Exception ex)
            {
                var msg = $"Erro ao carregar a data de autorização em EPEC. Erro: {ex.Message}";
                LOG.Error(msg);
                _notaFiscal!.DhEmissaoEpec = string.Empty;
            }
        }

        private string? ObterXmlDeAltorizacaoEpc()
        {
            // Looks up this batch's history rows with status AuthorizedEpec and a non-null return
            // XML.
            ProcessHist tableAdapter = DBInvOne.CreateObject<ProcessHist>();
            var query = new TableQuery(tableAdapter, true, "T0");
            query.Where.Add(new QueryParam(tableAdapter.Collumns[ProcessHist.FieldsName.BatchId], _process.BatchId));
            query.Where.Add(new QueryParam(tableAdapter.Collumns[ProcessHist.FieldsName.StatusId], ProcessStatusEnum.AuthorizedEpec));
            query.Where.Add(new QueryParam(tableAdapter.Collumns[ProcessHist.FieldsName.XmlDeRetorno], eCondition.IsNotNull));
            var processHists = tableAdapter.FillCollection<ProcessHist>(query, null);

            // Returns empty when no such row exists, which CarregarDataEpec treats as nothing to
            // load.
            if (!processHists.Any())
            {
                return string.Empty;
            }

            // The newest row by DateAdd wins, and its stored XML is unzipped with UnZipStr before
            // returning.
            return processHists.OrderByDescending(c => c.DateAdd).First().XmlDeRetorno.UnZipStr();

        }
        #endregion
    }
}
