// Stand-in for the SAP Business One UI API (SAPbouiCOM) and its client. The add-on connects with its connection
// string and gets the Application: the menus it adds show in the client's window (ClientWindow), where a
// click fires the menu event, and where a SAP document form can be opened by type and entry; the forms'
// events reach the add-on through ItemEvent, FormDataEvent, MenuEvent and AppEvent as in the UI API.
// The client window lives on the thread that calls GetApplication, whose message loop runs it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace SAPbouiCOM
{
    public delegate void _IApplicationEvents_ItemEventEventHandler(string FormUID, ref ItemEvent pVal, out bool BubbleEvent);

    public delegate void _IApplicationEvents_MenuEventEventHandler(ref MenuEvent pVal, out bool BubbleEvent);

    public delegate void _IApplicationEvents_FormDataEventEventHandler(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent);

    public delegate void _IApplicationEvents_AppEventEventHandler(BoAppEventTypes EventType);

    public class SboGuiApi
    {
        private static Application _application;
        private string _connectionString;

        // The connection string is "Server=...;CompanyDB=...;UserName=..." (any of them may be missing), plain
        // or hex-encoded UTF-16 as SAP hands it to add-ons.
        public void Connect(string ConnectionString)
        {
            if (string.IsNullOrWhiteSpace(ConnectionString))
            {
                throw new ArgumentException("Connection string inválida", nameof(ConnectionString));
            }

            _connectionString = ConnectionString.Trim();
        }

        public Application GetApplication(int ApplicationId = -1)
        {
            if (_connectionString == null)
            {
                throw new InvalidOperationException("SboGuiApi não conectado: chame Connect antes de GetApplication");
            }

            if (_application == null)
            {
                _application = new Application(Settings(Decode(_connectionString)));
            }

            return _application;
        }

        private static string Decode(string text)
        {
            if (text.Length % 4 != 0 || !text.All(Uri.IsHexDigit))
            {
                return text;
            }

            var bytes = Enumerable.Range(0, text.Length / 2).Select(i => Convert.ToByte(text.Substring(i * 2, 2), 16)).ToArray();
            return Encoding.BigEndianUnicode.GetString(bytes);
        }

        private static Dictionary<string, string> Settings(string text)
        {
            return text.Split(';')
                .Select(p => p.Split(new[] { '=' }, 2))
                .Where(p => p.Length == 2)
                .ToDictionary(p => p[0].Trim(), p => p[1].Trim(), StringComparer.OrdinalIgnoreCase);
        }
    }

    public class Company
    {
        private SAPbobsCOM.Company _diCompany;

        internal Company(string serverName, string databaseName, string userName)
        {
            ServerName = serverName;
            DatabaseName = databaseName;
            UserName = userName;
        }

        public string ServerName { get; }

        public string DatabaseName { get; }

        public string UserName { get; }

        public string Name => DatabaseName;

        // The DI API company of the client's session (single sign-on), connected.
        public object GetDICompany()
        {
            if (_diCompany == null || !_diCompany.Connected)
            {
                _diCompany = new SAPbobsCOM.CompanyClass
                {
                    Server = ServerName,
                    CompanyDB = DatabaseName,
                    UserName = UserName,
                    DbServerType = SAPbobsCOM.BoDataServerTypes.dst_HANADB,
                    // the stand-in SAP server's own database login (the HANA stand-in, as SAPbobsCOM uses it)
                    DbUserName = "postgres",
                    DbPassword = "invoiceone"
                };
                if (_diCompany.Connect() != 0)
                {
                    throw new InvalidOperationException(_diCompany.GetLastErrorDescription());
                }
            }

            return _diCompany;
        }
    }

    public class Application
    {
        private readonly ClientWindow _window;

        internal Application(Dictionary<string, string> settings)
        {
            string value;
            Company = new Company(
                settings.TryGetValue("Server", out value) ? value : "127.0.0.1",
                settings.TryGetValue("CompanyDB", out value) ? value : "SBODEMOBR",
                settings.TryGetValue("UserName", out value) ? value : "manager");
            Language = settings.TryGetValue("Language", out value) && value.StartsWith("en", StringComparison.OrdinalIgnoreCase)
                ? BoLanguages.ln_English
                : BoLanguages.ln_Portuguese_Br;
            Menus = Menus.Standard(this);
            Forms = new Forms();
            StatusBar = new StatusBar(this);
            _window = new ClientWindow(this);
            _window.Show();
        }

        public event _IApplicationEvents_ItemEventEventHandler ItemEvent;

        public event _IApplicationEvents_MenuEventEventHandler MenuEvent;

        public event _IApplicationEvents_FormDataEventEventHandler FormDataEvent;

        public event _IApplicationEvents_AppEventEventHandler AppEvent;

        public Company Company { get; }

        public BoLanguages Language { get; }

        public Menus Menus { get; }

        public Forms Forms { get; }

        public StatusBar StatusBar { get; }

        public void SetStatusBarMessage(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, bool IsError = true)
        {
            StatusBar.SetText(Text, Seconds, IsError ? BoStatusBarMessageType.smt_Error : BoStatusBarMessageType.smt_Warning);
        }

        // Returns the number (1-based) of the button chosen.
        public int MessageBox(string Text, int DefaultBtn = 1, string Btn1Caption = "OK", string Btn2Caption = "", string Btn3Caption = "")
        {
            var captions = new[] { Btn1Caption, Btn2Caption, Btn3Caption }.Where(c => !string.IsNullOrEmpty(c)).ToArray();
            return MessageWindow.Ask(Text, captions, DefaultBtn);
        }

        // o menu corre na thread da janela do cliente (a de interface do SAP), mesmo chamado de outra thread
        public void ActivateMenuItem(string MenuUID)
        {
            if (_window.InvokeRequired)
            {
                _window.Invoke(new Action(() => ActivateMenuItem(MenuUID)));
                return;
            }

            if (!Menus.Exists(MenuUID))
            {
                throw new InvalidOperationException("Menu - Not found [" + MenuUID + "]");
            }

            ClickMenu(MenuUID);
        }

        // Opens the form of a business object (its number as FormObjectType) with that key, or of a user-defined object (a blank one).
        public Form OpenForm(BoFormObjectEnum FormObjectType, string ObjectType, string ObjectKey)
        {
            var objectType = FormObjectType == BoFormObjectEnum.fo_UserDefinedObject ? ObjectType : ((int)FormObjectType).ToString(CultureInfo.InvariantCulture);
            int.TryParse(ObjectKey, NumberStyles.Integer, CultureInfo.InvariantCulture, out var key);
            return OpenDocument(DocumentForms.Types.FirstOrDefault(t => t[1] == objectType)?[0] ?? objectType, objectType, key);
        }

        internal void ClickMenu(string uid)
        {
            var menuEvent = new MenuEvent { MenuUID = uid, BeforeAction = true };
            if (!Raise(MenuEvent, menuEvent))
            {
                return;
            }

            if (uid == Menus.Refresh && Forms.ActiveForm != null)
            {
                Forms.ActiveForm.Load();
                RaiseData(Forms.ActiveForm, BoEventTypes.et_FORM_DATA_LOAD);
            }

            menuEvent = new MenuEvent { MenuUID = uid, BeforeAction = false };
            Raise(MenuEvent, menuEvent);
        }

        // A SAP form of the given type, with the document (object type, entry) loaded when entry is not 0.
        internal Form OpenDocument(string formType, string objectType, int docEntry)
        {
            var form = new Form(this, formType, objectType, Forms.NextTypeCount(formType));
            Forms.Add(form);
            if (!RaiseItem(form, BoEventTypes.et_FORM_LOAD, string.Empty, true))
            {
                Forms.Remove(form);
                return null;
            }

            if (docEntry != 0)
            {
                form.Load(docEntry);
            }

            RaiseItem(form, BoEventTypes.et_FORM_LOAD, string.Empty, false);
            if (docEntry != 0)
            {
                RaiseData(form, BoEventTypes.et_FORM_DATA_LOAD);
            }

            form.Window.Show();
            return form;
        }

        internal bool RaiseItem(Form form, BoEventTypes type, string itemUid, bool before, int row = -1, int charPressed = 0)
        {
            var itemEvent = new ItemEvent
            {
                FormUID = form.UniqueID,
                FormTypeEx = form.TypeEx,
                FormTypeCount = form.TypeCount,
                FormMode = (int)form.Mode,
                EventType = type,
                ItemUID = itemUid,
                Row = row,
                CharPressed = charPressed,
                BeforeAction = before,
                ActionSuccess = !before
            };
            var handlers = ItemEvent;
            var bubble = true;
            foreach (_IApplicationEvents_ItemEventEventHandler handler in handlers?.GetInvocationList() ?? new Delegate[0])
            {
                var result = true;
                try
                {
                    handler(form.UniqueID, ref itemEvent, out result);
                }
                catch (Exception e)
                {
                    Report(e);
                }

                bubble &= result;
            }

            return bubble;
        }

        internal bool RaiseData(Form form, BoEventTypes type, bool before = false)
        {
            // In this stub every after event reports ActionSuccess as true, while SAP sets it to
            // false after a data action that failed.
            var info = new BusinessObjectInfo
            {
                FormUID = form.UniqueID,
                FormTypeEx = form.TypeEx,
                Type = form.BusinessObject.Type,
                EventType = type,
                BeforeAction = before,
                ActionSuccess = !before,
                ObjectKey = "<?xml version=\"1.0\" encoding=\"UTF-16\" ?><DocumentParams><DocEntry>" + form.BusinessObject.Key + "</DocEntry></DocumentParams>"
            };
            var handlers = FormDataEvent;
            var bubble = true;
            foreach (_IApplicationEvents_FormDataEventEventHandler handler in handlers?.GetInvocationList() ?? new Delegate[0])
            {
                var result = true;
                try
                {
                    handler(ref info, out result);
                }
                catch (Exception e)
                {
                    Report(e);
                }

                bubble &= result;
            }

            return bubble;
        }

        private bool Raise(_IApplicationEvents_MenuEventEventHandler handlers, MenuEvent menuEvent)
        {
            var bubble = true;
            foreach (_IApplicationEvents_MenuEventEventHandler handler in handlers?.GetInvocationList() ?? new Delegate[0])
            {
                var result = true;
                try
                {
                    handler(ref menuEvent, out result);
                }
                catch (Exception e)
                {
                    Report(e);
                }

                bubble &= result;
            }

            return bubble;
        }

        internal void RaiseApp(BoAppEventTypes type)
        {
            foreach (_IApplicationEvents_AppEventEventHandler handler in AppEvent?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    handler(type);
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
        }

        // A failing handler is reported on the status bar, as the client does with add-on errors.
        private void Report(Exception e)
        {
            StatusBar.SetText("Erro no add-on: " + e.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
        }

        internal void ShowStatus(string text, BoStatusBarMessageType type)
        {
            _window.ShowStatus(text, type);
        }

        internal void MenusChanged()
        {
            _window.RefreshMenus();
        }
    }

    public class StatusBar
    {
        private readonly Application _application;

        internal StatusBar(Application application)
        {
            _application = application;
        }

        public void SetText(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, BoStatusBarMessageType Type = BoStatusBarMessageType.smt_Error)
        {
            // Seconds is ignored in this stub, while SAP keeps the message shown for the time the
            // BoMessageTime value names.
            _application.ShowStatus(Text, Type);
        }
    }

    public class ItemEvent
    {
        public string FormUID { get; internal set; }
        public string FormTypeEx { get; internal set; }
        public int FormType => int.TryParse(FormTypeEx, NumberStyles.Integer, CultureInfo.InvariantCulture, out var type) ? type : 0;
        public int FormTypeCount { get; internal set; }
        public int FormMode { get; internal set; }
        public BoEventTypes EventType { get; internal set; }
        public string ItemUID { get; internal set; }
        public string ColUID { get; internal set; } = string.Empty;
        public int Row { get; internal set; }
        public int CharPressed { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public bool ActionSuccess { get; internal set; }
    }

    public class MenuEvent
    {
        public string MenuUID { get; internal set; }
        public bool BeforeAction { get; internal set; }
    }

    public class BusinessObjectInfo
    {
        public string FormUID { get; internal set; }
        public string FormTypeEx { get; internal set; }
        public string Type { get; internal set; }
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public bool ActionSuccess { get; internal set; }
        public string ObjectKey { get; internal set; }
    }
}
