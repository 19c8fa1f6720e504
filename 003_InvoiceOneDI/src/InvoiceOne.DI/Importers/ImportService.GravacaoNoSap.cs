/*
 * Writes received XML data into the SAP company. Several methods each open the "default"
 * transaction, update item master data per import line through the item service, add a status
 * history entry and complete the transaction after the loop. AddSboDoc inserts the document
 * itself: it removes an earlier draft, can switch the record to the order's entity, rejects keys
 * already imported, stores the result on the received record and sets its status. Other methods
 * recalculate installments from the payment terms, resolve which SAP document a linked button
 * should open, remove drafts or received records with their dependent rows, and link target lines
 * to base-order lines. The fields _payToCode, _lineNuns and _dataLancRecebimento carry state
 * between these calls and the document-building code.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Sbo;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BatchNumbers;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Itens;
using Nampula.DI.SqlDialects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.DI.Helpers;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        #region "Importar Itens"
        /// <summary>
        /// Lines with an empty CdAnvisa are logged and skipped. Each updated line adds a history
        /// entry that keeps the record's current status. The transaction is completed only when the
        /// loop ends without an exception.
        /// </summary>
        public void UpdateSboCodAnvisaItem(DocReceived docReceive, params ImportLine[] importLines)
        {
            using (var trans = TransManager.GetTrans("default", true))
            {
                foreach (var importLine in importLines)
                {
                    LOG.InfoFormat("Atualização do código Anvisa do Item [{0}-[{1}]]", importLine.ItemCode, importLine.Dscription);
                    if (!string.IsNullOrEmpty(importLine.CdAnvisa))
                    {
                        this._itemService.UpdateCodAnvisa(docReceive.CompanyId, importLine);
                        this.UpdateStatus(docReceive, docReceive.StatusEnum, "Atualizado código Anvisa do item.");
                    }
                }
                trans.Complete();
            }
        }

        /// <summary>
        /// Every line is updated, with no filter, and each one adds a history entry with the
        /// current status.
        /// </summary>
        public void UpdateSboDescriptionItem(DocReceived docReceive, params ImportLine[] importLines)
        {
            using (var trans = TransManager.GetTrans("default", true))
            {
                foreach (var importLine in importLines)
                {
                    LOG.InfoFormat("Atualização a Descrição do Item [{0}-[{1}]]", importLine.ItemCode, importLine.Dscription);
                    _itemService.UpdateDescription(docReceive.CompanyId, importLine);
                    UpdateStatus(docReceive, docReceive.StatusEnum, "Atualizado a descrição do item.");
                }
                trans.Complete();
            }
        }

        public void UpdateSboCodeBarsItem(DocReceived docReceived, params ImportLine[] importLines)
        {
            using (var trans = TransManager.GetTrans("default", true))
            {
                foreach (var importLine in importLines)
                {
                    LOG.InfoFormat("Atualização do Código de Barras do Item [{0}-[{1}]]", importLine.ItemCode, importLine.Dscription);
                    // The exact text "SEM GTIN" marks an item without a barcode. Such lines are
                    // only logged, so that placeholder is never written as a barcode.
                    if (importLine.Ean.Equals("SEM GTIN"))
                        LOG.InfoFormat("Atualização do Código de Barras do Item [{0}-[{1}]] não pode ser realizada para o código de barras [{2}]", importLine.ItemCode, importLine.Dscription, "SEM GTIN");
                    else
                    {
                        _itemService.UpdateCodeBars(docReceived.CompanyId, importLine);
                        UpdateStatus(docReceived, docReceived.StatusEnum, "Atualizado o código de barras do item.");
                    }
                }
                trans.Complete();
            }
        }

        /// <summary>
        /// Updates the supplier catalog number for every line, adding one history entry per line,
        /// all inside a single transaction.
        /// </summary>
        public void UpdateSboSuppCatNumItem(DocReceived docReceived, params ImportLine[] importLines)
        {
            using (var trans = TransManager.GetTrans("default", true))
            {
                foreach (var importLine in importLines)
                {
                    LOG.InfoFormat("Atualização do Catálogo do Fornecedor do Item [{0}-[{1}]]", importLine.ItemCode, importLine.Dscription);
                    _itemService.UpdateSuppCatNum(docReceived.CompanyId, importLine);
                    UpdateStatus(docReceived, docReceived.StatusEnum, "Atualizado o N° do Catalogo do item.");
                }
                trans.Complete();
            }
        }

        /// <summary>
        /// Updates the NCM code for every line in one transaction. Each line adds its own history
        /// entry.
        /// </summary>
        public void UpdateSboNcmItem(DocReceived docReceived, params ImportLine[] importLines)
        {
            using (var trans = TransManager.GetTrans("default", true))
            {
                foreach (var importLine in importLines)
                {
                    LOG.InfoFormat("Atualização do NCM do Item [{0}-[{1}]]", importLine.ItemCode, importLine.Dscription);
                    _itemService.UpdateNcmItem(docReceived.CompanyId, importLine);
                    UpdateStatus(docReceived, docReceived.StatusEnum, "Atualizado o Código do NCM do item.");
                }
                trans.Complete();
            }
        }

        /// <summary>
        /// Lines without an ItemCode are logged but not updated and get no history entry.
        /// </summary>
        public void UpdateClassTribItem(DocReceived docReceive, params ImportLine[] importLines)
        {
            using (var trans = TransManager.GetTrans("default", true))
            {
                foreach (var importLine in importLines)
                {
                    LOG.InfoFormat("Atualização do ClassTrib/cClassTribReg do Item [{0}-[{1}]]", importLine.ItemCode, importLine.Dscription);
                    if (!string.IsNullOrEmpty(importLine.ItemCode))
                    {
                        _itemService.UpdateClassTrib(docReceive.CompanyId, importLine);
                        UpdateStatus(docReceive, docReceive.StatusEnum, "Atualizado ClassTrib/cClassTribReg do item.");
                    }
                }
                trans.Complete();
            }
        }

        /// <summary>
        /// Adds the alternate catalog number for the partner. A history entry is written only when
        /// the item service returns true; a false result is ignored here. The company is looked up
        /// first because the item service needs its CompanyDb.
        /// </summary>
        public void AddSboItemToCatalogPartner(DocReceived docReceived, params ImportLine[] importLines)
        {
            var company = GetCompanyBy(docReceived.CompanyId);
            using (var trans = TransManager.GetTrans("default", true))
            {
                foreach (var importLine in importLines)
                {
                    LOG.InfoFormat("Incluir Catálogo do Alternativo do Fornecedor do Item [{0}-[{1}]]", importLine.ItemCode, importLine.Dscription);
                    if (_itemService.AddAlternateCatNumIfDosentExsits(docReceived.Id, docReceived.CompanyId, company.CompanyDb, importLine, false))
                        UpdateStatus(docReceived, docReceived.StatusEnum, "Incluído o N° do Catalogo do item no parceiro.");
                }
                trans.Complete();
            }
        }

        /// <summary>
        /// Like AddSboItemToCatalogPartner, but it fills a missing CardCode from the received
        /// record and collects failures instead of stopping. A false result means the catalog
        /// number already belongs to another item. The transaction is completed even when some
        /// lines fail, so the successful lines are kept. Example: 3 lines with 1 failure raises the
        /// "Alguns itens" message with one entry. With 3 failures out of 3, only the joined list is
        /// raised. With no lines, nothing is raised.
        /// </summary>
        public void AddSboItemToCatalogPartnerValidate(DocReceived docReceived, params ImportLine[] importLines)
        {
            var company = GetCompanyBy(docReceived.CompanyId);
            var caughtExceptions = new List<string>();

            using (var trans = TransManager.GetTrans("default", true))
            {
                foreach (var importLine in importLines)
                {
                    if (string.IsNullOrWhiteSpace(importLine.CardCode))
                        importLine.CardCode = docReceived.CardCode;

                    LOG.InfoFormat("Incluir Catálogo do Alternativo do Fornecedor do Item [{0}-[{1}]]", importLine.ItemCode, importLine.Dscription);
                    
                    try
                    {
                        if (!_itemService.AddAlternateCatNumIfDosentExsits(docReceived.Id, docReceived.CompanyId, company.CompanyDb, importLine, false))
                        {
                            caughtExceptions.Add(
                                "Já existe um Nº catálogo [" + importLine.cProd + "] no parceiro para um item diferente de [" + importLine.ItemCode + "]."
                            );
                        }
                        else
                        {
                            UpdateStatus(docReceived, docReceived.StatusEnum, "Incluído o N° do Catalogo do item no parceiro.");
                        }
                    }
                    catch (Exception ex)
                    {
                        caughtExceptions.Add(
                            "Item [" + importLine.ItemCode + "] (" + importLine.cProd + "): " + ex.Message
                        );
                    }
                }

                trans.Complete();
            }

            if (caughtExceptions.Any() && caughtExceptions.Count == importLines.Length) // Falhou para todos os itens:
            {
                throw new Exception(string.Join(Environment.NewLine, caughtExceptions));
            }
            else if (caughtExceptions.Any()) // Falhou para pelo menos um:
            {
                throw new Exception("Alguns itens não foram incluídos no Catálogo do parceiro:" + Environment.NewLine + string.Join(Environment.NewLine, caughtExceptions));
            }
        }

        public void UpdateSboItem(DocReceived docReceived, params ImportLine[] importLines)
        {
            // The receipt setting is read once, and the document's direction selects the catalog
            // flags for each line.
            var receiptSetting = GetRecepitSettingOrEmpty(docReceived.CompanyId);
            using (var trans = TransManager.GetTrans("default", true))
            {
                foreach (var importLine in importLines)
                {
                    LOG.InfoFormat("Incluir Catálogo do Fornecedor do Item [{0}-[{1}]]", importLine.ItemCode, importLine.Dscription);
                    _itemService.UpdateItem(docReceived.CompanyId, importLine, receiptSetting.ProductByCatalogManufactureEnabled(docReceived.InOrOut));
                    // The partner catalog entry is also added when PermitirAlterarItem is on, even
                    // if catalog-by-partner is disabled. That call opens its own transaction for
                    // each line.
                    if (receiptSetting.ProductByCatalogPartnerEnabled(docReceived.InOrOut) || receiptSetting.PermitirAlterarItem)
                        AddSboItemToCatalogPartner(docReceived, importLine);
                }
                // Unlike the other item updates, this writes one history entry after all lines,
                // not one per line.
                UpdateStatus(docReceived, docReceived.StatusEnum, "Atualizado as informações do item.");
                trans.Complete();
            }
        }
        #endregion

        #region "Inserir documentos"
        /// <summary>
        /// Returns an empty list when there is no document or no line refers to a base document.
        /// Otherwise the document service finds the base document's attachments using the record's
        /// entity.
        /// </summary>
        public List<DocReceivedAttach> ObterAnexosDoDocumentoBase(DocReceived docReceive, Document doc)
        {            
            if (doc == null || !doc.Lines.Any(c => c.BaseEntry > 0))
            {
                return new List<DocReceivedAttach>();
            }

            var entidade = _companyService.ObterEntidade(docReceive.CompanyId);
            return _docService.ObterAnexosDoDocumentoBase(doc, entidade);
            
        }

        /// <summary>
        /// Inserts the prepared document and records the outcome on the received record. _payToCode
        /// must still hold the address code chosen while the document was built.
        /// </summary>
        public void AddSboDoc(DocReceived docReceive, List<DocReceivedAttach> listAttach, Document doc, string usuario, bool carregarAnexosDoDocumentoBase = true)
        {
            LOG.Debug($"Inicio da Inserção no SAP [{docReceive.Id}] [{docReceive.KeyNfe}]");

            // A draft that was already imported and has a DocEntry is removed from SAP first, so
            // that re-importing does not leave two drafts.
            if (docReceive.IsDraftImported() && docReceive.DocEntry != 0)
            {
                RemoveSboDraft(docReceive.Id);
            }

            // The change message is built before CompanyId changes, so it names both the original
            // and the new entity. This step runs before the company lookup inside the transaction,
            // so the duplicate check and the insertion target the order's entity.
            if (docReceive.DeveAtualizarEntidade)
            {
                var entidade = _companyService.ObterEntidade(docReceive.CompanyId);
                var novaEntidade = _companyService.ObterEntidade(docReceive.EntidadePedido);

                var motivoDaAlteracao =
                    $"Alterada Entidade do documento devido à Validação por BPLId do Pedido com Número Interno: [{docReceive.NumeroPedido}]. " +
                    $"Entidade de origem [{entidade.ID}] - [{entidade.RazaoSocial}] " +
                    $"destino [{novaEntidade.ID}] - [{novaEntidade.RazaoSocial}].";

                docReceive.CompanyId = docReceive.EntidadePedido;
                doc.BPLId = docReceive.BPLId;

                UpdateEntidade(docReceive, motivoDaAlteracao);
            }

            using (var trans = TransManager.GetTrans("default", true))
            {
                var company = GetCompanyBy(docReceive.CompanyId);
                // When the key already exists in the company, only an Error status is recorded and
                // nothing is inserted. The transaction is still completed.
                if (_docService.ObterDocEntryPorChave(docReceive, company, true) > 0)
                {
                    var message = "Documento [" + DocumentObjectType.GetName(doc.ObjType) + "] Com a Chave [" + docReceive.KeyNfe + "], Serial [" + docReceive.Serial + "]" 
                        + " e Parceiro [" + docReceive.CardCode + "] " + string.Format("já foi importado na empresa [{0}-{1}] ", company.Id, company.CompanyDb);
                    UpdateStatus(docReceive, DocReceivedStatusEnum.Error, message);
                }
                else
                {
                    var docEntryResult = _docService.AddSboDoc(docReceive, listAttach, doc, _payToCode, carregarAnexosDoDocumentoBase);
                    // A zero DocEntry from the service is saved as DocEntry and DocNum 0, with the
                    // status "Documento com restrição".
                    if (docEntryResult == 0)
                    {
                        docReceive.DocEntry = docEntryResult;
                        docReceive.DocNum = docEntryResult;
                        docReceive.Update();
                        UpdateStatus(docReceive, DocReceivedStatusEnum.Error, "Documento com restrição");
                    }
                    else
                    {
                        docReceive.DocEntry = docEntryResult;

                        // On success, DocNum and the posting date are read back from SAP, and the
                        // given user is stored as the poster before the record is saved.
                        var documento = _docService.ObterDadosDoDocumento(docReceive, company);
                        docReceive.DocNum = documento.DocNum;
                        docReceive.DataDeLancamentoSap = documento.DocDate;
                        docReceive.UsuarioLancamentoSap = usuario;
                        docReceive.Update();

                        AddImporter(docReceive);

                        var message = "O Xml foi Importado para um " + (docReceive.IsDraft ? "rascunho do" : string.Empty) + " " 
                            + string.Format("documento de [{0}] na empresa [{1}-{2}] ", DocumentObjectType.GetName(doc.ObjType), company.Id, company.CompanyDb);

                        // IsDraft decides whether the record ends as DraftImported or Imported.
                        var statusEnum = docReceive.IsDraft ? DocReceivedStatusEnum.DraftImported : DocReceivedStatusEnum.Imported;
                        UpdateStatus(docReceive, statusEnum, message);
                    }
                }
                // The line-number list is cleared after the duplicate, restricted and successful
                // branches alike, so its entries do not carry over to the next document.
                _lineNuns.Clear();
                trans.Complete();
            }

            LOG.Debug($"Finalizado a Inserção no SAP [{docReceive.Id}] [{docReceive.KeyNfe}]");
        }

        /// <summary>
        /// Rebuilds the document's installments from payment term idPayment. The terms come from
        /// ObterConfigParcela and the installment layouts from CTGCode. With no layouts, a single
        /// installment of 100% is used. Any error is rethrown with the original message appended to
        /// a fixed text, without the inner exception.
        /// </summary>
        public void RecalcularParcelas(int idPayment, ReceiptSetting receiptSetting, Document document, CompanySource company)
        {
            try
            {
                var installments = new List<Installment>();
                var configParcela = ObterConfigParcela(idPayment, company.CompanyDb);
                var layoutParcelas = B1Helper.GetAll<InstallmentLayout>(
                    company.CompanyDb,
                    new KeyValuePair<string, object>(InstallmentLayout.FieldsName.CTGCode, idPayment)
                );

                if (!layoutParcelas.Any())
                {
                    layoutParcelas.Add(new InstallmentLayout
                    {
                        InstPrcnt = 100m,
                        IntsNo = 1,
                        InstDays = 0,
                        InstMonth = 0,
                    });
                }

                //Qtd dias e mês adicionais + data base do doc ou out vencimentos + configuração expecífica da parcela
                var dataBase = DataPorTipoConfigParcela(document, configParcela.vencimentoPor);
                // The base date comes from the term's reference (posting date, document date or
                // now), is adjusted by the term's start rule, and is then moved by the extra days
                // and months.
                dataBase = CondicaoPagamentoInicioDeSap.AplicarInicioDe(dataBase, configParcela.inicioDe);
                // Days are added before months. Example: base Jan 31, with 1 extra day and 1 extra
                // month, becomes Feb 1 and then Mar 1.
                var dataDeVencimento = dataBase.AddDays(configParcela.qtdExtraDias).AddMonths(configParcela.qtdExtraMes);

                foreach (var layout in layoutParcelas)
                {
                    var novaParcela = new Installment(company.CompanyDb, document.ObjType)
                    {
                        InstlmntID = layout.IntsNo,
                        DueDate = dataDeVencimento.AddMonths(layout.InstMonth).AddDays(layout.InstDays),
                        InstPrcnt = layout.InstPrcnt
                    };

                    // Each amount is the document total times the percentage, rounded to 2 places.
                    // Example: 100.00 at 33.33% gives 33.33.
                    novaParcela.InsTotal = Math.Round(document.DocTotal * (novaParcela.InstPrcnt / 100), 2);

                    // Only the layout whose IntsNo equals the layout count gets the rounding
                    // correction. This relies on the layouts being numbered 1 to n.
                    if (layout.IntsNo == layoutParcelas.Count)
                    {
                        AjustarParcelaSeTotalNaoBater(document, installments, novaParcela);
                    }

                    installments.Add(novaParcela);
                }

                document.Installments = installments;
                document.Installmnt = installments.Count;
            }
            catch (Exception e)
            {
                throw new Exception("Erro ao recalcular parcelas do documento :" + e.Message);
            }
        }

        /// <summary>
        /// Any code other than "P" or "T", including an empty string for a null column, falls back
        /// to the current date and time.
        /// </summary>
        private DateTime DataPorTipoConfigParcela(Document document, string vencimentoPor)
        {
            switch (vencimentoPor)
            {
                case "P": //Referência de lançamento
                    return document.DocDate;
                case "T": //Referência do Documento
                    return document.TaxDate;
                default:
                    return DateTime.Now;
            }
        }

        /// <summary>
        /// Reads extra days, extra months, the date reference and the start rule for one payment
        /// term from OCTG in the given database. Closing brackets in the database name are doubled
        /// so that it stays inside the bracketed identifier. Null columns become 0 or an empty
        /// string.
        /// </summary>
        public (int qtdExtraDias, int qtdExtraMes, string vencimentoPor, string inicioDe) ObterConfigParcela(int parcelaConfigId, string dbName)
        {
            var dbNameSeguro = dbName?.Replace("]", "]]");
            var sql = ConvertExtension.ConvertSql(
                $@"SELECT [T0].[ExtraDays],
                           [T0].[ExtraMonth],
                           [T0].[BslineDate],
                           [T0].[PayDuMonth]
                           FROM [{dbNameSeguro}]..[OCTG] T0
                           WHERE [T0].[GroupNum] = {parcelaConfigId}"
            );

            var dataRow = Connection.Instance.SqlServerQuery(sql)
                .AsEnumerable()
                .FirstOrDefault();

            var qtdMesExtra = dataRow.IsNull("ExtraMonth") ? 0 : dataRow.Field<short>("ExtraMonth");
            var qtdDiasExtra = dataRow.IsNull("ExtraDays") ? 0 : dataRow.Field<short>("ExtraDays");
            var dataRef = dataRow.IsNull("BslineDate") ? string.Empty : dataRow.Field<string>("BslineDate");
            var dataFixaEm = dataRow.IsNull("PayDuMonth") ? string.Empty : dataRow.Field<string>("PayDuMonth");

            // Months and days are read into separately named variables, and the tuple order (days,
            // months, reference, start) must match the names the callers use.
            return (qtdDiasExtra, qtdMesExtra, dataRef, dataFixaEm);
        }

        /// <summary>
        /// Compares the sum of the earlier installments plus this one with DocTotal and moves the
        /// whole difference into this installment. Example: 33.33 + 33.33 + 33.33 = 99.99 against
        /// 100.00 turns the last installment into 33.34.
        /// </summary>
        private static void AjustarParcelaSeTotalNaoBater(Document document, List<Installment> novasParcelas, Installment installment)
        {
            var totalParcelas = novasParcelas.Sum(c => c.InsTotal) + installment.InsTotal;

            if (totalParcelas > document.DocTotal)
            {
                var dif = totalParcelas - document.DocTotal;
                installment.InsTotal -= dif;
            }

            if (totalParcelas < document.DocTotal)
            {
                var dif = document.DocTotal - totalParcelas;
                installment.InsTotal += dif;
            }
        }

        #endregion

        /// <summary>
        /// Forwards the ids to the receipt service as an array.
        /// </summary>
        public List<DocReceived> ObterDocumentos(List<int> docReceivedsId)
        {
            return _servicoDeRecebimento.ObterDocumentos(docReceivedsId.ToArray());
        }

        /// <summary>
        /// Decides which SAP document a linked button opens. With docBaseEnty set, it returns the
        /// base document entry, or an empty id when TipoDocBase is zero or null. Otherwise it tries
        /// the stored DocEntry as the expected kind (draft or not), then as the other kind. If
        /// neither matches, it falls back to a lookup by access key, and finally to an empty id.
        /// </summary>
        public DocumentoId ResolverDocumentoParaLinkedButton(DocReceived docReceive, bool docBaseEnty = false)
        {
            if (docReceive == null) return new DocumentoId();
            if (docBaseEnty)
            {
                if (docReceive.TipoDocBase.IsZeroOrNull()) return new DocumentoId();
                return new DocumentoId
                {
                    DocEntry = docReceive.DocBaseEntry,
                    EhRascunhoPorAutorizacao = false
                };

            }
            if (docReceive.DocEntry > 0)
            {
                var documentoComoRascunho = docReceive.EstaComoRascunhoNoSap() || _docService.EhRascunhoNoSap(docReceive);
                if (_docService.DocumentoCorrespondeAoDfe(docReceive, documentoComoRascunho))
                {
                    return new DocumentoId
                    {
                        DocEntry = docReceive.DocEntry,
                        EhRascunhoPorAutorizacao = documentoComoRascunho
                    };
                }
                else if (_docService.DocumentoCorrespondeAoDfe(docReceive, !documentoComoRascunho))
                {
                    return new DocumentoId
                    {
                        DocEntry = docReceive.DocEntry,
                        EhRascunhoPorAutorizacao = !documentoComoRascunho
                    };
                }
            }

            if (!string.IsNullOrWhiteSpace(docReceive.KeyNfe))
            {
                return _docService.ObterDocumentoPorChaveAcessoParaLinkedButton(docReceive);
            }
            return new DocumentoId();
        }

        /// <summary>
        /// Returns only the records whose access key already exists in SAP, filled in memory with
        /// DocEntry, DocNum, posting date and the given user. These changes are not saved here.
        /// IsDraft is only ever set to true, never cleared.
        /// </summary>
        public List<DocReceived> ObterDocumentosPorChave(List<int> docReceivedsId, string nomeUsuario)
        {
            var servico = new DFe.ServicoDeRecebimento();
            var list = servico.ObterDocumentos(docReceivedsId.ToArray());

            var retorno = new List<DocReceived>();
            foreach (var item in list)
            {
                var company = GetCompanyBy(item.CompanyId);
                var docEntry = _docService.ObterDocEntryPorChave(item, company, true);

                if (docEntry > 0)
                {
                    item.DocEntry = docEntry;
                    var documento = _docService.ObterDadosDoDocumento(item, company);
                    item.DocNum = documento.DocNum;
                    item.DataDeLancamentoSap = documento.DocDate;
                    item.UsuarioLancamentoSap = nomeUsuario;
                    if (documento.EhRascunhoPorAutorizacao)
                    {
                        item.IsDraft = true;
                    }
                    retorno.Add(item);
                }
            }
            return retorno;
        }

        /// <summary>
        /// Only records in draft-imported state can be removed. The SAP document is removed as a
        /// draft or as a document, according to EstaComoRascunhoNoSap. The message is built before
        /// DocEntry is reset, so it still shows the removed entry. The record then returns to
        /// DataFound with no DocEntry, DocNum or posting date.
        /// </summary>
        public void RemoveSboDraft(int docReceivetId)
        {
            using (var trans = TransManager.GetTrans("default", true))
            {
                var docReceived = GetDocReceivedBy(docReceivetId);

                if (!docReceived.IsDraftImported())
                {
                    throw new Exception("Somente documento que já foi importado e documento de rascunho que já foi importado pode ser removido. Caso queira, você pode verificar a opção 'Cancelar DF-e' no menu 'Mais Ações'.");
                }

                var company = GetCompanyBy(docReceived.CompanyId);
                _docService.RemoveSboDoc(docReceived.CompanyId, docReceived.DocEntry, docReceived.DocTypeId, docReceived.EstaComoRascunhoNoSap());

                var message = "Foi removido o documento de rascunho de [" + DocumentObjectType.GetName((eDocumentObjectType)docReceived.DocTypeId) + "] "
                    + string.Format("na empresa [{0}-{1}] com o código [{2}] ", company.Id, company.CompanyDb, docReceived.DocEntry);

                docReceived.DocEntry = 0;
                docReceived.DocNum = 0;
                docReceived.DataDeLancamentoSap = null;

                UpdateStatus(docReceived, DocReceivedStatusEnum.DataFound, message); ;
                trans.Complete();
            }
        }

        /// <summary>
        /// Refuses records that are imported or imported as drafts. Otherwise it deletes the
        /// record, its referenced documents, its freight expense rows and its nNFDI user-field
        /// rows, all in one transaction.
        /// </summary>
        public void RemoveDocReceived(int docReceivedId)
        {
            using (var trans = TransManager.GetTrans("default", true))
            {
                var docReceived = GetDocReceivedBy(docReceivedId);
                if (docReceived.IsImported())
                {
                    throw new Exception("O documento já foi importado e portanto não pode ser removido.");
                }

                if (docReceived.IsDraftImported())
                {
                    throw new Exception("Documento já foi importado como rascunho.\nRemova o documento inserido no SAP antes de remover o XML.");
                }

                docReceived.Remove();
                RemoveDocReferenced(docReceived);
                RemoveNumNFDI(docReceived);

                trans.Complete();
            }
        }
        /// <summary>
        /// Deletes every referenced-document row and freight-expense row tied to this record's id
        /// and company.
        /// </summary>
        private void RemoveDocReferenced(DocReceived docReceived)
        {
            var listDocReferenced = GetDocReferenced(docReceived);
            var listDocFretExpenses = GetDocFretExpenses(docReceived);

            foreach (var item in listDocReferenced)
            {
                item.Remove();
            }

            foreach (var item in listDocFretExpenses)
            {
                item.Remove();
            }
        }
        /// <summary>
        /// Matches on both the record id and its company, so rows with the same record id under
        /// another company are not returned.
        /// </summary>
        public List<DocReferenced> GetDocReferenced(DocReceived docReceive)
        {
            var result = DBInvOne.GetAll<DocReferenced>(
                new KeyValuePair<string, object>(DocReferenced.FieldsName.DocReceivedId, docReceive.Id),
                new KeyValuePair<string, object>(DocReferenced.FieldsName.CompanyId, docReceive.CompanyId)
            );
            return result;
        }
        /// <summary>
        /// Uses the same id-and-company filter as GetDocReferenced, applied to the freight expense
        /// rows.
        /// </summary>
        public List<DocFretExpenses> GetDocFretExpenses(DocReceived docReceive)
        {
            var result = DBInvOne.GetAll<DocFretExpenses>(
                new KeyValuePair<string, object>(DocFretExpenses.FieldsName.DocReceivedId, docReceive.Id),
                new KeyValuePair<string, object>(DocFretExpenses.FieldsName.CompanyId, docReceive.CompanyId)
            );
            return result;
        }

        private void RemoveNumNFDI(DocReceived docReceived)
        {
            var userFields = GetNumNFDI(docReceived);
            foreach (var item in userFields)
            {
                item.Remove();
            }
            return;
        }
        /// <summary>
        /// Selects NfeDI400 user-field rows named "nNFDI" whose XPath column equals the record's
        /// Serial, for the record's company.
        /// </summary>
        public List<ReceiptSettingUserField> GetNumNFDI(DocReceived docReceive)
        {
            var result = DBInvOne.GetAll<ReceiptSettingUserField>(
                new KeyValuePair<string, object>(ReceiptSettingUserField.FieldsName.XmlTypeId, (int)XmlTypeEnum.NfeDI400),
                new KeyValuePair<string, object>(ReceiptSettingUserField.FieldsName.UserFieldName, "nNFDI"),
                new KeyValuePair<string, object>(ReceiptSettingUserField.FieldsName.XPath, docReceive.Serial),
                new KeyValuePair<string, object>(ReceiptSettingUserField.FieldsName.EntityId, docReceive.CompanyId)
            );
            return result;
        }

        /// <summary>
        /// Links a target line to a base line. Batch numbers are dropped, with a history note, when
        /// the base item is managed by neither batch nor serial. Usage is copied unless the
        /// caller's settings forbid it. The base link fields and, optionally, the base warehouse
        /// are set after ValidadeBaseDoc. The method can also copy BPLId, base-document expenses
        /// and a goods receipt's posting date.
        /// </summary>
        public void SetBaseDocBy(Line baseLine, Line targetLine, DocReceived docReceived, ReceiptSetting receiptSetting, Document document = null, bool comExeption = false)
        {
            if (targetLine.BatchNumbes.Any())
            {
                var itemName = B1Helper.GetItem(baseLine.ItemCode, baseLine.DBName);
                if (itemName.ManBtchNum != eYesNo.Yes && itemName.ManSerNum != eYesNo.Yes)
                {
                    var message = $"Não encontrada configurações de lote / série para o item [{baseLine.ItemCode}].\nAs informações do lote serão desconsideradas.";
                    _histStore.AddHistoricBy(docReceived.Id, message, docReceived.StatusEnum);
                    targetLine.BatchNumbes = new List<BatchNumber>();
                }
            }
            // Some flags below are read from this fresh company setting (recepitSetting) and
            // others from the receiptSetting argument. A change to either object affects only the
            // flags read from it.
            var recepitSetting = GetRecepitSettingOrEmpty(docReceived.CompanyId);
            if (!receiptSetting.NaoConsiderarUtilizacaoDoPedido)
                targetLine.Usage = baseLine.Usage;

            ValidadeBaseDoc(baseLine, targetLine, recepitSetting);

            targetLine.BaseType = baseLine.ObjType;
            targetLine.BaseEntry = baseLine.DocEntry;
            targetLine.BaseLine = baseLine.LineNum;
            if (recepitSetting.BaseWhsToDestination && !string.IsNullOrEmpty(baseLine.WhsCode))
            {
                targetLine.WhsCode = baseLine.WhsCode;
            }

            // BPLId goes to the received record only when the caller passed a document that has a
            // non-zero BPLId.
            if (recepitSetting.AtualizarEntidadePorDocBase && document != null && !document.BPLId.IsZeroOrNull())
            {
                docReceived.BPLId = document.BPLId;
            }

            if (recepitSetting.AtualizarEntidadePorDocBase && document != null && !document.BPLId.IsZeroOrNull())
            {
                docReceived.BPLId = document.BPLId;
            }

            // Expenses come from the base line: SetDespesasAdicionais fills them, then
            // ObterDespesasAdicionaisDoDocumento reloads them into the target line.
            // ConsiderarDespesaDoc runs only if the base line's list is still non-empty after
            // that.
            if (receiptSetting.ConsiderarDespesaDocBase)
            {
                SetDespesasAdicionais(baseLine);
                ObterDespesasAdicionaisDoDocumento(baseLine, targetLine);

                if (baseLine.AdditionalExpenses.Any())
                {
                    ConsiderarDespesaDoc(targetLine, baseLine.AdditionalExpenses, baseLine.DBName);
                }
            }

            //Doc Base = Recebimento de mercadorias
            if (receiptSetting.ConsiderarDtLancRecebimento && baseLine.ObjType == eDocumentObjectType.oPurchaseDeliveryNotes)
            {
                var docToPost = new Document(baseLine.DBName, baseLine.ObjType);
                if (docToPost.GetByKey(baseLine.DocEntry))
                {
                    document.DocDate = docToPost.DocDate;
                    _dataLancRecebimento = docToPost.DocDate;
                }
            }
        }

        /// <summary>
        /// Queries expense rows for the base DocEntry from the table named like the line-expense
        /// table with "2" replaced by "3". DocEntry and LineNum are added to the selected fields
        /// and BaseGroup is removed. With no rows, both lines are left unchanged. Otherwise the
        /// base line's list is emptied and the target line gets the converted rows.
        /// </summary>
        private void ObterDespesasAdicionaisDoDocumento(Line linebase, Line targetLine)
        {           
            var additionalExpenses = new DocumentLinesAdditionalExpenses(linebase.DBName, linebase.ObjType);

            var query = new TableQuery(additionalExpenses, false);
            query.TableName = additionalExpenses.TableName.Replace("2", "3");

            query.Fields.Add(additionalExpenses.Collumns[DocumentLinesAdditionalExpenses.FieldsName.DocEntry]);
            query.Fields.Add(additionalExpenses.Collumns[DocumentLinesAdditionalExpenses.FieldsName.LineNum]);
            query.Fields.Remove(additionalExpenses.Collumns[DocumentLinesAdditionalExpenses.FieldsName.BaseGroup]);
            query.Where.Add(new QueryParam(
                additionalExpenses.Collumns[DocumentLinesAdditionalExpenses.FieldsName.DocEntry], linebase.DocEntry)
            );

            var sql = SqlDialectFactory.Generator.GetSelectStatment(query);
            var result = Connection.Instance.SqlServerQuery(sql.Item1, sql.Item2);
            if (result?.Rows.Count == 0) return;

            linebase.AdditionalExpenses = new List<DocumentLinesAdditionalExpenses>();
            targetLine.AdditionalExpenses = ObterDespesasDoc(result);
        }
    }
}
