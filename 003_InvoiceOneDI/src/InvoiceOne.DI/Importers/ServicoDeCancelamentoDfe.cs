/*
 * Cancels a received document's posting in SAP and records the result in the received-document
 * history. It looks up the company by CompanyId and loads the SAP document. If SAP already shows
 * it as canceled, only the history and status are written. Otherwise it cancels the document,
 * writes the history and updates the status inside one transaction. Any exception is logged and
 * recorded as an error in the history, and the method returns false.
 */
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Sbo;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Helpers;
using System;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers
{
    public class ServicoDeCancelamentoDfe
    {
        private static readonly ILog Log = LogFactory.GetLog<ServicoDeCancelamentoDfe>();
        private readonly ReceivedHistStore _histStore = new ReceivedHistStore();
        private readonly SettingService _settingService = new SettingService();
        private readonly SboDocumentCancel _sboDoc = new SboDocumentCancel();

        /// <summary>
        /// Returns true when the document is canceled, whether it already was or was canceled now.
        /// Pass deveAtualizar false to keep the DocReceived status unchanged.
        /// </summary>
        public bool CancelarNfeNoSap(DocReceived docReceived, bool deveAtualizar = true)
        {
            // A DocEntry of 0 means nothing was posted in SAP, so there is nothing to cancel.
            if (docReceived.DocEntry == 0) return false;

            var entidade = DBTaxOne.GetByKey<Entidade>(docReceived.CompanyId, "Empresa");

            try
            {
                // DocTypeId is cast straight to the SAP object type, so it must hold the SAP
                // object code of the posted document.
                var doc = B1Helper.GetDocument(docReceived.DocEntry, (Nampula.DI.B1.Documents.eDocumentObjectType)docReceived.DocTypeId, entidade.CompanyDb);
                //Verificar se documento já esta cancelado.
                var canceled = doc.Collumns["CANCELED"].Value?.ToString();

                // The CANCELED column holds "Y" for a canceled document. In that case no cancel is
                // sent, and only the history and status are brought in line.
                if (canceled.Equals("Y"))
                {
                    _histStore.AddHistoricBy(docReceived.Id, "Documento Cancelado no SAP.",
                        DocReceivedStatusEnum.Canceled);
                    AtualizarStatus(docReceived, deveAtualizar);

                    return true;
                }

                // The cancel, the history entry and the status update run together. Complete is
                // reached only when all three succeed; an exception skips it and goes to the catch
                // block.
                using (var transaction = TransManager.GetTrans("default", true))
                {
                    _sboDoc.CancelarDfe(entidade, docReceived.DocEntry, 
                          (Nampula.DI.B1.Documents.eDocumentObjectType)docReceived.DocTypeId);

                    _histStore.AddHistoricBy(docReceived.Id, "Documento Cancelado no SAP.",
                        DocReceivedStatusEnum.Canceled);
                    AtualizarStatus(docReceived, deveAtualizar);
                    transaction.Complete();
                }

                return true;
            }
            catch (Exception ex)
            {
            
                var msg = "Erro ao processar cencelamento no SAP : [" + ex.Message+"]";

                Log.Error(msg, ex);

                // The error history is written outside the transaction block.
                _histStore.AddHistoricBy(docReceived.Id, msg, DocReceivedStatusEnum.Error);

                return false;
            }
        }

        /// <summary>
        /// Does nothing when deveAtualizar is false. Otherwise it sets the status to Canceled and
        /// saves it.
        /// </summary>
        public void AtualizarStatus(DocReceived docReceived, bool deveAtualizar)
        {
            if (!deveAtualizar)
                return;
            docReceived.StatusEnum = DocReceivedStatusEnum.Canceled;
            docReceived.Update();
        }
    }
}
