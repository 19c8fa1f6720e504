/*
 * Loads, edits and saves the consumption items of an ALC/ZFM import event in a grid dialog. The
 * constructor fetches the event's items through EventProcessService into a BindingList, which the
 * grid edits in place. In edit mode, an event whose status is Authorized or AWAITING_BROADCAST is
 * shown read-only. OK stamps each item with the event's Id and BatchId, saves them together in one
 * transaction and closes the dialog with DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using Nampula.DI;
using Nampula.UI;
using DevExpress.XtraGrid.Views.Grid;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Events
{
    public class EventImportacaoAlcZfmForm : Nampula.UI.Form
    {
        /// <summary>
        /// Supplies the header text and the Id and BatchId that each item receives when saved.
        /// </summary>
        private readonly EventProcessNfe _eventProcess;
        private readonly BoFormMode _formMode;

        /// <summary>
        /// The grid edits these objects directly; only BtnOk_Click persists them, so Cancel leaves
        /// the database untouched.
        /// </summary>
        private BindingList<EventProcessImportacaoAlcZfmItem> _itens;
        private Nampula.UI.DataGrid _grid;
        private GridView _view;
        private Nampula.UI.Button _btnOk;
        private Nampula.UI.Button _btnCancel;
        private readonly EventProcessService _eventService = new EventProcessService();
        /// <summary>
        /// Statuses that lock editing, checked only in edit mode.
        /// </summary>
        private readonly ProcessStatusEnum[] _statusBloqueados = new[]
        {
            ProcessStatusEnum.Authorized, ProcessStatusEnum.AWAITING_BROADCAST
        };

        public EventImportacaoAlcZfmForm(EventProcessNfe eventProcess, BoFormMode formMode)
        {
            _eventProcess = eventProcess;
            _formMode = formMode;
            // Items are fetched by event Id before the layout is built, so binding can happen in
            // InitializeLayout.
            _itens = new BindingList<EventProcessImportacaoAlcZfmItem>(_eventService.GetProcessImportacaoAlcZfmItens(eventProcess.Id));
            InitializeLayout();
        }

        private void InitializeLayout()
        {
            Text = "Importação ALC/ZFM — Itens de consumo";
            Size = new System.Drawing.Size(860, 480);
            StartPosition = FormStartPosition.CenterParent;

            var info = new Label
            {
                Dock = DockStyle.Top, Height = 48,
                Text = $"NF {_eventProcess.Serial} · Lote {_eventProcess.BatchId} · Seq. {_eventProcess.NumSeqEvent}",
                Padding = new Padding(8)
            };

            _grid = new Nampula.UI.DataGrid { Dock = DockStyle.Fill };
            _view = new GridView();
            _grid.MainView = _view;
            _view.OptionsView.ShowGroupPanel = false;

            var panelBtn = new Panel { Dock = DockStyle.Bottom, Height = 44 };
            _btnCancel = new Nampula.UI.Button { Text = "Cancelar", DialogResult = DialogResult.Cancel, Left = 12, Top = 8, Width = 90 };
            _btnOk = new Nampula.UI.Button { Text = "OK", Left = 110, Top = 8, Width = 90 };
            _btnOk.Click += BtnOk_Click;
            panelBtn.Controls.AddRange(new Control[] { _btnCancel, _btnOk });

            // Adding the Fill grid first gives it the lowest docking priority, since WinForms
            // docks in reverse z-order; it therefore takes what the top label and the bottom panel
            // leave.
            Controls.Add(_grid);
            Controls.Add(panelBtn);
            Controls.Add(info);

            _grid.DataSource = _itens;
            // Called after binding because it indexes the view's columns by field name.
            FormatarGrid();

            // Edit mode alone does not lock the form: an event in edit mode with status
            // AWAITING_BROADCAST is locked, while an event in any other mode stays editable.
            if (_formMode == BoFormMode.fm_EDIT_MODE && _statusBloqueados.Contains(_eventProcess.StatusEnum))
            {
                _view.OptionsBehavior.Editable = false;
                _btnOk.Enabled = false;
            }
        }

        private void FormatarGrid()
        {
            // The identity and link columns are hidden; EventId and BatchId are assigned in code
            // at save time.
            _view.Columns[EventProcessImportacaoAlcZfmItem.FieldsName.Id].Visible = false;
            _view.Columns[EventProcessImportacaoAlcZfmItem.FieldsName.EventId].Visible = false;
            _view.Columns[EventProcessImportacaoAlcZfmItem.FieldsName.BatchId].Visible = false;
            _view.Columns[EventProcessImportacaoAlcZfmItem.FieldsName.NItem].Caption = "Item";
            _view.Columns[EventProcessImportacaoAlcZfmItem.FieldsName.VIBS].Caption = "vIBS";
            _view.Columns[EventProcessImportacaoAlcZfmItem.FieldsName.VCBS].Caption = "vCBS";
            _view.Columns[EventProcessImportacaoAlcZfmItem.FieldsName.Qtde].Caption = "Quantidade";
            _view.Columns[EventProcessImportacaoAlcZfmItem.FieldsName.Unidade].Caption = "Unidade";
            // Sizes each column to fit its caption and cell contents.
            _view.BestFitColumns();
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // With no items, this throws before any database work, and the message reaches the
                // user through the catch.
                if (_itens.IsEmpty()) throw new Exception("Informe ao menos um item de consumo.");
                // Every item is written under this single transaction; if any save throws,
                // Complete is never reached.
                using (var trans = TransManager.GetTrans("default", true))
                {
                    foreach (var item in _itens)
                    {
                        item.EventId = _eventProcess.Id;
                        item.BatchId = _eventProcess.BatchId;
                        // Id greater than zero means an existing row, which is updated; Id 0 means
                        // a row added in the grid, which is inserted.
                        if (item.Id > 0) item.Update();
                        else DBInvOne.Save(item);
                    }
                    trans.Complete();
                }
                // Set only after a completed transaction, so the caller can use DialogResult.OK as
                // proof of a successful save.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // On error the dialog stays open with the user's edits in place, so they can
                // correct the data and press OK again.
                ShowMessageError(ex, false);
            }
        }
    }
}
