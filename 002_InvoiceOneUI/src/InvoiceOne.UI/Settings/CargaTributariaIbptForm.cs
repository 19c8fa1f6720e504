/*
 * Shows the IBPT tax burden rows stored in the database in a grid grouped by UF, colors them by
 * expiry, and replaces the rows of chosen states by importing CSV files on a background worker.
 * The constructor formats the grid and loads all rows, and the Shown event then warns about
 * expired ones. The Importar menu item reads the file names, takes a UF from each, asks for
 * confirmation and deletes the loaded rows of those UFs. It then starts importExelWorker, whose
 * DoWork passes the files to the import controller. RunWorkerCompleted reloads the grid and
 * reports cancellation, error or success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Helpers;
using InvoiceOne.UI.Services;
using InvoiceOne.UI.Settings.Excel;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using TaxOne.Tipos;
using DevExpress.Data;
using InvoiceOne.DI.Settings;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using System.Text.RegularExpressions;
using static InvoiceOne.DI.Settings.CargaTributariaIbpt;

namespace InvoiceOne.UI.Settings
{
    public partial class CargaTributariaIbptForm : Nampula.UI.Form
    {
        /// <summary>
        /// Holds the last list loaded from the database; it is both the grid's data source and the
        /// list checked for expired rows when the form is shown.
        /// </summary>
        List<CargaTributariaIbpt> _ibpt = new List<CargaTributariaIbpt>();
        GridViewEditable<CargaTributariaIbpt> _gridViewEdit;
        SqlTableAdpterHelper sqlTableAdpter = new SqlTableAdpterHelper();
        /// <summary>
        /// Built around importExelWorker, so the import itself runs on that worker's background
        /// thread.
        /// </summary>
        ControleDeImportacaoExcelIbpt _controleDeImportacaoExel;
        StatusDoProgressoForm _formularioStatusDoProgresso;

        public CargaTributariaIbptForm()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the worker component only exists after it.
            _controleDeImportacaoExel = new ControleDeImportacaoExcelIbpt(importExelWorker);
            FormatControls();
            FillAll();
        }
        private void FormatControls()
        {
            // FormatGrid creates the columns from the entity's column list; every Columns[...]
            // lookup below depends on it.
            GridViewExtension.FormatGrid(cargaTribView, new CargaTributariaIbpt().Collumns);
            cargaTribView.BestFitColumns();
            cargaTribView.OptionsCustomization.AllowGroup = true;
            cargaTribView.OptionsBehavior.AllowFixedGroups = DevExpress.Utils.DefaultBoolean.True;
            cargaTribView.Columns[CargaTributariaIbpt.FieldsName.Id].Visible = false;

            cargaTribView.PopupMenuShowing += (s, e) =>
            {
                e.Allow = false;
            };

            // Row deletion is blocked both in the view and by hiding the navigator's Remove
            // button; rows are only removed through the import's delete by UF.
            cargaTribView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            cargaTribView.GridControl.EmbeddedNavigator.Buttons.Remove.Visible = false;
            cargaTribView.Columns[CargaTributariaIbpt.FieldsName.UF].OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.True;
            // GroupIndex 0 makes UF the first and only grouping level.
            cargaTribView.Columns[CargaTributariaIbpt.FieldsName.UF].GroupIndex = 0;
            cargaTribView.Columns[CargaTributariaIbpt.FieldsName.Descricao].Visible = false;
            cargaTribView.CustomColumnDisplayText += View_CustomColumnDisplayText;
            // The Importar action lives in this menu, which btnExcel_Click opens at the cursor.
            btnExcel.ContextMenuStrip = new ContextMenuStrip();
            btnExcel.ContextMenuStrip.Items.Add("Importar", Properties.Resources.Excel, ImportarCargaTrib);
        }
        /// <summary>
        /// Builds a rule for the VigenciaFim column that matches dates before today, so a value of
        /// yesterday matches while today itself does not.
        /// </summary>
        private GridFormatRule CriarRegraFormatacaoGrid()
        {
            var formatConditionRuleValue = new FormatConditionRuleValue();
            formatConditionRuleValue.Condition = FormatCondition.Less;
            formatConditionRuleValue.Value1 = DateTime.Today;
            formatConditionRuleValue.Appearance.Options.UseBackColor = true;
            formatConditionRuleValue.Appearance.ForeColor = Color.Tomato;
            formatConditionRuleValue.CreateInstance();
            var gridFormatRule = new GridFormatRule
            {
                Column = cargaTribView.Columns[CargaTributariaIbpt.FieldsName.VigenciaFim],
                Rule = formatConditionRuleValue
            };
            return gridFormatRule;
        }
        private void View_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // Only the four tax-rate columns are reformatted; a non-null value goes through
            // FormatDecimalHelp with 2 and gets a "%" suffix, while nulls keep the default text.
            if (e.Column.FieldName == CargaTributariaIbpt.FieldsName.TribFedNacionais ||
                e.Column.FieldName == CargaTributariaIbpt.FieldsName.TribFedImportado ||
                e.Column.FieldName == CargaTributariaIbpt.FieldsName.TribEstadual ||
                e.Column.FieldName == CargaTributariaIbpt.FieldsName.TribMunicipal)
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.To<decimal>().FormatDecimalHelp(2).ToString() + "%";
                }
            }
        }
        void ImportarCargaTrib(object sender, EventArgs e)
        {
            try
            {
                // A new progress form bound to the same worker is created on each import attempt.
                _formularioStatusDoProgresso = new StatusDoProgressoForm(importExelWorker);
                string[] diretorios;
                string[] ufs;

                using (var OpenFileDialogForm = new OpenFileDialog() { Filter = "Excel Worksheets | *.csv", Title = "Arquivo Excel" })
                {
                    OpenFileDialogForm.Multiselect = true;

                    if (OpenFileDialogForm.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    diretorios = OpenFileDialogForm.FileNames;
                    // The UFs come from the file names without folders; ObterUfs may throw, which
                    // the catch below shows as an error.
                    ufs = ObterUfs(OpenFileDialogForm.SafeFileNames);
                }

                // The import stops if the answer is not Yes or no file was chosen.
                if (NegarAcao("Deseja efetuar a importação a partir da planilha corrigida?") || diretorios.IsEmpty())
                {
                    return;
                }

                // The rows of the imported UFs are deleted before the worker starts, so the import
                // replaces those states' data. The two grid calls after RunWorkerAsync run at
                // once, not after the import; the reload happens in RunWorkerCompleted.
                ExcluirCargasTributariasAtuais(ufs);
                importExelWorker.RunWorkerAsync(new DadosDeImportacao { Diretorios = diretorios, Ufs = ufs });
                cargaTribView.BestFitColumns();
                cargaTribView.ClearSelection();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
                return;
            }
        }
        private void ExcluirCargasTributariasAtuais(string[] ufs)
        {
            // Works on the list bound to the grid, not a fresh query. Only UFs present in both the
            // loaded rows and the file names are deleted. For example, loaded SP and RJ with files
            // for SP and MG delete only SP. With no overlap nothing is deleted.
            var cargasIbpt = cargatribGrid.DataSource as List<CargaTributariaIbpt>;
            var ufsBrasileiras = cargasIbpt.GroupBy(c => c.UF).Select(x => x.Key).ToList();
            var ufsCorrigidas = ufsBrasileiras.Where(c => ufs.ToList().Exists(x => x == c)).ToList();

            if (ufsCorrigidas.IsEmpty())
            {
                return;
            }

            sqlTableAdpter.ExcluirPorCampo<CargaTributariaIbpt>(cargasIbpt, FieldsName.UF, ufsCorrigidas);
        }
        private string[] ObterUfs(string[] safeFileNames)
        {
            ValidarUf(safeFileNames);
            var ufs = new List<string>();

            foreach (var ubrasil in safeFileNames)
            {
                // The lookbehind takes the two capital letters right after "Tax", so
                // "TabelaIBPTaxSP.csv" yields "SP". Names without that pattern add nothing, so the
                // UF array can be shorter than the file list.
                Regex regex = new Regex(@"(?<=Tax)[A-Z]{2}");
                Match match = regex.Match(ubrasil);
                if (match.Success)
                {
                    ufs.Add(match.Value);
                };
            };

            return ufs.ToArray();
        }
        private void ValidarUf(string[] diretorios)
        {
            // Names matching this pattern are accepted. For any other name, the value read from
            // the match is looked up among the state abbreviations of CodigoDoEstado, and when it
            // is absent the exception below aborts the whole import.
            string pattern = @"TabelaIBPTax[A-Z]{2}";
            var ufsBrasileiras = CodigoDoEstado.codigosESiglas.Values.ToList();

            foreach (var diretorio in diretorios)
            {
                Match match = Regex.Match(diretorio, pattern);
                if (match.Success)
                {
                    continue;
                }

                string value = match.Groups[1].Value;

                if (!ufsBrasileiras.Contains(value))
                {
                    throw new Exception("Não foi possível reconhecer o estado, por favor, verifique se o nome do arquivo inicia com a seguinte nomenclatura: TabelaIBPTaxZZ,onde ZZ representa a sigla do estado.");
                }
            }
        }
        private void btnExcel_Click(object sender, EventArgs e)
        {
            try
            {
                btnExcel.ContextMenuStrip.Show(Cursor.Position);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
                return;
            }
        }
        private bool NegarAcao(string mensagem)
        {
            // Any result other than Yes counts as a refusal.
            return MessageBox(mensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes;
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
                return;
            }
        }
        private void cmdOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Outside update mode, OK closes the form with DialogResult.OK. In update mode it
                // reloads the data and puts the button back in OK mode.
                if (FormMode != Nampula.UI.BoFormMode.fm_UPDATE_MODE)
                {
                    DialogResult = DialogResult.OK;
                    this.Close();
                    return;
                }

                FillAll();
                UpdateFormMode(cmdOk, Nampula.UI.BoFormMode.fm_OK_MODE);
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
                return;
            }
        }
        private void FillAll()
        {
            // Clearing the data source first makes the grid rebind to the newly loaded list.
            cargatribGrid.DataSource = null;
            WaitingStatusHelper.WaintigFor(() =>
            {
                CarregarCargaTribIbpt();
            }, "Aguarde um instante, carregando as informações da cargar tributárias IBPT ...");
            // Re-applies the UF grouping after the rebinding.
            cargaTribView.Columns[CargaTributariaIbpt.FieldsName.UF].Group();

            GridFormatRule gridFormatRule = CriarRegraFormatacaoGrid();

            cargaTribView.FormatRules.Add(gridFormatRule);
            cargaTribView.RowStyle += (s, e) =>
            {
                // Negative handles are group rows, except the new-item row, which is also negative
                // and is skipped. A group row whose VigenciaFim value is a date gets light coral
                // when that date is before today and green otherwise.
                if (e.RowHandle < 0 && e.RowHandle != GridControl.NewItemRowHandle)
                {
                    var value = cargaTribView.GetGroupRowValue(e.RowHandle, cargaTribView.Columns[CargaTributariaIbpt.FieldsName.VigenciaFim]) as DateTime?;
                    if (value != null && value is DateTime)
                    {
                        bool expirou = value < DateTime.Today;
                        if (expirou)
                        {
                            e.Appearance.ForeColor = Color.FromArgb(50, 50, 50);
                            e.Appearance.BackColor = Color.LightCoral;
                        }
                        else
                        {
                            e.Appearance.ForeColor = Color.FromArgb(50, 50, 50);
                            e.Appearance.BackColor = Color.FromArgb(38, 221, 128); ;
                        }
                    }
                }
            };
            cargaTribView.RefreshData();
            cargaTribView.BestFitColumns();
            ShowSucessfullMessage("Operação realizada com sucesso.");
        }
        private void VerifcarIbptExpirados()
        {
            // Compares with DateTime.Now, while the grid rule uses DateTime.Today. A row ending at
            // midnight today counts as expired here but is not colored by the grid rule.
            var ibptsVencidos = _ibpt.Where(c => c.VigenciaFim < DateTime.Now).ToList();

            if (ibptsVencidos.Any())
            {
                // Builds the warning from the distinct UFs joined with ", " and the earliest
                // expiry date among the expired rows, formatted as day, month, year.
                var ufsVencidas = ibptsVencidos.GroupBy(c => c.UF).Select(g => g.Key).ToList();
                var concatenado = string.Join(", ", ufsVencidas);
                var vigencia = ibptsVencidos.OrderBy(c => c.VigenciaFim).First().VigenciaFim.ParseToFormatdd_MM_YYYY();
                var mensagem = "Existem cargas tributárias das Ufs: " + concatenado + " que expiraram apartir de " + vigencia;
                MessageBox(mensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        private void CarregarCargaTribIbpt()
        {
            // Runs inside the waiting helper. It replaces _ibpt with every row from the database
            // and binds that list to the grid.
            _ibpt = DBInvOne.GetAll<CargaTributariaIbpt>();
            cargatribGrid.DataSource = _ibpt;
        }
        private void importExelWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The argument is the DadosDeImportacao passed to RunWorkerAsync. e.Cancel records
                // whether cancellation was requested by the time the import returned.
                var dadosDeImportacao = e.Argument as DadosDeImportacao;
                _controleDeImportacaoExel.IniciarImportacao(dadosDeImportacao);
                e.Cancel = importExelWorker.CancellationPending;
            }
            catch (Exception ex)
            {
                // Rethrowing lets BackgroundWorker hand the exception to RunWorkerCompleted
                // through e.Error.
                _formularioStatusDoProgresso = null;
                throw;
            }
        }
        private void importExelWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_formularioStatusDoProgresso != null)
                {
                    _formularioStatusDoProgresso = null;
                }

                // The reload comes before the outcome is checked, so even after a cancel or error
                // the grid shows what the database now holds, including the rows already deleted
                // for the imported UFs.
                FillAll();

                if (e.Cancelled)
                {
                    MessageBox("O processo de importação foi cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                if (e.Error != null)
                {
                    ShowMessageError(e.Error);
                    return;
                }

                ShowSucessfullMessage("Operação realizada com sucesso.");
                ShowSucessfullMessage("Processo de importação foi finalizado");
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
        private void CargaTributariaIbptForm_Shown(object sender, EventArgs e)
        {
            // Runs on Shown, after the constructor loaded _ibpt, so the warning appears over the
            // visible form.
            VerifcarIbptExpirados();
        }
    }
}
