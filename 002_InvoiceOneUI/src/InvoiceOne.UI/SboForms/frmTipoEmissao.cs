/*
 * A dialog for choosing the NF-e and NFC-e emission types, plus a contingency date/time and
 * justification, either for one process document or for the company defaults. The constructor
 * builds the controls and loads their values. The contingency fields are shown only when either
 * emission type is not Normal, and the form starts in OK mode. Any edit to a combo, the date or
 * the justification switches the form to update mode. In update mode the confirm button copies the
 * values into _typeOfEmission, adds or updates that record according to its StateRecord, sets
 * _deveAtualizar, and returns to OK mode. In OK mode the same button closes the dialog with
 * DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Language;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;
using SAPbobsCOM;
using TaxOne.Tipos;

namespace InvoiceOne.UI.SboForms
{
    public class frmTipoEmissao : Nampula.UI.Form
    {
        private Nampula.UI.Button cmdCancel;

        private Nampula.UI.Button cmdOk;

        private System.ComponentModel.IContainer components;

        private SettingCompany _company;

        private Process _process;

        /// <summary>
        /// Supplied by the caller, then filled and saved by this form. When a stored record exists
        /// for the process, FillControls copies its Id here and sets StateRecord to dsEdit, so
        /// saving updates that row instead of adding one.
        /// </summary>
        public SettingTypeOfEmission _typeOfEmission;

        /// <summary>
        /// Set to true after each save in update mode and never reset here, so the caller can tell
        /// that something was persisted even if the dialog is then cancelled.
        /// </summary>
        public bool _deveAtualizar;

        private readonly Dictionary<string, Control> _binds = new Dictionary<string, Control>();

        /// <summary>
        /// Created in FormatControls before FillControls runs. It must exist before the combo
        /// values are translated and before SetFormMode relabels the confirm button.
        /// </summary>
        private Language.Tradutor _t;

        private EditDateTime dataHoraContingenciaEdit;

        private EditMemo justificativaContingenciaEdit;

        private StaticText justificativaContingenciaStatic;

        private StaticText dataHoraContingenciaStatic;

        private Nampula.UI.ComboBox tipoEmissaoNfceCombo;

        private StaticText tipoEmissaoNfceStatic;

        private Nampula.UI.ComboBox tipoEmissaoCombo;

        private StaticText tipoEmissaoStatic;

        public frmTipoEmissao(SettingTypeOfEmission typeOfEmission, SettingCompany company, Process process)
        {
            this.InitializeComponent();
            this._company = company;
            this._process = process;
            this._typeOfEmission = typeOfEmission;
            // Control captions are translated only once the form is shown, not in the constructor.
            base.Shown += this.FrmTipoEmissao_Shown;
            this.FormatControls();
        }

        private void FormatControls()
        {
            // Any company language other than the Brazilian Portuguese value gets the
            // non-Portuguese translator.
            var isPt = ((ICompany)ApplicationSAP.GetInstance().CompanySbo).language.ToString() == "ln_Portuguese_Br";
            _t = Language.TradutorFactory.Criar("FrmTipoEmissao", isPt);
            // Order matters: the combos must be filled and selected before SetVisibleTipoEmissao
            // reads Selected.Value. The change handlers are wired only afterwards, so the initial
            // selections made here do not push the form into update mode.
            this.FillControls();
            SetVisibleTipoEmissao();
            this.FormatEmissaoContingencia();
            this.SetFormMode(BoFormMode.fm_OK_MODE);
        }

        private void SetVisibleTipoEmissao()
        {
            // For example, NF-e Normal with NFC-e in a contingency type gives true, so all four
            // contingency controls appear. Only both Normal hides them. Both casts assume each
            // combo has a selected item.
            var mostraCamposContingencia = ((EmissionTypeEnum) tipoEmissaoCombo.Selected.Value) != EmissionTypeEnum.Normal ||
                                           ((EmissionTypeNfceEnum) tipoEmissaoNfceCombo.Selected.Value) != EmissionTypeNfceEnum.Normal;

            this.justificativaContingenciaStatic.Visible = this.justificativaContingenciaEdit.Visible = dataHoraContingenciaStatic.Visible =
                dataHoraContingenciaEdit.Visible = mostraCamposContingencia;
        }

        private void FrmTipoEmissao_Shown(object sender, EventArgs e)
        {
            this.TraduzirControles();
        }

        /// <summary>
        /// Runs on every change of either combo. It applies the same visibility rule as
        /// SetVisibleTipoEmissao and also marks the form as changed.
        /// </summary>
        private void AlteraVisibilidadeCamposContingencia()
        {
            try
            {
                var tipoEmissaoNfe = (EmissionTypeEnum) tipoEmissaoCombo.Selected.Value;
                var tipoEmissaoNfce = (EmissionTypeNfceEnum) tipoEmissaoNfceCombo.Selected.Value;

                var mostraCamposContingencia = tipoEmissaoNfe != EmissionTypeEnum.Normal || tipoEmissaoNfce != EmissionTypeNfceEnum.Normal;

                this.dataHoraContingenciaStatic.Visible = this.dataHoraContingenciaEdit.Visible = this.justificativaContingenciaEdit.Visible =
                    this.justificativaContingenciaStatic.Visible = mostraCamposContingencia;

                // Switching to update mode makes the next confirm click save the record instead of
                // just closing the dialog.
                this.SetFormMode(Nampula.UI.BoFormMode.fm_UPDATE_MODE);
            }
            catch (Exception exception)
            {
                this.ShowMessageError(exception);
            }
        }

        private void SetFormMode(BoFormMode pMode)
        {
            // SetTextButton and the FormMode assignment run only on a real mode change. The
            // translated caption is applied on every call, so it always replaces whatever text
            // SetTextButton set.
            if (pMode != this.FormMode)
            {
                base.SetTextButton(this.cmdOk, pMode);
                this.FormMode = pMode;
            }

            this.TraduzirTextoDoBotaoConfirmar();
        }

        private void TraduzirTextoDoBotaoConfirmar()
        {
            string textoBotao;
            // Maps the current mode to a Portuguese key, which is then passed through the
            // translator. Any mode not listed falls back to "Ok".
            switch (this.FormMode)
            {
                case BoFormMode.fm_UPDATE_MODE:
                    textoBotao = "Atualizar";
                    break;
                case BoFormMode.fm_OK_MODE:
                    textoBotao = "Ok";
                    break;
                case BoFormMode.fm_ADD_MODE:
                    textoBotao = "Inserir";
                    break;
                case BoFormMode.fm_PRINT_MODE:
                    textoBotao = "Imprimir";
                    break;
                default:
                    textoBotao = "Ok";
                    break;
            }

            this.cmdOk.Text = this._t.T(textoBotao);
        }

        private void cmdCancel_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (System.Exception exception)
            {
                this.ShowMessageError(exception);
            }
        }

        private void cmdOk_Click(object sender, System.EventArgs e)
        {
            try
            {
                // No pending changes: calling SetFormMode with the current mode only re-translates
                // the button, then the dialog closes with OK.
                if (this.FormMode == global::Nampula.UI.BoFormMode.fm_OK_MODE)
                {
                    this.SetFormMode(global::Nampula.UI.BoFormMode.fm_OK_MODE);
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else if (this.FormMode == Nampula.UI.BoFormMode.fm_UPDATE_MODE)
                {
                    // The control values are copied into _typeOfEmission before persisting. With
                    // dsNone nothing is written, yet _deveAtualizar is still set and the success
                    // message is still shown.
                    this.FillClass();
                    switch (this._typeOfEmission.StateRecord)
                    {
                        case global::Nampula.DI.eState.dsAdd:
                            this._typeOfEmission.Add();
                            break;
                        case global::Nampula.DI.eState.dsEdit:
                            this._typeOfEmission.Update();
                            break;
                        case global::Nampula.DI.eState.dsNone:
                            break;
                        default:
                            break;
                    }

                    this._deveAtualizar = true;
                    // Returning to OK mode means a second click closes the dialog rather than
                    // saving again.
                    this.SetFormMode(global::Nampula.UI.BoFormMode.fm_OK_MODE);

                    this.ShowSucessfullMessage("Operação realizada com sucesso.");
                }
            }
            catch (System.Exception exception)
            {
                this.ShowMessageError(exception);
            }
        }

        private void FillClass()
        {
            // Both combo values and the date editor value are converted through To<> before being
            // stored. The justification is stored as the memo's raw text.
            this._typeOfEmission.EmissionTypeIdNfe = tipoEmissaoCombo.Selected.Value.To<int>();
            this._typeOfEmission.EmissionTypeNfceId = tipoEmissaoNfceCombo.Selected.Value.To<int>();
            this._typeOfEmission.DataHoraContingencia = dataHoraContingenciaEdit.EditValue.To<DateTime>();
            this._typeOfEmission.JustificativaContingencia = justificativaContingenciaEdit.Text;
        }

        private void FormatJustificativaContingenciaEdit()
        {
            try
            {
                // Any edit of the justification marks the form as changed, so the confirm button
                // saves.
                this.SetFormMode(Nampula.UI.BoFormMode.fm_UPDATE_MODE);
            }
            catch (System.Exception exception)
            {
                this.ShowMessageError(exception);
            }
        }

        private void FormatDataHoraContingenciaEdit()
        {
            try
            {
                // Any edit of the contingency date/time marks the form as changed, so the confirm
                // button saves.
                this.SetFormMode(Nampula.UI.BoFormMode.fm_UPDATE_MODE);
            }
            catch (System.Exception exception)
            {
                this.ShowMessageError(exception);
            }
        }

        private void FormatEmissaoContingencia()
        {
            // Wires all four editable controls to handlers that switch the form into update mode.
            // The combo handlers also recompute the visibility of the contingency fields.
            this.tipoEmissaoCombo.SelectedValueChanged += (s, e) => { this.AlteraVisibilidadeCamposContingencia(); };
            this.tipoEmissaoNfceCombo.SelectedValueChanged += (s, e) => { this.AlteraVisibilidadeCamposContingencia(); };
            this.dataHoraContingenciaEdit.EditValueChanged += (s, e) => { this.FormatDataHoraContingenciaEdit(); };
            this.justificativaContingenciaEdit.EditValueChanged += (s, e) => { this.FormatJustificativaContingenciaEdit(); };
        }

        private void FillControls()
        {
            var dba = new DBInvOne();

            // Both combos are loaded from the database helper along with the company's configured
            // emission ids, then their item texts are translated with _t.
            this.tipoEmissaoCombo.FillValues<EmissionType, EmissionTypeEnum>(dba, this._company.EmissionIdEnum);
            this.tipoEmissaoNfceCombo.FillValues<EmissionTypeNfce, EmissionTypeNfceEnum>(dba, this._company.EmissionNfceIdEnum);

            this.tipoEmissaoCombo.TraduzirValidValues(_t);
            this.tipoEmissaoNfceCombo.TraduzirValidValues(_t);

            // Without a process, only the company's contingency date and justification are loaded.
            // The combos keep what FillValues produced.
            if (this._process == null)
            {
                this.dataHoraContingenciaEdit.EditValue = this._company.DataHoraContingencia;
                this.justificativaContingenciaEdit.Text = this._company.JustificativaContingencia;
            }
            else
            {
                // With a process, a stored emission setting is looked up by the process's company
                // id, DocEntry and DocType. If one is found, its values are loaded; otherwise the
                // company defaults are used and _typeOfEmission keeps the StateRecord it was
                // given.
                var typeEmissionProcess = new SettingTypeOfEmission().GetTypeEmession(this._process.CompanyId, this._process.DocEntry, this._process.DocType);
                if (typeEmissionProcess != null)
                {
                    this.tipoEmissaoCombo.Select(typeEmissionProcess.EmissionIdEnum);
                    this.tipoEmissaoNfceCombo.Select(typeEmissionProcess.EmissionNfceIdEnum);
                    this.dataHoraContingenciaEdit.EditValue = typeEmissionProcess.DataHoraContingencia;
                    this.justificativaContingenciaEdit.Text = typeEmissionProcess.JustificativaContingencia;

                    this._typeOfEmission.Id = typeEmissionProcess.Id;

                    this._typeOfEmission.StateRecord = global::Nampula.DI.eState.dsEdit;
                }
                else
                {
                    this.tipoEmissaoCombo.Select(this._company.EmissionIdEnum);
                    this.tipoEmissaoNfceCombo.Select(this._company.EmissionNfceIdEnum);
                    this.dataHoraContingenciaEdit.EditValue = this._company.DataHoraContingencia;
                    this.justificativaContingenciaEdit.Text = this._company.JustificativaContingencia;
                }
            }
        }

        private void TraduzirControles()
        {
            // Sets the confirm caption to the translated "Atualizar" whatever the current FormMode
            // is; the next SetFormMode call replaces it with the mode-based caption.
            this.cmdOk.Text = this._t.T("Atualizar");
            this.cmdCancel.Text = this._t.T("Cancelar");
            this.tipoEmissaoStatic.Text = this._t.T("Tipo de Emissão NF-e");
            this.tipoEmissaoNfceStatic.Text = this._t.T("Tipo de Emissão NFC-e");
            this.dataHoraContingenciaStatic.Text = this._t.T("Data/Hora da entrada em contingência");
            this.justificativaContingenciaStatic.Text = this._t.T("Justificativa da entrada em contingência");

            // Only this exact literal justification text is replaced, with a translated key; any
            // other text is left as typed or loaded.
            if (this.justificativaContingenciaEdit.Text == "teste contigência...")
            {
                this.justificativaContingenciaEdit.Text = this._t.T("testecontigência");
            }

            // The valid values are translated again here, after the form is shown, and each
            // combo's current value is then re-selected.
            this.tipoEmissaoCombo.TraduzirValidValues(_t);
            this.tipoEmissaoNfceCombo.TraduzirValidValues(_t);

            //gambiarra pra atualizar os valores do combobox
            this.tipoEmissaoCombo.Select(this.tipoEmissaoCombo.Selected.Value);
            this.tipoEmissaoNfceCombo.Select(this.tipoEmissaoNfceCombo.Selected.Value);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the two emission combos with their labels, the contingency date editor and
        /// justification memo, and the confirm/cancel buttons. The two contingency labels start
        /// hidden until SetVisibleTipoEmissao decides their visibility.
        /// </summary>
        private void InitializeComponent()
        {
            cmdCancel = new Nampula.UI.Button();
            cmdOk = new Nampula.UI.Button();
            dataHoraContingenciaEdit = new Nampula.UI.EditDateTime();
            justificativaContingenciaEdit = new Nampula.UI.EditMemo();
            justificativaContingenciaStatic = new Nampula.UI.StaticText();
            dataHoraContingenciaStatic = new Nampula.UI.StaticText();
            tipoEmissaoNfceCombo = new Nampula.UI.ComboBox();
            tipoEmissaoNfceStatic = new Nampula.UI.StaticText();
            tipoEmissaoCombo = new Nampula.UI.ComboBox();
            tipoEmissaoStatic = new Nampula.UI.StaticText();
            ((System.ComponentModel.ISupportInitialize)dataHoraContingenciaEdit.Properties.CalendarTimeProperties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dataHoraContingenciaEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)justificativaContingenciaEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)tipoEmissaoNfceCombo.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)tipoEmissaoCombo.Properties).BeginInit();
            SuspendLayout();
            // 
            // cmdCancel
            // 
            cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            cmdCancel.Location = new System.Drawing.Point(93, 214);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new System.Drawing.Size(75, 19);
            cmdCancel.TabIndex = 8;
            cmdCancel.Text = "Cancelar";
            cmdCancel.Click += cmdCancel_Click;
            // 
            // cmdOk
            // 
            cmdOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            cmdOk.Location = new System.Drawing.Point(12, 214);
            cmdOk.Name = "cmdOk";
            cmdOk.Size = new System.Drawing.Size(75, 19);
            cmdOk.TabIndex = 7;
            cmdOk.Text = "Ok";
            cmdOk.Click += cmdOk_Click;
            // 
            // dataHoraContingenciaEdit
            // 
            dataHoraContingenciaEdit.DataSourceInformation = null;
            dataHoraContingenciaEdit.EditValue = null;
            dataHoraContingenciaEdit.Location = new System.Drawing.Point(222, 66);
            dataHoraContingenciaEdit.Name = "dataHoraContingenciaEdit";
            dataHoraContingenciaEdit.Properties.Appearance.Options.UseTextOptions = true;
            dataHoraContingenciaEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            dataHoraContingenciaEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            dataHoraContingenciaEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            dataHoraContingenciaEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            dataHoraContingenciaEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            dataHoraContingenciaEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            dataHoraContingenciaEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            dataHoraContingenciaEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            dataHoraContingenciaEdit.Properties.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.False;
            dataHoraContingenciaEdit.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            dataHoraContingenciaEdit.Properties.DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            dataHoraContingenciaEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            dataHoraContingenciaEdit.Properties.Mask.EditMask = "([012]?[1-9]|[123]0|31)/(0?[1-9]|1[012])/([123][0-9])?[0-9][0-9]";
            dataHoraContingenciaEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            dataHoraContingenciaEdit.Properties.Mask.ShowPlaceHolders = false;
            dataHoraContingenciaEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            dataHoraContingenciaEdit.Size = new System.Drawing.Size(159, 20);
            dataHoraContingenciaEdit.TabIndex = 36;
            // 
            // justificativaContingenciaEdit
            // 
            justificativaContingenciaEdit.DataSourceInformation = null;
            justificativaContingenciaEdit.Location = new System.Drawing.Point(222, 92);
            justificativaContingenciaEdit.Name = "justificativaContingenciaEdit";
            justificativaContingenciaEdit.Size = new System.Drawing.Size(421, 108);
            justificativaContingenciaEdit.TabIndex = 35;
            justificativaContingenciaEdit.UseOptimizedRendering = true;
            // 
            // justificativaContingenciaStatic
            // 
            justificativaContingenciaStatic.LinkedTo = null;
            justificativaContingenciaStatic.Location = new System.Drawing.Point(12, 94);
            justificativaContingenciaStatic.Name = "justificativaContingenciaStatic";
            justificativaContingenciaStatic.Size = new System.Drawing.Size(200, 13);
            justificativaContingenciaStatic.TabIndex = 34;
            justificativaContingenciaStatic.Text = "Justificativa da entrada em contingência";
            justificativaContingenciaStatic.Visible = false;
            // 
            // dataHoraContingenciaStatic
            // 
            dataHoraContingenciaStatic.LinkedTo = null;
            dataHoraContingenciaStatic.Location = new System.Drawing.Point(12, 66);
            dataHoraContingenciaStatic.Name = "dataHoraContingenciaStatic";
            dataHoraContingenciaStatic.Size = new System.Drawing.Size(210, 20);
            dataHoraContingenciaStatic.TabIndex = 33;
            dataHoraContingenciaStatic.Text = "Data/Hora da entrada em contingência";
            dataHoraContingenciaStatic.Visible = false;
            // 
            // tipoEmissaoNfceCombo
            // 
            tipoEmissaoNfceCombo.DataSourceInformation = null;
            tipoEmissaoNfceCombo.Location = new System.Drawing.Point(222, 41);
            tipoEmissaoNfceCombo.Name = "tipoEmissaoNfceCombo";
            tipoEmissaoNfceCombo.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            tipoEmissaoNfceCombo.Properties.Appearance.Options.UseFont = true;
            tipoEmissaoNfceCombo.Properties.AutoHeight = false;
            tipoEmissaoNfceCombo.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            tipoEmissaoNfceCombo.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            tipoEmissaoNfceCombo.ShowTextCombo = Nampula.UI.eShowTextCombo.Both;
            tipoEmissaoNfceCombo.Size = new System.Drawing.Size(421, 17);
            tipoEmissaoNfceCombo.TabIndex = 32;
            tipoEmissaoNfceCombo.ValueAlign = Nampula.UI.eValueAlign.Top;
            // 
            // tipoEmissaoNfceStatic
            // 
            tipoEmissaoNfceStatic.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            tipoEmissaoNfceStatic.LinkedTo = tipoEmissaoNfceCombo;
            tipoEmissaoNfceStatic.Location = new System.Drawing.Point(12, 41);
            tipoEmissaoNfceStatic.Name = "tipoEmissaoNfceStatic";
            tipoEmissaoNfceStatic.Size = new System.Drawing.Size(210, 17);
            tipoEmissaoNfceStatic.TabIndex = 31;
            tipoEmissaoNfceStatic.Text = "Tipo de Emissão NFC-e";
            // 
            // tipoEmissaoCombo
            // 
            tipoEmissaoCombo.DataSourceInformation = null;
            tipoEmissaoCombo.Location = new System.Drawing.Point(222, 14);
            tipoEmissaoCombo.Name = "tipoEmissaoCombo";
            tipoEmissaoCombo.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            tipoEmissaoCombo.Properties.Appearance.Options.UseFont = true;
            tipoEmissaoCombo.Properties.AutoHeight = false;
            tipoEmissaoCombo.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            tipoEmissaoCombo.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            tipoEmissaoCombo.ShowTextCombo = Nampula.UI.eShowTextCombo.Both;
            tipoEmissaoCombo.Size = new System.Drawing.Size(421, 17);
            tipoEmissaoCombo.TabIndex = 30;
            tipoEmissaoCombo.ValueAlign = Nampula.UI.eValueAlign.Top;
            // 
            // tipoEmissaoStatic
            // 
            tipoEmissaoStatic.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            tipoEmissaoStatic.LinkedTo = tipoEmissaoCombo;
            tipoEmissaoStatic.Location = new System.Drawing.Point(12, 14);
            tipoEmissaoStatic.Name = "tipoEmissaoStatic";
            tipoEmissaoStatic.Size = new System.Drawing.Size(210, 17);
            tipoEmissaoStatic.TabIndex = 29;
            tipoEmissaoStatic.Text = "Tipo de Emissão NF-e";
            // 
            // frmTipoEmissao
            // 
            Appearance.Font = new System.Drawing.Font("Tahoma", 7.85F);
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(654, 245);
            Controls.Add(dataHoraContingenciaEdit);
            Controls.Add(justificativaContingenciaEdit);
            Controls.Add(justificativaContingenciaStatic);
            Controls.Add(dataHoraContingenciaStatic);
            Controls.Add(tipoEmissaoNfceCombo);
            Controls.Add(tipoEmissaoNfceStatic);
            Controls.Add(tipoEmissaoCombo);
            Controls.Add(tipoEmissaoStatic);
            Controls.Add(cmdCancel);
            Controls.Add(cmdOk);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmTipoEmissao";
            Text = "Tipo de Emissão";
            ((System.ComponentModel.ISupportInitialize)dataHoraContingenciaEdit.Properties.CalendarTimeProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)dataHoraContingenciaEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)justificativaContingenciaEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)tipoEmissaoNfceCombo.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)tipoEmissaoCombo.Properties).EndInit();
            ResumeLayout(false);
        }
    }
}
