/*
 * Part of the settings form that wires up its controls and handles its buttons. FormatControls
 * fills the combos with defaults and fixed choices, builds the company and sequence-code check
 * grids, and attaches handlers that show or hide groups of fields as checkboxes and combos change.
 * Focusing a company row, or checking one through OnAfterSel, reloads the per-company editors, the
 * sequence grid and the SEFAZ provider combo. OK either just closes in find mode, or fills,
 * validates and adds or updates the setting, then reloads and returns to find mode. SetFormMode
 * keeps the OK caption in step with the mode.
 */
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using InvoiceOne.DI;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using TaxOne.Comum.Email.Modelo;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Settings
{
	public partial class SettingForm : Nampula.UI.Form
	{
		/// <summary>
		/// Caption and mode change only when the mode actually differs, so repeated calls with the
		/// same mode do nothing.
		/// </summary>
		private void SetFormMode(BoFormMode pMode)
		{
			if (pMode != base.FormMode)
			{
				SetTextButton(cmdOk, pMode);
				base.FormMode = pMode;
			}
		}

		/// <summary>
		/// Each FillValues call loads a combo from its DBInvOne lookup type and passes the enum
		/// member given second, such as Ratification for the environment combo.
		/// </summary>
		private void FormatControls()
		{
			DBInvOne dBInvOne = new DBInvOne();
			cboEnviroment.FillValues<ProcessEnviroment, ProcessEnviromentEnum>(dBInvOne, ProcessEnviromentEnum.Ratification);
			cboTaxRegime.FillValues<TaxRegime, TaxRegimeEnum>(dBInvOne, TaxRegimeEnum.Normal);
			regTribCombo.FillValues<TaxRegimeIss, TaxRegimeIssEnum>(dBInvOne, TaxRegimeIssEnum.None);
			tipoEmissaoCombo.FillValues<EmissionType, EmissionTypeEnum>(dBInvOne, EmissionTypeEnum.Normal);
			tipoEmissaoNfceCombo.FillValues<EmissionTypeNfce, EmissionTypeNfceEnum>(dBInvOne, EmissionTypeNfceEnum.Normal);
			tipoLayoutCombo.FillValues<LayoutVersion, LayoutVersionEnum>(dBInvOne, LayoutVersionEnum.v400);
			tipoLayoutNfceCombo.FillValues<LayoutVersion, LayoutVersionEnum>(dBInvOne, LayoutVersionEnum.v400);
			servicosCombo.FillValues<FilaDeAutorizacaoNfe, FilaDeAutorizacaoNfeEnum>(dBInvOne, FilaDeAutorizacaoNfeEnum.NAO_USAR_FILA);
			qrCodeNfceEdit.FillValues<VersaoQrCodeNfce, QrCodeNfceEnum>(dBInvOne, QrCodeNfceEnum.QrCode2);
			autenticacaoCombo.FillValues<ProvedorDeEmail, ProvedorDeEmailEnum>(dBInvOne, ProvedorDeEmailEnum.Smtp);
			cboDanfeSimplificada.FillValues<VersaoDanfeSimplificada, VersaoDanfeSimplificadaEnum>(dBInvOne, VersaoDanfeSimplificadaEnum.Normal);
			FillValuesQuery();
			FillTempoDeEspera();
			// The company grid links SettingCompany.CompanyId to CompanySource.Id and shows the
			// Id, Name and CompanyDb columns.
			_companyGridCheckBox = new GridViewCheckBox<SettingCompany, CompanySource>(viewCompany, SettingCompany.FieldsName.CompanyId, CompanySource.FieldsName.Id, new List<string>
			{
				CompanySource.FieldsName.Id,
				CompanySource.FieldsName.Name,
				CompanySource.FieldsName.CompanyDb
			});
			viewCompany.ShowingEditor += viewCompany_ShowingEditor;
			// Companies come from _compService; CmdUpdateCompanyClick repeats this same reload
			// later.
			_companyGridCheckBox.SetDataSource(_compService.GetAll());
			_companyGridCheckBox.OnAfterSel += companyGridCheckBox_OnAfterSel;
			FormatGridSeq();
			FormatTranporterCardCode();
			FormatEmissaoContingencia();
			FormatAutorizacaoEmail();
			// These anonymous handlers ignore sender and arguments and just reapply the visibility
			// rule for their checkbox.
			permitirInformarCodigoAnttCheckBox.CheckedChanged += delegate
			{
				AlteraVisibilidadeCodigoAntt();
			};
			permitirInformarTelefoneEmailEnderecoCheckBox.CheckedChanged += delegate
			{
				AlteraVisibilidadeTelefoneEndereco();
			};
			chkNotCreateCobrtag.CheckedChanged += delegate
			{
				DesativarCheckGerarTagCobrancaDevol();
			};
			FormatLocalRetiradaComboBox();
			localPadraoRetiradaMercadoriaCheckBox.CheckedChanged += delegate
			{
				AlteraVisibilidadeLocalRetirada();
			};
			vendasVeiculosNovosCheckbox.CheckedChanged += delegate
			{
				AlteraVisibilidadeVeiculosNovos();
			};
		}

		private void FillValuesProvedores()
		{
			try
			{
				// Providers are ordered by ID before their positions are used as combo keys below.
				List<ProvedorSefaz> list = (from c in DBInvOne.GetAll<ProvedorSefaz>()
					orderby c.ID
					select c).ToList();
				SettingCompany settingCompany = GetSettingCompany();
				// With no setting for the focused company, the method returns before filling or
				// selecting, so the combo keeps whatever it showed before.
				if (settingCompany == null)
				{
					return;
				}
				// The combo is filled only on the first call; later calls only change the
				// selection.
				if (apiSefazComboBox.ValidValues.Count == 0)
				{
					// Keys are the list positions 0, 1, 2…, not the provider IDs, while the Select
					// calls below pass IDs and enum values as keys.
					for (int i = 0; i < list.Count; i++)
					{
						apiSefazComboBox.ValidValues.Add(i, list[i].Description);
					}
				}
				// Three cases: API enabled with no stored provider selects the enum's default
				// (zero) member, API disabled selects SemProvedor, and otherwise the stored
				// provider ID is selected.
				if (string.IsNullOrEmpty(settingCompany.ProvedorSefazId.To<string>()) && settingCompany.ApiEnabled)
				{
					apiSefazComboBox.Select(default(ProvedorSefazEnum).To<int>());
				}
				else if (!settingCompany.ApiEnabled)
				{
					apiSefazComboBox.Select(ProvedorSefazEnum.SemProvedor.To<int>());
				}
				else
				{
					apiSefazComboBox.Select(settingCompany.ProvedorSefazId.To<int>());
				}
			}
			catch
			{
				// Any failure in the lookup, conversion or selection falls back to SemProvedor
				// instead of showing an error.
				apiSefazComboBox.Select(ProvedorSefazEnum.SemProvedor.To<int>());
			}
		}

		private void FillValuesQuery()
		{
			// Keys are the attempt counts, e.g. key 10 is shown as "Dez".
			tentativasDeConsultasCombo.ValidValues.Add(1, "Um");
			tentativasDeConsultasCombo.ValidValues.Add(3, "Três");
			tentativasDeConsultasCombo.ValidValues.Add(5, "Cinco");
			tentativasDeConsultasCombo.ValidValues.Add(7, "Sete");
			tentativasDeConsultasCombo.ValidValues.Add(10, "Dez");
			tentativasDeConsultasCombo.ValidValues.Add(15, "Quinze");
			tentativasDeConsultasCombo.ValidValues.Add(20, "Vinte");
			tentativasDeConsultasCombo.ValidValues.Add(25, "Vinte e Cinco");
			tentativasDeConsultasCombo.ValidValues.Add(30, "Trinta");
			tentativasDeConsultasCombo.ValidValues.Add(35, "Trinta e Cinco");
			tentativasDeConsultasCombo.ValidValues.Add(40, "Quarenta");
			tentativasDeConsultasCombo.ValidValues.Add(45, "Quarenta e Cinco");
			tentativasDeConsultasCombo.ValidValues.Add(50, "Cinquenta");
		}

		private void FillTempoDeEspera()
		{
			// Only waits of 3 to 6 are offered, keyed by the number itself.
			combotempoDeEspera.ValidValues.Add(3, "Três");
			combotempoDeEspera.ValidValues.Add(4, "Quatro");
			combotempoDeEspera.ValidValues.Add(5, "Cinco");
			combotempoDeEspera.ValidValues.Add(6, "Seis");
		}

		private void FormatGridSeq()
		{
			// The sequence grid links SettingCompanySeqCode.SeqCode to NotaFiscalSequence.SeqCode
			// and shows the code and name.
			_seqCodeGridCheckBox = new GridViewCheckBox<SettingCompanySeqCode, NotaFiscalSequence>(ViewSeqCode, SettingCompanySeqCode.FieldsName.SeqCode, NotaFiscalSequence.FieldsName.SeqCode, new List<string>
			{
				NotaFiscalSequence.FieldsName.SeqCode,
				NotaFiscalSequence.FieldsName.SeqName
			});
			// The SeqEstorno column is unbound and appended after the visible columns; its value
			// lives in the SettingCompanySeqCode objects, not in the grid's DataRow.
			GridColumn gridColumn = new GridColumn
			{
				Caption = SettingCompanySeqCode.FieldsDescription.SeqEstorno,
				FieldName = SettingCompanySeqCode.FieldsName.SeqEstorno,
				UnboundType = UnboundColumnType.Boolean,
				VisibleIndex = ViewSeqCode.VisibleColumns.Count
			};
			ViewSeqCode.Columns.Add(gridColumn);
			// Maps a sequence row to the focused company's setting in _companySeqCodes. It returns
			// null when the company has no entry or its list lacks that code, e.g. a company
			// holding codes 10 and 12 gives null for row 11.
			Func<DataRow, SettingCompanySeqCode> getSetting = delegate(DataRow row)
			{
				int seqCode = (int)row[NotaFiscalSequence.FieldsName.SeqCode];
				int companyId = viewCompany.GetFocusedDataRow()[CompanySource.FieldsName.Id].To<int>();
				if (!_companySeqCodes.ContainsKey(companyId))
				{
					return null;
				}
				return _companySeqCodes[companyId].FirstOrDefault((SettingCompanySeqCode c) => c.SeqCode == seqCode);
			};
			ViewSeqCode.CellValueChanging += delegate(object sender, CellValueChangedEventArgs e)
			{
				// The double negative means "only when the column is SeqEstorno".
				if (!(e.Column.FieldName != SettingCompanySeqCode.FieldsName.SeqEstorno))
				{
					SettingCompanySeqCode settingCompanySeqCode = getSetting(ViewSeqCode.GetFocusedDataRow());
					if (settingCompanySeqCode != null)
					{
						// The new checkbox value is written straight into the setting and marked
						// modified while the cell is still changing, not when the edit commits.
						settingCompanySeqCode.SeqEstorno = (bool)e.Value;
						settingCompanySeqCode.SetModifyState();
					}
				}
			};
			ViewSeqCode.CustomUnboundColumnData += delegate(object sender, CustomColumnDataEventArgs e)
			{
				if (!(e.Column.FieldName != SettingCompanySeqCode.FieldsName.SeqEstorno))
				{
					SettingCompanySeqCode settingCompanySeqCode = getSetting(((DataRowView)e.Row).Row);
					// Rows with no matching setting show as unchecked.
					e.Value = settingCompanySeqCode?.SeqEstorno ?? false;
				}
			};
			ViewSeqCode.ShowingEditor += delegate(object sender, CancelEventArgs e)
			{
				// The editor is refused on rows with no setting, so the box cannot be ticked where
				// nothing would hold the value.
				if (ViewSeqCode.FocusedColumn.FieldName == SettingCompanySeqCode.FieldsName.SeqEstorno && getSetting(ViewSeqCode.GetFocusedDataRow()) == null)
				{
					e.Cancel = true;
				}
			};
		}

		private void AlteraVisibilidadeVeiculosNovos()
		{
			criarCamposVeiculosNovosButton.Visible = vendasVeiculosNovosCheckbox.Checked;
		}

		private void AlteraVisibilidadeLocalRetirada()
		{
			// The location combo shows only when the default-location option is on and the SAP
			// option is off; the SAP checkbox itself appears only when EqualOrMoreThenSap10PL04
			// holds.
			localPadraoRetiradaMercadoriaComboBox.Visible = localPadraoRetiradaMercadoriaCheckBox.Checked && !setRetiradaSapCheckBox.Checked;
			setRetiradaSapCheckBox.Visible = localPadraoRetiradaMercadoriaCheckBox.Checked && Nampula.DI.B1.Version.SboVersion.EqualOrMoreThenSap10PL04();
		}

		private void setRetiradaSapCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				// This reads only the SAP checkbox, so the combo can become visible even while the
				// outer default-location checkbox is off.
				localPadraoRetiradaMercadoriaComboBox.Visible = !setRetiradaSapCheckBox.Checked;
			}
			catch (Exception ex)
			{
				ShowMessageError(ex);
			}
		}

		private void FormatLocalRetiradaComboBox()
		{
			List<Entidade> list = DBTaxOne.GetAll<Entidade>();
			// With no entities the combo is left unfilled.
			if (!list.IsEmpty())
			{
				// "Nenhum(a)" with key -1 comes first, then each entity under its ID; a repeated
				// ID would make Dictionary.Add throw.
				Dictionary<object, string> dictionary = new Dictionary<object, string> { { -1, "Nenhum(a)" } };
				foreach (Entidade item in list)
				{
					dictionary.Add(item.ID, item.RazaoSocial);
				}
				// The first entity in the list becomes the preselected value.
				int idDaPrimeiraEntidade = (list.FirstOrDefault() ?? new Entidade
				{
					ID = -1
				}).ID;
				localPadraoRetiradaMercadoriaComboBox.FillValues(dictionary, idDaPrimeiraEntidade);
			}
		}

		private void viewCompany_ShowingEditor(object sender, CancelEventArgs e)
		{
			try
			{
				// This acts only when editing a Sel cell that is currently checked, and then calls
				// CheckIfExistsRecord on that company's setting.
				if (viewCompany.FocusedColumn.FieldName == "Sel" && viewCompany.FocusedValue.To<bool>())
				{
					int companyId = viewCompany.GetFocusedDataRow()[CompanySource.FieldsName.Id].To<int>();
					_companyGridCheckBox.RecordSels.FirstOrDefault((SettingCompany c) => c.CompanyId == companyId)?.CheckIfExistsRecord();
				}
			}
			catch (Exception ex)
			{
				// A failure cancels the edit and reports on the status bar instead of opening an
				// error dialog.
				e.Cancel = true;
				SetTextOnStatusBar(ex.Message);
			}
		}

		private void DesativarCheckGerarTagCobrancaDevol()
		{
			try
			{
				GerarTagCobrEmDevolCheckbox.Enabled = !chkNotCreateCobrtag.Checked;
			}
			catch (Exception ex)
			{
				ShowMessageError(ex);
			}
		}

		private void AlteraVisibilidadeTelefoneEndereco()
		{
			try
			{
				bool visible = permitirInformarTelefoneEmailEnderecoCheckBox.Checked;
				telefoneEmailEnderecoValidateButton.Visible = visible;
				emailNomeCampoEdit.Visible = visible;
				emailNomeCampoStatic.Visible = visible;
				telefoneNomeCampoEdit.Visible = visible;
				telefoneNomeCampoStatic.Visible = visible;
				dddNomeCampoEdit.Visible = visible;
				dddNomeCampoStatic.Visible = visible;
			}
			catch (Exception ex)
			{
				ShowMessageError(ex);
			}
		}

		private void AlteraVisibilidadeCodigoAntt()
		{
			try
			{
				// The chained assignment gives the field name and the validate button the same
				// visibility.
				codigoAnttFieldName.Visible = (codigoAnttValidateButton.Visible = permitirInformarCodigoAnttCheckBox.Checked);
			}
			catch (Exception ex)
			{
				ShowMessageError(ex);
			}
		}

		private void FormatEmissaoContingencia()
		{
			tipoEmissaoCombo.SelectedValueChanged += delegate
			{
				AlteraVisibilidadeCamposContingencia();
			};
			tipoEmissaoNfceCombo.SelectedValueChanged += delegate
			{
				AlteraVisibilidadeCamposContingencia();
			};
			apiSefazComboBox.SelectedValueChanged += delegate
			{
				AlteraVisibilidadeCamposApi();
			};
		}

		private void AlteraVisibilidadeCamposContingencia()
		{
			try
			{
				// Both casts read the current selections; if either combo has no selection, the
				// exception is caught and shown.
				EmissionTypeEnum emissionTypeEnum = (EmissionTypeEnum)tipoEmissaoCombo.Selected.Value;
				EmissionTypeNfceEnum emissionTypeNfceEnum = (EmissionTypeNfceEnum)tipoEmissaoNfceCombo.Selected.Value;
				// Contingency date and justification show when either NF-e or NFC-e emission is
				// anything but Normal.
				bool emContingencia = emissionTypeEnum != EmissionTypeEnum.Normal || emissionTypeNfceEnum != EmissionTypeNfceEnum.Normal;
				dataHoraContingenciaEdit.Visible = emContingencia;
				dataHoraContingenciaStatic.Visible = emContingencia;
				justificativaContingenciaEdit.Visible = emContingencia;
				justificativaContingenciaStatic.Visible = emContingencia;
			}
			catch (Exception ex)
			{
				ShowMessageError(ex);
			}
		}

		private void FormatAutorizacaoEmail()
		{
			autenticacaoCombo.SelectedValueChanged += delegate
			{
				AlteraVisibilidadeCamposAutorizacaoEmail();
			};
		}

		private void AlteraVisibilidadeCamposAutorizacaoEmail()
		{
			try
			{
				ProvedorDeEmailEnum provedorDeEmailEnum = (ProvedorDeEmailEnum)autenticacaoCombo.Selected.Value;
				// OAuth fields need a non-Smtp provider and e-mail enabled; only the provider
				// combo is hooked to this method, so toggling mailEnabledCheckBox does not rerun
				// it from here.
				bool oauthVisible = provedorDeEmailEnum != ProvedorDeEmailEnum.Smtp && mailEnabledCheckBox.Checked;
				clientSecretEdit.Visible = oauthVisible;
				refreshTokenEdit.Visible = oauthVisible;
				refreshTokenStr.Visible = oauthVisible;
				clientSecretStr.Visible = oauthVisible;
				clientIdEdit.Visible = oauthVisible;
				clientIdStr.Visible = oauthVisible;
				// The tenant fields are shown only for the Outlook API provider.
				bool tenantVisible = provedorDeEmailEnum == ProvedorDeEmailEnum.MicrosoftOutlookApi && mailEnabledCheckBox.Checked;
				tenantIdEdit.Visible = tenantVisible;
				tenantIdStr.Visible = tenantVisible;
			}
			catch (Exception ex)
			{
				ShowMessageError(ex);
			}
		}

		private void FormatTranporterCardCode()
		{
			// The query starts on Program's company database and is moved to the focused company's
			// database in TransporterChooseAfterTryGetRecord.
			TableQuery query = new TableQuery(new BusinessPartner(Program.GetCompanyDb()), false);
			ChooseFromListHelper chooseFromListHelper = new ChooseFromListHelper(transporterCardCodeEdit, transporterCardNameEdit, query, BusinessPartner.FieldsName.CardCode, BusinessPartner.FieldsName.CardName, "Transportadoras");
			chooseFromListHelper.AfterTryGetRecord += TransporterChooseAfterTryGetRecord;
			chooseFromListHelper.VisbleColumns.Add(BusinessPartner.FieldsName.CardCode);
			chooseFromListHelper.VisbleColumns.Add(BusinessPartner.FieldsName.CardName);
			chooseFromListHelper.VisbleColumns.Add(BusinessPartner.FieldsName.CardFName);
		}

		private void TransporterChooseAfterTryGetRecord(object sender, ChooseFromListEventArgs e)
		{
			try
			{
				if (!viewCompany.IsValidRowHandle(viewCompany.FocusedRowHandle))
				{
					// Without a focused company row the lookup cannot be moved to a company
					// database, so the message is shown instead.
					throw new Exception("Não há empresa selecionada.");
				}
				string dbName = viewCompany.GetFocusedDataRow()[CompanySource.FieldsName.CompanyDb].To<string>();
				if (sender is ChooseFromListHelper chooseFromListHelper)
				{
					chooseFromListHelper.Query.DbName = dbName;
				}
			}
			catch (Exception ex)
			{
				ShowMessageError(ex);
			}
		}

		private void SetUpdateModeIfNoAdd()
		{
			// Edits only switch to update mode while the form is visible and not adding, so
			// filling controls before showing or in add mode leaves the mode alone.
			if (base.Visible && base.FormMode != BoFormMode.fm_ADD_MODE)
			{
				SetFormMode(BoFormMode.fm_UPDATE_MODE);
			}
		}

		private void companyGridCheckBox_OnAfterSel(object sender, EventArgs e)
		{
			// This replays the focused-row handler with the current row as the new focus, so
			// checking a company reloads its editors as if it were focused again.
			ViewCompanyFocusedRowChanged(viewCompany, new FocusedRowChangedEventArgs(-333, viewCompany.FocusedRowHandle));
		}

		private void CmdCancelClick(object sender, EventArgs e)
		{
			try
			{
				base.DialogResult = DialogResult.Cancel;
				Close();
			}
			catch (Exception ex)
			{
				ShowMessageError(ex);
			}
		}

		private void CmdOkClick(object sender, EventArgs e)
		{
			try
			{
				// In find mode OK saves nothing; it only closes with OK.
				if (base.FormMode == BoFormMode.fm_FIND_MODE)
				{
					base.DialogResult = DialogResult.OK;
					Close();
					return;
				}
				// The web client URL, token and secret are checked before anything is copied into
				// _setting.
				if (checkBoxUsarCanhotoDigital.Checked)
				{
					ValidarDadosDoWebClient();
				}
				// The order matters: FillClass copies the controls into _setting, Validate checks
				// it, and then Add or Update runs by mode. Any exception stops the chain, shows
				// the message and leaves the mode unchanged.
				FillClass();
				_settService.Validate(_setting);
				if (base.FormMode == BoFormMode.fm_ADD_MODE)
				{
					_setting.Add();
				}
				else
				{
					_setting.Update();
				}
				// The setting is reloaded and the controls refilled, so the form shows what was
				// stored before returning to find mode.
				LoadSettingObj();
				FillControls();
				ShowSucessfullMessage("Operação realizada com sucesso.");
				SetFormMode(BoFormMode.fm_FIND_MODE);
			}
			catch (Exception ex)
			{
				ShowMessageError(ex);
			}
		}

		private void ValidarDadosDoWebClient()
		{
			// IsNullOrEmpty lets an all-blank value pass.
			if (string.IsNullOrEmpty(editTextUrlApiCanhotoDigital.Text))
			{
				throw new Exception("A URL de comunicação do WebClient não foi definida.");
			}
			if (string.IsNullOrEmpty(editTextApiTokenCanhotoDigital.Text))
			{
				throw new Exception("O Token de comunicação do WebClient não foi definido.");
			}
			if (string.IsNullOrEmpty(editTextApiSecretCanhotoDigital.Text))
			{
				throw new Exception("O Secret de comunicação do WebClient não foi definido.");
			}
		}

		private void CmdUpdateCompanyClick(object sender, EventArgs e)
		{
			try
			{
				_companyGridCheckBox.SetDataSource(_compService.GetAll());
			}
			catch (Exception ex)
			{
				ShowMessageError(ex);
			}
		}

		private void ViewCompanyFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			try
			{
				// The previous row's grid status is handled first, using the earlier handle,
				// before the editors, printer settings, sequence grid and provider combo are
				// reloaded for the new row.
				ChangeStatusDaGrid(e.PrevFocusedRowHandle);
				SetVisibleEdit();
				FillControlsEdit();
				PreencherConfiguracaoDeImpressora();
				SetSeqCodesGrid();
				FillValuesProvedores();
			}
			catch (Exception ex)
			{
				ShowMessageError(ex);
			}
		}
	}
}
