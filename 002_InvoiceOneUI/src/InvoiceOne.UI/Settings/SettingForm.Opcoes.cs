/*
 * Event handlers and helpers for the company settings form. They show, hide, enable or clear
 * option controls from checkbox and combo state, and keep groups of mutually exclusive options
 * consistent. They also open dialogs for the change log, decimal places, the NF-e summary, folders
 * and PDF files. Several actions work on the company row focused in viewCompany: creating user
 * fields, sending a test e-mail, testing the API connection and assigning default directories.
 * Most handlers wrap their work in try/catch and route any exception to ShowMessageError, so
 * validation is done by throwing an exception with the message the user should see.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Settings.Resumo;
using Nampula.UI;
using Nampula.UI.Helpers;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.LogTables;
using TaxOne.DI.Sbo;
using TaxOne.UI.Logs;
using TaxOne.DI.Impostos;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Settings
{
    public partial class SettingForm : Nampula.UI.Form
    {
        /// <summary>
        /// The field-name editor is enabled only while the chkTagCompraXNEmpFieldNameStatic box is
        /// checked; the two handlers below follow the same pattern for their own editors.
        /// </summary>
        private void chkXNEmpFieldNameStatic_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                tagCompraXNEmpFieldNameEdit.Enabled = chkTagCompraXNEmpFieldNameStatic.Checked;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
        private void chkXPedFieldNameStatic_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                tagCompraXPedFieldNameEdit.Enabled = chkTagCompraXPedFieldNameStatic.Checked;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void chkTagXContFieldNameStatic_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                tagCompraXContFieldNameEdit.Enabled = chkTagCompraXContFieldNameStatic.Checked;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Loads every SettingCompany row whose CompanyId matches the focused company's Id. An
        /// empty result is turned into an exception, so the user sees the "no changes" message
        /// through ShowMessageError instead of an empty log window.
        /// </summary>
        private void btnLog_Click(object sender, EventArgs e)
        {
            try
            {
                var id = viewCompany.GetFocusedDataRow()[CompanySource.FieldsName.Id].To<int>();
                var settings = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, id));
                if (settings.Count == 0)
                    throw new Exception("Não existem alterações.");
                // Only the first matching setting is passed; the log query itself is filtered by
                // the company id.
                ShowChangeLogForm(settings.FirstOrDefault(), id);
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }
        /// <summary>
        /// The log window is opened with Show rather than ShowDialog, so the settings form stays
        /// usable while it is open.
        /// </summary>
        private static void ShowChangeLogForm(SettingCompany setting, int id)
        {
            var param = CreateLogParams(id);
            var form = new LogForm<SettingCompany>(setting, param);
            form.Show();
        }
        /// <summary>
        /// Log entries are looked up by CompanyId equal to id, and the SMTP password column is
        /// listed in EncryptColumns so the log form handles it as an encrypted column.
        /// </summary>
        private static LogTablesParams CreateLogParams(int id) =>
            new LogTablesParams
            {
                ColumnToConsultAndValue =
                    new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, id),
                EncryptColumns = new List<string>
                {
                    SettingCompany.FieldsName.MailSmtpPassword
                }
            };

        /// <summary>
        /// Loads the Entidade for the focused company, registers it with the SboCompanyService
        /// singleton, and then looks the service up by comp.CompanyDb to create the serial-number
        /// user fields. AddCompany runs before that indexer lookup.
        /// </summary>
        private void CriarCamposVeiculosNovosButtonClick(object sender, EventArgs e)
        {
            try
            {
                var comp = DBTaxOne.GetByKey<Entidade>(viewCompany.GetFocusedDataRow()[CompanySource.FieldsName.Id].To<int>(), "Entidade");
                SboCompanyService.Instance.AddCompany(comp);

                new UserFieldsCreateProxy(SboCompanyService.Instance[comp.CompanyDb])
                    .AddFieldsSerialNumbers();

                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }
        private void pathToViewXmlButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog opens at the path already typed, and the text is replaced only when
                // the user confirms with OK. Cancelling keeps the previous value.
                var folder = new FolderBrowserDialog
                {
                    SelectedPath = pathToViewXmlEdit.Text
                };

                if (folder.ShowDialog(this) == DialogResult.OK)
                {
                    pathToViewXmlEdit.Text = folder.SelectedPath;
                }
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void pathToViewXmlEdit_EditValueChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The e-mail field and company selection are validated before FillClass copies the control
        /// values into the settings. A missing value therefore stops the test before anything is
        /// changed or a file dialog appears.
        /// </summary>
        private void mailTestMailButton_Click(object sender, EventArgs e)
        {
            try
            {
                CheckEmailField();
                CheckIfHasCompanySelected();
                FillClass();
                var settingCompany = GetSettingCompany();
                var sendMailService = new ProcessService();
                var path = GetReturnFileName();
                // An empty path means the PDF dialog was cancelled, so the test ends without
                // sending and without any message.
                if (string.IsNullOrEmpty(path))
                    return;

                // The send runs inside the waiting helper with a status text. The success message
                // is inside the lambda, so it appears only after SendMailTest returns without
                // throwing.
                WaitingStatusHelper.WaintigFor(() =>
                {
                    sendMailService.SendMailTest(settingCompany, mailTestAddressEdit.Text, path);
                    ShowSucessfullMessage("Operação realizada com sucesso.");
                }, "Aguarde um instante, estamos enviando seu e-mail de teste ... ");
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }
        private void CheckEmailField()
        {
            // The edit value is converted with To<string>; a null or empty result throws with a
            // message naming the test e-mail field.
            if (string.IsNullOrEmpty(mailTestAddressEdit.EditValue.To<string>()))
                throw new Exception("Inserir e-mail no campo [E-mail de Teste]");
        }

        private string GetReturnFileName()
        {
            var selectFileDialog = new OpenFileDialog
            {
                Filter = "Arquivos |*.pdf",
                Title = "Selecione um arquivo PDF para iniciarmos o teste de envio de email"
            };
            // Only .pdf files are offered. Cancelling returns string.Empty, which the caller
            // treats as a signal to stop.
            return selectFileDialog.ShowDialog(this) != DialogResult.OK ? string.Empty : selectFileDialog.FileName;
        }

        private void CheckIfHasCompanySelected()
        {
            // With no row focused, FocusedRowHandle is not a valid handle and the check throws.
            if (!viewCompany.IsValidRowHandle(viewCompany.FocusedRowHandle))
                throw new Exception("Não há empresa selecionada.");
        }

        private void mailEnabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // One chained assignment gives every mail-related control the visibility of
                // mailEnabledCheckBox, so turning mail off hides the whole SMTP block.
                mailSmtpAddressStatic.Visible = mailSmtpAddressEdit.Visible = mailSmtpMailStatic.Visible = mailSmtpMailEdit.Visible =
                       mailSmtpUserStatic.Visible = mailSmtpUserEdit.Visible = mailSmtpPasswordStatic.Visible = mailSmtpPasswordEdit.Visible =
                       mailCcoStatic.Visible = mailCcoEdit.Visible = mailTestAddressStatic.Visible = mailTestAddressEdit.Visible =
                       mailTestMailButton.Visible = mailSmtpPortEdit.Visible = mailSmtpSslEnabledCheckBox.Visible = resumoMovimentoNfeCheckBox.Visible
                       = emailCopiaEmitenteStr.Visible = emailCopiaEmitenteEdit.Visible = enviarArquivosEmFormatoZipCheckBox.Visible = exigirSenhaDoDanfeCheckBox.Visible = naoEnviarXmlAutorizadoCheckBox.Visible = autenticacaoStr.Visible = autenticacaoCombo.Visible =
                       emailCustomizadoBtn.Visible = mailEnabledCheckBox.Checked;


                // These controls need both their own option and mail enabled. For example, with
                // mail on and the movement summary off they stay hidden. The same expression
                // appears in resumoMovimentoNfeCheckBox_CheckedChanged, so both handlers agree.
                resumoNfeBtn.Visible = ultimoResumoStr.Visible = ultimoResumoEdit.Visible = resumoMovimentoNfeCheckBox.Checked && mailEnabledCheckBox.Checked;

                // The zip and password labels follow the same rule. With mail off they are hidden
                // even if their own boxes are checked.
                enviarComoZipStr.Visible = mailEnabledCheckBox.Checked && enviarArquivosEmFormatoZipCheckBox.Checked;
                pdfComSenhaStr.Visible = mailEnabledCheckBox.Checked && exigirSenhaDoDanfeCheckBox.Checked;
                
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void casasDecimaisFixas_Click(object sender, EventArgs e)
        {
            try
            {
                var settingCompany = GetSettingCompany();

                // When fixed decimals are not in use, DeveCalcularValorDoItem is forced to false
                // before it seeds the dialog, so the dialog opens with item-value calculation off.
                if (!usarCasasDecimaisFixasCheckBox.Checked)
                {
                    settingCompany.DeveCalcularValorDoItem = false;
                }
                
                var form = new CasasDecimaisForm(settingCompany.CompanyDb, settingCompany.CasasDecimaisParaQuantidade, 
                    settingCompany.CasasDecimaisParaPreco, settingCompany.CasasDecimaisParaTotal, settingCompany.DeveCalcularValorDoItem);

                // Cancelling leaves both the checkboxes and the setting untouched.
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;

                // Confirming the dialog switches the decimal source. SBO decimals are turned off
                // before fixed decimals are turned on, in both the controls and the setting. The
                // three counts and the calculation flag are then copied back from the dialog.
                useDecimalFromSboCheckBox.Checked = settingCompany.UseDecimalFromSbo = false;
                usarCasasDecimaisFixasCheckBox.Checked = settingCompany.UsarCasasDecimaisFixas = true;
                settingCompany.CasasDecimaisParaQuantidade = form.CasasDecimaisParaQuantidade;
                settingCompany.CasasDecimaisParaPreco = form.CasasDecimaisParaPreco;
                settingCompany.CasasDecimaisParaTotal = form.CasasDecimaisParaTotal;
                settingCompany.DeveCalcularValorDoItem = form.DeveCalcularValorDoItem;
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void usarCasasDecimaisFixasCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Fixed decimals, SBO decimals and the SAP unit price option exclude one another,
                // and checking any of them clears the others. These handlers act only on a checked
                // box, so clearing another box causes no further changes.
                if (usarCasasDecimaisFixasCheckBox.Checked)
                {
                    ConsiderarPrecoUnitarioSAPCheckBox.Checked = false;
                }

                if (usarCasasDecimaisFixasCheckBox.Checked && useDecimalFromSboCheckBox.Checked)
                    useDecimalFromSboCheckBox.Checked = false;
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void useDecimalFromSboCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Example: with fixed decimals checked, checking SBO decimals clears the fixed
                // option. The fixed-decimals handler then sees an unchecked box and does nothing.
                if (useDecimalFromSboCheckBox.Checked)
                {
                    ConsiderarPrecoUnitarioSAPCheckBox.Checked = false;
                }

                if (useDecimalFromSboCheckBox.Checked && usarCasasDecimaisFixasCheckBox.Checked)
                    usarCasasDecimaisFixasCheckBox.Checked = false;
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void ConsiderarPrecoUnitarioSAPCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (ConsiderarPrecoUnitarioSAPCheckBox.Checked)
                {
                    // Both decimal options are cleared in one chained assignment when the SAP unit
                    // price is chosen.
                    usarCasasDecimaisFixasCheckBox.Checked = useDecimalFromSboCheckBox.Checked = false;
                }
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void PreencherProvedoresDaEntidade()
        {
            try
            {
                // With no provider selected the method returns and leaves the API controls as they
                // are.
                if (apiSefazComboBox.Selected == null)
                    return;
                var provedor = (ProvedorSefazEnum)apiSefazComboBox?.Selected?.Value;
                var companyId = viewCompany.GetFocusedDataRow()[CompanySource.FieldsName.Id].To<int>();
                // The setting comes from the grid's selected records for the focused company. When
                // the company is not selected, a new SettingCompany is used so that ApiEnabled can
                // still be computed.
                var setting = _companyGridCheckBox.RecordSels.FirstOrDefault(c => c.CompanyId == companyId) ?? new SettingCompany();

                // Every provider except AvalaraBrasil counts as API-enabled, and this flag drives
                // the token, secret, retry, wait and URL controls below.
                setting.ApiEnabled = provedor != ProvedorSefazEnum.AvalaraBrasil;

                apiTokenStatic.Visible = apiTokenEdit.Visible = apiSecretStatic.Visible =
                    apiSecretEdit.Visible = apiTestButton.Visible =
                    tentativasDeConsultaStatic.Visible = tentativasDeConsultasCombo.Visible =
                    tempoDeEsperaStatic.Visible = combotempoDeEspera.Visible =
                    staticUrlApiCloud.Visible = editTextUrlApiCloud.Visible =
                    RemoverQuebraLinhaRetornoDocCheckBox.Enabled =
                    checkBoxUsarCanhotoDigital.Visible = staticUrlApiCloud.Visible = 
                    editTextUrlApiCloud.Visible = 
                    urlApiConfiguradaStatic.Visible =
                      urlApiConfiguradaEdit.Visible = 
                    urlApiConfiguradaTesteStatic.Visible =
                    urlApiConfiguradaTesteEdit.Visible = setting.ApiEnabled;

                // These two helpers run after the chained assignment, so any visibility they set
                // overrides it.
                AlteraVisibilidadeCamposApi();
                AlterarVisibilidadeDeCampoQuandoApiCloudAlterada();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private IApiRestDeNotas ObterApiRestConfigurada()
        {
            var setting = GetSettingCompany();

            // Oobj and Oobj2 share the same client, built from the typed token and secret, the
            // test-URL checkbox and a literal true. InvoisedCloud uses the cloud client, and any
            // other value throws.
            switch ((ProvedorSefazEnum)apiSefazComboBox?.Selected?.Value)
            {
                case ProvedorSefazEnum.Oobj:
                case ProvedorSefazEnum.Oobj2:
                    return new ApiRestDoOobj(setting,apiTokenEdit.Text, apiSecretEdit.Text,
                        apiTestUrlCheckBox.Checked, true);
                case ProvedorSefazEnum.InvoisedCloud:
                    return ObterApiRestCloudInvent();
                default:
                    throw new Exception("Provedor de Comunicação não encontrada!");
            }
        }

        private ApiRestCloudInvent ObterApiRestCloudInvent()
        {
            // The cloud client takes its URL, token and secret from the edit controls, not from
            // the saved setting.
            return new ApiRestCloudInvent(editTextUrlApiCloud.Text, apiTokenEdit.Text, apiSecretEdit.Text);
        }

        private void apiTestButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The client is built from the values currently on screen, so changes can be
                // tested before they are saved.
                var apiCloudBrirenor = ObterApiRestConfigurada();
                var testOk = apiCloudBrirenor.TestConnection();
                // A false result is turned into an exception, so connection failures and errors
                // both reach the user through ShowMessageError.
                if (!testOk)
                    throw new Exception("Não foi possível realizar a conexão com o servidor.");
                ShowSucessfullMessage("O teste de conexão com a API foi executado com sucesso.");
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void criarDiretorioPadroes_Click(object sender, EventArgs e)
        {
            try
            {
                // FillClass runs first so that current edits are in the setting before
                // AtribuirDiretoriosPadroes assigns directories. FillControlsEdit then reloads the
                // controls so the assigned paths appear.
                FillClass();
                var setting = GetSettingCompany();
                setting.AtribuirDiretoriosPadroes();
                ShowSucessfullMessage("O teste de conexão com a API foi executado com sucesso.");
                FillControlsEdit();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void tipoLayoutCombo_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                // The Motor Software layout forces product traceability off and disables it. Other
                // layouts re-enable the box but leave its checked state as it was.
                var layoutMotorSoftware = (LayoutVersionEnum)tipoLayoutCombo.Selected.Value ==
                    LayoutVersionEnum.MotorSoftware;

                if (layoutMotorSoftware)
                    rastreabilidadeProdutocheckBox.Checked = false;

                rastreabilidadeProdutocheckBox.Enabled = !layoutMotorSoftware;
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void highlightTaxForAllCustomersCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // This box and naoGerarTagvTotTribCheckBox exclude each other. Checking one clears
                // and disables the other, and unchecking re-enables it.
                if (highlightTaxForAllCustomersCheckBox.Checked)
                {
                    // Clearing this box fires its own handler, which takes the else branch and
                    // keeps highlightTaxForAllCustomersCheckBox enabled. Only then is the box
                    // disabled.
                    naoGerarTagvTotTribCheckBox.Checked = false;
                    naoGerarTagvTotTribCheckBox.Enabled = false;
                }
                else
                {
                    naoGerarTagvTotTribCheckBox.Enabled = true;
                }
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void naoGerarTagvTotTribCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (naoGerarTagvTotTribCheckBox.Checked)
                {
                    highlightTaxForAllCustomersCheckBox.Checked = false;
                    highlightTaxForAllCustomersCheckBox.Enabled = false;
                }
                else
                {
                    highlightTaxForAllCustomersCheckBox.Enabled = true;
                }
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void rastreabilidadeProdutocheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
               // Traceability shows the series and NCM options and enables the future-note batch
               // option. Unchecking hides and disables them without clearing their values.
               ConsiderarLoteNotaFuturacheckBox.Enabled = rastreabilidadeProdutoSerieCheckBox.Visible = 
                    ConsiderarNcmRastroCheckBox.Visible = rastreabilidadeProdutocheckBox.Checked;
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }

        }

        private void setCommentBatchCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {

                // The four batch detail options are visible only while batch comments are on.
                naoAtribuirQuantidadeCheckBox.Visible = atribuirDataDeFabricacaoDoLoteCheckBox.Visible =
                naoAtribuirValidadeCheckBox.Visible = naoAtribuirNumeroDoLotecheckBox.Visible =
                     setCommentBatchCheckBox.Checked;

            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }

        }

        private void resumoMovimentoNfeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ultimoResumoStr.Visible = ultimoResumoEdit.Visible = resumoNfeBtn.Visible = mailEnabledCheckBox.Checked && resumoMovimentoNfeCheckBox.Checked;

            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }

        }

        private void checkGerarDesoneracao_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The option to keep the exemption out of the XML discount is shown only while
                // exemption generation is on.
                NaoIncluirDesonDescontoNoXmlCheckBox.Visible = checkGerarDesoneracao.Checked;
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void resumoNfeBtn_Click(object sender, EventArgs e)
        {
            try
            {
                var setting = GetSettingCompany();
                // The dialog is disposed by the using block. The success message appears only when
                // it closes with OK, and any other result returns silently.
                using (var form = new ConfiguracaoDoResumoNfe(setting))
                {
                    if (form.ShowDialog(this) != DialogResult.OK)
                        return;
                }

                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception exception)
            {
                ShowMessageError(exception);
            }
        }

        private void chkDesconsiderarEmailCadastros_CheckedChanged(object sender, EventArgs e)
        {
            // Ignoring registration e-mails clears and disables the contact, sales and carrier
            // options. Turning it off re-enables them but leaves them unchecked.
            if (chkDesconsiderarEmailCadastros.Checked)
            {
                IsSendMailToContactCheckBox.Checked = false;

                IsSendMailToSalesCheckBox.Enabled = IsSendMailToContactCheckBox.Enabled =
                    IsSendMailToSalesCheckBox.Checked = IsSendMailToCarrierCheckBox.Enabled =
                                IsSendMailToCarrierCheckBox.Checked = false;
            }
            else
            {
                IsSendMailToSalesCheckBox.Enabled =
                IsSendMailToCarrierCheckBox.Enabled = IsSendMailToContactCheckBox.Enabled = true;
            }
        }
    }
}
