/*
 * A dialog that adds or edits one SettingRelevanceIndicator record for a company. The constructor
 * stores the company id, the record (or creates a new one when null), the last order number and
 * the mode. It then wires the search lookups, maps field names to controls in _bind, and copies
 * the record into the controls. On OK, the form either closes (find mode) or validates CST, copies
 * the controls back into the record through FillClass, and calls Add or Update. Most lookups point
 * their table at the company's database again before each search, so results follow the current
 * CompanyId.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Nampula.DI;
using Nampula.UI;
using InvoiceOne.DI;
using Nampula.DI.B1.Itens;

using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;

using InvoiceOne.DI.Settings;

using Nampula.DI.B1.Usages;

using Nampula.DI.SqlDialects;
using Nampula.DI.B1.BusinessPartners;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Settings
{
    public class NovoBeneficioFiscalForm : Nampula.UI.Form
    {
        /// <summary>
        /// Company the record belongs to. FillClass stamps it on the record, the lookups use it to
        /// find the company database, and GetEntidadeSelecionada rejects zero.
        /// </summary>
        private int CompanyId;
        private readonly SettingService _settService = new SettingService();

        /// <summary>
        /// Order value of the last existing record. In add mode, VerificaOrdem derives the new
        /// OrderId from it.
        /// </summary>
        private int lastOrder;
        /// <summary>
        /// Maps SettingRelevanceIndicator field names to the controls that show them. Only controls
        /// added here are loaded by FillControls or saved by FillClass. Dictionary.Add throws on a
        /// duplicate key, so SetBinds must run only once.
        /// </summary>
        private readonly Dictionary<string, Control> _bind = new Dictionary<string, Control>();

        public NovoBeneficioFiscalForm(int idCompany,
            SettingRelevanceIndicator settingRelevanceIndicator
            , int lastValueOrder, BoFormMode pMode
            )
        {
            // The order of these steps matters. FormatarControles replaces a null record before
            // FillControls reads it, and SetBinds must fill _bind before FillControls walks it.
            InitializeComponent();
            CompanyId = idCompany;
            lastOrder = lastValueOrder;

            FormMode = pMode;
            EscalaRelevanete = settingRelevanceIndicator;
            FormatarControles();
            SetBinds();
            FillControls();
            UpdateFormMode(btnOk, pMode);
        }

        /// <summary>
        /// The record being edited. FillControls, FillClass, Save and VerificaOrdem all read or
        /// write this one instance.
        /// </summary>
        SettingRelevanceIndicator EscalaRelevanete { get; set; }



        private void FormatarControles()
        {
            // A null record means a new entry, so an empty object is created and add mode has
            // something to bind to.
            if (EscalaRelevanete == null)
            {
                EscalaRelevanete = DBInvOne.CreateObject<SettingRelevanceIndicator>();
            }

            FormatarChoose();
            var db = new DBInvOne();
            this.cboEscalaRelevante.FillValues<ScaleRelevance
               , ScaleRelevanceEnum
               >(db, ScaleRelevanceEnum.NenhumSelecionado);

        }

        /// <summary>
        /// Several bound controls are not the ones the lookups write to. Utilizacao is read from
        /// txtUtilizacao, not utilizacaoEdit. Controls left out of this map, such as txtCST,
        /// txtNcm, codImpostoTxt and FontProductTxt, are never saved.
        /// </summary>
        private void SetBinds()
        {
            _bind.Add(SettingRelevanceIndicator.FieldsName.ItemCode, txtCodigoItem);
            _bind.Add(SettingRelevanceIndicator.FieldsName.ItemName, descricaoEdit);
            _bind.Add(SettingRelevanceIndicator.FieldsName.EscalaRelevante, cboEscalaRelevante);
            _bind.Add(SettingRelevanceIndicator.FieldsName.CnpjFabricante, txtCNPJ_Fabricante);
            _bind.Add(SettingRelevanceIndicator.FieldsName.CardCode, codigoFabricanteEdit);
            _bind.Add(SettingRelevanceIndicator.FieldsName.BeneficiarioFiscalCode, txtCodigoBenFiscalUf);
            _bind.Add(SettingRelevanceIndicator.FieldsName.Utilizacao, txtUtilizacao);
            _bind.Add(SettingRelevanceIndicator.FieldsName.IndCst, cstEdit);
            _bind.Add(SettingRelevanceIndicator.FieldsName.CodigoCfop, txtCFOP);
            _bind.Add(SettingRelevanceIndicator.FieldsName.NcmCode, ncmEdit);
            _bind.Add(SettingRelevanceIndicator.FieldsName.CodImposto, codImpostoEdit);
            _bind.Add(SettingRelevanceIndicator.FieldsName.ProductFont, FontProductEdit);
        }

        /// <summary>
        /// CompanyId is not a bound key, so it is set directly before the bound values are copied
        /// in.
        /// </summary>
        private void FillClass()
        {

            EscalaRelevanete.CompanyId = CompanyId;
            _bind.FillClass(EscalaRelevanete);
        }

        private void FillControls()
        {
            _bind.FillControls(EscalaRelevanete);
        }

        /// <summary>
        /// Builds six ChooseFromListHelper lookups, each tying two controls to a TableQuery with
        /// two field names and a title. One try block covers all of them, so an exception in any
        /// step shows an error and leaves every later lookup unwired.
        /// </summary>
        private void FormatarChoose()
        {

            try
            {
                var itens = new Item(Program.GetCompanyDb());
                var q = new TableQuery(itens, true, "T0");
                // Limits the item search to rows whose ItemClass equals 2.
                q.Where.Add(new QueryParam(itens.Collumns[Item.FieldsName.ItemClass], 2));
                var chooseItem = new ChooseFromListHelper(txtCodigoItem, descricaoEdit,
                    q, Item.FieldsName.ItemCode, Item.FieldsName.ItemName, "Pesquisa de Itens")
                {
                    VisbleColumns =
                    {
                        Item.FieldsName.ItemCode,
                        Item.FieldsName.ItemName
                    }
                };
                // Before each search the Item table's DBName is taken from the company's settings,
                // overriding the Program.GetCompanyDb() value used at construction.
                chooseItem.BeforeTryGetRecord += (s, e) =>
                {
                    var db = _settService.GetSettingByCompanyId(CompanyId);
                    itens.DBName = db.CompanyDb;
                };
                // If the chosen record lacks either column, the error is shown and e.Cancel
                // rejects the selection, so the controls keep their earlier values.
                chooseItem.AfterTryGetRecord += (s, e) =>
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

                // GetTableQuerForBp runs here during setup. With CompanyId 0 it throws, the outer
                // catch shows the message, and the CST, usage, NCM, tax code and product source
                // lookups are never created.
                var bpQuery = GetTableQuerForBp();
                var chooseClienteBP = new ChooseFromListHelper(txtCodigoFabricante,
                    codigoFabricanteEdit, bpQuery
                     , BusinessPartner.FieldsName.CardName
                     , BusinessPartner.FieldsName.CardCode, "Selecionar Parceiro")
                {
                    VisbleColumns =
                    {
                        BusinessPartner.FieldsName.CardCode,
                        BusinessPartner.FieldsName.CardName,
                        BusinessPartnerFiscalID.FieldsName.TaxId0,
                        BusinessPartnerFiscalID.FieldsName.TaxId4,
                    }
                };
                // The partner query is rebuilt before every search instead of relying on the one
                // built here.
                chooseClienteBP.BeforeTryGetRecord += ChooseParceiroBeforeTryGetRecord;
                chooseClienteBP.AfterTryGetRecord += ChooseParceiroAfterTryGetRecord;


                var cst = DBInvOne.CreateObject<SettingCst>();
                var queryCst = new TableQuery(cst, false);
                var choose = new ChooseFromListHelper(txtCST,
                    cstEdit, queryCst, SettingCst.FieldsName.Situation,
                    SettingCst.FieldsName.Code, "Procurar por CST's")
                {
                    VisbleColumns =
                    {
                        SettingCst.FieldsName.Code,
                        SettingCst.FieldsName.Situation
                    }
                };
                // This handler is attached to AfterTryGetRecord. It writes the chosen code into
                // cstEdit, the control ValidaCampos requires to be non-empty.
                choose.AfterTryGetRecord += ChooseCstIcmsBeforeTryGetRecord;

                var usages = new Usage(Program.GetCompanyDb());
                var queryUsage = new TableQuery(usages, true, "T0");
                var chooseUsage = new ChooseFromListHelper(txtUtilizacao,
                    utilizacaoEdit, queryUsage, Usage.FieldsName.ID,
                    Usage.FieldsName.Usage, "Selecionar uma Utilização")
                {
                    VisbleColumns =
                    {
                        Usage.FieldsName.ID,
                        Usage.FieldsName.Usage
                    }
                };
                chooseUsage.AfterTryGetRecord += ChooseUtilizacaoAfterTryGetRecord;
                // Same database re-pointing as the item lookup, applied to the Usage table.
                chooseUsage.BeforeTryGetRecord += (s, e) =>
                {
                    var db = _settService.GetSettingByCompanyId(CompanyId);
                    usages.DBName = db.CompanyDb;
                };

                var ncmCode = new NCMCode(Program.GetCompanyDb());
                var querNcm = new TableQuery(ncmCode, false);
                var chooseNcm = new ChooseFromListHelper(txtNcm, ncmEdit,
                    querNcm, NCMCode.FieldsName.Descrip, NCMCode.FieldsName.NcmCode,
                    "Pesquisa de NCM")
                {
                    VisbleColumns =
                    {
                        NCMCode.FieldsName.NcmCode,
                        NCMCode.FieldsName.Descrip
                    }
                };
                chooseNcm.AfterTryGetRecord += ChooseNcmOnAfterTryGetRecord;
                // Same database re-pointing, applied to the NCM table.
                chooseNcm.BeforeTryGetRecord += (s, e) =>
                {
                    var db = _settService.GetSettingByCompanyId(CompanyId);
                    ncmCode.DBName = db.CompanyDb;
                };
                // The tax code and product source lookups have no BeforeTryGetRecord handler, so
                // they keep the database given at construction.
                var codTaxCode = new Nampula.DI.B1.SalesTaxCode.TaxCode(Program.GetCompanyDb());
                var queryCodTaxCode = new TableQuery(codTaxCode, false);
                var chooseCodImposto = new ChooseFromListHelper(codImpostoTxt, codImpostoEdit,
                    queryCodTaxCode, Nampula.DI.B1.SalesTaxCode.TaxCode.FieldsName.Name,
                    Nampula.DI.B1.SalesTaxCode.TaxCode.FieldsName.Code, "Código do Imposto")
                {
                    VisbleColumns =
                    {
                        Nampula.DI.B1.SalesTaxCode.TaxCode.FieldsName.Name,
                        Nampula.DI.B1.SalesTaxCode.TaxCode.FieldsName.Code
                    }
                };
                chooseCodImposto.AfterTryGetRecord += ChooseCodImpostoTryGetRecord;

                var productSourceCode = new ProductSourceCode()
                {
                    DBName = Program.GetCompanyDb(),
                };
                var querProductSourceCodeCode = new TableQuery(productSourceCode, false);
                var chooseProductSourceCode = new ChooseFromListHelper(FontProductTxt, FontProductEdit,
                    querProductSourceCodeCode, ProductSourceCode.FieldsName.Desc,
                    ProductSourceCode.FieldsName.Code, "Código do Imposto")
                {
 
                };
                var aaa = SqlDialectFactory.Generator.GetSelectStatment(chooseProductSourceCode.Query);
                chooseCodImposto.VisbleColumns.Add(ProductSourceCode.FieldsName.Code);
                chooseCodImposto.VisbleColumns.Add(ProductSourceCode.FieldsName.Desc);


                // Only the Code column is written back; Desc is not copied to any control.
                chooseProductSourceCode.AfterTryGetRecord += ChooseProductSoruceTryGetRecord;

            }

            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Copies the chosen tax code into codImpostoEdit. Errors are shown but, unlike the item
        /// lookup, the selection is not cancelled.
        /// </summary>
        private void ChooseCodImpostoTryGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                codImpostoEdit.EditValue = e.Record[Nampula.DI.B1.SalesTaxCode.TaxCode.FieldsName.Code].To<string>();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void ChooseProductSoruceTryGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                FontProductEdit.EditValue = e.Record[ProductSourceCode.FieldsName.Code].To<string>();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void ChooseNcmOnAfterTryGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                ncmEdit.EditValue = e.Record[NCMCode.FieldsName.NcmCode].To<string>();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Find mode closes with OK without saving. Update mode asks for confirmation, and
        /// answering No leaves the form open and unchanged. In both update and add, an exception
        /// from ValidaCampos or Save reaches the catch, so the mode is not switched.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (FormMode == BoFormMode.fm_FIND_MODE)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }
                if (FormMode == BoFormMode.fm_UPDATE_MODE)
                {
                    if (MessageBox("Deseja salvar as alterações ?",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        return;
                    ValidaCampos();
                    Save();
                    UpdateFormMode(btnOk, BoFormMode.fm_FIND_MODE);
                }
                // This is a separate if, not an else. A form in update mode runs only the update
                // branch.
                if (FormMode == BoFormMode.fm_ADD_MODE)
                {
                    ValidaCampos();
                    Save();
                    UpdateFormMode(btnOk, BoFormMode.fm_FIND_MODE);
                }

            }
            catch (Exception ei)
            {

                ShowMessageError(ei);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Builds a distinct query of business partners (T1) joined to fiscal IDs (T2). The join
        /// requires matching CardCode, the ship-to address type and an empty Address. It returns
        /// CardCode, CardName, TaxId0 and TaxId4 from the selected entity's CompanyDb. Distinct
        /// collapses duplicate rows that the join can produce for one partner.
        /// </summary>
        private TableQuery GetTableQuerForBp()
        {
            var entidade = GetEntidadeSelecionada();
            var bp = new BusinessPartner(entidade.CompanyDb);
            var bpFiscalId = new BusinessPartnerFiscalID(entidade.CompanyDb);
            var query = new TableQuery(bp, false, "T1");
            var queryfiscalId = new TableQuery(bpFiscalId, false, "T2");

            query.Fields.Add(bp.Collumns[BusinessPartner.FieldsName.CardCode]);
            query.Fields.Add(bp.Collumns[BusinessPartner.FieldsName.CardName]);
            query.Fields.Add(bpFiscalId.Collumns[BusinessPartnerFiscalID.FieldsName.TaxId0]);
            query.Fields.Add(bpFiscalId.Collumns[BusinessPartnerFiscalID.FieldsName.TaxId4]);
            query.Distinct = true;
            var wh1 = new QueryParam(bp.Collumns[BusinessPartner.FieldsName.CardCode])
            {
                Value1Column = new QueryParam(bpFiscalId.Collumns[BusinessPartnerFiscalID.FieldsName.CardCode])
            };
            var wh2 = new QueryParam(bpFiscalId.Collumns[BusinessPartnerFiscalID.FieldsName.AddrType])
            {
                Value1 = AdresTypeClass.ToString(eAdresType.atShipTo)
            };
            var wh3 = new QueryParam(bpFiscalId.Collumns[BusinessPartnerFiscalID.FieldsName.Address])
            {
                Value1 = string.Empty
            };

            var whereCollection = new WhereCollection
            {
                wh1,
                wh2,
                wh3
            };

            query.Joins.Add(new Join(queryfiscalId, whereCollection));
            return query;
        }

        /// <summary>
        /// Fails fast when no company is set. Otherwise it loads the Entidade keyed by CompanyId
        /// under the "Empresa" key name; its CompanyDb drives the partner query.
        /// </summary>
        TaxOne.DI.Entidades.Entidade GetEntidadeSelecionada()
        {
            var empresa = CompanyId;
            if (empresa == 0)
            {
                throw new Exception("Selecione uma empresa.");
            }

            var entidade = TaxOne.DI.DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(empresa, "Empresa");
            return entidade;
        }

        /// <summary>
        /// Replacing the helper's query on each search picks up the current CompanyId. A sender
        /// that is not a ChooseFromListHelper is ignored.
        /// </summary>
        private void ChooseParceiroBeforeTryGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                var header = sender as ChooseFromListHelper;
                if (header == null)
                    return;
                var query = GetTableQuerForBp();
                header.Query = query;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }

        }

        /// <summary>
        /// TaxId0 fills the manufacturer CNPJ field. TaxId4 is shown in the list but not copied.
        /// </summary>
        private void ChooseParceiroAfterTryGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                codigoFabricanteEdit.Text = e.Record[BusinessPartner.FieldsName.CardCode].To<string>();
                txtCNPJ_Fabricante.Text = e.Record[BusinessPartnerFiscalID.FieldsName.TaxId0].To<string>();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void ChooseCstIcmsBeforeTryGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                cstEdit.Text = e.Record[SettingCst.FieldsName.Code].To<string>();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Writes the Usage column into utilizacaoEdit, which is not in _bind. The bound value
        /// comes from txtUtilizacao.
        /// </summary>
        private void ChooseUtilizacaoAfterTryGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                utilizacaoEdit.EditValue = e.Record[Usage.FieldsName.Usage].To<string>();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// FillClass runs first so the record holds the control values before Add or Update. The
        /// success message appears only when neither call throws; any exception is rethrown to
        /// btnOk_Click, which displays it.
        /// </summary>
        private void Save()
        {
            try
            {
                FillClass();
                if (FormMode == BoFormMode.fm_ADD_MODE)
                {
                    VerificaOrdem();

                    EscalaRelevanete.Add();
                }

                else
                {
                    // Forces Utilizacao to 0 on update when the usage display is blank,
                    // overwriting whatever FillClass copied from txtUtilizacao.
                    if (utilizacaoEdit.Text == "")
                    {
                        EscalaRelevanete.Utilizacao = 0;
                    }
                    EscalaRelevanete.Update();
                }


                ShowSucessfullMessage("Operação realizada com sucesso.");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// CST is the only field checked before saving. Every other field may be empty.
        /// </summary>
        private void ValidaCampos()
        {
            if (cstEdit.Text == string.Empty)
            {
                throw new Exception("O campo CST não pode estar vazio");
            }
        }

        /// <summary>
        /// Example: with lastOrder 0, OrderId becomes decimal.One converted to int, which is 1.
        /// With lastOrder 7, it becomes 8.
        /// </summary>
        private void VerificaOrdem()
        {
            if (FormMode == BoFormMode.fm_ADD_MODE)
            {
                if (lastOrder == 0)
                {
                    EscalaRelevanete.OrderId = decimal.One.To<int>();
                }
                else
                {
                    EscalaRelevanete.OrderId = lastOrder + 1;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Several pairs share a location: codigoFabricanteEdit with txtCodigoFabricante, cstEdit
        /// with txtCST, utilizacaoEdit with txtUtilizacao, and codImpostoEdit with codImpostoTxt.
        /// The button editors are added to Controls first, which puts them in front in WinForms
        /// z-order.
        /// </summary>
        private void InitializeComponent()
        {
            this.descricaoEdit = new Nampula.UI.EditTextButton();
            this.strPadrao = new Nampula.UI.StaticText();
            this.btnCancel = new Nampula.UI.Button();
            this.btnOk = new Nampula.UI.Button();
            this.strDadosTomador = new Nampula.UI.StaticText();
            this.codigoFabricanteEdit = new Nampula.UI.EditTextButton();
            this.strMunicipio = new Nampula.UI.StaticText();
            this.txtCodigoItem = new Nampula.UI.EditText();
            this.staticText2 = new Nampula.UI.StaticText();
            this.txtCNPJ_Fabricante = new Nampula.UI.EditText();
            this.staticText3 = new Nampula.UI.StaticText();
            this.txtCodigoBenFiscalUf = new Nampula.UI.EditText();
            this.staticText1 = new Nampula.UI.StaticText();
            this.utilizacaoEdit = new Nampula.UI.EditTextButton();
            this.staticText4 = new Nampula.UI.StaticText();
            this.cstEdit = new Nampula.UI.EditTextButton();
            this.staticText5 = new Nampula.UI.StaticText();
            this.txtCFOP = new Nampula.UI.EditText();
            this.staticText6 = new Nampula.UI.StaticText();
            this.cboEscalaRelevante = new Nampula.UI.ComboBox();
            this.txtCodigoFabricante = new Nampula.UI.EditText();
            this.txtCST = new Nampula.UI.EditText();
            this.txtUtilizacao = new Nampula.UI.EditText();
            this.lblNCM = new Nampula.UI.StaticText();
            this.ncmEdit = new Nampula.UI.EditTextButton();
            this.txtNcm = new Nampula.UI.EditText();
            this.staticText7 = new Nampula.UI.StaticText();
            this.codImpostoEdit = new Nampula.UI.EditTextButton();
            this.codImpostoTxt = new Nampula.UI.EditText();
            this.FontProduct = new Nampula.UI.StaticText();
            this.FontProductEdit = new Nampula.UI.EditTextButton();
            this.FontProductTxt = new Nampula.UI.EditText();
            ((System.ComponentModel.ISupportInitialize)(this.descricaoEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.codigoFabricanteEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCodigoItem.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCNPJ_Fabricante.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCodigoBenFiscalUf.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.utilizacaoEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cstEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCFOP.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboEscalaRelevante.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCodigoFabricante.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCST.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUtilizacao.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ncmEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNcm.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.codImpostoEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.codImpostoTxt.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FontProductEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FontProductTxt.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // descricaoEdit
            // 
            this.descricaoEdit.DataSourceInformation = null;
            this.descricaoEdit.Location = new System.Drawing.Point(255, 12);
            this.descricaoEdit.Name = "descricaoEdit";
            this.descricaoEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.descricaoEdit.Properties.Appearance.Options.UseFont = true;
            this.descricaoEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.descricaoEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.descricaoEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.descricaoEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.descricaoEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.descricaoEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.descricaoEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.descricaoEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.descricaoEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.descricaoEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.descricaoEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.descricaoEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.descricaoEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.descricaoEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.descricaoEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.descricaoEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.descricaoEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.descricaoEdit.Properties.AutoHeight = false;
            this.descricaoEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.descricaoEdit.Properties.DisplayFormat.FormatString = "n0";
            this.descricaoEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.descricaoEdit.Properties.EditFormat.FormatString = "n0";
            this.descricaoEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.descricaoEdit.Size = new System.Drawing.Size(378, 17);
            this.descricaoEdit.TabIndex = 2;
            // 
            // strPadrao
            // 
            this.strPadrao.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.strPadrao.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.strPadrao.LinkedTo = null;
            this.strPadrao.Location = new System.Drawing.Point(12, 32);
            this.strPadrao.Name = "strPadrao";
            this.strPadrao.Size = new System.Drawing.Size(0, 17);
            this.strPadrao.TabIndex = 70;
            this.strPadrao.Text = "Escala Relevante";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCancel.Location = new System.Drawing.Point(93, 139);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 67;
            this.btnCancel.Text = "&Cancelar";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOk.Location = new System.Drawing.Point(12, 139);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 68;
            this.btnOk.Text = "&Atualizar";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // strDadosTomador
            // 
            this.strDadosTomador.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.strDadosTomador.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.strDadosTomador.LinkedTo = this.codigoFabricanteEdit;
            this.strDadosTomador.Location = new System.Drawing.Point(9, 58);
            this.strDadosTomador.Name = "strDadosTomador";
            this.strDadosTomador.Size = new System.Drawing.Size(124, 17);
            this.strDadosTomador.TabIndex = 64;
            this.strDadosTomador.Text = "Código do Parceiro";
            // 
            // codigoFabricanteEdit
            // 
            this.codigoFabricanteEdit.DataSourceInformation = null;
            this.codigoFabricanteEdit.Location = new System.Drawing.Point(133, 58);
            this.codigoFabricanteEdit.Name = "codigoFabricanteEdit";
            this.codigoFabricanteEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.codigoFabricanteEdit.Properties.Appearance.Options.UseFont = true;
            this.codigoFabricanteEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.codigoFabricanteEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.codigoFabricanteEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.codigoFabricanteEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.codigoFabricanteEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.codigoFabricanteEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.codigoFabricanteEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.codigoFabricanteEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.codigoFabricanteEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.codigoFabricanteEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.codigoFabricanteEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.codigoFabricanteEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.codigoFabricanteEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.codigoFabricanteEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.codigoFabricanteEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.codigoFabricanteEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.codigoFabricanteEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.codigoFabricanteEdit.Properties.AutoHeight = false;
            this.codigoFabricanteEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.codigoFabricanteEdit.Properties.DisplayFormat.FormatString = "n0";
            this.codigoFabricanteEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.codigoFabricanteEdit.Properties.EditFormat.FormatString = "n0";
            this.codigoFabricanteEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.codigoFabricanteEdit.Size = new System.Drawing.Size(116, 17);
            this.codigoFabricanteEdit.TabIndex = 5;
            // 
            // strMunicipio
            // 
            this.strMunicipio.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.strMunicipio.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.strMunicipio.LinkedTo = this.txtCodigoItem;
            this.strMunicipio.Location = new System.Drawing.Point(9, 12);
            this.strMunicipio.Name = "strMunicipio";
            this.strMunicipio.Size = new System.Drawing.Size(124, 17);
            this.strMunicipio.TabIndex = 62;
            this.strMunicipio.Text = "Código do Item ";
            // 
            // txtCodigoItem
            // 
            this.txtCodigoItem.DataSourceInformation = null;
            this.txtCodigoItem.Location = new System.Drawing.Point(133, 12);
            this.txtCodigoItem.Name = "txtCodigoItem";
            this.txtCodigoItem.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCodigoItem.Properties.Appearance.Options.UseFont = true;
            this.txtCodigoItem.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCodigoItem.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCodigoItem.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCodigoItem.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCodigoItem.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCodigoItem.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCodigoItem.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCodigoItem.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCodigoItem.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCodigoItem.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCodigoItem.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCodigoItem.Properties.AutoHeight = false;
            this.txtCodigoItem.Properties.DisplayFormat.FormatString = "n0";
            this.txtCodigoItem.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCodigoItem.Properties.EditFormat.FormatString = "n0";
            this.txtCodigoItem.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCodigoItem.Size = new System.Drawing.Size(116, 17);
            this.txtCodigoItem.TabIndex = 12;
            // 
            // staticText2
            // 
            this.staticText2.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText2.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.staticText2.LinkedTo = this.txtCNPJ_Fabricante;
            this.staticText2.Location = new System.Drawing.Point(273, 58);
            this.staticText2.Name = "staticText2";
            this.staticText2.Size = new System.Drawing.Size(241, 17);
            this.staticText2.TabIndex = 10089;
            this.staticText2.Text = "CNPJ do Fabricante da Mercadoria";
            // 
            // txtCNPJ_Fabricante
            // 
            this.txtCNPJ_Fabricante.DataSourceInformation = null;
            this.txtCNPJ_Fabricante.Location = new System.Drawing.Point(514, 58);
            this.txtCNPJ_Fabricante.Name = "txtCNPJ_Fabricante";
            this.txtCNPJ_Fabricante.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCNPJ_Fabricante.Properties.Appearance.Options.UseFont = true;
            this.txtCNPJ_Fabricante.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCNPJ_Fabricante.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCNPJ_Fabricante.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCNPJ_Fabricante.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCNPJ_Fabricante.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCNPJ_Fabricante.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCNPJ_Fabricante.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCNPJ_Fabricante.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCNPJ_Fabricante.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCNPJ_Fabricante.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCNPJ_Fabricante.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCNPJ_Fabricante.Properties.AutoHeight = false;
            this.txtCNPJ_Fabricante.Properties.DisplayFormat.FormatString = "n0";
            this.txtCNPJ_Fabricante.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCNPJ_Fabricante.Properties.EditFormat.FormatString = "n0";
            this.txtCNPJ_Fabricante.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCNPJ_Fabricante.Size = new System.Drawing.Size(119, 17);
            this.txtCNPJ_Fabricante.TabIndex = 6;
            // 
            // staticText3
            // 
            this.staticText3.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText3.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.staticText3.LinkedTo = this.txtCodigoBenFiscalUf;
            this.staticText3.Location = new System.Drawing.Point(270, 35);
            this.staticText3.Name = "staticText3";
            this.staticText3.Size = new System.Drawing.Size(244, 17);
            this.staticText3.TabIndex = 10092;
            this.staticText3.Text = "Codigo de Beneficio Fiscal na UF aplicada ao item";
            // 
            // txtCodigoBenFiscalUf
            // 
            this.txtCodigoBenFiscalUf.DataSourceInformation = null;
            this.txtCodigoBenFiscalUf.Location = new System.Drawing.Point(514, 35);
            this.txtCodigoBenFiscalUf.Name = "txtCodigoBenFiscalUf";
            this.txtCodigoBenFiscalUf.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCodigoBenFiscalUf.Properties.Appearance.Options.UseFont = true;
            this.txtCodigoBenFiscalUf.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCodigoBenFiscalUf.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCodigoBenFiscalUf.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCodigoBenFiscalUf.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCodigoBenFiscalUf.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCodigoBenFiscalUf.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCodigoBenFiscalUf.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCodigoBenFiscalUf.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCodigoBenFiscalUf.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCodigoBenFiscalUf.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCodigoBenFiscalUf.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCodigoBenFiscalUf.Properties.AutoHeight = false;
            this.txtCodigoBenFiscalUf.Properties.DisplayFormat.FormatString = "n0";
            this.txtCodigoBenFiscalUf.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCodigoBenFiscalUf.Properties.EditFormat.FormatString = "n0";
            this.txtCodigoBenFiscalUf.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCodigoBenFiscalUf.Size = new System.Drawing.Size(119, 17);
            this.txtCodigoBenFiscalUf.TabIndex = 4;
            // 
            // staticText1
            // 
            this.staticText1.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText1.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.staticText1.LinkedTo = this.utilizacaoEdit;
            this.staticText1.Location = new System.Drawing.Point(9, 81);
            this.staticText1.Name = "staticText1";
            this.staticText1.Size = new System.Drawing.Size(124, 17);
            this.staticText1.TabIndex = 10092;
            this.staticText1.Text = "Utilização";
            // 
            // utilizacaoEdit
            // 
            this.utilizacaoEdit.DataSourceInformation = null;
            this.utilizacaoEdit.Location = new System.Drawing.Point(133, 81);
            this.utilizacaoEdit.Name = "utilizacaoEdit";
            this.utilizacaoEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.utilizacaoEdit.Properties.Appearance.Options.UseFont = true;
            this.utilizacaoEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.utilizacaoEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.utilizacaoEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.utilizacaoEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.utilizacaoEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.utilizacaoEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.utilizacaoEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.utilizacaoEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.utilizacaoEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.utilizacaoEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.utilizacaoEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.utilizacaoEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.utilizacaoEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.utilizacaoEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.utilizacaoEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.utilizacaoEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.utilizacaoEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.utilizacaoEdit.Properties.AutoHeight = false;
            this.utilizacaoEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.utilizacaoEdit.Properties.DisplayFormat.FormatString = "n0";
            this.utilizacaoEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.utilizacaoEdit.Properties.EditFormat.FormatString = "n0";
            this.utilizacaoEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.utilizacaoEdit.Size = new System.Drawing.Size(116, 17);
            this.utilizacaoEdit.TabIndex = 7;
            // 
            // staticText4
            // 
            this.staticText4.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText4.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.staticText4.LinkedTo = this.cstEdit;
            this.staticText4.Location = new System.Drawing.Point(273, 81);
            this.staticText4.Name = "staticText4";
            this.staticText4.Size = new System.Drawing.Size(44, 17);
            this.staticText4.TabIndex = 10092;
            this.staticText4.Text = "CST";
            // 
            // cstEdit
            // 
            this.cstEdit.DataSourceInformation = null;
            this.cstEdit.Location = new System.Drawing.Point(317, 81);
            this.cstEdit.Name = "cstEdit";
            this.cstEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.cstEdit.Properties.Appearance.Options.UseFont = true;
            this.cstEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.cstEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.cstEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.cstEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.cstEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.cstEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.cstEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.cstEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.cstEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.cstEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.cstEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.cstEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.cstEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.cstEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cstEdit.Properties.AutoHeight = false;
            this.cstEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.cstEdit.Properties.DisplayFormat.FormatString = "n0";
            this.cstEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.cstEdit.Properties.EditFormat.FormatString = "n0";
            this.cstEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.cstEdit.Size = new System.Drawing.Size(95, 17);
            this.cstEdit.TabIndex = 8;
            // 
            // staticText5
            // 
            this.staticText5.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText5.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.staticText5.LinkedTo = this.txtCFOP;
            this.staticText5.Location = new System.Drawing.Point(422, 81);
            this.staticText5.Name = "staticText5";
            this.staticText5.Size = new System.Drawing.Size(92, 17);
            this.staticText5.TabIndex = 10092;
            this.staticText5.Text = "CFOP";
            // 
            // txtCFOP
            // 
            this.txtCFOP.DataSourceInformation = null;
            this.txtCFOP.Location = new System.Drawing.Point(514, 81);
            this.txtCFOP.Name = "txtCFOP";
            this.txtCFOP.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCFOP.Properties.Appearance.Options.UseFont = true;
            this.txtCFOP.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCFOP.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCFOP.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCFOP.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCFOP.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCFOP.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCFOP.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCFOP.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCFOP.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCFOP.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCFOP.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCFOP.Properties.AutoHeight = false;
            this.txtCFOP.Properties.DisplayFormat.FormatString = "n0";
            this.txtCFOP.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCFOP.Properties.EditFormat.FormatString = "n0";
            this.txtCFOP.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCFOP.Size = new System.Drawing.Size(119, 17);
            this.txtCFOP.TabIndex = 9;
            // 
            // staticText6
            // 
            this.staticText6.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText6.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.staticText6.LinkedTo = this.cboEscalaRelevante;
            this.staticText6.Location = new System.Drawing.Point(9, 35);
            this.staticText6.Name = "staticText6";
            this.staticText6.Size = new System.Drawing.Size(124, 17);
            this.staticText6.TabIndex = 72;
            this.staticText6.Text = "Escala Relevante";
            // 
            // cboEscalaRelevante
            // 
            this.cboEscalaRelevante.DataSourceInformation = null;
            this.cboEscalaRelevante.Location = new System.Drawing.Point(133, 35);
            this.cboEscalaRelevante.Name = "cboEscalaRelevante";
            this.cboEscalaRelevante.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.cboEscalaRelevante.Properties.Appearance.Options.UseFont = true;
            this.cboEscalaRelevante.Properties.AutoHeight = false;
            this.cboEscalaRelevante.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboEscalaRelevante.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cboEscalaRelevante.ShowTextCombo = Nampula.UI.eShowTextCombo.Description;
            this.cboEscalaRelevante.Size = new System.Drawing.Size(116, 17);
            this.cboEscalaRelevante.TabIndex = 3;
            this.cboEscalaRelevante.ValueAlign = Nampula.UI.eValueAlign.Left;
            // 
            // txtCodigoFabricante
            // 
            this.txtCodigoFabricante.DataSourceInformation = null;
            this.txtCodigoFabricante.Location = new System.Drawing.Point(133, 58);
            this.txtCodigoFabricante.Name = "txtCodigoFabricante";
            this.txtCodigoFabricante.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.txtCodigoFabricante.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCodigoFabricante.Properties.Appearance.Options.UseBackColor = true;
            this.txtCodigoFabricante.Properties.Appearance.Options.UseFont = true;
            this.txtCodigoFabricante.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCodigoFabricante.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCodigoFabricante.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCodigoFabricante.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCodigoFabricante.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCodigoFabricante.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCodigoFabricante.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCodigoFabricante.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCodigoFabricante.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCodigoFabricante.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCodigoFabricante.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCodigoFabricante.Properties.AutoHeight = false;
            this.txtCodigoFabricante.Properties.DisplayFormat.FormatString = "n0";
            this.txtCodigoFabricante.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCodigoFabricante.Properties.EditFormat.FormatString = "n0";
            this.txtCodigoFabricante.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCodigoFabricante.Size = new System.Drawing.Size(96, 17);
            this.txtCodigoFabricante.TabIndex = 8;
            // 
            // txtCST
            // 
            this.txtCST.DataSourceInformation = null;
            this.txtCST.Location = new System.Drawing.Point(317, 81);
            this.txtCST.Name = "txtCST";
            this.txtCST.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.txtCST.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtCST.Properties.Appearance.Options.UseBackColor = true;
            this.txtCST.Properties.Appearance.Options.UseFont = true;
            this.txtCST.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCST.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtCST.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCST.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtCST.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtCST.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtCST.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtCST.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtCST.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtCST.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtCST.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtCST.Properties.AutoHeight = false;
            this.txtCST.Properties.DisplayFormat.FormatString = "n0";
            this.txtCST.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCST.Properties.EditFormat.FormatString = "n0";
            this.txtCST.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtCST.Size = new System.Drawing.Size(57, 17);
            this.txtCST.TabIndex = 8;
            // 
            // txtUtilizacao
            // 
            this.txtUtilizacao.DataSourceInformation = null;
            this.txtUtilizacao.Location = new System.Drawing.Point(133, 81);
            this.txtUtilizacao.Name = "txtUtilizacao";
            this.txtUtilizacao.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.txtUtilizacao.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtUtilizacao.Properties.Appearance.Options.UseBackColor = true;
            this.txtUtilizacao.Properties.Appearance.Options.UseFont = true;
            this.txtUtilizacao.Properties.Appearance.Options.UseTextOptions = true;
            this.txtUtilizacao.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtUtilizacao.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtUtilizacao.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtUtilizacao.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtUtilizacao.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtUtilizacao.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtUtilizacao.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtUtilizacao.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtUtilizacao.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtUtilizacao.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtUtilizacao.Properties.AutoHeight = false;
            this.txtUtilizacao.Properties.DisplayFormat.FormatString = "n0";
            this.txtUtilizacao.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtUtilizacao.Properties.EditFormat.FormatString = "n0";
            this.txtUtilizacao.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtUtilizacao.Size = new System.Drawing.Size(96, 17);
            this.txtUtilizacao.TabIndex = 8;
            // 
            // lblNCM
            // 
            this.lblNCM.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNCM.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.lblNCM.LinkedTo = this.ncmEdit;
            this.lblNCM.Location = new System.Drawing.Point(12, 104);
            this.lblNCM.Name = "lblNCM";
            this.lblNCM.Size = new System.Drawing.Size(121, 17);
            this.lblNCM.TabIndex = 10092;
            this.lblNCM.Text = "NCM";
            // 
            // ncmEdit
            // 
            this.ncmEdit.DataSourceInformation = null;
            this.ncmEdit.Location = new System.Drawing.Point(133, 104);
            this.ncmEdit.Name = "ncmEdit";
            this.ncmEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.ncmEdit.Properties.Appearance.Options.UseFont = true;
            this.ncmEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.ncmEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ncmEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.ncmEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.ncmEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.ncmEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.ncmEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ncmEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.ncmEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.ncmEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.ncmEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.ncmEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ncmEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.ncmEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.ncmEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.ncmEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.ncmEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ncmEdit.Properties.AutoHeight = false;
            this.ncmEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.ncmEdit.Properties.DisplayFormat.FormatString = "n0";
            this.ncmEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.ncmEdit.Properties.EditFormat.FormatString = "n0";
            this.ncmEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.ncmEdit.Size = new System.Drawing.Size(116, 17);
            this.ncmEdit.TabIndex = 10;
            // 
            // txtNcm
            // 
            this.txtNcm.DataSourceInformation = null;
            this.txtNcm.Location = new System.Drawing.Point(185, 104);
            this.txtNcm.Name = "txtNcm";
            this.txtNcm.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.txtNcm.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.txtNcm.Properties.Appearance.Options.UseBackColor = true;
            this.txtNcm.Properties.Appearance.Options.UseFont = true;
            this.txtNcm.Properties.Appearance.Options.UseTextOptions = true;
            this.txtNcm.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.txtNcm.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtNcm.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtNcm.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtNcm.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.txtNcm.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtNcm.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtNcm.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.txtNcm.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtNcm.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtNcm.Properties.AutoHeight = false;
            this.txtNcm.Properties.DisplayFormat.FormatString = "n0";
            this.txtNcm.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtNcm.Properties.EditFormat.FormatString = "n0";
            this.txtNcm.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtNcm.Size = new System.Drawing.Size(57, 17);
            this.txtNcm.TabIndex = 10093;
            // 
            // staticText7
            // 
            this.staticText7.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.staticText7.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.staticText7.LinkedTo = this.codImpostoEdit;
            this.staticText7.Location = new System.Drawing.Point(270, 107);
            this.staticText7.Name = "staticText7";
            this.staticText7.Size = new System.Drawing.Size(244, 17);
            this.staticText7.TabIndex = 10092;
            this.staticText7.Text = "Código do  Imposto";
            // 
            // codImpostoEdit
            // 
            this.codImpostoEdit.DataSourceInformation = null;
            this.codImpostoEdit.Location = new System.Drawing.Point(514, 107);
            this.codImpostoEdit.Name = "codImpostoEdit";
            this.codImpostoEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.codImpostoEdit.Properties.Appearance.Options.UseFont = true;
            this.codImpostoEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.codImpostoEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.codImpostoEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.codImpostoEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.codImpostoEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.codImpostoEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.codImpostoEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.codImpostoEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.codImpostoEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.codImpostoEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.codImpostoEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.codImpostoEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.codImpostoEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.codImpostoEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.codImpostoEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.codImpostoEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.codImpostoEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.codImpostoEdit.Properties.AutoHeight = false;
            this.codImpostoEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.codImpostoEdit.Properties.DisplayFormat.FormatString = "n0";
            this.codImpostoEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.codImpostoEdit.Properties.EditFormat.FormatString = "n0";
            this.codImpostoEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.codImpostoEdit.Size = new System.Drawing.Size(119, 17);
            this.codImpostoEdit.TabIndex = 8;
            // 
            // codImpostoTxt
            // 
            this.codImpostoTxt.DataSourceInformation = null;
            this.codImpostoTxt.Location = new System.Drawing.Point(514, 107);
            this.codImpostoTxt.Name = "codImpostoTxt";
            this.codImpostoTxt.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.codImpostoTxt.Properties.Appearance.Options.UseFont = true;
            this.codImpostoTxt.Properties.Appearance.Options.UseTextOptions = true;
            this.codImpostoTxt.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.codImpostoTxt.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.codImpostoTxt.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.codImpostoTxt.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.codImpostoTxt.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.codImpostoTxt.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.codImpostoTxt.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.codImpostoTxt.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.codImpostoTxt.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.codImpostoTxt.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.codImpostoTxt.Properties.AutoHeight = false;
            this.codImpostoTxt.Properties.DisplayFormat.FormatString = "n0";
            this.codImpostoTxt.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.codImpostoTxt.Properties.EditFormat.FormatString = "n0";
            this.codImpostoTxt.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.codImpostoTxt.Size = new System.Drawing.Size(119, 17);
            this.codImpostoTxt.TabIndex = 9;
            // 
            // FontProduct
            // 
            this.FontProduct.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FontProduct.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.FontProduct.LinkedTo = null;
            this.FontProduct.Location = new System.Drawing.Point(273, 130);
            this.FontProduct.Name = "FontProduct";
            this.FontProduct.Size = new System.Drawing.Size(241, 17);
            this.FontProduct.TabIndex = 10095;
            this.FontProduct.Text = "Fonte Do Produto";
            // 
            // FontProductEdit
            // 
            this.FontProductEdit.DataSourceInformation = null;
            this.FontProductEdit.Location = new System.Drawing.Point(514, 130);
            this.FontProductEdit.Name = "FontProductEdit";
            this.FontProductEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.FontProductEdit.Properties.Appearance.Options.UseFont = true;
            this.FontProductEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.FontProductEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.FontProductEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.FontProductEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.FontProductEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.FontProductEdit.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.FontProductEdit.Properties.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.FontProductEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.FontProductEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.FontProductEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.FontProductEdit.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.FontProductEdit.Properties.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.FontProductEdit.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.FontProductEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.FontProductEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.FontProductEdit.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.FontProductEdit.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.FontProductEdit.Properties.AutoHeight = false;
            this.FontProductEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.FontProductEdit.Properties.DisplayFormat.FormatString = "n0";
            this.FontProductEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.FontProductEdit.Properties.EditFormat.FormatString = "n0";
            this.FontProductEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.FontProductEdit.Size = new System.Drawing.Size(119, 17);
            this.FontProductEdit.TabIndex = 10096;
            // 
            // FontProductTxt
            // 
            this.FontProductTxt.DataSourceInformation = null;
            this.FontProductTxt.Location = new System.Drawing.Point(576, 130);
            this.FontProductTxt.Name = "FontProductTxt";
            this.FontProductTxt.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.FontProductTxt.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.FontProductTxt.Properties.Appearance.Options.UseBackColor = true;
            this.FontProductTxt.Properties.Appearance.Options.UseFont = true;
            this.FontProductTxt.Properties.Appearance.Options.UseTextOptions = true;
            this.FontProductTxt.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.FontProductTxt.Properties.AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.FontProductTxt.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.FontProductTxt.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.FontProductTxt.Properties.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
            this.FontProductTxt.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.FontProductTxt.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.FontProductTxt.Properties.AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
            this.FontProductTxt.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.FontProductTxt.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.FontProductTxt.Properties.AutoHeight = false;
            this.FontProductTxt.Properties.DisplayFormat.FormatString = "n0";
            this.FontProductTxt.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.FontProductTxt.Properties.EditFormat.FormatString = "n0";
            this.FontProductTxt.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.FontProductTxt.Size = new System.Drawing.Size(57, 17);
            this.FontProductTxt.TabIndex = 10098;
            // 
            // NovoBeneficioFiscalForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(648, 174);
            this.Controls.Add(this.FontProduct);
            this.Controls.Add(this.cboEscalaRelevante);
            this.Controls.Add(this.txtCodigoBenFiscalUf);
            this.Controls.Add(this.staticText7);
            this.Controls.Add(this.staticText5);
            this.Controls.Add(this.staticText4);
            this.Controls.Add(this.lblNCM);
            this.Controls.Add(this.staticText1);
            this.Controls.Add(this.staticText3);
            this.Controls.Add(this.txtCNPJ_Fabricante);
            this.Controls.Add(this.staticText2);
            this.Controls.Add(this.txtCodigoItem);
            this.Controls.Add(this.txtCFOP);
            this.Controls.Add(this.staticText6);
            this.Controls.Add(this.strPadrao);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.strDadosTomador);
            this.Controls.Add(this.codImpostoEdit);
            this.Controls.Add(this.cstEdit);
            this.Controls.Add(this.descricaoEdit);
            this.Controls.Add(this.strMunicipio);
            this.Controls.Add(this.ncmEdit);
            this.Controls.Add(this.utilizacaoEdit);
            this.Controls.Add(this.codigoFabricanteEdit);
            this.Controls.Add(this.txtUtilizacao);
            this.Controls.Add(this.txtNcm);
            this.Controls.Add(this.txtCST);
            this.Controls.Add(this.txtCodigoFabricante);
            this.Controls.Add(this.codImpostoTxt);
            this.Controls.Add(this.FontProductEdit);
            this.Controls.Add(this.FontProductTxt);
            this.IconOptions.ShowIcon = false;
            this.Name = "NovoBeneficioFiscalForm";
            this.Text = "Código de Benefício Fiscal / Indicador de Escala Relevante";
            ((System.ComponentModel.ISupportInitialize)(this.descricaoEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.codigoFabricanteEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCodigoItem.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCNPJ_Fabricante.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCodigoBenFiscalUf.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.utilizacaoEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cstEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCFOP.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboEscalaRelevante.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCodigoFabricante.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCST.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUtilizacao.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ncmEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNcm.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.codImpostoEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.codImpostoTxt.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FontProductEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FontProductTxt.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and Dispose's null check skips
        /// it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Nampula.UI.StaticText strPadrao;
        private Nampula.UI.Button btnCancel;
        private Nampula.UI.Button btnOk;
        private Nampula.UI.StaticText strDadosTomador;
        private Nampula.UI.StaticText strMunicipio;
        private Nampula.UI.StaticText staticText2;
        private Nampula.UI.EditText txtCNPJ_Fabricante;
        private Nampula.UI.StaticText staticText3;
        private Nampula.UI.EditText txtCodigoBenFiscalUf;
        private Nampula.UI.StaticText staticText1;
        private Nampula.UI.StaticText staticText4;
        private Nampula.UI.StaticText staticText5;
        private Nampula.UI.EditText txtCFOP;
        private Nampula.UI.EditTextButton descricaoEdit;
        private Nampula.UI.EditTextButton codigoFabricanteEdit;
        private Nampula.UI.EditTextButton cstEdit;
        private Nampula.UI.StaticText staticText6;
        private Nampula.UI.ComboBox cboEscalaRelevante;
        private Nampula.UI.EditText txtCodigoItem;
        /// <summary>
        /// txtCodigoFabricante, txtCST and txtUtilizacao are the first controls given to their
        /// lookups and sit behind the matching button editors.
        /// </summary>
        private Nampula.UI.EditText txtCodigoFabricante;
        private Nampula.UI.EditText txtCST;
        private Nampula.UI.EditTextButton utilizacaoEdit;
        private Nampula.UI.EditText txtUtilizacao;
        private Nampula.UI.StaticText lblNCM;
        private Nampula.UI.EditTextButton ncmEdit;
        private Nampula.UI.EditText txtNcm;
        private Nampula.UI.StaticText staticText7;
        private Nampula.UI.EditTextButton codImpostoEdit;
        private Nampula.UI.EditText codImpostoTxt;
        private Nampula.UI.StaticText FontProduct;
        private Nampula.UI.EditTextButton FontProductEdit;
        private Nampula.UI.EditText FontProductTxt;
    }
}
