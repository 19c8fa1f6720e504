/*
 * Keeps one process-wide connection to the SAP Business One client. Connect attaches through the
 * UI API, takes the DI company from the client and subscribes to menu, item and form-data events.
 * Each event is handed to the menu and form dispatchers, and their result becomes the bubble flag,
 * so false cancels the client's own handling. SAPApp and CompanySbo stay null until Connect runs.
 */
using System;
using System.Windows.Forms;
using Nampula.UI.Helpers;
using MenuItem = Nampula.UI.Helpers.MenuItem;

namespace Nampula.UI
{
    /// <summary>A conexão com o cliente do SAP Business One (UI API) e a sua empresa (DI API).</summary>
    public class ApplicationSAP
    {
        private static ApplicationSAP s_instance;

        protected ApplicationSAP()
        {
        }

        public static ApplicationSAP GetInstance()
        {
            // Created on the first call and reused after that.
            return s_instance ?? (s_instance = new ApplicationSAP());
        }

        public SAPbouiCOM.Application SAPApp { get; private set; }

        public SAPbobsCOM.Company CompanySbo { get; private set; }

        public void Connect(string pConnectionString)
        {
            var gui = new SAPbouiCOM.SboGuiApi();
            gui.Connect(pConnectionString);
            SAPApp = gui.GetApplication(-1);
            // The DI company is taken from the client's own session instead of a separate login.
            CompanySbo = (SAPbobsCOM.Company)SAPApp.Company.GetDICompany();
            SAPApp.MenuEvent += SapMenuEvent;
            SAPApp.ItemEvent += SapItemEvent;
            SAPApp.FormDataEvent += SapFormDataEvent;
        }

        private void SapMenuEvent(ref SAPbouiCOM.MenuEvent pVal, out bool pBubbleEvent)
        {
            // The && short-circuits: when a MenuItem handler returns false, the form manager is
            // not asked, and either false stops the client's action.
            pBubbleEvent = MenuItem.Dispatch(pVal.MenuUID, pVal.BeforeAction)
                && FormSystemManager.Instance().Dispatch(pVal.MenuUID, pVal.BeforeAction);
        }

        private void SapItemEvent(string pFormUID, ref SAPbouiCOM.ItemEvent pVal, out bool pBubbleEvent)
        {
            // Item events are routed by form UID; the dispatcher's answer decides whether the
            // client continues.
            pBubbleEvent = FormSystemManager.Instance().Dispatch(pFormUID, pVal);
        }

        private void SapFormDataEvent(ref SAPbouiCOM.BusinessObjectInfo pInfo, out bool pBubbleEvent)
        {
            pBubbleEvent = FormSystemManager.Instance().Dispatch(pInfo);
        }

        /// <summary>Inclui sob o menu pai a entrada "Log", que mostra as mensagens desta sessão.</summary>
        public void CreateLogginMenu(MenuItem pParent)
        {
            new MenuItem(pParent, BoMenuType.mt_STRING, "Log").OnAfterClick += (s, e) =>
            {
                // The using disposes the window once the modal dialog closes. Its text is a
                // snapshot of the messages taken at click time.
                using (var form = new System.Windows.Forms.Form { Text = "Log", Width = 640, Height = 400, StartPosition = FormStartPosition.CenterScreen })
                {
                    form.Controls.Add(new TextBox
                    {
                        Dock = DockStyle.Fill,
                        Multiline = true,
                        ReadOnly = true,
                        ScrollBars = ScrollBars.Both,
                        Text = string.Join(Environment.NewLine, Application.GetInstance().Messages)
                    });
                    form.ShowDialog();
                }
            };
        }
    }
}
