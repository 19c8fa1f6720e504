/*
 * Lets the user maintain SettingRelevanceIndicator rows for one entity. The user picks the entity
 * and lists its rows ordered by OrderId. A row moves up or down by swapping OrderId with its
 * neighbour, and the whole list can be renumbered. Rows are added or edited through
 * NovoBeneficioFiscalForm, and checked rows are deleted in a transaction. _relevanceIndicator is
 * the list bound to the grid: FillAll replaces it from the database, and cmdOK saves it when the
 * form is not in OK mode. Excel export runs on its own STA thread, and import runs on
 * importExelWorker through ControleDeImportacaoExel, after which the grid is reloaded.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Services;
using InvoiceOne.UI.Settings.Excel;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.Usages;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Excel;
using TaxOne.DI.Helpers;
using TaxOne.Tipos;
using TaxOne.UI;
using Button = Nampula.UI.Button;
using EditText = Nampula.UI.EditText;
using Form = Nampula.UI.Form;
using Label = Nampula.UI.StaticText;
using DataGrid = Nampula.UI.DataGrid;

namespace InvoiceOne.UI.Settings
{
    public partial class RelevanceIndicatorForm : Form
    {
        #region [ Variables ]

        /// <summary>
        /// Progress window created when an import starts and dropped when the worker fails or
        /// completes.
        /// </summary>
        private StatusDoProgressoForm _formularioStatusDoProgresso;
        /// <summary>
        /// Import controller bound to importExelWorker; DoWork hands it the entity and the file
        /// path.
        /// </summary>
        private readonly ControleDeImportacaoExel _controleDeImportacaoExel;
        /// <summary>
        /// List bound to grdIndRelevance and saved by cmdOK; FillAll replaces it, which discards
        /// reorders not yet saved.
        /// </summary>
        private List<SettingRelevanceIndicator> _relevanceIndicator = new List<SettingRelevanceIndicator>();

        #endregion

        #region [ Constructor ]

        /// <summary>
        /// The view permission is checked before any control is built, and InitializeComponent runs
        /// before the controller and InitializeForm use the form's controls.
        /// </summary>
        public RelevanceIndicatorForm()
        {
            Nampula.UI.Permissions.Permission.HasPermission(TaxOne.UI.Permissoes.PermissoesNfe.SettingUsage, Nampula.DI.B1.UserPermissions.PermissionType.View, true);
            InitializeComponent();
            _controleDeImportacaoExel = new ControleDeImportacaoExel(importExelWorker);
            InitializeForm();
        }

        #endregion

        #region [ Initialize ]

        /// <summary>
        /// FillEntidade comes last: it sets the company ID, and txtCompanyId_EditValueChanged
        /// reloads the grid on each change of that value.
        /// </summary>
        private void InitializeForm()
        {
            FormatCompany();
            FormatGrid();
            FormatRelevanceIndicator();
            MenuExcel();
            FillEntidade();
        }

        private void FillEntidade()
        {
            // Preselects the entity with the lowest ID.
            var empresaId = TaxOne.DI.DBTaxOne.GetAll<Entidade>().Min(c => c.ID);
            txtCompanyId.EditValue = empresaId;
        }

        /// <summary>
        /// Links the ID and name boxes to an Entidade choose-from-list that shows ID and
        /// RazaoSocial; the query is narrowed before each lookup.
        /// </summary>
        private void FormatCompany()
        {
            var query = new TableQuery(DBTaxOne.CreateObject<Entidade>(), false);
            var choose = new ChooseFromListHelper(txtCompanyId, txtCompanyName, query, Entidade.FieldsName.ID, Entidade.FieldsName.RazaoSocial, "Empresas")
            {
                VisbleColumns =
                {
                    Entidade.FieldsName.ID,
                    Entidade.FieldsName.RazaoSocial
                }
            };
            choose.BeforeTryGetRecord += choose_BeforeTryGetRecord;
        }

        /// <summary>
        /// Replaces the helper's query with the one EntityHelper builds for the current company
        /// database and user; on error the lookup is cancelled and the message shown.
        /// </summary>
        private void choose_BeforeTryGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                var choose = sender as ChooseFromListHelper;
                var query = choose.Query;
                choose.Query = EntityHelper.GetQueryChooseEntity(query, Program.GetCompanyDb(), Program.GetUserName());
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// A zero ID from the text box, as for an empty box, stops with a request to select a
        /// company.
        /// </summary>
        private Entidade GetEntidadeSelecionada()
        {
            var entidadeId = txtCompanyId.Text.To<int>();
            if (entidadeId == 0) throw new Exception("Selecione uma empresa.");
            var entidade = TaxOne.DI.DBTaxOne.GetByKey<Entidade>(entidadeId, "Empresa");
            return entidade;
        }

        /// <summary>
        /// Utilizacao shows Usage names from the company database, and EscalaRelevante shows
        /// ScaleRelevance descriptions from DBInvOne. Rows sort by OrderId ascending, and the form
        /// starts in OK mode.
        /// </summary>
        private void FormatGrid()
        {
            var dbInvOne = new DBInvOne();
            var utilizacaoParam = GridViewExtension.CreateFormatGridParam<Usage>(Program.GetCompanyDb(), SettingRelevanceIndicator.FieldsName.Utilizacao, Usage.FieldsName.ID, Usage.FieldsName.Usage);
            var escalaRelevanteParam = GridViewExtension.CreateFormatGridParam<ScaleRelevance>(dbInvOne, SettingRelevanceIndicator.FieldsName.EscalaRelevante, TableAdapterDomain<ScaleRelevanceEnum>.FieldsName.ID, TableAdapterDomain<ScaleRelevanceEnum>.FieldsName.Description);
            viewIndRelevance.FormatGrid<SettingRelevanceIndicator>(new DBInvOne(), escalaRelevanteParam, utilizacaoParam);
            viewIndRelevance.OrderByAndVisible(new List<string> { SettingRelevanceIndicator.FieldsName.OrderId });
            viewIndRelevance.Columns[SettingRelevanceIndicator.FieldsName.OrderId].SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
            viewIndRelevance.SetColors();
            viewIndRelevance.BestFitColumns();
            SetFormMode(BoFormMode.fm_OK_MODE);
        }

        /// <summary>
        /// Applies the same column formatting to another grid view and, when its grid control is a
        /// DataGrid, turns off position saving; it also best-fits this form's own view.
        /// </summary>
        public void FormatIndRelevance(DBInvOne dbInvOne, DevExpress.XtraGrid.Views.Grid.GridView viewIndRelevanceView)
        {
            var gridControlInvOne = viewIndRelevanceView.GridControl as DataGrid;
            if (gridControlInvOne != null)
                gridControlInvOne.DontSavePosition = true;
            var utilizacaoParam = GridViewExtension.CreateFormatGridParam<Usage>(Program.GetCompanyDb(), SettingRelevanceIndicator.FieldsName.Utilizacao, Usage.FieldsName.ID, Usage.FieldsName.Usage);
            var escalaRelevanteParam = GridViewExtension.CreateFormatGridParam<ScaleRelevance>(dbInvOne, SettingRelevanceIndicator.FieldsName.EscalaRelevante, TableAdapterDomain<ScaleRelevanceEnum>.FieldsName.ID, TableAdapterDomain<ScaleRelevanceEnum>.FieldsName.Description);
            viewIndRelevanceView.FormatGrid<SettingRelevanceIndicator>(new DBInvOne(), escalaRelevanteParam, utilizacaoParam);
            viewIndRelevanceView.OrderByAndVisible(new List<string> { SettingRelevanceIndicator.FieldsName.OrderId });
            viewIndRelevanceView.Columns[SettingRelevanceIndicator.FieldsName.OrderId].SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
            viewIndRelevanceView.BestFitColumns();
            viewIndRelevance.BestFitColumns();
        }

        /// <summary>
        /// Clearing CardCode on a row also clears its CnpjFabricante; other columns and non-empty
        /// codes are left alone.
        /// </summary>
        private void viewIndRelevance_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            try
            {
                if (e.Column.FieldName != SettingRelevanceIndicator.FieldsName.CardCode) return;
                if (!(viewIndRelevance.GetRow(e.RowHandle) is SettingRelevanceIndicator settingRelevanceIndicator)) return;
                if (string.IsNullOrEmpty(settingRelevanceIndicator.CardCode)) settingRelevanceIndicator.CnpjFabricante = string.Empty;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Id and CompanyId are hidden, and check-box multi-select provides the rows that
        /// btnRemover_Click deletes.
        /// </summary>
        private void FormatRelevanceIndicator()
        {
            viewIndRelevance.SetVisible(new List<string> { SettingRelevanceIndicator.FieldsName.Id, SettingRelevanceIndicator.FieldsName.CompanyId }, false);
            viewIndRelevance.OptionsSelection.MultiSelect = true;
            viewIndRelevance.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
            viewIndRelevance.BestFitColumns();
        }

        #endregion

        #region [ Buttom handle ]

        /// <summary>
        /// In any mode other than OK, the button saves the whole bound list after confirmation,
        /// reloads it and returns to OK mode; in OK mode it closes the form.
        /// </summary>
        private void cmdOK_Click(object sender, EventArgs e)
        {
            try
            {
                
                if (FormMode != BoFormMode.fm_OK_MODE)
                {
                    if (MessageBox("Deseja salvar as alteraoes ?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
                    DBInvOne.Save(_relevanceIndicator);
                    FillAll();
                    ShowSucessfullMessage("Operação realizada com sucesso.");
                    UpdateFormMode(cmdOK, BoFormMode.fm_OK_MODE);
                }
                else
                {
                    Close();
                }

            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Reloads the selected entity's rows. DataSource is set to null first so that the grid
        /// rebinds to the new list.
        /// </summary>
        private void FillAll()
        {
            var entidade = GetEntidadeSelecionada();
            _relevanceIndicator = ObterConfiguracoes(entidade.ID);
            grdIndRelevance.DataSource = null;
            grdIndRelevance.DataSource = _relevanceIndicator;
            viewIndRelevance.BestFitColumns();
        }

        /// <summary>
        /// Reads the rows whose CompanyId equals entidadeId and orders them by OrderId in memory.
        /// </summary>
        public List<SettingRelevanceIndicator> ObterConfiguracoes(int entidadeId)
        {
            var relevanceIndicator = DBInvOne.CreateObject<SettingRelevanceIndicator>();
            var query = new TableQuery(relevanceIndicator, false);
            query.Where.Add(new QueryParam(relevanceIndicator.Collumns[SettingRelevanceIndicator.FieldsName.CompanyId], entidadeId));
            return relevanceIndicator.FillCollection<SettingRelevanceIndicator>(query).OrderBy(x => x.OrderId).ToList();
        }

        private void ordeByUpInFoundByButton_Click(object sender, EventArgs e)
        {
            try
            {
                ChangeIndicatorToUp(viewIndRelevance);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void ordeByDownInFoundByButton_Click(object sender, EventArgs e)
        {
            try
            {
                ChangeIndicatorDown(viewIndRelevance);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Swaps OrderId with the row whose OrderId is one less: a selected 3 and its neighbour 2
        /// become 2 and 3. Both rows are marked EDIT and the form goes to update mode; nothing is
        /// saved until OK. With a gap in the numbering, such as 1 and 3, no neighbour is found and
        /// it throws; the reset button renumbers.
        /// </summary>
        private void ChangeIndicatorToUp(DevExpress.XtraGrid.Views.Grid.GridView viewIndRelevance)
        {
            var selectedIndicator = viewIndRelevance.GetFocusedRow() as SettingRelevanceIndicator;
            if (selectedIndicator == null) throw new Exception("Não há linha selecionada");
            // Order 1 on the first row is already at the top.
            if (selectedIndicator.OrderId == 1 && viewIndRelevance.IsFirstRow) throw new Exception("A linha seleciona já é primeira na ordem de pesquisa de produto.");
            var lista = viewIndRelevance.DataSource as List<SettingRelevanceIndicator>;
            if (lista == null) throw new Exception("Não foi encontrado uma lista de pesquisas de SettingRelevanceIndicator");
            var preivewsOrderId = selectedIndicator.OrderId - 1;
            var preivewsIndicator = lista.FirstOrDefault(c => c.OrderId == preivewsOrderId);
            if (preivewsIndicator == null) throw new Exception("Não foi encontrado um registro anterior ao corrente");

            var orderIdTemp = selectedIndicator.OrderId;
            selectedIndicator.OrderId = preivewsOrderId;
            preivewsIndicator.OrderId = orderIdTemp;
            viewIndRelevance.RefreshData();
            selectedIndicator.StateRecord = eState.EDIT;
            preivewsIndicator.StateRecord = eState.EDIT;
            SetUpdateModeIfNoAdd();
        }

        /// <summary>
        /// Mirror of ChangeIndicatorToUp using OrderId plus one; the row holding the highest
        /// OrderId cannot move down.
        /// </summary>
        private void ChangeIndicatorDown(DevExpress.XtraGrid.Views.Grid.GridView viewIndRelevance)
        {
            var selectedIndicator = viewIndRelevance.GetFocusedRow() as SettingRelevanceIndicator;
            if (selectedIndicator == null) throw new Exception("Não há linha selecionada");
            var ordemLast = GetUltimaOrdem();
            if (selectedIndicator.OrderId == ordemLast) throw new Exception("A linha seleciona já é a última na ordem de pesquisa de produto.");
            var lista = GetListSettingRelevanceIndicator(viewIndRelevance);
            var nextOrderId = selectedIndicator.OrderId + 1;
            var nextIndicator = lista.FirstOrDefault(c => c.OrderId == nextOrderId);
            if (nextIndicator == null) throw new Exception("Não foi encontrado um registro anterior ao corrente");

            var orderIdTemp = selectedIndicator.OrderId;
            selectedIndicator.OrderId = nextOrderId;
            nextIndicator.OrderId = orderIdTemp;
            viewIndRelevance.RefreshData();
            selectedIndicator.StateRecord = eState.EDIT;
            nextIndicator.StateRecord = eState.EDIT;
            SetUpdateModeIfNoAdd();
        }

        /// <summary>
        /// Add mode is kept, and a hidden form does not change mode.
        /// </summary>
        private void SetUpdateModeIfNoAdd()
        {
            if (Visible && FormMode != BoFormMode.fm_ADD_MODE) SetFormMode(BoFormMode.fm_UPDATE_MODE);
        }

        /// <summary>
        /// Does nothing when already in that mode; otherwise the OK button text is updated before
        /// FormMode.
        /// </summary>
        private void SetFormMode(BoFormMode pMode)
        {
            if (pMode == FormMode) return;
            SetTextButton(cmdOK, pMode);
            FormMode = pMode;
        }

        private static List<SettingRelevanceIndicator> GetListSettingRelevanceIndicator(DevExpress.XtraGrid.Views.Grid.GridView viewIndRelevance)
        {
            var lista = viewIndRelevance.DataSource as List<SettingRelevanceIndicator>;
            if (lista == null) throw new Exception("Não foi encontrado uma lista de pesquisas de SettingRelevanceIndicator");
            return lista;
        }

        /// <summary>
        /// Opens the add dialog with the entity ID, a new record and the current highest OrderId,
        /// and reloads from the database only when the dialog returns OK.
        /// </summary>
        private void cmdNovo_Click(object sender, EventArgs e)
        {
            try
            {
                var maxOrderId = GetUltimaOrdem();
                var entidadeId = txtCompanyId.Text.To<int>();

                var newModel = DBInvOne.CreateObject<SettingRelevanceIndicator>();
                var novoBeneficioFiscalForm = new NovoBeneficioFiscalForm(entidadeId, newModel, maxOrderId, BoFormMode.fm_ADD_MODE);
                if (novoBeneficioFiscalForm.ShowDialog(this) != DialogResult.OK) return;
                FillAll();
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Highest OrderId in the bound list, or 0 when the list is empty.
        /// </summary>
        private int GetUltimaOrdem()
        {
            var selectedIndicator = (viewIndRelevance.DataSource as List<SettingRelevanceIndicator>).OrderBy(m => m.OrderId).LastOrDefault();
            var ordemLast = 0;
            if (selectedIndicator == null) ordemLast = 0;
            else ordemLast = selectedIndicator.OrderId;
            return ordemLast;
        }

        /// <summary>
        /// The selection is checked before the confirmation, so an empty selection throws without
        /// asking.
        /// </summary>
        private void btnRemover_Click(object sender, EventArgs e)
        {
            try
            {
                var lista = GetLinesSelectionRelevance();
                if (MessageBox("Deseja realmente excluir ?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
                using (var TR = TransManager.GetTrans("default", true))
                {
                    // Complete is reached only when every Remove succeeds.
                    lista.ForEach(x => x.Remove());
                    TR.Complete();
                }
                FillAll();
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private List<SettingRelevanceIndicator> GetLinesSelectionRelevance()
        {
            var lista = GridViewExtension.GetRowsSelected<SettingRelevanceIndicator>(viewIndRelevance);
            if (lista.IsEmpty()) throw new Exception("Não há linhas selecionadas.");
            return lista;
        }

        /// <summary>
        /// Marks the focused record as EDIT and opens the same dialog in edit mode; the grid
        /// reloads from the database on OK.
        /// </summary>
        private void editarBtn_Click(object sender, EventArgs e)
        {
            try
            {
                var maxOrderId = GetUltimaOrdem();
                var indicator = GetRelevanceIndicator();
                indicator.StateRecord = eState.EDIT;
                var novoBeneficioFiscalForm = new NovoBeneficioFiscalForm(txtCompanyId.Text.To<int>(), indicator, maxOrderId, BoFormMode.fm_EDIT_MODE);
                if (novoBeneficioFiscalForm.ShowDialog(this) != DialogResult.OK) return;
                FillAll();
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private SettingRelevanceIndicator GetRelevanceIndicator()
        {
            // A negative handle means no data row is focused.
            if (viewIndRelevance.FocusedRowHandle < 0) throw new Exception("Não há linha selecionada");
            return viewIndRelevance.GetSelected<SettingRelevanceIndicator>();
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
            }
        }


        #endregion

        /// <summary>
        /// Builds the Excel button's context menu with an export entry and an import entry.
        /// </summary>
        public void MenuExcel()
        {
            btnExcel.ContextMenuStrip = new ContextMenuStrip();
            btnExcel.ContextMenuStrip.Items.Add("Exportar Arquivo", Properties.Resources.Excel, ExportarExcel);
            btnExcel.ContextMenuStrip.Items.Add("Importar Arquivo", Properties.Resources.Excel, ImportarExcel);
        }

        /// <summary>
        /// The progress form is created before the entity check and the file choice. RunWorkerAsync
        /// starts the import in the background; while the worker is still busy, the call throws and
        /// the error is shown.
        /// </summary>
        public void ImportarExcel(object sender, EventArgs e)
        {
            try
            {
                _formularioStatusDoProgresso = new StatusDoProgressoForm(importExelWorker);
                var entidade = GetEntidadeSelecionada();

                var selecaoDiretorio = new OpenFileDialog() { Filter = "Excel Worksheets | *.xlsx", Title = "Selecione o arquivo" };
                if (selecaoDiretorio.ShowDialog() != DialogResult.OK) return;
                if (string.IsNullOrEmpty(selecaoDiretorio.FileName)) throw new Exception("Informe um diretório!");

                importExelWorker.RunWorkerAsync(new DadosDeImportacao() { Entidade = entidade, Diretorio = selecaoDiretorio.FileName });
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        public void ExportarExcel(object sender, EventArgs e)
        {
            ExportThreads();
        }

        /// <summary>
        /// The save dialog runs on a new single-threaded-apartment thread, which common file
        /// dialogs need. As a foreground thread, it keeps the process alive until Export ends.
        /// </summary>
        public void ExportThreads()
        {
            var tInit = new Thread(Export);
            tInit.SetApartmentState(ApartmentState.STA);
            tInit.IsBackground = false;
            tInit.Start();
        }

        /// <summary>
        /// Cancelling the save dialog, or an empty file name, ends without exporting.
        /// </summary>
        public void Export()
        {
            try
            {
                var saveWindows = new SaveFileDialog { RestoreDirectory = true };
                var diretorioTela = saveWindows.ShowDialog() == DialogResult.OK ? saveWindows.FileName : string.Empty;
                if (diretorioTela == string.Empty) return;

                Cursor.Current = Cursors.WaitCursor;
                var dados = ObterLinhasImportacao();
                ExportarLinhasExcel(dados, diretorioTela);

                Cursor.Current = Cursors.Default;
                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex)
            {
                Cursor.Current = Cursors.Default;
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Copies the exported columns of each bound row into new objects; Id and CompanyId are not
        /// copied.
        /// </summary>
        private List<SettingRelevanceIndicator> ObterLinhasImportacao()
        {
            var linhas = new List<SettingRelevanceIndicator>();
            foreach (var item in grdIndRelevance.DataSource as List<SettingRelevanceIndicator>)
            {
                linhas.Add(new SettingRelevanceIndicator()
                {
                    ItemCode = item.ItemCode,
                    ItemName = item.ItemName,
                    EscalaRelevante = item.EscalaRelevante,
                    CardCode = item.CardCode,
                    CnpjFabricante = item.CnpjFabricante,
                    BeneficiarioFiscalCode = item.BeneficiarioFiscalCode,
                    Utilizacao = item.Utilizacao,
                    IndCst = item.IndCst,
                    CodigoCfop = item.CodigoCfop,
                    OrderId = item.OrderId,
                    NcmCode = item.NcmCode,
                    CodImposto = item.CodImposto,
                    ProductFont = item.ProductFont
                });
            }
            return linhas;
        }

        /// <summary>
        /// Writes the rows to one sheet named LinhasDocumentos, with headers from
        /// ObterColunasLinhaDocumento.
        /// </summary>
        public void ExportarLinhasExcel(List<SettingRelevanceIndicator> linhasDocumento, string diretorio)
        {
            if (diretorio == null || string.IsNullOrEmpty(diretorio)) return;

            var excel = new ExportadorParaExcel();
            excel.AdicionarInformacoes(linhasDocumento, ObterColunasLinhaDocumento(), "LinhasDocumentos");
            excel.Exportar(diretorio);
        }

        /// <summary>
        /// Maps each field name to its description, and the exported headers are these
        /// descriptions. ImpotarArquivoExcel reads columns by the same descriptions, except
        /// CodImposto and ProductFont, which it does not read.
        /// </summary>
        public static Dictionary<string, string> ObterColunasLinhaDocumento()
        {
            return new Dictionary<string, string>
            {
                [SettingRelevanceIndicator.FieldsName.ItemCode] = SettingRelevanceIndicator.FieldsDescription.ItemCode,
                [SettingRelevanceIndicator.FieldsName.ItemName] = SettingRelevanceIndicator.FieldsDescription.ItemName,
                [SettingRelevanceIndicator.FieldsName.EscalaRelevante] = SettingRelevanceIndicator.FieldsDescription.EscalaRelevante,
                [SettingRelevanceIndicator.FieldsName.CardCode] = SettingRelevanceIndicator.FieldsDescription.CardCode,
                [SettingRelevanceIndicator.FieldsName.CnpjFabricante] = SettingRelevanceIndicator.FieldsDescription.CnpjFabricante,
                [SettingRelevanceIndicator.FieldsName.BeneficiarioFiscalCode] = SettingRelevanceIndicator.FieldsDescription.BeneficiarioFiscalCode,
                [SettingRelevanceIndicator.FieldsName.Utilizacao] = SettingRelevanceIndicator.FieldsDescription.Utilizacao,
                [SettingRelevanceIndicator.FieldsName.IndCst] = SettingRelevanceIndicator.FieldsDescription.IndCst,
                [SettingRelevanceIndicator.FieldsName.CodigoCfop] = SettingRelevanceIndicator.FieldsDescription.CodigoCfop,
                [SettingRelevanceIndicator.FieldsName.OrderId] = SettingRelevanceIndicator.FieldsDescription.OrderId,
                [SettingRelevanceIndicator.FieldsName.NcmCode] = SettingRelevanceIndicator.FieldsDescription.NcmCode,
                [SettingRelevanceIndicator.FieldsName.CodImposto] = SettingRelevanceIndicator.FieldsDescription.CodImposto,
                [SettingRelevanceIndicator.FieldsName.ProductFont] = SettingRelevanceIndicator.FieldsDescription.ProductFont,
            };
        }

        /// <summary>
        /// Reads the first table with a non-null name from the workbook and builds one record per
        /// row. CompanyId comes from the text box, and each column is looked up by its description
        /// header.
        /// </summary>
        public List<SettingRelevanceIndicator> ImpotarArquivoExcel(string diretorio)
        {
            var linhasDocumento = grdIndRelevance.DataSource as List<SettingRelevanceIndicator>;
            var importerAdditionModel = new ImportadorDeExcel().LeituraDeArquivoExcel(diretorio).Where(c => c.TableName != null).FirstOrDefault().AsEnumerable()
                .Select(linha => new SettingRelevanceIndicator
                {
                    CompanyId = txtCompanyId.Text.To<int>(),
                    ItemCode = linha[SettingRelevanceIndicator.FieldsDescription.ItemCode].To<string>(),
                    ItemName = linha[SettingRelevanceIndicator.FieldsDescription.ItemName].To<string>(),
                    EscalaRelevante = linha[SettingRelevanceIndicator.FieldsDescription.EscalaRelevante].To<int>(),
                    CardCode = linha[SettingRelevanceIndicator.FieldsDescription.CardCode].To<string>(),
                    CnpjFabricante = linha[SettingRelevanceIndicator.FieldsDescription.CnpjFabricante].To<string>(),
                    BeneficiarioFiscalCode = linha[SettingRelevanceIndicator.FieldsDescription.BeneficiarioFiscalCode].To<string>(),
                    Utilizacao = linha[SettingRelevanceIndicator.FieldsDescription.Utilizacao].To<int>(),
                    IndCst = linha[SettingRelevanceIndicator.FieldsDescription.IndCst].To<string>(),
                    CodigoCfop = linha[SettingRelevanceIndicator.FieldsDescription.CodigoCfop].To<string>(),
                    OrderId = linha[SettingRelevanceIndicator.FieldsDescription.OrderId].To<int>(),
                    NcmCode = linha[SettingRelevanceIndicator.FieldsDescription.NcmCode].To<string>()
                }).ToList();

            AlterarInforcacoes(linhasDocumento, importerAdditionModel);

            return importerAdditionModel;
        }

        /// <summary>
        /// Turns the imported records into a DataTable and, for each row, copies into it the fields
        /// of the first record with the same ItemCode. With duplicate item codes, every matching
        /// row gets the first record's values, and a row with no match ends the loop.
        /// </summary>
        private void AlterarInforcacoes(List<SettingRelevanceIndicator> linhasDocumento, List<SettingRelevanceIndicator> importerAdditionModel)
        {
            foreach (DataRow linha in importerAdditionModel.ToDataTable().Rows)
            {
                var itemCode = linha.Field<string>("ItemCode");
                var linhaDocumento = importerAdditionModel.Where(c => c.ItemCode == itemCode).FirstOrDefault();
                if (linhaDocumento == null)
                    return;

                linha.SetField(SettingRelevanceIndicator.FieldsName.ItemCode, linhaDocumento.ItemCode);
                linha.SetField(SettingRelevanceIndicator.FieldsName.ItemName, linhaDocumento.ItemName);
                linha.SetField(SettingRelevanceIndicator.FieldsName.EscalaRelevante, linhaDocumento.EscalaRelevante);
                linha.SetField(SettingRelevanceIndicator.FieldsName.CardCode, linhaDocumento.CardCode);
                linha.SetField(SettingRelevanceIndicator.FieldsName.CnpjFabricante, linhaDocumento.CnpjFabricante);
                linha.SetField(SettingRelevanceIndicator.FieldsName.BeneficiarioFiscalCode, linhaDocumento.BeneficiarioFiscalCode);
                linha.SetField(SettingRelevanceIndicator.FieldsName.IndCst, linhaDocumento.IndCst);
                linha.SetField(SettingRelevanceIndicator.FieldsName.CodigoCfop, linhaDocumento.CodigoCfop);
                linha.SetField(SettingRelevanceIndicator.FieldsName.OrderId, linhaDocumento.OrderId);
                linha.SetField(SettingRelevanceIndicator.FieldsName.NcmCode, linhaDocumento.NcmCode);
            }
        }

        /// <summary>
        /// Refreshes the grid and reloads rows through the view's FillAll extension instead of the
        /// form's FillAll.
        /// </summary>
        private void btnAtualizar_Click(object sender, EventArgs e)
        {
            grdIndRelevance.RefreshDataSource();
            viewIndRelevance.FillAll<SettingRelevanceIndicator>(new DBInvOne());
            ShowSucessfullMessage("Operação realizada com sucesso.");
        }

        private void foundByInResetButton_Click(object sender, EventArgs e)
        {
            try
            {
                AtualizarGridView(viewIndRelevance);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Renumbers the bound list in its list order, rebinds the grid and switches to update
        /// mode; the new numbers are saved with OK.
        /// </summary>
        private void AtualizarGridView(DevExpress.XtraGrid.Views.Grid.GridView gridview)
        {
            var lista = GetListSettingRelevanceIndicator(gridview);
            AtualizarOrdem(lista);
            grdIndRelevance.DataSource = null;
            grdIndRelevance.DataSource = lista;
            SetUpdateModeIfNoAdd();
        }

        /// <summary>
        /// Items are changed in place, so the caller's list already holds the new numbers. OrderId
        /// runs from 1 to n in list order: 1, 3, 7 becomes 1, 2, 3.
        /// </summary>
        private List<SettingRelevanceIndicator> AtualizarOrdem(List<SettingRelevanceIndicator> listagem)
        {
            var newList = new List<SettingRelevanceIndicator>();
            int Atualiza(int i) => i;
            int indexCalculada = 0;
            foreach (var item in listagem)
            {
                // Atualiza returns its argument, so each OrderId is the previous one plus one.
                item.OrderId = indexCalculada = Atualiza(indexCalculada) + 1;
                item.StateRecord = eState.EDIT;
                newList.Add(item);
            }
            return newList;
        }

        private void listarBtn_Click(object sender, EventArgs e)
        {
            try
            {
                FillAll();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Runs on the worker thread. On failure it drops the progress form and rethrows, so
        /// BackgroundWorker reports the exception through e.Error in RunWorkerCompleted.
        /// </summary>
        private void importExelWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var dadosDeImportacao = e.Argument as DadosDeImportacao;

                _controleDeImportacaoExel.IniciarImportacao(dadosDeImportacao);
            }
            catch (Exception ex)
            {
                _formularioStatusDoProgresso = null;
                throw;
            }
        }

        /// <summary>
        /// Runs after the worker ends. The progress form reference is dropped and the grid is
        /// reloaded in every outcome, before cancellation, error or success is reported.
        /// </summary>
        private void importExelWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_formularioStatusDoProgresso != null) _formularioStatusDoProgresso = null;

                FillAll();
                if (e.Cancelled)
                {
                    MessageBox("O pedido de retransmissão foi cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                if (e.Error != null)
                {
                    ShowMessageError(e.Error);
                    return;
                }

                ShowSucessfullMessage("Operação realizada com sucesso.");
                ShowSucessfullMessage("Processo de retransmissão foi finalizado");
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void cancelBtn_Click(object sender, EventArgs e)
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
        /// Each change of the company ID reloads the grid; a zero or empty ID shows the
        /// select-a-company error.
        /// </summary>
        private void txtCompanyId_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                FillAll();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
    }
}
