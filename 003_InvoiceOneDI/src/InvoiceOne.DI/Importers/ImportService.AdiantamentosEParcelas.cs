/*
 * Helpers of the import service that fill a document built from a received XML: the Ie value, the
 * ObservacoesDoDiario remark, linked down payments, the carrier code, user fields and the
 * installments of output documents. PreencherListaDeAdiantamentos draws open down payments of the
 * base order and lowers DocTotal. PreencherListaDeParcelasDeSaida reads both DocTotal and
 * DownPaymentsToDraw, so the order of these two calls changes the installments. Installments start
 * from the XML duplicates and may be replaced by the payment terms of the base sales order or of
 * the business partner. The fields _dataVencimento and _deveAlterarDataVencimento are read and set
 * here.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TaxOne.Comum;
using TaxOne.DI.Helpers;
using TaxOne.DI.Template;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        /// <summary>
        /// For an output CT-e, returns the TaxId1 of the first party flagged as tomador, checked in
        /// this order: Expedidor, Remetente, Recebedor, Destinatario, Outros. An output CT-e with
        /// no tomador flag falls through to the general rules. Input documents, and output ones
        /// when IsGeneralSettingEmitter is false, use EmitterIe. Output documents when it is true
        /// use DestIe. Every returned value has its formatting removed and is trimmed.
        /// </summary>
        private static string ObterIeDoXml(IXml xmlProc, DocReceived docReceived)
        {
            var xmlCte = xmlProc as IXmlCte;
            if (xmlCte != null && docReceived.InOrOut == InOrOutEnum.Saida)
            {
                if (xmlCte.IsTomadorExpeditor)
                {
                    return xmlCte.Expedidor.TaxId1.RemoverFormatacao().SafeTrim();
                }

                if (xmlCte.IsTomadorRemetente)
                {
                    return xmlCte.Remetente.TaxId1.RemoverFormatacao().SafeTrim();
                }

                if (xmlCte.IsTomadorRecebedor)
                {
                    return xmlCte.Recebedor.TaxId1.RemoverFormatacao().SafeTrim();
                }

                if (xmlCte.IsTomadorDestinatario)
                {
                    return xmlCte.Destinatario.TaxId1.RemoverFormatacao().SafeTrim();
                }

                if (xmlCte.IsTomadorOutros)
                {
                    return xmlCte.Outros.TaxId1.RemoverFormatacao().SafeTrim();
                }
            }

            if (docReceived.InOrOut == InOrOutEnum.Saida && !IsGeneralSettingEmitter())
            {
                return xmlProc.EmitterIe.RemoverFormatacao().SafeTrim();
            }

            if (docReceived.InOrOut != InOrOutEnum.Saida)
            {
                return xmlProc.EmitterIe.RemoverFormatacao().SafeTrim();
            }

            return xmlProc.DestIe.RemoverFormatacao().SafeTrim();
        }

        /// <summary>
        /// Returns empty unless InformarObservacoesDoDiario is on. Otherwise it fills the
        /// ObservacoesDoDiario template with the Serial, CardCode and CardName that ObterCampos
        /// provides.
        /// </summary>
        private string ObterObservacaoDoDiario(Document document, ReceiptSetting settingReceiv)
        {
            if (!settingReceiv.InformarObservacoesDoDiario)
            {
                return string.Empty;
            }

            var template = new StringTemplate(ObterCampos(document), settingReceiv.ObservacoesDoDiario);
            return template.GetString();
        }

        private Dictionary<string, string> ObterCampos(Document document)
        {
            return new Dictionary<string, string>
            {
                { "Serial", document.Serial.To<string>() },
                { "CardCode", document.CardCode },
                { "CardName", document.CardName }
            };
        }

        public void PreencherListaDeAdiantamentos(ReceiptSetting settingReceiv, CompanySource company, Document doc)
        {
            // A purchase down payment is never matched against other down payments, and a document
            // with no positive total has nothing to draw.
            if (!settingReceiv.AtribuirAdiantamentoVinculado || doc.ObjType == eDocumentObjectType.oPurchaseDownPayments)
            {
                return;
            }

            if (doc.DocTotal <= 0)
            {
                return;
            }

            // The list is replaced here, so any early return below leaves it empty rather than
            // null.
            doc.DownPaymentsToDraw = new List<DocumentDownPaymentsToDraw>();
            decimal saldoDocumento = doc.DocTotal;
            // Only the first line's base decides which order is searched. Bases other than
            // purchase orders, purchase down payments and sales orders stop the method.
            var baseEntry = doc.Lines.FirstOrDefault();

            if (baseEntry.BaseType != eDocumentObjectType.oPurchaseOrders
                && baseEntry.BaseType != eDocumentObjectType.oPurchaseDownPayments
                && baseEntry.BaseType != eDocumentObjectType.oOrders)
            {
                return;
            }

            var baseEntryId = baseEntry.BaseEntry;
            var baseType = baseEntry.BaseType.To<int>();

            // When the base is a purchase down payment, the search goes one level higher. That
            // down payment's first line must come from a purchase order, whose entry and type then
            // replace the base values. Otherwise nothing is drawn.
            if (baseEntry.BaseType == eDocumentObjectType.oPurchaseDownPayments)
            {
                var documentAdiantamento = new Document(company.CompanyDb, eDocumentObjectType.oPurchaseDownPayments);
                if (!documentAdiantamento.GetByKey(baseEntry.BaseEntry))
                {
                    return;
                }

                documentAdiantamento.FillLines(false);
                var linhaPedidoAdiantamento = documentAdiantamento.Lines.FirstOrDefault();
                if (linhaPedidoAdiantamento == null || linhaPedidoAdiantamento.BaseType != eDocumentObjectType.oPurchaseOrders)
                {
                    return;
                }

                baseEntryId = linhaPedidoAdiantamento.BaseEntry;
                baseType = linhaPedidoAdiantamento.BaseType.To<int>();
            }

            if (baseEntryId == 0)
            {
                return;
            }

            // The query has no ORDER BY, so rows come back in whatever order the database returns
            // them, and that order decides which down payments are drawn first.
            var adiantamentosDoPedido = ObterAdiantamentosDoPedido(company.CompanyDb, baseType, baseEntryId);
            if (adiantamentosDoPedido == null || !adiantamentosDoPedido.Any())
            {
                return;
            }

            decimal totalDosAdiantamentos = 0;
            decimal docTotal = 0;
            // Each positive balance is drawn in full until the running total reaches the document
            // balance, and the last one is cut to what remains. For example, DocTotal 1000 with
            // balances 300, 500 and 400 draws 300, then 500, then 400 - (1200 - 1000) = 200, and
            // the loop stops there.
            foreach (var adiantamento in adiantamentosDoPedido)
            {
                if (adiantamento.BalanceDp <= 0)
                {
                    continue;
                }

                totalDosAdiantamentos += adiantamento.BalanceDp;
                // docTotal holds the smaller of the running total and the document balance, that
                // is, the amount actually drawn so far.
                docTotal = totalDosAdiantamentos > saldoDocumento ? saldoDocumento : totalDosAdiantamentos;
                if (totalDosAdiantamentos >= saldoDocumento)
                {
                    doc.DownPaymentsToDraw.Add(new DocumentDownPaymentsToDraw
                    {
                        DocEntry = adiantamento.DocEntry,
                        BaseDocNum = adiantamento.DocNum,
                        ObjType = (eDocumentObjectType)adiantamento.ObjType.To<int>(),
                        DrawnSum = adiantamento.BalanceDp - (totalDosAdiantamentos - saldoDocumento)
                    });
                    break;
                }

                doc.DownPaymentsToDraw.Add(new DocumentDownPaymentsToDraw
                {
                    DocEntry = adiantamento.DocEntry,
                    BaseDocNum = adiantamento.DocNum,
                    ObjType = (eDocumentObjectType)adiantamento.ObjType.To<int>(),
                    DrawnSum = adiantamento.BalanceDp
                });
            }

            // In the example, DocTotal drops to 0. With a single balance of 300 it would drop to
            // 700. When no balance is positive, DocTotal stays unchanged and the list stays empty.
            doc.DocTotal -= docTotal;
        }

        /// <summary>
        /// Returns valorAdiantamento while docTotal exceeds totalDosAdiantamentos. Otherwise it
        /// returns the absolute value of docTotal - ValorUltimoAdiantamento; for example, 1000,
        /// 1200, any value, 400 gives 600.
        /// </summary>
        private decimal CalcularValorAdiantamento(decimal docTotal, decimal totalDosAdiantamentos, decimal valorAdiantamento, decimal ValorUltimoAdiantamento)
        {
            if (docTotal > totalDosAdiantamentos)
            {
                return valorAdiantamento;
            }

            valorAdiantamento = docTotal - ValorUltimoAdiantamento;
            return Math.Abs(valorAdiantamento);
        }

        /// <summary>
        /// Returns purchase (ODPO) and sales (ODPI) down payments that have a positive PaidNet and
        /// a line based on the given document type and entry. BalanceDp is PaidNet minus DpApplNet.
        /// Every table is read from the same company database.
        /// </summary>
        public List<AdiantametoDoPedido> ObterAdiantamentosDoPedido(string companyDb, int baseType, int baseEntry)
        {
            // The database name and the two integers are written straight into the SQL text, and
            // the text passes through ConvertSql before it runs.
            var query = string.Format(@"Select
                            T1.[ObjType], T1.[DocEntry], T0.[DocNum], T1.[PaidNet] - T1.[DpApplNet] as [BalanceDp]
                            From [{0}]..[ODPO] T0
                            Inner Join
                            [{1}]..[DPO15] T1 ON T0.[DocEntry] = T1.[DocEntry]
                            Where T1.[PaidNet] > 0
                              And Exists
                                  (Select 
                                   1
                                   From [{2}]..[DPO1] T2
                                   WHERE T2.[BaseType] = {3}
                                     AND T2.[BaseEntry] = {4}
                                And T2.[DocEntry]=T0.[DocEntry])
                            Union All
                            Select
                                T1.[ObjType], T1.[DocEntry], T0.[DocNum], T1.[PaidNet] - T1.[DpApplNet] as [BalanceDp]
                            From [{5}]..[ODPI] T0
                            INNER JOIN
                            [{6}]..[DPI15] T1 ON T0.[DocEntry]=T1.[DocEntry]
                            WHERE T1.[PaidNet]>0
                              And Exists
                              (Select 
                               1
                               From [{7}]..[DPI1] T2
                               WHERE T2.[BaseType] =  {8}
                                 AND T2.[BaseEntry] = {9}
                            And T2.[DocEntry]=T0.[DocEntry])", companyDb, companyDb, companyDb, baseType, baseEntry, companyDb, companyDb, companyDb, baseType, baseEntry).ConvertSql();

            var vResult = new DataTable();
            // A failing query is only logged together with its text. vResult then stays an empty
            // table and the method returns an empty list.
            try
            {
                vResult = Connection.Instance.SqlServerQuery(query);
            }
            catch (Exception ex)
            {
                LOG.Info("Erro: " + ex.Message + " :: Query: " + query);
            }

            if (vResult.Rows.Count <= 0)
            {
                return new List<AdiantametoDoPedido>();
            }

            // Null columns become an empty string or zero instead of reaching Field<T>.
            return vResult.AsEnumerable().Select(item => new AdiantametoDoPedido
            {
                ObjType = item.IsNull("ObjType") ? string.Empty : item.Field<string>("ObjType"),
                DocEntry = item.IsNull("DocEntry") ? 0 : item.Field<int>("DocEntry"),
                DocNum = item.IsNull("DocNum") ? 0 : item.Field<int>("DocNum"),
                BalanceDp = item.IsNull("BalanceDp") ? 0 : item.Field<decimal>("BalanceDp")
            }).ToList();
        }

        /// <summary>
        /// Returns empty unless IncluirCodTransportadora is on. Otherwise it returns the CardCode
        /// of the supplier whose CPF/CNPJ matches the XML carrier, or empty when no supplier
        /// matches.
        /// </summary>
        private string ObterTransportadora(IXml xmlProc, ReceiptSetting settingReceiv, Document doc)
        {
            if (!settingReceiv.IncluirCodTransportadora)
            {
                return string.Empty;
            }

            var partner = _partnerService.GetPartnerBy(doc.DBName, eCardType.cSupplier, xmlProc.TranspCpfCnpj, false);

            if (partner == null)
            {
                partner = new BusinessPartner
                {
                    CardCode = string.Empty,
                    CardName = string.Empty
                };
            }

            return partner.CardCode;
        }

        /// <summary>
        /// A layout code hands the work to the layout variant. Otherwise the user fields set up for
        /// this XML type are read from the XML, each found tuple holding the field setting, a line
        /// number and a value. Header fields go to the document columns. Each line gets only the
        /// tuples whose line number equals its index in doc.Lines and whose value is not null.
        /// </summary>
        private void PreencherCamposDeUsuarios(ReceiptSetting settingReceiv, DocReceived docReceived, IXml xmlProc, Document doc)
        {
            if (!string.IsNullOrEmpty(xmlProc.CodigoLayout))
            {
                PreencherCamposDeUsuariosPoLayout(settingReceiv, docReceived, xmlProc, doc);
                return;
            }

            var camposComXmlType = settingReceiv.UserFields.Where(c => c.XmlTypeId == docReceived.XmlTypeId).ToList();
            var camposEncontrados = _camposDeUsuariosDoXml.ObterValoresDoCabecalho(xmlProc.XmlString, camposComXmlType);

            // The whole list is passed here; IncluirCamposDeUsuarioNoDocumento keeps only the
            // Document-type fields.
            IncluirCamposDeUsuarioNoDocumento(doc.DBName, doc.TableName, UserTableTypeEnum.Document, doc.Collumns, camposEncontrados);

            foreach (var linhaDoc in doc.Lines)
            {
                int numeroDaLinha = doc.Lines.IndexOf(linhaDoc);
                var camposDaLinha = camposEncontrados.Where(c => c.Item2 == numeroDaLinha && c.Item3 != null).ToList();
                IncluirCamposDeUsuarioNoDocumento(doc.DBName, linhaDoc.TableName, UserTableTypeEnum.LineOfDocument, linhaDoc.Collumns, camposDaLinha);
            }
        }

        /// <summary>
        /// Follows the same flow as PreencherCamposDeUsuarios. The field settings come from the
        /// layout for the company, and the XML text is unzipped from docReceived.XmlFile instead of
        /// read from xmlProc.XmlString.
        /// </summary>
        private void PreencherCamposDeUsuariosPoLayout(ReceiptSetting settingReceiv, DocReceived docReceived, IXml xmlProc, Document doc)
        {
            var configuracoesDeCampos = ObterCamposDeUsuariosDoLayout(xmlProc.CodigoLayout, docReceived.CompanyId);
            var camposEncontrados = _camposDeUsuariosDoXml.ObterValoresDoCabecalho(docReceived.XmlFile.UnZipStr(), configuracoesDeCampos);

            IncluirCamposDeUsuarioNoDocumento(doc.DBName, doc.TableName, UserTableTypeEnum.Document, doc.Collumns, camposEncontrados);

            foreach (var linhaDoc in doc.Lines)
            {
                int numeroDaLinha = doc.Lines.IndexOf(linhaDoc);
                var camposDaLinha = camposEncontrados.Where(c => c.Item2 == numeroDaLinha && c.Item3 != null).ToList();
                IncluirCamposDeUsuarioNoDocumento(doc.DBName, linhaDoc.TableName, UserTableTypeEnum.LineOfDocument, linhaDoc.Collumns, camposDaLinha);
            }
        }

        public List<ReceiptSettingUserField> ObterCamposDeUsuariosDoLayout(string codigoLayout, int companyId)
        {
            return _servicoCamposUsuarios.ObterCamposDeUsuariosDoLayout(codigoLayout, companyId);
        }

        /// <summary>
        /// Appends one new column per matching field, carrying the found value, to the given column
        /// list. Nothing changes when no field matches the table type.
        /// </summary>
        private void IncluirCamposDeUsuarioNoDocumento(string companyDb, string tableName, UserTableTypeEnum userTableType, List<TableAdapterField> collumns, List<Tuple<ReceiptSettingUserField, int, object>> camposEncontrados)
        {
            var camposDeUsuario = camposEncontrados.Where(c => c.Item1.UserFieldTableEnum == userTableType).ToList();

            if (!camposDeUsuario.Any())
            {
                return;
            }

            foreach (var campo in camposDeUsuario)
            {
                var userFieldTable = ObterUserField(companyDb, tableName, campo.Item1.UserFieldName);
                userFieldTable.Value = campo.Item3;
                collumns.Add(userFieldTable);
            }
        }

        /// <summary>
        /// Maps the user field's EditType to a DbType: D to Date, B to Decimal, N to Int32, and any
        /// other value to String. The column label is the field's Descr.
        /// </summary>
        private TableAdapterField ObterUserField(string bancoDeDados, string tableName, string nomeDoCampo)
        {
            var userField = B1Helper.GetUserField(tableName, nomeDoCampo, bancoDeDados);
            DbType tipo;
            switch (userField.EditType)
            {
                case "D":
                    tipo = DbType.Date;
                    break;
                case "B":
                    tipo = DbType.Decimal;
                    break;
                case "N":
                    tipo = DbType.Int32;
                    break;
                default:
                    tipo = DbType.String;
                    break;
            }

            return new TableAdapterField(nomeDoCampo, userField.Descr, tipo);
        }

        #region PreenchrListaDeParcelas

        /// <summary>
        /// Output documents go to PreencherListaDeParcelasDeSaida, which takes no exception flag.
        /// All other documents go to the input variant along with aviseAtravesDeException.
        /// </summary>
        public void PreenchrListaDeParcelas(ReceiptSetting settingReceiv, CompanySource company, Document doc, DocReceived docReceived, IXml xmlProc = null, bool aviseAtravesDeException = false)
        {
            if (docReceived.IsOutput)
            {
                PreencherListaDeParcelasDeSaida(settingReceiv, company, doc, docReceived, xmlProc);
                return;
            }

            PreencherListaDeParcelasDeEntrada(settingReceiv, company, doc, docReceived, xmlProc, aviseAtravesDeException);
        }

        /// <summary>
        /// Builds installments from the XML duplicates, then may replace them with installments
        /// from the payment terms of the base sales order or of the business partner. The last list
        /// built is stored along with its count, unless the rateio path returns early.
        /// </summary>
        public void PreencherListaDeParcelasDeSaida(ReceiptSetting settingReceiv, CompanySource company, Document doc, DocReceived docReceived, IXml xmlProc = null)
        {
            xmlProc = xmlProc ?? GetXmlProc(docReceived);

            var listaDeParcelas = new List<Installment>();
            int dataPagamentoFixa = 0;
            var deveUsarCondicaoPgto = false;
            if (settingReceiv.ConsiderarDataPgtFixaSap)
            {
                dataPagamentoFixa = ObterDataFixaPagamento(doc, docReceived);
                // With a fixed payment day, DocDueDate becomes _dataVencimento moved to that day.
                // It stays _dataVencimento when no day was found or when the date is MinValue.
                doc.DocDueDate = dataPagamentoFixa.IsZeroOrNull() || _dataVencimento == DateTime.MinValue ? _dataVencimento : _dataVencimento.AlterarDia(dataPagamentoFixa);
            }

            // Kept in a field rather than a local. Due dates are moved only when the setting is on
            // and a non-zero fixed day was found.
            _deveAlterarDataVencimento = settingReceiv.ConsiderarDataPgtFixaSap && !dataPagamentoFixa.IsZeroOrNull();

            // When ConsiderarRateioNasParcelas holds, PreenchrRateioDeParcelas builds the
            // installments, and everything below, including the final assignment and
            // ValidarParcelas, is skipped.
            if (ConsiderarRateioNasParcelas(xmlProc, settingReceiv))
            {
                PreenchrRateioDeParcelas(xmlProc, listaDeParcelas, doc, dataPagamentoFixa);
                return;
            }

            var parcela = 1;
            // Creates one installment per duplicate in nDup order, numbered from 1, so three
            // duplicates give InstlmntID 1, 2 and 3. The due date is parsed with DocDate passed
            // along and moved to the fixed day when _deveAlterarDataVencimento is set. The amount
            // comes from vLiq or vDup, depending on the setting.
            foreach (var dup in xmlProc.Cob.OrderBy(c => c.nDup))
            {
                var installment = new Installment(doc.DBName, doc.ObjType)
                {
                    InstlmntID = parcela++,
                    DueDate = _deveAlterarDataVencimento ? dup.dVenc.ParseToDateTimeXml(doc.DocDate).AlterarDia(dataPagamentoFixa) : dup.dVenc.ParseToDateTimeXml(doc.DocDate),
                    InsTotal = settingReceiv.ConsiderarValorTagVLiq ? dup.vLiq.ParseDecimalXml() : dup.vDup.ParseDecimalXml()
                };

                listaDeParcelas.Add(installment);
            }

            var documentoComDocumentoBaseDePedidoDeCompra = doc.Lines.Any(c => c.BaseType == eDocumentObjectType.oOrders);
            var sobrescreverParcelasDoPedidoDeCompra = settingReceiv.UsarParcelasDoPedidoDeVenda && documentoComDocumentoBaseDePedidoDeCompra;
            // Runs only when Installments already holds a list and some line has BaseLine above 0.
            // The order loaded is the first line's BaseEntry. If its installment count differs
            // from the number of XML duplicates, the mismatch is written to history and thrown.
            if (settingReceiv.ValidarQtdParcelaPedidoVenda && doc.Installments != null)
            {
                if (doc.Lines.Any(c => c.BaseLine > 0))
                {
                    var objDocumentBase = B1Helper.GetDocument(doc.Lines.Select(c => c.BaseEntry).FirstOrDefault(), eDocumentObjectType.oOrders, company.CompanyDb);
                    objDocumentBase.FillLines(true);
                    objDocumentBase.FillInstallments();

                    if (objDocumentBase.Installments.Count != xmlProc.Cob.Length)
                    {
                        var mensagem = "Erro ao atribuir o docomento base, a quantidades de parcelas do xml é diferente ao do documento base!";

                        _histStore.AddHistoricBy(docReceived.Id, mensagem, DocReceivedStatusEnum.None);
                        throw new Exception(mensagem);
                    }
                }
            }

            if (sobrescreverParcelasDoPedidoDeCompra)
            {
                // Collects the distinct non-zero base entries.
                var idOrdersIds = doc.Lines.Where(c => c.BaseEntry != 0).GroupBy(c => c.BaseEntry).Select(c => c.Key).ToList();
                if (idOrdersIds.Any())
                {
                    Document pedidoDeVenda = ObterPedidoDeVenda(settingReceiv, company, docReceived, idOrdersIds);
                    var pedidoDeVendaTemCondicaoDePagamento = pedidoDeVenda != null && pedidoDeVenda.GroupNum > 0;
                    // The order's payment terms replace the list only when its GroupNum is above 0
                    // and no down payment is being drawn. DownPaymentsToDraw must not be null at
                    // this point.
                    if (pedidoDeVendaTemCondicaoDePagamento && !doc.DownPaymentsToDraw.Any())
                    {
                        listaDeParcelas = ObterNovasParcelasDaCondicao(company, pedidoDeVenda.GroupNum, doc.DocTotal, doc.DocDate, doc.TaxDate, dataPagamentoFixa, false);
                        deveUsarCondicaoPgto = true;
                    }

                    // GroupNum and PeyMethod are copied from any order found, even when its terms
                    // were not used.
                    if (pedidoDeVenda != null)
                    {
                        doc.GroupNum = pedidoDeVenda.GroupNum;
                        doc.PeyMethod = pedidoDeVenda.PeyMethod;
                    }

                    if (listaDeParcelas.Any())
                    {
                        doc.DocDueDate = listaDeParcelas.LastOrDefault().DueDate;
                    }
                }
            }

            // The partner's terms replace the list unless the order's terms were already used. A
            // GroupNum of -1 leaves the list unchanged.
            if (settingReceiv.ConsiderarDataPgtFixaSap && !string.IsNullOrEmpty(docReceived.CardCode) && !deveUsarCondicaoPgto)
            {
                var businessPartner = B1Helper.GetBusinessPartner(docReceived.CardCode, doc.DBName);
                if (businessPartner.GroupNum != -1)
                {
                    listaDeParcelas = ObterNovasParcelasDaCondicao(company, businessPartner.GroupNum, doc.DocTotal, doc.DocDate, doc.TaxDate, dataPagamentoFixa, true);

                    if (!listaDeParcelas.IsEmpty())
                    {
                        doc.DocDueDate = listaDeParcelas.LastOrDefault().DueDate;
                    }
                }
            }

            doc.Installments = listaDeParcelas;
            doc.Installmnt = listaDeParcelas.Count;

            // ValidarParcelas is skipped whenever overwriting was enabled, even when no order was
            // found or its terms were not applied.
            if (!sobrescreverParcelasDoPedidoDeCompra)
            {
                ValidarParcelas(company, doc, xmlProc);
            }
        }

        /// <summary>
        /// A return of 0 means no fixed day. That happens when the document has no CardCode or no
        /// DateReceived. Otherwise the partner service is asked using the day of the month the
        /// document was received, for example 17 for a document received on the 17th.
        /// </summary>
        private int ObterDataFixaPagamento(Document doc, DocReceived docReceived)
        {
            if (string.IsNullOrWhiteSpace(docReceived.CardCode) || docReceived.DateReceived == DateTime.MinValue)
            {
                return 0;
            }

            var diaDaEmissao = docReceived.DateReceived.Day;
            return _partnerService.GetDataPagamentoParceiro(doc.DBName, docReceived.CardCode, diaDaEmissao);
        }

        #endregion
    }
}
