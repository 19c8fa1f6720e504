/*
 * Adds an extra tab to an SAP Business One document form and fills it with the labels, edits,
 * combo boxes and buttons for the electronic invoice (NF-e) workflow. InitializeItems is guarded
 * by a flag field, so it builds the tab at most once per form instance, and draft forms are turned
 * away before that flag is set. Every new item is placed vertically as an offset from the system
 * item "38", and all items except the new folder itself are shown only on pane level 29, so the
 * whole layout moves with that anchor. Each editable control is bound to a form-level user data
 * source created in the same pass, which other members can reach by its UID. Captions come from
 * the _t translator, with one fixed literal.
 */
using System;
using Nampula.DI.B1.Version;
using Nampula.UI;
using SAPbouiCOM;
using TaxOne.Tipos;
using BoDataType = SAPbouiCOM.BoDataType;
using Button = SAPbouiCOM.Button;
using ComboBox = SAPbouiCOM.ComboBox;
using EditText = SAPbouiCOM.EditText;
using StaticText = SAPbouiCOM.StaticText;

namespace InvoiceOne.UI.SboForms
{
  public abstract partial class DocumentFormSystem : FormSystem
  {
      #region DataItem Adding

        /// <summary>
        /// Builds the layout in a fixed order: guards, the folder tab, the reference row (laid out
        /// per SAP version), the optional export rows, the left-column status fields, the
        /// right-column action buttons and the bottom button row. Each item must be added before
        /// its Specific object is cast and configured, and each user data source must exist before
        /// SetBound names it.
        /// </summary>
        private void InitializeItems()
        {
            // Returns before the flag is set, so a form turned away here can still receive the
            // items on a later call.
            if (DontCreateItemsForDraft()) return;

            // Item and data source UIDs must be unique within a form, so a second run would try to
            // add every UID below again; the flag makes the method run once per instance.
            if (_createitems) return;

            // Set before any item is added, so if an AddItem call throws midway, later calls still
            // return early instead of retrying with half the items already on the form.
            _createitems = true;

            // Rows of the tab as offsets from this Top: -15 environment, +5 or +7 reference, +52
            // access key, +67 SEFAZ message (40 high, ending at +107), +108 protocol, then
            // 15-pixel steps through +123, +138, +153 and +168 to +183, and the bottom button row
            // at +198.
            var anchor = GetItem("38"); //we need an anchor to position these new items

            //Add "Grupo" : Inv_Nfe
            var itemFolderBase = GetItem("2013"); //we need an anchor to position these new items

            // The new tab sits at the same height as item 2013 and 10 pixels to its right;
            // GroupWith joins it to that item's folder group so only one of the grouped tabs is
            // selected at a time.
            var item = AddItem("Inv_Nfe", BoFormItemTypes.it_FOLDER);
            var itemInvNfe = item.Specific as Folder;
            itemInvNfe.GroupWith("2013");//Grupo Outros
            item.Top = itemFolderBase.Top;
            item.Left = itemFolderBase.Left + 10;

            // Selecting this tab is navigation, not an edit, so it must not move the form into
            // update mode.
            item.AffectsFormMode = false;
            itemInvNfe.Caption = _t.T("NotaFiscalEletronica");

            //Criação dos DataSources
            FormBind.DataSources.UserDataSources.Add("m_ref", BoDataType.dt_DATE, 11);
            // Date user data sources of length 11; they are not tied to a table, so their values
            // exist only on this form. Only m_ref is bound to an item in this method.
            FormBind.DataSources.UserDataSources.Add("m_refOb", BoDataType.dt_DATE, 11);

            //Adiciona campo para referenciar NF-e Complementar
            if (!SboVersion.EqualOrMoreThenSap91Pl09())
            {
                // Older versions: the reference edit stays enabled and its select button shares
                // the same row, right of the text box at left 246.
                var btnRef = AddItem("cmdRef", BoFormItemTypes.it_BUTTON);
                var selectRef = btnRef.Specific as Button;

                var lblRef = AddItem("lblRe1", BoFormItemTypes.it_STATIC);
                var lblRefEdt = lblRef.Specific as StaticText;

                var txtRef = AddItem("txtRef", BoFormItemTypes.it_EDIT);
                var txtRefEdt = txtRef.Specific as EditText;


                // Label and edit sit at anchor+5 while the button sits at anchor+0, a few pixels
                // higher, lining up on one visual row.
                lblRef.Top = anchor.Top + 5;
                lblRef.Left = 16;
                lblRef.Width = 110;
                lblRef.FromPane = 29;
                lblRef.ToPane = 29;
                lblRefEdt.Caption = _t.T("DocComplementar");

                txtRef.AffectsFormMode = true;
                txtRef.Top = lblRef.Top;
                txtRef.Left = 146;
                txtRef.Width = 80;
                txtRef.FromPane = 29;
                txtRef.ToPane = 29;


                // SetBound with an empty table name binds the edit to the user data source named
                // in the last argument instead of a table column.
                txtRefEdt.DataBind.SetBound(true, string.Empty, "m_ref");
                lblRef.LinkTo = txtRef.UniqueID;

                btnRef.Top = anchor.Top;
                btnRef.Left = 246;
                btnRef.Width = 65;
                btnRef.FromPane = 29;
                btnRef.ToPane = 29;
                selectRef.Caption = _t.T("Selecionar");
            }
            else
            {
                // Both branches create the same three UIDs; only positions, the button width and
                // the edit's enabled state differ, so lookups by cmdRef, lblRe1 or txtRef work on
                // either version.
                var btnRef = AddItem("cmdRef", BoFormItemTypes.it_BUTTON);
                var selectRef = btnRef.Specific as Button;

                var lblRef = AddItem("lblRe1", BoFormItemTypes.it_STATIC);
                var lblRefEdt = lblRef.Specific as StaticText;

                var txtRef = AddItem("txtRef", BoFormItemTypes.it_EDIT);
                var txtRefEdt = txtRef.Specific as EditText;


                // Here the label is at anchor+7 rather than +5.
                lblRef.Top = anchor.Top + 7;
                lblRef.Left = 16;
                lblRef.Width = 110;
                lblRef.FromPane = 29;
                lblRef.ToPane = 29;
                lblRefEdt.Caption = _t.T("DocComplementar");

                txtRef.AffectsFormMode = true;
                txtRef.Top = lblRef.Top;
                txtRef.Left = 146;
                txtRef.Width = 80;
                txtRef.FromPane = 29;
                txtRef.ToPane = 29;


                txtRefEdt.DataBind.SetBound(true, string.Empty, "m_ref");
                lblRef.LinkTo = txtRef.UniqueID;

                //Restriction to select documents in SAP B1 9.1 PL9 and above.
                txtRef.Enabled = false;

                // The select button moves to the right-hand column (left 436, width 120) at
                // anchor+29, two rows below the reference label.
                btnRef.Top = anchor.Top + 29;
                btnRef.Left = 436;
                btnRef.Width = 120;
                btnRef.FromPane = 29;
                btnRef.ToPane = 29;
                selectRef.Caption = _t.T("Selecionar");
            }

            // The export rows and their data sources are created only inside this block, so
            // m_pExp, m_pExpUf and m_pExpDesp exist on the form only when IsExporter returns true.
            if (IsExporter())
            {
                //Adiciona o componente do local de exportacao
                var lblExpP = AddItem("lblExpP", BoFormItemTypes.it_STATIC);
                // The three export rows fill the left-column space above the access key: UF at +7,
                // export place at +22, dispatch place at +37, the next row being the key at +52.
                lblExpP.Top = anchor.Top + 22;
                lblExpP.Left = 16;
                lblExpP.Width = 110;
                lblExpP.FromPane = 29;
                lblExpP.ToPane = 29;
                ((StaticText)lblExpP.Specific).Caption = _t.T("LocalExportacao");

                var txtExpP = AddItem("txtExpP", BoFormItemTypes.it_EDIT);
                txtExpP.AffectsFormMode = true;
                txtExpP.Top = lblExpP.Top;
                txtExpP.Left = 146;
                txtExpP.Width = 165;
                txtExpP.FromPane = 29;
                txtExpP.ToPane = 29;
                lblExpP.LinkTo = txtExpP.UniqueID;

                var txtExpPEdt = txtExpP.Specific as EditText;
                // 60 characters for the export place; the dispatch place uses the same size.
                FormBind.DataSources.UserDataSources.Add("m_pExp", BoDataType.dt_SHORT_TEXT, 60);

                txtExpPEdt.DataBind.SetBound(true, string.Empty, "m_pExp");


                //Adiciona o componente do local expedidor
                var lblExpPUf = AddItem("lblExpPUf", BoFormItemTypes.it_STATIC);
                lblExpPUf.Top = anchor.Top + 7;
                lblExpPUf.Left = 16;
                lblExpPUf.Width = 110;
                lblExpPUf.FromPane = 29;
                lblExpPUf.ToPane = 29;
                ((StaticText)lblExpPUf.Specific).Caption = _t.T("LocalExpUF");

                var txtExpPUf = AddItem("txtExpPUf", BoFormItemTypes.it_EDIT);
                lblExpPUf.LinkTo = txtExpPUf.UniqueID;
                txtExpPUf.AffectsFormMode = true;
                txtExpPUf.Top = lblExpPUf.Top;
                txtExpPUf.Left = 146;
                txtExpPUf.Width = 80;
                txtExpPUf.FromPane = 29;
                txtExpPUf.ToPane = 29;
                var txtExpPUfEdt = txtExpPUf.Specific as EditText;
                // Two characters, the size of a Brazilian state code (UF).
                FormBind.DataSources.UserDataSources.Add("m_pExpUf", BoDataType.dt_SHORT_TEXT, 2);

                txtExpPUfEdt.DataBind.SetBound(true, string.Empty, "m_pExpUf");

                //Adiciona o componente do despacho
                var lblExpDesp = AddItem("lblExpDesp", BoFormItemTypes.it_STATIC);
                // The caption for this row is a fixed literal rather than a translator key, so it
                // stays the same in every UI language.
                lblExpDesp.Top = anchor.Top + 37;
                lblExpDesp.Left = 16;
                lblExpDesp.Width = 110;
                lblExpDesp.FromPane = 29;
                lblExpDesp.ToPane = 29;
                ((StaticText)lblExpDesp.Specific).Caption = "Local Despacho";

                var txtExpDesp = AddItem("txtExpDesp", BoFormItemTypes.it_EDIT);
                txtExpDesp.AffectsFormMode = true;
                txtExpDesp.Top = lblExpDesp.Top;
                txtExpDesp.Left = 146;
                txtExpDesp.Width = 165;
                txtExpDesp.FromPane = 29;
                txtExpDesp.ToPane = 29;
                lblExpDesp.LinkTo = txtExpDesp.UniqueID;

                var txtExpDespEdt = txtExpDesp.Specific as EditText;
                FormBind.DataSources.UserDataSources.Add("m_pExpDesp", BoDataType.dt_SHORT_TEXT, 60);

                txtExpDespEdt.DataBind.SetBound(true, string.Empty, "m_pExpDesp");
            }

            //Adiciona campo de chave de acesso da NFe

            //Add chave NFe
            var lblkeyNfe = AddItem("lblkeyNfe", BoFormItemTypes.it_STATIC);
            var lblkeyNfeEdt = lblkeyNfe.Specific as StaticText;

            lblkeyNfe.Top = anchor.Top + 52;
            lblkeyNfe.Left = 16;
            lblkeyNfe.Width = 110;
            lblkeyNfe.FromPane = 29;
            lblkeyNfe.ToPane = 29;
            lblkeyNfeEdt.Caption = _t.T("ChaveNFe");

            // The access key row follows at +52, whether or not the export rows were added.
            var txtBoxKeyAcc = AddItem("txtKeyNfe", BoFormItemTypes.it_EDIT);
            var txtBoxKeyAccEdt = txtBoxKeyAcc.Specific as EditText;
            // 44 characters, the length of an NF-e access key.
            FormBind.DataSources.UserDataSources.Add("m_keyNfe", BoDataType.dt_SHORT_TEXT, 44);

            txtBoxKeyAcc.AffectsFormMode = true;
            txtBoxKeyAcc.Top = lblkeyNfe.Top;
            txtBoxKeyAcc.Left = 146;
            // Key and SEFAZ message edits are 500 wide, far wider than the 165 used by the other
            // full-width fields.
            txtBoxKeyAcc.Width = 500;
            txtBoxKeyAcc.FromPane = 29;
            txtBoxKeyAcc.ToPane = 29;

            txtBoxKeyAccEdt.DataBind.SetBound(true, string.Empty, "m_keyNfe");
            lblkeyNfe.LinkTo = txtBoxKeyAcc.UniqueID;
            //End add chave NFe



            //Adiciona o componente de Resposta SEFAZ em campo texto
            //Add Sefaz
            var lblSefaz = AddItem("lblSefaz", BoFormItemTypes.it_STATIC);
            var lblSefazEdt = lblSefaz.Specific as StaticText;

            lblSefaz.Top = anchor.Top + 67;
            lblSefaz.Left = 16;
            lblSefaz.Width = 84;
            lblSefaz.FromPane = 29;
            lblSefaz.ToPane = 29;
            lblSefazEdt.Caption = _t.T("MensagemSEFAZ");


            var txtBoxSefaz = AddItem("txtSefaz", BoFormItemTypes.it_EDIT);
            var txtBoxSefazEdt = txtBoxSefaz.Specific as EditText;
            // A long-text source of 4000 characters holds the full SEFAZ reply; the edit is made
            // 40 pixels high below so several lines show at once.
            FormBind.DataSources.UserDataSources.Add("m_Sefaztxt", BoDataType.dt_LONG_TEXT, 4000);
            // Message, protocol and batch use AffectsFormMode false, so filling them from code
            // does not mark the document as changed.
            txtBoxSefaz.AffectsFormMode = false;
            txtBoxSefaz.Top = lblSefaz.Top;
            txtBoxSefaz.Left = 146;
            txtBoxSefaz.Width = 500;
            txtBoxSefaz.Height = 40;
            txtBoxSefaz.FromPane = 29;
            txtBoxSefaz.ToPane = 29;
            txtBoxSefazEdt.DataBind.SetBound(true, string.Empty, "m_Sefaztxt");
            lblSefaz.LinkTo = txtBoxSefaz.UniqueID;
            //End  Resposta SEFAZ


            //Add Protocol
            var lblProtoc = AddItem("lblProtoc", BoFormItemTypes.it_STATIC);
            var lblProtocEdt = lblProtoc.Specific as StaticText;
            // Throws with a translated message if the item's Specific object is not a StaticText;
            // the protocol edit gets the same check.
            if (lblProtocEdt == null) throw new Exception(_t.T("RetornounuloitmItemSpecificasEditText"));

            // +108 is one pixel below the bottom of the 40-high SEFAZ box that starts at +67.
            lblProtoc.Top = anchor.Top + 108;
            lblProtoc.Left = 16;
            lblProtoc.Width = 80;
            lblProtoc.FromPane = 29;
            lblProtoc.ToPane = 29;
            lblProtocEdt.Caption = _t.T("Protocolo");


            var txtBoxProtoc = AddItem("txtProto1", BoFormItemTypes.it_EDIT);
            var txtBoxProtocEdt = txtBoxProtoc.Specific as EditText;
            if (txtBoxProtocEdt == null) throw new Exception(_t.T("RetornounuloitmItemSpecificasEditText"));

            FormBind.DataSources.UserDataSources.Add("m_protocol", BoDataType.dt_SHORT_TEXT, 44);

            txtBoxProtoc.AffectsFormMode = false;
            txtBoxProtoc.Top = lblProtoc.Top;
            txtBoxProtoc.Left = 146;
            txtBoxProtoc.Width = 165;
            txtBoxProtoc.FromPane = 29;
            txtBoxProtoc.ToPane = 29;

            txtBoxProtocEdt.DataBind.SetBound(true, string.Empty, "m_protocol");
            lblProtoc.LinkTo = txtBoxProtoc.UniqueID;
            //End Protocol


            //Add Batch
            var lblbatch = AddItem("lblbatch", BoFormItemTypes.it_STATIC);
            var lblbatchEdt = lblbatch.Specific as StaticText;

            lblbatch.Top = anchor.Top + 123;
            lblbatch.Left = 16;
            lblbatch.Width = 80;
            lblbatch.FromPane = 29;
            lblbatch.ToPane = 29;
            lblbatchEdt.Caption = _t.T("NumeroLote");


            var txtBoxBatch = AddItem("txtBatch", BoFormItemTypes.it_EDIT);
            var txtBoxBatchEdt = txtBoxBatch.Specific as EditText;
            FormBind.DataSources.UserDataSources.Add("m_batch", BoDataType.dt_SHORT_TEXT, 44);

            txtBoxBatch.AffectsFormMode = false;
            txtBoxBatch.Top = lblbatch.Top;
            txtBoxBatch.Left = 146;
            txtBoxBatch.Width = 165;
            txtBoxBatch.FromPane = 29;
            txtBoxBatch.ToPane = 29;

            txtBoxBatchEdt.DataBind.SetBound(true, string.Empty, "m_batch");
            lblbatch.LinkTo = txtBoxBatch.UniqueID;
            //End Batch


            // COMBOXBOX STATUS
            var lbStatus = AddItem("lbStatus", BoFormItemTypes.it_STATIC);
            var lbStatusEdt = (StaticText)lbStatus.Specific;

            lbStatus.Top = anchor.Top + 138;
            lbStatus.Left = 16;
            lbStatus.Width = 100;
            lbStatus.FromPane = 29;
            lbStatus.ToPane = 29;
            lbStatusEdt.Caption = _t.T("StatusNFe");

            var cmbStatusItem = AddItem("cmbStatus", BoFormItemTypes.it_COMBO_BOX);

            // Kept in a field rather than a local, so the combo stays reachable after this method
            // returns; it is created here with no valid values.
            _statusComboBox = cmbStatusItem.Specific as ComboBox;
            FormBind.DataSources.UserDataSources.Add("dtStatus", BoDataType.dt_SHORT_TEXT, 50);

            cmbStatusItem.Top = lbStatus.Top;
            cmbStatusItem.Left = 146;
            cmbStatusItem.Width = 165;
            cmbStatusItem.FromPane = 29;
            cmbStatusItem.ToPane = 29;
            // DisplayDesc makes the combo show each valid value's description instead of its key.
            cmbStatusItem.DisplayDesc = true;

            _statusComboBox.DataBind.SetBound(true, string.Empty, "dtStatus");
            lbStatus.LinkTo = cmbStatusItem.UniqueID;

            //Add endereço de entrega
            var endEntLbl = AddItem("endEntLbl", BoFormItemTypes.it_STATIC);
            // Delivery address row at +153; its edit is narrower than the others to leave room for
            // the "..." button.
            endEntLbl.Top = anchor.Top + 153;
            endEntLbl.Left = 16;
            endEntLbl.Width = 100;
            endEntLbl.FromPane = 29;
            endEntLbl.ToPane = 29;
            ((StaticText)endEntLbl.Specific).Caption = _t.T("EnderecoEntrega");


            var endEntT = AddItem("endEntT", BoFormItemTypes.it_EDIT);
            endEntT.AffectsFormMode = true;
            endEntT.Top = endEntLbl.Top;
            endEntT.Left = 146;
            endEntT.Width = 149;
            endEntT.FromPane = 29;
            endEntT.ToPane = 29;
            endEntLbl.LinkTo = endEntT.UniqueID;
            var endEntTEdt = endEntT.Specific as EditText;
            FormBind.DataSources.UserDataSources.Add("endEntDts", BoDataType.dt_SHORT_TEXT, 100);

            endEntTEdt.DataBind.SetBound(true, string.Empty, "endEntDts");


            var endEntBt = AddItem("endEntBt", BoFormItemTypes.it_BUTTON);
            var endEntBtEdt = (Button)endEntBt.Specific;

            endEntBt.Top = endEntT.Top;
            // Worked example: 146 + 149 + 1 = 296, and with width 15 the button ends at 311, the
            // same right edge as the 165-wide fields (146 + 165).
            endEntBt.Left = endEntT.Left + endEntT.Width + 1;
            endEntBt.Width = 15;
            endEntBt.Height = 14;
            endEntBt.FromPane = 29;
            endEntBt.ToPane = 29;
            // Linked to the address edit so the small button belongs to that field.
            endEntBt.LinkTo = endEntT.UniqueID;

            endEntBtEdt.Type = BoButtonTypes.bt_Caption;
            endEntBtEdt.Caption = "...";
            // Editable only in Add and OK modes: the two mode values are converted to int and
            // added to form one mask for the attribute.
            endEntBt.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, BoAutoFormMode.afm_Add.To<int>() + BoAutoFormMode.afm_Ok.To<int>(), BoModeVisualBehavior.mvb_True);


            //Add retirada
            var lblRetirad = AddItem("lblRetirad", BoFormItemTypes.it_STATIC);
            var lblRetiradEdt = lblRetirad.Specific as StaticText;
            lblRetirad.Top = anchor.Top + 168;
            lblRetirad.Left = 16;
            lblRetirad.Width = 100;
            lblRetirad.FromPane = 29;
            lblRetirad.ToPane = 29;
            lblRetiradEdt.Caption = _t.T("LocalRetirada");

            var cmbRetirad = AddItem("cmbRetirad", BoFormItemTypes.it_COMBO_BOX);

            // The field receives the ComboBox so it stays reachable after this method returns; it
            // is created here with no valid values.
            keyRetiradaEditText = cmbRetirad.Specific as ComboBox;
            FormBind.DataSources.UserDataSources.Add("m_retirad", BoDataType.dt_SHORT_TEXT, 44);

            cmbRetirad.Top = lblRetirad.Top;
            cmbRetirad.Left = 146;
            cmbRetirad.Width = 165;
            cmbRetirad.FromPane = 29;
            cmbRetirad.ToPane = 29;



            keyRetiradaEditText.DataBind.SetBound(true, string.Empty, "m_retirad");
            lblRetirad.LinkTo = cmbRetirad.UniqueID;

            //Needed to display the option in the combobox.
            cmbRetirad.DisplayDesc = true;


            //Add Refresh button
            var cmdRefresh = AddItem("cmdRefresh", BoFormItemTypes.it_BUTTON);
            var cmdRefreshEdt = cmdRefresh.Specific as Button;

            // Bottom row at +198: Refresh at left 16, Danfe at 85, Events at 154, each 65 wide
            // with 4-pixel gaps (16 + 65 + 4 = 85, 85 + 65 + 4 = 154).
            cmdRefresh.Top = anchor.Top + 198;
            cmdRefresh.Left = 16;
            cmdRefresh.Width = 65;
            cmdRefresh.FromPane = 29;
            cmdRefresh.ToPane = 29;

            cmdRefreshEdt.Caption = _t.T("Refresh");

            //Add Danfe button
            var cmdDanfe = AddItem("cmdDanfe", BoFormItemTypes.it_BUTTON);
            var cmdDanfeEdt = cmdDanfe.Specific as Button;

            cmdDanfe.Top = anchor.Top + 198;
            cmdDanfe.Left = 85;
            cmdDanfe.Width = 65;
            cmdDanfe.FromPane = 29;
            cmdDanfe.ToPane = 29;

            cmdDanfeEdt.Caption = _t.T("Danfe");

            //Add Event button
            var itmCC = AddItem("itmCC", BoFormItemTypes.it_BUTTON_COMBO);

            // A ButtonCombo opens a dropdown of events; et_ValueDescription makes each entry show
            // its translated description, with the constant as its value. Entries appear in the
            // order they are added.
            var itemCCc = (ButtonCombo)itmCC.Specific;
            itemCCc.ExpandType = BoExpandType.et_ValueDescription;
            itemCCc.ValidValues.Add(COMB_BOX_VALUE_CARTA_CORRECAO, _t.T("DescricaoCartaCorrecao"));
            itemCCc.ValidValues.Add(COMB_BOX_VALUE_PRORROGACAO, _t.T("DescricaoProrrogacao"));
            itemCCc.ValidValues.Add(COMB_BOX_VALUE_ATOR_INTERESSADO, _t.T("DescricaoAtorInteressado"));
            itemCCc.ValidValues.Add(COMB_BOX_VALUE_INSUCESSO_ENTREGA, _t.T("DescricaoInsucessoEntrega"));
            itemCCc.ValidValues.Add(COMB_BOX_VALUE_ECONF, _t.T("DescricaoEconf"));
            itemCCc.ValidValues.Add(COMB_BOX_VALUE_CANHOTO, _t.T("DescricaoCanhotoDigital"));


            itmCC.Top = anchor.Top + 198;
            itmCC.Left = 154;
            itmCC.Width = 65;
            itmCC.FromPane = 29;
            itmCC.ToPane = 29;
            itemCCc.Caption = _t.T("Eventos");

            //Add Ambiente
            var lblAmb = AddItem("lblAmb", BoFormItemTypes.it_STATIC);
            var lblAmbEdt = lblAmb.Specific as StaticText;

            // The environment row sits above the anchor at -15, the top of the tab, on the same
            // line as the follow-up button at left 436.
            lblAmb.Top = anchor.Top - 15;
            lblAmb.Left = 16;
            lblAmb.Width = 120;
            lblAmb.FromPane = 29;
            lblAmb.ToPane = 29;
            lblAmbEdt.Caption = _t.T("Ambiente");


            var txtBoxAmb = AddItem("txtAmb", BoFormItemTypes.it_EDIT);
            var txtBoxAmbEdt = txtBoxAmb.Specific as EditText;
            // The data source reuses the item's UID string, txtAmb.
            FormBind.DataSources.UserDataSources.Add("txtAmb", BoDataType.dt_SHORT_TEXT, 44);

            // Unlike the SEFAZ fields, editing the environment does mark the form as changed.
            txtBoxAmb.AffectsFormMode = true;
            txtBoxAmb.Top = lblAmb.Top;
            txtBoxAmb.Left = 146;
            txtBoxAmb.Width = 165;
            txtBoxAmb.FromPane = 29;
            txtBoxAmb.ToPane = 29;

            txtBoxAmbEdt.DataBind.SetBound(true, string.Empty, "txtAmb");
            lblAmb.LinkTo = txtBoxAmb.UniqueID;
            //End Ambiente



            //FollowUp NFe
            var btnFup = AddItem("btnFup", BoFormItemTypes.it_BUTTON);
            var btnFupEdt = btnFup.Specific as Button;
            // Right-hand column buttons all use left 436 and width 120 and step 22 pixels: -15,
            // +7, +29, +51, +73, +95, +117, +139.
            btnFup.Top = anchor.Top - 15;
            btnFup.Left = 436;
            btnFup.Width = 120;
            btnFup.FromPane = 29;
            btnFup.ToPane = 29;

            btnFupEdt.Caption = _t.T("FollowUpNFe");

            //Button Cancelment
            var btnCnc = AddItem("btnCnc", BoFormItemTypes.it_BUTTON);
            var btnCncEdt = btnCnc.Specific as Button;

            btnCnc.Top = anchor.Top + 7;
            btnCnc.Left = 436;
            btnCnc.Width = 120;
            btnCnc.FromPane = 29;
            btnCnc.ToPane = 29;
            btnCncEdt.Caption = _t.T("PedidoCancelamento");


            //Button Rsd
            var btnRsd = AddItem("btnRsd", BoFormItemTypes.it_BUTTON);
            var btnRsdEdt = btnRsd.Specific as Button;

            btnRsd.Top = anchor.Top + 29;
            btnRsd.Left = 436;
            btnRsd.Width = 120;
            btnRsd.FromPane = 29;
            btnRsd.ToPane = 29;
            btnRsdEdt.Caption = _t.T("TransmitirRetransmitir");


            //Button Inutilization
            var cmdDisable = AddItem("cmdDisable", BoFormItemTypes.it_BUTTON);
            var cmdDisableEdt = cmdDisable.Specific as Button;

            cmdDisable.Top = anchor.Top + 51;
            cmdDisable.Left = 436;
            cmdDisable.Width = 120;
            cmdDisable.FromPane = 29;
            cmdDisable.ToPane = 29;
            cmdDisableEdt.Caption = _t.T("Inutilizacao");


            //Button FCI2
            var btTFci2 = AddItem("btTFci2", BoFormItemTypes.it_BUTTON);
            var btTFci2Edt = btTFci2.Specific as Button;

            //Button Import Tax Documento DI
            var btnImpTax = AddItem("btnImpTax", BoFormItemTypes.it_BUTTON);
            var btnImpTaxEdt = btnImpTax.Specific as Button;

            //Button Import Doc Documento DI
            var btnIpDoc = AddItem("btnIpDoc", BoFormItemTypes.it_BUTTON);
            var btnIpDocEdt = btnIpDoc.Specific as Button;

            //Button Export Doc
            var btnExDoc = AddItem("btnExDoc", BoFormItemTypes.it_BUTTON);
            var btnExDocEdt = btnExDoc.Specific as Button;

            // Places the FCI, DI line, DI document and export buttons relative to the anchor; it
            // needs only the items, so their captions are set afterwards.
            SetLocationForDi(anchor, btnImpTax, btnIpDoc, btnExDoc, btTFci2);

            btTFci2Edt.Caption = _t.T("FCI");
            btnImpTaxEdt.Caption = _t.T("DILinha");
            btnIpDocEdt.Caption = _t.T("DIDocumento");
            btnExDocEdt.Caption = _t.T("Exportação");


            //Button Estorno
            var cmdEstorn = AddItem("cmdEstorn", BoFormItemTypes.it_BUTTON);
            var cmdEstornEdt = cmdEstorn.Specific as Button;

            cmdEstorn.Top = anchor.Top + 73;
            cmdEstorn.Left = 436;
            cmdEstorn.Width = 120;
            cmdEstorn.FromPane = 29;
            cmdEstorn.ToPane = 29;
            cmdEstornEdt.Caption = _t.T("Estornar");


            //Button Tp Emis
            var cmdTpEmis = AddItem("cmdTpEmis", BoFormItemTypes.it_BUTTON);
            var cmdTpEmisEdt = cmdTpEmis.Specific as Button;

            cmdTpEmis.Top = anchor.Top + 95;
            cmdTpEmis.Left = 436;
            cmdTpEmis.Width = 120;
            cmdTpEmis.FromPane = 29;
            cmdTpEmis.ToPane = 29;
            cmdTpEmisEdt.Caption = _t.T("TipoEmissao");

            //Button Email
            var btnEmail = AddItem("btnEmail", BoFormItemTypes.it_BUTTON);
            var btnEmailEdt = btnEmail.Specific as Button;

            btnEmail.Top = anchor.Top + 117;
            btnEmail.Left = 436;
            btnEmail.Width = 120;
            btnEmail.FromPane = 29;
            btnEmail.ToPane = 29;
            btnEmailEdt.Caption = _t.T("EnviarEmail");



            //XML Button
            var cmdViewXml = AddItem("cmdViewXml", BoFormItemTypes.it_BUTTON_COMBO);
            var cmdViewXmlc = (ButtonCombo)cmdViewXml.Specific;
            cmdViewXmlc.ExpandType = BoExpandType.et_ValueDescription;
            // Five entries, one per kind of XML to view, keyed by constants and shown by
            // translated description.
            cmdViewXmlc.ValidValues.Add(COMB_BOX_VALUE_XML_ENVIO, _t.T("DescricaoXmlEnvio"));
            cmdViewXmlc.ValidValues.Add(COMB_BOX_VALUE_XML_CANCELAMENTO, _t.T("DescricaoXmlCancelamento"));
            cmdViewXmlc.ValidValues.Add(COMB_BOX_VALUE_XML_ESTORNO, _t.T("DescricaoXmlEstorno"));
            cmdViewXmlc.ValidValues.Add(COMB_BOX_VALUE_XML_SEFAZ, _t.T("DescricaoXmlSEFAZ"));
            cmdViewXmlc.ValidValues.Add(COMB_BOX_VALUE_XML_INUTILIZACAO, _t.T("DescricaoXmlInutilizacao"));


            // Opening an XML view is not an edit, so the form mode must stay as it is.
            cmdViewXml.AffectsFormMode = false;
            cmdViewXml.Top = anchor.Top + 139;
            cmdViewXml.Left = 436;
            cmdViewXml.Width = 120;
            cmdViewXml.FromPane = 29;
            cmdViewXml.ToPane = 29;
            cmdViewXmlc.Caption = _t.T("VisualizarXml");


            //Add component para IndDest operacao interestadual
            var lblOperac = AddItem("lblOperac", BoFormItemTypes.it_STATIC);
            var lblOperacEdt = (StaticText)lblOperac.Specific;

            lblOperac.Top = anchor.Top + 183;
            lblOperac.Left = 16;
            lblOperac.Width = 100;
            lblOperac.FromPane = 29;
            lblOperac.ToPane = 29;
            lblOperacEdt.Caption = _t.T("DestinoOperacao");

            var cmbOperac = AddItem("cmbOperac", BoFormItemTypes.it_COMBO_BOX);

            // Kept in a field rather than a local, so the combo stays reachable after this method
            // returns; it is created with no valid values.
            _targetOperationComboBox = cmbOperac.Specific as ComboBox;
            FormBind.DataSources.UserDataSources.Add("m_lOpera", BoDataType.dt_SHORT_TEXT, 50);

            // Uses the same fixed +183 offset as its label instead of copying the label's Top, so
            // both lines must change together if the row moves.
            cmbOperac.Top = anchor.Top + 183;
            cmbOperac.Left = 146;
            cmbOperac.Width = 165;
            cmbOperac.FromPane = 29;
            cmbOperac.ToPane = 29;

            cmbOperac.DisplayDesc = true;

            _targetOperationComboBox.DataBind.SetBound(true, string.Empty, "m_lOpera");
            lblOperac.LinkTo = cmbOperac.UniqueID;
        }

        #endregion
    }
}
