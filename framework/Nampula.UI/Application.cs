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
    /// <summary>O usuário e a empresa para os quais a aplicação trabalha.</summary>
    public class Company
    {
        public string DatabaseName { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>
    /// A aplicação do add-on. O StartApplication se conecta ao cliente do SAP Business One quando o programa foi
    /// iniciado por ele (string de conexão como primeiro argumento da linha de comando), dispara OnStartConnection e
    /// OnStartCreateMenu, e entrega os eventos do SAP aos menus e aos ganchos de telas. Sem o SAP (uma ferramenta avulsa)
    /// trabalha na conexão do Nampula.DI.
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

        /// <summary>Prefixo dos ids dos menus que a aplicação cria (mnu + NameSpace + sequência).</summary>
        public string NameSpace { get; private set; }

        public bool IsConnectedToSap { get { return ApplicationSAP.GetInstance().SAPApp != null; } }

        /// <summary>As mensagens enviadas à barra de status nesta sessão.</summary>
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
            if (pEventType == SAPbouiCOM.BoAppEventTypes.aet_ShutDown
                || pEventType == SAPbouiCOM.BoAppEventTypes.aet_CompanyChanged
                || pEventType == SAPbouiCOM.BoAppEventTypes.aet_ServerTerminition)
                ShutDown();
        }

        private void ShutDown()
        {
            OnShutDown?.Invoke(this, new ApplicationEventArgs());
        }

        /// <summary>A janela oculta que mantém o laço de mensagens do add-on rodando.</summary>
        public Form MainForm()
        {
            if (_mainForm == null || _mainForm.IsDisposed) _mainForm = new MainWindow();
            return _mainForm;
        }

        /// <summary>A conexão com o banco da empresa em que o cliente SAP está logado.</summary>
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

        /// <summary>Abre a tela do SAP do objeto ligado (parceiro de negócios, documento...) com o primeiro valor como chave.</summary>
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
