/*
 * Edits one delivery-failure event tied to an invoice process whose status is Authorized or
 * AuthorizedEpec. The constructor runs InitializeForm, which registers the control bindings and
 * then builds the pickers and fills the controls from two entities: the event record passed in and
 * its failure-delivery details. Picking a company, batch or invoice from the choose-from-list
 * helpers fills the related boxes and calls SetProcessBatch, which derives the event's sequence
 * number and event batch id. The OK button asks for confirmation, copies the controls back into
 * both entities with FillClass, and persists them through the service in add mode or updates them
 * in update mode. It then reloads the event and switches to OK mode, where the next click closes
 * the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Properties;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using TaxOne.Tipos;
using Application = Nampula.UI.Application;
using ComboBox = Nampula.UI.ComboBox;
using Form = Nampula.UI.Form;

namespace InvoiceOne.UI.Events
{
    public class EventFailureDeliveryForm : Form
    {
        /// <summary>
        /// Supplied by the caller and dereferenced in SetProcessBatch, btnOk_Click and FillClass,
        /// so a null here fails once those run.
        /// </summary>
        private readonly EventProcessNfe _eventProcess;
        private readonly EventProcessService _eventService = new EventProcessService();
        /// <summary>
        /// Both maps are keyed by entity field name and drive FillControls (entity to control) and
        /// FillClass (control to entity); txtBatchId sits in both, so the same event batch id is
        /// written to both entities.
        /// </summary>
        private readonly Dictionary<string, Control> _binds = new Dictionary<string, Control>();
        private readonly Dictionary<string, Control> _bindsFailureDelivery = new Dictionary<string, Control>();
        /// <summary>
        /// Defaults to a fresh instance when no existing failure record is passed, which is the
        /// add-mode case.
        /// </summary>
        private readonly EventProcessFailureDelivery _eventProcessFailureDelivery;


        /// <summary>
        /// Each status here adds one subquery per company and document type, so only processes in
        /// these two states appear in the batch and invoice pickers.
        /// </summary>
        private readonly ProcessStatusEnum[] _statusEnum = new[]
        {
            ProcessStatusEnum.Authorized,
            ProcessStatusEnum.AuthorizedEpec,
        };

        /// <summary>
        /// Order matters: the controls must exist before SetBinds stores them, and FormMode must be
        /// set before InitializeForm because FormatControls branches on IsFormAddMode.
        /// </summary>
        public EventFailureDeliveryForm(EventProcessNfe pEventProcess, BoFormMode pFormMode, EventProcessFailureDelivery eventFailure = null)
        {
            InitializeComponent();
            _eventProcess = pEventProcess;
            _eventProcessFailureDelivery = eventFailure ?? new EventProcessFailureDelivery();
            FormMode = pFormMode;
            SetTextButton(okButton, FormMode);
            InitializeForm();
        }
      
        private void InitializeForm()
        {
            // SetBinds has to run first, since FillControls walks the bind dictionaries and would
            // fill nothing if they were still empty.
            SetBinds();
            FormatControls();
        }

        private void FillControls()
        {
            _binds.FillControls(_eventProcess);
            _bindsFailureDelivery.FillControls(_eventProcessFailureDelivery);
        }

        private void FormatControls()
        {
            // Outside add mode the company and source process are locked, so an existing event
            // cannot be moved to another process.
            if (!IsFormAddMode())
            {
                txtProcessBatchId.Enabled = false;
                txtNumLote.Enabled = false;
                txtCompanyId.Enabled = false;
            }

            FormatChooses();
            FillControls();
            // FormatFieldsEvent fills the reason combo's value list and default, so outside add
            // mode the failure binds are filled again afterwards to reapply the stored reason code
            // over that default.
            FormatFieldsEvent();
            if (!IsFormAddMode())
                _bindsFailureDelivery.FillControls(_eventProcessFailureDelivery);
        }

        private void FormatChooses()
        {
            FormatChooseCompany();
            FormatChooseBatch();
            FormatChooseSerial();
        }

        private void FormatChooseSerial()
        {
            // The outer query, aliased T_AL, selects the same eleven columns that GetCollumns
            // gives each inner query added below.
            var query = new TableQuery();
            var docObjeTypesEF = DBInvOne.GetAll<DocObjType>();
            var companies = DBInvOne.GetAll<SettingCompany>();

            query.Alias = "T_AL";
            query.Fields.AddRange(GetCollumns(query.Alias, query.Alias));

            // One inner query per company, document type and status, for example 2 companies and 3
            // document types give 12. FiltrarPorEntidade replaces this set before each lookup.
            foreach (var company in companies)
            {
                foreach (var docObjType in docObjeTypesEF)
                {
                    foreach (var statusEnum in _statusEnum)
                    {
                        query.InternalQuery.Add(GetDocQuery(company, docObjType, statusEnum));
                    }
                }
            }

            // The document entry is the key and the serial is the display value, so a pick fills
            // both boxes before AfterTryGetRecord runs.
            var chooseFromList = new ChooseFromListHelper(txtDocEntry, txtSerial, query, Document.FieldsName.Serial, EventProcessNfe.FieldsName.Serial, "Notas Fiscais Autorizadas");
            chooseFromList.AfterTryGetRecord += ChooseSerial_AfterTryGetReacord;
            chooseFromList.BeforeTryGetRecord += ChooseSerial_BeforeTryGetReacord;
        }

        /// <summary>
        /// A failed company check cancels the lookup, so the list never opens without a company
        /// filter.
        /// </summary>
        private void ChooseSerial_BeforeTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                FiltrarPorEntidade(sender);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception, false);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Rebuilds the picker's inner queries for the selected company only, one per document type
        /// and status, so 3 document types give 6 queries. The sender must be a
        /// ChooseFromListHelper. A company id that converts to 0 throws, and the calling handler
        /// shows the message and cancels the lookup.
        /// </summary>
        private void FiltrarPorEntidade(object sender)
        {
            var companies = DBInvOne.GetAll<SettingCompany>();
            var docObjType = DBInvOne.GetAll<DocObjType>();
            var chooseFromListHelper = sender as ChooseFromListHelper;

            int? companyId = txtCompanyId.EditValue.To<int>();

            if (companyId == 0)
                throw new Exception("Selecione uma empresa");

            var company = companies.FirstOrDefault(c => c.CompanyId == companyId);

            // Assigning a new list discards earlier subqueries, so repeated lookups do not pile up
            // filters from other companies.
            chooseFromListHelper.Query.InternalQuery = new List<TableQuery>();

            foreach (var docObj in docObjType)
            {
                foreach (var statusEnum in _statusEnum)
                {
                    chooseFromListHelper.Query.InternalQuery.Add(GetDocQuery(company, docObj, statusEnum));
                }
            }
        }

        /// <summary>
        /// Copies the picked row's process batch id, CardName and company id into the form, then
        /// recomputes the event numbering for that batch.
        /// </summary>
        private void ChooseSerial_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                var processBatchId = e.Record[ EventProcessNfe.FieldsName.BatchId].To<long>();
              
                txtProcessBatchId.EditValue = processBatchId;
                txtNumLote.EditValue = e.Record[Document.FieldsName.CardName].To<string>();
                var companyId = e.Record[Process.FieldsName.CompanyId].To<int>();
                txtCompanyId.EditValue = companyId;
                // txtProcessBatchId has just been set, so inside SetProcessBatch the recompute
                // relies mainly on the event still being new.
                SetProcessBatch(processBatchId);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception, false);
            }
        }

        /// <summary>
        /// Same query shape as the serial picker; here the process batch id is the key and CardName
        /// is the display text in txtNumLote.
        /// </summary>
        private void FormatChooseBatch()
        {
            var query = new TableQuery();
            var docObjeTypesEF = DBInvOne.GetAll<DocObjType>();
            var companies = DBInvOne.GetAll<SettingCompany>();

            query.Alias = "T_AL";
            query.Fields.AddRange(GetCollumns(query.Alias, query.Alias));

            foreach (var company in companies)
            {
                foreach (var docObjType in docObjeTypesEF)
                {
                    foreach (var statusEnum in _statusEnum)
                    {
                        query.InternalQuery.Add(GetDocQuery(company, docObjType, statusEnum));
                    }
                }
            }

            var chooseFromList = new ChooseFromListHelper(txtProcessBatchId, txtNumLote, query, EventProcessNfe.FieldsName.BatchId, Document.FieldsName.CardName, "Notas Fiscais Autorizadas");
            chooseFromList.BeforeTryGetRecord += ChooseBeforeGetRecord;
            chooseFromList.AfterTryGetRecord += ChooseBatch_AfterTryGetReacord;
        }

        /// <summary>
        /// Same company check as the serial picker: an error cancels the lookup.
        /// </summary>
        private void ChooseBeforeGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                FiltrarPorEntidade(sender);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception, false);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Builds one subquery: process rows (T0) left-joined to the company's document table (T1)
        /// on DocEntry and on ObjType matching DocType. The document object is built from the
        /// company's database and the document type's enum id. The status filter is skipped for
        /// ProcessStatusEnum.None, and the company filter always applies.
        /// </summary>
        private TableQuery GetDocQuery(SettingCompany pCompany, DocObjType pObjTpe, ProcessStatusEnum pStatus, int companyId = 0)
        {
            var document = new Document(pCompany.CompanyDb, pObjTpe.IdEnum);
            var processExpr = DBInvOne.CreateObject<Process>();

            var sqlProcess = new TableQuery(processExpr, false, "T0")
            {
                Fields = GetCollumns("T0", "T1")
            };

            sqlProcess.Joins.Add(new Join(new TableQuery(document, false, "T1"), new WhereCollection()
            {
                new QueryParam(document.Collumns[Document.FieldsName.DocEntry])
                {
                    Value1Column = new QueryParam(processExpr.Collumns[Process.FieldsName.DocEntry])
                },
                new QueryParam(document.Collumns[Document.FieldsName.ObjType])
                {
                    Value1Column = new QueryParam(processExpr.Collumns[Process.FieldsName.DocType])
                }
            }));

            // A left join keeps process rows that have no matching document; their document
            // columns come back empty.
            sqlProcess.Joins.Last().RelationShip = eJoinRelationShip.LeftJoin;

            if (pStatus != ProcessStatusEnum.None)
            {
                sqlProcess.Where.Add(new QueryParam(processExpr.Collumns[Process.FieldsName.StatusId], pStatus.To<int>()));
            }

            sqlProcess.Where.Add(new QueryParam(processExpr.Collumns[Process.FieldsName.CompanyId], pCompany.CompanyId));

            return sqlProcess;
        }

        /// <summary>
        /// Returns eleven columns, six from the process alias and five from the document alias. The
        /// DocEntry column is looked up on the document alias using the Process field-name key.
        /// </summary>
        private TableAdapterFieldCollection GetCollumns(string pAliasProces, string pAliasDocument)
        {
            var process = new Process();
            var document = new Document();
            var processQuery = new TableQuery(process, true, pAliasProces);
            var documentQuery = new TableQuery(document, true, pAliasDocument);

            var collumns = new TableAdapterFieldCollection();
            collumns.Add(processQuery.Fields[Process.FieldsName.BatchId]);
            collumns.Add(processQuery.Fields[Process.FieldsName.StatusId]);
            collumns.Add(processQuery.Fields[Process.FieldsName.CompanyId]);
            collumns.Add(processQuery.Fields[Process.FieldsName.DocType]);
            collumns.Add(processQuery.Fields[Process.FieldsName.KeyNfe]);
            collumns.Add(processQuery.Fields[Process.FieldsName.CreateDate]);
            collumns.Add(documentQuery.Fields[Process.FieldsName.DocEntry]);
            collumns.Add(documentQuery.Fields[Document.FieldsName.Serial]);
            collumns.Add(documentQuery.Fields[Document.FieldsName.DocDate]);
            collumns.Add(documentQuery.Fields[Document.FieldsName.CardCode]);
            collumns.Add(documentQuery.Fields[Document.FieldsName.CardName]);
            return collumns;
        }

        private void ChooseBatch_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                // The event batch is recomputed from the picked process batch after the document
                // entry and serial boxes are filled.
                var batchId = e.Record[EventProcessNfe.FieldsName.BatchId].To<long>();
                txtDocEntry.EditValue = e.Record[Process.FieldsName.DocEntry].To<int>();
                txtSerial.EditValue = e.Record[Document.FieldsName.Serial].To<int>();
                SetProcessBatch(batchId);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception, false);
            }
        }

        /// <summary>
        /// Only the id is copied here; the helper itself fills txtCompanyName as the display value.
        /// </summary>
        private void ChooseCompany_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                var companyId = e.Record[Process.FieldsName.CompanyId].To<int>();
                txtCompanyId.EditValue = companyId;
            }
            catch (Exception exception)
            {
                ShowMessageError(exception, false);
            }
        }

        /// <summary>
        /// Runs only when the process batch box is empty or the event is still new, so a saved
        /// event keeps its sequence and batch id. The next sequence is requested for the
        /// FailureDelivery event type on that process batch. txtNumSeqEvent must be set first
        /// because GetBatchId reads it back from that box.
        /// </summary>
        private void SetProcessBatch(long pProcessBatchId)
        {
            if (String.IsNullOrEmpty(txtProcessBatchId.Text) || _eventProcess.StateRecord == eState.New)
            {
                var nextNumSeq = _eventProcess.GetNextNumSeq(pProcessBatchId, (int) EventTypeEnum.FailureDelivery );
                txtNumSeqEvent.EditValue = nextNumSeq;
                txtBatchId.EditValue = _eventProcess.GetBatchId(txtNumSeqEvent.EditValue.To<int>(), pProcessBatchId);
            }
        }

        /// <summary>
        /// Lists every company row, with the id as the key and the name as the display value.
        /// </summary>
        private void FormatChooseCompany()
        {

            var cmp = DBInvOne.CreateObject<SettingCompany>();
            var query = new TableQuery(cmp, false);


            var help = new ChooseFromListHelper(txtCompanyId, txtCompanyName, query, SettingCompany.FieldsName.CompanyId, SettingCompany.FieldsName.CompanyName, "Empresas");

            help.AfterTryGetRecord += ChooseCompany_AfterTryGetReacord;
        }

        private void SetBinds()
        {

            _binds.Add(EventProcessNfe.FieldsName.CompanyId, txtCompanyId);
            _binds.Add(EventProcessNfe.FieldsName.BatchId, txtBatchId);
            _binds.Add(EventProcessNfe.FieldsName.NumSeqEvent, txtNumSeqEvent);
            _binds.Add(EventProcessNfe.FieldsName.ProcessBatchId, txtProcessBatchId);

            _bindsFailureDelivery.Add(EventProcessFailureDelivery.FieldsName.BatchId, txtBatchId);
            _bindsFailureDelivery.Add(EventProcessFailureDelivery.FieldsName.AttemptNumber, NumFailureTxt);
            _bindsFailureDelivery.Add(EventProcessFailureDelivery.FieldsName.ReasonCode, ReasonChoose);
            _bindsFailureDelivery.Add(EventProcessFailureDelivery.FieldsName.ReasonDescription, DescriptionReasonTxt);
            // Any edit to a bound control turns an existing event's form into update mode, so OK
            // then saves instead of closing; add mode stays unchanged.
            _bindsFailureDelivery.OnChangeValue((o, e) =>
            {
                SetUpdateIfNotAddMode();
            });

            _binds.OnChangeValue((o, e) =>
            {
                SetUpdateIfNotAddMode();
            });
        }

        private void SetUpdateIfNotAddMode()
        {
            if (!IsFormAddMode())
                UpdateFormMode(okButton, BoFormMode.fm_UPDATE_MODE);
        }

        private bool IsFormAddMode()
        {
            return FormMode == BoFormMode.fm_ADD_MODE;
        }

        /// <summary>
        /// In OK mode the click just closes the form. Otherwise a No answer leaves everything
        /// unchanged. Add mode hands both entities to the service. Update mode updates the event,
        /// records a history entry and then updates the failure details. Afterwards the event is
        /// reloaded and redisplayed, and OK mode makes the next click close. Any exception is shown
        /// and leaves the mode unchanged.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (FormMode == BoFormMode.fm_OK_MODE)
                    Close();
                else
                {
                    var confirmResult = MessageBox("Confirma o envio do evento Insucesso de entrega ?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (confirmResult == DialogResult.No)
                        return;

                    // FillClass must run before either branch, since both branches persist the
                    // entity state it writes.
                    FillClass();

                    switch (FormMode)
                    {
                        case BoFormMode.fm_ADD_MODE:
                            _eventService.AddEventFailureDelivery(_eventProcess, _eventProcessFailureDelivery);
                            
                            break;
                        case BoFormMode.fm_UPDATE_MODE:
                            _eventProcess.Update();
                            _eventService.AddHistoric(_eventProcess);
                            _eventProcessFailureDelivery.Update();
                            break;
                        default:
                            Close();
                            break;
                    }

                    _eventProcess.GetByKey();
                    FillControls();
                    ShowSucessfullMessage("Operação realizada com sucesso.");
                    UpdateFormMode(okButton, BoFormMode.fm_OK_MODE);
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }

        }

        /// <summary>
        /// Looks up the Process row by the text in the process batch box and opens its source
        /// document through the application's linked-object mechanism.
        /// </summary>
        private void lnkDocEntry_Click(object sender, EventArgs e)
        {
            try
            {
                var processId = txtProcessBatchId.Text;
                if (string.IsNullOrEmpty(processId))
                    throw new Exception("Documento não selecionado");

                var process =
                    DBInvOne.GetByKey<Process>(processId) ??
                    throw new Exception("Documento não encontrado na tabela Process");

                var linked = new LinkedButtonEventArgs
                {
                    LinkedObjectType = (BoLinkedObject)Math.Abs(process.DocType),
                    Values = new List<object> { process.DocEntry }
                };

                Application.GetInstance().PeformLinkedButton(this, linked);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Copies the form into both entities right before saving; the event type is forced to
        /// FailureDelivery last, so a bound field cannot override it.
        /// </summary>
        private void FillClass()
        {
            var process = DBInvOne.CreateObject<Process>();
            process.BatchId = _eventProcess.ProcessBatchId;
            process.GetByKey();

            _binds.FillClass(_eventProcess);
            _bindsFailureDelivery.FillClass(_eventProcessFailureDelivery);

            // Formats local time with its UTC offset, such as yyyy-MM-ddTHH:mm:ss+HH:mm, and
            // stores the same string in both date fields.
            _eventProcessFailureDelivery.HashDateTimeReasonDelivery = _eventProcessFailureDelivery.DateTimeReasonDelivery = $"{DateTimeEventDeliveryFailure.DateTimeOffset:yyyy-MM-ddTHH:mm:sszzz}";

            // An empty coordinate box can show only the decimal separator under its numeric mask,
            // so "." is stored as an empty coordinate; any other text is reformatted to six
            // decimals with en-US culture.
            string defultValue = ".";

            _eventProcessFailureDelivery.LatGps = LatitudeEditText.Text.Equals(defultValue) ? string.Empty : LatitudeEditText.Text.FormatarCasasDecimais(6, "en-US");           
            _eventProcessFailureDelivery.LongGps = LongitudeEditText.Text.Equals(defultValue) ? string.Empty : LongitudeEditText.Text.FormatarCasasDecimais(6, "en-US");
            _eventProcess.EventTypeId = EventTypeEnum.FailureDelivery.To<int>();

        }

        /// <summary>
        /// In add mode the timestamp starts at the current time. Otherwise the stored string is
        /// parsed, and an empty or unparsable value falls back to the current time.
        /// </summary>
        private void FormatFieldsEvent() 
        {
            FormatReasonFailure();
            DateTimeEventDeliveryFailure.DateTimeOffset = IsFormAddMode() ? DateTimeOffset.Now : DateTimeOffset.TryParse(_eventProcessFailureDelivery.DateTimeReasonDelivery, out var dateTimeOffset) ? dateTimeOffset : DateTimeOffset.Now;

            LongitudeEditText.Text = _eventProcessFailureDelivery.LongGps;
            staticNameFile.Text = _eventProcessFailureDelivery.ImageFileName;
            LatitudeEditText.Text = _eventProcessFailureDelivery.LatGps;
            LongitudeEditText.Text = _eventProcessFailureDelivery.LongGps;

        }

        /// <summary>
        /// Maps every enum value's integer to its description and preselects DestinatarioAusente;
        /// FormatControls reapplies the stored reason afterwards outside add mode.
        /// </summary>
        private void FormatReasonFailure()
        {
            var statusReasons = Enum.GetValues(typeof(MotivoInsucessoDeEntregaEnum))
                .Cast<MotivoInsucessoDeEntregaEnum>()
                .ToDictionary(status => (object)status.To<int>(), status => status.GetDescription());

            ReasonChoose.FillValues(statusReasons, MotivoInsucessoDeEntregaEnum.DestinatarioAusente);

        }


        private void cancelButton_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// A cancelled dialog or an unreadable file changes nothing. On success the file name and
        /// bytes go into the failure entity and the name is shown next to the button.
        /// </summary>
        private void btnImagem_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image files (*.jpg;*.jpeg;*.png;*.bmp;*.gif)|*.jpg;*.jpeg;*.png;*.bmp;*.gif";
            openFileDialog.Title = "Selecione uma imagem";

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                var selectedFilePath = openFileDialog.FileName;
                var imageBytes = ConvertImageToBase64(selectedFilePath);
                if (imageBytes == null)
                    return;
                _eventProcessFailureDelivery.ImageFileName = openFileDialog.SafeFileName;
                _eventProcessFailureDelivery.ImageFile = imageBytes;
                staticNameFile.Text = openFileDialog.SafeFileName;
            }
        }

        /// <summary>
        /// Returns the file's raw bytes without encoding them; any read error is shown and null is
        /// returned, which the caller treats as no selection.
        /// </summary>
        private byte[] ConvertImageToBase64(string filePath)
        {
            try
            {
                byte[] imageBytes = System.IO.File.ReadAllBytes(filePath);
                return imageBytes;
            }
            catch (Exception exception)
            {

                ShowMessageError(exception, false);
                return null;
            }
        }

        /// <summary>
        /// Disposes the designer component container, which owns toolTip1, before the base form
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        private StaticText lblBatchId;
        /// <summary>
        /// Receives the CardName column from both pickers rather than a number.
        /// </summary>
        private EditTextButton txtNumLote;
        private EditText txtProcessBatchId;
        private Nampula.UI.Button cancelButton;
        private Nampula.UI.Button okButton;
        private EditText txtBatchId;
        private StaticText lblProcessBatchId;
        private EditText txtNumSeqEvent;
        private StaticText lblSequencial;
        private EditText txtCompanyId;
        private EditTextButton txtCompanyName;
        private StaticText lblCompany;
        private System.Windows.Forms.GroupBox EventFailureBox;
        private StaticText LatitudeTextStatic;
        private StaticText staticText4;
        private EditMemo DescriptionReasonTxt;
        private StaticText lblReason;
        private StaticText staticText3;
        private EditText NumFailureTxt;
        private StaticText staticText2;
        private StaticText staticText1;
        private System.Windows.Forms.ToolTip toolTip1;
        private StaticText TipJustify;
        private EditTextButton txtSerial;
        private LinkedButton lnkDocEntry;
        private EditText txtDocEntry;
        private StaticText lblInvoice;
        private StaticText lblDocEntry;
        private StaticText TipLongitudeLatitude;
        private ComboBox ReasonChoose;
        /// <summary>
        /// Holds the failure time with its offset; FillClass serializes this value into the entity.
        /// </summary>
        private DevExpress.XtraEditors.DateTimeOffsetEdit DateTimeEventDeliveryFailure;
        private StaticText StaticTextImage;
        private Nampula.UI.Button btnImagem;
        private StaticText staticNameFile;
        /// <summary>
        /// Masked to two integer and six decimal digits with en-US culture; longitude allows three
        /// integer digits.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit LatitudeEditText;
        private DevExpress.XtraEditors.TextEdit LongitudeEditText;

        /// <summary>
        /// Creates and lays out every control between paired BeginInit/EndInit and
        /// SuspendLayout/ResumeLayout calls, and wires the OK, cancel, image and document-link
        /// click handlers. The event batch, sequence and document entry boxes start disabled
        /// because code and pickers fill them.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            var serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            var serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            var serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            var serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            lblBatchId = new StaticText();
            txtProcessBatchId = new EditText();
            txtNumLote = new EditTextButton();
            okButton = new Nampula.UI.Button();
            cancelButton = new Nampula.UI.Button();
            lblProcessBatchId = new StaticText();
            txtBatchId = new EditText();
            lblSequencial = new StaticText();
            txtNumSeqEvent = new EditText();
            txtCompanyName = new EditTextButton();
            txtCompanyId = new EditText();
            lblCompany = new StaticText();
            EventFailureBox = new System.Windows.Forms.GroupBox();
            LongitudeEditText = new DevExpress.XtraEditors.TextEdit();
            LatitudeEditText = new DevExpress.XtraEditors.TextEdit();
            staticNameFile = new StaticText();
            StaticTextImage = new StaticText();
            btnImagem = new Nampula.UI.Button();
            DateTimeEventDeliveryFailure = new DevExpress.XtraEditors.DateTimeOffsetEdit();
            ReasonChoose = new ComboBox();
            TipLongitudeLatitude = new StaticText();
            TipJustify = new StaticText();
            LatitudeTextStatic = new StaticText();
            staticText4 = new StaticText();
            DescriptionReasonTxt = new EditMemo();
            lblReason = new StaticText();
            staticText3 = new StaticText();
            NumFailureTxt = new EditText();
            staticText2 = new StaticText();
            staticText1 = new StaticText();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            txtSerial = new EditTextButton();
            lnkDocEntry = new LinkedButton();
            txtDocEntry = new EditText();
            lblInvoice = new StaticText();
            lblDocEntry = new StaticText();
            ((ISupportInitialize)txtProcessBatchId.Properties).BeginInit();
            ((ISupportInitialize)txtNumLote.Properties).BeginInit();
            ((ISupportInitialize)txtBatchId.Properties).BeginInit();
            ((ISupportInitialize)txtNumSeqEvent.Properties).BeginInit();
            ((ISupportInitialize)txtCompanyName.Properties).BeginInit();
            ((ISupportInitialize)txtCompanyId.Properties).BeginInit();
            EventFailureBox.SuspendLayout();
            ((ISupportInitialize)LongitudeEditText.Properties).BeginInit();
            ((ISupportInitialize)LatitudeEditText.Properties).BeginInit();
            ((ISupportInitialize)DateTimeEventDeliveryFailure.Properties).BeginInit();
            ((ISupportInitialize)ReasonChoose.Properties).BeginInit();
            ((ISupportInitialize)DescriptionReasonTxt.Properties).BeginInit();
            ((ISupportInitialize)NumFailureTxt.Properties).BeginInit();
            ((ISupportInitialize)txtSerial.Properties).BeginInit();
            ((ISupportInitialize)txtDocEntry.Properties).BeginInit();
            SuspendLayout();
            // 
            // lblBatchId
            // 
            lblBatchId.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblBatchId.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblBatchId.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblBatchId.LinkedTo = txtProcessBatchId;
            lblBatchId.Location = new System.Drawing.Point(4, 50);
            lblBatchId.Name = "lblBatchId";
            lblBatchId.Size = new System.Drawing.Size(96, 17);
            lblBatchId.TabIndex = 1;
            lblBatchId.Text = "Número do Lote";
            // 
            // txtProcessBatchId
            // 
            txtProcessBatchId.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtProcessBatchId.DataSourceInformation = null;
            txtProcessBatchId.DataType = BoDataType.dt_LONG_NUMBER;
            txtProcessBatchId.Location = new System.Drawing.Point(100, 50);
            txtProcessBatchId.Name = "txtProcessBatchId";
            txtProcessBatchId.Properties.AllowMouseWheel = false;
            txtProcessBatchId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtProcessBatchId.Properties.Appearance.Options.UseFont = true;
            txtProcessBatchId.Properties.Appearance.Options.UseTextOptions = true;
            txtProcessBatchId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtProcessBatchId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtProcessBatchId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtProcessBatchId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtProcessBatchId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtProcessBatchId.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtProcessBatchId.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtProcessBatchId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtProcessBatchId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtProcessBatchId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtProcessBatchId.Properties.AutoHeight = false;
            txtProcessBatchId.Properties.DisplayFormat.FormatString = "f0";
            txtProcessBatchId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtProcessBatchId.Properties.EditFormat.FormatString = "f0";
            txtProcessBatchId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtProcessBatchId.Size = new System.Drawing.Size(121, 17);
            txtProcessBatchId.TabIndex = 4;
            // 
            // txtNumLote
            // 
            txtNumLote.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtNumLote.DataSourceInformation = null;
            txtNumLote.Location = new System.Drawing.Point(235, 50);
            txtNumLote.Name = "txtNumLote";
            txtNumLote.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtNumLote.Properties.Appearance.Options.UseFont = true;
            txtNumLote.Properties.Appearance.Options.UseTextOptions = true;
            txtNumLote.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtNumLote.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtNumLote.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtNumLote.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtNumLote.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            txtNumLote.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtNumLote.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtNumLote.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtNumLote.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtNumLote.Properties.AppearanceFocused.Options.UseTextOptions = true;
            txtNumLote.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtNumLote.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtNumLote.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtNumLote.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtNumLote.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            txtNumLote.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtNumLote.Properties.AutoHeight = false;
            txtNumLote.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            txtNumLote.Properties.DisplayFormat.FormatString = "f0";
            txtNumLote.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtNumLote.Properties.EditFormat.FormatString = "f0";
            txtNumLote.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtNumLote.Size = new System.Drawing.Size(270, 17);
            txtNumLote.TabIndex = 5;
            // 
            // okButton
            // 
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            okButton.Location = new System.Drawing.Point(7, 366);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(75, 19);
            okButton.TabIndex = 9;
            okButton.Text = "Ok";
            okButton.Click += btnOk_Click;
            // 
            // cancelButton
            // 
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            cancelButton.Location = new System.Drawing.Point(88, 366);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 19);
            cancelButton.TabIndex = 10;
            cancelButton.Text = "Cancelar";
            cancelButton.Click += cancelButton_Click;
            // 
            // lblProcessBatchId
            // 
            lblProcessBatchId.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblProcessBatchId.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblProcessBatchId.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblProcessBatchId.LinkedTo = txtBatchId;
            lblProcessBatchId.Location = new System.Drawing.Point(5, 27);
            lblProcessBatchId.Name = "lblProcessBatchId";
            lblProcessBatchId.Size = new System.Drawing.Size(95, 17);
            lblProcessBatchId.TabIndex = 1;
            lblProcessBatchId.Text = "Lote do Evento";
            // 
            // txtBatchId
            // 
            txtBatchId.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtBatchId.DataSourceInformation = null;
            txtBatchId.DataType = BoDataType.dt_LONG_NUMBER;
            txtBatchId.Enabled = false;
            txtBatchId.Location = new System.Drawing.Point(100, 27);
            txtBatchId.Name = "txtBatchId";
            txtBatchId.Properties.AllowMouseWheel = false;
            txtBatchId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtBatchId.Properties.Appearance.Options.UseFont = true;
            txtBatchId.Properties.Appearance.Options.UseTextOptions = true;
            txtBatchId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtBatchId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtBatchId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtBatchId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtBatchId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtBatchId.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtBatchId.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtBatchId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtBatchId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtBatchId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtBatchId.Properties.AutoHeight = false;
            txtBatchId.Properties.DisplayFormat.FormatString = "f0";
            txtBatchId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtBatchId.Properties.EditFormat.FormatString = "f0";
            txtBatchId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtBatchId.Size = new System.Drawing.Size(121, 17);
            txtBatchId.TabIndex = 0;
            // 
            // lblSequencial
            // 
            lblSequencial.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblSequencial.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblSequencial.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblSequencial.LinkedTo = txtNumSeqEvent;
            lblSequencial.Location = new System.Drawing.Point(235, 26);
            lblSequencial.Name = "lblSequencial";
            lblSequencial.Size = new System.Drawing.Size(116, 17);
            lblSequencial.TabIndex = 10;
            lblSequencial.Text = "N° Sequencial";
            // 
            // txtNumSeqEvent
            // 
            txtNumSeqEvent.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtNumSeqEvent.DataSourceInformation = null;
            txtNumSeqEvent.Enabled = false;
            txtNumSeqEvent.Location = new System.Drawing.Point(351, 26);
            txtNumSeqEvent.Name = "txtNumSeqEvent";
            txtNumSeqEvent.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtNumSeqEvent.Properties.Appearance.Options.UseFont = true;
            txtNumSeqEvent.Properties.Appearance.Options.UseTextOptions = true;
            txtNumSeqEvent.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtNumSeqEvent.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtNumSeqEvent.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtNumSeqEvent.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtNumSeqEvent.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtNumSeqEvent.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtNumSeqEvent.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtNumSeqEvent.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtNumSeqEvent.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtNumSeqEvent.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtNumSeqEvent.Properties.AutoHeight = false;
            txtNumSeqEvent.Properties.DisplayFormat.FormatString = "f0";
            txtNumSeqEvent.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtNumSeqEvent.Properties.EditFormat.FormatString = "f0";
            txtNumSeqEvent.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtNumSeqEvent.Size = new System.Drawing.Size(154, 17);
            txtNumSeqEvent.TabIndex = 1;
            // 
            // txtCompanyName
            // 
            txtCompanyName.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtCompanyName.DataSourceInformation = null;
            txtCompanyName.Location = new System.Drawing.Point(235, 4);
            txtCompanyName.Name = "txtCompanyName";
            txtCompanyName.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtCompanyName.Properties.Appearance.Options.UseFont = true;
            txtCompanyName.Properties.Appearance.Options.UseTextOptions = true;
            txtCompanyName.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyName.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtCompanyName.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtCompanyName.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtCompanyName.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            txtCompanyName.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyName.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtCompanyName.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtCompanyName.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtCompanyName.Properties.AppearanceFocused.Options.UseTextOptions = true;
            txtCompanyName.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyName.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtCompanyName.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtCompanyName.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtCompanyName.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            txtCompanyName.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyName.Properties.AutoHeight = false;
            txtCompanyName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            txtCompanyName.Properties.DisplayFormat.FormatString = "f0";
            txtCompanyName.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyName.Properties.EditFormat.FormatString = "f0";
            txtCompanyName.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyName.Size = new System.Drawing.Size(270, 17);
            txtCompanyName.TabIndex = 3;
            // 
            // txtCompanyId
            // 
            txtCompanyId.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtCompanyId.DataSourceInformation = null;
            txtCompanyId.DataType = BoDataType.dt_LONG_NUMBER;
            txtCompanyId.Location = new System.Drawing.Point(100, 4);
            txtCompanyId.Name = "txtCompanyId";
            txtCompanyId.Properties.AllowMouseWheel = false;
            txtCompanyId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtCompanyId.Properties.Appearance.Options.UseFont = true;
            txtCompanyId.Properties.Appearance.Options.UseTextOptions = true;
            txtCompanyId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtCompanyId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtCompanyId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtCompanyId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtCompanyId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtCompanyId.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtCompanyId.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtCompanyId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtCompanyId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtCompanyId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtCompanyId.Properties.AutoHeight = false;
            txtCompanyId.Properties.DisplayFormat.FormatString = "f0";
            txtCompanyId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyId.Properties.EditFormat.FormatString = "f0";
            txtCompanyId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyId.Size = new System.Drawing.Size(121, 17);
            txtCompanyId.TabIndex = 2;
            // 
            // lblCompany
            // 
            lblCompany.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblCompany.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblCompany.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblCompany.LinkedTo = txtCompanyId;
            lblCompany.Location = new System.Drawing.Point(4, 4);
            lblCompany.Name = "lblCompany";
            lblCompany.Size = new System.Drawing.Size(96, 17);
            lblCompany.TabIndex = 0;
            lblCompany.Text = "Empresa";
            // 
            // EventFailureBox
            // 
            EventFailureBox.Controls.Add(LongitudeEditText);
            EventFailureBox.Controls.Add(LatitudeEditText);
            EventFailureBox.Controls.Add(staticNameFile);
            EventFailureBox.Controls.Add(StaticTextImage);
            EventFailureBox.Controls.Add(btnImagem);
            EventFailureBox.Controls.Add(DateTimeEventDeliveryFailure);
            EventFailureBox.Controls.Add(ReasonChoose);
            EventFailureBox.Controls.Add(TipLongitudeLatitude);
            EventFailureBox.Controls.Add(TipJustify);
            EventFailureBox.Controls.Add(LatitudeTextStatic);
            EventFailureBox.Controls.Add(staticText4);
            EventFailureBox.Controls.Add(DescriptionReasonTxt);
            EventFailureBox.Controls.Add(lblReason);
            EventFailureBox.Controls.Add(staticText3);
            EventFailureBox.Controls.Add(NumFailureTxt);
            EventFailureBox.Controls.Add(staticText2);
            EventFailureBox.Controls.Add(staticText1);
            EventFailureBox.Location = new System.Drawing.Point(7, 108);
            EventFailureBox.MinimumSize = new System.Drawing.Size(497, 236);
            EventFailureBox.Name = "EventFailureBox";
            EventFailureBox.Size = new System.Drawing.Size(497, 253);
            EventFailureBox.TabIndex = 74;
            EventFailureBox.TabStop = false;
            EventFailureBox.Text = "Dados de preenchimento do evento";
            // 
            // LongitudeEditText
            // 
            LongitudeEditText.Location = new System.Drawing.Point(323, 50);
            LongitudeEditText.Name = "LongitudeEditText";
            LongitudeEditText.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.NumericMaskManager));
            LongitudeEditText.Properties.MaskSettings.Set("MaskManagerSignature", "allowNull=False");
            LongitudeEditText.Properties.MaskSettings.Set("mask", "###.######");
            LongitudeEditText.Properties.MaskSettings.Set("culture", "en-US");
            LongitudeEditText.Properties.MaskSettings.Set("valueType", typeof(decimal));
            LongitudeEditText.Properties.MaskSettings.Set("autoHideDecimalSeparator", null);
            LongitudeEditText.Properties.MaskSettings.Set("hideInsignificantZeros", true);
            LongitudeEditText.Properties.MaskSettings.Set("valueAfterDelete", null);
            LongitudeEditText.Properties.UseMaskAsDisplayFormat = true;
            LongitudeEditText.Size = new System.Drawing.Size(159, 20);
            LongitudeEditText.TabIndex = 10066;
            // 
            // LatitudeEditText
            // 
            LatitudeEditText.Location = new System.Drawing.Point(124, 53);
            LatitudeEditText.Name = "LatitudeEditText";
            LatitudeEditText.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.NumericMaskManager));
            LatitudeEditText.Properties.MaskSettings.Set("MaskManagerSignature", "allowNull=False");
            LatitudeEditText.Properties.MaskSettings.Set("mask", "##.######");
            LatitudeEditText.Properties.MaskSettings.Set("hideInsignificantZeros", true);
            LatitudeEditText.Properties.MaskSettings.Set("autoHideDecimalSeparator", false);
            LatitudeEditText.Properties.MaskSettings.Set("valueType", typeof(decimal));
            LatitudeEditText.Properties.MaskSettings.Set("valueAfterDelete", null);
            LatitudeEditText.Properties.MaskSettings.Set("culture", "en-US");
            LatitudeEditText.Properties.UseMaskAsDisplayFormat = true;
            LatitudeEditText.Size = new System.Drawing.Size(107, 20);
            LatitudeEditText.TabIndex = 10065;
            // 
            // staticNameFile
            // 
            staticNameFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            staticNameFile.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            staticNameFile.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            staticNameFile.LinkedTo = null;
            staticNameFile.Location = new System.Drawing.Point(270, 219);
            staticNameFile.Name = "staticNameFile";
            staticNameFile.Size = new System.Drawing.Size(212, 19);
            staticNameFile.TabIndex = 10062;
            // 
            // StaticTextImage
            // 
            StaticTextImage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            StaticTextImage.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            StaticTextImage.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            StaticTextImage.LinkedTo = btnImagem;
            StaticTextImage.Location = new System.Drawing.Point(5, 219);
            StaticTextImage.Name = "StaticTextImage";
            StaticTextImage.Size = new System.Drawing.Size(152, 19);
            StaticTextImage.TabIndex = 10061;
            StaticTextImage.Text = "Imagem da falha de entrega";
            // 
            // btnImagem
            // 
            btnImagem.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnImagem.Location = new System.Drawing.Point(157, 219);
            btnImagem.Name = "btnImagem";
            btnImagem.Size = new System.Drawing.Size(107, 19);
            btnImagem.TabIndex = 10060;
            btnImagem.Text = "Selecionar imagem ";
            btnImagem.Click += btnImagem_Click;
            // 
            // DateTimeEventDeliveryFailure
            // 
            DateTimeEventDeliveryFailure.EditValue = null;
            DateTimeEventDeliveryFailure.Location = new System.Drawing.Point(124, 80);
            DateTimeEventDeliveryFailure.Name = "DateTimeEventDeliveryFailure";
            DateTimeEventDeliveryFailure.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, false, false, false, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            DateTimeEventDeliveryFailure.Properties.MaskSettings.Set("mask", "dddd, dd \"de\" MMMM \"de\"  yyyy HH:mm:ss zzz");
            DateTimeEventDeliveryFailure.Properties.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
            DateTimeEventDeliveryFailure.Size = new System.Drawing.Size(358, 20);
            DateTimeEventDeliveryFailure.TabIndex = 10059;
            // 
            // ReasonChoose
            // 
            ReasonChoose.DataSourceInformation = null;
            ReasonChoose.Location = new System.Drawing.Point(124, 106);
            ReasonChoose.Name = "ReasonChoose";
            ReasonChoose.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            ReasonChoose.Properties.Appearance.Options.UseFont = true;
            ReasonChoose.Properties.AutoHeight = false;
            ReasonChoose.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            ReasonChoose.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            ReasonChoose.ShowTextCombo = eShowTextCombo.Description;
            ReasonChoose.Size = new System.Drawing.Size(358, 20);
            ReasonChoose.TabIndex = 10058;
            ReasonChoose.ValueAlign = eValueAlign.Left;
            // 
            // TipLongitudeLatitude
            // 
            TipLongitudeLatitude.Font = new System.Drawing.Font("Tahoma", 8.25F);
            TipLongitudeLatitude.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            TipLongitudeLatitude.Image = Resources.help;
            TipLongitudeLatitude.LinkedTo = null;
            TipLongitudeLatitude.Location = new System.Drawing.Point(56, 48);
            TipLongitudeLatitude.Name = "TipLongitudeLatitude";
            TipLongitudeLatitude.Size = new System.Drawing.Size(19, 22);
            TipLongitudeLatitude.TabIndex = 10057;
            TipLongitudeLatitude.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            toolTip1.SetToolTip(TipLongitudeLatitude, "Latitude e longitude são dados opcionais de preenchimento\r\n\r\n");
            // 
            // TipJustify
            // 
            TipJustify.Font = new System.Drawing.Font("Tahoma", 8.25F);
            TipJustify.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            TipJustify.Image = Resources.help;
            TipJustify.LinkedTo = null;
            TipJustify.Location = new System.Drawing.Point(72, 129);
            TipJustify.Name = "TipJustify";
            TipJustify.Size = new System.Drawing.Size(29, 22);
            TipJustify.TabIndex = 10054;
            TipJustify.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            toolTip1.SetToolTip(TipJustify, "É obrigatório o preenchimento da justificativa se o motivo for \"Outros\"");
            // 
            // LatitudeTextStatic
            // 
            LatitudeTextStatic.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            LatitudeTextStatic.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            LatitudeTextStatic.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            LatitudeTextStatic.LinkedTo = null;
            LatitudeTextStatic.Location = new System.Drawing.Point(252, 53);
            LatitudeTextStatic.Name = "LatitudeTextStatic";
            LatitudeTextStatic.Size = new System.Drawing.Size(92, 17);
            LatitudeTextStatic.TabIndex = 84;
            LatitudeTextStatic.Text = "Longitude";
            toolTip1.SetToolTip(LatitudeTextStatic, "LongitudeEditText");
            // 
            // staticText4
            // 
            staticText4.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            staticText4.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            staticText4.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            staticText4.LinkedTo = LatitudeEditText;
            staticText4.Location = new System.Drawing.Point(9, 53);
            staticText4.Name = "staticText4";
            staticText4.Size = new System.Drawing.Size(115, 20);
            staticText4.TabIndex = 82;
            staticText4.Text = "Latitude";
            // 
            // DescriptionReasonTxt
            // 
            DescriptionReasonTxt.DataSourceInformation = null;
            DescriptionReasonTxt.Location = new System.Drawing.Point(124, 132);
            DescriptionReasonTxt.Name = "DescriptionReasonTxt";
            DescriptionReasonTxt.Size = new System.Drawing.Size(358, 75);
            DescriptionReasonTxt.TabIndex = 81;
            // 
            // lblReason
            // 
            lblReason.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblReason.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblReason.LinkedTo = DescriptionReasonTxt;
            lblReason.Location = new System.Drawing.Point(9, 132);
            lblReason.Name = "lblReason";
            lblReason.Size = new System.Drawing.Size(115, 75);
            lblReason.TabIndex = 80;
            lblReason.Text = "Justificativa";
            // 
            // staticText3
            // 
            staticText3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            staticText3.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            staticText3.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            staticText3.LinkedTo = ReasonChoose;
            staticText3.Location = new System.Drawing.Point(12, 106);
            staticText3.Name = "staticText3";
            staticText3.Size = new System.Drawing.Size(112, 20);
            staticText3.TabIndex = 78;
            staticText3.Text = "Motivo";
            // 
            // NumFailureTxt
            // 
            NumFailureTxt.DataSourceInformation = null;
            NumFailureTxt.Location = new System.Drawing.Point(124, 28);
            NumFailureTxt.Name = "NumFailureTxt";
            NumFailureTxt.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            NumFailureTxt.Properties.Appearance.Options.UseFont = true;
            NumFailureTxt.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            NumFailureTxt.Properties.AppearanceDisabled.Options.UseBackColor = true;
            NumFailureTxt.Properties.AppearanceDisabled.Options.UseForeColor = true;
            NumFailureTxt.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            NumFailureTxt.Properties.AppearanceFocused.Options.UseBackColor = true;
            NumFailureTxt.Properties.AppearanceFocused.Options.UseForeColor = true;
            NumFailureTxt.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            NumFailureTxt.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            NumFailureTxt.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            NumFailureTxt.Properties.AutoHeight = false;
            NumFailureTxt.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.NumericMaskManager));
            NumFailureTxt.Properties.MaskSettings.Set("MaskManagerSignature", "allowNull=False");
            NumFailureTxt.Properties.MaskSettings.Set("mask", "d");
            NumFailureTxt.Properties.UseMaskAsDisplayFormat = true;
            NumFailureTxt.Size = new System.Drawing.Size(107, 17);
            NumFailureTxt.TabIndex = 77;
            // 
            // staticText2
            // 
            staticText2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            staticText2.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            staticText2.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            staticText2.LinkedTo = NumFailureTxt;
            staticText2.Location = new System.Drawing.Point(9, 28);
            staticText2.Name = "staticText2";
            staticText2.Size = new System.Drawing.Size(115, 17);
            staticText2.TabIndex = 76;
            staticText2.Text = "Número de tentativas";
            // 
            // staticText1
            // 
            staticText1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            staticText1.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            staticText1.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            staticText1.LinkedTo = DateTimeEventDeliveryFailure;
            staticText1.Location = new System.Drawing.Point(9, 80);
            staticText1.Name = "staticText1";
            staticText1.Size = new System.Drawing.Size(115, 20);
            staticText1.TabIndex = 75;
            staticText1.Text = "Data e Hora";
            // 
            // txtSerial
            // 
            txtSerial.DataSourceInformation = null;
            txtSerial.Location = new System.Drawing.Point(386, 73);
            txtSerial.Name = "txtSerial";
            txtSerial.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtSerial.Properties.Appearance.Options.UseFont = true;
            txtSerial.Properties.Appearance.Options.UseTextOptions = true;
            txtSerial.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtSerial.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtSerial.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtSerial.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtSerial.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            txtSerial.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtSerial.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtSerial.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtSerial.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtSerial.Properties.AppearanceFocused.Options.UseTextOptions = true;
            txtSerial.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtSerial.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtSerial.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtSerial.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtSerial.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            txtSerial.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtSerial.Properties.AutoHeight = false;
            txtSerial.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            txtSerial.Properties.DisplayFormat.FormatString = "f0";
            txtSerial.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtSerial.Properties.EditFormat.FormatString = "f0";
            txtSerial.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtSerial.Size = new System.Drawing.Size(118, 17);
            txtSerial.TabIndex = 10058;
            // 
            // lnkDocEntry
            // 
            lnkDocEntry.LinkedTo = null;
            lnkDocEntry.Location = new System.Drawing.Point(82, 72);
            lnkDocEntry.Name = "lnkDocEntry";
            lnkDocEntry.Size = new System.Drawing.Size(16, 14);
            lnkDocEntry.TabIndex = 10057;
            lnkDocEntry.Text = "linkedButton1";
            lnkDocEntry.Click += lnkDocEntry_Click;
            // 
            // txtDocEntry
            // 
            txtDocEntry.DataSourceInformation = null;
            txtDocEntry.Enabled = false;
            txtDocEntry.Location = new System.Drawing.Point(100, 73);
            txtDocEntry.Name = "txtDocEntry";
            txtDocEntry.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            txtDocEntry.Properties.Appearance.Options.UseFont = true;
            txtDocEntry.Properties.Appearance.Options.UseTextOptions = true;
            txtDocEntry.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            txtDocEntry.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtDocEntry.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtDocEntry.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtDocEntry.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            txtDocEntry.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtDocEntry.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtDocEntry.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            txtDocEntry.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtDocEntry.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtDocEntry.Properties.AutoHeight = false;
            txtDocEntry.Properties.DisplayFormat.FormatString = "f0";
            txtDocEntry.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtDocEntry.Properties.EditFormat.FormatString = "f0";
            txtDocEntry.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtDocEntry.Size = new System.Drawing.Size(120, 17);
            txtDocEntry.TabIndex = 10056;
            // 
            // lblInvoice
            // 
            lblInvoice.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblInvoice.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblInvoice.LinkedTo = txtSerial;
            lblInvoice.Location = new System.Drawing.Point(232, 73);
            lblInvoice.Name = "lblInvoice";
            lblInvoice.Size = new System.Drawing.Size(154, 17);
            lblInvoice.TabIndex = 10054;
            lblInvoice.Text = "Número da Nota";
            // 
            // lblDocEntry
            // 
            lblDocEntry.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblDocEntry.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            lblDocEntry.LinkedTo = txtDocEntry;
            lblDocEntry.Location = new System.Drawing.Point(4, 73);
            lblDocEntry.Name = "lblDocEntry";
            lblDocEntry.Size = new System.Drawing.Size(96, 17);
            lblDocEntry.TabIndex = 10055;
            lblDocEntry.Text = "Documento";
            // 
            // EventFailureDeliveryForm
            // 
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(511, 395);
            Controls.Add(txtSerial);
            Controls.Add(lnkDocEntry);
            Controls.Add(txtDocEntry);
            Controls.Add(lblInvoice);
            Controls.Add(lblDocEntry);
            Controls.Add(EventFailureBox);
            Controls.Add(txtNumSeqEvent);
            Controls.Add(lblSequencial);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(txtBatchId);
            Controls.Add(txtProcessBatchId);
            Controls.Add(txtCompanyId);
            Controls.Add(txtNumLote);
            Controls.Add(txtCompanyName);
            Controls.Add(lblProcessBatchId);
            Controls.Add(lblBatchId);
            Controls.Add(lblCompany);
            IconOptions.ShowIcon = false;
            MaximizeBox = false;
            MaximumSize = new System.Drawing.Size(513, 428);
            MinimizeBox = false;
            Name = "EventFailureDeliveryForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Insucesso de entrega";
            ((ISupportInitialize)txtProcessBatchId.Properties).EndInit();
            ((ISupportInitialize)txtNumLote.Properties).EndInit();
            ((ISupportInitialize)txtBatchId.Properties).EndInit();
            ((ISupportInitialize)txtNumSeqEvent.Properties).EndInit();
            ((ISupportInitialize)txtCompanyName.Properties).EndInit();
            ((ISupportInitialize)txtCompanyId.Properties).EndInit();
            EventFailureBox.ResumeLayout(false);
            ((ISupportInitialize)LongitudeEditText.Properties).EndInit();
            ((ISupportInitialize)LatitudeEditText.Properties).EndInit();
            ((ISupportInitialize)DateTimeEventDeliveryFailure.Properties).EndInit();
            ((ISupportInitialize)ReasonChoose.Properties).EndInit();
            ((ISupportInitialize)DescriptionReasonTxt.Properties).EndInit();
            ((ISupportInitialize)NumFailureTxt.Properties).EndInit();
            ((ISupportInitialize)txtSerial.Properties).EndInit();
            ((ISupportInitialize)txtDocEntry.Properties).EndInit();
            ResumeLayout(false);
        }
    }

}
