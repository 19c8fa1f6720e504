/*
 * Loads, edits and saves the items of a perishing or loss event in a grid dialog. Besides quantity
 * and unit, these items carry the IBS and CBS credit reversal values. The constructor fetches the
 * event's rows through EventProcessService into a BindingList bound to the grid. In edit mode, an
 * event whose status is Authorized or AWAITING_BROADCAST locks both the grid and OK. OK stamps
 * every row with the event's Id and BatchId, saves all rows in one transaction and closes the
 * dialog with DialogResult.OK.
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
    public class EventPerecimentoPerdaForm : Nampula.UI.Form
    {
        /// <summary>
        /// Provides the NF, batch and sequence shown in the header, plus the Id and BatchId copied
        /// to each row on save.
        /// </summary>
        private readonly EventProcessNfe _eventProcess;
        private readonly BoFormMode _formMode;
        /// <summary>
        /// The grid edits these objects in place; only BtnOk_Click writes them, and Cancel discards
        /// the changes.
        /// </summary>
        private BindingList<EventProcessPerecimentoPerdaItem> _itens;
        private Nampula.UI.DataGrid _grid;
        private GridView _view;
        private Nampula.UI.Button _btnOk, _btnCancel;
        private readonly EventProcessService _eventService = new EventProcessService();
        /// <summary>
        /// Statuses that make the form read-only when it is opened in edit mode.
        /// </summary>
        private readonly ProcessStatusEnum[] _statusBloqueados = new[]
        {
            ProcessStatusEnum.Authorized, ProcessStatusEnum.AWAITING_BROADCAST
        };

        public EventPerecimentoPerdaForm(EventProcessNfe eventProcess, BoFormMode formMode)
        {
            _eventProcess = eventProcess;
            _formMode = formMode;
            // Rows are read once, by event Id, before the layout is built.
            _itens = new BindingList<EventProcessPerecimentoPerdaItem>(
                _eventService.GetProcessPerecimentoPerdaItens(eventProcess.Id));
            InitializeLayout();
        }

        private void InitializeLayout()
        {
            Text = "Perecimento/Perda — Itens do evento";
            // This dialog is wider than its sibling forms, making room for the two extra credit
            // reversal columns.
            Size = new System.Drawing.Size(960, 480);
            StartPosition = FormStartPosition.CenterParent;

            var info = new Label { Dock = DockStyle.Top, Height = 48,
                Text = $"NF {_eventProcess.Serial} · Lote {_eventProcess.BatchId} · Seq. {_eventProcess.NumSeqEvent}",
                Padding = new Padding(8) };

            _grid = new Nampula.UI.DataGrid { Dock = DockStyle.Fill };
            _view = new GridView();
            _grid.MainView = _view;
            _view.OptionsView.ShowGroupPanel = false;

            var panelBtn = new Panel { Dock = DockStyle.Bottom, Height = 44 };
            _btnCancel = new Nampula.UI.Button { Text = "Cancelar", DialogResult = DialogResult.Cancel, Left = 12, Top = 8, Width = 90 };
            _btnOk = new Nampula.UI.Button { Text = "OK", Left = 110, Top = 8, Width = 90 };
            _btnOk.Click += BtnOk_Click;
            panelBtn.Controls.AddRange(new Control[] { _btnCancel, _btnOk });

            // Docking follows reverse z-order, so the grid, added first, fills the space remaining
            // after the top label and the bottom panel.
            Controls.Add(_grid); Controls.Add(panelBtn); Controls.Add(info);
            _grid.DataSource = _itens;
            // Must follow binding, since it addresses the view's columns by the item's field
            // names.
            FormatarGrid();

            // The lock applies only in edit mode: an event in edit mode with status Authorized
            // cannot be changed or saved, while an event in any other mode stays editable.
            if (_formMode == BoFormMode.fm_EDIT_MODE && _statusBloqueados.Contains(_eventProcess.StatusEnum))
            {
                _view.OptionsBehavior.Editable = false;
                _btnOk.Enabled = false;
            }
        }

        private void FormatarGrid()
        {
            // The identity and link fields are hidden because the save code assigns EventId and
            // BatchId.
            _view.Columns[EventProcessPerecimentoPerdaItem.FieldsName.Id].Visible = false;
            _view.Columns[EventProcessPerecimentoPerdaItem.FieldsName.EventId].Visible = false;
            _view.Columns[EventProcessPerecimentoPerdaItem.FieldsName.BatchId].Visible = false;
            _view.Columns[EventProcessPerecimentoPerdaItem.FieldsName.NItem].Caption = "Item";
            _view.Columns[EventProcessPerecimentoPerdaItem.FieldsName.VIBS].Caption = "vIBS";
            _view.Columns[EventProcessPerecimentoPerdaItem.FieldsName.VCBS].Caption = "vCBS";
            _view.Columns[EventProcessPerecimentoPerdaItem.FieldsName.QPerecimento].Caption = "qPerecimento";
            _view.Columns[EventProcessPerecimentoPerdaItem.FieldsName.UPerecimento].Caption = "uPerecimento";
            // Captions for the IBS and CBS credit reversal values that this event type records per
            // item.
            _view.Columns[EventProcessPerecimentoPerdaItem.FieldsName.VIBSEstorno].Caption = "Crédito IBS estorno";
            _view.Columns[EventProcessPerecimentoPerdaItem.FieldsName.VCBSEstorno].Caption = "Crédito CBS estorno";
            _view.BestFitColumns();
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty list is refused before any transaction starts, and the catch displays
                // the message.
                if (_itens.IsEmpty()) throw new Exception("Informe ao menos um item.");
                // All rows are written in one transaction; an exception in any save bypasses
                // Complete and goes to the catch.
                using (var trans = TransManager.GetTrans("default", true))
                {
                    foreach (var item in _itens)
                    {
                        item.EventId = _eventProcess.Id;
                        item.BatchId = _eventProcess.BatchId;
                        // A row with a positive Id already exists and is updated; a row with Id 0
                        // is new and is inserted with DBInvOne.Save.
                        if (item.Id > 0) item.Update();
                        else DBInvOne.Save(item);
                    }
                    trans.Complete();
                }
                // Reached only after Complete, so DialogResult.OK tells the caller that every row
                // was saved.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex) { ShowMessageError(ex, false); }
        }
    }
}
