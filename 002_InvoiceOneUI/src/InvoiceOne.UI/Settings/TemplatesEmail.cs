/*
 * Lists the stored e-mail templates in a grid, shows their three HTML bodies in browser tabs, and
 * lets the user add, edit, remove and mark one as the default for the company setting passed in.
 * The constructor configures the grid, wires the company chooser and loads the list. Each load,
 * row click, focus change and the first Shown event call PreencherPreviewDoTemplate to fill the
 * tabs. On load, the template whose Id matches the setting's IdTemplatePersonalizado is flagged
 * IsDefault, and RowStyle draws flagged rows in bold. Adding and editing go through a modal
 * EmailCustomizadoForm and then reload the list from the database.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI.Helpers;
using InvoiceOne.DI;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;
using Nampula.UI.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using Entidade = TaxOne.DI.Entidades.Entidade;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Settings;

public partial class TemplatesEmail : Nampula.UI.Form
{
    public EmailCustomizadoForm EmailCustomizadoForm;
    /// <summary>
    /// Returns the first template flagged IsDefault in the currently loaded list, or null when none
    /// is flagged or the list is empty.
    /// </summary>
    public TemplateEmail TemplateDefault => _listaTemplate.FirstOrDefault(x => x.IsDefault);

    /// <summary>
    /// FillTemplateEmail replaces this list on every load; the preview fallback, the default
    /// flagging and SetLayoutBtn_Click all read this same list.
    /// </summary>
    private List<TemplateEmail> _listaTemplate = new List<TemplateEmail>();
    private readonly SettingCompany _setting;
    public TemplatesEmail(SettingCompany setting)
    {
        InitializeComponent();
        _setting = setting;
        IniciarFormulario();
        // Preview calls made while the form is being built return early because no window handle
        // exists yet, so the preview is filled again once the form is first shown.
        Shown += (s, e) =>
        {
            PreencherPreviewDoTemplate();
        };
    }

    private void IniciarFormulario()
    {
        // The grid columns are configured before FillTemplateEmail binds the data source.
        FormatarGrid();
        FormatCompany();
        FillTemplateEmail();
    }

    private void FormatarGrid()
    {
        viewTemplate.FormatGrid(GetColumnsTemplate());
        viewTemplate.SetAllEditable(false);
        // Clicks and focus changes both refresh the preview, so mouse and keyboard navigation
        // update the tabs.
        viewTemplate.RowCellClick += (s, e) =>
        {
            PreencherPreviewDoTemplate();
        };
        viewTemplate.FocusedRowChanged += (s, e) =>
        {
            PreencherPreviewDoTemplate();
        };
        viewTemplate.RowStyle += GridViewTemplate_RowStyle;
    }

    /// <summary>
    /// Takes column metadata from a fresh TemplateEmail instance, giving the grid four columns in
    /// this order: name, default flag, IsDefaultInvent, Id.
    /// </summary>
    private TableAdapterFieldCollection GetColumnsTemplate()
    {
        var template = DBInvOne.CreateObject<TemplateEmail>();
        var collumns = new TableAdapterFieldCollection();
        collumns.Add(template.Collumns[TemplateEmail.FieldsName.TemplateName]);
        collumns.Add(template.Collumns[TemplateEmail.FieldsName.IsDefault]);
        collumns.Add(template.Collumns[TemplateEmail.FieldsName.IsDefaultInvent]);
        collumns.Add(template.Collumns[TemplateEmail.FieldsName.Id]);
        return collumns;
    }

    private void PreencherPreviewDoTemplate()
    {
        if (!IsHandleCreated)
            return;

        // Falls back in order to the selected row, the focused row, then the first loaded
        // template; if all are null, for example with an empty list, the tabs keep their previous
        // contents.
        var template = viewTemplate.GetSelected<TemplateEmail>()
                       ?? viewTemplate.GetFocusedRow() as TemplateEmail
                       ?? _listaTemplate?.FirstOrDefault();

        if (template == null) return;

        editMemoMensagemPersonalizada.DocumentText = template.BodyEmail;
        editMemoMensagemPersonalizadaEvento.DocumentText = template.BodyEmailEvent;
        editMemoMensagemPersonalizadaCce.DocumentText = template.BodyEmailEventCce;
    }

    private void FormatCompany()
    {
        var tableQueryEmpresa = GetTableQuerForCompany();
        // Links the id editor and the name editor to a lookup over the company query, showing id,
        // name and CNPJ; before each lookup the handler narrows the query.
        new ChooseFromListHelper(txtCompanyId, txtCompanyName, tableQueryEmpresa, SettingCompany.FieldsName.CompanyId, SettingCompany.FieldsName.CompanyName, "Empresas")
        {
            VisbleColumns =
            {
                SettingCompany.FieldsName.CompanyId,
                SettingCompany.FieldsName.CompanyName,
                Entidade.FieldsName.CNPJ
            }
        }.BeforeTryGetRecord += ChooseCompany_BeforeTryGetRecord;
    }

    /// <summary>
    /// Replaces the chooser's query with one built by SettingCompanyHelper from the current query,
    /// the program's company database and the user name; any exception cancels the lookup and shows
    /// the error.
    /// </summary>
    private void ChooseCompany_BeforeTryGetRecord(object sender, ChooseFromListEventArgs e)
    {
        try
        {
            var chooser = sender as ChooseFromListHelper;
            var query = chooser.Query;
            chooser.Query = SettingCompanyHelper.GetQueryChooseSettinCompany(query, Program.GetCompanyDb(), Program.GetUserName());
        }
        catch (Exception exception)
        {
            e.Cancel = true;
            this.ShowMessageError(exception);
        }
    }

    /// <summary>
    /// Builds a distinct query over setting companies (alias T1) joined to entities (alias T2) on
    /// company id equal to entity ID.
    /// </summary>
    private TableQuery GetTableQuerForCompany()
    {
        var settingCompany = DBInvOne.CreateObject<SettingCompany>();
        var entidade = DBTaxOne.CreateObject<Entidade>();
        var tableQuery = new TableQuery(settingCompany, false, "T1");
        var tableQueryEntidade = new TableQuery(entidade, false, "T2");
        tableQuery.Fields.Add(settingCompany.Collumns[SettingCompany.FieldsName.CompanyId]);
        tableQuery.Fields.Add(settingCompany.Collumns[SettingCompany.FieldsName.CompanyName]);
        tableQuery.Fields.Add(entidade.Collumns[Entidade.FieldsName.CNPJ]);
        tableQuery.Fields.Add(entidade.Collumns[Entidade.FieldsName.ID]);
        tableQuery.Distinct = true;
        var queryParamBaseDB = new QueryParam(settingCompany.Collumns[SettingCompany.FieldsName.CompanyId])
        {
            Value1Column = new QueryParam(entidade.Collumns[Entidade.FieldsName.ID])
        };
        var whereCollectionJoinEmpresa = new WhereCollection { queryParamBaseDB };
        tableQuery.Joins.Add(new Join(tableQueryEntidade, whereCollectionJoinEmpresa));
        return tableQuery;
    }

    void FillTemplateEmail()
    {
        // Each reload yields new objects, so the default flag is re-derived from the setting here;
        // a default picked with SetLayoutBtn and stored in _setting therefore stays flagged after
        // reloading.
        _listaTemplate = DBInvOne.GetAll<TemplateEmail>();
        // Matches by comparing the template Id as a string with the stored id; when nothing
        // matches, no flag is set here.
        var templatePersonalizado = _listaTemplate?.FirstOrDefault(x => x.Id.To<string>() == _setting.IdTemplatePersonalizado);
        if (templatePersonalizado != null)
            templatePersonalizado.IsDefault = true;
        var empty = DBTaxOne.CreateObject<TemplateEmail>();
        empty.StateRecord = Nampula.DI.eState.sNone;
        gridTemplate.DataSource = _listaTemplate;
        viewTemplate.BestFitColumns();
        viewTemplate.RefreshData();
        PreencherPreviewDoTemplate();
    }

    private void GridViewTemplate_RowStyle(object sender, RowStyleEventArgs e)
    {
        try
        {
            var gridview = sender as GridView;
            if (gridview == null) return;
            // Rows whose object is not a TemplateEmail keep the normal style.
            if (!(gridview.GetRow(e.RowHandle) is TemplateEmail templateEmail)) return;
            if (templateEmail.IsDefault)
            {
                // Builds a bold copy of the current row font for the default template.
                e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Bold);
            }
        }
        catch (Exception exception)
        {
            this.ShowMessageError(exception);
        }
    }

    private void okButton_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void CancelButton_Click(object sender, EventArgs e)
    {
        try
        {
            Close();
        }
        catch (Exception exception)
        {
            this.ShowMessageError(exception);
        }
    }

    private void ListarButton_Click(object sender, EventArgs e)
    {
        try
        {
            FillTemplateEmail();
        }
        catch (Exception exception)
        {
            this.ShowMessageError(exception);
        }
    }

    private void NovoButton_Click(object sender, EventArgs e)
    {
        try
        {
            // The dialog is also kept in the public EmailCustomizadoForm field, and the using
            // declaration disposes it when the method ends; only an OK result adds the template
            // and reloads the grid.
            using var novoTemplate = EmailCustomizadoForm = new EmailCustomizadoForm(_setting, BoFormMode.fm_ADD_MODE, null);
            if (EmailCustomizadoForm.ShowDialog(this) != DialogResult.OK) return;
            EmailCustomizadoForm.Template.Add();
            SetFormMode();
            ShowSucessfullMessage("Template Adicionado com sucesso");
            FillTemplateEmail();
        }
        catch (Exception exception)
        {
            this.ShowMessageError(exception);
        }
    }

    private void SetLayoutBtn_Click(object sender, EventArgs e)
    {
        // Changes only the in-memory flags and the setting's IdTemplatePersonalizado; with a
        // selection exactly one template ends flagged, and LayoutChanged makes the grid repaint so
        // RowStyle bolds the new default.
        var templateSelecionado = viewTemplate.GetSelected<TemplateEmail>();
        if (templateSelecionado == null) return;
        _listaTemplate.ForEach(x => { x.IsDefault = false; });
        templateSelecionado.IsDefault = true;
        _setting.IdTemplatePersonalizado = templateSelecionado.Id.ToString();
        viewTemplate.LayoutChanged();
    }

    private void EditBtn_Click(object sender, EventArgs e)
    {
        try
        {
            var templateSelecionado = viewTemplate.GetSelected<TemplateEmail>();
            // Opens the dialog in edit mode for the selected template; on OK the form mode is
            // switched to edit and Update runs before the dialog is disposed, then the list
            // reloads.
            using (var editarTemplate = EmailCustomizadoForm = new EmailCustomizadoForm(_setting, BoFormMode.fm_EDIT_MODE, templateSelecionado))
            {
                if (EmailCustomizadoForm.ShowDialog(this) != DialogResult.OK) return;
                FormMode = BoFormMode.fm_EDIT_MODE;
                EmailCustomizadoForm.Template.Update();
            }
            SetFormMode();
            ShowSucessfullMessage("Template atualizado com sucesso");
            FillTemplateEmail();
        }
        catch (Exception exception)
        {
            this.ShowMessageError(exception);
        }
    }

    private void SetFormMode()
    {
        // Sets the OK button's text for edit mode through SetTextButton.
        SetTextButton(okButton, BoFormMode.fm_EDIT_MODE);
    }

    private void RemoveBtn_Click(object sender, EventArgs e)
    {
        try
        {
            var templateDelete = viewTemplate.GetSelected<TemplateEmail>();
            // A missing selection and a template flagged IsDefault both raise exceptions that the
            // catch block shows as error messages, so nothing is removed in those cases.
            if (templateDelete == null) throw new Exception("Selecione um template para ser deletado");
            if (templateDelete.IsDefault) throw new Exception("Não é possível deletar o template padrão da Nordale");
            templateDelete.Remove();
            ShowSucessfullMessage("Template deletado com sucesso");
            FillTemplateEmail();
        }
        catch (Exception exception)
        {
            this.ShowMessageError(exception);
        }
    }
}
