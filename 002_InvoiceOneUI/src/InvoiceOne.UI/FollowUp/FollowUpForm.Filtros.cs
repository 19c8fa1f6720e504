/*
 * Drives the follow-up form's filters, grids and lookups. FillNfes gathers every filter control
 * into a ParametrosDaNfe, asks _followUpService for matching documents and binds them to grdNfe.
 * It then calls ViewNfeFocusedRowChanged directly, which loads the focused batch's history into
 * grdHist and sets cancelButton. The business-partner and employee lookups read txtCompanyId at
 * fetch time and retarget their query at that company's database, so a company must be chosen
 * first. The context menu and the XML buttons act on the focused row of the document grid or the
 * history grid.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using DevExpress.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Nampula.DI;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using TaxOne.Tipos;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using InvoiceOne.DI;
using InvoiceOne.DI.Helpers;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Language;
using Nampula.DI.B1.Counties;
using Nampula.DI.B1.BusinessPartners;
using InvoiceOne.UI.Events;
using InvoiceOne.UI.SboForms;
using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.FollowUp
{
    /// <summary>
    /// Formulário que será chamado na opção Monitoramento.
    /// </summary>
    public partial class FollowUpForm : Nampula.UI.Form
    {

        #region Menu de transações

        /// <summary>
        /// Each item's click handler opens a form for the focused document row; the captions are
        /// translated through _t when the menu is built, not when it is shown.
        /// </summary>
        private void CreateMenuEventos()
        {
            var _ctxMenu = new ContextMenuStrip();
            _ctxMenu.Items.Add(_t.T("CartaCorrecao"), null, CartaCorrecao);
            _ctxMenu.Items.Add(_t.T("PedidoProrrogacao"), null, PedidoProrrogacao);
            _ctxMenu.Items.Add(_t.T("AtorInteressado"), null, AtorInteressado);
            _ctxMenu.Items.Add(_t.T("InsucessoEntrega"), null, InsucessoDeEntrega);
            _ctxMenu.Items.Add(_t.T("CanhotoDigital"), null, CanhotoDigital);
            _ctxMenu.Items.Add(_t.T("ConciliacaoFinanceira"), null, ConciliacaoFinanceira);
            eventosButton.ContextMenuStrip = _ctxMenu;
        }

        /// <summary>
        /// Throws a translated error when the document grid has no valid focused row; the calling
        /// menu handler catches it and shows it. It loads the Process by the BatchId column of the
        /// first selected row and opens a modeless EventListForm on the requested tab.
        /// </summary>
        private void AcessarEventoListForm(TabSelectEventEnum tipoEventoSelecionado)
        {
            if (!ViewNfe.IsValidRowHandle(ViewNfe.FocusedRowHandle)) throw new Exception(_t.T("LinhaNaoSelecionada"));
            var batchID = DBInvOne.GetByKey<Process>(ViewNfe.GetSelectedData().First().Field<long>(Process.FieldsName.BatchId), _t.T("Processo")).BatchId;
            var eventoForm = new EventListForm(batchID, tipoEventoSelecionado);
            eventoForm.Show();
        }

        /// <summary>
        /// This and the four handlers after it differ only in the tab passed; the try/catch turns a
        /// missing selection or failed lookup into a message box instead of letting it escape the
        /// click event.
        /// </summary>
        private void PedidoProrrogacao(object sender, EventArgs e)
        {
            try
            {
                AcessarEventoListForm(TabSelectEventEnum.ExtensionIcms);
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex, false);
            }
        }

        private void AtorInteressado(object sender, EventArgs e)
        {
            try
            {
                AcessarEventoListForm(TabSelectEventEnum.AtorInteressado);
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex, false);
            }
        }

        private void InsucessoDeEntrega(object sender, EventArgs e)
        {
            try
            {
                AcessarEventoListForm(TabSelectEventEnum.DeliveryFailure);
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex, false);
            }
        }

        private void CanhotoDigital(object sender, EventArgs e)
        {
            try
            {
                AcessarEventoListForm(TabSelectEventEnum.ProofDelivery);
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex, false);
            }
        }

        private void ConciliacaoFinanceira(object sender, EventArgs e)
        {
            try
            {
                AcessarEventoListForm(TabSelectEventEnum.Econf);
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Unlike the other menu handlers, this one reads the focused row rather than the first
        /// selected row, and it passes the whole Process to the form as well as its id.
        /// </summary>
        private void CartaCorrecao(object sender, EventArgs e)
        {
            try
            {
                if (!ViewNfe.IsValidRowHandle(ViewNfe.FocusedRowHandle)) throw new Exception(_t.T("LinhaNaoSelecionada"));
                var process = DBInvOne.GetByKey<Process>(ViewNfe.GetDataRow(ViewNfe.FocusedRowHandle).Field<long>(Process.FieldsName.BatchId), _t.T("Processo"));
                // If the lookup yields null, the form is still opened with batch id 0 and a null
                // process.
                var cartaCorrecaoForm = new frmCartaCorrecao(process?.BatchId ?? 0, process);
                cartaCorrecaoForm.Show();
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex, false);
            }
        }

        #endregion

        #region Métodos de visualização de download

        /// <summary>
        /// Shows the XML that was sent for the focused history row. It does nothing without a valid
        /// row, raises a translated error when the decompressed XML is empty, and stops silently
        /// when GetFolderPathOrNull returns null.
        /// </summary>
        private void xmlButtonColumn_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            try
            {
                if (!ViewHist.IsValidRowHandle(ViewHist.FocusedRowHandle)) return;
                long id = ViewHist.GetFocusedDataRow()[ProcessHist.FieldsName.Id].To<long>();
                var processHIST = DBInvOne.GetByKey<ProcessHist>(id, null);
                var xml = processHIST.XmlDeEnvio.UnZipStr();
                if (string.IsNullOrEmpty(xml)) throw new Exception(_t.T("XmlNaoEncontrado"));
                var pasta = GetFolderPathOrNull();
                if (pasta == null) return;
                // The true flag marks this as the sent XML; the return handler below passes false
                // with the same batch and event type.
                ViewXml.ViewfileName(processHIST.BatchId, pasta, xml, true, processHIST.EventTypeEnum);
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Mirrors xmlButtonColumn_ButtonClick but decompresses XmlDeRetorno instead of XmlDeEnvio.
        /// </summary>
        private void xmlRetButtonColumn_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            try
            {
                if (!ViewHist.IsValidRowHandle(ViewHist.FocusedRowHandle)) return;
                long id = ViewHist.GetFocusedDataRow()[ProcessHist.FieldsName.Id].To<long>();
                var processHIST = DBInvOne.GetByKey<ProcessHist>(id, null);
                string xmlRet = processHIST.XmlDeRetorno.UnZipStr();
                if (string.IsNullOrEmpty(xmlRet)) throw new Exception(_t.T("XmlNaoEncontrado"));
                var pasta = GetFolderPathOrNull();
                if (pasta == null) return;
                ViewXml.ViewfileName(processHIST.BatchId, pasta, xmlRet, false, processHIST.EventTypeEnum);
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex, false);
            }
        }

        #endregion

        #region incluindo LOVs

        /// <summary>
        /// Conta o número de linhas de um GridView
        /// </summary>
        /// <param name="pGridView">GridView</param>
        /// <param name="pFieldName">Nome do campo de contagem</param>
        private void AddCountSummary(GridView pGridView, string pFieldName)
        {
            // The column must already exist in the view, or the indexer yields no column and this
            // line fails. Example: 1234 rows with format {0:N0} display as the translated "Linhas"
            // text followed by 1,234 under an en-US culture, with no decimals.
            GridSummaryItem item = pGridView.Columns[pFieldName].SummaryItem;
            item.SummaryType = SummaryItemType.Count;
            item.DisplayFormat = _t.T("Linhas") + " {0:N0}";
        }

        /// <summary>
        /// Binds txtCardCode and txtCardName to a business-partner lookup built by
        /// GetTableQuerForBP.
        /// </summary>
        private void FormatBusinessPartner()
        {
            var queryBp = GetTableQuerForBP();
            var helperBP = new ChooseFromListHelper(txtCardCode, txtCardName, queryBp, BusinessPartner.FieldsName.CardCode, BusinessPartner.FieldsName.CardName, _t.T("Parceiros"));
            // Runs before every lookup fetch. A zero company id raises a translated error, which
            // is shown and cancels the fetch. Otherwise it sets DbName on the captured queryBp
            // instance, the one given to the helper, to the chosen company's database.
            helperBP.BeforeTryGetRecord += delegate(object sender, ChooseFromListEventArgs e)
            {
                try
                {
                    var companyId = txtCompanyId.EditValue.To<int>();
                    if (companyId == 0) throw new Exception(_t.T("SelecioneEmpresa"));
                    var stting = _settService.GetSettingByCompanyId(companyId);
                    queryBp.DbName = stting.CompanyDb;
                }
                catch (Exception ex)
                {
                    this.ShowMessageError(ex, false);
                    e.Cancel = true;
                }
            };
            helperBP.VisbleColumns.Add(BusinessPartner.FieldsName.CardCode);
            helperBP.VisbleColumns.Add(BusinessPartner.FieldsName.CardName);
            helperBP.VisbleColumns.Add(BusinessPartnerFiscalID.FieldsName.TaxId0);
            helperBP.VisbleColumns.Add(BusinessPartnerFiscalID.FieldsName.TaxId4);
        }

        /// <summary>
        /// Builds a DISTINCT query over business partners (alias T1) joined to their fiscal-id rows
        /// (alias T2). The join matches on CardCode and also requires AddrType to be bill-to and
        /// Address to equal the empty string. It returns CardCode, CardName, TaxId0 and TaxId4. The
        /// query starts on Program.GetCompanyDb(); callers may retarget DbName later.
        /// </summary>
        private TableQuery GetTableQuerForBP()
        {
            var businessPartner = new BusinessPartner(Program.GetCompanyDb());
            var fiscalID = new BusinessPartnerFiscalID(Program.GetCompanyDb());
            var queryBp = new TableQuery(businessPartner, false, "T1") {Distinct = true};
            var queryFisc = new TableQuery(fiscalID, false, "T2");
            queryBp.Fields.Add(businessPartner.Collumns[BusinessPartner.FieldsName.CardCode]);
            queryBp.Fields.Add(businessPartner.Collumns[BusinessPartner.FieldsName.CardName]);
            queryBp.Fields.Add(fiscalID.Collumns[BusinessPartnerFiscalID.FieldsName.TaxId0]);
            queryBp.Fields.Add(fiscalID.Collumns[BusinessPartnerFiscalID.FieldsName.TaxId4]);
            var where1 = new QueryParam(businessPartner.Collumns[BusinessPartner.FieldsName.CardCode]) { Value1Column = new QueryParam(fiscalID.Collumns[BusinessPartnerFiscalID.FieldsName.CardCode]) };
            var where3 = new QueryParam(fiscalID.Collumns[BusinessPartnerFiscalID.FieldsName.AddrType]) { Value1 = AdresTypeClass.ToString(eAdresType.atBillTo) };
            var where2 = new QueryParam(fiscalID.Collumns[BusinessPartnerFiscalID.FieldsName.Address]) { Value1 = string.Empty };
            var wheres = new WhereCollection { where1, where3, where2 };
            queryBp.Joins.Add(new Join(queryFisc, wheres));
            return queryBp;
        }

        /// <summary>
        /// Company lookup for txtCompanyId and txtCompanyName; choose_BeforeTryGetRecord rewrites
        /// its query before each fetch.
        /// </summary>
        private void FormatCompany()
        {
            var queryBp = GetTableQuerForCompany();
            var helperBP = new ChooseFromListHelper(txtCompanyId, txtCompanyName, queryBp, SettingCompany.FieldsName.CompanyId, SettingCompany.FieldsName.CompanyName, _t.T("Empresas"));
            helperBP.VisbleColumns.Add(SettingCompany.FieldsName.CompanyId);
            helperBP.VisbleColumns.Add(SettingCompany.FieldsName.CompanyName);
            helperBP.VisbleColumns.Add(Entidade.FieldsName.CNPJ);
            helperBP.VisbleColumns.Add(Entidade.FieldsName.CPF);
            helperBP.VisbleColumns.Add(Entidade.FieldsName.IE);
            helperBP.VisbleColumns.Add(Entidade.FieldsName.IM);
            helperBP.VisbleColumns.Add(County.FieldsName.Name);
            helperBP.VisbleColumns.Add(County.FieldsName.State);
            helperBP.BeforeTryGetRecord += choose_BeforeTryGetRecord;
        }

        /// <summary>
        /// Joins SettingCompany (T0) to Entidade (T1) on CompanyId = ID, then Entidade to County
        /// (T2) on Municipio = AbsId. The settings and entity objects come from DBInvOne and
        /// DBTaxOne, and the county table from Program.GetCompanyDb(). DISTINCT collapses repeated
        /// rows produced by the joins.
        /// </summary>
        private TableQuery GetTableQuerForCompany()
        {
            var settingCompany = DBInvOne.CreateObject<SettingCompany>();
            var entidade = DBTaxOne.CreateObject<Entidade>();
            var pais = new County(Program.GetCompanyDb());
            var queryBp = new TableQuery(settingCompany, false, "T0") {Distinct = true};
            var queryEntidade = new TableQuery(entidade, false, "T1");
            var queryCounty = new TableQuery(pais, false, "T2");
            queryBp.Fields.Add(settingCompany.Collumns[SettingCompany.FieldsName.CompanyId]);
            queryBp.Fields.Add(settingCompany.Collumns[SettingCompany.FieldsName.CompanyName]);
            queryBp.Fields.Add(entidade.Collumns[Entidade.FieldsName.CNPJ]);
            queryBp.Fields.Add(entidade.Collumns[Entidade.FieldsName.CPF]);
            queryBp.Fields.Add(entidade.Collumns[Entidade.FieldsName.IE]);
            queryBp.Fields.Add(entidade.Collumns[Entidade.FieldsName.IM]);
            queryBp.Fields.Add(entidade.Collumns[Entidade.FieldsName.Municipio]);
            queryBp.Fields.Add(pais.Collumns[County.FieldsName.AbsId]);
            queryBp.Fields.Add(pais.Collumns[County.FieldsName.Name]);
            queryBp.Fields.Add(pais.Collumns[County.FieldsName.State]);
            var where1 = new QueryParam(settingCompany.Collumns[SettingCompany.FieldsName.CompanyId]) { Value1Column = new QueryParam(entidade.Collumns[Entidade.FieldsName.ID]) };
            var where2 = new QueryParam(entidade.Collumns[Entidade.FieldsName.Municipio]) { Value1Column = new QueryParam(pais.Collumns[County.FieldsName.AbsId]) };
            var wheres1 = new WhereCollection { where1 };
            var wheres2 = new WhereCollection { where2 };
            queryBp.Joins.Add(new Join(queryEntidade, wheres1));
            queryBp.Joins.Add(new Join(queryCounty, wheres2));
            return queryBp;
        }

        /// <summary>
        /// Binds codTitularEdit and nomeTitularEdit to an employee lookup keyed by empID with
        /// firstName as the display field.
        /// </summary>
        private void FormatTitular()
        {
            var queryBp = GetTableQuerForBP();
            var employee = new TableQuery(new Nampula.DI.B1.Employees.Employee(Program.GetCompanyDb()), false);
            var helperTit = new ChooseFromListHelper(codTitularEdit, nomeTitularEdit, employee, Nampula.DI.B1.Employees.Employee.FieldsName.empID, Nampula.DI.B1.Employees.Employee.FieldsName.firstName, _t.T("Colaboradores"));
            // Same rule as the business-partner lookup: a company must be selected, and the
            // employee query is pointed at that company's database before each fetch.
            helperTit.BeforeTryGetRecord += delegate (object sender, ChooseFromListEventArgs e)
            {
                try
                {
                    var companyId = txtCompanyId.EditValue.To<int>();
                    if (companyId == 0) throw new Exception(_t.T("SelecioneEmpresa"));
                    var stting = _settService.GetSettingByCompanyId(companyId);
                    employee.DbName = stting.CompanyDb;
                }
                catch (Exception ex)
                {
                    this.ShowMessageError(ex, false);
                    e.Cancel = true;
                }
            };
            helperTit.VisbleColumns.Add(Nampula.DI.B1.Employees.Employee.FieldsName.empID);
            helperTit.VisbleColumns.Add(Nampula.DI.B1.Employees.Employee.FieldsName.lastName);
            helperTit.VisbleColumns.Add(Nampula.DI.B1.Employees.Employee.FieldsName.firstName);
            helperTit.VisbleColumns.Add(Nampula.DI.B1.Employees.Employee.FieldsName.CPF);
        }

        /// <summary>
        /// Shared pre-fetch handler for the company lookup. It replaces the helper's Query with the
        /// one SettingCompanyHelper builds from the current query, the company database and the
        /// user name. Any failure cancels the fetch and shows the error.
        /// </summary>
        private void choose_BeforeTryGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                var chosenFL = sender as ChooseFromListHelper;
                var query = chosenFL.Query;
                chosenFL.Query = SettingCompanyHelper.GetQueryChooseSettinCompany(query, Program.GetCompanyDb(), Program.GetUserName());
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                this.ShowMessageError(ex, false);
            }
        }

        #endregion

        #region Clear List

        private void CmdClearListClick(object sender, EventArgs e)
        {
            try
            {
                ClearList();
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Binds empty DataTables instead of null, so both grids stay bound to a source with no
        /// rows.
        /// </summary>
        private void ClearList()
        {
            grdHist.DataSource = new DataTable();
            grdNfe.DataSource = new DataTable();
        }

        #endregion

        #region Clear Filter

        private void CmdClearFilterClick(object sender, EventArgs e)
        {
            try
            {
                ClearFilter();
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Resets the filter controls. The dates go back to today rather than to blank, and the
        /// status combo is selected by the index equal to ProcessStatusEnum.None's integer value.
        /// </summary>
        private void ClearFilter()
        {
            txtCompanyId.Text = string.Empty;
            txtCardCode.Text = string.Empty;
            txtDateStart.EditValue = DateTime.Now.Date;
            txtDateEnd.EditValue = DateTime.Now.Date;
            txtBatch.Text = string.Empty;
            txtDocSerie.Text = string.Empty;
            txtSerieStr.Text = string.Empty;
            codTitularEdit.Text = string.Empty;
            nomeTitularEdit.Text = string.Empty;
            cboStatus.Select(((ProcessStatusEnum.None).To<int>()), BoSearchKey.psk_Index);
            txtUF.Text = string.Empty;
            txtChaveAcesso.Text = string.Empty;
            txtValorTotalMin.Text = string.Empty;
            txtValorTotalMax.Text = string.Empty;
        }

        #endregion

        #region Filtro

        /// <summary>
        /// A non-zero bathcId replaces the batch typed in txtBatch and sets NaoFiltrarPorData. For
        /// example, FillNfes(42) asks for batch 42 no matter what date range is entered. FillNfes()
        /// or FillNfes(0) use every filter as typed. Empty date boxes become null bounds through
        /// GetDateOrNull.
        /// </summary>
        private void FillNfes(long bathcId = 0)
        {
            bool naoFiltrarporData = false;
            var batch = txtBatch.Text.To<long>();
            var startDate = GetDateOrNull(txtDateStart.EditValue)?.FirstHour();
            var endDate = GetDateOrNull(txtDateEnd.EditValue)?.LastHour();
            if (bathcId != 0)
            {
                batch = bathcId;
                naoFiltrarporData = true;
            }
            var parametros = new ParametrosDaNfe
            {
                CompanyId = txtCompanyId.Text.To<int>(),
                CardCode = txtCardCode.Text,
                DateStart = startDate,
                DateEnd = endDate,
                DocSerial = txtDocSerie.EditValue.To<int>(),
                SerieStr = txtSerieStr.EditValue.To<int>(),
                BatchId = batch,
                Status = (ProcessStatusEnum) cboStatus.Selected.Value.To<int>(),
                CompanyDb = Program.GetCompanyDb(),
                UserName = Program.GetUserName(),
                Rota = rotaEdit.EditValue.To<string>(),
                Uf = txtUF.Text,
                ChaveAcesso = txtChaveAcesso.Text,
                ValorMinimo = txtValorTotalMin.Text,
                ValorMaximo = txtValorTotalMax.Text,
                ExigeNfeImpressa = exigeNfeImpressa.Checked,
                NaoFiltrarPorData = naoFiltrarporData,
                CodigoTitular = codTitularEdit.EditValue.To<int>()
            };

            // Column names used below (StatusId, StatusWebClientId, DocType, TipoDeEmissaoId) must
            // be present in the returned source for their enum values to be translated.
            var dataSource = _followUpService.GetDocs(parametros);
            grdNfe.DataSource = null;
            grdNfe.DataSource = dataSource;
            ViewNfe.TraduzirColunaEnum<ProcessStatusEnum>("StatusId", _t);
            ViewNfe.TraduzirColunaEnum<StatusWebClientEnum>("StatusWebClientId", _t);
            ViewNfe.TraduzirColunaEnum<eDocumentObjectType>("DocType", _t);
            ViewNfe.TraduzirColunaEnum<TipoDeEmissaoNfeNfceEnum>("TipoDeEmissaoId", _t);
            ViewNfe.BestFitColumns();
            // Called by hand so the history grid and cancel button follow the focused row of the
            // new data. The handler reads only e.FocusedRowHandle, never the previous handle
            // passed here.
            ViewNfeFocusedRowChanged(ViewNfe, new FocusedRowChangedEventArgs(-3300, ViewNfe.FocusedRowHandle));
        }

        /// <summary>
        /// Returns null for a null value or one whose text is blank. Anything else is converted
        /// with To&lt;DateTime&gt;, so the empty text of a cleared date editor yields null rather
        /// than a conversion.
        /// </summary>
        private DateTime? GetDateOrNull(object dateValue)
        {
            if (dateValue == null) return null;
            if (string.IsNullOrWhiteSpace(dateValue.ToString())) return null;
            return dateValue.To<DateTime>();
        }

        /// <summary>
        /// The wait cursor is restored in finally, so it is reset even when FillNfes throws.
        /// </summary>
        private void CmdListClick(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                FillNfes();
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex, false);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        #endregion

        #region Grid
        /// <summary>
        /// With a valid row, it sets cancelButton from the row and loads that batch's history. With
        /// no valid row, it unbinds grdHist. Errors, including a failed lookup, are shown rather
        /// than rethrown.
        /// </summary>
        private void ViewNfeFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            try
            {
                if (ViewNfe.IsValidRowHandle(e.FocusedRowHandle))
                {
                    DataRow myRow = ViewNfe.GetDataRow(e.FocusedRowHandle);
                    var batchID = myRow.Field<long>(Process.FieldsName.BatchId);
                    var cancelada = myRow.Field<string>("CANCELED").Equals("Y");
                    var FechadoSAP = myRow.Field<string>("DocStatus").Equals("C");
                    int status = myRow.Field<int>(Process.FieldsName.StatusId);
                    int companyId = myRow.Field<int>(Process.FieldsName.CompanyId);
                    // A row with StatusId 10, CANCELED equal to "Y", or DocStatus equal to "C"
                    // enables cancel only when the company's RequestCancelOfCanceledDoc is set.
                    // When no settings row exists, a new SettingCompany supplies the default.
                    // Every other row always enables cancel.
                    if (status == 10 || cancelada || FechadoSAP)
                    {
                        var companySettings = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, companyId)).FirstOrDefault() ?? new SettingCompany();
                        cancelButton.Enabled = companySettings.RequestCancelOfCanceledDoc;
                    }
                    else
                    {
                        cancelButton.Enabled = true;
                    }
                    FillHist(batchID);
                    return;
                }
                grdHist.DataSource = null;
            }
            catch (Exception ex)
            {
                this.ShowMessageError(ex, false);
            }
        }



        #endregion

        #region Grid FollowUpHist

        /// <summary>
        /// Replaces grdHist's source with the batch history from _followUpService and translates
        /// its StatusId column as ProcessStatusEnum.
        /// </summary>
        private void FillHist(long batchID)
        {
            var dataSource = _followUpService.GetDocHist(batchID);
            grdHist.DataSource = null;
            grdHist.DataSource = dataSource;
            ViewHist.TraduzirColunaEnum<ProcessStatusEnum>("StatusId", _t);
            ViewHist.BestFitColumns();
        }


        #endregion

    }

}
