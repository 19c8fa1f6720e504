/*
 * Edits the import declaration records attached to one document line, and the addition rows of
 * whichever record is selected. The public constructor stores the line and company id, loads the
 * records through ImporterService, copies the line's fields into text boxes and fills two editable
 * grids. Grid add, remove and change events and cell edits put the form in update mode, which also
 * relabels the OK button. In update-type modes OK copies the grid lines back, saves and reloads
 * them, then returns to OK mode; in other modes OK closes the form with DialogResult.OK.
 */
using DevExpress.XtraEditors.Repository;
using Nampula.DI.B1;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.States;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.UI.SboForms
{
    public partial class frmImporter : Form
    {
        /// <summary>
        /// Wraps viewImp; its Lines collection is what FillClass copies back into Imps before
        /// saving.
        /// </summary>
        private GridViewEditable<DI.Settings.Importer> gridEditImp;
        private GridViewEditable<DI.Settings.ImporterAddition> gridEditAdd;
        /// <summary>
        /// Maps line field names to text boxes; FillControls on this dictionary copies the matching
        /// values of the line into each control.
        /// </summary>
        private Dictionary<string, System.Windows.Forms.Control> Binds = new Dictionary<string, System.Windows.Forms.Control>();
        /// <summary>
        /// Starts in OK mode, so pressing OK before any edit simply closes the form.
        /// </summary>
        private Nampula.UI.BoFormMode formMode = BoFormMode.fm_OK_MODE;
        private DI.Settings.ImporterService impServie = new DI.Settings.ImporterService();
        /// <summary>
        /// Holds the setup both constructors share; FormatControls must run here because
        /// FillControls uses gridEditImp, which it creates.
        /// </summary>
        private frmImporter()
        {
            InitializeComponent();
            this.spliContainer1.Anchor = System.Windows.Forms.AnchorStyles.Top
                | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left
                | System.Windows.Forms.AnchorStyles.Right;
            Imps = new List<DI.Settings.Importer>();
            FormatControls();
            SetBinds();
        }
        private void SetBinds()
        {
            Binds.Add(Line.FieldsName.LineNum, this.txtLineNum);
            Binds.Add(Line.FieldsName.ItemCode, this.txtItemCode);
            Binds.Add(Line.FieldsName.Dscription, this.txtItemName);
        }
        /// <summary>
        /// line and companyId are assigned before LoadImps because the query is keyed by them, and
        /// FillControls runs last so the grids show the loaded list.
        /// </summary>
        public frmImporter(Line pLine, int pCompanyId) : this()
        {
            line = pLine;
            companyId = pCompanyId;
            LoadImps();
            FillControls();
        }
        private void FillControls()
        {
            Binds.FillControls(line, null);
            gridEditImp.Lines = Imps;
            gridEditImp.FillAll();
            // Runs after FillAll so the importer grid can already have a selected row whose
            // additions are shown.
            FillGridAdd();
        }

        public System.Collections.Generic.List<DI.Settings.Importer> Imps { get; set; }
        private void FormatControls()
        {
            // Each parameter ties a grid column to a lookup: the column field, then the key and
            // display fields of the source. States come from the company database, while transport
            // and intermediation values come from DBInvOne.
            var pPlaceStateParam = GridViewExtension.CreateFormatGridParam<State>(Program.GetCompanyDb(), DI.Settings.Importer.FieldsName.PlaceState, State.FieldsName.Code, State.FieldsName.Name);
            DI.DBInvOne dBInv = new DI.DBInvOne();
            var pTransportViaParam = GridViewExtension.CreateFormatGridParam<DI.Settings.ImportTransportVia>(dBInv, DI.Settings.Importer.FieldsName.TransportVia, Nampula.DI.TableAdapterDomain<DI.Settings.ViaDeTransporteEnum>.FieldsName.ID, Nampula.DI.TableAdapterDomain<DI.Settings.ViaDeTransporteEnum>.FieldsName.Description);

            var pTxtStateBuyerParam = GridViewExtension.CreateFormatGridParam<State>(Program.GetCompanyDb(), DI.Settings.Importer.FieldsName.StateBuyer, State.FieldsName.Code, State.FieldsName.Name);

            var pTxt_IntermediationType = GridViewExtension.CreateFormatGridParam<DI.Settings.ImporterIntermediationType>(dBInv, DI.Settings.Importer.FieldsName.IntermediationType, Nampula.DI.TableAdapterDomain<DI.Settings.TipoDeIntermedioEnum>.FieldsName.ID, Nampula.DI.TableAdapterDomain<DI.Settings.TipoDeIntermedioEnum>.FieldsName.Description);

            // Created with an empty list; FillControls later replaces Lines with the loaded
            // records.
            gridEditImp = new GridViewEditable<DI.Settings.Importer>(viewImp, new System.Collections.Generic.List<DI.Settings.Importer>(), pPlaceStateParam, pTransportViaParam, pTxt_IntermediationType, pTxtStateBuyerParam);
            gridEditImp.OnAddList += gridEditImp_OnAddList;
            gridEditImp.OnRemoveList += gridEditImp_OnRemoveList;
            gridEditImp.OnChangeList += gridEditImp_OnChangeList;
            // Hides the key and link columns; for new rows gridEditImp_OnAddList fills them from
            // the document line.
            viewImp.SetVisible(new List<string> {
                DI.Settings.Importer.FieldsName.Id,
                DI.Settings.Importer.FieldsName.CompanyId,
                DI.Settings.Importer.FieldsName.ObjType,
                DI.Settings.Importer.FieldsName.DocEntry,
                DI.Settings.Importer.FieldsName.LineNum
            }, false);

            // Only these columns accept input, so the hidden keys cannot be edited by hand.
            viewImp.SetEditable(new List<string> {
                DI.Settings.Importer.FieldsName.DateClearance,
                DI.Settings.Importer.FieldsName.DateRecord,
                DI.Settings.Importer.FieldsName.DocNum,
                DI.Settings.Importer.FieldsName.ExporterCode,
                DI.Settings.Importer.FieldsName.IofValue,
                DI.Settings.Importer.FieldsName.Place,
                DI.Settings.Importer.FieldsName.PlaceState,
                DI.Settings.Importer.FieldsName.TransportVia,
                DI.Settings.Importer.FieldsName.AfrmmValue,
                DI.Settings.Importer.FieldsName.IntermediationType,
                DI.Settings.Importer.FieldsName.CnpjBuyer,
                DI.Settings.Importer.FieldsName.StateBuyer
            }, true);

            gridEditAdd = new GridViewEditable<DI.Settings.ImporterAddition>(viewAdd, new System.Collections.Generic.List<DI.Settings.ImporterAddition>());
            gridEditAdd.OnAddList += gridEditAdd_OnAddList;
            gridEditAdd.OnChangeList += gridEditAdd_OnChangeList;
            gridEditAdd.OnRemoveList += gridEditAdd_OnRemoveList;

            viewAdd.SetVisible(new List<string> {
                DI.Settings.ImporterAddition.FieldsName.Id,
                DI.Settings.ImporterAddition.FieldsName.ImporterId
            }, false);


            viewAdd.SetEditable(new List<string> {
                DI.Settings.ImporterAddition.FieldsName.Number,
                DI.Settings.ImporterAddition.FieldsName.NumberSeq,
                DI.Settings.ImporterAddition.FieldsName.PurchaseId,
                DI.Settings.ImporterAddition.FieldsName.ItemId,
                DI.Settings.ImporterAddition.FieldsName.Discount,
                DI.Settings.ImporterAddition.FieldsName.SuppCode,
                DI.Settings.ImporterAddition.FieldsName.nDraw
            }, true);
            // Caps typed length: supplier code at 60 characters, purchase id at 15 and discount at
            // 20.
            viewAdd.Columns[DI.Settings.ImporterAddition.FieldsName.SuppCode].ColumnEdit = new RepositoryItemTextEdit() { MaxLength = 60 };
            viewAdd.Columns[DI.Settings.ImporterAddition.FieldsName.PurchaseId].ColumnEdit = new RepositoryItemTextEdit() { MaxLength = 15 };
            viewAdd.Columns[DI.Settings.ImporterAddition.FieldsName.Discount].ColumnEdit = new RepositoryItemTextEdit() { MaxLength = 20 };
        }

        private void gridEditImp_OnChangeList(object sender, EventArgs e)
        {
            SetFormMode(BoFormMode.fm_UPDATE_MODE);
        }

        private void gridEditImp_OnRemoveList(object sender, GridViewEditableEventArgs e)
        {
            SetFormMode(BoFormMode.fm_UPDATE_MODE);
        }

        /// <summary>
        /// Additions hang off the selected importer, so changing them leaves that row unchanged; an
        /// importer still in NoneRecord state is promoted to UpdateRecord, while any other state is
        /// kept.
        /// </summary>
        private void gridEditAdd_OnChangeList(object sender, EventArgs e)
        {
            SetFormMode(BoFormMode.fm_UPDATE_MODE);
            var impter = viewImp.GetSelected<DI.Settings.Importer>();
            if (impter.StateRecord == Nampula.DI.eState.NoneRecord)
                impter.StateRecord = Nampula.DI.eState.UpdateRecord;
        }

        private void gridEditAdd_OnRemoveList(object sender, GridViewEditableEventArgs e)
        {
            SetFormMode(BoFormMode.fm_UPDATE_MODE);
            var impter = viewImp.GetSelected<DI.Settings.Importer>();
            if (impter.StateRecord == Nampula.DI.eState.NoneRecord)
                impter.StateRecord = Nampula.DI.eState.UpdateRecord;
        }

        private void gridEditAdd_OnAddList(object sender, GridViewEditableEventArgs e)
        {
            SetFormMode(BoFormMode.fm_UPDATE_MODE);
            var impter = viewImp.GetSelected<DI.Settings.Importer>();
            if (impter.StateRecord == Nampula.DI.eState.NoneRecord)
                impter.StateRecord = Nampula.DI.eState.UpdateRecord;
        }

        /// <summary>
        /// The mode switches before the type check, so update mode is set even when the added item
        /// is not an Importer. A new record copies the document type, entry and line number plus
        /// the company id, and both dates start at the current time.
        /// </summary>
        private void gridEditImp_OnAddList(object sender, GridViewEditableEventArgs e)
        {
            SetFormMode(BoFormMode.fm_UPDATE_MODE);
            if (!(e.item is DI.Settings.Importer imp)) return;
            imp.ObjTypeEnum = line.ObjType;
            imp.DocEntry = line.DocEntry;
            imp.LineNum = line.LineNum;
            imp.CompanyId = companyId;
            imp.DateClearance = DateTime.Now;
            imp.DateRecord = DateTime.Now;
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// The form mode decides whether OK saves or closes.
        /// </summary>
        private void cmdOk_Click(object sender, EventArgs e)
        {
            try
            {
                switch (formMode)
                {
                    case BoFormMode.fm_ADD_MODE:
                    case BoFormMode.fm_UPDATE_MODE:
                    case BoFormMode.fm_EDIT_MODE:
                        FillClass();
                        // Stores the absolute object type, so a value of -13 is saved as 13;
                        // LoadImps takes the same absolute value when querying.
                        Imps.ForEach(c => c.ObjType = Math.Abs(c.ObjType));
                        impServie.Save(Imps);
                        // Replaces Imps with the service's result for the same line after saving.
                        LoadImps();
                        ShowSucessfullMessage("Operação realizada com sucesso.");
                        // Back in OK mode, the next OK press closes the form.
                        SetFormMode(BoFormMode.fm_OK_MODE);
                        break;
                    case BoFormMode.fm_FIND_MODE:
                    // Find mode and any mode not listed above close the dialog.
                    default:
                        this.DialogResult = System.Windows.Forms.DialogResult.OK;
                        this.Close();
                        break;
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// The button text is reset only on an actual change, so repeated calls with the same mode
        /// do nothing.
        /// </summary>
        private void SetFormMode(BoFormMode pBoFormMode)
        {
            if (formMode != pBoFormMode)
            {
                formMode = pBoFormMode;
                SetTextButton(cmdOk, formMode);
            }
        }
        private void LoadImps()
        {
            // ObjType is converted to int, made non-negative and cast to the document type; the
            // query also filters by DocEntry, LineNum and companyId.
            var pDocType = (eDocumentObjectType)Math.Abs(line.ObjType.To<int>());
            Imps = impServie.GetByLine(pDocType, line.DocEntry, line.LineNum, companyId);
        }
        private void FillClass()
        {
            // Takes a new list from the grid, including rows added or edited there.
            Imps = gridEditImp.Lines.ToList();
        }
        /// <summary>
        /// Shows the selected importer's own Additions list, so edits in that grid change that
        /// importer object; with no selection the additions grid keeps its previous rows.
        /// </summary>
        private void FillGridAdd()
        {
            var impter = viewImp.GetSelected<DI.Settings.Importer>();
            if (impter == null) return;
            gridEditAdd.Lines = impter.Additions;
            gridEditAdd.FillAll();
        }
        private void viewAdd_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            try
            {
                SetFormMode(BoFormMode.fm_UPDATE_MODE);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }
        /// <summary>
        /// Blocks editing an addition unless the selected importer belongs to the grid's lines,
        /// which also covers having no selection; the reason goes to the status bar rather than a
        /// dialog.
        /// </summary>
        private void viewAdd_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                var impter = viewImp.GetSelected<DI.Settings.Importer>();
                if (!gridEditImp.Lines.Contains(impter))
                    throw new Exception("Não uma linha de DI válida.");
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                SetTextOnStatusBar(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }
        /// <summary>
        /// Ignores focus changes while the form is hidden, such as during construction, where
        /// FillControls calls FillGridAdd itself.
        /// </summary>
        private void viewImp_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            try
            {
                if (!this.Visible) return;
                FillGridAdd();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Switches to update mode as soon as the editor value changes, before the cell edit is
        /// committed.
        /// </summary>
        private void viewImp_CellValueChanging(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            try
            {
                SetFormMode(BoFormMode.fm_UPDATE_MODE);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }
    }
}
