/*
 * Loads a settings object into this form's controls and writes the edited controls back into it.
 * FillControls splits the setting's sequence codes into per-company lists in _companySeqCodes,
 * fills the bound controls, the company check grid, printer and provider data, and then runs the
 * focused-row handler for the current company. FillClass reverses the flow: it saves the focused
 * company's editor first, copies the binds, and rebuilds SeqCodes from the per-company lists. The
 * focused row of viewCompany selects which company both directions read and write.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Impressao;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Settings;
using Nampula.DI;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using System.Collections.Generic;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Settings
{
    public partial class SettingForm : Form
    {
        private void FillControls()
        {
            // Each company id becomes one entry holding that company's codes; FillClass later
            // flattens these entries back into one list.
            foreach (var group in _setting.SeqCodes.GroupBy(c => c.CompanyId))
                _companySeqCodes.Add(group.Key, group.Select(c => c).ToList());

            _binds.FillControls(_setting, null);
            _companyGridCheckBox.SetDataSource(_compService.GetAll().OrderBy(c => c.Id).ToList());
            _companyGridCheckBox.RecordSels = _setting.Companies;
            PreencherConfiguracaoDeImpressora();
			// The handler is called by hand here because it is only subscribed further down; -300
			// is passed as the previous row handle.
			if (this.viewCompany.IsValidRowHandle(this.viewCompany.FocusedRowHandle))
            {
				ViewCompanyFocusedRowChanged(this.viewCompany, new FocusedRowChangedEventArgs(-300, this.viewCompany.FocusedRowHandle));
            }

			// Subscribing after the grid has been filled means the data source and selection set
			// above do not raise this handler.
			this.viewCompany.FocusedRowObjectChanged += ViewCompany_FocusedRowObjectChanged;

			PreencherProvedoresDaEntidade();
			AddAutoScrollParams();
        }

		/// <summary>
		/// Sends focused-object changes through the same path as focused-row changes, always using
		/// the grid's current focused handle.
		/// </summary>
		private void ViewCompany_FocusedRowObjectChanged(object sender, FocusedRowObjectChangedEventArgs e)
		{
			ViewCompanyFocusedRowChanged(this.viewCompany, new FocusedRowChangedEventArgs(-300, this.viewCompany.FocusedRowHandle));
		}

		/// <summary>
		/// Turns on auto-scrolling for the three listed tab controls; a new tab control needs
		/// adding to this list to get it.
		/// </summary>
		private void AddAutoScrollParams()
		{
			var tabs = new List<Nampula.UI.TabControl>()
			{
				tblOutros,
				tblCompanyEdit,
				EmailActiveTabPage
			};
			tabs.ForEach(delegate (Nampula.UI.TabControl tab)
			{
				tab.AddAutoScrollTabView();
			});
		}

		private void FillClass()
        {
            // Runs first so the focused company's pending edits are stored before the binds and
            // sequence codes are copied into _setting.
            FillClassEdit(this.viewCompany.FocusedRowHandle);
            _binds.FillClass(_setting);
            _setting.Companies = this._companyGridCheckBox.RecordSels;
            // SeqCodes is replaced, not appended to, so codes removed from a company's list are
            // dropped from the setting.
            _setting.SeqCodes = new List<SettingCompanySeqCode>();
            foreach (var item in _companySeqCodes)
            {
                // Stamps every code with its dictionary key, so a code moved between lists ends up
                // with the company it now sits under.
                item.Value.ForEach(c => c.CompanyId = item.Key);
                _setting.SeqCodes.AddRange(item.Value);
            }
            // When one entry for a company is new, every entry with the same CompanyId is marked
            // new as well.
            foreach (var item in _setting.Companies.Where(c => c.StateRecord == eState.New))
                _setting.Companies.Where(c => c.CompanyId == item.CompanyId).ToList().SetState(eState.New);

            PreencherConfiguracaoDeImpressora();
            AdicionarLayoutsDanfeCustomizadosPadrao();
        }

		private void AdicionarLayoutsDanfeCustomizadosPadrao()
		{
			// A negative handle means no company row is focused, so there is no company id to use.
			if(this.viewCompany.FocusedRowHandle < 0) { return; }

			if(checkBoxUsarDanfeCustomizado.Checked)
			{
				// The company id comes from the focused grid row, not from the checked companies.
				var companyId = viewCompany.GetFocusedDataRow()[CompanySource.FieldsName.Id].To<int>();
				var companyGrid = _companyGridCheckBox.RecordSels.FirstOrDefault(c => c.CompanyId == companyId);
				var layouts = DBInvOne.GetAll<LayoutImpressao>().Where(c => c.EntidadeId == companyId);

				var servicoDeDanfe = new ServicoDeDanfeCustomizado();
				servicoDeDanfe.AdicionarLayoutsDanfePadrao(companyId, layouts);
			}
		}
	}
}
