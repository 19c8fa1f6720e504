/*
 * Windows Forms dialog for managing the custom DANFe print layouts (FastReport .frx files stored
 * as LayoutImpressao records) of each company entity flagged to use them. The left grid lists
 * entities from a query that joins Entidade to SettingCompany, and focusing an entity reloads the
 * right grid with its layouts and the checkbox with its "apply to branches" setting. Import, edit,
 * set-as-default and delete write to the database at once, while renamed layouts and the checkbox
 * value are saved only when OK is pressed in update mode. FormMode is the shared state: actions
 * that change something switch it to update mode, and OK in that mode saves and then returns it to
 * OK mode, so a second OK closes the form.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using Nampula.UI.Helpers.Extentions;
using Nampula.UI;
using Nampula.DI.B1.Counties;
using InvoiceOne.DI.Settings;
using TaxOne.UI.Logs;
using InvoiceOne.DI;
using TaxOne.DI.Entidades;
using Nampula.DI.B1.Countries;
using Nampula.DI;
using TaxOne.Tipos;
using Nampula.UI.Helpers;
using TaxOne.DI;
using TaxOne.DI.Helpers;
using InvoiceOne.DI.Impressao;
using TaxOne.DI.LogTables;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.CartaDeCorrecao;

namespace InvoiceOne.UI.Settings.DanfeCustomizado
{
    /// <summary>
    /// The constructor, the grid event handlers and the button click handlers all read the focused
    /// row of gridViewEntidades to get the entity id, so most actions need an entity to be focused
    /// first.
    /// </summary>
    public class DanfeCustomizadoForm : Nampula.UI.Form
    {
        private System.ComponentModel.IContainer components;
        private Nampula.UI.Button buttonListar;
        private Nampula.UI.EditTextButton editTextEmpresaNome;
        private Nampula.UI.EditText editTextEmpresaId;
        private StaticText staticTextEmpresa;
        private Nampula.UI.Button buttonCancelar;
        private Nampula.UI.DataGrid dataGridEntidades;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewEntidades;
        private System.Windows.Forms.GroupBox groupBox1;
        private Nampula.UI.DataGrid dataGridLayouts;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewLayouts;
        private Nampula.UI.Button buttonVisualizar;
        private Nampula.UI.Button buttonEditar;
        private Nampula.UI.Button buttonExportar;
        private Nampula.UI.Button buttonImportar;
        private Nampula.UI.Button buttonDefinirComoPadrao;
        private Nampula.UI.Button buttonExcluir;
        private Nampula.UI.Button buttonOk;
        /// <summary>
        /// Shows the stored AtualizarDanfeCustomizadoParaFiliais value of the focused entity; a
        /// change is only written by AtualizarSetting when OK is pressed.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxAplicarParaAsFiliais;
        private Nampula.UI.Button button1;
        /// <summary>
        /// The single service instance used by PreencherParametro, buttonDefinirComoPadrao_Click
        /// and AtualizarSetting to load the SettingCompany of an entity id.
        /// </summary>
        private SettingService SettingService = new SettingService();
        /// <summary>
        /// Format calls come before fill calls because the grids need their columns before data is
        /// bound, and PreencherParametro and PreencherLayouts read the focused entity row, so
        /// PreencherEntidade must have loaded the entity grid first.
        /// </summary>
        public DanfeCustomizadoForm()
        {
            InitializeComponent();
            FormMode = Nampula.UI.BoFormMode.fm_OK_MODE;

            FormatarCompany();
            FormatarEntidade();
            PreencherEntidade();
            PreencherParametro();

            FormatarLayouts();
            LayoutsAtualizem();
            PreencherLayouts();
        }

        /// <summary>
        /// Passes the current InvOne database name to ServicoDeDanfeCustomizado before
        /// PreencherLayouts reads the layout table in the constructor.
        /// </summary>
        private void LayoutsAtualizem()
        {
            string database = DBInvOne.Instance.DataBaseName;

            new ServicoDeDanfeCustomizado().AtualizarLayouts(database);

        }

        /// <summary>
        /// Sets up the layout grid: the import menu, the columns built from the LayoutImpressao
        /// table, only Nome and NomeArquivo visible, and only Nome editable.
        /// </summary>
        private void FormatarLayouts()
        {
            CriarMenuExcelUnidadeFornecedor();
            // sem layouts carregados, as colunas da grade vêm dos campos da tabela
            if (gridViewLayouts.RowCount == 0)
                gridViewLayouts.FormatGrid<LayoutImpressao>(new DBInvOne());

            gridViewLayouts.OptionsDetail.EnableMasterViewMode = false;
            gridViewLayouts.SetVisbleOnly(new List<string> { LayoutImpressao.FieldsName.Nome, LayoutImpressao.FieldsName.NomeArquivo });
            gridViewLayouts.SetEditableOnly(new List<string> { LayoutImpressao.FieldsName.Nome });
            gridViewLayouts.Columns[LayoutImpressao.FieldsName.DataAdicao].Caption = "Data de Adição";
            gridViewLayouts.Columns[LayoutImpressao.FieldsName.Padrao].Caption = "Padrão";

            gridViewLayouts.BestFitColumns();

            // RowStyle bolds the default layouts and FocusedRowChanged locks the name of original
            // layouts; both handlers read the row as a LayoutImpressao, which holds because
            // PreencherLayouts binds a List of them.
            gridViewLayouts.RowStyle += GridViewLayouts_RowStyle;
            gridViewLayouts.FocusedRowChanged += GridViewLayouts_FocusedRowChanged;
        }

        /// <summary>
        /// Both menu items share one handler, which tells the fiscal model apart by the text of the
        /// clicked item, so these captions must stay equal to the text compared in
        /// ImportarDanfeCustomizado.
        /// </summary>
        private void CriarMenuExcelUnidadeFornecedor()
        {
            buttonImportar.ContextMenuStrip = new ContextMenuStrip();


            buttonImportar.ContextMenuStrip.Items.Add("Modelo Nfe", null, ImportarDanfeCustomizado);
            buttonImportar.ContextMenuStrip.Items.Add("Modelo Nfce", null, ImportarDanfeCustomizado);
        }

        /// <summary>
        /// Imports a .frx file as a new, non-original, non-default layout of the focused entity and
        /// saves it at once.
        /// </summary>
        private void ImportarDanfeCustomizado(object sender, EventArgs e)
        {
            try
            {
                if (gridViewEntidades.FocusedRowHandle < 0)
                    throw new Exception("Nenhuma empresa selecionada.");

                Cursor = Cursors.WaitCursor;

                var itemExportar = (sender as ToolStripItem).Text;

                // Only the exact caption "Modelo Nfce" gives model "65"; any other item text gives
                // "55".
                string codigoModelo = (itemExportar == "Modelo Nfce") ? "65" : "55";

                using (OpenFileDialog openFile = new OpenFileDialog())
                {
                    openFile.Title = "Relatório de Impressão";
                    openFile.RestoreDirectory = true;
                    openFile.Filter = "FastReport .net|*.frx";

                    if (openFile.ShowDialog(this) != DialogResult.OK)
                        return;

                    // The dialog result alone is not relied on; the file is checked again before
                    // its bytes are read.
                    if (!File.Exists(openFile.FileName))
                        throw new Exception("Arquivo não encontrado.");

                    LayoutImpressao layout = DBInvOne.CreateObject<LayoutImpressao>();
                    object id = gridViewEntidades.GetDataRow(gridViewEntidades.FocusedRowHandle)[Entidade.FieldsName.ID];
                    layout.Arquivo = File.ReadAllBytes(openFile.FileName);
                    layout.EntidadeId = id.To<int>();
                    layout.NomeArquivo = openFile.SafeFileName;
                    layout.CaminhoArquivo = openFile.FileName;
                    layout.Original = false;
                    layout.Padrao = false;
                    layout.DataAdicao = DateTime.Now;
                    layout.Modelo = codigoModelo;

                    // Throws before Add when the entity already has a layout with the same file
                    // name, so nothing is saved for a duplicate.
                    VerificarDuplicado(layout, id.To<int>());

                    layout.Add();

                    // The record is already stored; update mode is set so that OK next saves names
                    // and the branch setting instead of closing.
                    UpdateFormMode(buttonOk, BoFormMode.fm_UPDATE_MODE);

                    PreencherLayouts();

                    ShowSucessfullMessage("Operação realizada com sucesso.");
                }

            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
            finally
            {
                Cursor = Cursors.Default;
            }

        }

        /// <summary>
        /// Edit permission is a column option shared by every row, so it is switched each time the
        /// focus moves: locked while an Original layout is focused, open for any other.
        /// </summary>
        private void GridViewLayouts_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            try
            {
                var grid = sender as DevExpress.XtraGrid.Views.Grid.GridView;
                var layout = grid.GetRow(e.FocusedRowHandle) as LayoutImpressao;
                if (layout == null)
                    return;


                if (layout.Original)
                    grid.Columns[LayoutImpressao.FieldsName.Nome].OptionsColumn.AllowEdit = false;
                else
                    grid.Columns[LayoutImpressao.FieldsName.Nome].OptionsColumn.AllowEdit = true;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Draws the rows of default layouts (Padrao true) in bold; other rows keep the default
        /// font.
        /// </summary>
        private void GridViewLayouts_RowStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowStyleEventArgs e)
        {
            try
            {
                var grid = sender as DevExpress.XtraGrid.Views.Grid.GridView;
                var layout = grid.GetRow(e.RowHandle) as LayoutImpressao;
                if (layout == null)
                    return;

                if (layout.Padrao) e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Bold);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Links the id editor and the name editor to a choose-from-list over
        /// ObterTableQueryForCompany, which shows the listed entity and county columns and returns
        /// the ID and RazaoSocial of the chosen row.
        /// </summary>
        private void FormatarCompany()
        {
            TableQuery query = ObterTableQueryForCompany();
            new ChooseFromListHelper(
                editTextEmpresaId,
                editTextEmpresaNome,
                query,
                Entidade.FieldsName.ID,
                Entidade.FieldsName.RazaoSocial,
                "Empresas")
            {
                VisbleColumns =
                    {
                        Entidade.FieldsName.ID,
                        Entidade.FieldsName.RazaoSocial,
                        Entidade.FieldsName.NomeFantasia,
                        Entidade.FieldsName.CNPJ,
                        Entidade.FieldsName.CPF,
                        Entidade.FieldsName.IE,
                        Entidade.FieldsName.IM,
                        County.FieldsName.Name,
                        County.FieldsName.State,
                    }
            }.BeforeTryGetRecord += choose_BeforeTryGetRecord;
        }

        /// <summary>
        /// Runs before each lookup: the helper's current query is passed through
        /// GetQueryChooseEntity with the company database and user name, and the result replaces
        /// it. If that throws, the lookup is cancelled and the error is shown.
        /// </summary>
        private void choose_BeforeTryGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                var helper = sender as ChooseFromListHelper;
                var query = helper.Query;

                helper.Query = query.GetQueryChooseEntity(Program.GetCompanyDb(), Program.GetUserName());
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Builds the lookup query: Entidade as T0 joined to the company-database County as T1
        /// where Municipio equals AbsId, returning distinct rows of the identity fields plus county
        /// name and state.
        /// </summary>
        private TableQuery ObterTableQueryForCompany()
        {
            #region Tabelas
            Entidade entidade = DBTaxOne.CreateObject<Entidade>();
            County cidade = new County(Program.GetCompanyDb());
            #endregion

            #region Obtenção das Tabelas
            var queryEntidade = new TableQuery(entidade, false, "T0");
            var queryCidade = new TableQuery(cidade, false, "T1");
            #endregion

            #region Colunas
            queryEntidade.Fields.Add(entidade.Collumns[Entidade.FieldsName.ID]);
            queryEntidade.Fields.Add(entidade.Collumns[Entidade.FieldsName.RazaoSocial]);
            queryEntidade.Fields.Add(entidade.Collumns[Entidade.FieldsName.NomeFantasia]);
            queryEntidade.Fields.Add(entidade.Collumns[Entidade.FieldsName.CNPJ]);
            queryEntidade.Fields.Add(entidade.Collumns[Entidade.FieldsName.CPF]);
            queryEntidade.Fields.Add(entidade.Collumns[Entidade.FieldsName.IE]);
            queryEntidade.Fields.Add(entidade.Collumns[Entidade.FieldsName.IM]);
            queryEntidade.Fields.Add(entidade.Collumns[Entidade.FieldsName.Municipio]);

            queryEntidade.Fields.Add(cidade.Collumns[County.FieldsName.AbsId]);
            queryEntidade.Fields.Add(cidade.Collumns[County.FieldsName.Name]);
            queryEntidade.Fields.Add(cidade.Collumns[County.FieldsName.State]);
            queryEntidade.Distinct = true;
            #endregion

            #region Joins
            var paramEntidade = new QueryParam(entidade.Collumns[Entidade.FieldsName.Municipio])
            {
                Value1Column = new QueryParam(cidade.Collumns[County.FieldsName.AbsId])
            };

            var conditionEntidade = new WhereCollection { paramEntidade };
            queryEntidade.Joins.Add(new Join(queryCidade, conditionEntidade));

            #endregion

            return queryEntidade;
        }

        /// <summary>
        /// Formats the entity grid from the ObterColunas fields and pairs the Pais and Municipio
        /// columns with the Country and County code and name fields of the company database.
        /// </summary>
        private void FormatarEntidade()
        {
            string companyDb = Program.GetCompanyDb();
            var paramPais = GridViewExtension.CreateFormatGridParam<Country>(companyDb, Entidade.FieldsName.Pais, Country.FieldsName.Code, Country.FieldsName.Name);
            var paramMunicipio = GridViewExtension.CreateFormatGridParam<County>(companyDb, Entidade.FieldsName.Municipio, County.FieldsName.AbsId, County.FieldsName.Name);

            gridViewEntidades.FormatGrid(ObterColunas(), paramPais, paramMunicipio);
            gridViewEntidades.OptionsView.ColumnAutoWidth = false;
            gridViewEntidades.OptionsDetail.EnableMasterViewMode = false;
            gridViewEntidades.Columns[Entidade.FieldsName.IM].Caption = "Inscrição Municipal";
            gridViewEntidades.Columns[Entidade.FieldsName.IE].Caption = "Inscrição Estadual";
            gridViewEntidades.Columns[Entidade.FieldsName.CompanyDb].Caption = "Banco de Dados";
            gridViewEntidades.Columns[Entidade.FieldsName.Municipio].Caption = "Município";
            // CompanyId comes from the SettingCompany join and only links the tables, so it is
            // hidden.
            gridViewEntidades.Columns[SettingCompany.FieldsName.CompanyId].Visible = false;

            // Simple mask of 14 positions; with UseMaskAsDisplayFormat a stored value such as
            // 12345678000199 is shown as 12.345.678/0001-99.
            RepositoryItemTextEdit repoCnpj = new RepositoryItemTextEdit();
            repoCnpj.Mask.MaskType = MaskType.Simple;
            repoCnpj.Mask.EditMask = "AA.AAA.AAA/AAAA-AA";
            repoCnpj.Mask.UseMaskAsDisplayFormat = true;
            dataGridEntidades.RepositoryItems.Add(repoCnpj);
            gridViewEntidades.Columns[Entidade.FieldsName.CNPJ].ColumnEdit = repoCnpj;

            gridViewEntidades.SetColors();
            gridViewEntidades.BestFitColumns();
        }

        /// <summary>
        /// One field list used both to format the entity grid and as the select list in
        /// PreencherEntidade, so the bound DataTable columns match the grid columns;
        /// FormatarEntidade looks columns up by these names.
        /// </summary>
        private TableAdapterFieldCollection ObterColunas()
        {
            var queryMain = new TableQuery(DBTaxOne.CreateObject<Entidade>(), true, "T0");
            var queryImpressao = new TableQuery(DBInvOne.CreateObject<SettingCompany>(), true, "T1");

            return new TableAdapterFieldCollection
            {
                queryMain.Fields[Entidade.FieldsName.ID],
                queryMain.Fields[Entidade.FieldsName.CNPJ],
                queryMain.Fields[Entidade.FieldsName.CPF],
                queryMain.Fields[Entidade.FieldsName.RazaoSocial],
                queryMain.Fields[Entidade.FieldsName.NomeFantasia],
                queryMain.Fields[Entidade.FieldsName.IM],
                queryMain.Fields[Entidade.FieldsName.IE],
                queryMain.Fields[Entidade.FieldsName.Municipio],
                queryMain.Fields[Entidade.FieldsName.UF],
                queryMain.Fields[Entidade.FieldsName.CompanyDb],
                queryImpressao.Fields[SettingCompany.FieldsName.CompanyId]
            };
        }

        /// <summary>
        /// Saves the layout grid rows through Update, skipping Original layouts; the first row with
        /// an empty name throws, after earlier rows have already been saved.
        /// </summary>
        private void AtualizarLayouts()
        {
            for (int i = 0; i < gridViewLayouts.RowCount; i++)
            {
                var layout = gridViewLayouts.GetRow(i).To<LayoutImpressao>();
                if (string.IsNullOrEmpty(layout.Nome))
                    throw new Exception($"Layout [{layout.NomeArquivo}] está sem nome.");

                if (!layout.Original)
                    layout.Update();
            }

        }

        /// <summary>
        /// Only edits of the Nome column switch the form to update mode; the match relies on grid
        /// columns being named "col" plus the field name. Any error here is ignored.
        /// </summary>
        private void gridViewLayouts_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            try
            {
                if (e.Column.Name == "col" + LayoutImpressao.FieldsName.Nome)
                {
                    UpdateFormMode(buttonOk, BoFormMode.fm_UPDATE_MODE);
                }
            }
            catch { }
        }

        /// <summary>
        /// Reloads the entity list on every change of the id text, without the Listar flag, so an
        /// empty result leaves an empty grid instead of raising an error.
        /// </summary>
        private void editTextEmpresaId_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                PreencherEntidade();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Loads the entities whose SettingCompany row has UsarDanfeCustomizado true, optionally
        /// limited to the id typed in editTextEmpresaId, and binds them to the entity grid.
        /// </summary>
        private void PreencherEntidade(bool doBotaoListar = false)
        {
            Entidade entidade = DBTaxOne.CreateObject<Entidade>();
            SettingCompany settingCompany = DBInvOne.CreateObject<SettingCompany>();

            TableQuery queryEntidade = new TableQuery(entidade, false, "T0")
            {
                Fields = ObterColunas()
            };

            // Left join of SettingCompany on CompanyId = entity ID; the filter on the
            // SettingCompany flag that follows keeps only entities whose setting row has it set.
            queryEntidade.Joins.Add(new Join(
                new TableQuery(settingCompany, false, "T1"),
                new WhereCollection { new QueryParam(settingCompany.Collumns[SettingCompany.FieldsName.CompanyId]) { Value1Column = new QueryParam(entidade.Collumns[Entidade.FieldsName.ID]) } }));
            queryEntidade.Joins.Last().RelationShip = Nampula.DI.eJoinRelationShip.LeftJoin;

            queryEntidade.Where.Add(new QueryParam(settingCompany.Collumns[SettingCompany.FieldsName.UsarDanfeCustomizado], true));

            // When the converted id is not above zero no id filter is added and every flagged
            // entity is listed; with 7 only entity 7 is queried.
            int idFiltrado = ((string)editTextEmpresaId.Text).To<int>();

            if (idFiltrado > 0)
                queryEntidade.Where.Add(new QueryParam(entidade.Collumns[Entidade.FieldsName.ID], idFiltrado));

            var selectStatment = Nampula.DI.SqlDialects.SqlDialectFactory.Generator.GetSelectStatment(queryEntidade);
            var data = Connection.Instance.SqlServerQuery(selectStatment.Item1, selectStatment.Item2);

            foreach (DataRow row in data.Rows)
            {
                if (!string.IsNullOrEmpty(row[Entidade.FieldsName.CNPJ].To<string>()))
                {
                    row[Entidade.FieldsName.CNPJ] = row[Entidade.FieldsName.CNPJ].To<string>();
                }
            }

            // Only a click on Listar turns an empty result into an error, after clearing both
            // grids so no layouts of an unlisted entity stay on screen.
            if (data.Rows.Count == 0 && doBotaoListar)
            {
                dataGridLayouts.DataSource = dataGridEntidades.DataSource = default(DataTable);
                throw new Exception("Nenhuma empresa configurada para DANFe Customizado.");
            }


            dataGridEntidades.DataSource = data;
            gridViewEntidades.SetColors();
            gridViewEntidades.BestFitColumns();
        }

        /// <summary>
        /// Moving to another entity reloads its branch setting and its layouts.
        /// </summary>
        private void gridViewEntidades_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            try
            {
                PreencherParametro();
                PreencherLayouts();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Copies the focused entity's AtualizarDanfeCustomizadoParaFiliais into the checkbox and
        /// returns without change when no entity row is focused. Setting Checked raises
        /// CheckedChanged whenever the value differs, which switches the form to update mode.
        /// </summary>
        private void PreencherParametro()
        {
            DataRow entidade = gridViewEntidades.GetDataRow(gridViewEntidades.FocusedRowHandle);

            if (entidade == null || gridViewEntidades.FocusedRowHandle < 0)
                return;

            int entidadeId = entidade[Entidade.FieldsName.ID].To<int>();
            SettingCompany settingCompany = SettingService.GetSettingByCompanyId(entidadeId);



            checkBoxAplicarParaAsFiliais.Checked = settingCompany.AtualizarDanfeCustomizadoParaFiliais;
        }

        /// <summary>
        /// Loads every LayoutImpressao whose EntidadeId is the focused entity's ID into the layout
        /// grid; with no focused entity the grid keeps its previous contents.
        /// </summary>
        private void PreencherLayouts()
        {
            try
            {
                DataRow entidade = gridViewEntidades.GetDataRow(gridViewEntidades.FocusedRowHandle);

                if (entidade == null || gridViewEntidades.FocusedRowHandle < 0)
                    return;

                object entidadeId = entidade[Entidade.FieldsName.ID];

                LayoutImpressao layout = DBInvOne.CreateObject<LayoutImpressao>();
                TableQuery query = new TableQuery(layout, false);
                query.Where.Add(new QueryParam(layout.Collumns[LayoutImpressao.FieldsName.EntidadeId], entidadeId));


                List<LayoutImpressao> layouts = layout.FillCollection<LayoutImpressao>(query);

                // Clearing the source before assigning the new list makes the grid rebind even
                // when the new list resembles the old one.
                dataGridLayouts.DataSource = null;
                dataGridLayouts.DataSource = layouts;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Compares file names only, among all layouts loaded from the database and then filtered
        /// in memory to the entity; a file of the same name from another folder also counts as a
        /// duplicate.
        /// </summary>
        private void VerificarDuplicado(LayoutImpressao layout, int entidadeId)
        {
            DBTaxOne.GetByKey<Entidade>(entidadeId);

            IEnumerable<LayoutImpressao> layoutsDaEntidade = DBInvOne.GetAll<LayoutImpressao>().Where(c => c.EntidadeId == entidadeId);

            if (layoutsDaEntidade.Any(c => c.NomeArquivo == layout.NomeArquivo))
                throw new Exception($"Já existe um layout de DANFe baseado no arquivo [{layout.NomeArquivo}] para a entidade [{entidadeId}].");
        }

        /// <summary>
        /// Lists with the flag set, so an empty result clears the grids and reports that no company
        /// is configured.
        /// </summary>
        private void buttonListar_Click(object sender, EventArgs e)
        {
            try
            {
                PreencherEntidade(doBotaoListar: true);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Closes with Cancel and does not save pending name or checkbox changes; buttonCancelar is
        /// also the form's CancelButton, so Esc takes this path.
        /// </summary>
        private void buttonFechar_Click(object sender, EventArgs e)
        {
            try
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Makes the selected layouts the defaults, at most one per fiscal model, and writes them
        /// at once. The scope is the focused entity alone, or the entity and its branches when its
        /// stored setting says so; the unsaved checkbox state is not read here.
        /// </summary>
        private void buttonDefinirComoPadrao_Click(object sender, EventArgs e)
        {
            try
            {
                if (gridViewLayouts.FocusedRowHandle < 0)
                    throw new Exception("Nenhuma linha selecionada.");

                // The layout grid allows multi-row selection, so one click can set a "55" and a
                // "65" default together.
                List<LayoutImpressao> layoutsSelecionados = gridViewLayouts.GetRowsSelected<LayoutImpressao>();

                object entidadeId = gridViewEntidades.GetDataRow(gridViewEntidades.FocusedRowHandle)[Entidade.FieldsName.ID];

                Entidade entidade = DBTaxOne.GetByKey<Entidade>(entidadeId);

                SettingCompany settingCompany = SettingService.GetSettingByCompanyId(entidadeId.To<int>());

                LayoutImpressao modelo65 = layoutsSelecionados.FirstOrDefault(c => c.Modelo == "65");
                LayoutImpressao modelo55 = layoutsSelecionados.FirstOrDefault(c => c.Modelo == "55");

                List<LayoutImpressao> TodosOsLayouts = new List<LayoutImpressao>();

                // Two selected layouts of the same model are rejected before anything is written;
                // for example two "55" rows throw, while one "55" and one "65" pass.
                if (layoutsSelecionados.GroupBy(x => x.Modelo).Any(g => g.Count() > 1))
                {
                    throw new Exception("Erro ao definir um modelo padrão, selecione apenas um para cada modelo fiscal!");
                }

                // Reads the saved setting, so ticking the checkbox takes effect here only after OK
                // has stored it.
                if (settingCompany.AtualizarDanfeCustomizadoParaFiliais)
                {
                    TodosOsLayouts = ObterLayoutsDeEntidadeEFiliais(entidade);
                }
                else
                {
                    TodosOsLayouts = DBInvOne.GetAll<LayoutImpressao>(new KeyValuePair<string, object>(LayoutImpressao.FieldsName.EntidadeId, entidadeId)).ToList();
                }

                // Selected layouts of models other than "55" and "65" are ignored.
                if (modelo65 != null)
                {
                    AutalizarLayouts(TodosOsLayouts, modelo65);
                }

                if (modelo55 != null)
                {
                    AutalizarLayouts(TodosOsLayouts, modelo55);
                }

                UpdateFormMode(buttonOk, BoFormMode.fm_UPDATE_MODE);
                PreencherLayouts();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Sets the default by file name across the given layouts. First it collects the entities
        /// that have a layout with the chosen file and model, then clears Padrao on every layout of
        /// that model in those entities and saves them, and finally sets Padrao on each layout with
        /// that file and model. Example: choosing b.frx model 55 when entities 10 and 11 both have
        /// b.frx and 12 does not makes b.frx the default in 10 and 11 and leaves 12 as it was.
        /// </summary>
        private static void AutalizarLayouts(List<LayoutImpressao> todosOsLayouts, LayoutImpressao layout)
        {
            // só as entidades que têm o arquivo do layout trocam o padrão do modelo
            List<int> entidadesComOArquivo = todosOsLayouts.Where(c => c.NomeArquivo == layout.NomeArquivo && c.Modelo == layout.Modelo).Select(c => c.EntidadeId).ToList();

            todosOsLayouts.Where(c => c.Modelo == layout.Modelo && entidadesComOArquivo.Contains(c.EntidadeId)).ToList().ForEach(c =>
            {
                c.Padrao = false;
            });

            // Clearing is saved before the matching layouts are marked, so that each affected
            // entity ends with only the chosen file as default for the model.
            todosOsLayouts.Where(c => c.Modelo == layout.Modelo && entidadesComOArquivo.Contains(c.EntidadeId)).ToList().ForEach(c => c.Update());

            // em cada uma delas, o layout desse arquivo passa a ser o padrão
            todosOsLayouts.Where(c => c.NomeArquivo == layout.NomeArquivo && c.Modelo == layout.Modelo).ToList().ForEach(layoutSelecionado =>
            {
                layoutSelecionado.Padrao = true;
                layoutSelecionado.Update();
            });
        }

        /// <summary>
        /// Opens the model menu at the button's top-left corner; the actual import runs from the
        /// menu item handler.
        /// </summary>
        private void buttonImportar_Click(object sender, EventArgs e)
        {
            try
            {
                buttonImportar.ContextMenuStrip.Show(buttonImportar, new Point(0, 0));
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Writes the bytes of the focused layout to a .frx file chosen by the user.
        /// </summary>
        private void buttonExportar_Click(object sender, EventArgs e)
        {
            try
            {
                if (gridViewEntidades.FocusedRowHandle < 0)
                    throw new Exception("Nenhuma empresa selecionada.");

                if (gridViewLayouts.FocusedRowHandle < 0)
                    throw new Exception("Nenhuma linha selecionada.");

                LayoutImpressao layoutImpressao = gridViewLayouts.GetRow(gridViewLayouts.FocusedRowHandle).To<LayoutImpressao>();

                using (SaveFileDialog openFile = new SaveFileDialog())
                {
                    openFile.Title = "Relatório de Impressão";
                    openFile.RestoreDirectory = true;
                    openFile.OverwritePrompt = true;
                    openFile.Filter = "FastReport .net|*.frx";

                    if (openFile.ShowDialog(this) != DialogResult.OK)
                        return;

                    if (File.Exists(openFile.FileName))
                        File.Delete(openFile.FileName);

                    File.WriteAllBytes(openFile.FileName, layoutImpressao.Arquivo);
                }

                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Previews the focused layout with the default print parameters that ObterNFePadrao builds
        /// for the focused entity.
        /// </summary>
        private void buttonVisualizar_Click(object sender, EventArgs e)
        {
            try
            {
                if (gridViewEntidades.FocusedRowHandle < 0)
                    throw new Exception("Nenhuma empresa selecionada.");

                if (gridViewLayouts.FocusedRowHandle < 0)
                    throw new Exception("Nenhuma linha selecionada.");

                object highlighted = gridViewLayouts.GetRow(gridViewLayouts.FocusedRowHandle);
                object idEntidade = gridViewEntidades.GetDataRow(gridViewEntidades.FocusedRowHandle)[Entidade.FieldsName.ID];

                Entidade entidade = DBTaxOne.GetByKey<Entidade>(idEntidade);

                LayoutImpressao layout = highlighted.To<LayoutImpressao>();

                ServicoDeFormsDaDanfeCustomizada danfesCustomizadas = new ServicoDeFormsDaDanfeCustomizada();
                ParametrosDeImpressao parametrosDeImpressao = danfesCustomizadas.ObterNFePadrao(entidade);
                danfesCustomizadas.VisualizarDanfe(layout, parametrosDeImpressao);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Deletes the focused layout after a Yes confirmation; Original layouts are refused before
        /// any prompt.
        /// </summary>
        private void buttonExcluir_Click(object sender, EventArgs e)
        {
            try
            {
                if (gridViewEntidades.FocusedRowHandle < 0)
                    throw new Exception("Nenhuma empresa selecionada.");

                if (gridViewLayouts.FocusedRowHandle < 0)
                    throw new Exception("Nenhuma linha selecionada.");

                object highlighted = gridViewLayouts.GetRow(gridViewLayouts.FocusedRowHandle);
                object idEntidade = gridViewEntidades.GetDataRow(gridViewEntidades.FocusedRowHandle)[Entidade.FieldsName.ID];

                LayoutImpressao layout = highlighted.To<LayoutImpressao>();

                if (layout.Original)
                    throw new Exception("Layout principal da DANFe não pode ser excluído.");

                // The prompt uses the layout name, or the file name when the name is empty.
                string nomeLayout = string.IsNullOrEmpty(layout.Nome) ? layout.NomeArquivo : layout.Nome;

                string mensagem = $"Deseja remover o layout [{nomeLayout}] da entidade [{idEntidade}]? Esta ação é irreversível.";


                if (MessageBox(mensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                    return;

                layout.Remove();

                ShowSucessfullMessage("Operação realizada com sucesso.");
                PreencherLayouts();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Opens the focused non-original layout in the editor with the entity's default print
        /// parameters; a null result means nothing is saved, otherwise the user is asked before the
        /// bytes are replaced and stored.
        /// </summary>
        private void buttonEditar_Click(object sender, EventArgs e)
        {
            try
            {
                if (gridViewEntidades.FocusedRowHandle < 0)
                    throw new Exception("Nenhuma empresa selecionada.");

                if (gridViewLayouts.FocusedRowHandle < 0)
                    throw new Exception("Nenhuma linha selecionada.");

                LayoutImpressao layout = gridViewLayouts.GetRow(gridViewLayouts.FocusedRowHandle).To<LayoutImpressao>();

                if (layout.Original)
                    throw new Exception("Layout principal da DANFe não pode ser editado.");



                ServicoDeFormsDaDanfeCustomizada danfesCustomizadas = new ServicoDeFormsDaDanfeCustomizada();


                Entidade entidade = DBTaxOne.GetByKey<Entidade>(gridViewEntidades.GetDataRow(gridViewEntidades.FocusedRowHandle)[Entidade.FieldsName.ID]);
                ParametrosDeImpressao parametrosDeImpressao = danfesCustomizadas.ObterNFePadrao(entidade);

                byte[] arquivoEditado = danfesCustomizadas.EditarDanfe(layout, parametrosDeImpressao);

                if (arquivoEditado == null)
                    return;

                if (arquivoEditado != layout.Arquivo)
                {
                    if (MessageBox("Atualizar o layout de DANFe atual?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        return;

                    layout.Arquivo = arquivoEditado;
                    layout.Update();

                }
                UpdateFormMode(buttonOk, BoFormMode.fm_UPDATE_MODE);
                ShowSucessfullMessage("Operação realizada com sucesso.");
                PreencherLayouts();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void buttonNovoAPartirDe_Click(object sender, EventArgs e)
        {
            try
            {
                if (gridViewEntidades.FocusedRowHandle < 0)
                    throw new Exception("Nenhuma empresa selecionada.");

                if (gridViewLayouts.FocusedRowHandle < 0)
                    throw new Exception("Nenhuma linha selecionada.");

                LayoutImpressao layout = gridViewLayouts.GetRow(gridViewLayouts.FocusedRowHandle).To<LayoutImpressao>();

                ServicoDeFormsDaDanfeCustomizada danfesCustomizadas = new ServicoDeFormsDaDanfeCustomizada();

                Entidade entidade = DBTaxOne.GetByKey<Entidade>(gridViewEntidades.GetDataRow(gridViewEntidades.FocusedRowHandle)[Entidade.FieldsName.ID]);
                ParametrosDeImpressao parametrosDeImpressao = danfesCustomizadas.ObterNFePadrao(entidade);

                byte[] arquivoEditado = danfesCustomizadas.EditarDanfe(layout, parametrosDeImpressao);

                if (arquivoEditado == null)
                    return;

                UpdateFormMode(buttonOk, BoFormMode.fm_UPDATE_MODE);
                ShowSucessfullMessage("Operação realizada com sucesso.");
                PreencherLayouts();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// In OK mode the button closes the form; in update mode it checks names, saves the layout
        /// names and the branch setting, and returns to OK mode without closing.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            try
            {
                switch (FormMode)
                {
                    case Nampula.UI.BoFormMode.fm_OK_MODE:
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                        break;
                    case Nampula.UI.BoFormMode.fm_UPDATE_MODE:
                        // All names are checked before any layout is saved, so a missing name
                        // stops the save before any row is written.
                        VerificarNomeVazio();
                        AtualizarLayouts();
                        AtualizarSetting();
                        UpdateFormMode(buttonOk, BoFormMode.fm_OK_MODE);
                        ShowSucessfullMessage("Operação realizada com sucesso.");
                        break;
                }

            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Throws on the first layout row whose Nome is empty, without saving anything.
        /// </summary>
        private void VerificarNomeVazio()
        {
            for (int i = 0; i < gridViewLayouts.RowCount; i++)
            {
                var layout = gridViewLayouts.GetRow(i).To<LayoutImpressao>();
                if (string.IsNullOrEmpty(layout.Nome))
                    throw new Exception("Há um ou mais layouts sem nome preenchido.");
            }
        }

        /// <summary>
        /// Stores the checkbox value in the SettingCompany of the focused entity; with no entity
        /// focused nothing is saved.
        /// </summary>
        private void AtualizarSetting()
        {
            if (this.gridViewEntidades.FocusedRowHandle < 0)
            {
                return;
            }
            var entidade = this.gridViewEntidades.GetDataRow(gridViewEntidades.FocusedRowHandle);
            int entidadeId = entidade[Entidade.FieldsName.ID].To<int>();
            SettingCompany settingCompany = SettingService.GetSettingByCompanyId(entidadeId);

            settingCompany.AtualizarDanfeCustomizadoParaFiliais = checkBoxAplicarParaAsFiliais.Checked;
            settingCompany.Update();
        }

        /// <summary>
        /// Uses the entity ids returned by ServicoDeDanfeCustomizado.ObterLayouts in an IN filter
        /// on EntidadeId and returns every layout of those entities.
        /// </summary>
        private List<LayoutImpressao> ObterLayoutsDeEntidadeEFiliais(Entidade entidade)
        {
            List<int> idsDeEntidadeEFiliais = new ServicoDeDanfeCustomizado().ObterLayouts(entidade);

            LayoutImpressao layout = DBInvOne.CreateObject<LayoutImpressao>();
            var query = new TableQuery(layout, false);
            query.Where.Add(new QueryParam(layout.Collumns[LayoutImpressao.FieldsName.EntidadeId], eCondition.In, idsDeEntidadeEFiliais));

            return layout.FillCollection<LayoutImpressao>(query);

        }

        /// <summary>
        /// Only marks the form as changed; the value is written by AtualizarSetting when OK is
        /// pressed.
        /// </summary>
        private void checkBoxAplicarParaAsFiliais_CheckedChanged(object sender, EventArgs e)
        {
            UpdateFormMode(buttonOk, BoFormMode.fm_UPDATE_MODE);
        }

        /// <summary>
        /// Opens the change log of layouts for one entity: the id typed in editTextEmpresaId is
        /// used, or the focused row's id when the text is empty, and an id of 0 is rejected.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                var i = this.gridViewEntidades.GetFocusedDataRow();
                int id = string.IsNullOrEmpty(editTextEmpresaId.Text) ? (i?[Entidade.FieldsName.ID]).To<int>() : ((string)editTextEmpresaId.Text).To<int>();

                if (id.Equals(0))
                {
                    throw new Exception("Nenhuma entidade Selecionada");
                }

                // With no layout for the entity there is nothing to log against, so an error is
                // shown instead of an empty form.
                List<LayoutImpressao> objects = DBInvOne.GetAll<LayoutImpressao>(new KeyValuePair<string, object>(LayoutImpressao.FieldsName.EntidadeId, id));
                if (objects.Count == 0)
                {
                    throw new Exception("Nenhuma alteração encontrada");
                }
                ShowChangeLogForm(objects.FirstOrDefault(), id);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Opens the log form non-modally, so this dialog stays usable while it is open.
        /// </summary>
        private static void ShowChangeLogForm(LayoutImpressao setting, int id)
        {
            LogTablesParams logParams = CreateLogParams(id);
            var changeHistoryForm = new LogForm<LayoutImpressao>(setting, logParams);
            changeHistoryForm.Show();
        }

        /// <summary>
        /// Makes the log form query its entries by EntidadeId equal to the given id.
        /// </summary>
        private static LogTablesParams CreateLogParams(int id) => new LogTablesParams
        {
            ColumnToConsultAndValue = new KeyValuePair<string, object>(LayoutImpressao.FieldsName.EntidadeId, id)
        };

        /// <summary>
        /// Frees the designer container's components before the base form is disposed.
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
        /// Creates and places the controls and wires the event handlers used above, including
        /// multi-row selection on the layout grid for set-as-default and the OK and Cancel buttons
        /// as the form's accept and cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonListar = new Nampula.UI.Button();
            this.editTextEmpresaNome = new Nampula.UI.EditTextButton();
            this.editTextEmpresaId = new Nampula.UI.EditText();
            this.staticTextEmpresa = new Nampula.UI.StaticText();
            this.buttonCancelar = new Nampula.UI.Button();
            this.dataGridEntidades = new Nampula.UI.DataGrid();
            this.gridViewEntidades = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dataGridLayouts = new Nampula.UI.DataGrid();
            this.gridViewLayouts = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.buttonVisualizar = new Nampula.UI.Button();
            this.buttonEditar = new Nampula.UI.Button();
            this.buttonExportar = new Nampula.UI.Button();
            this.buttonImportar = new Nampula.UI.Button();
            this.buttonDefinirComoPadrao = new Nampula.UI.Button();
            this.buttonExcluir = new Nampula.UI.Button();
            this.buttonOk = new Nampula.UI.Button();
            this.checkBoxAplicarParaAsFiliais = new System.Windows.Forms.CheckBox();
            this.button1 = new Nampula.UI.Button();
            ((System.ComponentModel.ISupportInitialize)(this.editTextEmpresaNome.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.editTextEmpresaId.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridEntidades)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewEntidades)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridLayouts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewLayouts)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonListar
            // 
            this.buttonListar.Location = new System.Drawing.Point(422, 9);
            this.buttonListar.Name = "buttonListar";
            this.buttonListar.Size = new System.Drawing.Size(79, 23);
            this.buttonListar.TabIndex = 22;
            this.buttonListar.Text = "Listar";
            this.buttonListar.Click += new System.EventHandler(this.buttonListar_Click);
            // 
            // editTextEmpresaNome
            // 
            this.editTextEmpresaNome.DataSourceInformation = null;
            this.editTextEmpresaNome.Location = new System.Drawing.Point(172, 12);
            this.editTextEmpresaNome.Name = "editTextEmpresaNome";
            this.editTextEmpresaNome.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.editTextEmpresaNome.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.editTextEmpresaNome.Properties.Appearance.Options.UseBackColor = true;
            this.editTextEmpresaNome.Properties.Appearance.Options.UseFont = true;
            this.editTextEmpresaNome.Properties.Appearance.Options.UseTextOptions = true;
            this.editTextEmpresaNome.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.editTextEmpresaNome.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.editTextEmpresaNome.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.editTextEmpresaNome.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.editTextEmpresaNome.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.editTextEmpresaNome.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.editTextEmpresaNome.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.editTextEmpresaNome.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.editTextEmpresaNome.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.editTextEmpresaNome.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.editTextEmpresaNome.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.editTextEmpresaNome.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.editTextEmpresaNome.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.editTextEmpresaNome.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.editTextEmpresaNome.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.editTextEmpresaNome.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.editTextEmpresaNome.Properties.AutoHeight = false;
            this.editTextEmpresaNome.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.editTextEmpresaNome.Properties.DisplayFormat.FormatString = "f0";
            this.editTextEmpresaNome.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.editTextEmpresaNome.Properties.EditFormat.FormatString = "f0";
            this.editTextEmpresaNome.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.editTextEmpresaNome.Size = new System.Drawing.Size(242, 17);
            this.editTextEmpresaNome.TabIndex = 20;
            // 
            // editTextEmpresaId
            // 
            this.editTextEmpresaId.DataSourceInformation = null;
            this.editTextEmpresaId.Location = new System.Drawing.Point(66, 12);
            this.editTextEmpresaId.Name = "editTextEmpresaId";
            this.editTextEmpresaId.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.editTextEmpresaId.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.editTextEmpresaId.Properties.Appearance.Options.UseBackColor = true;
            this.editTextEmpresaId.Properties.Appearance.Options.UseFont = true;
            this.editTextEmpresaId.Properties.Appearance.Options.UseTextOptions = true;
            this.editTextEmpresaId.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.editTextEmpresaId.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.editTextEmpresaId.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.editTextEmpresaId.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.editTextEmpresaId.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(243)))), ((int)(((byte)(156)))));
            this.editTextEmpresaId.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.editTextEmpresaId.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.editTextEmpresaId.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(229)))), ((int)(((byte)(242)))));
            this.editTextEmpresaId.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.editTextEmpresaId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.editTextEmpresaId.Properties.AutoHeight = false;
            this.editTextEmpresaId.Properties.DisplayFormat.FormatString = "f0";
            this.editTextEmpresaId.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.editTextEmpresaId.Properties.EditFormat.FormatString = "f0";
            this.editTextEmpresaId.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.editTextEmpresaId.Size = new System.Drawing.Size(100, 17);
            this.editTextEmpresaId.TabIndex = 19;
            this.editTextEmpresaId.EditValueChanged += new System.EventHandler(this.editTextEmpresaId_EditValueChanged);
            // 
            // staticTextEmpresa
            // 
            this.staticTextEmpresa.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticTextEmpresa.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.staticTextEmpresa.LinkedTo = this.editTextEmpresaNome;
            this.staticTextEmpresa.Location = new System.Drawing.Point(12, 12);
            this.staticTextEmpresa.Name = "staticTextEmpresa";
            this.staticTextEmpresa.Size = new System.Drawing.Size(160, 17);
            this.staticTextEmpresa.TabIndex = 21;
            this.staticTextEmpresa.Text = "Empresa";
            // 
            // buttonCancelar
            // 
            this.buttonCancelar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCancelar.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancelar.Location = new System.Drawing.Point(97, 402);
            this.buttonCancelar.Name = "buttonCancelar";
            this.buttonCancelar.Size = new System.Drawing.Size(75, 23);
            this.buttonCancelar.TabIndex = 16;
            this.buttonCancelar.Text = "Cancelar";
            this.buttonCancelar.Click += new System.EventHandler(this.buttonFechar_Click);
            // 
            // dataGridEntidades
            // 
            this.dataGridEntidades.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridEntidades.DontSavePosition = false;
            this.dataGridEntidades.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.dataGridEntidades.Location = new System.Drawing.Point(12, 35);
            this.dataGridEntidades.MainView = this.gridViewEntidades;
            this.dataGridEntidades.Name = "dataGridEntidades";
            this.dataGridEntidades.Size = new System.Drawing.Size(489, 356);
            this.dataGridEntidades.TabIndex = 15;
            this.dataGridEntidades.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewEntidades});
            // 
            // gridViewEntidades
            // 
            this.gridViewEntidades.GridControl = this.dataGridEntidades;
            this.gridViewEntidades.Name = "gridViewEntidades";
            this.gridViewEntidades.OptionsView.ShowGroupPanel = false;
            this.gridViewEntidades.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridViewEntidades_FocusedRowChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.dataGridLayouts);
            this.groupBox1.Location = new System.Drawing.Point(507, 35);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(414, 269);
            this.groupBox1.TabIndex = 24;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Layouts de Impressão";
            // 
            // dataGridLayouts
            // 
            this.dataGridLayouts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridLayouts.DontSavePosition = false;
            this.dataGridLayouts.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.dataGridLayouts.Location = new System.Drawing.Point(3, 16);
            this.dataGridLayouts.MainView = this.gridViewLayouts;
            this.dataGridLayouts.Name = "dataGridLayouts";
            this.dataGridLayouts.Size = new System.Drawing.Size(408, 250);
            this.dataGridLayouts.TabIndex = 10;
            this.dataGridLayouts.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewLayouts});
            // 
            // gridViewLayouts
            // 
            this.gridViewLayouts.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.gridViewLayouts.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.gridViewLayouts.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.gridViewLayouts.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.gridViewLayouts.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.gridViewLayouts.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.gridViewLayouts.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.gridViewLayouts.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.gridViewLayouts.GridControl = this.dataGridLayouts;
            this.gridViewLayouts.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.gridViewLayouts.Name = "gridViewLayouts";
            this.gridViewLayouts.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridViewLayouts.OptionsCustomization.AllowFilter = false;
            this.gridViewLayouts.OptionsCustomization.AllowGroup = false;
            this.gridViewLayouts.OptionsCustomization.AllowSort = false;
            this.gridViewLayouts.OptionsDetail.EnableMasterViewMode = false;
            this.gridViewLayouts.OptionsSelection.MultiSelect = true;
            this.gridViewLayouts.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.RowSelect;
            this.gridViewLayouts.OptionsSelection.ShowCheckBoxSelectorInColumnHeader = DevExpress.Utils.DefaultBoolean.False;
            this.gridViewLayouts.OptionsView.ShowDetailButtons = false;
            this.gridViewLayouts.OptionsView.ShowGroupPanel = false;
            this.gridViewLayouts.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridViewLayouts_CellValueChanged);
            // 
            // buttonVisualizar
            // 
            this.buttonVisualizar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonVisualizar.Location = new System.Drawing.Point(776, 339);
            this.buttonVisualizar.Name = "buttonVisualizar";
            this.buttonVisualizar.Size = new System.Drawing.Size(145, 23);
            this.buttonVisualizar.TabIndex = 39;
            this.buttonVisualizar.Text = "Visualizar";
            this.buttonVisualizar.Click += new System.EventHandler(this.buttonVisualizar_Click);
            // 
            // buttonEditar
            // 
            this.buttonEditar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonEditar.Location = new System.Drawing.Point(510, 339);
            this.buttonEditar.Name = "buttonEditar";
            this.buttonEditar.Size = new System.Drawing.Size(145, 23);
            this.buttonEditar.TabIndex = 38;
            this.buttonEditar.Text = "Editar";
            this.buttonEditar.Click += new System.EventHandler(this.buttonEditar_Click);
            // 
            // buttonExportar
            // 
            this.buttonExportar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonExportar.Location = new System.Drawing.Point(776, 310);
            this.buttonExportar.Name = "buttonExportar";
            this.buttonExportar.Size = new System.Drawing.Size(145, 23);
            this.buttonExportar.TabIndex = 37;
            this.buttonExportar.Text = "Exportar";
            this.buttonExportar.Click += new System.EventHandler(this.buttonExportar_Click);
            // 
            // buttonImportar
            // 
            this.buttonImportar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonImportar.Location = new System.Drawing.Point(510, 310);
            this.buttonImportar.Name = "buttonImportar";
            this.buttonImportar.Size = new System.Drawing.Size(145, 23);
            this.buttonImportar.TabIndex = 36;
            this.buttonImportar.Text = "Importar";
            this.buttonImportar.Click += new System.EventHandler(this.buttonImportar_Click);
            // 
            // buttonDefinirComoPadrao
            // 
            this.buttonDefinirComoPadrao.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDefinirComoPadrao.Location = new System.Drawing.Point(807, 12);
            this.buttonDefinirComoPadrao.Name = "buttonDefinirComoPadrao";
            this.buttonDefinirComoPadrao.Size = new System.Drawing.Size(114, 23);
            this.buttonDefinirComoPadrao.TabIndex = 40;
            this.buttonDefinirComoPadrao.Text = "Definir como padrão";
            this.buttonDefinirComoPadrao.Click += new System.EventHandler(this.buttonDefinirComoPadrao_Click);
            // 
            // buttonExcluir
            // 
            this.buttonExcluir.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonExcluir.Location = new System.Drawing.Point(776, 368);
            this.buttonExcluir.Name = "buttonExcluir";
            this.buttonExcluir.Size = new System.Drawing.Size(145, 23);
            this.buttonExcluir.TabIndex = 41;
            this.buttonExcluir.Text = "Excluir";
            this.buttonExcluir.Click += new System.EventHandler(this.buttonExcluir_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(12, 402);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 42;
            this.buttonOk.Text = "Ok";
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // checkBoxAplicarParaAsFiliais
            // 
            this.checkBoxAplicarParaAsFiliais.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxAplicarParaAsFiliais.AutoSize = true;
            this.checkBoxAplicarParaAsFiliais.Location = new System.Drawing.Point(585, 408);
            this.checkBoxAplicarParaAsFiliais.Name = "checkBoxAplicarParaAsFiliais";
            this.checkBoxAplicarParaAsFiliais.Size = new System.Drawing.Size(332, 17);
            this.checkBoxAplicarParaAsFiliais.TabIndex = 43;
            this.checkBoxAplicarParaAsFiliais.Text = "Aplicar alterações para a Matriz e Filiais da empresa selecionada";
            this.checkBoxAplicarParaAsFiliais.UseVisualStyleBackColor = true;
            this.checkBoxAplicarParaAsFiliais.CheckedChanged += new System.EventHandler(this.checkBoxAplicarParaAsFiliais_CheckedChanged);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Location = new System.Drawing.Point(178, 402);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 44;
            this.button1.Text = "Log";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // DanfeCustomizadoForm
            // 
            this.AcceptButton = this.buttonOk;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancelar;
            this.ClientSize = new System.Drawing.Size(933, 437);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.checkBoxAplicarParaAsFiliais);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonExcluir);
            this.Controls.Add(this.buttonDefinirComoPadrao);
            this.Controls.Add(this.buttonVisualizar);
            this.Controls.Add(this.buttonEditar);
            this.Controls.Add(this.buttonExportar);
            this.Controls.Add(this.buttonImportar);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonListar);
            this.Controls.Add(this.editTextEmpresaNome);
            this.Controls.Add(this.editTextEmpresaId);
            this.Controls.Add(this.staticTextEmpresa);
            this.Controls.Add(this.buttonCancelar);
            this.Controls.Add(this.dataGridEntidades);
            this.IconOptions.ShowIcon = false;
            this.MaximizeBox = false;
            this.Name = "DanfeCustomizadoForm";
            this.Text = "Customização da Impressão do Documento";
            ((System.ComponentModel.ISupportInitialize)(this.editTextEmpresaNome.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.editTextEmpresaId.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridEntidades)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewEntidades)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridLayouts)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewLayouts)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
