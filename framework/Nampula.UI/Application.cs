using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nampula.DI;
using Nampula.UI.Helpers;
using MenuItem = Nampula.UI.Helpers.MenuItem;
using Nampula.UI.Helpers.Extentions;

namespace Nampula.UI
{
    /// <summary>The user and company the application works for.</summary>
    public class Company
    {
        public string DatabaseName { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>
    /// The add-on's application. StartApplication connects to the SAP Business One client when the program was
    /// started by it (connection string as the first command-line argument), raises OnStartConnection and
    /// OnStartCreateMenu, and hands SAP's events to the menus and form hooks. Without SAP (a stand-alone tool)
    /// it works on Nampula.DI's connection.
    /// </summary>
    public class Application
    {
        private static Application s_instance;
        private readonly List<string> _messages = new List<string>();
        private MainWindow _mainForm;
        private Company _company;

        protected Application()
        {
        }

        public static Application GetInstance()
        {
            return s_instance ?? (s_instance = new Application());
        }

        public event EventHandler<ApplicationEventArgs> OnStartConnection;
        public event EventHandler<ApplicationEventArgs> OnStartCreateMenu;
        public event EventHandler<ApplicationEventArgs> OnShutDown;

        /// <summary>Prefix of the ids of the menus the application creates (mnu + NameSpace + sequence).</summary>
        public string NameSpace { get; private set; }

        public bool IsConnectedToSap { get { return ApplicationSAP.GetInstance().SAPApp != null; } }

        /// <summary>The messages sent to the status bar in this session.</summary>
        public IList<string> Messages { get { return _messages; } }

        public Company Company
        {
            get
            {
                if (_company != null) return _company;
                var param = Connection.Instance.ConnectionParameter;
                return new Company { DatabaseName = param?.CompanyDb, UserName = param?.UserName };
            }
        }

        public bool StartApplication(string pNameSpace)
        {
            NameSpace = pNameSpace;
            var args = Environment.GetCommandLineArgs();
            var connectionString = args.Length > 1 && !args[1].StartsWith("-") ? args[1] : null;
            if (connectionString != null)
            {
                var sap = ApplicationSAP.GetInstance();
                sap.Connect(connectionString);
                sap.SAPApp.AppEvent += SapAppEvent;
                _company = new Company { DatabaseName = sap.CompanySbo.CompanyDB, UserName = sap.CompanySbo.UserName };
            }
            OnStartConnection?.Invoke(this, new ApplicationEventArgs());
            if (IsConnectedToSap)
                OnStartCreateMenu?.Invoke(this, new ApplicationEventArgs());
            return true;
        }

        private void SapAppEvent(SAPbouiCOM.BoAppEventTypes pEventType)
        {
            if (pEventType == SAPbouiCOM.BoAppEventTypes.aet_LanguageChanged) return;
            ShutDown();
        }

        private void ShutDown()
        {
            OnShutDown?.Invoke(this, new ApplicationEventArgs());
        }

        /// <summary>The hidden window that keeps the add-on's message loop running.</summary>
        public Form MainForm()
        {
            if (_mainForm == null || _mainForm.IsDisposed) _mainForm = new MainWindow();
            return _mainForm;
        }

        /// <summary>The database connection of the company the SAP client is logged on.</summary>
        public ConnectionParameter GetParam()
        {
            var current = Connection.Instance.ConnectionParameter ?? new ConnectionParameter();
            var company = ApplicationSAP.GetInstance().CompanySbo;
            if (company == null) return current;
            DbServerType serverType;
            return new ConnectionParameter
            {
                DbServerType = Enum.TryParse(company.DbServerType.ToString(), out serverType) ? serverType : current.DbServerType,
                Server = string.IsNullOrEmpty(company.Server) ? current.Server : company.Server,
                CompanyDb = company.CompanyDB,
                Database = company.CompanyDB,
                DBUser = string.IsNullOrEmpty(company.DbUserName) ? current.DBUser : company.DbUserName,
                DBPassword = string.IsNullOrEmpty(company.DbPassword) ? current.DBPassword : company.DbPassword,
                UserName = company.UserName,
                ApplicationName = NameSpace,
                IsHostedEnvironment = current.IsHostedEnvironment
            };
        }

        public MenuItem GetMenu(string pUID)
        {
            return new MenuItem(pUID);
        }

        public void SetTextOnStatusBar(string pMessage, BoMessageTime pTime, BoStatusBarMessageType pType)
        {
            _messages.Add(DateTime.Now.ToString("HH:mm:ss") + " " + pMessage);
            var app = ApplicationSAP.GetInstance().SAPApp;
            if (app == null)
            {
                Console.Error.WriteLine(pMessage);
                return;
            }
            SAPbouiCOM.BoMessageTime time;
            SAPbouiCOM.BoStatusBarMessageType type;
            Enum.TryParse(pTime.ToString(), out time);
            Enum.TryParse(pType.ToString(), out type);
            app.StatusBar.SetText(pMessage, time, type);
        }

        /// <summary>Opens the SAP form of the linked object (business partner, document...) with the first value as its key.</summary>
        public void PeformLinkedButton(Form pForm, LinkedButtonEventArgs pArgs)
        {
            var app = ApplicationSAP.GetInstance().SAPApp;
            if (app == null)
                throw new InvalidOperationException("O cliente do SAP Business One não está conectado.");
            var key = Convert.ToString(pArgs.Values?.FirstOrDefault());
            var objectType = ((int)pArgs.LinkedObjectType).ToString();
            app.OpenForm((SAPbouiCOM.BoFormObjectEnum)(int)pArgs.LinkedObjectType, objectType, key);
        }

        private class MainWindow : Form
        {
            public MainWindow()
            {
                Text = "Nampula";
                ShowInTaskbar = false;
                FormBorderStyle = FormBorderStyle.None;
                StartPosition = FormStartPosition.Manual;
                Location = new System.Drawing.Point(-32000, -32000);
                Size = new System.Drawing.Size(1, 1);
                Opacity = 0;
            }

            protected override void OnShown(EventArgs e)
            {
                base.OnShown(e);
                Hide();
            }
        }
    }
}
