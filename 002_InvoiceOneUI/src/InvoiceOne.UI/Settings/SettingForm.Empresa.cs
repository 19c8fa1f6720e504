using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using InvoiceOne.DI.Impressao.Impressora;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.UI.Helpers.Extentions;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Settings
{
    // A parte da empresa nos parâmetros: a empresa focada na grade é editada nas abas da empresa; seus
    // parâmetros (SettingCompany) existem enquanto ela está marcada e são mantidos quando outra linha recebe o foco.
    public partial class SettingForm
    {
        private int GetCompanyId(int rowHandle)
        {
            return viewCompany.IsValidRowHandle(rowHandle) ? viewCompany.GetDataRow(rowHandle)[CompanySource.FieldsName.Id].To<int>() : 0;
        }

        private SettingCompany GetSettingCompany(int rowHandle)
        {
            var companyId = GetCompanyId(rowHandle);
            return companyId == 0 ? null : _companyGridCheckBox.RecordSels.FirstOrDefault(c => c.CompanyId == companyId);
        }

        /// <summary>Os parâmetros da empresa focada; null quando ela não está marcada.</summary>
        private SettingCompany GetSettingCompany()
        {
            return GetSettingCompany(viewCompany.FocusedRowHandle);
        }

        /// <summary>Os valores das abas da empresa de volta nos parâmetros da empresa daquela linha.</summary>
        private void FillClassEdit(int rowHandle)
        {
            var setting = GetSettingCompany(rowHandle);
            if (setting == null)
                return;
            _bindsEdid.FillClass(setting);
            setting.SetModifyState();
            // as impressoras da empresa (aba Impressão) são gravadas com ela
            if (ImpressaoGrid.DataSource is BindingList<ConfiguracaoDeImpressao> impressoras && impressoras.Any())
                _AuxiliarDeImpressao.SalvarConfiguracoes(impressoras.ToList());
        }

        /// <summary>Guarda o que foi editado para a empresa que perdeu o foco.</summary>
        private void ChangeStatusDaGrid(int prevFocusedRowHandle)
        {
            FillClassEdit(prevFocusedRowHandle);
        }

        private void SetVisibleEdit()
        {
            tblCompanyEdit.Visible = GetSettingCompany() != null;
        }

        private void FillControlsEdit()
        {
            var setting = GetSettingCompany();
            if (setting == null)
                return;
            // empresa recém-marcada: nome e banco vêm da sua linha na grade
            if (string.IsNullOrEmpty(setting.CompanyDb))
            {
                var linha = viewCompany.GetFocusedDataRow();
                setting.CompanyDb = linha[CompanySource.FieldsName.CompanyDb].To<string>();
                setting.CompanyName = linha[CompanySource.FieldsName.Name].To<string>();
            }
            _bindsEdid.FillControls(setting);
            var entidade = DBTaxOne.GetByKey<Entidade>(setting.CompanyId);
            editTextSelectedEntityNomeFantasia.EditValue = entidade?.NomeFantasia ?? setting.CompanyName;
            editTextSelectedEntityCNPJ.EditValue = entidade?.CNPJ;
        }

        /// <summary>As sequências de documentos do banco SAP da empresa focada, marcadas as de NF-e.</summary>
        private void SetSeqCodesGrid()
        {
            var companyId = GetCompanyId(viewCompany.FocusedRowHandle);
            if (companyId == 0 || GetSettingCompany() == null)
                return;
            var companyDb = viewCompany.GetFocusedDataRow()[CompanySource.FieldsName.CompanyDb].To<string>();
            var sequence = new NotaFiscalSequence(companyDb);
            _seqCodeGridCheckBox.SetDataSource(sequence.FillCollection<NotaFiscalSequence>(new TableQuery(sequence, false)));
            List<SettingCompanySeqCode> seqCodes;
            if (!_companySeqCodes.TryGetValue(companyId, out seqCodes))
                _companySeqCodes[companyId] = seqCodes = new List<SettingCompanySeqCode>();
            _seqCodeGridCheckBox.RecordSels = seqCodes;
        }
    }
}
