/*
 * Dialog for choosing a usage for indirect export. The constructor creates an empty
 * UtilizacoesDaExportacaoIndireta, sets up a choose-from-list over the company's usage table,
 * binds the object's Codigo and Descricao fields to the two edit controls and fills those
 * controls. OK copies the control values back into _utilizacao and closes with DialogResult.OK,
 * while Cancel closes without copying anything.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using InvoiceOne.DI;
using InvoiceOne.UI.Services;
using Nampula.DI;
using Nampula.DI.B1.Usages;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using TaxOne.Tipos;
using TaxOne.DI;
using TaxOne.DI.DeclaracaoExportacoes;

namespace InvoiceOne.UI.Settings.ExportacaoIndireta
{
    public partial class UtilizacaoDeExportacaoForm : Nampula.UI.Form
    {

        public UtilizacoesDaExportacaoIndireta _utilizacao { get; set; }

        private readonly Dictionary<string, Control> _binds = new Dictionary<string, Control>();

        public UtilizacaoDeExportacaoForm()
        {
            InitializeComponent();
            this._utilizacao = DBTaxOne.CreateObject<UtilizacoesDaExportacaoIndireta>();

            FormatarControles();

            // SetBinds must run before FillControls, which iterates _binds. It must also run only
            // once, because Dictionary.Add throws on a repeated key.
            SetBinds();

            FillControls();
        }

        private void FormatarControles()
        {
            var table = new TableQuery(new Usage(Program.GetCompanyDb()), false);
            // Choosing a row puts the usage ID in the code edit and the usage text in the
            // description edit.
            var chooseFromListHelper = new ChooseFromListHelper(utilizacaoEdit, utilizacaoDescEdit, table, Usage.FieldsName.ID, Usage.FieldsName.Usage, "Procurando Utilizações");

            chooseFromListHelper.VisbleColumns.Add(Usage.FieldsName.ID);
            chooseFromListHelper.VisbleColumns.Add(Usage.FieldsName.Usage);
        }

        private void FillControls()
        {
            _binds.FillControls(_utilizacao);
        }

        private void SetBinds()
        {
            _binds.Add(UtilizacoesDaExportacaoIndireta.FieldsName.Codigo, utilizacaoEdit);
            _binds.Add(UtilizacoesDaExportacaoIndireta.FieldsName.Descricao, utilizacaoDescEdit);
        }

        private void FillClass()
        {
            _binds.FillClass(_utilizacao);
        }


        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // If copying the values fails, the error is shown and the form stays open with its
                // DialogResult unchanged.
                FillClass();
                ShowSucessfullMessage("Operação realizada com sucesso.");
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {

                ShowMessageError(ex, false);
            }

        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {

                ShowMessageError(ex, false);
            }
        }
    }
}
