/*
 * Implements a modal dialog for creating or editing one tax-rate record, which can be a default
 * rate, a per-item rate, a per-NCM rate or a per-NBS rate. The constructor sets up the lookup
 * helpers first. It then picks the record kind from the runtime type of the object passed in,
 * enables only the matching key controls, and registers field-name-to-control bindings in _bind
 * before filling the controls from the record. On OK, Save copies the controls back into the same
 * typed record through _bind, validates it, and then adds or updates it according to the form
 * mode.
 */
#region libraries

using Nampula.DI;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using Nampula.DI.B1.Itens;
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows.Forms;
using TaxOne.Tipos;
using InvoiceOne.DI.Processes.DeterminacaoCclass;
#endregion
namespace InvoiceOne.UI.Settings.DeterminacaoCclass
{
    public partial class NovaAliquotaForm : Nampula.UI.Form
    {
        /// <summary>
        /// The record being edited, held as object so the constructor can accept any of the four
        /// record kinds; both FormatarControle and Save dispatch on its runtime type.
        /// </summary>
        private object _aliquota;
        /// <summary>
        /// Rate type whose Id is stamped onto a new record in Save; it is read only in add mode.
        /// </summary>
        private TipoDeAliquota _tipoAliquota;

        /// <summary>
        /// Typed views of _aliquota; FormatarControle sets only the one matching the record's type,
        /// and Save reads and writes through that property, not through _aliquota.
        /// </summary>
        public AliquotaPadrao _aliquotaPadrao { get; set; }
        public AliquotaItem _aliquotaItem { get; set; }
        public AliquotaNcm _aliquotaNcm { get; set; }
        public AliquotaNbs _AliquotaNbs { get; set; }

        /// <summary>
        /// Maps a record field name to the control that shows it; FillControls reads from it and
        /// FillClass writes through it, so both directions use the same key set. Dictionary.Add
        /// throws on a repeated key.
        /// </summary>
        private readonly Dictionary<String, Control> _bind = new Dictionary<String, Control>();

        #region ctor

        /// <summary>
        /// Order matters: the fields are stored before InitializeComponent, and FormatarControle
        /// runs after the controls exist, because it enables them and binds them.
        /// </summary>
        public NovaAliquotaForm(BoFormMode pMode, TipoDeAliquota tipoAliquota, object aliquota)
        {
            _aliquota = aliquota;
            _tipoAliquota = tipoAliquota;

            InitializeComponent();
            UpdateFormMode(btnOk, pMode);
            FormatarControle();
        }

        /// <summary>
        /// Runs once, from the constructor, so each Carregar method adds its bindings exactly once.
        /// A second call would throw on the duplicate keys.
        /// </summary>
        private void FormatarControle()
        {
            FormatarChoose();

            // Type patterns never match null, so a null aliquota or an unlisted type falls through
            // to the exception below and the form is not built.
            switch (_aliquota)
            {
                // In every case the bindings must be registered before FillControls, or there are
                // no controls to fill.
                case AliquotaPadrao lHeader:
                    CarregarAliquotaPadrao();
                    _aliquotaPadrao = lHeader;
                    _bind.FillControls(_aliquotaPadrao);
                    return;

                case AliquotaItem lLine:
                    CarregarAliquotaItem();
                    _aliquotaItem = lLine;
                    _bind.FillControls(_aliquotaItem);
                    return;

                case AliquotaNcm lLine:
                    CarregarAliquotaNcm();
                    _aliquotaNcm = lLine;
                    _bind.FillControls(_aliquotaNcm);
                    return;

                case AliquotaNbs AliquotaNbs:
                    CarregarAliquotaNbs();
                    _AliquotaNbs = AliquotaNbs;
                    _bind.FillControls(_AliquotaNbs);
                    return;
            }

            throw new Exception("Tipo de modelo não suportado.");
        }

        /// <summary>
        /// Default rate: disables the item, NCM and NBS key controls and the aliquotaIbsEdit
        /// control, then binds the validity dates, the active flag and the CBS, IBS UF, IBS
        /// municipal, presumed-credit and deferral percentages.
        /// </summary>
        private void CarregarAliquotaPadrao()
        {
            txtCodigoItem.Enabled = false;
            descricaoEdit.Enabled = false;
            ncmEdit.Enabled = false;
            txtNcm.Enabled = false;
            cbsDescEdit.Enabled = false;
            cbsEdit.Enabled = false;
            aliquotaIbsEdit.Enabled = false;

            _bind.Add(AliquotaPadrao.FieldsName.VigenciaInicio, inicioVigenciaEdit);
            _bind.Add(AliquotaPadrao.FieldsName.VigenciaFim, fimVigenciaEdit);
            _bind.Add(AliquotaPadrao.FieldsName.Ativo, ativoCheckBox);
            _bind.Add(AliquotaPadrao.FieldsName.AliquotaCBS, aliquotaCbsEdit);
            _bind.Add(AliquotaPadrao.FieldsName.AliquotaIBSUF, aliquotaCbsUFEdit);
            _bind.Add(AliquotaPadrao.FieldsName.AliquotaIBSMun, aliquotaCbsMundit);
            _bind.Add(AliquotaPadrao.FieldsName.PercentualCredPresumido, aliquotaCbsCredPresdit);
            _bind.Add(AliquotaPadrao.FieldsName.PercentualDiferimento, aliquotaDifEdit);
        }
        /// <summary>
        /// Per-item rate: enables only the item code and name controls for the key, and binds the
        /// AliquotaIS field to aliquotaIbsEdit.
        /// </summary>
        private void CarregarAliquotaItem()
        {
            txtCodigoItem.Enabled = true;
            descricaoEdit.Enabled = true;
            ncmEdit.Enabled = false;
            txtNcm.Enabled = false;
            cbsDescEdit.Enabled = false;
            cbsEdit.Enabled = false;

            _bind.Add(AliquotaItem.FieldsName.ItemCode, txtCodigoItem);
            _bind.Add(AliquotaItem.FieldsName.ItemName, descricaoEdit);
            _bind.Add(AliquotaItem.FieldsName.VigenciaInicio, inicioVigenciaEdit);
            _bind.Add(AliquotaItem.FieldsName.VigenciaFim, fimVigenciaEdit);
            _bind.Add(AliquotaItem.FieldsName.Ativo, ativoCheckBox);
            _bind.Add(AliquotaItem.FieldsName.AliquotaCBS, aliquotaCbsEdit);
            _bind.Add(AliquotaItem.FieldsName.AliquotaIS, aliquotaIbsEdit);
            // The last four bindings in this method and in the NCM and NBS methods use
            // AliquotaPadrao's field-name constants as keys, so FillControls and FillClass look up
            // those names on the item, NCM or NBS record.
            _bind.Add(AliquotaPadrao.FieldsName.AliquotaIBSUF, aliquotaCbsUFEdit);
            _bind.Add(AliquotaPadrao.FieldsName.AliquotaIBSMun, aliquotaCbsMundit);
            _bind.Add(AliquotaPadrao.FieldsName.PercentualCredPresumido, aliquotaCbsCredPresdit);
            _bind.Add(AliquotaPadrao.FieldsName.PercentualDiferimento, aliquotaDifEdit);
        }
        /// <summary>
        /// Per-NCM rate: enables the NCM code and description controls, and binds AliquotaIS to
        /// aliquotaIbsEdit in the same way as the item case.
        /// </summary>
        private void CarregarAliquotaNcm()
        {
            txtCodigoItem.Enabled = false;
            descricaoEdit.Enabled = false;
            ncmEdit.Enabled = true;
            txtNcm.Enabled = true;
            cbsDescEdit.Enabled = false;
            cbsEdit.Enabled = false;

            _bind.Add(AliquotaNcm.FieldsName.NcmCode, txtNcm);
            _bind.Add(AliquotaNcm.FieldsName.NcmName, ncmEdit);
            _bind.Add(AliquotaNcm.FieldsName.VigenciaInicio, inicioVigenciaEdit);
            _bind.Add(AliquotaNcm.FieldsName.VigenciaFim, fimVigenciaEdit);
            _bind.Add(AliquotaNcm.FieldsName.Ativo, ativoCheckBox);
            _bind.Add(AliquotaNcm.FieldsName.AliquotaCBS, aliquotaCbsEdit);
            _bind.Add(AliquotaNcm.FieldsName.AliquotaIS, aliquotaIbsEdit);
            _bind.Add(AliquotaPadrao.FieldsName.AliquotaIBSUF, aliquotaCbsUFEdit);
            _bind.Add(AliquotaPadrao.FieldsName.AliquotaIBSMun, aliquotaCbsMundit);
            _bind.Add(AliquotaPadrao.FieldsName.PercentualCredPresumido, aliquotaCbsCredPresdit);
            _bind.Add(AliquotaPadrao.FieldsName.PercentualDiferimento, aliquotaDifEdit);
        }
        /// <summary>
        /// Per-NBS rate: the NBS code and description live in cbsEdit and cbsDescEdit, and here
        /// aliquotaIbsEdit is bound to the AliquotaIBS field rather than AliquotaIS.
        /// </summary>
        private void CarregarAliquotaNbs()
        {
            txtCodigoItem.Enabled = false;
            descricaoEdit.Enabled = false;
            ncmEdit.Enabled = false;
            txtNcm.Enabled = false;
            cbsDescEdit.Enabled = true;
            cbsEdit.Enabled = true;

            _bind.Add(AliquotaNbs.FieldsName.NbsCode, cbsEdit);
            _bind.Add(AliquotaNbs.FieldsName.NbsName, cbsDescEdit);
            _bind.Add(AliquotaNbs.FieldsName.VigenciaInicio, inicioVigenciaEdit);
            _bind.Add(AliquotaNbs.FieldsName.VigenciaFim, fimVigenciaEdit);
            _bind.Add(AliquotaNbs.FieldsName.Ativo, ativoCheckBox);
            _bind.Add(AliquotaNbs.FieldsName.AliquotaCBS, aliquotaCbsEdit);
            _bind.Add(AliquotaNbs.FieldsName.AliquotaIBS, aliquotaIbsEdit);
            _bind.Add(AliquotaPadrao.FieldsName.AliquotaIBSUF, aliquotaCbsUFEdit);
            _bind.Add(AliquotaPadrao.FieldsName.AliquotaIBSMun, aliquotaCbsMundit);
            _bind.Add(AliquotaPadrao.FieldsName.PercentualCredPresumido, aliquotaCbsCredPresdit);
            _bind.Add(AliquotaPadrao.FieldsName.PercentualDiferimento, aliquotaDifEdit);
        }

        /// <summary>
        /// Builds the item and NCM lookup helpers for every record kind; the controls that are
        /// disabled simply go unused. Any setup error is shown to the user and construction
        /// continues without the remaining lookups.
        /// </summary>
        private void FormatarChoose()
        {
            try
            {
                #region item

                var item = new Item(Program.GetCompanyDb());
                var itemQuery = new TableQuery(item, true, "T0");
                // Restricts the item lookup to rows whose ItemClass column equals 2.
                itemQuery.Where.Add(new QueryParam(item.Collumns[Item.FieldsName.ItemClass], 2));

                var itemChoose = new ChooseFromListHelper(txtCodigoItem,
                    descricaoEdit,
                    itemQuery,
                    Item.FieldsName.ItemCode,
                    Item.FieldsName.ItemName,
                    "Pesquisa de Itens");

                itemChoose.VisbleColumns.Add(Item.FieldsName.ItemCode);
                itemChoose.VisbleColumns.Add(Item.FieldsName.ItemName);

                #endregion

                // Resets the query's database just before each lookup, so searches use the company
                // database current at lookup time rather than at form creation.
                itemChoose.BeforeTryGetRecord += (s, e) =>
                {
                    item.DBName = Program.GetCompanyDb();
                };
                // Copies the chosen code and name into the two item controls; if reading the
                // record fails, the error is shown and e.Cancel is set.
                itemChoose.AfterTryGetRecord += (s, e) =>
                {
                    try
                    {
                        txtCodigoItem.Text = e.Record[Item.FieldsName.ItemCode].ToString();
                        descricaoEdit.EditValue = e.Record[Item.FieldsName.ItemName].ToString();
                    }
                    catch (Exception ex)
                    {
                        ShowMessageError(ex);
                        e.Cancel = true;
                    }
                };

                #region NCM

                var ncm = new NCMCode(Program.GetCompanyDb());
                var ncmQuery = new TableQuery(ncm, false);

                // The key column is given as FieldsDescription.NcmCode, while the visible columns
                // below use FieldsName constants.
                var ncmChoose = new ChooseFromListHelper(txtNcm,
                    ncmEdit,
                    ncmQuery,
                    NCMCode.FieldsDescription.NcmCode,
                    NCMCode.FieldsName.Descrip,
                    "Pesquisa de NCM");

                ncmChoose.VisbleColumns.Add(NCMCode.FieldsName.NcmCode);
                ncmChoose.VisbleColumns.Add(NCMCode.FieldsName.Descrip);

                #endregion

                ncmChoose.AfterTryGetRecord += (ChooseNcmOnAfterTryGetRecord);

                // Before each NCM lookup, refreshes the database name and sets the column captions
                // that are shown in the search list.
                ncmChoose.BeforeTryGetRecord += (s, e) =>
                {
                    ncm.DBName = Program.GetCompanyDb();
                    ncm.Collumns[NCMCode.FieldsDescription.NcmCode].Description = "Código";
                    ncm.Collumns[NCMCode.FieldsDescription.Descrip].Description = "Nome";
                };

            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Puts only the NCM description into ncmEdit, converted to string; a failure is reported
        /// and not rethrown.
        /// </summary>
        private void ChooseNcmOnAfterTryGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                ncmEdit.EditValue =
                    ConvertExtentions.To<string>(e.Record[NCMCode.FieldsName.Descrip]);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
        #endregion
        #region events

        /// <summary>
        /// Three-step button: in OK mode it closes with DialogResult.OK; in edit mode it asks for
        /// confirmation and saves; in add mode it saves directly. After a successful save the form
        /// switches to OK mode, so the next click closes the dialog.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (FormMode == BoFormMode.fm_OK_MODE)
                {
                    DialogResult = DialogResult.OK;
                    Close();

                    return;
                }

                if (FormMode == BoFormMode.fm_EDIT_MODE)
                {
                    // Answering anything other than Yes leaves the form in edit mode with nothing
                    // saved.
                    if (MessageBox("Deseja salvar as alterações?", MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question) !=
                        DialogResult.Yes) return;

                    Save();
                    // Once the mode is OK, the add-mode check below is false, so an edit save
                    // cannot fall through into a second save.
                    UpdateFormMode(btnOk, BoFormMode.fm_OK_MODE);
                }

                if (FormMode == BoFormMode.fm_ADD_MODE)
                {
                    // If Save throws, UpdateFormMode is skipped and the mode stays as it was, so
                    // the user can correct the input and click again.
                    Save();
                    UpdateFormMode(btnOk, BoFormMode.fm_OK_MODE);
                }
            }
            catch (Exception ex)
            {
                // Shows errors from Save, including the validation messages, to the user.
                ShowMessageError(ex);
            }
                

        }

        #endregion

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Closes with DialogResult.Cancel without touching the record; anything already
                // saved in this session stays saved.
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Every branch first copies the control values into the typed record, then validates where
        /// rules exist (item and NCM only), then calls Add in add mode or Update in any other mode.
        /// The success message appears only after persistence succeeds; exceptions go up to
        /// btnOk_Click.
        /// </summary>
        private void Save()
        {
            try
            {
                switch (_aliquota)
                {
                    case AliquotaPadrao lHeader:
                        _bind.FillClass(_aliquotaPadrao);
                        if (FormMode == BoFormMode.fm_ADD_MODE)
                        {
                            // A new record gets its rate type Id only on insert; updates keep
                            // whatever the record already holds.
                            _aliquotaPadrao.TipoAliquotaId = _tipoAliquota.Id;
                            _aliquotaPadrao.Add();
                        }
                        else
                            _aliquotaPadrao.Update();
                        break;
                    case AliquotaItem lLine:
                        _bind.FillClass(_aliquotaItem);
                        // Validation runs after FillClass, so it checks the value the user entered
                        // and not the value originally loaded.
                        ValidarItem();

                        if (FormMode == BoFormMode.fm_ADD_MODE)
                        {
                            _aliquotaItem.TipoAliquotaId = _tipoAliquota.Id;
                            _aliquotaItem.Add();
                        }
                        else
                            _aliquotaItem.Update();
                        break;
                    case AliquotaNcm lLine:
                        _bind.FillClass(_aliquotaNcm);
                        ValidarNcm();

                        if (FormMode == BoFormMode.fm_ADD_MODE)
                        {
                            _aliquotaNcm.TipoAliquotaId = _tipoAliquota.Id;
                            _aliquotaNcm.Add();
                        }
                        else
                            _aliquotaNcm.Update();
                        break;
                    case AliquotaNbs AliquotaNbs:
                        _bind.FillClass(_AliquotaNbs);
                        if (FormMode == BoFormMode.fm_ADD_MODE)
                        {
                            _AliquotaNbs.TipoAliquotaId = _tipoAliquota.Id;
                            _AliquotaNbs.Add();
                        }
                        else
                            _AliquotaNbs.Update();
                        break;
                }

                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception)
            {
                // Rethrows unchanged so the caller both reports the error and skips the mode
                // change.
                throw;
            }
        }

        /// <summary>
        /// Rejects a null or empty NCM code before Add or Update is called.
        /// </summary>
        private void ValidarNcm()
        {
            if (string.IsNullOrEmpty(_aliquotaNcm.NcmCode))
                throw new Exception("Código NCM deve ser informado!");
        }

        /// <summary>
        /// Rejects a null or empty item code; the exception message is what btnOk_Click shows the
        /// user.
        /// </summary>
        private void ValidarItem()
        {
            if (string.IsNullOrEmpty(_aliquotaItem.ItemCode))
                throw new Exception("Código do Item deve ser informado!");
        }
    }
}
