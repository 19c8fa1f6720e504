/*
 * Binds an imported XML line to an open line of a base document in SAP Business One, and fills in
 * the line's tax amounts and NCM id. TryAddBaseLineByIfNeeded walks the base document types
 * returned for the line's object type. For each type it tries, as the settings allow, xPed as
 * DocEntry or DocNum, then NumAtCard, then partner code plus XML total. Every successful lookup
 * loads a Document and hands it to SetBaseDocBy. That method picks an open line with the same
 * ItemCode whose (LineNum, DocEntry) pair is not yet in _lineNuns, and records the pair it picks,
 * so later calls skip that base line. TenteVincularPorCatalogo is a separate path that matches
 * sales orders by the first ObsCont text.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Extentions;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Processes;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.NotaFiscal;
using Nampula.DI.B1.SalesTaxCode;
using Nampula.DI.SqlDialects;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.DI.Helpers;
using TaxOne.DI.Impostos;
using TaxOne.DI.RegrasImportacaoXml;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using Document = Nampula.DI.B1.Documents.Document;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        /// <summary>
        /// Each early exit writes a debug log, and all but the settings and verificarItensDodPedido
        /// exits also add a history entry to docReceived with its current status. When
        /// verificarItensDodPedido is true, nothing is bound here.
        /// </summary>
        private void TryAddBaseLineByIfNeeded(
            IXml xmlProc, DocReceived docReceived, ImportLine newLine, ReceiptSetting receiptSetting, string xPed, string nItemPed, bool verificarItensDodPedido
        )
        {
            if (verificarItensDodPedido) return;

            if (!receiptSetting.BindPurchaseOrder)
            {
                LOG.DebugFormat("[DESATIVADO] Vincular com documento base automático está desativo");
                return;
            }

            LOG.DebugFormat("Buscando Linha Base para [{0}:{1}]", newLine.cProd, newLine.xProd);

            // The base line is chosen by the resolved ItemCode, so a line whose product search
            // found nothing cannot be bound, and the reason is written to the history.
            if (newLine.FoundBy == FoundByEnum.None)
            {
                var message = "O item " + newLine.xProd + " não foi encontrado não sendo possível vincular com o documento de base, verifique se a parametrização de busca de produtos está correta nas configurações de recebimento.";
                LOG.DebugFormat(message);
                _histStore.AddHistoricBy(docReceived.Id, message, docReceived.StatusEnum);
                return;
            }

            // An empty xPed is tolerated only when the partner-plus-total search is enabled,
            // because that is the one lookup below that does not read xPed.
            if (string.IsNullOrWhiteSpace(xPed) && !receiptSetting.ProcurarPedidoPorTotalECodigoPn)
            {
                LOG.DebugFormat("Não tem xPed no XML");
                _histStore.AddHistoricBy(docReceived.Id, "Não tem xPed no XML", docReceived.StatusEnum);
                return;
            }

            if (newLine.ObjType == eDocumentObjectType.None)
            {
                LOG.DebugFormat("Formato do documento inválido");
                _histStore.AddHistoricBy(docReceived.Id, "Formato do documento inválido", docReceived.StatusEnum);
                return;
            }

            var company = GetCompanyBy(docReceived.CompanyId);
            // The base document types are tried in the returned order, and the loop stops at the
            // first type that gives newLine a positive BaseEntry.
            var baseDocs = new DocTypeBaseService().GetBaseDocsBy(newLine.ObjType);

            foreach (var objType in baseDocs)
            {
                var doc = new Document(company.CompanyDb, objType);
                // Numeric lookups need xPed, stripped of symbols, to fit in an int, since GetByKey
                // and the DocNum filter take one. Example: 3000000000 is above 2147483647, so both
                // number lookups are skipped for it and only NumAtCard or the total search can
                // apply.
                if (!string.IsNullOrEmpty(xPed) && xPed.NoSimbols().To<long>() <= Int32.MaxValue)
                {
                    // Under this setting xPed is tried first as a DocEntry and then as a DocNum. A
                    // DocEntry hit breaks out of the type loop, while a DocNum hit returns from
                    // the method.
                    if (receiptSetting.BindPurchaseOrderByDocNum)
                    {
                        // Any letter in xPed rules out the numeric lookups, and the mismatch is
                        // written to the history instead.
                        if (!ExisteCaracter(xPed))
                        {
                            if (TentarVincularPedidoPorDocEntry(doc, xPed, newLine, docReceived, nItemPed, receiptSetting))
                            {
                                break;
                            }

                            if (TentarVincularPedidoPorDocNum(doc, xPed, newLine, docReceived, nItemPed, receiptSetting))
                            {
                                return;
                            }
                        }
                        else
                        {
                            var msg =
                                $"Valor da tag xPed [{xPed}] do XML não é compatível com o tipo [DocNum] do SAP.";
                            LOG.DebugFormat(msg);
                            _histStore.AddHistoricBy(docReceived.Id, msg, docReceived.StatusEnum);
                        }
                    }

                    // This setting also goes through the DocNum lookup, which filters by open
                    // status and, when present, the XML's CardCode.
                    if (receiptSetting.BindPurchaseOrderByInternalNum)
                    {
                        if (!ExisteCaracter(xPed))
                        {
                            if (TentarVincularPedidoPorDocNum(doc, xPed, newLine, docReceived, nItemPed, receiptSetting))
                            {
                                return;
                            }
                        }
                        else
                        {
                            var msg =
                                $"Valor da tag xPed [{xPed}] do XML não é compatível com o tipo [DocEntry] do SAP.";
                            LOG.DebugFormat(msg);
                            _histStore.AddHistoricBy(docReceived.Id, msg, docReceived.StatusEnum);
                        }
                    }
                }

                // NumAtCard matching runs for any non-empty xPed, including values with letters or
                // values too large for an int.
                if (receiptSetting.BindPurchaseOrderByNumAtCard && !string.IsNullOrEmpty(xPed))
                {
                    if (TentarVincularPedidoPorNumAtCard(doc, company, xPed, newLine, docReceived, nItemPed, receiptSetting))
                    {
                        return;
                    }
                }

                // Last fallback for each type. It returns by itself when
                // ProcurarPedidoPorTotalECodigoPn is off or the type is a purchase delivery note.
                SetPedidoPorPnETotalDoDocumento(xmlProc, doc, company, objType, newLine, docReceived, nItemPed, receiptSetting);

                // A BaseEntry set by any path above ends the search over base types.
                if (newLine.BaseEntry > 0) break;
            }
        }

        /// <summary>
        /// Treats xPed as the document key. It succeeds only when the document loads, passes
        /// DocumentoBaseCompativel, and still has a free line for the item.
        /// </summary>
        private bool TentarVincularPedidoPorDocEntry(
            Document doc,
            string xPed,
            ImportLine newLine,
            DocReceived docReceived,
            string nItemPed,
            ReceiptSetting receiptSetting
        )
        {
            if (!doc.GetByKey(xPed.NoSimbols().To<int>()))
            {
                return false;
            }

            if (!DocumentoBaseCompativel(doc, docReceived))
            {
                LOG.DebugFormat("xPed [{0}] encontrado como DocEntry [{1}] do PN [{2}], diferente do XML [{3}]. Tentando DocNum.", xPed, doc.DocEntry, doc.CardCode, docReceived.CardCode);
                return false;
            }

            return TentarAtribuirLinhaBase(doc, newLine, docReceived, nItemPed, receiptSetting);
        }

        /// <summary>
        /// Finds the open document with DocNum equal to xPed (and the XML CardCode when there is
        /// one). It then reloads that document by key and rechecks it before choosing a line.
        /// </summary>
        private bool TentarVincularPedidoPorDocNum(
            Document doc,
            string xPed,
            ImportLine newLine,
            DocReceived docReceived,
            string nItemPed,
            ReceiptSetting receiptSetting
        )
        {
            var docEntry = ObterPedidoAbertoPorDocNum(doc, xPed.NoSimbols().To<int>(), docReceived.CardCode);

            if (docEntry == null || !doc.GetByKey(docEntry.DocEntry))
            {
                return false;
            }

            if (!DocumentoBaseCompativel(doc, docReceived))
            {
                return false;
            }

            return TentarAtribuirLinhaBase(doc, newLine, docReceived, nItemPed, receiptSetting);
        }

        /// <summary>
        /// Only the first document returned by ObterDocEntryDoCatalogo is tried. If it fails the
        /// checks or has no free line for the item, the result is false.
        /// </summary>
        private bool TentarVincularPedidoPorNumAtCard(
            Document doc,
            CompanySource company,
            string xPed,
            ImportLine newLine,
            DocReceived docReceived,
            string nItemPed,
            ReceiptSetting receiptSetting
        )
        {
            var docEntryList = ObterDocEntryDoCatalogo(doc, company, xPed, docReceived.CardCode);
            if (!docEntryList.Any())
            {
                return false;
            }

            var docEntry = docEntryList.First();
            if (!doc.GetByKey(docEntry.DocEntry) || !DocumentoBaseCompativel(doc, docReceived))
            {
                return false;
            }

            return TentarAtribuirLinhaBase(doc, newLine, docReceived, nItemPed, receiptSetting);
        }

        /// <summary>
        /// SetBaseDocBy returns nothing, so success is read back from newLine.BaseEntry. When no
        /// free matching line exists, the line is left untouched and the caller moves on to the
        /// next lookup.
        /// </summary>
        private bool TentarAtribuirLinhaBase(
            Document doc,
            ImportLine newLine,
            DocReceived docReceived,
            string nItemPed,
            ReceiptSetting receiptSetting
        )
        {
            SetBaseDocBy(doc, newLine, docReceived, nItemPed, receiptSetting);
            return newLine.BaseEntry > 0;
        }

        /// <summary>
        /// A base document qualifies only when it was really loaded (DocEntry non-zero), is open,
        /// and has the XML's CardCode compared case-insensitively. An XML without a CardCode
        /// accepts any partner.
        /// </summary>
        private static bool DocumentoBaseCompativel(Document doc, DocReceived docReceived)
        {
            if (doc == null || doc.DocEntry == 0)
            {
                return false;
            }

            if (doc.DocStatus != eDocStatus.docStatus_Open)
            {
                return false;
            }

            if (string.IsNullOrEmpty(docReceived.CardCode))
            {
                return true;
            }

            return string.Equals(doc.CardCode, docReceived.CardCode, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Adds the CardCode filter only when one is given. It returns the matching open document
        /// with the smallest DocEntry, or null when none match.
        /// </summary>
        private Document ObterPedidoAbertoPorDocNum(Document doc, int docNum, string cardCode)
        {
            var filter = new TableQuery(doc, false);
            filter.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.DocNum], docNum));
            filter.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.DocStatus], DocStatus.ToDocStatusString(eDocStatus.docStatus_Open)));
            if (!string.IsNullOrEmpty(cardCode))
            {
                filter.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.CardCode], cardCode));
            }

            var docs = doc.FillCollection<Document>(filter);
            return docs.OrderBy(c => c.DocEntry).FirstOrDefault();
        }

        /// <summary>
        /// For invoice lines, looks for a sales order whose NumAtCard equals the XML's first
        /// ObsCont text. It runs only for non-CT-e XML, lines not yet bound, when
        /// verificarItensDodPedido is false, and when both AtribuirDocBaseTagXTexto and
        /// NroRefClienteVendas are set. It passes an empty nItemPed, so SetBaseDocBy takes the
        /// first free line with the same item.
        /// </summary>
        private void TenteVincularPorCatalogo(IXml xmlProc, DocReceived docReceived, ImportLine newLine, ReceiptSetting settingReceiv, bool verificarItensDodPedido)
        {
            if (docReceived.XmlTypeEnum.IsCte()) return;

            if (newLine.BaseEntry > 0) return;

            if (verificarItensDodPedido || !xmlProc.ObsCont.Any()) return;

            if (!settingReceiv.AtribuirDocBaseTagXTexto || !settingReceiv.NroRefClienteVendas ||
                newLine.ObjType != eDocumentObjectType.oInvoices) return;
            // Each ObsCont entry is a pair, and only the second value of the first entry is used.
            var text = xmlProc.ObsCont.Select(c => c.Item2).FirstOrDefault();

            if (string.IsNullOrEmpty(text)) return;

            var company = GetCompanyBy(docReceived.CompanyId);
            var doc = new Document(company.CompanyDb, eDocumentObjectType.oOrders);

            var docEntryList = ObterPorCatalogo(doc, company, text);
            if (docEntryList.Any())
            {
                var docEntry = docEntryList.First();
                if (doc.GetByKey(docEntry.DocEntry))
                    SetBaseDocBy(doc, newLine, docReceived, string.Empty, settingReceiv);
            }
        }

        /// <summary>
        /// Returns true when xPed contains any letter; digits, punctuation and spaces do not count.
        /// A null xPed throws inside the try and comes back as true, which keeps it out of the
        /// numeric lookups.
        /// </summary>
        private bool ExisteCaracter(string xPed)
        {
            try
            {
                return xPed.Where(c => char.IsLetter(c)).Count() > 0;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Binds to an open document of the XML's partner whose DocTotal equals the XML total. When
        /// several match, the lowest DocEntry wins.
        /// </summary>
        private void SetPedidoPorPnETotalDoDocumento(
            IXml xmlProc, Document doc, CompanySource company, eDocumentObjectType objtType, ImportLine newLine, DocReceived docReceived, string nItemPed, ReceiptSetting receiptSetting
        )
        {
            if (!receiptSetting.ProcurarPedidoPorTotalECodigoPn || objtType == eDocumentObjectType.oPurchaseDeliveryNotes)
                return;

            var docEntryList = ObterPedidoPorPnETotalDoDocumento(xmlProc, docReceived, doc, company);
            if (docEntryList.Any())
            {
                var docEntry = docEntryList.Min(c => c.DocEntry);
                if (doc.GetByKey(docEntry))
                {
                    // SetBaseDocBy fills lines only when the collection is empty. Clearing it here
                    // makes the lines come from the document just loaded by GetByKey.
                    doc.Lines = null;
                    SetBaseDocBy(doc, newLine, docReceived, nItemPed, receiptSetting);
                }
            }
        }

        /// <summary>
        /// Obter documents en aberto de acordo com os dados do Doc Details XML
        /// </summary>
        public List<Document> ObterPedidoPorPnETotalDoDocumento(IXml xmlProc, DocReceived docReceived, Document doc, CompanySource company)
        {
            // All three conditions must hold: the XML's CardCode, DocTotal equal to TotalNf, and
            // open status. An exact total match is required.
            var filter = new TableQuery(doc, false);
            filter.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.CardCode], docReceived.CardCode));
            filter.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.DocTotal], xmlProc.TotalNf));
            filter.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.DocStatus], DocStatus.ToDocStatusString(eDocStatus.docStatus_Open)));
            return doc.FillCollection<Document>(filter);
        }

        /// <summary>
        /// Obter os documentos em aberto cujo NumAtCard corresponde ao xPed.
        /// </summary>
        public List<Document> ObterDocEntryDoCatalogo(Document doc, CompanySource company, string xPed, string cardCode = null)
        {
            // Works in two steps. A raw query reads DocEntry keys from the document's table where
            // NumAtCard with dots removed equals xPed without symbols, optionally limited to
            // CardCode, and always to open status. Those keys then feed a TableQuery that loads
            // the full documents. Single quotes in the values are doubled inside the literals.
            // Example: a stored NumAtCard of "12.345" matches an xPed of "12345".
            var sql = "SELECT " +
                      $"{"DocEntry".Quote()} FROM " +
                      $"{company.CompanyDb.TblFullName(doc.TableName)} " +
                      $"WHERE REPLACE({"NumAtCard".Quote()}, '.', '') = '{xPed.NoSimbols()?.Replace("'", "''")}' ";

            if (!string.IsNullOrEmpty(cardCode))
            {
                sql += $"AND {"CardCode".Quote()} = '{cardCode.Replace("'", "''")}' ";
            }

            sql += $"AND {"DocStatus".Quote()} = '{DocStatus.ToDocStatusString(eDocStatus.docStatus_Open)}' ";

            var docStatusOpenList = Connection.Instance.SqlExecuteScalar<int>(sql);

            var filter = new TableQuery(doc, false);
            filter.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.DocEntry], docStatusOpenList));
            var docs = doc.FillCollection<Document>(filter);
            return docs;
        }
        /// <summary>
        /// Obter os pedidos de venda cujo NumAtCard corresponde ao texto informado.
        /// </summary>
        public List<Document> ObterPorCatalogo(Document doc, CompanySource company, string numAtCard)
        {
            // Reads DocEntry from the company's ORDR table by exact NumAtCard, with no status or
            // partner condition. The bracketed query goes through ConvertSql before it runs.
            var catalogQuery =
                $"Select [DocEntry] from [{company.CompanyDb}]..[ORDR] where [NumAtCard] = '{numAtCard?.Replace("'", "''")}'";
            var query = catalogQuery.ConvertSql();
            var docStatusOpenList = Connection.Instance.SqlExecuteScalar<int>(query);
            var filter = new TableQuery(doc, false);
            filter.Where.Add(new QueryParam(doc.Collumns[Document.FieldsName.DocEntry], docStatusOpenList));
            var oOrders = doc.FillCollection<Document>(filter);
            return oOrders;
        }

        /// <summary>
        /// Candidate lines share newLine's ItemCode, are not closed, and are not already in
        /// _lineNuns. With BindPurchaseOrderByDocLine and a numeric nItemPed, ObterLinhaPorNItemPed
        /// chooses among them; otherwise, or when it finds none, the first candidate is used. The
        /// chosen pair is recorded in _lineNuns before the line-level overload runs, so later XML
        /// items skip that line.
        /// </summary>
        private void SetBaseDocBy(Document doc, ImportLine newLine, DocReceived docReceived, string nItemPed, ReceiptSetting receiptSetting)
        {
            // Lines are loaded on demand, so a document whose lines are already present keeps
            // them.
            if (doc.Lines.IsEmpty()) doc.FillLines();

            var linhas = doc.Lines
                .Where(c => c.ItemCode == newLine.ItemCode && c.LineStatus != eDocStatus.docStatus_Close && !_lineNuns.Exists(x => x.LineNum == c.LineNum && x.DocEntry == c.DocEntry))
                .ToList();

            Line line = null;
            if (receiptSetting.BindPurchaseOrderByDocLine && !string.IsNullOrEmpty(nItemPed) && int.TryParse(nItemPed, out var nItemPedNumero))
            {
                line = ObterLinhaPorNItemPed(doc, newLine, nItemPedNumero, linhas);
            }

            line ??= linhas.FirstOrDefault();

            if (line != null)
            {
                _lineNuns.Add((line.LineNum, line.DocEntry));
                SetBaseDocBy(line, newLine, docReceived, receiptSetting, doc);
            }
        }

        /// <summary>
        /// Tenta selecionar a linha com o LineNum igual ao X do campo nItemPed caso retorne nulo procura por uma linha disponível onde a posição do LineNum no documento é igual ao valor do campo nItemPed.
        /// </summary>
        private Line ObterLinhaPorNItemPed(Document doc, ImportLine newLine, int nItemPedNumero, List<Line> linhasAbertasDoItem)
        {
            // nItemPed is read first as one-based (LineNum = n - 1) and then as zero-based
            // (LineNum = n), among the open, unclaimed lines of this item. Example: nItemPed 3
            // first looks for LineNum 2, then for LineNum 3.
            var linha = linhasAbertasDoItem.FirstOrDefault(c => c.LineNum == nItemPedNumero - 1)
                 ?? linhasAbertasDoItem.FirstOrDefault(c => c.LineNum == nItemPedNumero);

            if (linha != null)
            {
                return linha;
            }

            // Falls back to position: the n-th open, unclaimed line of the whole document, ordered
            // by LineNum, accepted only if its item matches. Example: with open lines at LineNum
            // 0, 2 and 5, nItemPed 2 takes LineNum 2 if the item matches, while nItemPed 0 or 4
            // gives null.
            var baseLines = doc.Lines
                .Where(c => c.LineStatus != eDocStatus.docStatus_Close && !_lineNuns.Exists(x => x.LineNum == c.LineNum && x.DocEntry == c.DocEntry))
                .OrderBy(c => c.LineNum)
                .ToList();

            if (nItemPedNumero < 1 || nItemPedNumero > baseLines.Count)
            {
                return null;
            }

            var linhaPosicao = baseLines[nItemPedNumero - 1];
            return linhaPosicao.ItemCode == newLine.ItemCode
                ? linhaPosicao
                : null;
        }

        public static void SetTaxInfo(Document doc, Line line, CompanySource company, ReceiptSetting receiptSetting,
            DocReceived docReceived)
        {
            LOG.DebugFormat("Atribuindo O Código de Imposto para o item [{0}:{1}]", line.ItemCode, line.Dscription);
        }

        /// <summary>
        /// Collects the values of the user fields listed in receiptSetting.UserFields. Document
        /// entries are matched by exact name against document columns, and LineOfDocument entries
        /// against line columns. Values are converted to string (null stays null), and document
        /// fields come first in the array.
        /// </summary>
        private static ValorDoCampoDeUsuario[] ObterCamposDeUsuarios(Document doc, Line line, ReceiptSetting receiptSetting)
        {
            var fieldsFromDoc = doc.Collumns
                .Where(c => receiptSetting.UserFields.Any(userField => userField.UserFieldTableEnum == UserTableTypeEnum.Document && userField.UserFieldName == c.Name))
                .Select(c =>
                    new ValorDoCampoDeUsuarioDoDocumento(c.Name,
                        c.Value?.ToString())).Cast<ValorDoCampoDeUsuario>();

            var fieldsFromLine = line.Collumns
                .Where(c => receiptSetting.UserFields.Any(userField => userField.UserFieldTableEnum == UserTableTypeEnum.LineOfDocument && userField.UserFieldName == c.Name))
                .Select(c =>
                    new ValorDoCampoDeUsuarioDaLinhaDoDocumento(c.Name,
                        c.Value?.ToString())).Cast<ValorDoCampoDeUsuario>();

            var ret = fieldsFromDoc.Concat(fieldsFromLine).ToArray();
            return ret;
        }

        /// <summary>
        /// Returns the first non-blank CST for taxCode across the company's nota fiscal categories
        /// of taxType, or empty when none gives one. For ICMS the CST is prefixed with
        /// ProductSource and a dot, so source 0 and CST 00 give "0.00".
        /// </summary>
        private static string GetCstOrEmpty(CompanySource company, CfopDetermination cfopCode, string taxCode,
            TipoImpostoEnum taxType)
        {
            foreach (var category in GetTaxCategory(taxType, company))
            {
                var cst = cfopCode.GetCst(taxCode, category);
                if (!string.IsNullOrWhiteSpace(cst)) return taxType == TipoImpostoEnum.Icms ? cfopCode.ProductSource+"."+cst : cst;
            }

            return string.Empty;
        }

        private static IEnumerable<int> GetTaxCategory(TipoImpostoEnum taxType,
            CompanySource compamy)
        {
            return NfTaxCategoryService.GetNotaFiscalCategoryId(taxType, compamy.Id);
        }

        /// <summary>
        /// Adds one DocumentTaxAmount per configured category, first for ICMS-ST and then for IPI.
        /// ICMS-ST is added when its TaxSum or VFcpSt is non-zero and the ICMS CST is not a posting
        /// one.
        /// </summary>
        private void SetTaxAmountLines(ImportLine newLine, IXmlDetImposto detImposto, CompanySource companySource)
        {
            LOG.DebugFormat("Atribuindo dados de impostos para [{0}:{1}]", newLine.cProd, newLine.xProd);
            if ((detImposto.TaxForIcmsSt.TaxSum != decimal.Zero || detImposto.VFcpSt != decimal.Zero) &&
                !CstIsTaxPosting(detImposto.CstForIcms))
            {
                var staTaxCategoryIds =
                    NfTaxCategoryService.GetNotaFiscalCategoryId(TipoImpostoEnum.IcmsSt
                        , companySource.Id);

                // FCP-ST is folded into the ICMS-ST TaxSum, so every ICMS-ST amount added below
                // includes it. Example: TaxSum 10.00 with VFcpSt 2.00 gives 12.00. The sum is
                // written back into detImposto, so a second call on the same detImposto adds
                // VFcpSt again.
                if ((staTaxCategoryIds?.Any() == true) && detImposto.VFcpSt > 0)
                    detImposto.TaxForIcmsSt.TaxSum = detImposto.TaxForIcmsSt.TaxSum + detImposto.VFcpSt;
                foreach (var staTaxCategoryId in staTaxCategoryIds)
                {
                    var documentTax = new DocumentTaxAmount(detImposto.TaxForIcmsSt)
                    {
                        staType = staTaxCategoryId,
                    };
                    newLine.TaxAmounts.Add(documentTax);
                }
            }

            if (HasIpi(detImposto.CstForIpi))
            {
                var staTaxCategoryIds =
                    NfTaxCategoryService.GetNotaFiscalCategoryId(TipoImpostoEnum.Ipi
                        , companySource.Id);

                foreach (var staTaxCategoryId in staTaxCategoryIds)
                {
                    newLine.TaxAmounts.Add(
                        new DocumentTaxAmount(detImposto.TaxForIpi)
                        {
                            staType = staTaxCategoryId,
                        });
                }
            }
        }

        /// <summary>
        /// Matching is by suffix, so any CST ending in one of these values counts, whatever comes
        /// before it. A blank CST gives false.
        /// </summary>
        private static bool CstIsTaxPosting(string cst)
        {
            //60 Para ICMS ST, 51 Para Sicms Sce, Ipi é lançado na base.
            string[] cstIsTaxPosting = { "51", "60" };
            return !string.IsNullOrWhiteSpace(cst) && cstIsTaxPosting.Any(cst.EndsWith);
        }

        /// <summary>
        /// Uses the same suffix rule as CstIsTaxPosting over its own list. A blank CST means no IPI
        /// amounts are added.
        /// </summary>
        private static bool HasIpi(string cst)
        {
            string[] cstSoTemIpi = { "50", "51", "99", "00", "01", "49" };
            return !string.IsNullOrWhiteSpace(cst) && cstSoTemIpi.Any(cst.EndsWith);
        }

        private static void TryGetNcm(ImportLine newLine, Dictionary<string, int> ncmCodes)
        {
            // Starts at -1 so an NCM absent from ncmCodes stays marked as not found. The lookup
            // key is the NCM with symbols removed.
            newLine.NcmId = -1;
            if (ncmCodes.TryGetValue(newLine.Ncm.NoSimbols(), out var ncmId))
            {
                newLine.NcmId = ncmId;
            }
        }
    }
}
