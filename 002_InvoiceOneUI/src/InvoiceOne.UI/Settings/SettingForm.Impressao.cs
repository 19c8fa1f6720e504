/*
 * Sets up and fills a DevExpress grid of per-company print settings, and drives the settings
 * form's show/hide rules for printing, DANFE export, cancellation-deadline and RTC options.
 * PreencherConfiguracaoDeImpressora binds a BindingList of ConfiguracaoDeImpressao for the focused
 * company to ImpressaoGrid. FormatarGridImpressora builds that grid's columns, editors and
 * handlers, and the add and remove buttons then change the bound list. Rows added through the grid
 * get the focused company's id from the list's AddingNew handler. The CheckedChanged handlers copy
 * a check box state into the Visible flag of dependent controls, and most wrap this in a try/catch
 * that reports through ShowMessageError.
 */
namespace InvoiceOne.UI.Settings
{
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;
    using InvoiceOne.DI;
    using InvoiceOne.DI.ApiRest;
    using InvoiceOne.DI.Companies;
    using InvoiceOne.DI.Impressao.Impressora;
    using InvoiceOne.DI.Settings;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Windows.Forms;
    using TaxOne.Tipos;
    using Nampula.DI;
    using Nampula.UI;
    using Nampula.UI.Helpers.Extentions;

    public partial class SettingForm : Nampula.UI.Form
    {
        /// <summary>
        /// Rebuilds the print-settings grid from scratch: it clears the columns, adds an unbound
        /// button column, formats the bound fields, then swaps in custom editors and wires the
        /// print-dialog and cell-change handlers. Each call subscribes those handlers again, so
        /// calling this more than once makes each handler run once per call.
        /// </summary>
        private void FormatarGridImpressora()
        {
            ImpressaoView.Columns.Clear();
            // Field names that SetEditable unlocks further down; they match the columns passed to
            // FormatGrid.
            List<string> fieldNamesToEdit = new()
            {
                ConfiguracaoDeImpressao.FieldsName.NomeImpressora,
                ConfiguracaoDeImpressao.FieldsName.ImpressoraPdf,
                ConfiguracaoDeImpressao.FieldsName.CaminhoImpressoraPdf,
                ConfiguracaoDeImpressao.FieldsName.QuantidadePagina,
                ConfiguracaoDeImpressao.FieldsName.ModeloDocumento,
                ConfiguracaoDeImpressao.FieldsName.Agrupar,
                ConfiguracaoDeImpressao.FieldsName.Serie,
                ConfiguracaoDeImpressao.FieldsName.Prioridade,
                ConfiguracaoDeImpressao.FieldsName.Prioridade
            };
            var tableAdapter = DBInvOne.CreateObject<ConfiguracaoDeImpressao>();
            // Columns are taken by name from the table adapter's metadata, and FormatGrid turns
            // this collection into grid columns.
            var fields = new TableAdapterFieldCollection()
            {
                tableAdapter.Collumns[ConfiguracaoDeImpressao.FieldsName.NomeImpressora],
                tableAdapter.Collumns[ConfiguracaoDeImpressao.FieldsName.ImpressoraPdf],
                tableAdapter.Collumns[ConfiguracaoDeImpressao.FieldsName.CaminhoImpressoraPdf],
                tableAdapter.Collumns[ConfiguracaoDeImpressao.FieldsName.QuantidadePagina],
                tableAdapter.Collumns[ConfiguracaoDeImpressao.FieldsName.ModeloDocumento],
                tableAdapter.Collumns[ConfiguracaoDeImpressao.FieldsName.Agrupar],
                tableAdapter.Collumns[ConfiguracaoDeImpressao.FieldsName.Serie],
                tableAdapter.Collumns[ConfiguracaoDeImpressao.FieldsName.Prioridade]
            };

            // TextEditStyles.Disable leaves only the ellipsis button usable, so this column can't
            // be typed into and the printer name is set through the dialog.
            var repositoryBtn = new RepositoryItemButtonEdit();
            repositoryBtn.Buttons[0].Caption = "Selecionar Impressora";
            repositoryBtn.Buttons[0].Kind = ButtonPredefines.Ellipsis;
            repositoryBtn.TextEditStyle = TextEditStyles.Disable;

            // Added before FormatGrid runs, and moved to visible index 1 once all the columns
            // exist.
            var colBtn = new DevExpress.XtraGrid.Columns.GridColumn()
            {
                Caption = "Selecionar Impressora",
                FieldName = "BtnImpressaora",
                Visible = true,
                ColumnEdit = repositoryBtn
            };

            ImpressaoView.Columns.Add(colBtn);

            ImpressaoView.FormatGrid(fields);
            // Enables editing on every column, including the button column, because its ellipsis
            // button can't be clicked in a read-only cell.
            ImpressaoView.Columns.ForEach(x =>
            {
                x.OptionsColumn.AllowEdit = true;
                x.OptionsColumn.ReadOnly = false;
                x.RealColumnEdit.ReadOnly = false;
            });
            ImpressaoView.SetEditable(fieldNamesToEdit, true);
            repositoryBtn.ButtonClick += new ButtonPressedEventHandler((s, e) =>
            {
                // A negative focused handle means no data row, such as the new-item row or a group
                // row, so the dialog is not opened.
                var rowIndex = ImpressaoView.FocusedRowHandle;
                if (rowIndex >= 0)
                {
                    if (ImpressaoView.GetRow(rowIndex) is ConfiguracaoDeImpressao row)
                    {
                        using var pd = new PrintDialog();
                        pd.AllowSomePages = false;
                        pd.AllowCurrentPage = false;
                        pd.AllowSelection = false;
                        pd.ShowHelp = false;
                        pd.ShowNetwork = true;
                        // Only an OK result writes back, and cancelling keeps the row as it was.
                        // The dialog's printer name, copy count and collate flag go to
                        // NomeImpressora, QuantidadePagina and Agrupar.
                        if (pd.ShowDialog() == DialogResult.OK)
                        {
                            row.NomeImpressora = pd.PrinterSettings.PrinterName;
                            row.QuantidadePagina = pd.PrinterSettings.Copies;
                            row.Agrupar = pd.PrinterSettings.Collate;
                            // The object was changed directly rather than through an editor, so
                            // RefreshRow is needed to redraw the row with the new values.
                            ImpressaoView.RefreshRow(rowIndex);
                            ImpressaoView.BestFitColumns();
                        }
                    }
                }
            });
            // Shows a caption but stores a number in ModeloDocumento: choosing NF-e stores 55,
            // NFC-e stores 65 and the blank item stores 0.
            var repositoryItemImageComboBoxTipoDeOperacao = new RepositoryItemImageComboBox();
            repositoryItemImageComboBoxTipoDeOperacao.Items.Add(new ImageComboBoxItem("NF-e", 55, -1));
            repositoryItemImageComboBoxTipoDeOperacao.Items.Add(new ImageComboBoxItem("NFC-e", 65, -1));
            repositoryItemImageComboBoxTipoDeOperacao.Items.Add(new ImageComboBoxItem("", 0, -1));
            // DisableTextEditor limits the cell to the listed items, with no free typing.
            repositoryItemImageComboBoxTipoDeOperacao.TextEditStyle = TextEditStyles.DisableTextEditor;

            // These check editors map the Agrupar and ImpressoraPdf cells to plain true/false
            // values.
            var repositoryItemCheckEditAgrupar = new RepositoryItemCheckEdit() { ValueChecked = true, ValueUnchecked = false };
            var repositoryItemCheckEditImprimirPDF = new RepositoryItemCheckEdit() { ValueChecked = true, ValueUnchecked = false };
            var _repositoryItemImageComboBoxPrioridade = new RepositoryItemImageComboBox();

            // Adds one item per PrioridadeImpressaoEnum member, showing its description and
            // storing its integer value in Prioridade.
            foreach (PrioridadeImpressaoEnum item in Enum.GetValues(typeof(PrioridadeImpressaoEnum)))
            {
                _repositoryItemImageComboBoxPrioridade.Items.Add(new ImageComboBoxItem(item.GetDescription(), (int)item, -1));
            }
            ImpressaoGrid.RepositoryItems.Add(repositoryItemImageComboBoxTipoDeOperacao);
            ImpressaoGrid.RepositoryItems.Add(repositoryBtn);
            ImpressaoGrid.RepositoryItems.Add(repositoryItemCheckEditAgrupar);
            ImpressaoGrid.RepositoryItems.Add(repositoryItemCheckEditImprimirPDF);

            ImpressaoView.Columns[ConfiguracaoDeImpressao.FieldsName.ModeloDocumento].ColumnEdit = repositoryItemImageComboBoxTipoDeOperacao;
            ImpressaoView.Columns[ConfiguracaoDeImpressao.FieldsName.Agrupar].ColumnEdit = repositoryItemCheckEditAgrupar;
            ImpressaoView.Columns[ConfiguracaoDeImpressao.FieldsName.ImpressoraPdf].ColumnEdit = repositoryItemCheckEditImprimirPDF;
            ImpressaoView.Columns[ConfiguracaoDeImpressao.FieldsName.Prioridade].ColumnEdit = _repositoryItemImageComboBoxPrioridade;
            // The button column is looked up by its field name, so it lands at position 1 after
            // FormatGrid has placed the bound columns.
            ImpressaoView.Columns[colBtn.FieldName].VisibleIndex = 1;
            ImpressaoView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler((object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e) =>
            {
                // Commits the edited value to the bound ConfiguracaoDeImpressao before
                // SetUpdateModeIfNoAdd is called.
                ImpressaoView.UpdateCurrentRow();
                SetUpdateModeIfNoAdd();
            });
            ImpressaoView.OptionsBehavior.Editable = true;
            ImpressaoView.BestFitColumns();

        }

        /// <summary>
        /// AddNewRow goes through the bound BindingList, whose AddingNew handler from
        /// PreencherConfiguracaoDeImpressora creates the object with the focused company's
        /// IdCompania. UpdateCurrentRow then commits the new row to the list.
        /// </summary>
        private void AddConfigImpressaoBtn_Click(object sender, EventArgs e)
        {
            ImpressaoView.AddNewRow();
            ImpressaoView.UpdateCurrentRow();
            ImpressaoView.RefreshEditor(true);
            ImpressaoView.BestFitColumns();
        }

        private void RemoverImpressaoBtn_Click(object sender, EventArgs e)
        {
            // With no selection, the thrown exception ends the handler before the confirmation
            // prompt is shown.
            var rows = ImpressaoView.GetRowsSelected<ConfiguracaoDeImpressao>() ?? throw new Exception("Selecione alguma configuração para exclusão");
            if (MessageBox("Deseja realmente excluir a configuração selecionada?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            var bindingList = ImpressaoGrid.DataSource as BindingList<ConfiguracaoDeImpressao>;
            // Each selected row's own Remove is called and the row is dropped from the bound list.
            // The grid is then refreshed so it shows the shorter list.
            rows.ForEach(x => { x.Remove(); bindingList.Remove(x); });
            ImpressaoGrid.RefreshDataSource();
        }

        private void PreencherConfiguracaoDeImpressora()
        {
            // Without a focused company row, the grid keeps its current data source.
            if (viewCompany.GetFocusedRow() is not DataRowView selectedCompanyRow)
            {
                return;
            }
            var id = selectedCompanyRow[CompanySource.FieldsName.Id].To<int>();
            // A null result from ObterConfiguracaoPorCompania becomes an empty list, so the grid
            // is always bound and rows can still be added.
            var bindingList = new BindingList<ConfiguracaoDeImpressao>(
                _AuxiliarDeImpressao.ObterConfiguracaoPorCompania(id)
                ?? new List<ConfiguracaoDeImpressao>());
            // Reads the focused company when the row is created, not the id read above, so a new
            // row takes whichever company is focused at that moment.
            bindingList.AddingNew += new AddingNewEventHandler((sender, e) =>
            {
                var idCompany = viewCompany.GetFocusedDataRow()[CompanySource.FieldsName.Id].To<int>();
                e.NewObject = new ConfiguracaoDeImpressao() { IdCompania = idCompany };
            });

            ImpressaoGrid.DataSource = bindingList;

        }
        /// <summary>
        /// One check box drives three controls: the add button, the grid and the remove button are
        /// shown or hidden together.
        /// </summary>
        private void chckHabilitarImpressaoAuto_CheckedChanged(object sender, EventArgs e) => AddConfigImpressaoBtn.Visible = ImpressaoGrid.Visible = RemoverImpressaoBtn.Visible = chckHabilitarImpressaoAuto.Checked;

        private void chsPathToDanfeLote_Click(object sender, EventArgs e)
        {

            try
            {
                FolderBrowserDialog folderDialog = new FolderBrowserDialog();
                // The dialog opens at the path already in the field, and only OK replaces it.
                folderDialog.SelectedPath = pathExportacaoLoteDanfeEdit.Text;

                if (folderDialog.ShowDialog(this) == DialogResult.OK)
                {
                    pathExportacaoLoteDanfeEdit.Text = folderDialog.SelectedPath;
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void IsSendMailToCarrierCheckBox_CheckedChanged(object sender, EventArgs e) => chckEnviarEmailSeparadoTransportadora.Visible = IsSendMailToCarrierCheckBox.Checked;
        private void validarPrazoDeCancelamentoCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The deadline label, the deadline edit and the out-of-deadline check box all
                // follow this check box.
                validarPrazoDeCancelamentoStr.Visible = validarPrazoDeCancelamentoEdit.Visible = validarPrazoDeCancelamentoCheckBox.Checked;
                NaoCancelForaPrazoCheckBox.Visible = validarPrazoDeCancelamentoCheckBox.Checked;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void hablitarDeterminacaoCstCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The licence button needs both this CST check box and the RTC check box to be
                // checked. The RTC handler below applies the same rule, so a change to either box
                // keeps the button in step.
                reformaFastLicensaBtn.Visible = considerarNotaTecnica2025002RTCCheck.Checked && hablitarDeterminacaoCstCheckBox.Checked;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void reformaFastLicensaBtn_Click(object sender, EventArgs e)
        {
            try
            {
                var oSettingCompany  = GetSettingCompany();
                // A false result means no licence was found. The thrown message, with the company
                // name and MensagemLicenciamento, is shown by the catch below.
                var key = LicenciamentoExtentions.VerificarLicenciamentoReformaFast(oSettingCompany, false);
                if (!key)
                {
                    throw new Exception($"Licenciamento não encontrado para a empresa {oSettingCompany.CompanyName}\n{oSettingCompany.MensagemLicenciamento}");
                }
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void considerarNotaTecnica2025002RTCCheck_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Chained assignment: every control listed here, including the CST check box,
                // takes the RTC check box state.
                infoComplRtLbl.Visible =
                refTribLblRt.Visible =
                considerarValorDoISCheck.Visible =
                considerarValorDoCBSCheck.Visible =
                considerarValorDoIBSCheck.Visible =
                vigenciaRtStr.Visible =
                validarExistenciaCclassCheckBox.Visible =
                 vigenciaRtEdit.Visible = hablitarDeterminacaoCstCheckBox.Visible = considerarNotaTecnica2025002RTCCheck.Checked;
                // Repeats the rule from the CST handler, so unchecking RTC also hides the licence
                // button.
                reformaFastLicensaBtn.Visible = considerarNotaTecnica2025002RTCCheck.Checked && hablitarDeterminacaoCstCheckBox.Checked;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void checkBoxUsarDanfeCustomizado_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The logo option is visible only while the custom DANFE check box is checked.
                checkBoxConsiderarLogomarcaDoUsuario.Visible = checkBoxUsarDanfeCustomizado.Checked;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the designer-created components and is disposed only on an explicit
            // Dispose, not from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
