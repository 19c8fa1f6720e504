/*
 * Starts the add-in by setting up log4net file logging, attaching startup, connection and shutdown
 * handlers to the Nampula application singleton, and running the Windows Forms message loop on its
 * main form. On connection, the application's parameters go to the shared Connection and to the
 * database start-up, permissions and the license are checked, and the SBO company is registered.
 * Menu creation registers the document forms, and shutdown removes the service menu and ends the
 * loop.
 */
using InvoiceOne.UI.SboForms;
using Nampula.UI;
using Nampula.UI.Helpers;
using log4net.Appender;
using log4net.Layout;
using log4net;
using log4net.Repository.Hierarchy;
using System;
using System.Windows.Forms;
using TaxOne.UI;
using InvoiceOne.DI;
using System.IO;
using log4net.Core;
using System.Text;
using InvoiceOne.DI.Settings;
using TaxOne.UI.Permissoes;
using TaxOne.DI.Sbo;
using Nampula.DI;
using TaxOne.Tipos;
using TaxOne.DI;
using Application = Nampula.UI.Application;
using Timer = System.Windows.Forms.Timer;

namespace InvoiceOne.UI
{
    public static class InvoiceOneStartup
    {
        public static void Run()
        {
            try
            {
                // Logging is configured before anything else, so the later startup steps already
                // write to the rolling file.
                ConfigureLogFor("InvoiceOne.UI");
                var oApplication = Application.GetInstance();
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

                oApplication.OnStartCreateMenu += OnStartCreateMenu;
                oApplication.OnStartConnection += OnStartConnection;
                oApplication.OnShutDown += OnShutDown;

                // The message loop starts only when StartApplication returns true and the main
                // form was not disposed meanwhile; otherwise Run returns without showing a window.
                if (oApplication.StartApplication(PermissoesNfe.InvNameSpace) && !oApplication.MainForm().IsDisposed)
                    System.Windows.Forms.Application.Run(oApplication.MainForm());
            }
            catch (Exception ex)
            {
                // Startup exceptions are shown through the shared error dialog instead of leaving
                // Run.
                Program.ShowMessageError(ex);
            }
        }

        private static void OnShutDown(object sender, ApplicationEventArgs e)
        {
            try
            {
                // Removes the menu registered under MenuItemService.MenuId before the WinForms
                // loop is ended.
                ApplicationSAP.GetInstance().SAPApp.Menus.RemoveEx(MenuItemService.MenuId);
                System.Windows.Forms.Application.Exit();
            }
            catch
            {

            }
        }


        private static void OnStartConnection(object sender, ApplicationEventArgs e)
        {
            // The same parameter object feeds both Connection.Instance and database.Start, so both
            // target the same company.
            var parameters = Application.GetInstance().GetParam();
            Connection.Instance.ConnectionParameter = parameters;
            Connection.Instance.Connect();
            var database = new DBInvOne { NotCheckVersion = true };
            var security = new PermissoesNfe();
            try
            {
                // Both events use one handler, so the TaxOne tables are checked after an upgrade
                // and after a fresh creation alike.
                database.OnAfterUpdate += OnAfterDatabaseUpdate;
                database.OnAfterCreate += OnAfterDatabaseUpdate;
                WaitingStatusHelper.WaintigFor(() => database.Start(parameters),
                    "[TaxOne NF-e / NFC-e] Realizando atualizações de banco de dados e criando permissões ...");
                // Permissions are checked again only when Start reports a version change.
                if (database.UpdateVersion)
                    WaitingStatusHelper.WaintigFor(() => security.CheckForNewPermission(),
                        "[TaxOne NF-e / NFC-e] Criando permissões ...");
            }
            catch (Exception ex)
            {
                Program.ShowMessageError(ex);
            }

            // This runs outside the try block, so the license is checked even after a database
            // error has been shown.
            security.CheckLicense(database.DataBaseName);

            SetCurrentSboCompany();
        }

        private static void SetCurrentSboCompany()
        {
            // The SBO company is stored in the shared service under the company database name,
            // with XML returned as strings.
            ApplicationSAP.GetInstance().CompanySbo.XMLAsString = true;
            SboCompanyService.Instance.Add(Program.GetCompanyDb(), ApplicationSAP.GetInstance().CompanySbo);
        }

        private static void OnAfterDatabaseUpdate(object sender, DBEventArgs e)
        {
            DbTaxOneUpdater.UpdateIfNotExists();
        }

        private static void OnStartCreateMenu(object sender, ApplicationEventArgs e)
        {
           
            var menuItemService = new MenuItemService(Application.GetInstance().GetMenu("43520"));
            // Each form instance is added to the form manager's watch list, one per document type.
            FormSystemManager.Instance().AddFormWath(new DeliveryNotesForm());
            FormSystemManager.Instance().AddFormWath(new InvoiceForm());
            FormSystemManager.Instance().AddFormWath(new InvoiceReserveForm());
            FormSystemManager.Instance().AddFormWath(new InvoicePurchaiseForm());
            FormSystemManager.Instance().AddFormWath(new PurchaseDeliveryNotesForm());
            FormSystemManager.Instance().AddFormWath(new PurchaiseCreditNotesForm());
            FormSystemManager.Instance().AddFormWath(new CreditNotesForm());
            FormSystemManager.Instance().AddFormWath(new PurchaseReturnsForm());
            FormSystemManager.Instance().AddFormWath(new ReturnForm());
            FormSystemManager.Instance().AddFormWath(new InvoiceFutureReceiptForm());
            FormSystemManager.Instance().AddFormWath(new InvoicePaymentForm());
            FormSystemManager.Instance().AddFormWath(new AddressPartner());
        }


        

        private static void ConfigureLogFor(string appendToFileName)
        {
            var version = Program.ObterVersao();
            var separator = new string('-', 150);
            var separatorHeader = new string('=', 150);

            var layout =
                new PatternLayout
                {
                    // Add a custom header...
                    Header = $"\n\n{separatorHeader}\n{appendToFileName} {version}  [{DateTime.Now}]",
                    ConversionPattern = "%newline ::::: [%thread] :%date{HH:mm:sss} ::::: --%level--%logger::%stacktrace{2}%newline ::::: %message%newline"
                };

            layout.ActivateOptions();

            // With StaticLogFileName false and date rolling, the date pattern is appended to the
            // base path from ObterCaminhoDosLogs. The quoted part adds a literal suffix; for
            // "InvoiceOne.UI" this is "_InvoiceOne.UI.log".
            var appender = new RollingFileAppender
            {
                Layout = layout, // Assign the custom layout to the appender...
                AppendToFile = true,
                DatePattern = @"yyyy\\\\MM\\\\dd'_" + appendToFileName + ".log'",
                RollingStyle = RollingFileAppender.RollingMode.Date,
                MaxSizeRollBackups = 20,
                MaximumFileSize = "10MB",
                StaticLogFileName = false,
                File = Program.ObterCaminhoDosLogs(),
                Encoding = Encoding.UTF8
            };

            // Options are activated only after all properties are set, because the appender reads
            // them at that point.
            appender.ActivateOptions();

            var repository = (Hierarchy)LogManager.GetRepository();
            var root = repository.Root;
            //Don't forget to add appenders to the root...
            root.AddAppender(appender);
            // Level All on the root lets messages from every logger reach this appender.
            root.Level = Level.All;

            // Marks the hierarchy as configured now that its appender has been attached in code.
            repository.Configured = true;
        }
    }
}
