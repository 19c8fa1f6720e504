/*
 * Edits one BeneficioFiscalGrupo record (item group, benefit code, CST, UF and start date) in a
 * dialog. The constructor wires lookup pickers for CST, UF and item group, maps record field names
 * to controls, copies the record into the controls and sets the OK button for the starting mode.
 * Clicking OK saves in add or update mode, copying control values back into the record before
 * calling Add or Update, then switches to OK mode so the next click closes the dialog with
 * DialogResult.OK.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Itens;
using Nampula.DI.B1.States;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace InvoiceOne.UI.Settings.BeneficioFiscal
{
    public partial class BeneficioFiscalPorGrupoForm : Nampula.UI.Form
    {
        /// <summary>
        /// Mode passed by the caller; only the constructor reads it, while the click handlers check
        /// the inherited FormMode instead.
        /// </summary>
        private BoFormMode BoFormMode;
        /// <summary>
        /// Keys are BeneficioFiscalGrupo field names and values are the controls that show them;
        /// both FillControls and FillClass go through this map, and a repeated key would make Add
        /// throw.
        /// </summary>
        private readonly Dictionary<string, Control> _bind = new Dictionary<string, Control>();
        public BeneficioFiscalGrupo BeneficioFiscal { get; set; }

        public BeneficioFiscalPorGrupoForm(BeneficioFiscalGrupo beneficioFiscal, BoFormMode boFormMode)
        {
            InitializeComponent();
            BeneficioFiscal = beneficioFiscal;
            BoFormMode = boFormMode;
            FormatarControles();
            // SetBinds must run before FillControls, or the map is empty and the record's values
            // never reach the controls.
            SetBinds();
            FillControls();
            UpdateFormMode(btnOk, BoFormMode);
        }

        #region CHOOSE FROM LIST

        private void FormatarControles()
        {
            var objectCST = DBInvOne.CreateObject<SettingCst>();
            var tableQueryCST = new TableQuery(objectCST, false);

            // Unlike the UF and group lookups, txtCST takes the Situation position and cstEdit the
            // Code position; cstEdit is the control bound to the Cst field.
            var cstChooseFromList = new ChooseFromListHelper(txtCST, cstEdit, tableQueryCST, SettingCst.FieldsName.Situation,
                                SettingCst.FieldsName.Code, "Procurar por CST's");
            cstChooseFromList.VisbleColumns.Add(SettingCst.FieldsName.Code);
            cstChooseFromList.VisbleColumns.Add(SettingCst.FieldsName.Situation);


            var objNc = new State(Program.GetCompanyDb());
            var tableQueryNc = new TableQuery(objNc, false);

            var ufChooseFromList = new ChooseFromListHelper(ufEdit, ufEditName, tableQueryNc, State.FieldsName.Code,
                                State.FieldsName.Name, "Procurar por UF's");
            ufChooseFromList.VisbleColumns.Add(State.FieldsName.Code);
            ufChooseFromList.VisbleColumns.Add(State.FieldsName.Name);

            var objGrupoItem = new ItemGroup(Program.GetCompanyDb());
            var tableQueryGrupoItem = new TableQuery(objGrupoItem, false);

            var grupoItemChooseFromList = new ChooseFromListHelper(grupoItemEdit, grupoItemNomeEdit, tableQueryGrupoItem, "ItmsGrpCod",
                                "ItmsGrpNam", "Procurar por Grupo de Itens");
            grupoItemChooseFromList.VisbleColumns.Add("ItmsGrpCod");
            grupoItemChooseFromList.VisbleColumns.Add("ItmsGrpNam");

        }

        #endregion CHOOSE FROM LIST

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // These are separate ifs, not else-if, so which branch runs next depends on the
                // mode FormMode holds after each step.
                if (FormMode == BoFormMode.fm_OK_MODE)
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                    return;
                }

                if (FormMode == BoFormMode.fm_UPDATE_MODE)
                {
                    // Any answer but Yes returns without saving and leaves the form in update
                    // mode.
                    if (MessageBox("Deseja salvar as alterações ?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        return;
                    }

                    Salvar();
                    // Reached only if Salvar did not throw; on failure the catch shows the error
                    // and the mode stays as it was, so the user can retry.
                    UpdateFormMode(btnOk, BoFormMode.fm_OK_MODE);
                }

                if (FormMode == BoFormMode.fm_ADD_MODE)
                {
                    Salvar();
                    UpdateFormMode(btnOk, BoFormMode.fm_OK_MODE);
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void Salvar()
        {
            // Copies control values into the record first, otherwise Add or Update would persist
            // the values loaded at construction.
            FillClass();

            // Every mode other than add, including update, takes the Update path.
            if (FormMode == BoFormMode.fm_ADD_MODE)
            {
                BeneficioFiscal.Add();
            }
            else
            {
                BeneficioFiscal.Update();
            }

            ShowSucessfullMessage("Operação realizada com sucesso.");
        }

        #region FIELDS

        private void SetBinds()
        {
            _bind.Add(BeneficioFiscalGrupo.FieldsName.GrupoItem, grupoItemEdit);
            _bind.Add(BeneficioFiscalGrupo.FieldsName.CodBeneficio, txtCodigoBenFiscalUf);
            _bind.Add(BeneficioFiscalGrupo.FieldsName.Cst, cstEdit);
            _bind.Add(BeneficioFiscalGrupo.FieldsName.Uf, ufEdit);
            _bind.Add(BeneficioFiscalGrupo.FieldsName.Vigencia, vigenciaEdit);
        }

        private void FillClass()
        {
            _bind.FillClass(BeneficioFiscal);
        }

        private void FillControls()
        {
            _bind.FillControls(BeneficioFiscal);
        }

        #endregion FIELDS

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Returns Cancel even when a save already succeeded earlier in this dialog.
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
    }
}
