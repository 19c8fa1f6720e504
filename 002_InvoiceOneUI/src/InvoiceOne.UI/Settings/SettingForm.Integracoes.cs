/*
 * Sets which integration settings are visible for the chosen SEFAZ provider, and handles the
 * cloud, DANFE, bank slip, digital receipt, licensing, e-mail template and replication actions.
 * AlteraVisibilidadeCamposApi handles provider changes: it sets the send/return path fields and
 * the API fields, then calls AlterarVisibilidadeDeCampoQuandoApiCloudAlterada. That method ends by
 * calling AlterarVisibilidadeDeCampoQuandoUsarCanhotoDigital, so each later step overrides
 * visibility set by an earlier one. Both provider methods look up the focused company's
 * SettingCompany in _companyGridCheckBox.RecordSels and set its ApiEnabled. Action buttons read
 * the focused company row or GetSettingCompany, and report errors through ShowMessageError.
 */
namespace InvoiceOne.UI.Settings
{
    using InvoiceOne.DI.ApiRest;
    using InvoiceOne.DI.Companies;
    using InvoiceOne.DI.Settings;
    using Nampula.DI.B1;
    using Nampula.UI;
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using TaxOne.DI.Entidades;
    using TaxOne.Tipos;

    public partial class SettingForm : Nampula.UI.Form
    {
        #region cloudinvent
        /// <summary>
        /// Sets the cloud-related fields from the selected provider. Example for CloudInvent:
        /// ApiEnabled and cloudInvent are both true, so the cloud URL and register button show, the
        /// receipt and test-URL check boxes hide, the receipt is unchecked, automatic e-mail hides
        /// and the download DANFE option is unchecked. For CloudFiori, the receipt check box shows,
        /// the test-URL check box hides and the download option keeps its value.
        /// </summary>
        private void AlterarVisibilidadeDeCampoQuandoApiCloudAlterada()
        {
            var provedorEmAmbienteDev = (ProvedorSefazEnum)apiSefazComboBox?.Selected?.Value;
            var cloudInvent = provedorEmAmbienteDev == ProvedorSefazEnum.CloudInvent;
            var ambienteDev = provedorEmAmbienteDev == ProvedorSefazEnum.CloudFiori;

            int companyId = viewCompany.GetFocusedDataRow()[CompanySource.FieldsName.Id].To<int>();

            // If the focused company has a selected record, ApiEnabled is written into that
            // record. Otherwise the new SettingCompany is only a local object, so the flag is kept
            // nowhere.
            var settingCompany = _companyGridCheckBox.RecordSels
                .FirstOrDefault(c => c.CompanyId == companyId) ?? new SettingCompany();

            settingCompany.ApiEnabled = provedorEmAmbienteDev != ProvedorSefazEnum.TaxPlusEsferizado;

            if (!settingCompany.ApiEnabled)
            {
                editTextUrlApiCloud.Visible = editTextUrlApiCloud.Enabled = staticUrlApiCloud.Visible = checkBoxUsarCanhotoDigital.Enabled = buttonCadastrarAtualizarEmpresa.Enabled = buttonCadastrarAtualizarEmpresa.Visible = false;
            }
            else
            {
                // In the API branch, the cloud URL and register controls show only for
                // CloudInvent, and the receipt and test-URL check boxes only for the other
                // providers.
                editTextUrlApiCloud.Visible = editTextUrlApiCloud.Enabled = staticUrlApiCloud.Visible = buttonCadastrarAtualizarEmpresa.Enabled = buttonCadastrarAtualizarEmpresa.Visible = cloudInvent;

                checkBoxUsarCanhotoDigital.Visible = apiTestUrlCheckBox.Visible = checkBoxUsarCanhotoDigital.Enabled = !cloudInvent;

                if (ambienteDev)
                {
                    apiTestUrlCheckBox.Visible = false;
                }
                emailAutomaticoCheckBox.Visible = !ambienteDev && !cloudInvent;

                // Outside CloudFiori the download option is cleared, so a hidden option is not
                // left checked.
                if(!ambienteDev)
                {
                    criarDanfeViaDownloadCheckBox.Checked = false;
                }

                // The final AlterarVisibilidadeDeCampoQuandoUsarCanhotoDigital call sets these two
                // controls' visibility again, tying it to the receipt check box.
                criarDanfeViaDownloadCheckBox.Visible = criarDanfeViaDownloadCheckBox.Enabled = uploadWebClientSefazButton.Visible = uploadWebClientSefazButton.Enabled = ambienteDev;
                
                if (cloudInvent)
                { 
                    checkBoxUsarCanhotoDigital.Checked = false; 
                }

            }
            // Runs in both branches, so the receipt-dependent fields always end up matching the
            // receipt check box.
            AlterarVisibilidadeDeCampoQuandoUsarCanhotoDigital();
        }
        #endregion      

        #region DanfeSimplificado
        private void danfeSimplificadoChoose_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog starts at the current folder, and only OK replaces the text.
                FolderBrowserDialog fbd = new()
                {
                    SelectedPath = danfeSimplificadoEdit.Text
                };

                if (fbd.ShowDialog(this) == DialogResult.OK)
                {
                    danfeSimplificadoEdit.Text = fbd.SelectedPath;
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void habilitarDanfeSimplificadoCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The label, the path edit and the folder button follow the check box together.
                danfeSimplificadoStatic.Visible = danfeSimplificadoEdit.Visible = danfeSimplificadoChoose.Visible = habilitarDanfeSimplificadoCheckBox.Checked;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        #endregion

        #region BancoInter


        private void bloquearCancelamentoBankCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Checking this clears the status-change option, and that option's handler does
                // the reverse, so at most one of the two stays checked. Unchecking leaves the
                // other option as it is.
                if (bloquearCancelamentoBankCheckBox.Checked)
                {
                    alterarStatusBoletoBankCheckBox.Checked = false;
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void validarBoletosBankPlusCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Both bank options show only while slip validation is on, and they keep their
                // checked state while hidden.
                alterarStatusBoletoBankCheckBox.Visible = bloquearCancelamentoBankCheckBox.Visible = validarBoletosBankPlusCheckBox.Checked;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void alterarStatusBoletoBankCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (alterarStatusBoletoBankCheckBox.Checked)
                {
                    bloquearCancelamentoBankCheckBox.Checked = false;
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
        #endregion BancoInter

        #region Canhoto Digital
        private void checkBoxUsarCanhotoDigital_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                AlterarVisibilidadeDeCampoQuandoUsarCanhotoDigital();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// One chained assignment: every listed control, including the download check box and the
        /// upload button, takes the receipt check box state. Unchecking it hides the URL, token and
        /// secret fields and disables the edits among them.
        /// </summary>
        private void AlterarVisibilidadeDeCampoQuandoUsarCanhotoDigital()
        {
            criarDanfeViaDownloadCheckBox.Visible = uploadWebClientSefazButton.Visible = editTextUrlApiCanhotoDigital.Enabled = editTextUrlApiCanhotoDigital.Visible = staticUrlApiCanhotoDigital.Visible = editTextApiSecretCanhotoDigital.Enabled = editTextApiSecretCanhotoDigital.Visible = staticApiSecretCanhotoDigital.Visible = editTextApiTokenCanhotoDigital.Enabled = editTextApiTokenCanhotoDigital.Visible = staticApiTokenCanhotoDigital.Visible = CanhotoDigitalTestButton.Visible = checkBoxUsarCanhotoDigital.Checked;
        }

        private void CanhotoDigitalTestButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The client is built from the current text of the receipt URL, token and secret
                // fields, so unsaved edits are what gets tested.
                var api = ObterApiRestParaCanhotoDigital();

                // A false result is turned into an exception so it reaches the user through the
                // same catch as other failures.
                if (!api.TestConnection())
                    throw new Exception("Não foi possível realizar a conexão com o servidor.");

                ShowSucessfullMessage("O teste de conexão com a API foi executado com sucesso.");
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private ApiRestCloudInvent ObterApiRestParaCanhotoDigital()
        {
            return new ApiRestCloudInvent(editTextUrlApiCanhotoDigital.Text, editTextApiTokenCanhotoDigital.Text, editTextApiSecretCanhotoDigital.Text);
        }

        /// <summary>
        /// Uploads the focused entity to the cloud. It requires a non-blank CNPJ, then builds two
        /// API clients, the second using the receipt URL as rewritten by ObterUrlEssentials.
        /// </summary>
        private void buttonCadastrarAtualizarEmpresa_Click(object sender, EventArgs e)
        {
            try
            {
                var entidadeId = viewCompany.GetFocusedDataRow()[CompanySource.FieldsName.Id].To<int>();
                var entidade = _compService.ObterEntidade(entidadeId);

                if (String.IsNullOrWhiteSpace(entidade.CNPJ))
                    throw new Exception($"Entidade com Id [{entidadeId}] não contem CNPJ valido.");

                var apiRestCloudInvent = ObterApiRestCloudInvent();
                var apiRestCloudEssentials = new ApiRestCloudEssentials(ObterUrlEssentials(editTextUrlApiCanhotoDigital.Text), editTextApiTokenCanhotoDigital.Text, editTextApiSecretCanhotoDigital.Text);
                // The upload result's message for this CNPJ goes to the status bar, not to a
                // message box.
                var mensagem = _servicoDaEmpresa.RealizarUploadDaEntidadeParaCloud(apiRestCloudInvent, apiRestCloudEssentials, entidade).ObterMensagem(entidade.CNPJ);

                SetTextOnStatusBar(mensagem);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
        #endregion

        /// <summary>
        /// Applies the provider rules. Example: ApiConfigurada gives ApiEnabled and apiVersaoLegado
        /// both true, so the paths are cleared and disabled, the licensing controls hide, and the
        /// retry, wait, token, secret and configured-URL fields show while the cloud URL hides.
        /// CloudFiori instead shows licensing and hides the retry, token and test controls.
        /// </summary>
        private void AlteraVisibilidadeCamposApi()
        {
            try
            {
                // The nullable cast turns an empty selection into null instead of failing.
                var tipoProvedor = (ProvedorSefazEnum?)(int?)apiSefazComboBox?.Selected?.Value;
                int companyId = viewCompany.GetFocusedDataRow()[CompanySource.FieldsName.Id].To<int>();

                var settingCompany = _companyGridCheckBox.RecordSels
                    .FirstOrDefault(c => c.CompanyId == companyId) ?? new SettingCompany();

                // A null provider also compares unequal here, so ApiEnabled is true and the paths
                // get cleared. The early return below then re-enables them, but their text stays
                // empty.
                settingCompany.ApiEnabled = tipoProvedor != ProvedorSefazEnum.TaxPlusEsferizado;

                if (settingCompany.ApiEnabled)
                {
                    // While an API is in use, the file-exchange paths are emptied so that no old
                    // folder stays set.
                    txtPathToSend.Text = txtPathToReturn.Text = string.Empty;
                    txtPathToSend.Enabled = txtPathToReturn.Enabled = cmdPathToSend.Enabled = cmdPathToReturn.Enabled = false;
                }
                else
                {
                    txtPathToSend.Enabled = txtPathToReturn.Enabled = cmdPathToSend.Enabled = cmdPathToReturn.Enabled = true;
                }

                var apiVersaoLegado = tipoProvedor != ProvedorSefazEnum.CloudFiori;

                // Covers the path-based provider and an empty selection. All API controls are
                // hidden, automatic e-mail stays visible, the paths stay editable and the cloud
                // visibility step is skipped.
                if (!settingCompany.ApiEnabled || apiSefazComboBox?.Selected?.Value == null)
                {
                    urlApiConfiguradaStatic.Visible = urlApiConfiguradaEdit.Visible = urlApiConfiguradaTesteStatic.Visible = urlApiConfiguradaTesteEdit.Visible = apiTokenStatic.Visible = apiTokenEdit.Visible = apiSecretStatic.Visible = apiSecretEdit.Visible = tentativasDeConsultaStatic.Visible = tentativasDeConsultasCombo.Visible = tempoDeEsperaStatic.Visible = combotempoDeEspera.Visible = apiTestUrlCheckBox.Visible = apiTestButton.Visible = licenciamentoBtn.Visible = licencaAtivaCheckBox.Visible = licenciamentoStaticTex.Visible = dtUltimaConsultaStr.Visible = dataLicenciamentoEdit.Visible = staticUrlApiCloud.Visible = editTextUrlApiCloud.Visible = buttonCadastrarAtualizarEmpresa.Visible = criarDanfeViaDownloadCheckBox.Visible = uploadWebClientSefazButton.Visible = false;
                    emailAutomaticoCheckBox.Visible = true;
                    txtPathToSend.Enabled = txtPathToReturn.Enabled = true;
                    return;
                }

                // Licensing controls are only for the non-legacy provider, which here means
                // CloudFiori.
                var licencimento = !apiVersaoLegado;

                licenciamentoBtn.Visible = licencaAtivaCheckBox.Visible = licenciamentoStaticTex.Visible = dtUltimaConsultaStr.Visible = dataLicenciamentoEdit.Visible = settingCompany.ApiEnabled && licencimento;
                tentativasDeConsultaStatic.Visible = tentativasDeConsultasCombo.Visible = tempoDeEsperaStatic.Visible = combotempoDeEspera.Visible = apiTestUrlCheckBox.Visible = emailAutomaticoCheckBox.Visible = apiTestButton.Visible = settingCompany.ApiEnabled && apiVersaoLegado;
                staticUrlApiCloud.Visible = editTextUrlApiCloud.Visible = buttonCadastrarAtualizarEmpresa.Visible = settingCompany.ApiEnabled && tipoProvedor == ProvedorSefazEnum.CloudInvent;
                apiTokenStatic.Visible = apiTokenEdit.Visible = apiSecretStatic.Visible = apiSecretEdit.Visible = settingCompany.ApiEnabled && apiVersaoLegado;
                urlApiConfiguradaStatic.Visible = urlApiConfiguradaEdit.Visible = urlApiConfiguradaTesteStatic.Visible = urlApiConfiguradaTesteEdit.Visible = settingCompany.ApiEnabled && tipoProvedor == ProvedorSefazEnum.ApiConfigurada;
                txtPathToSend.Enabled = txtPathToReturn.Enabled = false;

                // Runs last so that its cloud and receipt rules override the general ones set
                // above.
                AlterarVisibilidadeDeCampoQuandoApiCloudAlterada();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void EmailCustomizadoBtn_Click(object sender, EventArgs e)
        {
            try
            {
                var settingCompany = GetSettingCompany();

                using var emailCustomizado = new TemplatesEmail(settingCompany);

                // Cancelling leaves the setting unchanged. On OK, the chosen template id is stored
                // as a string and the form switches to update mode.
                if (emailCustomizado.ShowDialog(this) != DialogResult.OK)
                    return;

                settingCompany.IdTemplatePersonalizado = emailCustomizado.TemplateDefault.Id.To<string>();
                FormMode = BoFormMode.fm_UPDATE_MODE;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void licenciamentoBtn_Click(object sender, EventArgs e)
        {
            try
            {
                var settingCompany = GetSettingCompany();

                // A failed check with an empty message does not throw. The code then reloads the
                // stored setting and still reports success.
                bool licenciamento = settingCompany.VerificarLicenciamento();
                var mensagemErro = settingCompany.MensagemLicenciamento;

                if (!licenciamento && !string.IsNullOrEmpty(mensagemErro))
                {
                    throw new Exception($"Licenciamento do TaxPlus - NF-e não encontrado para a empresa {settingCompany.CompanyName}" +
                        $"\n{mensagemErro}");
                }

                // The licence state shown comes from the stored setting, read again after the
                // check, and not from settingCompany.
                var updatedSetting = _settService.GetSettingByCompanyId(settingCompany.CompanyId);

                licencaAtivaCheckBox.Checked = updatedSetting.LicenciamentoAtivo;
                dataLicenciamentoEdit.EditValue = updatedSetting.UltimaConsultaLicenciamento;

                ShowSucessfullMessage("Operação realizada com sucesso.");

            }
            catch (Exception ex)
            {
                // Any failure, including one during the reload, marks the licence as inactive and
                // stamps the current time.
                licencaAtivaCheckBox.Checked = false;
                dataLicenciamentoEdit.EditValue = DateTime.Now;
                ShowMessageError(ex);
            }

        }

        private void licencaAtivaCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The label's text and colour follow the check box: green when active, red when
                // inactive.
                if (licencaAtivaCheckBox.Checked)
                {
                    licenciamentoStaticTex.Text = "Licenciamento Ativo";
                    licenciamentoStaticTex.ForeColor = Color.Green;
                }
                else
                {
                    licenciamentoStaticTex.Text = "Licenciamento Inativo";
                    licenciamentoStaticTex.ForeColor = Color.Red;
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void enviarArquivosEmFormatoZipCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                enviarComoZipStr.Visible = enviarArquivosEmFormatoZipCheckBox.Checked;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void exigirSenhaDoDanfeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                pdfComSenhaStr.Visible = exigirSenhaDoDanfeCheckBox.Checked;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void enviarComoZipStr_Click(object sender, EventArgs e)
        {
            try
            {
                InformacoesDeSenha();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void pdfComSenhaStr_Click(object sender, EventArgs e)
        {
            try
            {
                InformacoesDeSenha();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void InformacoesDeSenha()
        {
            // Explains how the DANFE/zip password is built. Both help labels open this same text.
            var message = @"A senha segue uma estrutura padronizada, na qual consideramos os quatro primeiros dígitos do CNPJ do destinatário, juntamente com os dois últimos dígitos do CEP também do destinatário. Resultando em uma senha de seis dígitos, sem considerar os caracteres de separação do CNPJ/CPF.
                                 
Nota: Os parceiros relacionados às notas fiscais de exportação e importação não estão registrados com CPF ou CNPJ. Portanto, nestes casos, o sistema utilizará a senha padrão de seis dígitos, composta apenas por zeros. Por exemplo: 000000";

            var messageForm =
                new MessageFrm(message);

            // Show is non-modal, so the settings form stays usable while the message is open.
            messageForm.Show();
        }

        private void btnReplicarConfig_Click(object sender, EventArgs e)
        {
            try
            {
                // The focused company must have an id and an existing setting before the
                // replication dialog opens.
                int companySelectedId = viewCompany.GetFocusedDataRow()[CompanySource.FieldsName.Id].To<int>();

                if (companySelectedId.IsZeroOrNull())
                {
                    throw new Exception("Nenhuma linha foi selecionada!");
                }

                if (!_settService.ExistSetting(companySelectedId))
                {
                    throw new Exception("Selecione uma entidade que já possua configuração para replicar");
                }

                using ReplicarConfiguracaoForm frm = new ReplicarConfiguracaoForm(companySelectedId);

                if (frm.ShowDialog() != DialogResult.OK)
                    return;

                // After a confirmed replication, the settings are reloaded first and then written
                // to the controls, so the controls show the replicated values.
                FormMode = BoFormMode.fm_UPDATE_MODE;
                LoadSettingObj();
                FillControls();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void uploadWebClientSefazButton_Click(object sender, EventArgs e)
        {
            try
            {
                var entidadeId = viewCompany.GetFocusedDataRow()[CompanySource.FieldsName.Id].To<int>();
                var entidade = _compService.ObterEntidade(entidadeId);

                if (String.IsNullOrWhiteSpace(entidade.CNPJ))
                    throw new Exception($"Entidade com Id [{entidadeId}] não contem CNPJ valido.");

                // Same upload as the register button, except that the first client is built from
                // the receipt fields rather than from ObterApiRestCloudInvent.
                var apirest = ObterApiRestParaCanhotoDigital();
                var apiRestCloudEssentials = new ApiRestCloudEssentials(ObterUrlEssentials(editTextUrlApiCanhotoDigital.Text), editTextApiTokenCanhotoDigital.Text, editTextApiSecretCanhotoDigital.Text);
                var mensagem = _servicoDaEmpresa.RealizarUploadDaEntidadeParaCloud(apirest, apiRestCloudEssentials, entidade).ObterMensagem(entidade.CNPJ);

                SetTextOnStatusBar(mensagem);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Maps each known host or port of the document API URL to its counterpart by plain,
        /// case-sensitive substring replacement. A URL that matches none of them comes back
        /// unchanged.
        /// </summary>
        private string ObterUrlEssentials(string urlNfseCloud) =>
            urlNfseCloud.Replace("localhost:5001", "localhost:7099")
            .Replace("nfe-stg.provider.example", "docs-stg.provider.example")
            .Replace("nfe.provider.example", "docs.provider.example");

        private void GerarCreditoPresumidoCheck_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The tag option is visible only while the presumed-credit check box is checked.
                naoDestacarTagPcVcPresumidoCheckBox.Visible = GerarCreditoPresumidoCheck.Checked;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
    }
}
