/*
 * Lists the correction-letter events of one batch in a grid and generates the document for a
 * selected row. The constructor builds the controls, sets which columns show and how ids display,
 * then loads the rows. The button and the grid's context-menu item both call Visualizar.
 * Visualizar stores the first selected row in a field, starts a worker thread that passes that row
 * to LetterServices.Generate, and closes the form without waiting for the thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Properties;
using Nampula.DI;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;

namespace InvoiceOne.UI.SboForms
{
    public partial class frmCartaCorrecao : Form
    {
        /// <summary>
        /// Batch whose events are loaded; rows are matched on ProcessBatchId.
        /// </summary>
        private readonly long _batchId;
        private readonly Process _process;
        /// <summary>
        /// Written by Visualizar just before the worker thread starts and read by
        /// CartaDeCorrecaoForm on that thread.
        /// </summary>
        private EventProcessNfe _linhaSelecionada;
        private Thread _thread;

        public frmCartaCorrecao(long batchId, Process process)
        {
            // Must run first, because FormatGrid and PreencheCartasDeCorrecao use the grid and
            // view that it creates.
            InitializeComponent();

            _batchId = batchId;
            _process = process;

            FormatGrid();
            PreencheCartasDeCorrecao();
        }

        #region Methods

        /// <summary>
        /// Limits the view to the seven listed columns and passes three lookups so that status,
        /// event type and company ids display as descriptions or names instead of raw numbers.
        /// </summary>
        private void FormatGrid()
        {
            var tEventsView = DBInvOne.CreateObject<EventProcessNfe>();
            var tEventsFields = new TableAdapterFieldCollection
                                    {
                                        tEventsView.Collumns[EventProcessNfe.FieldsName.BatchId],
                                        tEventsView.Collumns[EventProcessNfe.FieldsName.StatusId],
                                        tEventsView.Collumns[EventProcessNfe.FieldsName.CompanyId],
                                        tEventsView.Collumns[EventProcessNfe.FieldsName.EventTypeId],
                                        tEventsView.Collumns[EventProcessNfe.FieldsName.DateHourEvent],
                                        tEventsView.Collumns[EventProcessNfe.FieldsName.NumSeqEvent],
                                        tEventsView.Collumns[EventProcessNfe.FieldsName.ProcessBatchId]
                                    };

            var dbAdapter = new DBInvOne();

            KeyValuePair<string, Dictionary<object, string>> formatGridEventType =
                dbAdapter.CreateFormatGridParam<EventType>(EventProcessNfe.FieldsName.EventTypeId,
                                                           TableAdapterDomain<EventTypeEnum>.FieldsName.ID,
                                                           DocObjType.FieldsName.Description);

            KeyValuePair<string, Dictionary<object, string>> formatGridStatus =
                dbAdapter.CreateFormatGridParam<ProcessStatus>(ProcessHist.FieldsName.StatusId,
                                                               TableAdapterDomain<ProcessStatusEnum>.FieldsName.ID, 
                                                               TableAdapterDomain<ProcessStatusEnum>.FieldsName.Description);

            KeyValuePair<string, Dictionary<object, string>> formatGridCompany =
            dbAdapter.CreateFormatGridParam<SettingCompany>(Process.FieldsName.CompanyId,
                                                            SettingCompany.FieldsName.CompanyId,
                                                            SettingCompany.FieldsName.CompanyName);

            viewCartaCorrecao.FormatGrid(tEventsFields, formatGridStatus, formatGridEventType, formatGridCompany);

            // Criar menu 
            viewCartaCorrecao.AddMenuItem("DACCe", Visualizar, Resources.PrintPreviewUp);
        }

        /// <summary>
        /// The optional GridView parameter fits the menu callback, so one method serves both the
        /// menu item and the button.
        /// </summary>
        private void Visualizar(GridView obj = null)
        {
            try
            {
                // Only the first selected row is used. With no selection an exception is thrown,
                // and the catch below shows it as an error message.
                _linhaSelecionada = viewCartaCorrecao.GetRowsSelected<EventProcessNfe>().FirstOrDefault();

                if (_linhaSelecionada is null)
                    throw new Exception("Nenhuma linha foi selecionada.");

                // The row is given this form's Process before the worker thread reads it.
                _linhaSelecionada.Process = _process;

                // Generation runs on its own single-threaded-apartment thread. Close follows Start
                // immediately, so generation keeps running after the form is gone, and its errors
                // are not caught here.
                _thread = new Thread(CartaDeCorrecaoForm);
                _thread.SetApartmentState(ApartmentState.STA);
                _thread.Name = "Carta de Correcao";
                _thread.Start();

                Close();
            }
            catch (Exception generic)
            {
                ShowMessageError(generic, false);
            }
        }

        private void CartaDeCorrecaoForm()
        {
            // Runs on the worker thread and reads the row that Visualizar stored before Start.
            new InvoiceOne.DI.CorrectionletterService.LetterServices().Generate(_linhaSelecionada);
        }

        /// <summary>
        ///     Preenche a grid das cartas de correção
        /// </summary>
        private void PreencheCartasDeCorrecao()
        {
            EventProcessNfe eventView = DBInvOne.CreateObject<EventProcessNfe>();

            // Both Where conditions apply together: rows must belong to _batchId and have status
            // id 4.
            var query = new TableQuery(eventView, false) {
                Where = {
                               new QueryParam(eventView.Collumns[EventProcessNfe.FieldsName.ProcessBatchId], _batchId),
                               new QueryParam(eventView.Collumns[EventProcessNfe.FieldsName.StatusId], 
                                              4)
                       }
                       };

            gridCartaCorrecao.DataSource = eventView.FillCollection<EventProcessNfe>(query);
            // Called after binding, so the column widths fit the loaded rows.
            viewCartaCorrecao.BestFitColumns();
        }
        #endregion

        #region Events

        private void btnVisualizar_Click(object sender, EventArgs e)
        {
            try
            {
                // Visualizar already catches and shows its own errors, so this catch is a second
                // layer.
                Visualizar();
            }
            catch (Exception generic)
            {
                ShowMessageError(generic, false);
            }
        }


        #endregion
    }
}
