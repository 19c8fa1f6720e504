/*
 * Builds the add-on's menu tree inside the SAP Business One client and connects each entry to the
 * window or action it opens. The constructor creates a root popup under the given parent and fills
 * it with document and event entries. It then adds a Configuração popup holding settings entries,
 * a tax-reform sub-popup, and login, permission and license entries. Separately, it rebuilds the
 * Declaração de Exportação entry under menu "2048". Most entries go through the generic
 * ShowForm<T>, which builds a new form on each click and reports any failure through
 * Program.ShowMessageError rather than letting it escape the menu event.
 */
using System;
using System.Linq;
using InvoiceOne.UI.Disabling;
using InvoiceOne.UI.Events;
using InvoiceOne.UI.FollowUp;
using InvoiceOne.UI.Properties;
using InvoiceOne.UI.Settings.BeneficioFiscal;
using InvoiceOne.UI.Settings.DanfeCustomizado;
using InvoiceOne.UI.Settings.DeterminacaoCclass;
using InvoiceOne.UI.Settings.ExportacaoIndireta;
using Nampula.UI;
using Nampula.UI.Helpers;
using TaxOne.UI.Servicos;
using TaxOne.UI.DeclaracaoExportacoes;
using TaxOne.UI.Configuracoes;

namespace InvoiceOne.UI
{
    public class MenuItemService
    {
        /// <summary>
        /// Holds the UID of the root popup created by the most recent constructor call. It is null
        /// until an instance is built and is overwritten if another instance is built.
        /// </summary>
        public static string MenuId ;
        public MenuItemService( MenuItem pParentMenu)
        {
            var menu = new MenuItem(pParentMenu, BoMenuType.mt_POPUP, "TaxPlus NF-e / NFC-e", Resources.icon);
            MenuId = menu.UID;
            var openHelpMenu = Application.GetInstance().GetMenu("3072");
            new MenuItem(menu, BoMenuType.mt_STRING, "Acompanhamento de Documentos (Follow-Up)")
                .OnAfterClick += ShowForm<FollowUpForm>;
            new MenuItem(menu, BoMenuType.mt_STRING, "Administração de Eventos")
                .OnAfterClick += ShowForm<EventListForm>;
                
            new MenuItem(menu, BoMenuType.mt_STRING, "Eventos - Reforma Tributária")
                .OnAfterClick += ShowForm<EventoReformaTributariaListForm>;

            new MenuItem(menu, BoMenuType.mt_STRING, "Inutilização de Numeração")
                .OnAfterClick += ShowForm<DisablingListForm>;

            //Create configuração subMenu 
            var configMenu = new MenuItem(menu, BoMenuType.mt_POPUP, "Configuração");
            // Each ShowForm<T> handler creates a new form on every click, so repeated clicks open
            // separate windows, unlike Parâmetros Gerais below.
            new MenuItem(configMenu, BoMenuType.mt_STRING, "Cadastro de Entidades").OnAfterClick += ShowForm<frmEntidadeLista>;
            new MenuItem(configMenu, BoMenuType.mt_STRING, "Cadastro de Responsável").OnAfterClick += ShowForm<frmResponsavelLista>;
            new MenuItem(configMenu, BoMenuType.mt_STRING, "Cadastro de Modelo Fiscal").OnAfterClick += ShowForm<frmModeloNotaFiscalLista>;
            new MenuItem(configMenu, BoMenuType.mt_STRING, "Cadastro de Códigos de Serviço").OnAfterClick += ShowForm<CadastroCodigoServicoForm>;
            new MenuItem(configMenu, BoMenuType.mt_STRING, "Cadastro de Países - BACEN").OnAfterClick += ShowForm<Settings.PaisesBACENForm>;
            new MenuItem(configMenu, BoMenuType.mt_STRING, "DANFe Customizado").OnAfterClick += ShowForm<DanfeCustomizadoForm>;
            // Routed through a guard instead of ShowForm so that a second settings window is not
            // opened while one is already open.
            new MenuItem(configMenu, BoMenuType.mt_STRING, "Parâmetros Gerais").OnAfterClick += MenuItemService_OnAfterClick;
            new MenuItem(configMenu, BoMenuType.mt_STRING, "Código de NCM por Utilização").OnAfterClick += ShowForm<Settings.UsageNCMCodeForm>;
            new MenuItem(configMenu, BoMenuType.mt_STRING, "Relação CST Para CSOSN").OnAfterClick += ShowForm<Settings.RelationCstCsosnForm>;
            new MenuItem(configMenu, BoMenuType.mt_STRING, "Cadastro de Carga Tributária (IBPT)").OnAfterClick += ShowForm<Settings.CargaTributariaIbptForm>;
            new MenuItem(configMenu, BoMenuType.mt_STRING, "Configuração Status do Documento").OnAfterClick += ShowForm<Settings.StatusConfigForm>;
            new MenuItem(configMenu, BoMenuType.mt_STRING, "Cadastro de Cartões de Crédito").OnAfterClick += ShowForm<CartoesCreditoForm>;
            new MenuItem(configMenu, BoMenuType.mt_STRING, "Código de Benefício Fiscal / Indicador de Escala Relevante").OnAfterClick += ShowForm<Settings.RelevanceIndicatorForm>;
            new MenuItem(configMenu, BoMenuType.mt_STRING, "Código do Benefício Fiscal por UF").OnAfterClick += ShowForm<BeneficioFiscalListaForm>;
            new MenuItem(configMenu, BoMenuType.mt_STRING, "Configurações de Exportação Indireta").OnAfterClick += ShowForm<ExportacaoIndiretaForm>;
            // This entry is not attached to configMenu. The method removes and then re-adds its
            // own entry under menu "2048".
            CriarMenuDeclaracaoExportacao();
            CriarMenuImposto(configMenu);
            ApplicationSAP.GetInstance().CreateLogginMenu(configMenu);

            var Permissoes = new MenuItem(configMenu, BoMenuType.mt_STRING, "Criar Permissões TaxPlus NF-e / NFC-e");
            Permissoes.OnAfterClick += PermissoesOnOnAfterClick;
            LicenseControlLib.LicenseService.Instance.CreateMenu(configMenu);
        }

        private void CriarMenuImposto(MenuItem configMenu)
        {
            // The tax-reform popup sits inside the Configuração popup, and its two string entries
            // open their list and classification forms through ShowForm.
            MenuItem configMenuReformaTributaria = new MenuItem(configMenu, BoMenuType.mt_POPUP, "Reforma Tributária");
            MenuItem configMenuReformaTributariaAliquota = new MenuItem(configMenuReformaTributaria, BoMenuType.mt_STRING, "Configurações de Alíquotas");
            configMenuReformaTributariaAliquota.OnAfterClick += ShowForm<ListaAliquotaForm>;

            MenuItem configMenuReformaTributariaTributacaoCclass = new MenuItem(configMenuReformaTributaria, BoMenuType.mt_STRING, "Classificação Tributária");
            configMenuReformaTributariaTributacaoCclass.OnAfterClick += ShowForm<TributacaoCclassForm>;
        }

        /// <summary>
        /// Counts SettingForm instances among Windows Forms' open forms. With one or more present,
        /// the click does nothing; otherwise it hands the same sender and arguments to ShowForm.
        /// </summary>
        private void MenuItemService_OnAfterClick(object sender, MenuEventArgs e)
        {
            if (System.Windows.Forms.Application.OpenForms.OfType<Settings.SettingForm>().Count() >= 1)
            {
                return;
            }

            ShowForm<Settings.SettingForm>(sender, e);
        }

        private void PermissoesOnOnAfterClick(object sender, MenuEventArgs menuEventArgs)
        {
            var security = new TaxOne.UI.Permissoes.PermissoesNfe();
            // The success text is written to the status bar only after CheckForNewPermission
            // returns without throwing. On failure, the inner exception is shown when there is
            // one, otherwise the exception itself.
            try
            {
                WaitingStatusHelper.WaintigFor(() => security.CheckForNewPermission(), "[TaxPlus NF-e / NFC-e] Criando permissões ...");
                var message = "[TaxPlus NF-e / NFC-e] Permissões criadas com sucesso!";
                Application.GetInstance().SetTextOnStatusBar(message, BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Success);
            }
            catch (Exception ex)
            {
                MessageExceptionForm.Show(ex.InnerException ?? ex);
            }
        }

        private void CriarMenuDeclaracaoExportacao()
        {
            // Removing first keeps menu "2048" from gaining a duplicate entry each time the menus
            // are built, for example when the service is constructed again.
            RemoverMenuDeclaracaoExportacao();
            var financeMenu = Application.GetInstance().GetMenu("2048");
            var lancamentosManualMenu = new MenuItem(financeMenu, BoMenuType.mt_STRING, "Declaração de Exportação");
            lancamentosManualMenu.OnAfterClick += ShowForm<frmDeclaracaoExportacaoLista>;
        }
        /// <summary>
        /// Matches submenus by exact caption, so every entry titled Declaração de Exportação under
        /// menu "2048" is removed, whoever added it. Entries with any other caption stay.
        /// </summary>
        private void RemoverMenuDeclaracaoExportacao()
        {
            var sboApp = ApplicationSAP.GetInstance().SAPApp;
            SAPbouiCOM.MenuItem ExportsMenu = sboApp.Menus.Item("2048");
            // Walks a copied list so that removals made inside the loop do not change the sequence
            // being iterated.
            foreach(object subMenu in ExportsMenu.SubMenus.Cast<object>().ToList())
            {
                SAPbouiCOM.MenuItem item = subMenu as SAPbouiCOM.MenuItem;

                // The as cast yields null for anything that is not a MenuItem, and the is check
                // skips those before String is read.
                if (item is SAPbouiCOM.MenuItem && item.String.Equals("Declaração de Exportação"))
                {
                    ExportsMenu.SubMenus.Remove(item);
                }
            }
        }

        /// <summary>
        /// The new() constraint lets the handler build the form itself. Any exception from the
        /// constructor or from Show is caught and displayed, using the inner exception when
        /// present, instead of propagating into the menu event.
        /// </summary>
        private void ShowForm<T>(object pSender, MenuEventArgs e) where T : Form, new()
        {
            try
            {
                new T().Show();
            }
            catch (Exception ex)
            {
                Program.ShowMessageError(ex.InnerException ?? ex);
            }
        }
        /// <summary>
        /// Opens the form of the user-defined object named udoName through the SAP UI application.
        /// Errors are reported the same way as in ShowForm rather than thrown to the caller.
        /// </summary>
        public void ShowUdoForm(string udoName)
        {
            try
            {

                var sboApplicaction = ApplicationSAP.GetInstance().SAPApp;

                sboApplicaction.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_UserDefinedObject, udoName, "");
            }
            catch (Exception ex)
            {
                Program.ShowMessageError(ex.InnerException ?? ex);
            }
        }
    }
}
