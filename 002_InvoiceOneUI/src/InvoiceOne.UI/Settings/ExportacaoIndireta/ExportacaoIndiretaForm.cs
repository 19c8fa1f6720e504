/*
 * Edits the indirect-export settings: two grids list the export-control and utilization records,
 * and one parameters object is bound to a checkbox. The constructor loads the parameters,
 * registers the bindings, formats both grids, fills the controls, lists the records and puts the
 * OK button in OK mode. Editing a bound control switches to update mode, so OK saves the
 * parameters instead of closing. Grid records are created or edited in modal dialogs, removed by
 * marking them Removed and saving, and both grids are reloaded by Listar after each change.
 */
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Nampula.DI;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TaxOne.DI;
using TaxOne.DI.DeclaracaoExportacoes;

namespace InvoiceOne.UI.Settings.ExportacaoIndireta
{
    public partial class ExportacaoIndiretaForm : Nampula.UI.Form
    {
        /// <summary>
        /// Loaded in the constructor and reloaded after each save in cmdOk_Click; FillControls and
        /// FillClass copy values between it and the bound controls.
        /// </summary>
        ParametrosDaExportacaoIndireta _parametros;
        /// <summary>
        /// Maps a parameters field name to the control that shows it; SetBinds adds the only entry.
        /// </summary>
        private Dictionary<string, Control> _binds = new Dictionary<string, Control>();
        #region Construtor

        public ExportacaoIndiretaForm()
        {
            InitializeComponent();
            _parametros = ParametrosDaExportacaoIndireta.ObterParametros();
            // SetBinds must run before FillControls, or the dictionary would be empty and nothing
            // would be filled; setting OK mode last leaves the form in OK mode even if filling
            // raised a change.
            SetBinds();
            FormatarControles();
            FillControls();
            Listar();
            UpdateFormMode(cmdOk, Nampula.UI.BoFormMode.fm_OK_MODE);
        }

        #endregion

        #region Methods

        private void FillControls()
        {
            _binds.FillControls(this._parametros, null);
        }

        private void FillClass()
        {
            _binds.FillClass(this._parametros);
        }

        private void FormatarControles()
        {
            // One DBTaxOne instance is shared by both grid formatters.
            var dbTaxOne = new DBTaxOne();
            FormatarExportacao(dbTaxOne);
            FormatarUtilizacao(dbTaxOne);
        }

        private void SetBinds()
        {
            _binds.Add(ParametrosDaExportacaoIndireta.FieldsName.ConsiderarUnidadeDeMedida, considerarUnidadeDeMedidaCheck);
            // Any value change in a bound control moves the form to update mode, which makes
            // cmdOk_Click save rather than just close.
            _binds.OnChangeValue( (s, e) =>
            {
                SetUpdateFormMode();
            });
        }

        private void SetUpdateFormMode()
        {
            UpdateFormMode(cmdOk, Nampula.UI.BoFormMode.fm_UPDATE_MODE);
        }

        private void FormatarUtilizacao(DBTaxOne dbTaxOne)
        {
            viewUtilizacao.FormatGrid<UtilizacoesDaExportacaoIndireta>(dbTaxOne);
            // The Id column that FormatGrid builds is hidden, and column widths are then fitted to
            // the data.
            viewUtilizacao.Columns[UtilizacoesDaExportacaoIndireta.FieldsName.Id].Visible = false;
            viewUtilizacao.BestFitColumns();
        }

        private void FormatarExportacao(DBTaxOne dbTaxOne)
        {
            viewExportacao.FormatGrid<ControleDeExportacaoIndireta>(dbTaxOne);
            viewExportacao.Columns[ControleDeExportacaoIndireta.FieldsName.Id].Visible = false;
            viewExportacao.BestFitColumns();
        }

        private void novoBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // This new object is replaced by the dialog's object when the dialog returns OK;
                // on cancel the method returns before anything is saved.
                var controleDeExportacao = (ControleDeExportacaoIndireta)DBTaxOne.CreateObject<TaxOne.DI.DeclaracaoExportacoes.ControleDeExportacaoIndireta>();

                using (var form = new DadosDaExportacaoForm(null))
                {
                    if (form.ShowDialog(this) != DialogResult.OK)
                        return;

                    controleDeExportacao = form._controleDeExpotacao;
                }

                // Only the object taken from the dialog is saved, and Listar then reloads both
                // grids so the new row appears.
                DBTaxOne.Save(controleDeExportacao);

                Listar();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void removerBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // The focused handle is checked before reading the row; the as-cast below yields
                // null when the focused row is not an export-control record.
                if (!viewExportacao.IsValidRowHandle(viewExportacao.FocusedRowHandle))
                    throw new Exception("Não há linha selecionada");

                var controleDeExportacao = viewExportacao.GetFocusedRow() as ControleDeExportacaoIndireta;

                if (controleDeExportacao is null)
                    throw new Exception("Não há configuração selecionada");

                if (!this.ConfirmQuertion("Deseja remover a configuração selecionada?"))
                    return;

                // Removal is done by setting the record state to Removed and passing it to Save,
                // not by a separate delete call.
                controleDeExportacao.StateRecord = Nampula.DI.eState.Removed;

                DBTaxOne.Save(controleDeExportacao);

                Listar();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void btnEditar_Click(object sender, EventArgs e)
        {
            try
            {
                if (!viewExportacao.IsValidRowHandle(viewExportacao.FocusedRowHandle))
                    throw new Exception("Não há linha selecionada");

                if (!(viewExportacao.GetFocusedRow() is ControleDeExportacaoIndireta controleDeExportacao))
                    throw new Exception("Não há linha selecionada");

                // The dialog receives the focused object itself; this handler does not save it and
                // only reloads the grids when the dialog returns OK.
                using(var form = new DadosDaExportacaoForm(controleDeExportacao))
                {
                    if (form.ShowDialog(this) != DialogResult.OK)
                        return;
                }

                Listar();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void novaUtilizacaoBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Same flow as novoBtn_Click: the created object is replaced by the dialog's
                // utilization, and a cancel saves nothing.
                var utilizacao = (UtilizacoesDaExportacaoIndireta)DBTaxOne.CreateObject<TaxOne.DI.DeclaracaoExportacoes.UtilizacoesDaExportacaoIndireta>();

                using (var form = new UtilizacaoDeExportacaoForm())
                {
                    if (form.ShowDialog(this) != DialogResult.OK)
                        return;

                    utilizacao = form._utilizacao;
                }

                DBTaxOne.Save(utilizacao);

                Listar();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void removerUtilizacaoBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Same checks as removerBtn_Click, applied to the utilization grid.
                if (!viewUtilizacao.IsValidRowHandle(viewUtilizacao.FocusedRowHandle))
                    throw new Exception("Não há linha selecionada");

                var utilizacao = viewUtilizacao.GetFocusedRow() as UtilizacoesDaExportacaoIndireta;

                if (utilizacao is null)
                    throw new Exception("Não há configuração selecionada");

                if (!this.ConfirmQuertion("Deseja remover a configuração selecionada?"))
                    return;

                utilizacao.StateRecord = Nampula.DI.eState.Removed;

                DBTaxOne.Save(utilizacao);

                Listar();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void Listar()
        {
            try
            {
                // Clearing DataSource first makes the grid bind to the newly loaded list; the
                // empty key array applies no filter, so all records are loaded.
                grdExportacao.DataSource = null;
                grdExportacao.DataSource = DBTaxOne.GetAll<ControleDeExportacaoIndireta>(new KeyValuePair<string, object>[0]);
                viewExportacao.BestFitColumns();

                grdUtilizacao.DataSource = null;
                grdUtilizacao.DataSource = DBTaxOne.GetAll<UtilizacoesDaExportacaoIndireta>(new KeyValuePair<string, object>[0]);
                viewUtilizacao.BestFitColumns();
            }
            catch (Exception ex)
            {
                // Load errors are shown rather than rethrown, so the constructor still finishes
                // when listing fails.
                ShowMessageError(ex, false);
            }
        }

        void cmdOk_Click(object sender, EventArgs e)
        {
            try
            {
                // In OK mode nothing has changed, so the form closes with DialogResult OK without
                // saving.
                if (this.FormMode == Nampula.UI.BoFormMode.fm_OK_MODE)
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                    return;
                }

                // Control values are copied into _parametros before choosing Add or Update by its
                // StateRecord, New meaning no stored record yet.
                this.FillClass();

                if (this._parametros.StateRecord == eState.New)
                    this._parametros.Add();
                else
                    this._parametros.Update();

                // The parameters are reloaded after saving, and the mode is reset so a second OK
                // click closes the form.
                _parametros = ParametrosDaExportacaoIndireta.ObterParametros();
                UpdateFormMode(cmdOk, Nampula.UI.BoFormMode.fm_OK_MODE);
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void cancelarBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Closes with DialogResult Cancel; parameter edits not confirmed with OK are not
                // saved.
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void btnLog_Click(object sender, EventArgs e)
        {
            try
            {
                if (!viewExportacao.IsValidRowHandle(viewExportacao.FocusedRowHandle))
                    throw new Exception("Não há linha selecionada");

                var controleDeExportacao = viewExportacao.GetFocusedRow() as ControleDeExportacaoIndireta;

                if (controleDeExportacao is null)
                    throw new Exception("Não há configuração selecionada");

                // The focused record is queried again by its Id; an empty result raises an error,
                // otherwise the first match goes to the change-log form.
                var result = DBTaxOne.GetAll<ControleDeExportacaoIndireta>(new KeyValuePair<string, object>(ControleDeExportacaoIndireta.FieldsName.Id, controleDeExportacao.Id));

                if (result.Count == 0)
                    throw new Exception("Não existe alterações.");

                ShowChangeLogForm(result.FirstOrDefault());

            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Sobe o formulário com as alterações feitas bem como seus respectivos autores
        /// </summary>        
        private void ShowChangeLogForm(ControleDeExportacaoIndireta tableAdapter)
        {
            // Opened with Show, so the log window does not block this form.
            ChangeLogForm oForm = new ChangeLogForm(tableAdapter);
            oForm.Show();
        }

        private void ShowChangeLogParamForm(ParametrosDaExportacaoIndireta tableAdapter)
        {
            ChangeLogForm oForm = new ChangeLogForm(tableAdapter);
            oForm.Show();
        }

        private void logParamBtn_Click(object sender, EventArgs e)
        {
            // Passes the current _parametros instance, the one loaded at startup or after the last
            // save.
            ShowChangeLogParamForm(_parametros);
        }
        #endregion
    }
}
