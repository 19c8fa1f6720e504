/*
 * Creates and cancels SAP Business One sales orders for the branches of a transfer document,
 * recording each outcome as a branch status plus a history row. GerarPedido loads the branch
 * items, builds an order with one line per item, adds it through InfraSbo inside a transaction,
 * then reads back its DocNum and marks the branch PedidoGerado. CancelarPedido reloads the branch,
 * cancels the stored SAP document through the DI API unless it is already cancelled or closed, and
 * returns the branch to EmDigitacao. Both public entry points catch their own exceptions and turn
 * them into an error status and history entry rather than throwing.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Exceptions;
using InvoiceOne.DI.Transferencia.Modelo;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxOne.DI.Sbo;
using TaxOne.Tipos;
using Document = Nampula.DI.B1.Documents.Document;

namespace InvoiceOne.DI.Transferencia
{
    public class ServicoSbo
    {
        #region Variables

        /// <summary>
        /// Resolves branch ids to the company database and project code that each order is written
        /// to.
        /// </summary>
        private readonly CompanySourceService _companyService = new CompanySourceService();

        /// <summary>
        /// Performs the actual DI add of the built document.
        /// </summary>
        private readonly InfraSbo _infraSbo = new InfraSbo();
        private Document _document;

        #endregion

        #region Pedido

        public void GerarPedido(TransferenciaDocFilial filial, TransferenciaDoc transferenciaDoc)
        {
            try
            {
                // Items must be loaded here because both the empty check below and ObterLinhas
                // read TransferenciaDocFilialItens.
                filial.FillItens(false);
                // A branch with no items gets an Erro history entry and never reaches SAP.
                if (!filial.TransferenciaDocFilialItens.Any())
                {
                    AtualizarHistorico(filial, "Erro ao tentar inserir o documento no SAP:\nNenhum item encontrado",
                        TransferenciaDocStatusEnum.Erro);
                    return;
                }

                var company = GetCompanyBy(filial.FilialId);
                var document = ObterDocumento(filial, transferenciaDoc, company);

                // The returned DocEntry is the SAP key that AtualizarPedido stores and uses to
                // look up the DocNum.
                var docEntry = TenteIncluirNoSap(document, company, filial, transferenciaDoc);
                AtualizarPedido(filial, docEntry, document, company);
            }
            catch (Exception exception)
            {
                var text = "Erro ao tentar inserir o documento no SAP:\n" + exception.Message;
                // ObterLinhas has already flagged every item as GeradoPedido, so the flags are
                // reset here; AtualizarHistorico saves the items, which persists the reset.
                filial.TransferenciaDocFilialItens.ForEach(c => c.GeradoPedido = false);
                AtualizarHistorico(filial, text, TransferenciaDocStatusEnum.Erro);
            }
        }

        /// <summary>
        /// Stores the SAP key, object type and DocNum on the branch; GetDocNum throws when the row
        /// is not found, which lands in GerarPedido's catch as an Erro status.
        /// </summary>
        private void AtualizarPedido(TransferenciaDocFilial filial, int docEntry, Document document,
            CompanySource company)
        {
            filial.DocEntry = docEntry;
            filial.ObjType = document.ObjType.To<int>();
            filial.DocNum = GetDocNum(company, docEntry, document.ObjType);
            AtualizarHistorico(filial, "Pedido gerado com sucesso.", TransferenciaDocStatusEnum.PedidoGerado);
        }

        private void AtualizarHistorico(TransferenciaDocFilial filial, string text,
            TransferenciaDocStatusEnum statusEnum)
        {
            // The history object is created before the transaction context is opened.
            var transferenciaDocFilialHist = DBInvOne.CreateObject<TransferenciaDocFilialHist>();

            // The branch status, the new history row and the branch items share one transaction
            // context, and Complete is called only after the last of the three saves.
            using (var ctx = TransManager.GetTrans("default", true))
            {
                filial.StatusIdEnum = statusEnum;
                filial.StateRecord = eState.Modified;
                DBInvOne.Save(filial);

                transferenciaDocFilialHist.TransferenciaDocFilialId = filial.Id;
                transferenciaDocFilialHist.StatusIdEnum = statusEnum;
                transferenciaDocFilialHist.Hist = text;
                // Local server time and machine name record where and when the status change
                // happened.
                transferenciaDocFilialHist.Data = DateTime.Now;
                transferenciaDocFilialHist.Machine = Environment.MachineName;
                transferenciaDocFilialHist.UserName = Connection.Instance.ConnectionParameter.UserName;
                DBInvOne.Save(transferenciaDocFilialHist);
                DBInvOne.Save(filial.TransferenciaDocFilialItens);
                ctx.Complete();
            }
        }

        private Document ObterDocumento(TransferenciaDocFilial filial, TransferenciaDoc transferenciaDoc,
            CompanySource company)
        {
            // The document type is always a sales order.
            var objType = eDocumentObjectType.oOrders;
            var doc = new Document(company.CompanyDb, objType)
            {
                CardCode = filial.CardCode,
                CardName = filial.CardName
            };

            // A branch id of 0 leaves the document's own BPLId untouched.
            if (transferenciaDoc.BPLId != 0)
            {
                doc.BPLId = transferenciaDoc.BPLId;
            }

            // Falls back to the project code "0" when the company has none configured.
            doc.Project = !string.IsNullOrWhiteSpace(company.PrjCode) ? company.PrjCode : "0";

            // Document and due dates both come from the database server clock, not the local
            // machine.
            doc.DocDate = DataBaseAdapter.GetServerDate();
            doc.DocDueDate = doc.DocDate;
            // The description is trimmed and cut to 254 characters before it becomes the document
            // comment.
            doc.Comments = transferenciaDoc.Descricao.SafeTrim().MaxLength(254);

            doc.Model = eDocumentModelID.Fase2e3ModeloCCPN;
            doc.ObjType = objType;

            doc.Lines = ObterLinhas(doc, filial, company, objType);
            doc.TaxExtension.Incoterms = filial.Incoterms.To<string>();

            // The brand is set only when both a non-zero firm code and a firm name are present.
            if (transferenciaDoc.FirmCode != 0 && !string.IsNullOrEmpty(transferenciaDoc.FirmName))
            {
                doc.TaxExtension.Brand = transferenciaDoc.FirmName;
            }

            // For example, lines of 3 × 10 and 2 × 5.5 give a DocTotal of 30 + 11 = 41.
            doc.DocTotal = doc.Lines.Sum(c => c.LineTotal);

            return doc;
        }

        /// <summary>
        /// Builds one order line per branch item, with LineTotal = Quantity × Price (for example 4
        /// × 12.5 = 50) and the same price before and after discount. Each item is marked
        /// GeradoPedido and Modified so the later AtualizarHistorico save persists the flag.
        /// </summary>
        private List<Line> ObterLinhas(Document doc, TransferenciaDocFilial filial, CompanySource company,
            eDocumentObjectType objType)
        {
            var lines = new List<Line>();
            foreach (var item in filial.TransferenciaDocFilialItens)
            {
                var line = new Line(company.CompanyDb, objType)
                {
                    ItemCode = item.ItemCode,
                    Dscription = item.Dscription.MaxLength(100),
                    LineTotal = item.Quantity * item.Price,
                    FreeTxt = string.Empty,
                    Quantity = item.Quantity,
                    PriceBefDi = item.Price,
                    Price = item.Price,
                    Usage = item.UsegeId,
                    WhsCode = item.WhsCode,
                    UomCode = item.UomCode,
                    NumPerMsr = item.NumPerMsr,
                    UomEntry = item.UomEntry
                };

                lines.Add(line);
                item.GeradoPedido = true;
                item.StateRecord = eState.Modified;
            }

            return lines;
        }

        /// <summary>
        /// Adds the document inside a transaction context; on an ExceptionSapDi it tries once more
        /// in a fresh context, and a second failure propagates. Any other exception is rethrown
        /// after a forced garbage collection.
        /// </summary>
        public int TenteIncluirNoSap(Document doc, CompanySource company, TransferenciaDocFilial filial,
            TransferenciaDoc transferenciaDoc)
        {
            var respostaRetorno = 0;
            try
            {
                using (var ctx = TransManager.GetTrans("default", true))
                {
                    respostaRetorno = AddSboDoc(doc, company, filial, transferenciaDoc);
                    ctx.Complete();
                }
            }
            catch (ExceptionSapDi)
            {
                using (var ctx = TransManager.GetTrans("default", true))
                {
                    respostaRetorno = AddSboDoc(doc, company, filial, transferenciaDoc);
                    ctx.Complete();
                }

                GC.Collect();
            }
            catch (Exception)
            {
                GC.Collect();
                throw;
            }

            return respostaRetorno;
        }

        /// <summary>
        /// Passes the company id and a false flag, together with the branch and transfer, to
        /// InfraSbo, which returns the new DocEntry.
        /// </summary>
        public int AddSboDoc(Document doc, CompanySource company, TransferenciaDocFilial filial,
            TransferenciaDoc transferenciaDoc)
        {
            return _infraSbo.AddSboDoc(doc, company.Id, false, filial, transferenciaDoc);
        }

        /// <summary>
        /// Reads the user-facing DocNum for a DocEntry from the master table of the given object
        /// type. HANA needs quoted identifiers, while SQL Server uses a nolock hint; a result of 0
        /// is treated as not found and throws.
        /// </summary>
        internal int GetDocNum(CompanySource company, int docEntry, eDocumentObjectType objType)
        {
            var tableName = DocumentObjectType.GetTableNameMaster(objType, company.CompanyDb);

            var query = Connection.Instance.IsHana
                ? $"Select \"DocNum\" From {tableName} Where \"DocEntry\" = {docEntry}"
                : $"Select DocNum From {tableName} with (nolock) Where DocEntry = {docEntry}";


            var docNum = company.Id.Connect().SqlExecuteScalar<int>(query);
            if (docNum == 0)
            {
                throw new Exception("Documento  não foi encontrado.");
            }

            return docNum;
        }

        #endregion

        #region Cancelar Pedido

        public void CancelarPedido(TransferenciaDocFilial filial)
        {
            try
            {
                // Reloads the branch so that the DocEntry and ObjType saved by AtualizarPedido are
                // current.
                filial.GetByKey();
                // Without a stored key or type there is nothing to cancel; the exception becomes
                // an ErroCancelamento status.
                if (filial.DocEntry == 0 || filial.ObjType == 0)
                {
                    throw new Exception("N° Interno para cancelamento não informadao.");
                }

                var company = GetCompanyBy(filial.FilialId);
                var sboCompanyConnect = SboCompanyService.Instance[company.CompanyDb];
                var document = B1Helper.GetDocument(filial.DocEntry, (eDocumentObjectType)filial.ObjType,
                    company.CompanyDb);

                // A document already cancelled (CANCELED = "Y") or closed (DocStatus = "C") is not
                // sent to SAP again; only the local items and status are reset.
                if (document.Collumns["CANCELED"].Value.ToString().Equals("Y") ||
                    document.Collumns["DocStatus"].Value.ToString().Equals("C"))
                {
                    AtualizarHistoricoItens(filial,
                        $"Documento com o Nº Interno {filial.DocEntry} Cancelado no SAP.",
                        TransferenciaDocStatusEnum.EmDigitacao);
                    return;
                }

                // The SAP cancel and the local reset run inside one transaction context, so the
                // reset is reached only when the cancel succeeds.
                using (var ctx = TransManager.GetTrans("default", true))
                {
                    CancelarFatura(sboCompanyConnect, filial, company);
                    AtualizarHistoricoItens(filial, $"Documento com o Nº Interno {filial.DocEntry} Cancelado no SAP.",
                        TransferenciaDocStatusEnum.EmDigitacao);
                    ctx.Complete();
                }
            }
            catch (Exception exception)
            {
                // Failures record ErroCancelamento, but the item flags keep their current values.
                var text = "Erro ao processar cencelamento no SAP : [" + exception.Message + "]";
                AtualizarHistorico(filial, text, TransferenciaDocStatusEnum.ErroCancelamento);
            }
        }

        /// <summary>
        /// Clears GeradoPedido on every item so the branch can generate an order again, then saves
        /// the status and history.
        /// </summary>
        private void AtualizarHistoricoItens(TransferenciaDocFilial filial, string message,
            TransferenciaDocStatusEnum statusEnum)
        {
            foreach (var filialItem in filial.TransferenciaDocFilialItens)
            {
                filialItem.GeradoPedido = false;
                filialItem.StateRecord = eState.Modified;
            }

            AtualizarHistorico(filial, message, statusEnum);
        }

        /// <summary>
        /// Fetches the DI document for the stored object type and key and cancels it. A missing key
        /// or a non-zero Cancel result throws, carrying the company's last DI error code and
        /// description.
        /// </summary>
        private void CancelarFatura(Company company, TransferenciaDocFilial filial, CompanySource entidade)
        {
            var objType = (eDocumentObjectType)filial.ObjType;
            var document = company.GetBusinessObject((BoObjectTypes)objType.To<int>()) as Documents;

            if (!document.GetByKey(filial.DocEntry))
            {
                throw new Exception($"Não foi encontrado documento SAP [{filial.DocEntry}] com tipo de objetido " +
                                    $"[{objType.To<int>()}] na empresa [{entidade.CompanyDb}]");
            }

            if (document.Cancel() != 0)
            {
                throw new Exception(
                    "Erro na tentativa de reabrir o documento no SAP\n" +
                    $"[{company.GetLastErrorCode()}]-[{company.GetLastErrorDescription()}");
            }
        }

        #endregion

        /// <summary>
        /// Looks up the company source for a branch id.
        /// </summary>
        public CompanySource GetCompanyBy(int companyId)
        {
            return _companyService.GetByKey(companyId);
        }
    }
}
