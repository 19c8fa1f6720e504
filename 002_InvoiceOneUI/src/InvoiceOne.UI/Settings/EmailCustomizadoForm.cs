/*
 * A dialog for editing an email template with a name and three subject/body pairs: authorization,
 * events and correction letter. The constructor builds the controls, then fills them from the
 * passed Template in update mode, or from the first stored template flagged IsDefaultInvent in any
 * other mode. Each "Importar HTML" button opens HtmlEmailForm with a default body and, on OK, puts
 * the returned HTML into its tab's browser. Ok builds a fresh TemplateEmail from the fields into
 * Template, runs VerifyFields and closes with OK, so the caller reads Template afterwards.
 * Exceptions go to ShowMessageError and leave the dialog open.
 */
using InvoiceOne.DI;
using InvoiceOne.DI.Settings;
using Nampula.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace InvoiceOne.UI.Settings;

public class EmailCustomizadoForm : Nampula.UI.Form
{
	private InvoiceOne.DI.Settings.SettingCompany _empresa;

	private readonly BoFormMode _formMode;

	private readonly InvoiceOne.DI.Settings.SettingService _settingService = new InvoiceOne.DI.Settings.SettingService();

	private System.ComponentModel.IContainer components = null;

	private Nampula.UI.TabControl templateEmailTabPage;

	private DevExpress.XtraTab.XtraTabPage autorizacaoPage;

	private DevExpress.XtraTab.XtraTabPage eventoPage;

	private DevExpress.XtraTab.XtraTabPage cartaCorrecaoPage;

	private Nampula.UI.Button cmdCancel;

	private Nampula.UI.Button cmdOk;

	private Nampula.UI.EditMemo editMemoAssuntoPersonalizado;

	private Nampula.UI.EditMemo editMemoAssuntoEventoPersonalizado;

	private Nampula.UI.EditMemo editMemoAssuntoCcePersonalizado;

	private Nampula.UI.Button htmlBtn;

	private Nampula.UI.Button htmlEventoBtn;

	private Nampula.UI.Button htmlCceBtn;

	private System.Windows.Forms.WebBrowser editMemoMensagemPersonalizada;

	private System.Windows.Forms.WebBrowser editMemoMensagemEventoPersonalizada;

	private System.Windows.Forms.WebBrowser editMemoMensagemCcePersonalizada;

	private Nampula.UI.StaticText staticText1;

	private Nampula.UI.StaticText textAssunto;

	private Nampula.UI.StaticText eventTituloText;

	private Nampula.UI.StaticText staticText2;

	private Nampula.UI.StaticText cceTituloText;

	private Nampula.UI.StaticText staticText3;

	private Nampula.UI.StaticText txtTemplateNome;

	private Nampula.UI.EditText EditTextTemplateName;

	/// <summary>
	/// Input in update mode; Ok replaces it with a new object built from the fields, which the
	/// caller reads after an OK result.
	/// </summary>
	public InvoiceOne.DI.Settings.TemplateEmail Template { get; set; }

	public EmailCustomizadoForm(InvoiceOne.DI.Settings.SettingCompany empresa, BoFormMode formMode, InvoiceOne.DI.Settings.TemplateEmail template = null)
	{
		InitializeComponent();
		_formMode = formMode;
		_empresa = empresa;
		Template = template;
		// Must run after InitializeComponent, because it writes into the controls created there.
		CarregarControles();
	}

	private void CarregarControles()
	{
		try
		{
			// Only fm_UPDATE_MODE uses Template; any other mode ignores it. In update mode a null
			// Template throws here, and the error is shown by the catch.
			if (!IsFormUpdate())
			{
				CarregarControlesComTemplatePadrao();
				return;
			}
			((DevExpress.XtraEditors.BaseEdit)editMemoAssuntoPersonalizado).Text = Template.TitleEmail;
			((DevExpress.XtraEditors.BaseEdit)EditTextTemplateName).Text = Template.TemplateName;
			// Bodies are HTML shown in WebBrowser controls, so they are set and read through
			// DocumentText rather than Text.
			editMemoMensagemPersonalizada.DocumentText = Template.BodyEmail;
			((DevExpress.XtraEditors.BaseEdit)editMemoAssuntoEventoPersonalizado).Text = Template.TitleEmailEvent;
			editMemoMensagemEventoPersonalizada.DocumentText = Template.BodyEmailEvent;
			((DevExpress.XtraEditors.BaseEdit)editMemoAssuntoCcePersonalizado).Text = Template.TitleEmailEventCce;
			editMemoMensagemCcePersonalizada.DocumentText = Template.BodyEmailEventCce;
		}
		catch (Exception ex)
		{
			ShowMessageError(ex, false);
		}
	}

	private void CarregarControlesComTemplatePadrao()
	{
		// Only the first IsDefaultInvent record is used. If the query returns null or an empty
		// list, every field stays blank. The template name is never taken from the default.
		List<InvoiceOne.DI.Settings.TemplateEmail> list = InvoiceOne.DI.DBInvOne.GetAll<InvoiceOne.DI.Settings.TemplateEmail>(new KeyValuePair<string, object>(InvoiceOne.DI.Settings.TemplateEmail.FieldsName.IsDefaultInvent, (object)true));
		InvoiceOne.DI.Settings.TemplateEmail templateEmail = list?.FirstOrDefault();
		if (templateEmail == null)
		{
			return;
		}
		((DevExpress.XtraEditors.BaseEdit)editMemoAssuntoPersonalizado).Text = templateEmail.TitleEmail;
		editMemoMensagemPersonalizada.DocumentText = templateEmail.BodyEmail;
		((DevExpress.XtraEditors.BaseEdit)editMemoAssuntoEventoPersonalizado).Text = templateEmail.TitleEmailEvent;
		editMemoMensagemEventoPersonalizada.DocumentText = templateEmail.BodyEmailEvent;
		((DevExpress.XtraEditors.BaseEdit)editMemoAssuntoCcePersonalizado).Text = templateEmail.TitleEmailEventCce;
		editMemoMensagemCcePersonalizada.DocumentText = templateEmail.BodyEmailEventCce;
	}

	private void SetFormMode()
	{
		SetTextButton(cmdOk, _formMode);
	}

	private void CarregarTemplate()
	{
		try
		{
			// Built as a new object and assigned to Template only at the end, so an exception part
			// way through leaves the previous Template in place.
			InvoiceOne.DI.Settings.TemplateEmail templateEmail = InvoiceOne.DI.DBInvOne.CreateObject<InvoiceOne.DI.Settings.TemplateEmail>();
			// Update keeps the edited record's Id (editing Id 7 gives 7); any other mode uses 0.
			templateEmail.Id = (IsFormUpdate() ? Template.Id : 0);
			templateEmail.TemplateName = ((DevExpress.XtraEditors.BaseEdit)EditTextTemplateName).Text;
			templateEmail.TitleEmail = ((DevExpress.XtraEditors.BaseEdit)editMemoAssuntoPersonalizado).Text;
			templateEmail.BodyEmail = editMemoMensagemPersonalizada.DocumentText;
			templateEmail.TitleEmailEvent = ((DevExpress.XtraEditors.BaseEdit)editMemoAssuntoEventoPersonalizado).Text;
			templateEmail.BodyEmailEvent = editMemoMensagemEventoPersonalizada.DocumentText;
			templateEmail.TitleEmailEventCce = ((DevExpress.XtraEditors.BaseEdit)editMemoAssuntoCcePersonalizado).Text;
			templateEmail.BodyEmailEventCce = editMemoMensagemCcePersonalizada.DocumentText;
			// Every saved template is non-default and gets the current time, even when an existing
			// one is updated.
			templateEmail.IsDefault = false;
			templateEmail.DataAdicao = DateTime.Now;
			Template = templateEmail;
		}
		catch (Exception ex)
		{
			ShowMessageError(ex, false);
		}
	}

	private void HtmlBtn_Click(object sender, EventArgs e)
	{
		try
		{
			// The editor is seeded with the API default body for authorizations (isEvent false),
			// not with the body currently shown. Closing it without OK returns with no change or
			// message.
			using (HtmlEmailForm htmlEmailForm = new HtmlEmailForm(InvoiceOne.DI.Settings.TemplateEmail.GetTemplateDefaultApi(false)))
			{
				if (htmlEmailForm.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				string html = htmlEmailForm.html;
				editMemoMensagemPersonalizada.DocumentText = html;
			}
			// Refreshes the Ok button's text for _formMode after a successful import.
			SetFormMode();
			ShowSucessfullMessage("Operação realizada com sucesso.");
		}
		catch (Exception ex)
		{
			ShowMessageError(ex, false);
		}
	}

	private void htmlEventoBtn_Click(object sender, EventArgs e)
	{
		try
		{
			// Same flow as HtmlBtn_Click, seeded with the event default and writing to the event
			// tab's browser.
			using (HtmlEmailForm htmlEmailForm = new HtmlEmailForm(InvoiceOne.DI.Settings.TemplateEmail.GetTemplateDefaultApi(isEvent: true)))
			{
				if (htmlEmailForm.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				string html = htmlEmailForm.html;
				editMemoMensagemEventoPersonalizada.DocumentText = html;
			}
			SetFormMode();
			ShowSucessfullMessage("Operação realizada com sucesso.");
		}
		catch (Exception ex)
		{
			ShowMessageError(ex, false);
		}
	}

	private void htmlCceBtn_Click(object sender, EventArgs e)
	{
		try
		{
			// Same flow again, with the correction-letter default and the correction-letter
			// browser.
			using (HtmlEmailForm htmlEmailForm = new HtmlEmailForm(InvoiceOne.DI.Settings.TemplateEmail.GetTemplateDefaultApiCce()))
			{
				if (htmlEmailForm.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				string html = htmlEmailForm.html;
				editMemoMensagemCcePersonalizada.DocumentText = html;
			}
			SetFormMode();
			ShowSucessfullMessage("Operação realizada com sucesso.");
		}
		catch (Exception ex)
		{
			ShowMessageError(ex, false);
		}
	}

	private void cmdCancel_Click(object sender, EventArgs e)
	{
		try
		{
			((System.Windows.Forms.Form)this).DialogResult = DialogResult.Cancel;
			((System.Windows.Forms.Form)this).Close();
		}
		catch (Exception ex)
		{
			ShowMessageError(ex, false);
		}
	}

	private void cmdOk_Click(object sender, EventArgs e)
	{
		try
		{
			CarregarTemplate();
			// If VerifyFields throws, the catch shows the error and DialogResult is not set, so
			// the dialog stays open for correction.
			Template.VerifyFields();
			((System.Windows.Forms.Form)this).DialogResult = DialogResult.OK;
			((System.Windows.Forms.Form)this).Close();
		}
		catch (Exception ex)
		{
			ShowMessageError(ex, false);
		}
	}

	private bool IsFormUpdate()
	{
		return _formMode == BoFormMode.fm_UPDATE_MODE;
	}

	protected override void Dispose(bool disposing)
	{
		// Disposes the designer container only for an explicit Dispose, not from a finalizer.
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds three identical tab pages, each with a subject memo, a body WebBrowser and an import
	/// button wired to its own handler. It also places the template-name field above the tabs and
	/// Ok/Cancel below them. Layout is suspended until every control is added.
	/// </summary>
	private void InitializeComponent()
	{
		this.templateEmailTabPage = new Nampula.UI.TabControl();
		this.autorizacaoPage = new DevExpress.XtraTab.XtraTabPage();
		this.staticText1 = new Nampula.UI.StaticText();
		this.textAssunto = new Nampula.UI.StaticText();
		this.editMemoMensagemPersonalizada = new System.Windows.Forms.WebBrowser();
		this.htmlBtn = new Nampula.UI.Button();
		this.editMemoAssuntoPersonalizado = new Nampula.UI.EditMemo();
		this.eventoPage = new DevExpress.XtraTab.XtraTabPage();
		this.eventTituloText = new Nampula.UI.StaticText();
		this.staticText2 = new Nampula.UI.StaticText();
		this.editMemoMensagemEventoPersonalizada = new System.Windows.Forms.WebBrowser();
		this.htmlEventoBtn = new Nampula.UI.Button();
		this.editMemoAssuntoEventoPersonalizado = new Nampula.UI.EditMemo();
		this.cartaCorrecaoPage = new DevExpress.XtraTab.XtraTabPage();
		this.cceTituloText = new Nampula.UI.StaticText();
		this.staticText3 = new Nampula.UI.StaticText();
		this.editMemoMensagemCcePersonalizada = new System.Windows.Forms.WebBrowser();
		this.htmlCceBtn = new Nampula.UI.Button();
		this.editMemoAssuntoCcePersonalizado = new Nampula.UI.EditMemo();
		this.cmdCancel = new Nampula.UI.Button();
		this.cmdOk = new Nampula.UI.Button();
		this.txtTemplateNome = new Nampula.UI.StaticText();
		this.EditTextTemplateName = new Nampula.UI.EditText();
		((System.ComponentModel.ISupportInitialize)this.templateEmailTabPage).BeginInit();
		((System.Windows.Forms.Control)(object)this.templateEmailTabPage).SuspendLayout();
		((System.Windows.Forms.Control)(object)this.autorizacaoPage).SuspendLayout();
		((System.ComponentModel.ISupportInitialize)((DevExpress.XtraEditors.BaseEdit)this.editMemoAssuntoPersonalizado).Properties).BeginInit();
		((System.Windows.Forms.Control)(object)this.eventoPage).SuspendLayout();
		((System.ComponentModel.ISupportInitialize)((DevExpress.XtraEditors.BaseEdit)this.editMemoAssuntoEventoPersonalizado).Properties).BeginInit();
		((System.Windows.Forms.Control)(object)this.cartaCorrecaoPage).SuspendLayout();
		((System.ComponentModel.ISupportInitialize)((DevExpress.XtraEditors.BaseEdit)this.editMemoAssuntoCcePersonalizado).Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).BeginInit();
		((System.Windows.Forms.Control)(object)this).SuspendLayout();
		((System.Windows.Forms.Control)(object)this.templateEmailTabPage).Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.templateEmailTabPage.AppearancePage.Header.Options.UseTextOptions = true;
		this.templateEmailTabPage.AppearancePage.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
		((System.Windows.Forms.Control)(object)this.templateEmailTabPage).Location = new System.Drawing.Point(11, 31);
		((System.Windows.Forms.Control)(object)this.templateEmailTabPage).Name = "templateEmailTabPage";
		this.templateEmailTabPage.SelectedTabPage = this.autorizacaoPage;
		((System.Windows.Forms.Control)(object)this.templateEmailTabPage).Size = new System.Drawing.Size(688, 466);
		((System.Windows.Forms.Control)(object)this.templateEmailTabPage).TabIndex = 18;
		((DevExpress.XtraTab.XtraTabControl)(object)this.templateEmailTabPage).TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[3] { this.autorizacaoPage, this.eventoPage, this.cartaCorrecaoPage });
		((DevExpress.XtraTab.XtraTabControl)(object)this.templateEmailTabPage).TabPageWidth = 110;
		((System.Windows.Forms.Control)(object)this.autorizacaoPage).Controls.Add((System.Windows.Forms.Control)(object)this.staticText1);
		((System.Windows.Forms.Control)(object)this.autorizacaoPage).Controls.Add((System.Windows.Forms.Control)(object)this.textAssunto);
		((System.Windows.Forms.Control)(object)this.autorizacaoPage).Controls.Add((System.Windows.Forms.Control)(object)this.editMemoMensagemPersonalizada);
		((System.Windows.Forms.Control)(object)this.autorizacaoPage).Controls.Add((System.Windows.Forms.Control)(object)this.htmlBtn);
		((System.Windows.Forms.Control)(object)this.autorizacaoPage).Controls.Add((System.Windows.Forms.Control)(object)this.editMemoAssuntoPersonalizado);
		((System.Windows.Forms.Control)(object)this.autorizacaoPage).Name = "autorizacaoPage";
		this.autorizacaoPage.Size = new System.Drawing.Size(681, 439);
		((System.Windows.Forms.Control)(object)this.autorizacaoPage).Text = "Autorização";
		((System.Windows.Forms.Control)(object)this.staticText1).Font = new System.Drawing.Font("Tahoma", 7.199999f);
		((System.Windows.Forms.Control)(object)this.staticText1).ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
		this.staticText1.LinkedTo = null;
		((System.Windows.Forms.Control)(object)this.staticText1).Location = new System.Drawing.Point(3, 120);
		((System.Windows.Forms.Control)(object)this.staticText1).Name = "staticText1";
		((System.Windows.Forms.Control)(object)this.staticText1).Size = new System.Drawing.Size(151, 14);
		((System.Windows.Forms.Control)(object)this.staticText1).TabIndex = 64;
		((System.Windows.Forms.Control)(object)this.staticText1).Text = "Template do E-mail";
		((System.Windows.Forms.Control)(object)this.textAssunto).Font = new System.Drawing.Font("Tahoma", 7.199999f);
		((System.Windows.Forms.Control)(object)this.textAssunto).ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
		this.textAssunto.LinkedTo = null;
		((System.Windows.Forms.Control)(object)this.textAssunto).Location = new System.Drawing.Point(3, 16);
		((System.Windows.Forms.Control)(object)this.textAssunto).Name = "textAssunto";
		((System.Windows.Forms.Control)(object)this.textAssunto).Size = new System.Drawing.Size(151, 17);
		((System.Windows.Forms.Control)(object)this.textAssunto).TabIndex = 63;
		((System.Windows.Forms.Control)(object)this.textAssunto).Text = "Assunto do E-mail";
		this.editMemoMensagemPersonalizada.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.editMemoMensagemPersonalizada.Location = new System.Drawing.Point(5, 137);
		this.editMemoMensagemPersonalizada.MinimumSize = new System.Drawing.Size(20, 20);
		this.editMemoMensagemPersonalizada.Name = "editMemoMensagemPersonalizada";
		this.editMemoMensagemPersonalizada.Size = new System.Drawing.Size(668, 268);
		this.editMemoMensagemPersonalizada.TabIndex = 62;
		((System.Windows.Forms.Control)(object)this.htmlBtn).Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		((System.Windows.Forms.Control)(object)this.htmlBtn).Location = new System.Drawing.Point(533, 411);
		((System.Windows.Forms.Control)(object)this.htmlBtn).Name = "htmlBtn";
		((System.Windows.Forms.Control)(object)this.htmlBtn).Size = new System.Drawing.Size(139, 23);
		((System.Windows.Forms.Control)(object)this.htmlBtn).TabIndex = 21;
		((System.Windows.Forms.Control)(object)this.htmlBtn).Text = "Importar HTML";
		((System.Windows.Forms.Control)(object)this.htmlBtn).Click += new System.EventHandler(HtmlBtn_Click);
		((System.Windows.Forms.Control)(object)this.editMemoAssuntoPersonalizado).Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.editMemoAssuntoPersonalizado.DataSourceInformation = null;
		((System.Windows.Forms.Control)(object)this.editMemoAssuntoPersonalizado).Location = new System.Drawing.Point(3, 36);
		((System.Windows.Forms.Control)(object)this.editMemoAssuntoPersonalizado).Name = "editMemoAssuntoPersonalizado";
		((System.Windows.Forms.Control)(object)this.editMemoAssuntoPersonalizado).Size = new System.Drawing.Size(670, 67);
		((System.Windows.Forms.Control)(object)this.editMemoAssuntoPersonalizado).TabIndex = 60;
		((System.Windows.Forms.Control)(object)this.eventoPage).Controls.Add((System.Windows.Forms.Control)(object)this.eventTituloText);
		((System.Windows.Forms.Control)(object)this.eventoPage).Controls.Add((System.Windows.Forms.Control)(object)this.staticText2);
		((System.Windows.Forms.Control)(object)this.eventoPage).Controls.Add((System.Windows.Forms.Control)(object)this.editMemoMensagemEventoPersonalizada);
		((System.Windows.Forms.Control)(object)this.eventoPage).Controls.Add((System.Windows.Forms.Control)(object)this.htmlEventoBtn);
		((System.Windows.Forms.Control)(object)this.eventoPage).Controls.Add((System.Windows.Forms.Control)(object)this.editMemoAssuntoEventoPersonalizado);
		((System.Windows.Forms.Control)(object)this.eventoPage).Name = "eventoPage";
		this.eventoPage.Size = new System.Drawing.Size(681, 439);
		((System.Windows.Forms.Control)(object)this.eventoPage).Text = "Eventos";
		((System.Windows.Forms.Control)(object)this.eventTituloText).Font = new System.Drawing.Font("Tahoma", 7.199999f);
		((System.Windows.Forms.Control)(object)this.eventTituloText).ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
		this.eventTituloText.LinkedTo = null;
		((System.Windows.Forms.Control)(object)this.eventTituloText).Location = new System.Drawing.Point(3, 17);
		((System.Windows.Forms.Control)(object)this.eventTituloText).Name = "eventTituloText";
		((System.Windows.Forms.Control)(object)this.eventTituloText).Size = new System.Drawing.Size(197, 16);
		((System.Windows.Forms.Control)(object)this.eventTituloText).TabIndex = 70;
		((System.Windows.Forms.Control)(object)this.eventTituloText).Text = "Assunto do E-mail para eventos";
		((System.Windows.Forms.Control)(object)this.staticText2).Font = new System.Drawing.Font("Tahoma", 7.199999f);
		((System.Windows.Forms.Control)(object)this.staticText2).ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
		this.staticText2.LinkedTo = null;
		((System.Windows.Forms.Control)(object)this.staticText2).Location = new System.Drawing.Point(3, 121);
		((System.Windows.Forms.Control)(object)this.staticText2).Name = "staticText2";
		((System.Windows.Forms.Control)(object)this.staticText2).Size = new System.Drawing.Size(151, 14);
		((System.Windows.Forms.Control)(object)this.staticText2).TabIndex = 69;
		((System.Windows.Forms.Control)(object)this.staticText2).Text = "Template do E-mail";
		this.editMemoMensagemEventoPersonalizada.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.editMemoMensagemEventoPersonalizada.Location = new System.Drawing.Point(5, 138);
		this.editMemoMensagemEventoPersonalizada.MinimumSize = new System.Drawing.Size(20, 20);
		this.editMemoMensagemEventoPersonalizada.Name = "editMemoMensagemEventoPersonalizada";
		this.editMemoMensagemEventoPersonalizada.Size = new System.Drawing.Size(668, 267);
		this.editMemoMensagemEventoPersonalizada.TabIndex = 68;
		((System.Windows.Forms.Control)(object)this.htmlEventoBtn).Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		((System.Windows.Forms.Control)(object)this.htmlEventoBtn).Location = new System.Drawing.Point(538, 411);
		((System.Windows.Forms.Control)(object)this.htmlEventoBtn).Name = "htmlEventoBtn";
		((System.Windows.Forms.Control)(object)this.htmlEventoBtn).Size = new System.Drawing.Size(139, 23);
		((System.Windows.Forms.Control)(object)this.htmlEventoBtn).TabIndex = 69;
		((System.Windows.Forms.Control)(object)this.htmlEventoBtn).Text = "Importar HTML";
		((System.Windows.Forms.Control)(object)this.htmlEventoBtn).Click += new System.EventHandler(htmlEventoBtn_Click);
		((System.Windows.Forms.Control)(object)this.editMemoAssuntoEventoPersonalizado).Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.editMemoAssuntoEventoPersonalizado.DataSourceInformation = null;
		((System.Windows.Forms.Control)(object)this.editMemoAssuntoEventoPersonalizado).Location = new System.Drawing.Point(3, 36);
		((System.Windows.Forms.Control)(object)this.editMemoAssuntoEventoPersonalizado).Name = "editMemoAssuntoEventoPersonalizado";
		((System.Windows.Forms.Control)(object)this.editMemoAssuntoEventoPersonalizado).Size = new System.Drawing.Size(670, 67);
		((System.Windows.Forms.Control)(object)this.editMemoAssuntoEventoPersonalizado).TabIndex = 64;
		((System.Windows.Forms.Control)(object)this.cartaCorrecaoPage).Controls.Add((System.Windows.Forms.Control)(object)this.cceTituloText);
		((System.Windows.Forms.Control)(object)this.cartaCorrecaoPage).Controls.Add((System.Windows.Forms.Control)(object)this.staticText3);
		((System.Windows.Forms.Control)(object)this.cartaCorrecaoPage).Controls.Add((System.Windows.Forms.Control)(object)this.editMemoMensagemCcePersonalizada);
		((System.Windows.Forms.Control)(object)this.cartaCorrecaoPage).Controls.Add((System.Windows.Forms.Control)(object)this.htmlCceBtn);
		((System.Windows.Forms.Control)(object)this.cartaCorrecaoPage).Controls.Add((System.Windows.Forms.Control)(object)this.editMemoAssuntoCcePersonalizado);
		((System.Windows.Forms.Control)(object)this.cartaCorrecaoPage).Name = "cartaCorrecaoPage";
		this.cartaCorrecaoPage.Size = new System.Drawing.Size(681, 439);
		((System.Windows.Forms.Control)(object)this.cartaCorrecaoPage).Text = "Carta de Correção";
		((System.Windows.Forms.Control)(object)this.cceTituloText).Font = new System.Drawing.Font("Tahoma", 7.199999f);
		((System.Windows.Forms.Control)(object)this.cceTituloText).ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
		this.cceTituloText.LinkedTo = null;
		((System.Windows.Forms.Control)(object)this.cceTituloText).Location = new System.Drawing.Point(3, 17);
		((System.Windows.Forms.Control)(object)this.cceTituloText).Name = "cceTituloText";
		((System.Windows.Forms.Control)(object)this.cceTituloText).Size = new System.Drawing.Size(240, 16);
		((System.Windows.Forms.Control)(object)this.cceTituloText).TabIndex = 70;
		((System.Windows.Forms.Control)(object)this.cceTituloText).Text = "Assunto do E-mail para Carta de Correção";
		((System.Windows.Forms.Control)(object)this.staticText3).Font = new System.Drawing.Font("Tahoma", 7.199999f);
		((System.Windows.Forms.Control)(object)this.staticText3).ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
		this.staticText3.LinkedTo = null;
		((System.Windows.Forms.Control)(object)this.staticText3).Location = new System.Drawing.Point(3, 121);
		((System.Windows.Forms.Control)(object)this.staticText3).Name = "staticText3";
		((System.Windows.Forms.Control)(object)this.staticText3).Size = new System.Drawing.Size(151, 14);
		((System.Windows.Forms.Control)(object)this.staticText3).TabIndex = 69;
		((System.Windows.Forms.Control)(object)this.staticText3).Text = "Template do E-mail";
		this.editMemoMensagemCcePersonalizada.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.editMemoMensagemCcePersonalizada.Location = new System.Drawing.Point(5, 138);
		this.editMemoMensagemCcePersonalizada.MinimumSize = new System.Drawing.Size(20, 20);
		this.editMemoMensagemCcePersonalizada.Name = "editMemoMensagemCcePersonalizada";
		this.editMemoMensagemCcePersonalizada.Size = new System.Drawing.Size(668, 267);
		this.editMemoMensagemCcePersonalizada.TabIndex = 68;
		((System.Windows.Forms.Control)(object)this.htmlCceBtn).Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		((System.Windows.Forms.Control)(object)this.htmlCceBtn).Location = new System.Drawing.Point(538, 411);
		((System.Windows.Forms.Control)(object)this.htmlCceBtn).Name = "htmlCceBtn";
		((System.Windows.Forms.Control)(object)this.htmlCceBtn).Size = new System.Drawing.Size(139, 23);
		((System.Windows.Forms.Control)(object)this.htmlCceBtn).TabIndex = 69;
		((System.Windows.Forms.Control)(object)this.htmlCceBtn).Text = "Importar HTML";
		((System.Windows.Forms.Control)(object)this.htmlCceBtn).Click += new System.EventHandler(htmlCceBtn_Click);
		((System.Windows.Forms.Control)(object)this.editMemoAssuntoCcePersonalizado).Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.editMemoAssuntoCcePersonalizado.DataSourceInformation = null;
		((System.Windows.Forms.Control)(object)this.editMemoAssuntoCcePersonalizado).Location = new System.Drawing.Point(3, 36);
		((System.Windows.Forms.Control)(object)this.editMemoAssuntoCcePersonalizado).Name = "editMemoAssuntoCcePersonalizado";
		((System.Windows.Forms.Control)(object)this.editMemoAssuntoCcePersonalizado).Size = new System.Drawing.Size(670, 67);
		((System.Windows.Forms.Control)(object)this.editMemoAssuntoCcePersonalizado).TabIndex = 64;
		((System.Windows.Forms.Control)(object)this.cmdCancel).Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		((System.Windows.Forms.Control)(object)this.cmdCancel).Location = new System.Drawing.Point(93, 503);
		((System.Windows.Forms.Control)(object)this.cmdCancel).Name = "cmdCancel";
		((System.Windows.Forms.Control)(object)this.cmdCancel).Size = new System.Drawing.Size(75, 23);
		((System.Windows.Forms.Control)(object)this.cmdCancel).TabIndex = 20;
		((System.Windows.Forms.Control)(object)this.cmdCancel).Text = "Cancelar";
		((System.Windows.Forms.Control)(object)this.cmdCancel).Click += new System.EventHandler(cmdCancel_Click);
		((System.Windows.Forms.Control)(object)this.cmdOk).Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		((System.Windows.Forms.Control)(object)this.cmdOk).Location = new System.Drawing.Point(12, 503);
		((System.Windows.Forms.Control)(object)this.cmdOk).Name = "cmdOk";
		((System.Windows.Forms.Control)(object)this.cmdOk).Size = new System.Drawing.Size(75, 23);
		((System.Windows.Forms.Control)(object)this.cmdOk).TabIndex = 19;
		((System.Windows.Forms.Control)(object)this.cmdOk).Text = "Ok";
		((System.Windows.Forms.Control)(object)this.cmdOk).Click += new System.EventHandler(cmdOk_Click);
		((System.Windows.Forms.Control)(object)this.txtTemplateNome).Font = new System.Drawing.Font("Tahoma", 7.199999f);
		((System.Windows.Forms.Control)(object)this.txtTemplateNome).ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
		this.txtTemplateNome.LinkedTo = this.EditTextTemplateName;
		((System.Windows.Forms.Control)(object)this.txtTemplateNome).Location = new System.Drawing.Point(10, 8);
		((System.Windows.Forms.Control)(object)this.txtTemplateNome).Name = "txtTemplateNome";
		((System.Windows.Forms.Control)(object)this.txtTemplateNome).Size = new System.Drawing.Size(101, 17);
		((System.Windows.Forms.Control)(object)this.txtTemplateNome).TabIndex = 69;
		((System.Windows.Forms.Control)(object)this.txtTemplateNome).Text = "Nome do Template";
		this.EditTextTemplateName.DataSourceInformation = null;
		((System.Windows.Forms.Control)(object)this.EditTextTemplateName).Location = new System.Drawing.Point(111, 8);
		((System.Windows.Forms.Control)(object)this.EditTextTemplateName).Name = "EditTextTemplateName";
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).Appearance.Font = new System.Drawing.Font("Tahoma", 7.25f);
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).Appearance.Options.UseFont = true;
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).Appearance.Options.UseTextOptions = true;
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).AppearanceDisabled.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).AppearanceDisabled.Options.UseBackColor = true;
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).AppearanceDisabled.Options.UseForeColor = true;
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(255, 243, 156);
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).AppearanceFocused.Options.UseBackColor = true;
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).AppearanceFocused.Options.UseForeColor = true;
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).AppearanceReadOnly.BackColor = System.Drawing.Color.FromArgb(217, 229, 242);
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).AppearanceReadOnly.Options.UseBackColor = true;
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).AppearanceReadOnly.Options.UseForeColor = true;
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).AutoHeight = false;
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).DisplayFormat.FormatString = "f0";
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).EditFormat.FormatString = "f0";
		((DevExpress.XtraEditors.Repository.RepositoryItem)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
		((System.Windows.Forms.Control)(object)this.EditTextTemplateName).Size = new System.Drawing.Size(247, 17);
		((System.Windows.Forms.Control)(object)this.EditTextTemplateName).TabIndex = 68;
		base.Appearance.Options.UseFont = true;
		((ContainerControl)this).AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
		((ContainerControl)this).AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		((System.Windows.Forms.Form)this).ClientSize = new System.Drawing.Size(711, 538);
		((System.Windows.Forms.Control)this).Controls.Add((System.Windows.Forms.Control)(object)this.txtTemplateNome);
		((System.Windows.Forms.Control)this).Controls.Add((System.Windows.Forms.Control)(object)this.EditTextTemplateName);
		((System.Windows.Forms.Control)this).Controls.Add((System.Windows.Forms.Control)(object)this.cmdCancel);
		((System.Windows.Forms.Control)this).Controls.Add((System.Windows.Forms.Control)(object)this.cmdOk);
		((System.Windows.Forms.Control)this).Controls.Add((System.Windows.Forms.Control)(object)this.templateEmailTabPage);
		base.IconOptions.ShowIcon = false;
		((System.Windows.Forms.Form)this).Margin = new System.Windows.Forms.Padding(4);
		((System.Windows.Forms.Control)this).MinimumSize = new System.Drawing.Size(451, 349);
		((System.Windows.Forms.Control)this).Name = "EmailCustomizadoForm";
		((System.Windows.Forms.Form)this).StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		((System.Windows.Forms.Control)this).Text = "Template de e-mail";
		((System.ComponentModel.ISupportInitialize)this.templateEmailTabPage).EndInit();
		((System.Windows.Forms.Control)(object)this.templateEmailTabPage).ResumeLayout(false);
		((System.Windows.Forms.Control)(object)this.autorizacaoPage).ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)((DevExpress.XtraEditors.BaseEdit)this.editMemoAssuntoPersonalizado).Properties).EndInit();
		((System.Windows.Forms.Control)(object)this.eventoPage).ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)((DevExpress.XtraEditors.BaseEdit)this.editMemoAssuntoEventoPersonalizado).Properties).EndInit();
		((System.Windows.Forms.Control)(object)this.cartaCorrecaoPage).ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)((DevExpress.XtraEditors.BaseEdit)this.editMemoAssuntoCcePersonalizado).Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)((DevExpress.XtraEditors.BaseEdit)this.EditTextTemplateName).Properties).EndInit();
		((System.Windows.Forms.Control)(object)this).ResumeLayout(false);
	}
}
