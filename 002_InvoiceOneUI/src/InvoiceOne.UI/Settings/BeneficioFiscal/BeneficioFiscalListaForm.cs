/*
 * Shows the stored fiscal benefit groups in a grid and lets the user add, edit or remove one
 * through a modal detail form, reloading the grid after each confirmed change. The Excel menu
 * either exports or imports rows. Export runs on its own STA thread: it asks for a target file,
 * copies the grid rows on the UI thread through Invoke, then writes them with ExportadorParaExcel.
 * Import passes the chosen .xlsx path to importExelWorker, whose DoWork hands it to the import
 * controller built around that same worker. When the worker completes, the grid is reloaded and
 * the outcome is reported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Services;
using Nampula.UI.Helpers.Extentions;
using TaxOne.DI.Excel;

namespace InvoiceOne.UI.Settings.BeneficioFiscal
{
    public partial class BeneficioFiscalListaForm : Nampula.UI.Form
    {
        #region Declarations

        /// <summary>
        /// Replaced on every import attempt and set back to null when the worker fails or
        /// completes.
        /// </summary>
        private StatusDoProgressoForm               _formularioStatusDoProgresso;
        /// <summary>
        /// Built once around importExelWorker, so the controller and this form's worker handlers
        /// share one BackgroundWorker.
        /// </summary>
        private readonly ControleExelDeImportacao   _controleDeImportacaoExel;

        #endregion

        #region Constructor and Destructor

        public BeneficioFiscalListaForm()
        {
            InitializeComponent();

            // Must follow InitializeComponent, because importExelWorker is only created there.
            _controleDeImportacaoExel = new ControleExelDeImportacao(this.importExelWorker);

            this.FormatarControles();

            this.MenuExcel();

            // Runs last, so the grid is already formatted and the menu already built when the data
            // is bound.
            this.Listar();
        }

        #endregion

        #region Methods
        
        private void FormatarControles()
        {
            var dIOne = new DBInvOne();

            // Builds the grid columns for BeneficioFiscalGrupo from the DBInvOne instance; the Id
            // column is then hidden so it never appears to the user.
            this.viewBeneficio.FormatGrid<BeneficioFiscalGrupo>(dIOne);

            this.viewBeneficio.Columns[BeneficioFiscalGrupo.FieldsName.Id].Visible = false;

            this.viewBeneficio.SetColors();

            this.viewBeneficio.BestFitColumns();
        }

        private void cmdNovo_Click(object sender, EventArgs e)
        {
            try
            {
                // A fresh object is opened in add mode. If the dialog is cancelled the method
                // returns with no reload and no message.
                using (var formulario = new BeneficioFiscalPorGrupoForm(DBInvOne.CreateObject<BeneficioFiscalGrupo>(), Nampula.UI.BoFormMode.fm_ADD_MODE))
                    if (formulario.ShowDialog(this) != DialogResult.OK)
                        return;

                this.Listar();

                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception exception)
            {
                ShowMessageError(exception, false);
            }
        }

        private void Listar()
        {
            var beneficios = DBInvOne.GetAll<BeneficioFiscalGrupo>();

            // Clearing the source first makes the grid drop the old binding before the freshly
            // loaded list is attached.
            this.grdBeneficio.DataSource = null;

            this.grdBeneficio.DataSource = beneficios;

            this.viewBeneficio.SetColors();

            this.viewBeneficio.BestFitColumns();
        }

        private void editarBtn_Click(object sender, EventArgs e)
        {
            try
            {
                var selecionado                 = this.ObterSelecionado();

                // The row is marked for update before the form opens, so saving treats it as an
                // existing record.
                selecionado.StateRecord         = Nampula.DI.eState.Update;

                using (var formulario = new BeneficioFiscalPorGrupoForm(selecionado, Nampula.UI.BoFormMode.fm_EDIT_MODE))
                    if (formulario.ShowDialog(this) != DialogResult.OK)
                        return;

                this.Listar();

                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception exception)
            {
                ShowMessageError(exception, false);
            }
        }

        private BeneficioFiscalGrupo ObterSelecionado()
        {
            // A negative handle means no data row is focused. The message reaches the user through
            // the caller's catch block.
            if (this.viewBeneficio.FocusedRowHandle < 0)
                throw new Exception("Não há linha selecionada");

            return this.viewBeneficio.GetSelected<BeneficioFiscalGrupo>();
        }

        #region Button's

        private void cmdOK_Click(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception exception)
            {
                ShowMessageError(exception, false);
            }
        }

        private void btnRemover_Click(object sender, EventArgs e)
        {
            try
            {                
                // This takes the selection directly, without the focused-row check in
                // ObterSelecionado.
                var selecionado = this.viewBeneficio.GetSelected<BeneficioFiscalGrupo>();                
                
                // Nothing is removed unless the user answers Yes.
                if (this.MessageBox("Deseja realmente excluir?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;
                
                selecionado.Remove();

                this.Listar();

                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception exception)
            {
                ShowMessageError(exception, false);
            }
        }

        private void btnExcel_Click(object sender, EventArgs e)
        {
            try
            {
                // The menu built in MenuExcel opens at the mouse position.
                this.btnExcel.ContextMenuStrip.Show(Cursor.Position);

            }
            catch (Exception exception)
            {
                ShowMessageError(exception, false);
            }
        }

        public void MenuExcel()
        {
            this.btnExcel.ContextMenuStrip = new ContextMenuStrip();

            this.btnExcel.ContextMenuStrip.Items.Add("Exportar Arquivo", Properties.Resources.Excel, new EventHandler(ExportarExcel));
            this.btnExcel.ContextMenuStrip.Items.Add("Importar Arquivo", Properties.Resources.Excel, new EventHandler(ImportarExcel));            
        }

        private void ImportarExcel(object sender, EventArgs e)
        {
            try
            {
                // A new progress form is tied to the worker before the file is chosen, so it is
                // replaced even if the user cancels the dialog.
                _formularioStatusDoProgresso    = new StatusDoProgressoForm(this.importExelWorker);
                var ofdConsulta                 = new OpenFileDialog { Filter = @"Excel Worksheets | *.xlsx", Title = @"Selecione o arquivo" };
                
                if (ofdConsulta.ShowDialog() != DialogResult.OK)
                    return;
                
                if (String.IsNullOrEmpty(ofdConsulta.FileName))
                    throw new Exception("Informe um diretório!");
                
                // The path becomes e.Argument in importExelWorker_DoWork. If the worker is already
                // busy, RunWorkerAsync throws InvalidOperationException, which the catch below
                // shows.
                importExelWorker.RunWorkerAsync(ofdConsulta.FileName);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception, false);
            }
        }

        private void ExportarExcel(object sender, EventArgs e)
        {
            ExportThreads();
        }

        #endregion

        #region Export Exel

        public void ExportThreads()
        {
            // SaveFileDialog needs an STA thread, hence the apartment state set before Start.
            var thread = new System.Threading.Thread(this.Export);
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            // As a foreground thread, it keeps the process alive until the export ends.
            thread.IsBackground = false;
            thread.Start();
        }

        private void Export()
        {
            try
            {
                var salvarArquivoDialog     = new SaveFileDialog { RestoreDirectory = true };
                // A cancelled dialog yields an empty path, which ends the export with nothing
                // written.
                var diretorio               = salvarArquivoDialog.ShowDialog() == DialogResult.OK ? salvarArquivoDialog.FileName : String.Empty;

                if (diretorio == String.Empty)
                    return;

                Cursor.Current = Cursors.WaitCursor;

                // The grid's data source belongs to the UI thread, so the copy is made there;
                // Invoke blocks until the list is returned.
                var linhas = (List<BeneficioFiscalGrupo>)this.Invoke(new Func<List<BeneficioFiscalGrupo>>(this.ObterLinhasImportacao));

                ExportarLinhasExcel(linhas, diretorio);

                Cursor.Current = Cursors.Default;

                // Messages go back through Invoke so they are shown on the UI thread.
                this.Invoke(new Action(() => ShowSucessfullMessage("Operação realizada com sucesso.")));
            }
            catch (Exception exception)
            {
                Cursor.Current = Cursors.Default;
                // The cursor is reset before the error is marshalled to the UI thread for display.
                this.Invoke(new Action(() => ShowMessageError(exception, false)));
            }
        }

        #endregion

        public void ExportarLinhasExcel(
            List<BeneficioFiscalGrupo>      linhas,
            String                          diretorio)
        {
            // A null or empty path returns without creating an exporter.
            if (diretorio == null || String.IsNullOrEmpty(diretorio))
                return;

            var exportadorDeExel    = new ExportadorParaExcel();

            // Column keys and headers come from ObterColunas, and the rows go to a sheet named
            // "Linhas".
            exportadorDeExel.AdicionarInformacoes(linhas, BeneficioFiscalListaForm.ObterColunas(), "Linhas");

            exportadorDeExel.Exportar(diretorio, false);
        }

        public static Dictionary<String, String> ObterColunas()
        {
            // Only these five fields are exported, in this order; Id is left out, as in the grid.
            var colunas = new Dictionary<String, String>
            {
                { BeneficioFiscalGrupo.FieldsName.GrupoItem,      BeneficioFiscalGrupo.FieldsDescription.GrupoItem      },
                { BeneficioFiscalGrupo.FieldsName.CodBeneficio,   BeneficioFiscalGrupo.FieldsDescription.CodBeneficio   },
                { BeneficioFiscalGrupo.FieldsName.Cst,            BeneficioFiscalGrupo.FieldsDescription.Cst            },
                { BeneficioFiscalGrupo.FieldsName.Uf,             BeneficioFiscalGrupo.FieldsDescription.Uf             },
                { BeneficioFiscalGrupo.FieldsName.Vigencia,       BeneficioFiscalGrupo.FieldsDescription.Vigencia       },
            };

            return colunas;
        }

        private List<BeneficioFiscalGrupo> ObterLinhasImportacao()
        {
            var resultado   = new List<BeneficioFiscalGrupo>();
            // The grid is bound to the List returned by DBInvOne.GetAll in Listar, and this cast
            // relies on that.
            var linhas      = this.grdBeneficio.DataSource as List<BeneficioFiscalGrupo>;

            foreach (var linha in linhas)
            {
                // Copies carry only the exported fields, so the export never works on the objects
                // bound to the grid.
                resultado.Add(new BeneficioFiscalGrupo
                {
                    GrupoItem       = linha.GrupoItem,
                    CodBeneficio    = linha.CodBeneficio,
                    Cst             = linha.Cst,
                    Uf              = linha.Uf,
                    Vigencia        = linha.Vigencia
                });
            }

            return resultado;
        }

        private void importExelWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var caminho = e.Argument as string;

                // Runs on the worker thread, and the controller built in the constructor is given
                // the path.
                this._controleDeImportacaoExel.IniciarImportacao(caminho);
            }
            catch (Exception exception)
            {
                // The reference is cleared before rethrowing. BackgroundWorker then passes the
                // exception to RunWorkerCompleted as e.Error.
                _formularioStatusDoProgresso    = null;

                throw;
            }
        }

        private void importExelWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_formularioStatusDoProgresso  != null)
                    _formularioStatusDoProgresso  = null;

                // Reloading happens before the outcome is checked, so the grid shows whatever is
                // stored after success, cancel or error alike.
                this.Listar();

                // Cancellation is checked first and returns early, so it never reaches the error
                // or success message.
                if (e.Cancelled)
                {
                    this.MessageBox("O processo de importaçao foi cancelado pelo usuário", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                if (e.Error != null)
                    ShowMessageError(e.Error, false);
                else
                    ShowSucessfullMessage("Processo de importaçao foi finalizado");
            }
            catch (Exception exception)
            {
                ShowMessageError(exception, false);
            }
        }

        #endregion
    }
}
