/*
 * Loads the NF-e data of a document into the form's user data sources and writes it back when the
 * document is saved. FillKeyNfe reads the document's process and fills status, key, batch, history
 * text, protocol, delivery address and environment. The history and protocol come from
 * ObterUltimoHistoricoEProtocoloDoProcesso, which applies rules that depend on the process status.
 * Before and after add or update events, Save reads those same data sources back. For NF-e and
 * NFC-e models it then updates the process, the tax reference, the export declaration, the type of
 * emission and the exporter fields, in that order. GetCompany caches company settings per
 * combination of seq code, project and BPLId in companyCached.
 */
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.UI;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Language;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using BoEventTypes = Nampula.UI.BoEventTypes;
using ItemEvent = Nampula.UI.ItemEvent;

namespace InvoiceOne.UI.SboForms
{
    using TaxOne.Comum;
    using TaxOne.DI.DeclaracaoExportacoes;
    using TaxOne.Tipos;
    using TaxOne.UI.DeclaracaoExportacoes;
    using BoMessageTime = SAPbouiCOM.BoMessageTime;
    using BoStatusBarMessageType = SAPbouiCOM.BoStatusBarMessageType;
    using ComboBox = SAPbouiCOM.ComboBox;
    using EditText = SAPbouiCOM.EditText;

    public abstract partial class DocumentFormSystem : FormSystem
    {
        /// <summary>
        /// Skips drafts and documents that have no process. A destination operation of 0 is
        /// recomputed from the customer in item "4" and the selection in combo "2001". A non-zero
        /// value is copied into m_lOpera only when the company allows changing it. At the end,
        /// btnCnc is disabled unless the document or company is missing, RequestCancelOfCanceledDoc
        /// is set, or DocumentOpenOrUnreturned holds.
        /// </summary>
        void FillKeyNfe(int pDocEntry, SettingCompany company, Document document)
        {
            if (IsDraft())
                return;

            Process item = _docService.GetProcess(pDocEntry, company, DocType);

            if (item == null)
                return;

            if (item.DestinoOperacao == 0)
            {
                var edtFieldCustomer2001 = GetItem("4").Specific as EditText;
                var comboFormOperation2001 = ((ComboBox)GetItem("2001").Specific).Selected;
                FillTargetOperation(edtFieldCustomer2001?.String, comboFormOperation2001?.Value);
            }
            else if (company != null && company.AlterarDestinoOperacaoNfeSap)
                FormBind.DataSources.UserDataSources.Item("m_lOpera").ValueEx = item.DestinoOperacao.ToString();

            FormBind.DataSources.UserDataSources.Item("dtStatus").ValueEx = item.StatusId.To<string>();

            var keyNfe = item.KeyNfe;
            var batch = item.BatchId.ToString(CultureInfo.InvariantCulture);

            FormBind.DataSources.UserDataSources.Item("m_keyNfe").ValueEx = keyNfe;
            FormBind.DataSources.UserDataSources.Item("m_batch").ValueEx = batch;

            var historicoEProtocolo = ObterUltimoHistoricoEProtocoloDoProcesso(item);
            var processHist = historicoEProtocolo.Item1;
            var protocol = historicoEProtocolo.Item2;
            // Newlines become " - " so that multi-line history fits the single-line field; "A\nB"
            // becomes "A - B".
            var sefaz = processHist.Hist.Replace("\n", " - ");
            FormBind.DataSources.UserDataSources.Item("m_Sefaztxt").ValueEx = sefaz;
            FormBind.DataSources.UserDataSources.Item("m_protocol").ValueEx = protocol;
            FormBind.DataSources.UserDataSources.Item("endEntDts").ValueEx = item.DeliveryAddres;

            // Id 0 marks a placeholder history rather than a stored row, so the environment then
            // comes from the company. txtAmb is cleared first so that a failing lookup does not
            // leave a previous value in place.
            if (processHist.Id != 0)
            {
                FormBind.DataSources.UserDataSources.Item("txtAmb").ValueEx = string.Empty;
                var env = DBInvOne.GetByKey<ProcessEnviroment>(processHist.EnviromentId, null);
                FormBind.DataSources.UserDataSources.Item("txtAmb").ValueEx = env.Description;
            }
            else
            {
                FormBind.DataSources.UserDataSources.Item("txtAmb").ValueEx = string.Empty;
                var env = DBInvOne.GetByKey<ProcessEnviroment>(GetCompany().EnviromentId, "Ambiente");
                FormBind.DataSources.UserDataSources.Item("txtAmb").ValueEx = env.Description;
            }

            if (document == null || company == null || company.RequestCancelOfCanceledDoc)
                return;

            if (DocumentOpenOrUnreturned(document))
                return;

            GetItem("btnCnc").Enabled = false;
        }

        /// <summary>
        /// Returns false as soon as any line's quantity differs from its OpenCreQty; a null line
        /// counts as 0 against 0. For example, quantity 5 with 3 still open gives false, and btnCnc
        /// gets disabled. When every line matches, the result is true only if the document is not
        /// canceled and DocStatus is not "C".
        /// </summary>
        static bool DocumentOpenOrUnreturned(Document document)
        {
            foreach (var line in document.Lines)
            {
                var openCreQty = line?.OpenCreQty ?? 0;
                var quantity = line?.Quantity ?? 0;

                if (quantity != openCreQty)
                    return false;
            }

            return !document.Collumns["CANCELED"].Value.ToString().Equals("Y") &&
                   !document.Collumns["DocStatus"].Value.ToString().Equals("C");
        }

        /// <summary>
        /// An authorized process that was later canceled first tries its latest WaitingCancel
        /// history, and uses it when that history carries a key. Finished statuses then try the
        /// history of their own status. That history is accepted when it has a key, or, for
        /// Rejected and Denegaded, when it has text. Otherwise the batch's full history, sorted by
        /// DateAdd and without sync events, supplies the last non-Process entry and, separately,
        /// the last protocol, which may belong to a different entry.
        /// </summary>
        public Tuple<ProcessHist, string> ObterUltimoHistoricoEProtocoloDoProcesso(Process process)
        {
            ProcessStatusEnum[] processosFinalizados =
            {
                ProcessStatusEnum.Canceled,
                ProcessStatusEnum.Authorized,
                ProcessStatusEnum.Rejected,
                ProcessStatusEnum.AuthorizedEpec,
                ProcessStatusEnum.Denegaded
            };

            if (process.StatusIdEnum == ProcessStatusEnum.Authorized && process.IsCanceled)
            {
                ProcessHist processHistCancelada = ObterUltimoHistorico(process.BatchId, ProcessStatusEnum.WaitingCancel);
                if (!string.IsNullOrEmpty(processHistCancelada.KeyNfe))
                    return new Tuple<ProcessHist, string>(processHistCancelada, processHistCancelada.ProtocolNumber);
            }

            if (processosFinalizados.Contains(process.StatusIdEnum))
            {
                var processHist = ObterUltimoHistorico(process.BatchId, process.StatusIdEnum);
                // For Rejected and Denegaded, ObterUltimoHistorico picks entries by their text,
                // and those entries can lack a key, so non-empty Hist is accepted in place of the
                // key.
                var isRejeitada = process.StatusIdEnum == ProcessStatusEnum.Rejected && !string.IsNullOrEmpty(processHist.Hist);
                var isRetornoEnviado = process.StatusIdEnum == ProcessStatusEnum.Denegaded && !string.IsNullOrEmpty(processHist.Hist);

                if (!string.IsNullOrEmpty(processHist.KeyNfe) || isRejeitada || isRetornoEnviado)
                    return new Tuple<ProcessHist, string>(processHist, processHist.ProtocolNumber ?? string.Empty);
            }

            var processHistoricosSemFiltro =
                DBInvOne.GetAll<ProcessHist>(new KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, process.BatchId))
                    .OrderBy(c => c.DateAdd)
                    .ToList();
            // Removing sync-event entries keeps them from becoming either the displayed history or
            // the source of the protocol.
            RemoverHistoricosDeSincronizacao(processHistoricosSemFiltro);

            ProcessHist ultimoHistorico = processHistoricosSemFiltro.LastOrDefault(c => c.StatusIdEnum != ProcessStatusEnum.Process);
            if (ultimoHistorico == null)
            {
                ultimoHistorico = new ProcessHist();
                ultimoHistorico.Hist = _t.T("HistNenhumExistente");
                ultimoHistorico.ProtocolNumber = string.Empty;
            }

            ProcessHist processoHistorico = processHistoricosSemFiltro.LastOrDefault(c => !string.IsNullOrEmpty(c.ProtocolNumber))
                                            ?? new ProcessHist { ProtocolNumber = string.Empty };

            var protocol = processoHistorico.ProtocolNumber;
            return new Tuple<ProcessHist, string>(ultimoHistorico, protocol);
        }

        private void RemoverHistoricosDeSincronizacao(List<ProcessHist> processHistorics)
        {
            processHistorics.RemoveAll(c => c.EventTypeEnum == EventTypeEnum.Sincronizacao);
        }

        /// <summary>
        /// Works like the fallback in ObterUltimoHistoricoEProtocoloDoProcesso, but without
        /// removing sync events and without looking up a protocol. When no entry qualifies, it
        /// returns a placeholder carrying the translated "HistNenhumExistente" text.
        /// </summary>
        public ProcessHist ObterUltimoHistoricoDoProcesso(string batch)
        {
            var item = DBInvOne.GetAll<ProcessHist>(
                    new KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, batch))
                .OrderBy(c => c.DateAdd)
                .LastOrDefault(c => c.StatusIdEnum != ProcessStatusEnum.Process);

            if (item == null)
            {
                item = new ProcessHist();
                item.Hist = _t.T("HistNenhumExistente");
                item.ProtocolNumber = string.Empty;
            }

            return item;
        }

        /// <summary>
        /// Loads the histories of one batch and status and picks one per status. WaitingCancel
        /// takes the latest entry with non-blank text. Rejected and Denegaded take the newest entry
        /// with text. Every other status takes the latest entry that has both a protocol and a key.
        /// Each branch falls back to a placeholder whose checked field is empty, so callers can
        /// test with IsNullOrEmpty instead of checking for null.
        /// </summary>
        ProcessHist ObterUltimoHistorico(long batchId, ProcessStatusEnum status)
        {
            var item = DBInvOne.CreateObject<ProcessHist>();

            var query = new TableQuery(item)
            {
                Where =
                {
                    new QueryParam(item.Collumns[ProcessHist.FieldsName.BatchId], batchId),
                    new QueryParam(item.Collumns[ProcessHist.FieldsName.StatusId], status)
                }
            };

            var collection = item.FillCollection<ProcessHist>(query);

            if (status == ProcessStatusEnum.WaitingCancel)
            {
                var itemCancelado = collection.OrderBy(c => c.DateAdd)
                    .LastOrDefault(c => !string.IsNullOrWhiteSpace(c.Hist));
                if (itemCancelado == null)
                {
                    itemCancelado = new ProcessHist();
                    itemCancelado.KeyNfe = string.Empty;
                }

                return itemCancelado;
            }

            if (status == ProcessStatusEnum.Rejected)
            {
                return collection.OrderByDescending(c => c.DateAdd)
                                   .FirstOrDefault(c => !string.IsNullOrEmpty(c.Hist))
                                   ?? new ProcessHist();
            }

            if (status == ProcessStatusEnum.Denegaded)
            {
                var itemRetorno = collection.OrderByDescending(c => c.DateAdd)
                                   .FirstOrDefault(c => !string.IsNullOrEmpty(c.Hist));

                if (itemRetorno == null)
                {
                    itemRetorno = new ProcessHist();
                    itemRetorno.Hist = string.Empty;
                }

                return itemRetorno;
            }

            return collection.OrderBy(c => c.DateAdd)
                       .LastOrDefault(c => !string.IsNullOrWhiteSpace(c.ProtocolNumber) &&
                           !string.IsNullOrWhiteSpace(c.KeyNfe))
                        ?? new ProcessHist { KeyNfe = string.Empty };
        }

        /// <summary>
        /// Stores the referenced document entry and object type in m_ref and m_refOb, writing "0"
        /// when there is no tax record. SaveDocTax reads these values back.
        /// </summary>
        private void FillTaxComp(int docEntry, SettingCompany company)
        {
            var item = _docService.GetDocTaxComp(docEntry, company, DocType);
            var refDocEntry = 0;
            var refDocObj = 0;

            if (item != null)
            {
                refDocEntry = item.DocEntryRef;
                refDocObj = item.DocObjRef;
            }

            FormBind.DataSources.UserDataSources.Item("m_ref").ValueEx = refDocEntry.ToString(CultureInfo.InvariantCulture);
            FormBind.DataSources.UserDataSources.Item("m_refOb").ValueEx = refDocObj.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The cache key joins seq code, trimmed project and BPLId; seq 5, project "P1 " and BPLId
        /// 2 give "5_P1_2". A null result is cached too, so later calls return a placeholder with
        /// Id 0 without querying again. Exceptions are not cached, and Save catches
        /// CompanyNotFoundException.
        /// </summary>
        SettingCompany GetCompany()
        {
            var seq = GetDocFieldValue<int>(Document.FieldsName.SeqCode);
            var proj = GetDocFieldValue<string>(Document.FieldsName.Project).SafeTrim();
            var bplId = GetDocFieldValue<int>(Document.FieldsName.BPLId);

            var keyCached = $"{seq}_{proj}_{bplId}";

            if (companyCached.TryGetValue(keyCached, out var settingCompany))
                return settingCompany ?? new SettingCompany { Id = 0 };

            settingCompany = _serviceService.GetCompany(Program.GetCompanyDb(), seq, proj, bplId);
            companyCached.Add(keyCached, settingCompany);
            return settingCompany ?? new SettingCompany { Id = 0 };
        }

        [FormSystemEvent(EventType = BoEventTypes.et_MENU_CLICK, ItemID = "1282")]
        public void New_click(ItemEvent pEvent, bool bubleevent)
        {
            FillControls();
        }

        /// <summary>
        /// Saves before the update is committed; drafts are skipped.
        /// </summary>
        [FormSystemEvent(EventType = BoEventTypes.et_FORM_DATA_UPDATE, BeforeAction = true)]
        public void FormDataUpdate(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (DontCreateItemsForDraft()) return;
                Save(pEvent.EventType);
            }
            catch (Exception e)
            {
                ShowMessageError(e);
            }
        }

        /// <summary>
        /// Saves before the add is committed. Steps that check for docEntry 0 do nothing while the
        /// entry is still 0.
        /// </summary>
        [FormSystemEvent(EventType = BoEventTypes.et_FORM_DATA_ADD, BeforeAction = true)]
        public void BeforeFormDataAdd(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (DontCreateItemsForDraft()) return;
                Save(pEvent.EventType);
            }
            catch (Exception e)
            {
                ShowMessageError(e);
            }
        }

        /// <summary>
        /// Saves again after the add, writes the doc entry into the import records, and refreshes
        /// the controls unless the event's form type is 133.
        /// </summary>
        [FormSystemEvent(EventType = BoEventTypes.et_FORM_DATA_ADD, BeforeAction = false)]
        public void AfterFormDataAdd(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (DontCreateItemsForDraft()) return;

                Save(pEvent.EventType);
                UpdateImporter();

                if (!BatchSelection(pEvent))
                    FillControls();
            }
            catch (Exception e)
            {
                ShowMessageError(e);
            }
        }

        private bool BatchSelection(ItemEvent pEvent)
        {
            return 133 == pEvent.FormType;
        }

        /// <summary>
        /// Adds the export declaration when it is new and FillClass is true, or updates it when it
        /// is modified. Each item is then stamped with the document's identifiers. Items still
        /// Unchanged are removed; the rest are marked modified and updated. Clearing both fields at
        /// the end keeps the next save from repeating this work.
        /// </summary>
        private void UpdateExporter()
        {
            var docEntry = GetDocFieldValue<int>(Document.FieldsName.DocEntry);
            if (docEntry == 0 || _formExport == null || _declaracaoExportacao == null)
                return;

            if (_declaracaoExportacao.StateRecord == eState.StateInsert)
            {
                if (_declaracaoExportacao.FillClass)
                    _declaracaoExportacao.Add();
            }
            else if (_declaracaoExportacao.StateRecord == eState.StateUpdate)
                _declaracaoExportacao.Update();

            var docNum = GetDocFieldValue<int>(Document.FieldsName.DocNum);
            var serial = GetDocFieldValue<int>(Document.FieldsName.Serial);
            var seriesStr = GetDocFieldValue<string>(Document.FieldsName.SeriesStr);
            var model = GetDocFieldValue<int>(Document.FieldsName.Model);
            var seqCode = GetDocFieldValue<int>(Document.FieldsName.SeqCode);

            foreach (var item in _declaracaoExportacao?.Itens)
            {
                if (_declaracaoExportacao.StateRecord == eState.StateInsert || item.StateRecord == eState.StateInsert)
                    item.GetByKey();

                item.DocEntry = docEntry;
                item.DocNum = docNum;
                item.Serial = serial;
                item.SeriesStr = seriesStr;
                item.Model = model;
                // Object type -13 is stored as 13, and any other type is stored unchanged, so 15
                // stays 15.
                item.ObjType = DocType.To<int>() == -13 ? 13 : DocType.To<int>();
                item.SeqCode = seqCode;

                if (item.StateRecord == eState.Unchanged)
                    item.Remove();
                else
                {
                    item.SetModifyState();
                    item.Update();
                }
            }

            _formExport = null;
            _declaracaoExportacao = null;
        }

        /// <summary>
        /// Gives each import record the saved document entry and forces an update. Nothing happens
        /// without an import form or when its list is empty.
        /// </summary>
        private void UpdateImporter()
        {
            if (_formImport == null)
                return;

            if (_formImport.Imps.IsEmpty())
                return;

            var docEntry = GetDocFieldValue<int>(Document.FieldsName.DocEntry);

            foreach (var item in _formImport.Imps)
            {
                item.DocEntry = docEntry;
                item.StateRecord = eState.StateUpdate;
                item.Update();
            }
        }

        /// <summary>
        /// Applies only to NF-e and NFC-e models. A missing company is reported on the status bar
        /// and stops the save before anything is written.
        /// </summary>
        private void Save(BoEventTypes eventType)
        {
            if (!IsModelNfeOrNfce())
                return;

            SettingCompany company;

            try
            {
                company = GetCompany();
            }
            catch (CompanyNotFoundException e)
            {
                SboApp.StatusBar.SetText(e.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                return;
            }

            var docEntry = GetDocFieldValue<int>(Document.FieldsName.DocEntry);
            SaveProcess(docEntry, company, eventType);
            SaveDocTax(docEntry, company);
            UpdateExporter();
            UpdateTipoEmissao(docEntry, company);
            if (IsExporter())
                SaveExporter(docEntry, company);
        }

        private void SaveExporter(int docEntry, SettingCompany company)
        {
            if (docEntry == 0)
                return;

            var pExp = FormBind.DataSources.UserDataSources.Item("m_pExp").ValueEx;
            var pExpUf = FormBind.DataSources.UserDataSources.Item("m_pExpUf").ValueEx;
            var pExpDesp = FormBind.DataSources.UserDataSources.Item("m_pExpDesp").ValueEx;
            _docService.SaveExporter(docEntry, company, DocType, pExp, pExpUf, pExpDesp);
        }

        /// <summary>
        /// Reads the key, delivery address, pickup and destination operation back from the user
        /// data sources; a non-numeric pickup value becomes 0. On an add where the process already
        /// has a positive destination operation, it stops after the process update. Otherwise, for
        /// non-drafts whose company allows it, it saves the destination operation on a thread-pool
        /// thread and shows any error from there.
        /// </summary>
        private void SaveProcess(int docEntry, SettingCompany company, BoEventTypes eventType)
        {
            var process = _docService.GetProcess(docEntry, company, DocType);
            if (process == null)
                return;

            var keyNfe = FormBind.DataSources.UserDataSources.Item("m_keyNfe").ValueEx.To<string>();
            var address = FormBind.DataSources.UserDataSources.Item("endEntDts").ValueEx.To<string>();
            var retirada = FormBind.DataSources.UserDataSources.Item("m_retirad").ValueEx.To<string>();
            var destinoOperacao = FormBind.DataSources.UserDataSources.Item("m_lOpera").ValueEx.To<string>();
            int.TryParse(retirada, out var intRetirada);
            _docService.CreateOrUpdateProcess(docEntry, company, DocType, process, keyNfe, address, intRetirada);
            if (eventType == BoEventTypes.et_FORM_DATA_ADD && process.DestinoOperacao > 0)
                return;

            if (!IsDraft() && company.AlterarDestinoOperacaoNfeSap)
                ThreadPool.QueueUserWorkItem(startThread =>
                {
                    try
                    {
                        _docService.SaveDestinoOperacao(process, destinoOperacao.To<int>(), company);
                    }
                    catch (Exception e)
                    {
                        ShowMessageError(e);
                    }
                });
        }

        /// <summary>
        /// Writes back the reference values that FillTaxComp loaded into m_ref and m_refOb.
        /// </summary>
        private void SaveDocTax(int docEntry, SettingCompany company)
        {
            var docEntryRef = FormBind.DataSources.UserDataSources.Item("m_ref").ValueEx.To<int>();
            var objTypeRef = FormBind.DataSources.UserDataSources.Item("m_refOb").ValueEx.To<int>();
            _docService.SaveDocTax(docEntry, company, DocType, objTypeRef, docEntryRef);
        }
    }
}
