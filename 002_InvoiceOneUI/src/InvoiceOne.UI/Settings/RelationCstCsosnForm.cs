/*
 * A Windows form for editing the table that relates CST suffixes and a CST/CSOSN source to a CSOSN
 * suffix and a CFOP. The rows are loaded from the database into a master list that the editable
 * grid wrapper shows and edits. Additions, removals, cell edits and CFOP picks all switch the form
 * into update mode, and the OK button then validates the rows and saves the whole list. Removed
 * rows are only flagged as deleted, so the save can act on them. A context menu on the Excel
 * button exports the saved rows to a spreadsheet, or appends rows read from one.
 */
namespace InvoiceOne.UI.Settings
{
    using InvoiceOne.DI;
    using InvoiceOne.DI.Settings;
    using InvoiceOne.UI.Settings.Excel;
    using InvoiceOne.UI.Properties;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;
    using Nampula.DI.B1.Administrations;
    using Nampula.UI;
    using Nampula.UI.Helpers;
    using Nampula.UI.Helpers.Extentions;
    using Nampula.UI.Permissions;
    using System.Collections.Generic;
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using TaxOne.DI.Excel;
    using TaxOne.Tipos;
    using System.Threading;
    using System.Data;

    public partial class RelationCstCsosnForm : Nampula.UI.Form
    {
        #region Atributos

        /// <summary>
        /// Master list of every row the form knows about, including rows flagged Deleted. It is
        /// replaced with an empty list after a save, which is what makes FillAll read the rows
        /// again from the database.
        /// </summary>
        private List<SettingRelationCstCsosn> _relationCson = new List<SettingRelationCstCsosn>();
        /// <summary>
        /// Wrapper over viewCsosn that takes part in adding, removing and changing rows, and holds
        /// the subset of rows currently shown in its Lines.
        /// </summary>
        private GridViewEditable<SettingRelationCstCsosn> _gridViewEditRelationCstCsosn;

        #endregion

        #region Construtores

        public RelationCstCsosnForm()
        {
            // The View permission for settings usage is checked before the designer controls are
            // built.
            Permission.HasPermission(
                TaxOne.UI.Permissoes.PermissoesNfe.SettingUsage, Nampula.DI.B1.UserPermissions.PermissionType.View, true);
            InitializeComponent();
            InitializeForm();
        }

        #endregion

        #region Inicizalizações

        /// <summary>
        /// The grid must be configured before FillAll runs, because FillAll writes into the wrapper
        /// that FormatRelationCstCsosn creates.
        /// </summary>
        private void InitializeForm()
        {
            FormatRelationCstCsosn();
            MenuExcel();
            FillAll();
        }

        #endregion

        #region Métodos Auxiliares

        private void FillAll()
        {
            // The database is read only when the master list is empty, so unsaved edits held in
            // memory survive a refresh.
            if (_relationCson.IsEmpty())
                _relationCson = DBInvOne.GetAll<SettingRelationCstCsosn>();

            // Rows flagged Deleted stay in the master list for the save but are hidden from the
            // grid.
            _gridViewEditRelationCstCsosn.Lines = _relationCson.Where(c => c.StateRecord != Nampula.DI.eState.Deleted).ToList();
            _gridViewEditRelationCstCsosn.FillAll();
        }

        private void FormatRelationCstCsosn()
        {
            // Formatting parameter for the SourceId column, built from CstCsosnSource's ID and
            // Description fields and passed to the wrapper below.
            var fieldAlterateCsson =
                GridViewExtension
                    .CreateFormatGridParam<CstCsosnSource>
                    (new DBInvOne(), SettingRelationCstCsosn.FieldsName.SourceId,
                        CstCsosnSource.FieldsName.ID,
                        CstCsosnSource.FieldsName.Description);

            _gridViewEditRelationCstCsosn =
                new GridViewEditable<SettingRelationCstCsosn>
                    (viewCsosn, _relationCson, fieldAlterateCsson);

            // The lambda reads the _relationCson field each time it runs, so rows added after a
            // save go into the new list.
            _gridViewEditRelationCstCsosn.OnAddList += (s, e) => _relationCson.Add((SettingRelationCstCsosn)e.item);
            _gridViewEditRelationCstCsosn.OnRemoveList += gridViewEditRelationCstCsosn_OnRemoveList;
            _gridViewEditRelationCstCsosn.OnChangeList += gridViewEditRelationCstCsosn_ChangeList;

            viewCsosn.SetVisible(new List<string>
            {
                SettingRelationCstCsosn.FieldsName.Id
            }, true);

            viewCsosn.SetEditable(new List<string>
            {
                SettingRelationCstCsosn.FieldsName.CstSuffix,
                SettingRelationCstCsosn.FieldsName.SourceId,
                SettingRelationCstCsosn.FieldsName.CsosnSuffix,
                SettingRelationCstCsosn.FieldsName.CsonCfop
            }, true);

            NotaFiscalCFOP cfopCode = new NotaFiscalCFOP(Program.GetCompanyDb());
            // Query over the CFOP table under alias T0, used as the source of the choose-from-list
            // on the CsonCfop column.
            Nampula.DI.TableQuery tableQueryCfop = new Nampula.DI.TableQuery(cfopCode, true, "T0");

            var chooseAccount = new ChooseFromListHelper(
                viewCsosn.Columns[SettingRelationCstCsosn.FieldsName.CsonCfop],
                (GridColumn)null,
                tableQueryCfop,
                            NotaFiscalCFOP.FieldsName.Code,
                            NotaFiscalCFOP.FieldsName.Descrip,
                            "Procurar por CFOP's")
            {
                VisbleColumns = { NotaFiscalCFOP.FieldsName.Code, NotaFiscalCFOP.FieldsName.Descrip },
            };

            // Before each lookup the table's database name is reset to the current company
            // database.
            chooseAccount.BeforeTryGetRecord += (s, e)
                => cfopCode.DBName = Program.GetCompanyDb();

            // After a pick, the chosen Code is written into the selected row and the row is marked
            // modified. It is added to both lists if absent, then the grid is redrawn and the form
            // enters update mode through the same handler as other changes.
            chooseAccount.AfterTryGetRecord += (s, e) =>
            {
                SettingRelationCstCsosn selected = viewCsosn.GetSelected<SettingRelationCstCsosn>();
                selected.CsonCfop = e.Record[NotaFiscalCFOP.FieldsName.Code].ToString();
                selected.SetModifyState();

                if (!_relationCson.Contains(selected)) _relationCson.Add(selected);
                if (!_gridViewEditRelationCstCsosn.Lines.Contains(selected)) _gridViewEditRelationCstCsosn.Lines.Add(selected);

                _gridViewEditRelationCstCsosn.FillAll();
                viewCsosn.BestFitColumns();
                gridViewEditRelationCstCsosn_ChangeList(s, e);
            };
        }

        private void gridViewEditRelationCstCsosn_ChangeList(object sender, EventArgs e)
        {
            base.UpdateFormMode(cmdOK, BoFormMode.fm_UPDATE_MODE);
        }

        /// <summary>
        /// The row is flagged Deleted rather than removed, so it stays in _relationCson and the
        /// next save can act on it. Items of any other type are ignored.
        /// </summary>
        private void gridViewEditRelationCstCsosn_OnRemoveList
            (object sender, GridViewEditableEventArgs e)
        {
            if (!(e.item is SettingRelationCstCsosn relationCstCsosn)) return;
            relationCstCsosn.StateRecord = Nampula.DI.eState.Deleted;
            relationCstCsosn.SetModifyState();
            base.UpdateFormMode(cmdOK, BoFormMode.fm_UPDATE_MODE);
        }

        private void viewCsosn_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                base.UpdateFormMode(cmdOK, BoFormMode.fm_UPDATE_MODE);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        #endregion

        #region Métodos de Eventos

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // The discard prompt appears only when the form has unsaved changes. In OK mode
                // the form closes at once.
                if (base.FormMode != BoFormMode.fm_OK_MODE && base.MessageBox(
                    "Se continuar irá perder os dados não salvos, deseja continuar?",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.No) return;
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                base.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// In update mode the handler confirms, validates, saves the full list (including Deleted
        /// rows), returns to OK mode and reloads from the database. In OK mode it simply closes. On
        /// a validation failure FillAll redraws the grid from the in-memory list, so the edits are
        /// kept.
        /// </summary>
        private void cmdOK_Click(object sender, EventArgs e)
        {
            try
            {
                if (base.FormMode != BoFormMode.fm_OK_MODE)
                {
                    if (MessageBox("Deseja salvar as alterações?",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.No) return;

                    if (!ValideteCsosnLength())
                    {
                        SetTextOnStatusBar("Código CSOSN deve conter três dígitos.",
                            BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        FillAll();
                        return;
                    }

                    if (!ValideateCstCsosn())
                    {
                        SetTextOnStatusBar("Já existe um registro com estes dados.",
                            BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        FillAll();
                        return;
                    }

                    DBInvOne.Save(_relationCson);
                    base.ShowSucessfullMessage("Operação realizada com sucesso.");
                    base.UpdateFormMode(cmdOK, BoFormMode.fm_OK_MODE);
                    // An empty list makes the following FillAll read the saved state back from the
                    // database.
                    _relationCson = new List<SettingRelationCstCsosn>();
                    FillAll();
                }
                else
                {
                    this.DialogResult = DialogResult.Cancel;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                base.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// True when every row not flagged Deleted has a CSOSN suffix of exactly three characters.
        /// For example, "101" passes and "10" fails, while a deleted row holding "1" is ignored.
        /// </summary>
        private bool ValideteCsosnLength()
        {
            return !_relationCson.Any(c => c.CsosnSuffix.Length != 3 && !(c.StateRecord == Nampula.DI.eState.Deleted));
        }

        /// <summary>
        /// Reports false when any row shares CstSuffix, SourceId and CsonCfop with another row
        /// whose CsosnSuffix is non-empty; CsosnSuffix itself is not compared. For example, two
        /// rows with "00", source 1 and CFOP "5102", holding CSOSN "101" and "102", give a count of
        /// 2 and fail. A grid source that is not this list type also returns false.
        /// </summary>
        private bool ValideateCstCsosn()
        {
            try
            {
                if (!(viewCsosn.DataSource
                        is List<SettingRelationCstCsosn> data))
                {
                    return false;
                }

                var currentRow = data.FirstOrDefault(row =>
                    data.Count(r => r.CstSuffix == row.CstSuffix &&
                                    r.SourceId == row.SourceId &&
                                    !string.IsNullOrEmpty(r.CsosnSuffix) &&
                                    r.CsonCfop == row.CsonCfop) > 1);
                
                if (currentRow == null) return true;

                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // The exception is rethrown after logging, so cmdOK_Click's handler shows it to
                // the user.
                throw;
            }
        }

        #endregion

        #region Métodos Excel

        private void btnExcel_Click(object sender, EventArgs e)
        {
            try
            {
                btnExcel.ContextMenuStrip.Show(Cursor.Position);
            }
            catch (Exception ex)
            {
                base.ShowMessageError(ex);
            }
        }

        public void MenuExcel()
        {
            btnExcel.ContextMenuStrip = new ContextMenuStrip();
            btnExcel.ContextMenuStrip
                .Items
                .Add("Exportar Arquivo", Resources.Excel, new EventHandler(ExportarExcel));
            btnExcel.ContextMenuStrip
                .Items
                .Add("Importar Arquivo", Resources.Excel, new EventHandler(ImportarExcel));
        }

        public void ExportarExcel(object sender, EventArgs e)
        {
            ExportThreads();
        }

        /// <summary>
        /// SaveFileDialog needs a single-threaded apartment, so the export runs on a new STA
        /// thread. The thread is foreground, so the process keeps running until the export
        /// finishes.
        /// </summary>
        public void ExportThreads()
        {
            Thread thread = new Thread(Export);
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = false;
            thread.Start();
        }

        public void Export()
        {
            try
            {
                var save = new SaveFileDialog { RestoreDirectory = true };
                string folderTaxOne = save.ShowDialog() == DialogResult.OK ? save.FileName : string.Empty;
                // An empty path means the dialog was cancelled.
                if (folderTaxOne == string.Empty) return;

                Cursor.Current = Cursors.WaitCursor;
                var linhasDocumento = ObterLinhasImportacao();
                ExportarLinhasExcel(linhasDocumento, folderTaxOne);
                Cursor.Current = Cursors.Default;
                base.ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex)
            {
                Cursor.Current = Cursors.Default;
                base.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Builds the rows to export from a copy of the grid's list, so RemoveAll does not touch
        /// the bound data. Rows with Id 0, which have not yet been saved, are dropped, and only the
        /// five exported fields are copied into new objects.
        /// </summary>
        private List<SettingRelationCstCsosn> ObterLinhasImportacao()
        {
            var linhasImportadas = new List<SettingRelationCstCsosn>();
            var linhasDocumento = (dataGrid1.DataSource as List<SettingRelationCstCsosn>).ToList();

            linhasDocumento.RemoveAll(c => c.Id == 0);

            foreach (var item in linhasDocumento)
            {
                linhasImportadas.Add
                (
                    new SettingRelationCstCsosn()
                    {
                        Id = item.Id,
                        SourceId = item.SourceId,
                        CstSuffix = item.CstSuffix,
                        CsosnSuffix = item.CsosnSuffix,
                        CsonCfop = item.CsonCfop
                    }
                );
            }

            return linhasImportadas;
        }

        public void ExportarLinhasExcel(List<SettingRelationCstCsosn> linhasDocumento, string diretorio)
        {
            if (diretorio == null || string.IsNullOrEmpty(diretorio)) return;

            var exportador = new ExportadorParaExcel();
            // Rows go to a sheet named "LinhasDocumentos", with headers taken from the column map
            // below.
            exportador.AdicionarInformacoes(linhasDocumento, ObterColunasLinhaDocumento(), "LinhasDocumentos");
            exportador.Exportar(diretorio, false);
        }

        /// <summary>
        /// Maps each of the five exported field names to its display description. The same five
        /// fields are copied by ObterLinhasImportacao.
        /// </summary>
        public static Dictionary<string, string> ObterColunasLinhaDocumento()
        {
            return new Dictionary<string, string>
            {
                [SettingRelationCstCsosn.FieldsName.Id] =
                    SettingRelationCstCsosn.FieldsDescription.Id,
                [SettingRelationCstCsosn.FieldsName.SourceId] =
                    SettingRelationCstCsosn.FieldsDescription.SourceId,
                [SettingRelationCstCsosn.FieldsName.CstSuffix] =
                    SettingRelationCstCsosn.FieldsDescription.CstSuffix,
                [SettingRelationCstCsosn.FieldsName.CsosnSuffix] =
                    SettingRelationCstCsosn.FieldsDescription.CsosnSuffix,
                [SettingRelationCstCsosn.FieldsName.CsonCfop] =
                    SettingRelationCstCsosn.FieldsDescription.CsonCfop,
            };
        }

        public void ImportarExcel(object sender, EventArgs e)
        {
            try
            {
                string diretorio = string.Empty;
                using (var fileDialog = new OpenFileDialog())
                {
                    fileDialog.Filter = "Excel Worksheets | *.xlsx";
                    fileDialog.Title = "Arquivo Excel";

                    // Cancelling the file dialog ends the import before the confirmation prompt.
                    if (fileDialog.ShowDialog(this) != DialogResult.OK) return;
                    diretorio = fileDialog.FileName;
                }

                if (NegarAcao("Deseja efetuar a importação" +
                    " a partir da planilha corrigida?") || string.IsNullOrEmpty(diretorio)) return;

                // CarregarArquivo handles its own errors, so CarregarDados and the success message
                // still run after it reports a problem.
                CarregarArquivo(diretorio);
                CarregarDados();
                base.ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex)
            {
                base.ShowMessageError(ex);
            }
        }

        private void CarregarArquivo(string diretorio)
        {
            try
            {
                var importadorExcel = new ImportadorDeExcel();
                var importadorCstCson = new ImportadorRelacaoCstCson();
                var tabelaLinhas = importadorExcel.LeituraDeArquivoExcel(diretorio, false).FirstOrDefault();

                if (tabelaLinhas == null)
                    throw new Exception("Nenhuma linha encontrada no arquivo!");

                // The sheet must have exactly as many columns as viewCsosn has.
                if (tabelaLinhas.Columns.Count !=
                    viewCsosn.Columns.Count())
                    throw new Exception("Planilha não contempla" +
                        " todos os campos correspondentes!");

                var linhasImportadas = importadorCstCson.CarregarArquivoExcelCstCson(tabelaLinhas);
                // Existing rows that the type's own equality does not find among the imported
                // rows. Each such row causes any imported row with the same Id to be dropped. For
                // example, an existing Id 5 that differs from the imported Id 5 removes that
                // imported row, so imported rows never overwrite existing rows by Id.
                var linhasDiferentes = _relationCson.Except(linhasImportadas);

                if (!linhasImportadas.Any()) throw new Exception("Nenhuma linha" +
                    " encontrada no arquivo!");

                if (linhasDiferentes.Any())
                    foreach (var reboq in linhasDiferentes)
                        linhasImportadas.RemoveAll(x => x.Id == reboq.Id);

                if (!linhasImportadas.Any()) throw new Exception("Os dados já" +
                    " constam na tabela de Relação Cst x Csosn!");

                // The remaining rows are appended to the master list and are saved only when OK is
                // pressed.
                foreach (var item in linhasImportadas)
                    _relationCson.Add(item);

                viewCsosn.RefreshData();
                base.UpdateFormMode(cmdOK, BoFormMode.fm_UPDATE_MODE);
            }
            catch (Exception ex)
            {
                base.ShowMessageError(ex);
            }
        }

        private void CarregarDados()
        {
            // Binds the grid directly to the full master list after an import.
            dataGrid1.DataSource = _relationCson;
            viewCsosn.BestFitColumns();
        }

        /// <summary>
        /// Returns true when the user answers anything other than Yes, that is, when the action
        /// should be abandoned.
        /// </summary>
        private bool NegarAcao(string mensagem)
        {
            var resposta =
                base.MessageBox(mensagem,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (resposta == DialogResult.Yes) return false;
            else return true;
        }
        #endregion
    }
}
