/*
 * Drives a batch screen for financial reconciliation lines: the user picks a company, imports a
 * spreadsheet into pending lines, edits them in a grid, removes some, and generates events from
 * the checked ones. Choosing a company, importing, and reloading all go through
 * CarregarLinhasPendentes, which replaces the bound list. Each cell edit is saved at once, but
 * only while _suppressAutoSave is false, so a reload does not write rows back. Every database
 * write goes through _loteService inside a TransManager transaction, and the local list is changed
 * only after that transaction completes.
 */
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Events.Econf;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Properties;
using Nampula.DI;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TaxOne.DI.Excel;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Events
{
    /// <summary>
    /// Importação de planilha ECONF, edição das linhas pendentes e geração dos eventos na empresa selecionada.
    /// </summary>
    public partial class EconfGeracaoLoteForm : Nampula.UI.Form
    {
        private readonly EconfGeracaoLoteService _loteService = new EconfGeracaoLoteService();
        private readonly ImportadorDeExcel _importadorDeExcel = new ImportadorDeExcel();

        /// <summary>
        /// The grid's data source. CarregarLinhasPendentes replaces it with a new instance, so the
        /// grid must be rebound whenever it changes.
        /// </summary>
        private BindingList<EconfGeracaoLoteLinha> _linhas = new BindingList<EconfGeracaoLoteLinha>();
        /// <summary>
        /// True only while CarregarLinhasPendentes rebinds the grid, so cell-change events raised
        /// by the rebind are not saved.
        /// </summary>
        private bool _suppressAutoSave;

        public EconfGeracaoLoteForm()
        {
            // The designer controls must exist before FormatControls reaches them.
            InitializeComponent();
            FormatControls();
        }

        private void FormatControls()
        {
            FormatChooseCompany();
            FormatGrid();
        }

        private void FormatChooseCompany()
        {
            // Links the id field and the name field to a list of SettingCompany records, so a
            // company can be chosen by id or from the list.
            var cfl = new ChooseFromListHelper(txtCompanyId, txtCompanyName, new TableQuery(DBInvOne.CreateObject<SettingCompany>(), false), SettingCompany.FieldsName.CompanyId, SettingCompany.FieldsName.CompanyName, "Empresas");
            // Once a company record is found, the handler stores its id and loads that company's
            // pending lines. Errors are shown to the user rather than rethrown.
            cfl.AfterTryGetRecord += (s, e) =>
            {
                try
                {
                    var companyId = e.Record[SettingCompany.FieldsName.CompanyId].To<int>();
                    txtCompanyId.EditValue = companyId;
                    CarregarLinhasPendentes(companyId);
                }
                catch (Exception ex)
                {
                    ShowMessageError(ex);
                }
            };
        }

        private void FormatGrid()
        {
            LoteEconfView.FormatGrid(EconfGeracaoLoteService.ObterColunasDoGrid());
            LoteEconfView.OptionsSelection.MultiSelect = true;
            LoteEconfView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;

            // Id stays hidden, but it is still read by the auto-save and by removal.
            LoteEconfView.Columns["Id"].Visible = false;
            LoteEconfView.Columns["ProcessBatchId"].Visible = true;
            LoteEconfView.Columns["KeyNfe"].Visible = true;
            LoteEconfView.Columns["Serial"].Visible = true;

            // PaymentType and CardOperatorCode use string keys, while PaymentIndicator uses int
            // keys. The lookup shows the Value whose Key equals the cell value, so the key type
            // has to match the type the row holds. For example, an enum member with value 2 gives
            // Key "2" in the string lookups and Key 2 in the int one.
            ConfigurarLookUp(EventProcessEconfPag.FieldsName.PaymentType, Enum.GetValues(typeof(PaymentTypeEnum)).Cast<PaymentTypeEnum>()
                .Select(pt => new { Key = ((int)pt).ToString(), Value = pt.GetDescription() }));

            ConfigurarLookUp(EventProcessEconfPag.FieldsName.PaymentIndicator, Enum.GetValues(typeof(PaymentIndicatorEnum)).Cast<PaymentIndicatorEnum>()
                .Select(pi => new { Key = (int)pi, Value = pi.GetDescription() }));

            ConfigurarLookUp(EventProcessEconfPag.FieldsName.CardOperatorCode, Enum.GetValues(typeof(BandeiraCartaoEnum)).Cast<BandeiraCartaoEnum>()
                .Select(bd => new { Key = ((int)bd).ToString(), Value = bd.GetDescription() }));

            LoteEconfView.OptionsBehavior.Editable = true;
            // Only the columns the service lists as editable accept input; all other columns stay
            // read-only.
            LoteEconfView.SetEditable(EconfGeracaoLoteService.ColunasEditaveis.ToList(), true);
            LoteEconfView.CellValueChanged += LoteEconfView_CellValueChanged;

            // Binds the empty list, so the grid shows columns and no rows until a company is
            // chosen.
            LoteEconfGrid.DataSource = _linhas;
            LoteEconfView.BestFitColumns();
            LoteEconfGrid.RefreshDataSource();
        }

        /// <summary>
        /// fieldName must name a column created by FormatGrid; the lookup stores Key in the cell
        /// and displays Value.
        /// </summary>
        private void ConfigurarLookUp(string fieldName, object dataSource)
        {
            var col = LoteEconfView.Columns[fieldName];
            var repo = new RepositoryItemLookUpEdit()
            {
                DataSource = dataSource,
                ValueMember = "Key",
                DisplayMember = "Value"
            };
            col.ColumnEdit = repo;
        }

        private void BaixarModeloBtn_Click(object sender, EventArgs e)
        {
            try
            {
                using (var sfd = new SaveFileDialog())
                {
                    sfd.Filter = "Excel (*.xlsx)|*.xlsx";
                    sfd.Title = "Salvar modelo de importação ECONF";
                    sfd.FileName = "ECONF_Modelo_Importacao.xlsx";

                    // Cancelling leaves the method before the success message.
                    if (sfd.ShowDialog() != DialogResult.OK)
                        return;

                    // Writes the template bundled in the resources, replacing any file already at
                    // the chosen path.
                    File.WriteAllBytes(sfd.FileName, Resources.econf_modelo_importacao);
                }

                ShowSucessfullMessage("Modelo salvo com sucesso.");
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void ImportarExcelBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Checked before the dialog opens, so no file is chosen without a company.
                var companyId = ObterCompanyIdSelecionada();

                using (var ofd = new OpenFileDialog())
                {
                    ofd.Filter = "Excel (*.xlsx;*.xls)|*.xlsx;*.xls";
                    ofd.Title = "Importar conciliação financeira (ECONF)";
                    ofd.Multiselect = false;

                    if (ofd.ShowDialog() != DialogResult.OK)
                        return;

                    if (!File.Exists(ofd.FileName))
                        throw new FileNotFoundException("Arquivo não encontrado.", ofd.FileName);

                    var abas = _importadorDeExcel.LeituraDeArquivoExcel(ofd.FileName, false);
                    // Takes the first sheet whose name is not blank. A null result list, or null
                    // tables inside it, gives null here rather than an exception.
                    var dt = abas?.FirstOrDefault(t => !string.IsNullOrWhiteSpace(t?.TableName));
                    if (dt == null)
                        throw new Exception("Não foi possível ler a planilha (aba não encontrada).");

                    int importadas;
                    using (var tx = TransManager.GetTrans())
                    {
                        // The reported count is taken from the import itself. If the import
                        // throws, Complete is skipped and the error message is shown instead.
                        importadas = _loteService.ImportarPlanilha(companyId, dt);
                        tx.Complete();
                    }

                    // Reloads from the database rather than appending, so the grid shows every
                    // pending line for the company, including lines imported earlier.
                    CarregarLinhasPendentes(companyId);
                    ShowSucessfullMessage($"Importação concluída. Linhas importadas: {importadas}.");
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void RemoverSelecionadosBtn_Click(object sender, EventArgs e)
        {
            try
            {
                var selecionadas = LoteEconfView.GetRowsSelected<EconfGeracaoLoteLinha>();
                if (selecionadas.Count == 0)
                    throw new Exception("Selecione uma ou mais linhas para remover.");

                using (var tx = TransManager.GetTrans())
                {
                    // Lines are deleted by Id. The grid list is updated only after the transaction
                    // completes, so a failed delete leaves the grid unchanged.
                    _loteService.Remover(selecionadas.Select(x => x.Id));
                    tx.Complete();
                }

                // Iterates over a copy of the selection while removing items from the bound list.
                foreach (var l in selecionadas.ToList())
                    _linhas.Remove(l);

                LoteEconfGrid.RefreshDataSource();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void CarregarLinhasPendentes(int companyId)
        {
            _suppressAutoSave = true;
            try
            {
                // Replaces the list wholesale; lines that were on screen and not saved are
                // dropped.
                _linhas = new BindingList<EconfGeracaoLoteLinha>(_loteService.ListarPendentes(companyId));
                LoteEconfGrid.DataSource = _linhas;
                LoteEconfGrid.RefreshDataSource();
            }
            finally
            {
                // Runs even if loading fails, so later edits are saved again.
                _suppressAutoSave = false;
            }
        }

        private void LoteEconfView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (_suppressAutoSave || e.Column == null)
                return;

            try
            {
                var linha = LoteEconfView.GetRow(e.RowHandle) as EconfGeracaoLoteLinha;
                // Lines with an Id of zero or less have no stored record to update, so they are
                // skipped.
                if (linha == null || linha.Id <= 0)
                    return;

                var companyId = txtCompanyId.EditValue.To<int>();
                // Unlike ObterCompanyIdSelecionada, a missing company skips the save silently,
                // because this handler runs on every edit.
                if (companyId == 0) return;

                // Adjusts the line for the edited field and its new value before saving, so the
                // whole normalized line is written.
                _loteService.NormalizarLinhaAposEdicao(linha, e.Column.FieldName, e.Value);
                using (var tx = TransManager.GetTrans())
                {
                    _loteService.AtualizarLinha(companyId, linha);
                    tx.Complete();
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void GerarEconfBtn_Click(object sender, EventArgs e)
        {
            try
            {
                var companyId = ObterCompanyIdSelecionada();
                // An empty selection is not checked here; it is passed to the service as is.
                var selecionadas = LoteEconfView.GetRowsSelected<EconfGeracaoLoteLinha>();

                int eventosCriados;
                using (var tx = TransManager.GetTrans())
                {
                    eventosCriados = _loteService.GerarEconf(companyId, selecionadas);
                    tx.Complete();
                }

                // Lines used for generation leave the grid only after the transaction completes.
                foreach (var l in selecionadas.ToList())
                    _linhas.Remove(l);

                LoteEconfGrid.RefreshDataSource();
                ShowSucessfullMessage($"Geração concluída. Eventos criados: {eventosCriados}.");
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void FecharBtn_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Gives the company id from the id field. A value of 0 stops the calling action with a
        /// message asking the user to pick a company.
        /// </summary>
        private int ObterCompanyIdSelecionada()
        {
            var companyId = txtCompanyId.EditValue.To<int>();
            if (companyId == 0)
                throw new Exception("Selecione uma empresa.");
            return companyId;
        }
    }
}
