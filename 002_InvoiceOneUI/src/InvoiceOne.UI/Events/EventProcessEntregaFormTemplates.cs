/*
 * Two dialogs edit per-event data for an NF-e event process: EventCreditoPresumidoForm lists
 * presumed-credit items in a grid, and EventPrevisaoEntregaForm edits a single expected-delivery
 * date. Each constructor loads the stored data through EventProcessService by the event's Id, then
 * builds its controls in InitializeLayout. Both forms become read-only in OK mode when the event
 * status is one of the two blocked statuses. Their OK handlers stamp the records with the event's
 * Id and BatchId, update or insert them inside one TransManager scope, and close with
 * DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using Nampula.DI;
using Nampula.UI;
using TaxOne.Tipos;
using Form = Nampula.UI.Form;
using Button = Nampula.UI.Button;
using DataGrid = Nampula.UI.DataGrid;
using Label = System.Windows.Forms.Label;
using Panel = System.Windows.Forms.Panel;
using DateTimePicker = System.Windows.Forms.DateTimePicker;

namespace InvoiceOne.UI.Events
{
    /// <summary>
    /// Apropriação de crédito presumido — itens.
    /// </summary>
    public class EventCreditoPresumidoForm : Form
    {
        private readonly EventProcessNfe _eventProcess;
        private readonly EventProcessService _eventService = new EventProcessService();
        private readonly BoFormMode _formMode;
        /// <summary>
        /// Statuses that lock the form; they are checked only together with fm_OK_MODE, so other
        /// form modes stay editable whatever the status.
        /// </summary>
        private readonly ProcessStatusEnum[] _statusBloqueados =
        {
            ProcessStatusEnum.SendStatus,
            ProcessStatusEnum.AutoriRetStatus
        };

        /// <summary>
        /// The grid binds directly to this list, so edits made in the grid land on these same
        /// objects, which BtnOk_Click later saves.
        /// </summary>
        private BindingList<EventProcessCreditoPresumidoItem> _itens;
        private DataGrid _grid;
        private GridView _view;
        private Button _btnOk;
        private Button _btnCancel;

        public EventCreditoPresumidoForm(EventProcessNfe eventProcess, BoFormMode formMode)
        {
            _eventProcess = eventProcess;
            _formMode = formMode;
            _itens = new BindingList<EventProcessCreditoPresumidoItem>(
                _eventService.GetProcessCreditoPresumidoItens(eventProcess.Id));
            InitializeLayout();
        }

        private void InitializeLayout()
        {
            Text = "Crédito presumido — Itens";
            Size = new Size(1020, 520);
            StartPosition = FormStartPosition.CenterParent;

            // Example: Serial 123, BatchId 4 and NumSeqEvent 1 give the header "NF 123 · Lote 4 ·
            // Seq. 1".
            Label lblHeader = new Label
            {
                Dock = DockStyle.Top,
                Height = 48,
                Text = string.Format("NF {0} · Lote {1} · Seq. {2}",
                    _eventProcess.Serial, _eventProcess.BatchId, _eventProcess.NumSeqEvent),
                Padding = new Padding(8)
            };

            _grid = new DataGrid { Dock = DockStyle.Fill };
            _view = new GridView();
            _grid.MainView = _view;
            _view.OptionsView.ShowGroupPanel = false;

            Panel panelButtons = new Panel { Dock = DockStyle.Bottom, Height = 44 };
            // Cancel closes the dialog through its DialogResult alone; OK has no DialogResult, so
            // the dialog stays open until the save in BtnOk_Click succeeds.
            _btnCancel = new Button { Text = "Cancelar", DialogResult = DialogResult.Cancel, Left = 12, Top = 8, Width = 90 };
            _btnOk = new Button { Text = "OK", Left = 110, Top = 8, Width = 90 };
            _btnOk.Click += BtnOk_Click;

            panelButtons.Controls.AddRange(new Control[] { _btnCancel, _btnOk });
            // WinForms docks controls in reverse order of addition, so lblHeader (added last)
            // takes the top, panelButtons takes the bottom, and the grid (added first) fills what
            // remains.
            Controls.Add(_grid);
            Controls.Add(panelButtons);
            Controls.Add(lblHeader);

            // Datasource primeiro (cria colunas a partir das propriedades {get;set;})
            _grid.DataSource = _itens;
            // FormatarGrid looks columns up by field name, so it must run after the binding has
            // created them.
            FormatarGrid();

            // Example: for an event in SendStatus, a form opened in fm_OK_MODE shows the items but
            // accepts no changes; the same event opened in another mode stays editable.
            if (_formMode == BoFormMode.fm_OK_MODE && _statusBloqueados.Contains(_eventProcess.StatusEnum))
            {
                _view.OptionsBehavior.Editable = false;
                _btnOk.Enabled = false;
            }
        }

        private void FormatarGrid()
        {
            // Id, EventId and BatchId are keys that BtnOk_Click fills in, so they are hidden
            // rather than offered for editing.
            _view.Columns[EventProcessCreditoPresumidoItem.FieldsName.Id].Visible = false;
            _view.Columns[EventProcessCreditoPresumidoItem.FieldsName.EventId].Visible = false;
            _view.Columns[EventProcessCreditoPresumidoItem.FieldsName.BatchId].Visible = false;
            _view.Columns[EventProcessCreditoPresumidoItem.FieldsName.NItem].Caption = "Item";
            _view.Columns[EventProcessCreditoPresumidoItem.FieldsName.VBCCredPres].Caption = "vBCCredPres";
            _view.Columns[EventProcessCreditoPresumidoItem.FieldsName.CCredPres].Caption = "cCredPres";
            _view.Columns[EventProcessCreditoPresumidoItem.FieldsName.PCredPresIBS].Caption = "% IBS";
            _view.Columns[EventProcessCreditoPresumidoItem.FieldsName.VCredPresIBS].Caption = "vCredPres IBS";
            _view.Columns[EventProcessCreditoPresumidoItem.FieldsName.VCredPresCondSusIBS].Caption = "vCredPresCondSus IBS";
            _view.Columns[EventProcessCreditoPresumidoItem.FieldsName.PCredPresCBS].Caption = "% CBS";
            _view.Columns[EventProcessCreditoPresumidoItem.FieldsName.VCredPresCBS].Caption = "vCredPres CBS";
            _view.Columns[EventProcessCreditoPresumidoItem.FieldsName.VCredPresCondSusCBS].Caption = "vCredPresCondSus CBS";
            // Runs after the captions are set so that column widths fit the new header text.
            _view.BestFitColumns();
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Rejects an empty list before any transaction is opened; the exception goes to
                // the catch below and the dialog stays open.
                if (_itens.IsEmpty())
                    throw new Exception("Informe ao menos um item para apropriação de crédito presumido.");

                using (TransManager trans = TransManager.GetTrans("default", true))
                {
                    foreach (EventProcessCreditoPresumidoItem item in _itens)
                    {
                        // Every item is stamped again on each save, so items that lack these keys
                        // are still linked to this event and batch.
                        item.EventId = _eventProcess.Id;
                        item.BatchId = _eventProcess.BatchId;
                        // A positive Id marks a row that is already stored; any other Id means a
                        // new row to insert.
                        if (item.Id > 0)
                            item.Update();
                        else
                            DBInvOne.Save(item);
                    }
                    // Reached only after every item is saved; if any save throws, Complete is
                    // skipped, the scope is disposed by the using block, and the catch shows the
                    // error.
                    trans.Complete();
                }
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception erro)
            {
                // Any failure, whether validation or save, is reported here and DialogResult is
                // left unset, so the form remains open for correction.
                ShowMessageError(erro, false);
            }
        }
    }

    /// <summary>
    /// Previsão de entrega.
    /// </summary>
    public class EventPrevisaoEntregaForm : Form
    {
        private readonly EventProcessNfe _eventProcess;
        private readonly EventProcessService _eventService = new EventProcessService();
        private readonly BoFormMode _formMode;
        private readonly ProcessStatusEnum[] _statusBloqueados =
        {
            ProcessStatusEnum.SendStatus,
            ProcessStatusEnum.AutoriRetStatus
        };

        private EventProcessPrevisaoEntrega _dados;
        private DateTimePicker _dtpPrevEntrega;
        private Button _btnOk;
        private Button _btnCancel;

        public EventPrevisaoEntregaForm(EventProcessNfe eventProcess, BoFormMode formMode)
        {
            _eventProcess = eventProcess;
            _formMode = formMode;
            // When no stored record exists, a fresh one is used instead; BtnOk_Click then chooses
            // between insert and update from its Id.
            _dados = _eventService.GetProcessPrevisaoEntrega(eventProcess.Id) ?? new EventProcessPrevisaoEntrega();
            InitializeLayout();
        }

        private void InitializeLayout()
        {
            Text = "Previsão de entrega";
            Size = new Size(480, 220);
            StartPosition = FormStartPosition.CenterParent;

            Label lblHeader = new Label
            {
                Dock = DockStyle.Top,
                Height = 40,
                Text = string.Format("NF {0} · Lote {1} · Seq. {2}",
                    _eventProcess.Serial, _eventProcess.BatchId, _eventProcess.NumSeqEvent),
                Padding = new Padding(8)
            };

            Label lblData = new Label
            {
                AutoSize = true,
                Left = 12,
                Top = 56,
                Text = "Data de previsão de entrega:"
            };

            // A stored date equal to default(DateTime) means no date was recorded, so the picker
            // starts on today.
            _dtpPrevEntrega = new DateTimePicker
            {
                Format = DateTimePickerFormat.Short,
                Left = 12,
                Top = 80,
                Width = 160,
                Value = _dados.DPrevEntrega == default(DateTime) ? DateTime.Today : _dados.DPrevEntrega
            };

            Panel panelButtons = new Panel { Dock = DockStyle.Bottom, Height = 44 };
            _btnCancel = new Button { Text = "Cancelar", DialogResult = DialogResult.Cancel, Left = 12, Top = 8, Width = 90 };
            _btnOk = new Button { Text = "OK", Left = 110, Top = 8, Width = 90 };
            _btnOk.Click += BtnOk_Click;

            panelButtons.Controls.AddRange(new Control[] { _btnCancel, _btnOk });
            Controls.Add(panelButtons);
            Controls.Add(_dtpPrevEntrega);
            Controls.Add(lblData);
            // Only the header and the button panel are docked; lblData and the picker keep their
            // fixed Left/Top positions between them.
            Controls.Add(lblHeader);

            // Same lock rule as the items form: both the picker and OK are disabled, leaving
            // Cancel as the only way out.
            if (_formMode == BoFormMode.fm_OK_MODE && _statusBloqueados.Contains(_eventProcess.StatusEnum))
            {
                _dtpPrevEntrega.Enabled = false;
                _btnOk.Enabled = false;
            }
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (_dtpPrevEntrega.Value.Date == default(DateTime))
                    throw new Exception("Informe a data de previsão de entrega.");

                using (TransManager trans = TransManager.GetTrans("default", true))
                {
                    _dados.EventId = _eventProcess.Id;
                    _dados.BatchId = _eventProcess.BatchId;
                    // Only the date part is stored; a picker value of today at 14:30 is saved as
                    // today at midnight.
                    _dados.DPrevEntrega = _dtpPrevEntrega.Value.Date;

                    // Same insert-or-update rule as the items form: a positive Id updates,
                    // otherwise DBInvOne.Save stores a new row.
                    if (_dados.Id > 0)
                        _dados.Update();
                    else
                        DBInvOne.Save(_dados);
                    trans.Complete();
                }
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception erro)
            {
                ShowMessageError(erro, false);
            }
        }
    }
}
