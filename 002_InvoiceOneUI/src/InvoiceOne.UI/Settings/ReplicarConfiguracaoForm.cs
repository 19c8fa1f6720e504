/*
 * A WinForms dialog that copies chosen groups of settings from one source company to companies the
 * user ticks in a grid. The constructor shows the source company's ID and name and loads the
 * candidate entities. On OK, the selected rows are confirmed with the user, and each selected
 * group is written into every destination's SettingCompany, which is created or updated as needed.
 * Licensing is then checked for destinations using the Cloud provider, and the results appear in a
 * history dialog. The source id and the two service instances are shared by all methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Settings;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.ApiRest;
using Nampula.DI;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;


namespace InvoiceOne.UI.Settings
{
    public partial class ReplicarConfiguracaoForm : Nampula.UI.Form
    {
        /// <summary>
        /// Id of the source company whose settings are copied; it is set only in the constructor
        /// and is read by every replication step.
        /// </summary>
        private int _companyId;
        private readonly CompanySourceService _compService = new CompanySourceService();
        private readonly SettingService _settService = new SettingService();

        public ReplicarConfiguracaoForm(int companyId)
        {
            // Controls must exist before FormatEntidade and FillEntidade touch them, and the grid
            // must be formatted before its data source is bound.
            InitializeComponent();
            _companyId = companyId;
            FormatEntidade();
            FillEntidade();
        }
        
        #region [ Métodos ]

        private void FormatEntidade()
        {
            // Only the source company's ID and fantasy name are shown in the read-only header
            // fields.
            var entidadeSelecionada = _compService.ObterEntidade(_companyId);
            txtCompanyId.EditValue = entidadeSelecionada.ID;
            txtCompanyName.EditValue = entidadeSelecionada.NomeFantasia;

            // Columns are built from the Entidade column metadata, then all are hidden and only
            // the six identifying columns are made visible again.
            viewEntidades.FormatGrid(DBTaxOne.CreateObject<Entidade>().Collumns);
            viewEntidades.SetAllVisible(false);
            viewEntidades.Columns[Entidade.FieldsName.CNPJ].Visible = true;
            viewEntidades.Columns[Entidade.FieldsName.CPF].Visible = true;
            viewEntidades.Columns[Entidade.FieldsName.CompanyDb].Visible = true;
            viewEntidades.Columns[Entidade.FieldsName.RazaoSocial].Visible = true;
            viewEntidades.Columns[Entidade.FieldsName.NomeFantasia].Visible = true;
            viewEntidades.Columns[Entidade.FieldsName.ID].Visible = true;
            viewEntidades.OptionsView.ColumnAutoWidth = false;
            viewEntidades.OptionsDetail.EnableMasterViewMode = false;
            // The checkbox selection mode lets the user tick several destination rows, and
            // btnOk_Click reads those rows back with GetRowsSelected.
            viewEntidades.OptionsSelection.MultiSelectMode = GridMultiSelectMode.CheckBoxRowSelect;
        }

        private void FillEntidade()
        {
            // Setting the source to null first makes the grid drop the previous binding before the
            // new list is assigned.
            grdEntidades.DataSource = null;
            grdEntidades.DataSource = _settService.FillEntityBySettingCompany(_companyId);
            // Auto column width is turned off in FormatEntidade, so columns are sized to their
            // content here after the data is bound.
            viewEntidades.BestFitColumns();
        }

        #endregion

        #region [ Eventos ]

        private void chkEmpresaNaoContribuinteIcms_CheckedChanged(object sender, EventArgs e)
        {
            // The handler reads chkTudo: when it is ticked, all six group checkboxes are ticked,
            // and when it is cleared, all six are cleared.
            if (chkTudo.Checked)
            {
                chckDadosWeb.Checked = chckEmail.Checked = chckLogo.Checked = definicaoDoProvedorCheckBox.Checked =
                    verificarLicenciamentoCheckBox.Checked = chckDanfeCustomizado.Checked = chkTudo.Checked;
            }
            else
            {
                chckDadosWeb.Checked = chckEmail.Checked = chckLogo.Checked = definicaoDoProvedorCheckBox.Checked =
                    verificarLicenciamentoCheckBox.Checked = chckDanfeCustomizado.Checked = false;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Replication is attempted only when at least one destination is ticked; an empty
                // selection is reported through the catch block like any other error.
                var entidades = viewEntidades.GetRowsSelected<Entidade>();

                if (entidades == null || !entidades.Any())
                {
                    throw new Exception("Nenhuma linha foi selecionada!");
                }

                var resultado = MessageBox(
                    "Deseja realmente replicar os dados para esta empresa?",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

                if (resultado != DialogResult.Yes)
                    return;

                // ReplicarConfig can throw before writing anything if no group is chosen. If it
                // throws part way through, destinations saved earlier stay saved, because nothing
                // here rolls them back.
                ReplicarConfig(entidades);

                // Licensing is checked after replication, so each destination's provider reflects
                // any provider definition just copied. This call runs whether or not the licensing
                // checkbox is ticked.
                VerificarLicenciamento(entidades);
                
                // DialogResult is set to OK only when every step succeeds; on any error the form
                // stays open and shows the message.
                DialogResult = DialogResult.OK;

                Close();
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Builds one history row per selected entity whose stored provider is Cloud, including the
        /// source company if it was ticked. A null or empty result from
        /// VerificarLicenciamentoParaReplicar counts as licensed ("SIM"); any other text is stored
        /// as the reason for "NÃO".
        /// </summary>
        private void VerificarLicenciamento(List<Entidade> entidades)
        {
            var hists = new List<ReplicarConfiguracoesHist>();

            foreach (var entidade in entidades)
            {
                var settingOrigem = _settService.GetSettingByCompanyId(entidade.ID);

                if (settingOrigem.ProvedorSefazIdEnum == ProvedorSefazEnum.Cloud)
                {
                    var erro = settingOrigem.VerificarLicenciamentoParaReplicar();

                    if (!string.IsNullOrEmpty(erro))
                    {
                        var hist = DBInvOne.CreateObject<ReplicarConfiguracoesHist>();
                        hist.CompanyId = entidade.ID;
                        hist.CompanyName = entidade.NomeFantasia;
                        hist.Licenciado = "NÃO";
                        hist.Hist = erro;
                        hists.Add(hist);
                    }
                    else
                    {
                        var hist = DBInvOne.CreateObject<ReplicarConfiguracoesHist>();
                        hist.CompanyId = entidade.ID;
                        hist.CompanyName = entidade.NomeFantasia;
                        hist.Licenciado = "SIM";
                        hist.Hist = "Produto Licenciado!";
                        hists.Add(hist);
                    }
                }
            }

            // When no selected entity uses the Cloud provider, no dialog is shown.
            if (!hists.Any())
                return;

            using (var frm = new ReplicarConfiguracaoHistForm(hists))
            {
                frm.ShowDialog();
            }
        }

        private void ReplicarConfig(List<Entidade> entidades)
        {
            // The source entity and setting are loaded once and reused for every destination.
            var entidadeOrigem = _compService.ObterEntidade(_companyId);
            var settingOrigem = _settService.GetSettingByCompanyId(_companyId);

            var paramentros = PreencherParametros();

            // This check passes if at least one of the seven flags is set, including the all and
            // licensing flags, which copy nothing by themselves in this loop.
            if (!paramentros.Tudo && !paramentros.ConfigEmail && !paramentros.DadosWebClient &&
                !paramentros.DanfeCustomizada && !paramentros.Logo && !paramentros.DefinicaoDeProvedor && !paramentros.VerificarLicenciamento)
            {
                throw new Exception("Selecione pelo menos um método para realizar a replicação!");
            }

            foreach (var entidadeDestino in entidades)
            {
                // A blank object is created for each destination but is replaced by the stored
                // setting when one exists.
                var settingDestino = DBInvOne.CreateObject<SettingCompany>();

                var existeSetting = _settService.ExistSetting(entidadeDestino.ID);

                // The source company is skipped if it is among the ticked rows, so it is never
                // overwritten with its own data.
                if (entidadeDestino.ID != _companyId)
                {

                    if (existeSetting)
                    {
                        settingDestino = _settService.GetSettingByCompanyId(entidadeDestino.ID);
                        settingDestino.StateRecord = eState.Modified;
                    }
                    else
                    {
                        settingDestino.CompanyId = entidadeDestino.ID;
                        // A new setting takes its company database from Program.GetCompanyDb and
                        // its name from the destination's legal name.
                        settingDestino.CompanyDb = Program.GetCompanyDb();
                        settingDestino.CompanyName = entidadeDestino.RazaoSocial;
                        settingDestino.StateRecord = eState.New;
                    }


                    // Groups are copied in a fixed order onto the in-memory destination setting.
                    // The logo step writes the Entidade record directly and does not depend on the
                    // save below.
                    if (paramentros.DadosWebClient)
                    {
                        ReplicarDadosWebClient(settingOrigem, settingDestino);
                    }

                    if (paramentros.ConfigEmail)
                    {
                        ReplicarConfigEmail(settingOrigem, settingDestino);
                    }

                    if (paramentros.Logo)
                    {
                        ReplicarLogo(entidadeOrigem.ImageArchiveId, entidadeDestino);
                    }

                    if (paramentros.DanfeCustomizada)
                    {
                        ReplicarDanfeCustomizada(settingOrigem, settingDestino);
                    }

                    if (paramentros.DefinicaoDeProvedor)
                    {
                        ReplicarDefinicaoDeProvedor(settingOrigem, settingDestino);
                    }

                    // The save path is chosen by the existence check made before any copying, not
                    // by StateRecord.
                    if (existeSetting)
                    {
                        settingDestino.Update();
                    }
                    else
                    {
                        settingDestino.Add();
                    }
                }
            }


        }

        private void ReplicarDanfeCustomizada(SettingCompany settingOrigem, SettingCompany settingDestino)
        {
            // When the source does not use a custom DANFE, this returns before copying anything,
            // so the destination's flag and layouts stay as they are.
            if (!settingOrigem.UsarDanfeCustomizado)
            {
                return;
            }

            settingDestino.UsarDanfeCustomizado = settingOrigem.UsarDanfeCustomizado;

            // Print layouts are looked up by entity id, first for the source company and then for
            // the destination.
            var layoutImpressao = DBInvOne.GetAll<LayoutImpressao>(new KeyValuePair<string, object>(LayoutImpressao.FieldsName.EntidadeId, _companyId));
            var layoutImpressaoOld = DBInvOne.GetAll<LayoutImpressao>(new KeyValuePair<string, object>(LayoutImpressao.FieldsName.EntidadeId, settingDestino.CompanyId));

            if (layoutImpressaoOld == null || !layoutImpressaoOld.Any())
            {
                // When the destination has no layouts, the objects loaded for the source are
                // repointed to the destination and inserted as new rows.
                layoutImpressaoOld = layoutImpressao;
                layoutImpressaoOld.ForEach(c => c.EntidadeId = settingDestino.CompanyId);
                layoutImpressaoOld.ForEach(c => c.StateRecord = eState.New);
                layoutImpressaoOld.ForEach(c => c.Add());
            }
            else
            {
                // Otherwise the destination's existing layouts are removed before the source
                // layouts are inserted. For example, a source with 3 layouts and a destination
                // with 2 leaves the destination with exactly the 3 copied layouts.
                layoutImpressaoOld.ForEach(c => c.StateRecord = eState.Deleted);
                layoutImpressaoOld.ForEach(c => c.Remove());

                // This list copy holds the same layout objects loaded for the source, so their
                // EntidadeId is changed in memory before they are added.
                var layoutIpresso = new List<LayoutImpressao>(layoutImpressao);

                layoutIpresso.ForEach(c => c.StateRecord = eState.New);
                layoutIpresso.ForEach(c => c.EntidadeId = settingDestino.CompanyId);
                layoutIpresso.ForEach(c => c.Add());
            }
        }

        private void ReplicarLogo(int arquivoId, Entidade entidadeDestino)
        {
            // A zero or null archive id means the source has no logo, and the destination is left
            // unchanged.
            if (!arquivoId.IsZeroOrNull())
            {
                entidadeDestino.ImageArchiveId = arquivoId;
                // The destination entity row from the grid is refreshed with FillLines before it
                // is written back with Update.
                entidadeDestino.FillLines();
                entidadeDestino.Update();
            }
        }

        private void ReplicarConfigEmail(SettingCompany settingOrigem, SettingCompany settingDestino)
        {
            // SMTP server, credentials, copy addresses and the send flags are copied as a block.
            settingDestino.MailEnabled = settingOrigem.MailEnabled;
            settingDestino.IsSendMailToContact = settingOrigem.IsSendMailToContact;
            settingDestino.MailSmtpAddress = settingOrigem.MailSmtpAddress;
            settingDestino.MailSmtpPort = settingOrigem.MailSmtpPort;
            settingDestino.MailSmtpMail = settingOrigem.MailSmtpMail;
            settingDestino.MailSmtpSslEnabled = settingOrigem.MailSmtpSslEnabled;
            settingDestino.MailSmtpUser = settingOrigem.MailSmtpUser;
            settingDestino.MailSmtpPassword = settingOrigem.MailSmtpPassword;
            settingDestino.MailCco = settingOrigem.MailCco;
            settingDestino.EmailCopiaEmitente = settingOrigem.EmailCopiaEmitente;
            settingDestino.StateRecord = eState.Modified;
        }

        private void ReplicarDefinicaoDeProvedor(SettingCompany settingOrigem, SettingCompany settingDestino)
        {
            // Provider id, custom production and homologation URLs, API credentials, polling
            // count, wait time, test URL, auto-email flag and cloud URL are copied together, so
            // the destination takes over the source's whole provider setup.
            settingDestino.ProvedorSefazId = settingOrigem.ProvedorSefazId;
            settingDestino.UrlCustomizadaProducao = settingOrigem.UrlCustomizadaProducao;
            settingDestino.UrlCustomizadaHomologacao = settingOrigem.UrlCustomizadaHomologacao;
            settingDestino.ApiToken = settingOrigem.ApiToken;
            settingDestino.ApiSecret = settingOrigem.ApiSecret;
            settingDestino.QuantidadeDeConsultaApi = settingOrigem.QuantidadeDeConsultaApi;
            settingDestino.ApiTempoDeEsperaEnSegundos = settingOrigem.ApiTempoDeEsperaEnSegundos;
            settingDestino.ApiTestUrl = settingOrigem.ApiTestUrl;
            settingDestino.EnviarEmailAutomatico = settingOrigem.EnviarEmailAutomatico;
            settingDestino.CloudApiUrl = settingOrigem.CloudApiUrl;
        }

        private void ReplicarDadosWebClient(SettingCompany settingOrigem, SettingCompany settingDestino)
        {
            // The digital receipt stub flag and its API URL, token and secret are copied.
            settingDestino.UsarCanhotoDigital = settingOrigem.UsarCanhotoDigital;
            settingDestino.UrlApiCanhotoDigital = settingOrigem.UrlApiCanhotoDigital;
            settingDestino.TokenApiCanhotoDigital = settingOrigem.TokenApiCanhotoDigital;
            settingDestino.SecretApiCanhotoDigital = settingOrigem.SecretApiCanhotoDigital;
        }

        private ParametrosConfiguracao PreencherParametros()
        {
            // Takes a snapshot of the checkbox states that ReplicarConfig uses for validation and
            // to choose which groups to copy.
            return new ParametrosConfiguracao
            {
                Tudo = chkTudo.Checked,
                Logo = chckLogo.Checked,
                DadosWebClient = chckDadosWeb.Checked,
                DanfeCustomizada = chckDanfeCustomizado.Checked,
                ConfigEmail = chckEmail.Checked,
                DefinicaoDeProvedor = definicaoDoProvedorCheckBox.Checked,
                VerificarLicenciamento = verificarLicenciamentoCheckBox.Checked
        };
        }

        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                // Closes without setting DialogResult, so the caller does not receive OK.
                Close();
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex);
            }
        }

        #endregion

    }
}
