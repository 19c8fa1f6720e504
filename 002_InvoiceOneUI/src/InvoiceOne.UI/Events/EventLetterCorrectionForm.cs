/*
 * Presents a form for recording a correction-letter event against an authorized invoice and
 * sending it through EventProcessService. It keeps two objects in step with the form's controls:
 * the event process and its letter. Two dictionaries map field names to controls, and FillControls
 * and FillClass copy values between the controls and those objects. Choose-from-list helpers let
 * the user pick a company, and then a document by batch or by serial. Each pick fills the linked
 * fields and works out the next event sequence number and event batch id. The OK button adds or
 * updates the event, reloads both objects from storage and switches the form to find mode.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.UI;
using TaxOne.Tipos;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace InvoiceOne.UI.Events
{
    public class EventLetterCorrectionForm : Nampula.UI.Form
    {
        /// <summary>
        /// Service that persists a new event with its letter, or records history after an update;
        /// one instance serves the whole form.
        /// </summary>
        private readonly EventProcessService _eventService = new EventProcessService();

        private readonly EventProcessNfe _eventProcess;

        private readonly EventProcessLetterCorrectionNfe _eventProcessLetter;

        private IContainer components;

        /// <summary>
        /// Field name to control map for the event process; SetBinds fills it and
        /// FillControls/FillClass use it to copy values both ways.
        /// </summary>
        private readonly Dictionary<string, Control> _binds = new Dictionary<string, Control>();
        /// <summary>
        /// Same kind of map for the letter object; txtBatchId also appears here, so both objects
        /// get the same batch id on FillClass.
        /// </summary>
        private readonly Dictionary<string, Control> _bindsLetter = new Dictionary<string, Control>();

        /// <summary>
        /// Each entry adds one subquery per company and document type when the document choosers
        /// build their queries.
        /// </summary>
        public ProcessStatusEnum[] StatusEnum = new ProcessStatusEnum[]
        {
                ProcessStatusEnum.Authorized,
                ProcessStatusEnum.Authorized
        };

        /// <summary>
        /// FormMode is assigned before InitializeForm because FormatControls reads it to decide
        /// which fields stay editable.
        /// </summary>
        public EventLetterCorrectionForm(EventProcessNfe pEventProcess, EventProcessLetterCorrectionNfe pLetterCorrection, BoFormMode pFormMode)
        {
            InitializeComponent();
            _eventProcess = pEventProcess;
            _eventProcessLetter = pLetterCorrection;


            FormMode = pFormMode;
            this.UpdateFormMode(okButton, pFormMode);
            SetTextButton(okButton, FormMode);
            InitializeForm();
        }

        /// <summary>
        /// The order matters: the bind maps must exist before FillControls walks them, and the
        /// choosers are set up before values are shown.
        /// </summary>
        private void InitializeForm()
        {

            SetBinds();

            FormatControls();

            FillControls();
        }

        private void FillControls()
        {
            _binds.FillControls(_eventProcess);
            _bindsLetter.FillControls(_eventProcessLetter);
        }


        private void FormatControls()
        {
            // Outside add mode the source document is fixed, so the batch, card name and serial
            // pickers are disabled.
            if (FormMode != BoFormMode.fm_ADD_MODE)
            {
                txtProcessBatchId.Enabled = false;
                txtCardName.Enabled = false;
                txtSerial.Enabled = false;
            }

            FormatChooseCompany();
            FormatChooseBatch();
            FormatChooseSerial();

        }

        /// <summary>
        /// Builds the serial chooser's query: an outer query aliased T_AL over one Process/Document
        /// subquery per company, document type and status entry. For example, 2 companies, 3
        /// document types and 2 status entries give 12 subqueries.
        /// </summary>
        private void FormatChooseSerial()
        {
            var lQuery = new TableQuery();
            var DocObjTypeList = DBInvOne.GetAll<DocObjType>();

            var lCompanyList = DBInvOne.GetAll<SettingCompany>();

            lQuery.Alias = "T_AL";

            // Both aliases are T_AL because the outer query reads every column from the combined
            // subqueries, not from separate tables.
            lQuery.Fields.AddRange(GetCollumns(lQuery.Alias, lQuery.Alias));

            foreach (SettingCompany lCompany in lCompanyList)
                foreach (DocObjType lSeries in DocObjTypeList)
                    foreach (var lStatus in StatusEnum)
                        lQuery.InternalQuery.Add(GetDocQuery(lCompany, lSeries, lStatus));


            // The chosen record's Serial goes to the hidden txtSerialId and is shown in txtSerial.
            var chooseFromListHelper = new ChooseFromListHelper(txtSerialId, txtSerial, lQuery, Document.FieldsName.Serial, EventProcessNfe.FieldsName.Serial, "Notas Fiscais Autorizadas");
            chooseFromListHelper.AfterTryGetRecord += ChooseSerial_AfterTryGetReacord;
            chooseFromListHelper.BeforeTryGetRecord += ChooseSerial_BeforeTryGetReacord;

        }

        /// <summary>
        /// Runs before the lookup opens and narrows it to the chosen company; any failure shows the
        /// message and cancels the lookup.
        /// </summary>
        private void ChooseSerial_BeforeTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                FiltrarPorEntidade(sender);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Replaces the helper's subqueries with those for the company in txtCompanyId only. An
        /// empty or zero id throws, which the calling handler turns into a cancelled lookup.
        /// </summary>
        private void FiltrarPorEntidade(object sender)
        {
            Process lProcess = DBInvOne.CreateObject<Process>();
            var lCompanyList = DBInvOne.GetAll<SettingCompany>();
            var DocObjTypeList = DBInvOne.GetAll<DocObjType>();
            var lCard = sender as ChooseFromListHelper;
            int lCompanyId = ((object)txtCompanyId.EditValue).To<int>();

            if (lCompanyId == 0)
                throw new Exception("Selecione uma empresa");

            // An id with no matching company leaves lCompany null, and GetDocQuery then throws on
            // it inside the caller's catch.
            var lCompany = lCompanyList.
                Where(c => c.CompanyId == lCompanyId).
                Select(c => c).
                FirstOrDefault();


            lCard.Query.InternalQuery = new List<TableQuery>();
            foreach (DocObjType lSeries in DocObjTypeList)
                foreach (var lStatus in StatusEnum)
                    lCard.Query.InternalQuery.Add(GetDocQuery(lCompany, lSeries, lStatus));
        }

        /// <summary>
        /// Copies the chosen record into the form, including company and card name, then computes
        /// the event's sequence and batch.
        /// </summary>
        private void ChooseSerial_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                long lBatchId = e.Record[EventProcessNfe.FieldsName.BatchId].To<long>();

                txtDocEntry.EditValue = e.Record[Process.FieldsName.DocEntry].To<int>();
                txtSerial.EditValue = e.Record[Document.FieldsName.Serial].To<int>();

                txtProcessBatchId.EditValue = lBatchId;
                this.txtCardName.EditValue = e.Record[Document.FieldsName.CardName].To<string>();

                var lCompanyId = e.Record[Process.FieldsName.CompanyId].To<int>();
                txtCompanyId.EditValue = lCompanyId;
                //Verificar status do evento correspondente e selecionar o próximo.
                SetProcessBatch(lBatchId);

            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }

        }

        /// <summary>
        /// Same query as the serial chooser, but the pick is keyed by the Process BatchId and shows
        /// the card name.
        /// </summary>
        private void FormatChooseBatch()
        {
            var lQuery = new TableQuery();
            var DocObjTypeList = DBInvOne.GetAll<DocObjType>();

            var lCompanyList = DBInvOne.GetAll<SettingCompany>();

            lQuery.Alias = "T_AL";

            lQuery.Fields.AddRange(GetCollumns(lQuery.Alias, lQuery.Alias));

            foreach (SettingCompany lCompany in lCompanyList)
                foreach (DocObjType lSeries in DocObjTypeList)
                    foreach (var lStatus in StatusEnum)
                        lQuery.InternalQuery.Add(GetDocQuery(lCompany, lSeries, lStatus));


            var chooseFromListHelper = new ChooseFromListHelper(txtProcessBatchId, txtCardName, lQuery, EventProcessNfe.FieldsName.BatchId, Document.FieldsName.CardName, "Notas Fiscais Autorizadas");
            chooseFromListHelper.BeforeTryGetRecord += chooseBeforeGetRecord;
            chooseFromListHelper.AfterTryGetRecord += ChooseBatch_AfterTryGetReacord;
        }

        private void chooseBeforeGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                FiltrarPorEntidade(sender);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Returns one subquery: Process (T0) inner-joined to that company's document table (T1) on
        /// DocEntry and on ObjType equal to DocType. It is filtered by company, and by status
        /// unless the status is None.
        /// </summary>
        private TableQuery GetDocQuery(SettingCompany pCompany, DocObjType pObjTpe, ProcessStatusEnum pStatus, int companyId = 0)
        {
            // The Document is built from the company's database and the document type, so each
            // company and type pair reads its own table.
            var lDocument = new Document(pCompany.CompanyDb, pObjTpe.IdEnum);
            var lProcess = DBInvOne.CreateObject<Process>();


            var lQuery = new TableQuery(lProcess, false, "T0")
            {
                Fields = GetCollumns("T0", "T1")
            };


            var lJoins = lQuery.Joins;

            var lInternalQuery = new TableQuery(lDocument, false, "T1");
            var whereCollection = new WhereCollection();

            whereCollection.Add(new QueryParam(lDocument.Collumns[Document.FieldsName.DocEntry])
            {
                Value1Column = new QueryParam(lProcess.Collumns[Process.FieldsName.DocEntry])
            });

            whereCollection.Add(new QueryParam(lDocument.Collumns[Document.FieldsName.ObjType])
            {
                Value1Column = new QueryParam(lProcess.Collumns[Process.FieldsName.DocType])
            });

            lJoins.Add(new Join(lInternalQuery, whereCollection));

            lQuery.Joins.Last().RelationShip = eJoinRelationShip.INNER_JOIN;

            if (pStatus != ProcessStatusEnum.None)
            {
                lQuery.Where.Add(new QueryParam(lProcess.Collumns[Process.FieldsName.StatusId], pStatus.To<int>()));
            }

            lQuery.Where.Add(new QueryParam(lProcess.Collumns[Process.FieldsName.CompanyId], pCompany.CompanyId));

            return lQuery;
        }

        /// <summary>
        /// Picks the six Process columns under one alias and the five Document columns under the
        /// other; DocEntry comes from the document side.
        /// </summary>
        private TableAdapterFieldCollection GetCollumns(string pAliasProces, string pAliasDocument)
        {
            var lProcessQuery = new TableQuery(new Process(), true, pAliasProces);
            var lDocumentQuery = new TableQuery(new Document(), true, pAliasDocument);

            var lFildList = new TableAdapterFieldCollection
            {
                lProcessQuery.Fields[Process.FieldsName.BatchId],
                lProcessQuery.Fields[Process.FieldsName.StatusId],
                lProcessQuery.Fields[Process.FieldsName.CompanyId],
                lProcessQuery.Fields[Process.FieldsName.DocType],

                lProcessQuery.Fields[Process.FieldsName.KeyNfe],
                lProcessQuery.Fields[Process.FieldsName.CreateDate],

                lDocumentQuery.Fields[Process.FieldsName.DocEntry],
                lDocumentQuery.Fields[Document.FieldsName.Serial],
                lDocumentQuery.Fields[Document.FieldsName.DocDate],
                lDocumentQuery.Fields[Document.FieldsName.CardCode],
                lDocumentQuery.Fields[Document.FieldsName.CardName],
            };

            return lFildList;
        }



        /// <summary>
        /// Unlike the serial pick, this sets only the document entry and serial before computing
        /// the sequence and batch.
        /// </summary>
        private void ChooseBatch_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                long lBatchId = e.Record[EventProcessNfe.FieldsName.BatchId].To<long>();

                txtDocEntry.EditValue = e.Record[Process.FieldsName.DocEntry].To<int>();
                txtSerial.EditValue = e.Record[Document.FieldsName.Serial].To<int>();


                //Verificar status do evento correspondente e selecionar o próximo.
                SetProcessBatch(lBatchId);

            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }

        }

        private void ChooseCompany_AfterTryGetReacord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                var lCompanyId = e.Record[Process.FieldsName.CompanyId].To<int>();
                txtCompanyId.EditValue = lCompanyId;


            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Runs only when the batch field is blank or the event record is new; an event already
        /// saved keeps its sequence number and batch id.
        /// </summary>
        private void SetProcessBatch(long pProcessBatchId)
        {
            if (!(string.IsNullOrEmpty(this.txtProcessBatchId.Text) || this._eventProcess.StateRecord == eState.New))
                return;



            // Asks the event process for the next sequence number for this document batch under
            // event code 110110.
            int lNumSeq = _eventProcess.GetNextNumSeq(pProcessBatchId, 110110);

            // Sequence numbers up to 20 are accepted; a 21st letter for the same document throws,
            // and the caller's catch shows the message.
            if (lNumSeq > 20)
                throw new Exception("Já foram lançadas 20 cartas de correção para a nota.");

            txtNumSeqEvent.EditValue = lNumSeq;

            // The event batch id is derived from the sequence just set and the document batch.
            txtBatchId.EditValue = _eventProcess.GetBatchId(txtNumSeqEvent.EditValue.To<int>(), pProcessBatchId);

        }

        /// <summary>
        /// Company chooser over every SettingCompany row; its pick sets txtCompanyId, which the
        /// document choosers later filter on.
        /// </summary>
        private void FormatChooseCompany()
        {
            var lCompany = DBInvOne.CreateObject<SettingCompany>();

            var lQuery = new TableQuery(lCompany, false);

            var chooseFromListHelper = new ChooseFromListHelper(txtCompanyId, txtCompanyName, lQuery, SettingCompany.FieldsName.CompanyId, SettingCompany.FieldsName.CompanyName, "Empresas");
            chooseFromListHelper.AfterTryGetRecord += ChooseCompany_AfterTryGetReacord;

        }

        private void SetBinds()
        {
            _binds.Add(EventProcessNfe.FieldsName.CompanyId, txtCompanyId);
            _binds.Add(EventProcessNfe.FieldsName.BatchId, txtBatchId);

            _binds.Add(EventProcessNfe.FieldsName.NumSeqEvent, txtNumSeqEvent);
            _binds.Add(EventProcessNfe.FieldsName.ProcessBatchId, txtProcessBatchId);

            _bindsLetter.Add(EventProcessNfe.FieldsName.BatchId, txtBatchId);
            _bindsLetter.Add(EventProcessLetterCorrectionNfe.FieldsName.Reason, txtReason);


            // Any edit to a bound control outside add mode switches the OK button to update mode.
            _bindsLetter.OnChangeValue((o, e) => { SetUpdateIfNotAddMode(); });
            _binds.OnChangeValue((o, e) => { SetUpdateIfNotAddMode(); });
        }

        private void SetUpdateIfNotAddMode()
        {
            if (FormMode != BoFormMode.fm_ADD_MODE)
                this.UpdateFormMode(okButton, BoFormMode.fm_UPDATE_MODE);
        }




        /// <summary>
        /// In find mode OK just closes with DialogResult.OK. Otherwise the user confirms, the
        /// controls are copied into both objects, and the objects are saved according to the mode.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (FormMode == BoFormMode.fm_FIND_MODE)
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else
                {
                    if (MessageBox("Confirma o envio da Carta de Correção?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        return;

                    // Must run before saving so the objects carry the edited values.
                    FillClass();

                    switch (FormMode)
                    {
                        case BoFormMode.fm_ADD_MODE:
                            _eventService.AddEvento(_eventProcess, _eventProcessLetter);
                            break;

                        // Update saves the letter first, then the process, then adds a history
                        // entry for the process.
                        case BoFormMode.fm_UPDATE_MODE:
                            _eventProcessLetter.Update();
                            _eventProcess.Update();
                            _eventService.AddHistoric(_eventProcess);
                            break;

                        default:
                            throw new Exception("A Modalidade do Formulário é inválida.");
                    }

                    // Reloading by key and refilling the controls shows what was actually stored,
                    // then the form drops to find mode.
                    _eventProcess.GetByKey();
                    _eventProcessLetter.GetByKey();

                    FillControls();

                    this.ShowSucessfullMessage("Operação realizada com sucesso.");
                    this.UpdateFormMode(okButton, BoFormMode.fm_FIND_MODE);

                }




            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Opens the source document. txtProcessBatchId's text is the key into Process, and
        /// DocType's absolute value becomes the linked object type, so -13 and 13 both give 13.
        /// </summary>
        private void lnkDocEntry_Click(object sender, EventArgs e)
        {
            try
            {
                var lKey = txtProcessBatchId.Text;

                if (string.IsNullOrEmpty(lKey))
                    throw new Exception("Documento não selecionado");


                var lProcess = DBInvOne.GetByKey<Process>(lKey) ?? throw new Exception("Documento não encontrado na tabela Process");

                LinkedButtonEventArgs lObjArgs = new LinkedButtonEventArgs()
                {
                    LinkedObjectType = (BoLinkedObject)Math.Abs(lProcess.DocType),
                    Values = new List<object> { lProcess.DocEntry }
                };

                Nampula.UI.Application.GetInstance().PeformLinkedButton(this, lObjArgs);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Copies control values into both objects through the bind maps.
        /// </summary>
        private void FillClass()
        {
            _binds.FillClass(_eventProcess);
            _bindsLetter.FillClass(_eventProcessLetter);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Disposes the designer container, if one was created, before the base form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls. txtSerialId is hidden and only holds the serial
        /// chooser's key; txtBatchId, txtNumSeqEvent and txtDocEntry are disabled because code
        /// fills them.
        /// </summary>
        private void InitializeComponent()
        {
            lblBatchId = new StaticText();
            txtProcessBatchId = new EditText();
            lblReason = new StaticText();
            txtReason = new EditMemo();
            txtCardName = new EditTextButton();
            okButton = new Nampula.UI.Button();
            cancelButton = new Nampula.UI.Button();
            lblProcessBatchId = new StaticText();
            txtBatchId = new EditText();
            lblDocEntry = new StaticText();
            txtDocEntry = new EditText();
            lblInvoice = new StaticText();
            txtSerial = new EditTextButton();
            lnkDocEntry = new LinkedButton();
            lblSequencial = new StaticText();
            txtNumSeqEvent = new EditText();
            txtCompanyName = new EditTextButton();
            txtCompanyId = new EditText();
            lblCompany = new StaticText();
            txtSerialId = new EditText();
            ((ISupportInitialize)txtProcessBatchId.Properties).BeginInit();
            ((ISupportInitialize)txtReason.Properties).BeginInit();
            ((ISupportInitialize)txtCardName.Properties).BeginInit();
            ((ISupportInitialize)txtBatchId.Properties).BeginInit();
            ((ISupportInitialize)txtDocEntry.Properties).BeginInit();
            ((ISupportInitialize)txtSerial.Properties).BeginInit();
            ((ISupportInitialize)txtNumSeqEvent.Properties).BeginInit();
            ((ISupportInitialize)txtCompanyName.Properties).BeginInit();
            ((ISupportInitialize)txtCompanyId.Properties).BeginInit();
            ((ISupportInitialize)txtSerialId.Properties).BeginInit();
            SuspendLayout();
            // 
            // lblBatchId
            // 
            lblBatchId.Font = new Font("Tahoma", 7.85F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblBatchId.ForeColor = Color.FromArgb(40, 40, 40);
            lblBatchId.LinkedTo = txtProcessBatchId;
            lblBatchId.Location = new Point(4, 50);
            lblBatchId.Name = "lblBatchId";
            lblBatchId.Size = new Size(96, 17);
            lblBatchId.TabIndex = 1;
            lblBatchId.Text = "Número do Lote";
            // 
            // txtProcessBatchId
            // 
            txtProcessBatchId.DataSourceInformation = null;
            txtProcessBatchId.DataType = BoDataType.dt_LONG_NUMBER;
            txtProcessBatchId.Location = new Point(100, 50);
            txtProcessBatchId.Name = "txtProcessBatchId";
            txtProcessBatchId.Properties.AllowMouseWheel = false;
            txtProcessBatchId.Properties.Appearance.Font = new Font("Tahoma", 7.25F);
            txtProcessBatchId.Properties.Appearance.Options.UseFont = true;
            txtProcessBatchId.Properties.Appearance.Options.UseTextOptions = true;
            txtProcessBatchId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtProcessBatchId.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
            txtProcessBatchId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtProcessBatchId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtProcessBatchId.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            txtProcessBatchId.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtProcessBatchId.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
            txtProcessBatchId.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtProcessBatchId.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtProcessBatchId.Properties.AppearanceFocused.Options.UseTextOptions = true;
            txtProcessBatchId.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtProcessBatchId.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
            txtProcessBatchId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtProcessBatchId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtProcessBatchId.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            txtProcessBatchId.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtProcessBatchId.Properties.AutoHeight = false;
            txtProcessBatchId.Properties.DisplayFormat.FormatString = "f0";
            txtProcessBatchId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtProcessBatchId.Properties.EditFormat.FormatString = "f0";
            txtProcessBatchId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtProcessBatchId.Size = new Size(100, 17);
            txtProcessBatchId.TabIndex = 4;
            // 
            // lblReason
            // 
            lblReason.Font = new Font("Tahoma", 7.85F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblReason.ForeColor = Color.FromArgb(40, 40, 40);
            lblReason.LinkedTo = txtReason;
            lblReason.Location = new Point(4, 101);
            lblReason.Name = "lblReason";
            lblReason.Size = new Size(96, 105);
            lblReason.TabIndex = 2;
            lblReason.Text = "Justificativa";
            // 
            // txtReason
            // 
            txtReason.DataSourceInformation = null;
            txtReason.Location = new Point(100, 101);
            txtReason.Name = "txtReason";
            txtReason.Size = new Size(384, 105);
            txtReason.TabIndex = 8;
            // 
            // txtCardName
            // 
            txtCardName.DataSourceInformation = null;
            txtCardName.Location = new Point(206, 50);
            txtCardName.Name = "txtCardName";
            txtCardName.Properties.Appearance.Font = new Font("Tahoma", 7.25F);
            txtCardName.Properties.Appearance.Options.UseFont = true;
            txtCardName.Properties.Appearance.Options.UseTextOptions = true;
            txtCardName.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtCardName.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
            txtCardName.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtCardName.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtCardName.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            txtCardName.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtCardName.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
            txtCardName.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtCardName.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtCardName.Properties.AppearanceFocused.Options.UseTextOptions = true;
            txtCardName.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtCardName.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
            txtCardName.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtCardName.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtCardName.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            txtCardName.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtCardName.Properties.AutoHeight = false;
            txtCardName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            txtCardName.Properties.DisplayFormat.FormatString = "f0";
            txtCardName.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCardName.Properties.EditFormat.FormatString = "f0";
            txtCardName.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCardName.Size = new Size(278, 17);
            txtCardName.TabIndex = 5;
            // 
            // okButton
            // 
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            okButton.Location = new Point(7, 225);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 19);
            okButton.TabIndex = 9;
            okButton.Text = "Ok";
            okButton.Click += btnOk_Click;
            // 
            // cancelButton
            // 
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            cancelButton.Location = new Point(88, 225);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 19);
            cancelButton.TabIndex = 10;
            cancelButton.Text = "Cancelar";
            cancelButton.Click += cancelButton_Click;
            // 
            // lblProcessBatchId
            // 
            lblProcessBatchId.Font = new Font("Tahoma", 7.85F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblProcessBatchId.ForeColor = Color.FromArgb(40, 40, 40);
            lblProcessBatchId.LinkedTo = txtBatchId;
            lblProcessBatchId.Location = new Point(4, 27);
            lblProcessBatchId.Name = "lblProcessBatchId";
            lblProcessBatchId.Size = new Size(96, 17);
            lblProcessBatchId.TabIndex = 1;
            lblProcessBatchId.Text = "Lote do Evento";
            // 
            // txtBatchId
            // 
            txtBatchId.DataSourceInformation = null;
            txtBatchId.DataType = BoDataType.dt_LONG_NUMBER;
            txtBatchId.Enabled = false;
            txtBatchId.Location = new Point(100, 27);
            txtBatchId.Name = "txtBatchId";
            txtBatchId.Properties.AllowMouseWheel = false;
            txtBatchId.Properties.Appearance.Font = new Font("Tahoma", 7.25F);
            txtBatchId.Properties.Appearance.Options.UseFont = true;
            txtBatchId.Properties.Appearance.Options.UseTextOptions = true;
            txtBatchId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtBatchId.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
            txtBatchId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtBatchId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtBatchId.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            txtBatchId.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtBatchId.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
            txtBatchId.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtBatchId.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtBatchId.Properties.AppearanceFocused.Options.UseTextOptions = true;
            txtBatchId.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtBatchId.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
            txtBatchId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtBatchId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtBatchId.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            txtBatchId.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtBatchId.Properties.AutoHeight = false;
            txtBatchId.Properties.DisplayFormat.FormatString = "f0";
            txtBatchId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtBatchId.Properties.EditFormat.FormatString = "f0";
            txtBatchId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtBatchId.Size = new Size(100, 17);
            txtBatchId.TabIndex = 0;
            // 
            // lblDocEntry
            // 
            lblDocEntry.Font = new Font("Tahoma", 7.85F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblDocEntry.ForeColor = Color.FromArgb(40, 40, 40);
            lblDocEntry.LinkedTo = txtDocEntry;
            lblDocEntry.Location = new Point(4, 71);
            lblDocEntry.Name = "lblDocEntry";
            lblDocEntry.Size = new Size(96, 17);
            lblDocEntry.TabIndex = 1;
            lblDocEntry.Text = "Documento";
            // 
            // txtDocEntry
            // 
            txtDocEntry.DataSourceInformation = null;
            txtDocEntry.Enabled = false;
            txtDocEntry.Location = new Point(100, 71);
            txtDocEntry.Name = "txtDocEntry";
            txtDocEntry.Properties.Appearance.Font = new Font("Tahoma", 7.25F);
            txtDocEntry.Properties.Appearance.Options.UseFont = true;
            txtDocEntry.Properties.Appearance.Options.UseTextOptions = true;
            txtDocEntry.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtDocEntry.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
            txtDocEntry.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtDocEntry.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtDocEntry.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
            txtDocEntry.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtDocEntry.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtDocEntry.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
            txtDocEntry.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtDocEntry.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtDocEntry.Properties.AutoHeight = false;
            txtDocEntry.Properties.DisplayFormat.FormatString = "f0";
            txtDocEntry.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtDocEntry.Properties.EditFormat.FormatString = "f0";
            txtDocEntry.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtDocEntry.Size = new Size(100, 17);
            txtDocEntry.TabIndex = 6;
            // 
            // lblInvoice
            // 
            lblInvoice.Font = new Font("Tahoma", 7.85F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblInvoice.ForeColor = Color.FromArgb(40, 40, 40);
            lblInvoice.LinkedTo = txtSerial;
            lblInvoice.Location = new Point(266, 71);
            lblInvoice.Name = "lblInvoice";
            lblInvoice.Size = new Size(120, 17);
            lblInvoice.TabIndex = 1;
            lblInvoice.Text = "Número da Nota";
            // 
            // txtSerial
            // 
            txtSerial.DataSourceInformation = null;
            txtSerial.Location = new Point(386, 71);
            txtSerial.Name = "txtSerial";
            txtSerial.Properties.Appearance.Font = new Font("Tahoma", 7.25F);
            txtSerial.Properties.Appearance.Options.UseFont = true;
            txtSerial.Properties.Appearance.Options.UseTextOptions = true;
            txtSerial.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtSerial.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
            txtSerial.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtSerial.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtSerial.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            txtSerial.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtSerial.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
            txtSerial.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtSerial.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtSerial.Properties.AppearanceFocused.Options.UseTextOptions = true;
            txtSerial.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtSerial.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
            txtSerial.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtSerial.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtSerial.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            txtSerial.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtSerial.Properties.AutoHeight = false;
            txtSerial.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            txtSerial.Properties.DisplayFormat.FormatString = "f0";
            txtSerial.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtSerial.Properties.EditFormat.FormatString = "f0";
            txtSerial.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtSerial.Size = new Size(98, 17);
            txtSerial.TabIndex = 12;
            // 
            // lnkDocEntry
            // 
            lnkDocEntry.LinkedTo = null;
            lnkDocEntry.Location = new Point(82, 70);
            lnkDocEntry.Name = "lnkDocEntry";
            lnkDocEntry.Size = new Size(16, 14);
            lnkDocEntry.TabIndex = 11;
            lnkDocEntry.Text = "linkedButton1";
            lnkDocEntry.Click += lnkDocEntry_Click;
            // 
            // lblSequencial
            // 
            lblSequencial.Font = new Font("Tahoma", 7.85F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblSequencial.ForeColor = Color.FromArgb(40, 40, 40);
            lblSequencial.LinkedTo = txtNumSeqEvent;
            lblSequencial.Location = new Point(266, 26);
            lblSequencial.Name = "lblSequencial";
            lblSequencial.Size = new Size(120, 17);
            lblSequencial.TabIndex = 10;
            lblSequencial.Text = "N° Sequencial";
            // 
            // txtNumSeqEvent
            // 
            txtNumSeqEvent.DataSourceInformation = null;
            txtNumSeqEvent.Enabled = false;
            txtNumSeqEvent.Location = new Point(386, 26);
            txtNumSeqEvent.Name = "txtNumSeqEvent";
            txtNumSeqEvent.Properties.Appearance.Font = new Font("Tahoma", 7.25F);
            txtNumSeqEvent.Properties.Appearance.Options.UseFont = true;
            txtNumSeqEvent.Properties.Appearance.Options.UseTextOptions = true;
            txtNumSeqEvent.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtNumSeqEvent.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
            txtNumSeqEvent.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtNumSeqEvent.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtNumSeqEvent.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
            txtNumSeqEvent.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtNumSeqEvent.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtNumSeqEvent.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
            txtNumSeqEvent.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtNumSeqEvent.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtNumSeqEvent.Properties.AutoHeight = false;
            txtNumSeqEvent.Properties.DisplayFormat.FormatString = "f0";
            txtNumSeqEvent.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtNumSeqEvent.Properties.EditFormat.FormatString = "f0";
            txtNumSeqEvent.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtNumSeqEvent.Size = new Size(98, 17);
            txtNumSeqEvent.TabIndex = 1;
            // 
            // txtCompanyName
            // 
            txtCompanyName.DataSourceInformation = null;
            txtCompanyName.Location = new Point(206, 4);
            txtCompanyName.Name = "txtCompanyName";
            txtCompanyName.Properties.Appearance.Font = new Font("Tahoma", 7.25F);
            txtCompanyName.Properties.Appearance.Options.UseFont = true;
            txtCompanyName.Properties.Appearance.Options.UseTextOptions = true;
            txtCompanyName.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtCompanyName.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
            txtCompanyName.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtCompanyName.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtCompanyName.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            txtCompanyName.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtCompanyName.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
            txtCompanyName.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtCompanyName.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtCompanyName.Properties.AppearanceFocused.Options.UseTextOptions = true;
            txtCompanyName.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtCompanyName.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
            txtCompanyName.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtCompanyName.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtCompanyName.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            txtCompanyName.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtCompanyName.Properties.AutoHeight = false;
            txtCompanyName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            txtCompanyName.Properties.DisplayFormat.FormatString = "f0";
            txtCompanyName.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyName.Properties.EditFormat.FormatString = "f0";
            txtCompanyName.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyName.Size = new Size(278, 17);
            txtCompanyName.TabIndex = 3;
            // 
            // txtCompanyId
            // 
            txtCompanyId.DataSourceInformation = null;
            txtCompanyId.DataType = BoDataType.dt_LONG_NUMBER;
            txtCompanyId.Location = new Point(100, 4);
            txtCompanyId.Name = "txtCompanyId";
            txtCompanyId.Properties.AllowMouseWheel = false;
            txtCompanyId.Properties.Appearance.Font = new Font("Tahoma", 7.25F);
            txtCompanyId.Properties.Appearance.Options.UseFont = true;
            txtCompanyId.Properties.Appearance.Options.UseTextOptions = true;
            txtCompanyId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtCompanyId.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
            txtCompanyId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtCompanyId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtCompanyId.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            txtCompanyId.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtCompanyId.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
            txtCompanyId.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtCompanyId.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtCompanyId.Properties.AppearanceFocused.Options.UseTextOptions = true;
            txtCompanyId.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtCompanyId.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
            txtCompanyId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtCompanyId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtCompanyId.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            txtCompanyId.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtCompanyId.Properties.AutoHeight = false;
            txtCompanyId.Properties.DisplayFormat.FormatString = "f0";
            txtCompanyId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyId.Properties.EditFormat.FormatString = "f0";
            txtCompanyId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtCompanyId.Size = new Size(100, 17);
            txtCompanyId.TabIndex = 2;
            // 
            // lblCompany
            // 
            lblCompany.Font = new Font("Tahoma", 7.85F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblCompany.ForeColor = Color.FromArgb(40, 40, 40);
            lblCompany.LinkedTo = txtCompanyId;
            lblCompany.Location = new Point(4, 4);
            lblCompany.Name = "lblCompany";
            lblCompany.Size = new Size(96, 17);
            lblCompany.TabIndex = 0;
            lblCompany.Text = "Empresa";
            // 
            // txtSerialId
            // 
            txtSerialId.DataSourceInformation = null;
            txtSerialId.Enabled = false;
            txtSerialId.Location = new Point(474, 212);
            txtSerialId.Name = "txtSerialId";
            txtSerialId.Properties.Appearance.Font = new Font("Tahoma", 7.25F);
            txtSerialId.Properties.Appearance.Options.UseFont = true;
            txtSerialId.Properties.Appearance.Options.UseTextOptions = true;
            txtSerialId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            txtSerialId.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
            txtSerialId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            txtSerialId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            txtSerialId.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
            txtSerialId.Properties.AppearanceFocused.Options.UseBackColor = true;
            txtSerialId.Properties.AppearanceFocused.Options.UseForeColor = true;
            txtSerialId.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
            txtSerialId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            txtSerialId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            txtSerialId.Properties.AutoHeight = false;
            txtSerialId.Properties.DisplayFormat.FormatString = "f0";
            txtSerialId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtSerialId.Properties.EditFormat.FormatString = "f0";
            txtSerialId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            txtSerialId.Size = new Size(10, 17);
            txtSerialId.TabIndex = 13;
            txtSerialId.Visible = false;
            // 
            // EventLetterCorrectionForm
            // 
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(500, 254);
            Controls.Add(txtSerialId);
            Controls.Add(txtSerial);
            Controls.Add(txtNumSeqEvent);
            Controls.Add(lblSequencial);
            Controls.Add(lnkDocEntry);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(txtReason);
            Controls.Add(txtBatchId);
            Controls.Add(txtDocEntry);
            Controls.Add(txtProcessBatchId);
            Controls.Add(txtCompanyId);
            Controls.Add(txtCardName);
            Controls.Add(txtCompanyName);
            Controls.Add(lblInvoice);
            Controls.Add(lblProcessBatchId);
            Controls.Add(lblDocEntry);
            Controls.Add(lblReason);
            Controls.Add(lblBatchId);
            Controls.Add(lblCompany);
            IconOptions.ShowIcon = false;
            MaximizeBox = false;
            Name = "EventLetterCorrectionForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Carta de Correção";
            ((ISupportInitialize)txtProcessBatchId.Properties).EndInit();
            ((ISupportInitialize)txtReason.Properties).EndInit();
            ((ISupportInitialize)txtCardName.Properties).EndInit();
            ((ISupportInitialize)txtBatchId.Properties).EndInit();
            ((ISupportInitialize)txtDocEntry.Properties).EndInit();
            ((ISupportInitialize)txtSerial.Properties).EndInit();
            ((ISupportInitialize)txtNumSeqEvent.Properties).EndInit();
            ((ISupportInitialize)txtCompanyName.Properties).EndInit();
            ((ISupportInitialize)txtCompanyId.Properties).EndInit();
            ((ISupportInitialize)txtSerialId.Properties).EndInit();
            ResumeLayout(false);
        }

        private StaticText lblReason;

        private StaticText lblBatchId;

        /// <summary>
        /// Card name picker; it is also the display field of the batch chooser.
        /// </summary>
        private EditTextButton txtCardName;
        /// <summary>
        /// Document batch id; lnkDocEntry also uses its text as the Process key.
        /// </summary>
        private EditText txtProcessBatchId;
        private EditMemo txtReason;
        private Nampula.UI.Button cancelButton;
        private Nampula.UI.Button okButton;
        /// <summary>
        /// Event batch id set by SetProcessBatch and bound to both the process and the letter.
        /// </summary>
        private EditText txtBatchId;
        private EditText txtDocEntry;
        private StaticText lblInvoice;
        private StaticText lblProcessBatchId;
        private StaticText lblDocEntry;
        private LinkedButton lnkDocEntry;
        private EditText txtNumSeqEvent;
        private StaticText lblSequencial;
        private EditText txtCompanyId;
        private EditTextButton txtCompanyName;
        private StaticText lblCompany;
        private EditTextButton txtSerial;
        /// <summary>
        /// Hidden key field for the serial chooser.
        /// </summary>
        private EditText txtSerialId;
    }
}
