/*
 * Shows the tax-rate types (TipoDeAliquota) in a DevExpress grid and lets the user add, edit and
 * remove them. An Excel button opens a menu that imports per-NCM or per-item rate configurations
 * from a spreadsheet, or saves a blank template for either. The constructor builds the controls,
 * then formats the grid and menu, then loads the data; that order matters because the formatting
 * steps use the grid columns and the Excel button. Add and remove reload the grid through
 * CarregarControles afterwards; edit and the Excel actions do not. Every handler catches its own
 * exceptions and shows them with ShowMessageError, so a failure never closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes.DeterminacaoCclass;
using InvoiceOne.DI.Processes.DeterminacaoCclass.Excel;
using InvoiceOne.UI.Properties;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;

namespace InvoiceOne.UI.Settings.DeterminacaoCclass
{
    public class ListaAliquotaForm : Nampula.UI.Form
    {
        #region Variáveis

        private System.ComponentModel.IContainer components;
        private Nampula.UI.Button fecharBtn;
        private Nampula.UI.DataGrid grdAliquotas;
        private DevExpress.XtraGrid.Views.Grid.GridView viewAliquotas;
        private Nampula.UI.Button removerBtn;
        private Nampula.UI.Button editarBtn;
        private Nampula.UI.Button novoBtn;
        private Nampula.UI.Button btnExcel;
        /// <summary>
        /// Each form instance creates its own service objects; the handlers below share them.
        /// </summary>
        private readonly ServicoTributacaoCclass _servicoTributacaoCclass = new ServicoTributacaoCclass();
        private readonly ServicoDeImportacaoExcel _servicoDeImportacaoExcel = new ServicoDeImportacaoExcel();

        #endregion

        #region Eventos

        #region Construtor

        public ListaAliquotaForm()
        {
            // The designer controls must exist before FormatarControles attaches the Excel menu to
            // btnExcel and adds the column summary.
            InitializeComponent();
            FormatarControles();
            CarregarControles();
        }

        #endregion

        private void CarregarControles()
        {
            try
            {
                // If this call throws, the grid keeps whatever it showed before and the error is
                // displayed instead.
                var lstAliquotas = _servicoTributacaoCclass.ObterTipoDeAliquota();

                // Clearing the source before assigning the new list makes every reload replace the
                // grid contents, which the add and remove handlers depend on to show their
                // changes.
                grdAliquotas.DataSource = null;
                grdAliquotas.DataSource = lstAliquotas;
                viewAliquotas.BestFitColumns();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
        private void FormatarControles()
        {
            MenuExcel();
            //DataBase e Grid
            var dataBase = new DBInvOne();
            // Sets up the view's columns for TipoDeAliquota before any data is bound, so the count
            // summary below can find the Id column.
            viewAliquotas.FormatGrid<TipoDeAliquota>(dataBase);
            viewAliquotas.BestFitColumns();

            AddCountSummary(viewAliquotas, TipoDeAliquota.FieldsName.Id);
        }
        /// <summary>
        /// Turns the column's summary into a row count, for example 12 rows shows as "Linhas 12".
        /// pFieldName must name a column that already exists in the view, which is why this runs
        /// after FormatGrid.
        /// </summary>
        private void AddCountSummary(DevExpress.XtraGrid.Views.Grid.GridView pGridView, string pFieldName)
        {
            DevExpress.XtraGrid.GridSummaryItem item = pGridView.Columns[pFieldName].SummaryItem;
            item.SummaryType = DevExpress.Data.SummaryItemType.Count;
            item.DisplayFormat = "Linhas {0:N0}";
        }
        #endregion

        #region Botões


        /// <summary>
        /// The new type is saved only if the user confirms the entry dialog and then answers Yes to
        /// the confirmation; cancelling at either step writes nothing.
        /// </summary>
        private void novoBtn_Click(object sender, EventArgs e)
        {
            try
            {
                var form = new CadastrarTipoAliquotaForm();
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;

                int codigo = form.Codigo;
                string descricao = form.Descricao;

                if (MessageBox("Deseja realmente inserir o novo tipo de alíquota?",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                // Code and description are read from the dialog after it closes and passed as
                // entered; the grid is reloaded only after the insert succeeds.
                _servicoTributacaoCclass.AddTipoAliquota(codigo, descricao);
                CarregarControles();

            }
            catch (Exception err)
            {
                ShowMessageError(err);
            }
        }

        private void editarBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // GetFocusedRow returns null when no row is focused; that case is thrown as an
                // exception so the shared catch shows the message.
                var tipoAliquota = viewAliquotas.GetFocusedRow() as TipoDeAliquota;
                if (tipoAliquota == null)
                    throw new Exception("Nenhuma linha selecionada!");

                var frmAliquota = new AliquotasForm(tipoAliquota);
                // The grid is not reloaded after this dialog closes, so changes made there show
                // only on the next reload.
                frmAliquota.ShowDialog(this);


            }
            catch (Exception err)
            {
                ShowMessageError(err);
            }
        }

        private void fecharBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Setting DialogResult before Close lets a caller that opened this form with
                // ShowDialog receive OK.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception err)
            {
                ShowMessageError(err);
            }
        }

        private void removerBtn_Click(object sender, EventArgs e)
        {
            try
            {
                var tipoAliquota = viewAliquotas.GetFocusedRow() as TipoDeAliquota;
                if (tipoAliquota == null)
                    throw new Exception("Nenhuma linha selecionada!");

                if (MessageBox("Deseja remover a configuração selecionada?",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                // Removal goes through the entity's own Remove method, not through the service,
                // and is followed by a reload so the deleted row disappears.
                tipoAliquota.Remove();
                CarregarControles();
            }
            catch (Exception err)
            {
                ShowMessageError(err);
            }
        }

        private void btnExcel_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the menu built by MenuExcel at the mouse pointer rather than at the
                // button.
                btnExcel.ContextMenuStrip.Show(Cursor.Position);
            }
            catch (Exception err)
            {
                ShowMessageError(err);
            }
        }
        #endregion

        #region Excel
        /// <summary>
        /// Builds two submenus, NCM and Item, each offering Importar (load a spreadsheet) and
        /// Modelo (save the matching template). Items.Add(string) creates a menu item, which is why
        /// the cast to ToolStripDropDownItem works.
        /// </summary>
        public void MenuExcel()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            ToolStripDropDownItem subMenu = menu.Items.Add("Configuração por NCM") as ToolStripDropDownItem;
            subMenu.DropDownItems.Add("Importar", null, ImportarNcm);
            subMenu.DropDownItems.Add("Modelo", null, ModeloNcm);
            menu.Items.Add(subMenu);

            subMenu = menu.Items.Add("Configuração por Item") as ToolStripDropDownItem;
            subMenu.DropDownItems.Add("Importar", null, IportarItem);
            subMenu.DropDownItems.Add("Modelo", null, ModeloItem);
            menu.Items.Add(subMenu);

            btnExcel.ContextMenuStrip = menu;
        }

        /// <summary>
        /// Cancelling the file dialog returns silently. The empty-path check guards the case where
        /// OK comes back with no file name. The grid is not refreshed after the import.
        /// </summary>
        private void ImportarNcm(object sender, EventArgs e)
        {
            try
            {
                string caminhoDoArquivo = string.Empty;
                using (OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.Filter = "Excel Files|*.xlsx;*.xls";
                    openFileDialog.Title = "Selecionar Arquivo de Alíquotas";

                    if (openFileDialog.ShowDialog() != DialogResult.OK)
                        return;

                    caminhoDoArquivo = openFileDialog.FileName;
                }

                if (string.IsNullOrEmpty(caminhoDoArquivo))
                    throw new Exception("Caminho do arquivo deve ser informado!");

                // The selected path goes straight to the import service; any read or validation
                // error it throws is shown by the catch below.
                _servicoDeImportacaoExcel.ImportarNcmPorExcel(caminhoDoArquivo);

                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception err)
            {
                ShowMessageError(err);
            }
        }
        /// <summary>
        /// Writes the NCM template bytes embedded in the resources to the chosen path.
        /// File.WriteAllBytes overwrites an existing file of the same name.
        /// </summary>
        private void ModeloNcm(object sender, EventArgs e)
        {
            try
            {
                using (SaveFileDialog saveFileDialog = new SaveFileDialog())
                {
                    saveFileDialog.Filter = "Excel Files|*.xlsx";
                    saveFileDialog.Title = "Templete Alíquota por NCM";
                    saveFileDialog.FileName = "template_para_configuracao_de_aliquotas_ncm.xlsx";

                    if (saveFileDialog.ShowDialog() != DialogResult.OK)
                        return;

                    File.WriteAllBytes(saveFileDialog.FileName, Resources.template_para_configuracao_de_aliquotas_ncm);
                }

                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception err)
            {
                ShowMessageError(err);
            }
        }
        /// <summary>
        /// Same flow as ImportarNcm, but the file is handed to the item importer.
        /// </summary>
        private void IportarItem(object sender, EventArgs e)
        {
            try
            {
                string caminhoDoArquivo = string.Empty;
                using (OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.Filter = "Excel Files|*.xlsx;*.xls";
                    openFileDialog.Title = "Selecionar Arquivo de Alíquotas";

                    if (openFileDialog.ShowDialog() != DialogResult.OK)
                        return;

                    caminhoDoArquivo = openFileDialog.FileName;
                }

                if (string.IsNullOrEmpty(caminhoDoArquivo))
                    throw new Exception("Caminho do arquivo deve ser informado!");

                _servicoDeImportacaoExcel.ImportarItemPorExcel(caminhoDoArquivo);

                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception err)
            {
                ShowMessageError(err);
            }
        }
        /// <summary>
        /// Same flow as ModeloNcm, using the item template resource and its default file name.
        /// </summary>
        private void ModeloItem(object sender, EventArgs e)
        {
            try
            {
                using (SaveFileDialog saveFileDialog = new SaveFileDialog())
                {
                    saveFileDialog.Filter = "Excel Files|*.xlsx";
                    saveFileDialog.Title = "Templete Alíquota por Item";
                    saveFileDialog.FileName = "template_para_configuracao_de_aliquotas_item.xlsx";

                    if (saveFileDialog.ShowDialog() != DialogResult.OK)
                        return;

                    File.WriteAllBytes(saveFileDialog.FileName, Resources.template_para_configuracao_de_aliquotas_item);
                }

                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception err)
            {
                ShowMessageError(err);
            }
        }

        /// <summary>
        /// Disposes the designer container when disposing is true, then lets the base form release
        /// its own resources.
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
        /// Designer layout: the grid is anchored on all four sides so it grows with the form, and
        /// the buttons are anchored to the bottom. BeginInit/EndInit and SuspendLayout/ResumeLayout
        /// keep the grid and the layout from updating while properties are being set.
        /// </summary>
        private void InitializeComponent()
        {
            this.fecharBtn = new Nampula.UI.Button();
            this.grdAliquotas = new Nampula.UI.DataGrid();
            this.viewAliquotas = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.removerBtn = new Nampula.UI.Button();
            this.editarBtn = new Nampula.UI.Button();
            this.novoBtn = new Nampula.UI.Button();
            this.btnExcel = new Nampula.UI.Button();
            ((System.ComponentModel.ISupportInitialize)(this.grdAliquotas)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewAliquotas)).BeginInit();
            this.SuspendLayout();
            // 
            // fecharBtn
            // 
            this.fecharBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.fecharBtn.Location = new System.Drawing.Point(12, 317);
            this.fecharBtn.Name = "fecharBtn";
            this.fecharBtn.Size = new System.Drawing.Size(75, 23);
            this.fecharBtn.TabIndex = 12;
            this.fecharBtn.Text = "Fechar";
            this.fecharBtn.Click += new System.EventHandler(this.fecharBtn_Click);
            // 
            // grdAliquotas
            // 
            this.grdAliquotas.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grdAliquotas.DontSavePosition = false;
            this.grdAliquotas.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.grdAliquotas.Location = new System.Drawing.Point(12, 11);
            this.grdAliquotas.MainView = this.viewAliquotas;
            this.grdAliquotas.Name = "grdAliquotas";
            this.grdAliquotas.Size = new System.Drawing.Size(571, 302);
            this.grdAliquotas.TabIndex = 11;
            this.grdAliquotas.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewAliquotas});
            // 
            // viewAliquotas
            // 
            this.viewAliquotas.DetailHeight = 323;
            this.viewAliquotas.GridControl = this.grdAliquotas;
            this.viewAliquotas.Name = "viewAliquotas";
            this.viewAliquotas.OptionsView.ShowDetailButtons = false;
            this.viewAliquotas.OptionsView.ShowGroupPanel = false;
            // 
            // removerBtn
            // 
            this.removerBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.removerBtn.Location = new System.Drawing.Point(427, 317);
            this.removerBtn.Name = "removerBtn";
            this.removerBtn.Size = new System.Drawing.Size(75, 23);
            this.removerBtn.TabIndex = 14;
            this.removerBtn.Text = "Remover";
            this.removerBtn.Click += new System.EventHandler(this.removerBtn_Click);
            // 
            // editarBtn
            // 
            this.editarBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.editarBtn.Location = new System.Drawing.Point(346, 317);
            this.editarBtn.Name = "editarBtn";
            this.editarBtn.Size = new System.Drawing.Size(75, 23);
            this.editarBtn.TabIndex = 13;
            this.editarBtn.Text = "Editar";
            this.editarBtn.Click += new System.EventHandler(this.editarBtn_Click);
            // 
            // novoBtn
            // 
            this.novoBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.novoBtn.Location = new System.Drawing.Point(265, 317);
            this.novoBtn.Name = "novoBtn";
            this.novoBtn.Size = new System.Drawing.Size(75, 23);
            this.novoBtn.TabIndex = 15;
            this.novoBtn.Text = "Novo";
            this.novoBtn.Click += new System.EventHandler(this.novoBtn_Click);
            // 
            // btnExcel
            // 
            this.btnExcel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExcel.Location = new System.Drawing.Point(508, 317);
            this.btnExcel.Name = "btnExcel";
            this.btnExcel.Size = new System.Drawing.Size(75, 23);
            this.btnExcel.TabIndex = 31;
            this.btnExcel.Text = "&Excel";
            this.btnExcel.Click += new System.EventHandler(this.btnExcel_Click);
            // 
            // ListaAliquotaForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(595, 351);
            this.Controls.Add(this.btnExcel);
            this.Controls.Add(this.novoBtn);
            this.Controls.Add(this.removerBtn);
            this.Controls.Add(this.editarBtn);
            this.Controls.Add(this.fecharBtn);
            this.Controls.Add(this.grdAliquotas);
            this.IconOptions.ShowIcon = false;
            this.Name = "ListaAliquotaForm";
            this.Text = "Configurações de Alíquotas";
            ((System.ComponentModel.ISupportInitialize)(this.grdAliquotas)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewAliquotas)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
