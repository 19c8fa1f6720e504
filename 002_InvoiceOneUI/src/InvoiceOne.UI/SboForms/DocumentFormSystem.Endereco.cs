/*
 * Adds partner-address and NF-e action handling to document forms in the SAP Business One UI. When
 * a business partner address form loads over an open purchase invoice or purchase credit note
 * whose isIns field is not "Y", it gets a button combo. That combo lists the partner's atB
 * addresses, and picking one copies the address into the last row of the address matrix. The other
 * click handlers open Windows Forms dialogs: a delivery address chooser, a type-of-emission
 * dialog, a chargeback follow-up and the events combo. They wait on each dialog by polling Visible
 * every 100 ms with Application.DoEvents. Dialog results are kept in fields (_formTipoEmissao,
 * _typeOfEmission, _process) or in the form's user data sources, so that later save steps such as
 * UpdateTipoEmissao can persist them.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Language;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.UI;
using Nampula.UI.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TaxOne.Tipos;
using TaxOne.UI;
using TaxOne.UI.Permissoes;
using BoDataType = SAPbouiCOM.BoDataType;
using BoEventTypes = Nampula.UI.BoEventTypes;
using DataTable = System.Data.DataTable;
using Form = SAPbouiCOM.Form;
using ItemEvent = Nampula.UI.ItemEvent;
using EditText = SAPbouiCOM.EditText;
using BoFormMode = SAPbouiCOM.BoFormMode;
using BoMessageTime = SAPbouiCOM.BoMessageTime;
using BoSearchKey = SAPbouiCOM.BoSearchKey;
using ComboBox = SAPbouiCOM.ComboBox;

namespace InvoiceOne.UI.SboForms
{
    public abstract partial class DocumentFormSystem : FormSystem
    {
        /// <summary>
        /// Runs before a form loads and acts only on the partner-address form type, and only while
        /// a purchase invoice or purchase credit note form is open. It reads isIns from row 0 of
        /// the operation form's header data source and adds the address button when that value is
        /// not "Y". Every exception is swallowed, so a missing form, data source or card code
        /// simply leaves the address form without the button.
        /// </summary>
        [FormSystemEvent(EventType = BoEventTypes.et_FORM_LOAD, BeforeAction = true)]
        public void CreateButtonEvent(ItemEvent itemEvent, bool bubleevent)
        {
            try
            {
                if (itemEvent.FormType != DocumentUniqueIDType.AddressPartner)
                    return;

                // The business object type selects which operation form PegarFormOperacao returns;
                // only purchase invoices and purchase credit notes map to a form, and any other
                // type yields null.
                int objType = FormBind.BusinessObject.Type.To<int>();
                if (SboApp.Forms.Cast<Form>().FirstOrDefault(forms =>
                        forms.TypeEx == DocumentUniqueIDType.PurchaseInvoiceFormID.To<string>()
                        || forms.TypeEx == DocumentUniqueIDType.PurchaseCreditNotesFormID.To<string>()) == null)
                    return;
                Form formOperation = PegarFormOperacao(objType);
                // The header data source name is "O" followed by the suffix that
                // DocumentObjectType.GetTableNameSufix gives for the object type.
                var isIns = formOperation.DataSources.DBDataSources.Item("O" + DocumentObjectType.GetTableNameSufix((eDocumentObjectType)objType))
                    .GetValue(Document.FieldsName.isIns, 0);
                // A null isIns, or a null conversion, falls back to true. The button is therefore
                // created only when isIns holds a value other than "Y", such as "N".
                var isInsRegister = isIns?.To<string>()?.Equals("Y") ?? true;
                if (!isInsRegister)
                    CreateButtonValidate(formOperation);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the partner code from item "4" of the operation form and throws when its String is
        /// null; the exception ends up in the caller's empty catch. The button is added only in add
        /// mode, and it goes on FormBind rather than on the operation form passed in.
        /// </summary>
        private void CreateButtonValidate(Form form)
        {
            var cardCode = ((EditText)form
                .Items.Item("4").Specific).String ?? throw new Exception(_t.T("ExceptionSelecioneParceiro"));
            switch (form.Mode)
            {
                case BoFormMode.fm_ADD_MODE:
                    CreateButtonAddressIfNotExists(FormBind, cardCode);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Looks for an existing "ButtonAddr" item first, so repeated load events add the button at
        /// most once per form.
        /// </summary>
        private void CreateButtonAddressIfNotExists(Form FormAddress, string cardCode)
        {
            foreach (Item item in FormAddress.Items)
            {
                if (item != null && item.UniqueID.Equals("ButtonAddr"))
                {
                    return; // O botão já foi criado anteriormente, não é necessário criar novamente
                }
            }
            CreateButtonAddress(FormAddress, cardCode);
        }

        /// <summary>
        /// Builds the button combo from the partner's atB addresses and places it 180 pixels to the
        /// right of item "10000002". It is 100 wide and copies that item's top, height, panes and
        /// LinkTo, so it appears and hides together with it.
        /// </summary>
        private void CreateButtonAddress(Form FormAddress, string cardCode)
        {
            Item addressButtonItem = FormAddress.Items.Add("ButtonAddr", BoFormItemTypes.it_BUTTON_COMBO);
            Item contactAddressItem = FormAddress.Items.Item("10000002");


            var enderecoDeEntregaNotaButton = addressButtonItem.Specific as ButtonCombo;
            enderecoDeEntregaNotaButton.ExpandType = BoExpandType.et_ValueDescription;
            B1Helper.GetBusinessPartnerAddress(
                    cardCode,
                    eAdresType.atB,
                    Program.GetCompanyDb())
                .ForEach(x =>
                {
                    // Value and description are both the address name, so the text the click
                    // handler later reads back from the caption can be used directly as the lookup
                    // key for the address.
                    enderecoDeEntregaNotaButton.ValidValues.Add(x.Address, x.Address);

                });
            addressButtonItem.Top = contactAddressItem.Top;
            addressButtonItem.Width = 100;
            addressButtonItem.Height = contactAddressItem.Height;
            addressButtonItem.Left = contactAddressItem.Left + 180;
            addressButtonItem.FromPane = contactAddressItem.FromPane;
            addressButtonItem.ToPane = contactAddressItem.ToPane;
            enderecoDeEntregaNotaButton.Caption = "Endereço PN";
            addressButtonItem.LinkTo = contactAddressItem.LinkTo;
        }

        /// <summary>
        /// Handles a click on the address button. If the caption still equals the translated
        /// "EnderecoPN" text, no address was picked, so it raises an error instead of filling
        /// anything. Otherwise it takes the partner code from item "4" of the operation form, using
        /// an empty string when that cannot be read, and fills the matrix. Any failure is shown
        /// through ShowMessageError.
        /// </summary>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "ButtonAddr")]
        public void PreencherCampoEndereço(ItemEvent itemEvent, bool blubleEvent)
        {
            try
            {
                string comboBoxCaption = _t.T("EnderecoPN");
                var adicionarEnderecoButton = GetItem("ButtonAddr").Specific as ButtonCombo;
                var enderecoSelecionado = adicionarEnderecoButton?.Caption ?? string.Empty;
                if (enderecoSelecionado == comboBoxCaption)
                    throw new Exception(_t.T("ExceptionEnderecoNaoSelecionado"));
                string cardCode =
                    (PegarFormOperacao(
                            FormBind.BusinessObject.Type.To<int>())
                        .Items.Item("4")
                        .Specific as EditText)?.String
                    ?? string.Empty;
                ExecutarPreenchimentoDeCampos(enderecoSelecionado, cardCode);
            }
            catch (Exception exc)
            {
                ShowMessageError(exc);
            }
        }

        /// <summary>
        /// Returns the first open form of the purchase invoice or purchase credit note form type.
        /// Other object types, and any error from GetForm, give null, so callers either check for
        /// null or depend on their own catch.
        /// </summary>
        private Form PegarFormOperacao(int objType)
        {
            try
            {
                switch ((eDocumentObjectType)objType)
                {
                    case eDocumentObjectType.oPurchaseInvoices:
                        return SboApp.Forms.GetForm(DocumentUniqueIDType.PurchaseInvoiceFormID.To<string>(), 1);
                    case eDocumentObjectType.oPurchaseCreditNotes:
                        return SboApp.Forms.GetForm(DocumentUniqueIDType.PurchaseCreditNotesFormID.To<string>(), 1);
                    default:
                        return null;
                }
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Fetches one address by partner code, address name and atB type. It writes the address
        /// into the cells of the matrix's last row, using RowCount as the row index; with 3 rows,
        /// row 3 is edited. Edit cells are set through String and combo cells through Select by
        /// value. Any failure propagates to PreencherCampoEndereço, which shows it.
        /// </summary>
        private void ExecutarPreenchimentoDeCampos(string enderecoSelecionado, string cardCode)
        {
            var endereco = B1Helper.GetBusinessPartnerAddress(cardCode, enderecoSelecionado, eAdresType.atB, Program.GetCompanyDb());

            var matrixAddress = FormBind.Items.Item("10000003").Specific as Matrix;

            // Acessando os campos na matriz
            var TipoEndereco = (((Column)matrixAddress.Columns.Item("10000001")).Cells.Item(matrixAddress.RowCount).Specific as EditText);
            var rua = (((Column)matrixAddress.Columns.Item("10000003")).Cells.Item(matrixAddress.RowCount).Specific as EditText);
            var numero = (((Column)matrixAddress.Columns.Item("10000005")).Cells.Item(matrixAddress.RowCount).Specific as EditText);
            var bloco = (((Column)matrixAddress.Columns.Item("10000007")).Cells.Item(matrixAddress.RowCount).Specific as EditText);
            var cep = (((Column)matrixAddress.Columns.Item("10000013")).Cells.Item(matrixAddress.RowCount).Specific as EditText);
            var Bairro = (((Column)matrixAddress.Columns.Item("10000009")).Cells.Item(matrixAddress.RowCount).Specific as EditText);
            var cidade = (((Column)matrixAddress.Columns.Item("10000011")).Cells.Item(matrixAddress.RowCount).Specific as EditText);
            var estado = (((Column)matrixAddress.Columns.Item("10000017")).Cells.Item(matrixAddress.RowCount).Specific as ComboBox);
            var municipio = (((Column)matrixAddress.Columns.Item("10000015")).Cells.Item(matrixAddress.RowCount).Specific as ComboBox);
            var pais = (((Column)matrixAddress.Columns.Item("10000019")).Cells.Item(matrixAddress.RowCount).Specific as ComboBox);

            // Preenchendo os campos
            TipoEndereco.String = endereco.AddrType;
            rua.String = endereco.Street;
            numero.String = endereco.StreetNo;
            bloco.String = endereco.Building;
            cep.String = endereco.ZipCode;
            Bairro.String = endereco.Block;
            cidade.String = endereco.City;
            pais.Select(endereco.Country, BoSearchKey.psk_ByValue);
            estado.Select(endereco.State, BoSearchKey.psk_ByValue);
            municipio.Select(endereco.County, BoSearchKey.psk_ByValue);
        }

        /// <summary>
        /// Queues the delivery-address dialog on a thread-pool thread, so the click handler returns
        /// at once while the dialog stays open.
        /// </summary>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "endEntBt")]
        public void cmdOpLocal_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                ThreadPool.QueueUserWorkItem(ShowEnderecoEntrega);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Requires a non-empty partner code in item "4" and then shows the choose-from-list dialog
        /// over ObterQueryEntrega. _formImportIsOpen stays true while the polling loop waits for
        /// the dialog to hide. A dialog result other than OK changes nothing.
        /// </summary>
        private void ShowEnderecoEntrega(object pObj)
        {
            try
            {
                EditText cardCode = (GetItem("4").Specific as EditText);

                if (string.IsNullOrEmpty(cardCode.String))
                    throw new Exception(_t.T("ExceptionCodigoParceiroObrigatorio"));

                TableQuery query = ObterQueryEntrega(cardCode);

                ChooseFromListForm Form = new ChooseFromListForm
                {
                    Query = query,
                    Text = _t.T("EnderecoEntrega")
                };
                Form.Show();

                _formImportIsOpen = true;
                while (Form.Visible)
                {
                    Thread.Sleep(100);
                    System.Windows.Forms.Application.DoEvents();
                }

                _formImportIsOpen = false;

                if (Form.DialogResult != System.Windows.Forms.DialogResult.OK) return;

                EditText endEntT = (EditText)GetItem("endEntT").Specific;
                var enderecoSelecionado = Form.Record[BusinessPartnerAddress.FieldsName.Address].ToString();

                // The chosen address goes into both the visible endEntT field and the endEntDts
                // user data source. SaveProcess reads endEntDts as the delivery address when the
                // document is saved, and FillKeyNfe restores it from the process.
                endEntT.Value = enderecoSelecionado;
                FormBind.DataSources.UserDataSources.Item("endEntDts").ValueEx = enderecoSelecionado;
                DisableFields();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Builds a query over partner addresses (T0) joined to partner fiscal IDs (T1), restricted
        /// to the given partner code and to the atB address type. The dialog's selected record is
        /// later read by its Address column.
        /// </summary>
        public TableQuery ObterQueryEntrega(EditText cardCode)
        {
            string DbName = Program.GetCompanyDb();

            var address = new BusinessPartnerAddress(DbName);
            var taxId = new BusinessPartnerFiscalID(DbName);

            //QUERY
            TableQuery query = new TableQuery(address, false, "T0");
            TableQuery taxidTable = new TableQuery(taxId, false, "T1");

            query.Fields.Add(address.Collumns[BusinessPartnerAddress.FieldsName.CardCode]);
            query.Fields.Add(address.Collumns[BusinessPartnerAddress.FieldsName.Address]);
            query.Fields.Add(address.Collumns[BusinessPartnerAddress.FieldsName.Address2]);

            query.Fields.Add(taxId.Collumns[BusinessPartnerFiscalID.FieldsName.TaxId0]);
            query.Fields.Add(taxId.Collumns[BusinessPartnerFiscalID.FieldsName.TaxId4]);
            query.Fields.Add(taxId.Collumns[BusinessPartnerFiscalID.FieldsName.TaxId1]);
            query.Fields.Add(address.Collumns[BusinessPartnerAddress.FieldsName.AddrType]);
            query.Fields.Add(address.Collumns[BusinessPartnerAddress.FieldsName.AdresType]);

            query.Fields.Add(address.Collumns[BusinessPartnerAddress.FieldsName.Block]);
            query.Fields.Add(address.Collumns[BusinessPartnerAddress.FieldsName.Building]);
            query.Fields.Add(address.Collumns[BusinessPartnerAddress.FieldsName.CardCode]);
            query.Fields.Add(address.Collumns[BusinessPartnerAddress.FieldsName.City]);
            query.Fields.Add(address.Collumns[BusinessPartnerAddress.FieldsName.Country]);
            query.Fields.Add(address.Collumns[BusinessPartnerAddress.FieldsName.County]);
            query.Fields.Add(address.Collumns[BusinessPartnerAddress.FieldsName.State]);
            query.Fields.Add(address.Collumns[BusinessPartnerAddress.FieldsName.Street]);
            query.Fields.Add(address.Collumns[BusinessPartnerAddress.FieldsName.StreetNo]);
            query.Fields.Add(address.Collumns[BusinessPartnerAddress.FieldsName.ZipCode]);

            // The join matches on both CardCode and Address, so each address row pairs with the
            // fiscal-ID row of that same address rather than with every fiscal row of the partner.
            var groupJoin = new WhereCollection()
            {
                new QueryParam(address.Collumns[BusinessPartnerAddress.FieldsName.CardCode])
                {
                    Value1Column = new QueryParam(taxId.Collumns[BusinessPartnerFiscalID.FieldsName.CardCode])
                },
                 new QueryParam(address.Collumns[BusinessPartnerAddress.FieldsName.Address])
                {
                    Value1Column = new QueryParam(taxId.Collumns[BusinessPartnerFiscalID.FieldsName.Address])
                }
            };
            query.Joins.Add(new Join(taxidTable, groupJoin));

            query.Where.Add(new QueryParam(address.Collumns[BusinessPartnerAddress.FieldsName.CardCode], cardCode.String));
            query.Where.Add(new QueryParam(address.Collumns[BusinessPartnerAddress.FieldsName.AdresType], AdresTypeClass.ToString(eAdresType.atB)));
            return query;
        }

        /// <summary>
        /// Writes a value into an item of the user-fields form, whose type is "-" plus tipoForm. If
        /// GetForm throws, it activates menu item "6913" and retries once; a second failure lands
        /// in the outer catch and is shown on the status bar. Edit and extended-edit items are set
        /// through String, combo boxes through Select, and other item types are left untouched.
        /// </summary>
        private void PreencherCampoDeUsuario(string tipoForm, string campo, string valor)
        {
            try
            {
                Form targetForm = null;
                try
                {
                    targetForm = SboApp.Forms.GetForm("-" + tipoForm, 0);
                }
                catch (Exception)
                {
                    SboApp.ActivateMenuItem("6913");
                    targetForm = SboApp.Forms.GetForm("-" + tipoForm, 0);
                }

                if (targetForm != null)
                {
                    Item targetItem = targetForm.Items.Item(campo);

                    switch (targetItem.Type)
                    {
                        case BoFormItemTypes.it_EDIT:
                        case BoFormItemTypes.it_EXTEDIT:
                            ((EditText)targetItem.Specific).String = valor;
                            break;

                        case BoFormItemTypes.it_COMBO_BOX:
                            ((ComboBox)targetItem.Specific).Select(valor);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                SboApp.SetStatusBarMessage("Erro: " + ex.Message, BoMessageTime.bmt_Medium, false);
            }
        }

        /// <summary>
        /// Ignores the click while the button is disabled or when DontCreateItemsForDraft returns
        /// true. Otherwise it opens the type-of-emission dialog on a thread-pool thread.
        /// </summary>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "cmdTpEmis")]
        public void cmdTipoEmissao_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (!GetItem("cmdTpEmis").Enabled) return;
                if (DontCreateItemsForDraft()) return;
                ThreadPool.QueueUserWorkItem(ShowTipoEmissaoForm);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }

        }

        /// <summary>
        /// Needs CanShowOption, a company, and the company flag InformarTipoDeEmissaoAbNfe; a
        /// missing flag raises a translated error. The dialog is kept top-most and polled until
        /// hidden. On OK, a dialog that asks for an update switches an OK-mode form to update mode
        /// so that the user can save. The chosen type is kept in _typeOfEmission until
        /// UpdateTipoEmissao persists it during Save.
        /// </summary>
        private void ShowTipoEmissaoForm(object state)
        {
            try
            {
                if (!CanShowOption()) return;

                var company = GetCompany();
                if (company == null)
                    return;

                if (!company.InformarTipoDeEmissaoAbNfe)
                    throw new Exception(_t.T("ExceptionAlterarTipoEmissaoSemPermissao"));
                var docEntryBind = this.GetDocFieldValue<int>(Line.FieldsName.DocEntry);
                var process = ObterProcessOuException(docEntryBind, company);

                _formTipoEmissao = new frmTipoEmissao(DBInvOne.CreateObject<SettingTypeOfEmission>(), company, process);
                _formTipoEmissao.Show();
                _formTipoEmissao.TopLevel = true;
                _formTipoEmissao.TopMost = true;
                while (_formTipoEmissao.Visible)
                {
                    Thread.Sleep(100);
                    System.Windows.Forms.Application.DoEvents();
                }

                if (_formTipoEmissao.DialogResult != System.Windows.Forms.DialogResult.OK)
                    return;

                if (_formTipoEmissao._deveAtualizar && FormBind.Mode == BoFormMode.fm_OK_MODE)
                    FormBind.Mode = BoFormMode.fm_UPDATE_MODE;
                _typeOfEmission = _formTipoEmissao._typeOfEmission;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Persists only when the document has a non-zero entry and both the dialog and the chosen
        /// type are set. It stamps the company, document entry and document type before Update.
        /// Clearing _formTipoEmissao afterwards makes later saves skip this step until the dialog
        /// is shown again.
        /// </summary>
        private void UpdateTipoEmissao(int docEntry, SettingCompany company)
        {
            if (docEntry == 0 || _formTipoEmissao == null || _typeOfEmission == null)
                return;

            _typeOfEmission.CompanyId = company.CompanyId;
            _typeOfEmission.DocEntry = docEntry;
            _typeOfEmission.DocType = DocType.To<int>();

            _typeOfEmission.Update();

            this._formTipoEmissao = null;
        }

        /// <summary>
        /// Starts a chargeback. It checks read/write permission on FollowUpChargeBack, which throws
        /// when the permission is missing. It then asks for confirmation and continues only when
        /// the first button, "Sim", returns 1. ValidateChargebackTime runs before the dialog opens,
        /// so a chargeback that is too late fails without showing it. Unlike the other dialogs,
        /// this one is polled on the event thread. On OK, the single process is sent with the
        /// reason the user typed.
        /// </summary>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "cmdEstorn")]
        public void cmdEstornarNfe_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (!GetItem("cmdEstorn").Enabled) return;

                Nampula.UI.Permissions.Permission.HasPermission(PermissoesNfe.FollowUpChargeBack, Nampula.DI.B1.UserPermissions.PermissionType.ReadAndWrite, pThrowException: true);

                string msg = _t.T("MensagemConfirmacaoEstorno");
                if (SboApp.MessageBox(msg, 2,
                    _t.T("Sim"),
                    _t.T("Nao")) != 1) return;

                var company = GetCompany();
                var docEntryBind = this.GetDocFieldValue<int>(Line.FieldsName.DocEntry);
                var process = ObterProcessOuException(docEntryBind, company);
                ProcService.ValidateChargebackTime(process);

                var followupChargebackForm = new FollowUp.FollowUpCancelForm(false, true);

                followupChargebackForm.StartPosition = System.Windows.Forms.FormStartPosition.Manual;

                followupChargebackForm.BringToFront();

                followupChargebackForm.Show();
                while (followupChargebackForm.Visible)
                {
                    Thread.Sleep(100);
                    System.Windows.Forms.Application.DoEvents();
                }

                if (followupChargebackForm.DialogResult == System.Windows.Forms.DialogResult.OK)
                    ProcService.SendToChargeBack(new List<Process> { process }, followupChargebackForm.Reason);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Runs on a new STA thread, which Windows Forms dialogs require. It resolves the company
        /// and the document's process into _process before VerificarOpcoesEventos handles the
        /// chosen option.
        /// </summary>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = "itmCC")]
        public void btnCartasCorrecao_Click(ItemEvent pEvent, bool bubleevent)
        {
            Thread newThread = new Thread(() =>
            {
                string TextDefaultCC = _t.T("Eventos");
                var bntCCombooe = (ButtonCombo)this.GetItem("itmCC").Specific;
                if (!bntCCombooe.Item.Enabled) return;

                try
                {
                    // Selected is null when no option was picked, and the resulting null value is
                    // passed on to VerificarOpcoesEventos.
                    string selectedValues = bntCCombooe.Selected?.Value;
                    var company = GetCompany();

                    var docEntryBind = this.GetDocFieldValue<int>(Line.FieldsName.DocEntry);
                    _process = ObterProcessOuException(docEntryBind, company);

                    VerificarOpcoesEventos(selectedValues);
                }
                catch (Exception e)
                {
                    ShowMessageError(e);
                }
                finally
                {
                    // Restores the translated "Eventos" caption even after an error, so the combo
                    // shows its default label again instead of the last choice.
                    bntCCombooe.Caption = TextDefaultCC;
                }
            });

            newThread.SetApartmentState(ApartmentState.STA);
            newThread.Start();
        }

    }
}
