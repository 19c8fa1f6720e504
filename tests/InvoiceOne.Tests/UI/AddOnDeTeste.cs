using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using InvoiceOne.Tests.Infra;
using Nampula.UI;
using WinForms = System.Windows.Forms;

namespace InvoiceOne.Tests.UI
{
    // The add-on started once per run as SAP starts it (InvoiceOneStartup.Run on its STA thread, in the SAP client
    // stand-in, for the test company), left running; the tests act on its windows on that thread. The dialogs the
    // screens open (messages, questions, errors) are answered as a user would, "Sim"/OK, and their texts kept.
    public static class AddOnDeTeste
    {
        public static readonly List<string> Mensagens = new List<string>();
        private static readonly HashSet<WinForms.Form> Respondidos = new HashSet<WinForms.Form>();
        public static volatile bool OutroPrograma;
        private static WinForms.Control _janela;
        private static Exception _erro;

        public static void Iniciar()
        {
            if (_janela != null && _janela.IsHandleCreated)
                return;
            EmpresaDeTeste.Obter();
            var pronto = new ManualResetEventSlim();
            // a client window another test opened on a thread that has ended is no more: this session opens its own
            typeof(SAPbouiCOM.SboGuiApi).GetField("_application", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            var ui = new Thread(() =>
            {
                // Mono's WinForms posts every thread's SynchronizationContext work (a BackgroundWorker's end...) to the
                // first thread that used it: this one, which lasts the run (the admin screen's tests start it first)
                WinForms.WindowsFormsSynchronizationContext.AutoInstall = true;
                ClienteSapDeTeste.Conectar();
                _janela = new WinForms.Control();
                _janela.CreateControl();
                var respondedor = new WinForms.Timer { Interval = 200 };
                respondedor.Tick += (s, e) => ResponderDialogos();
                respondedor.Start();
                EventHandler aoFicarOcioso = null;
                aoFicarOcioso = (s, e) =>
                {
                    if (string.IsNullOrEmpty(InvoiceOne.UI.MenuItemService.MenuId))
                        return;
                    WinForms.Application.Idle -= aoFicarOcioso;
                    pronto.Set();
                };
                WinForms.Application.Idle += aoFicarOcioso;
                try
                {
                    InvoiceOne.UI.InvoiceOneStartup.Run();
                }
                catch (Exception e)
                {
                    _erro = e;
                }
                finally
                {
                    pronto.Set();
                }
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            if (!pronto.Wait(TimeSpan.FromSeconds(120)) || _erro != null || string.IsNullOrEmpty(InvoiceOne.UI.MenuItemService.MenuId))
                throw new InvalidOperationException("o add-on não iniciou; mensagens: " + string.Join(" | ", Mensagens), _erro);
        }

        // Runs on the add-on's thread.
        public static T Na<T>(Func<T> acao)
        {
            Iniciar();
            if (!_janela.InvokeRequired)
                return acao();
            var chamada = _janela.BeginInvoke(acao);
            if (!chamada.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(120)))
                throw new TimeoutException("o add-on não respondeu; mensagens: " + string.Join(" | ", Mensagens));
            return (T)_janela.EndInvoke(chamada);
        }

        public static void Na(Action acao)
        {
            Na(() => { acao(); return 0; });
        }

        // Clicks the menu reached through these captions, from SAP's Modules menu, as the user does in the client.
        public static void Menu(params string[] caminho)
        {
            Na(() =>
            {
                var sap = ApplicationSAP.GetInstance().SAPApp;
                var menu = sap.Menus.Item("43520");
                foreach (var nome in caminho)
                    menu = menu.SubMenus.Cast<SAPbouiCOM.MenuItem>().Single(m => m.String == nome);
                sap.ActivateMenuItem(menu.UID);
            });
        }

        public static T Tela<T>() where T : WinForms.Form
        {
            return Na(() => WinForms.Application.OpenForms.OfType<T>().LastOrDefault());
        }

        // Waits, letting the add-on's window work, until the condition (checked on its thread) holds.
        public static void Esperar(Func<bool> condicao, int segundos = 60)
        {
            var relogio = Stopwatch.StartNew();
            while (!Na(condicao))
            {
                if (relogio.Elapsed.TotalSeconds > segundos)
                    throw new TimeoutException("não aconteceu em " + segundos + " s; mensagens: " + string.Join(" | ", Mensagens));
                Thread.Sleep(200);
            }
        }

        // A control of a screen (its field), as the user sees it.
        public static T Campo<T>(object tela, string nome)
        {
            return (T)tela.GetType().GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(tela);
        }

        public static void Clicar(object tela, string botao)
        {
            typeof(WinForms.Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Campo<WinForms.Control>(tela, botao), new object[] { EventArgs.Empty });
        }

        // Types the value into the field and leaves it.
        public static void Digitar(object tela, string campo, object valor)
        {
            var controle = Campo<DevExpress.XtraEditors.BaseEdit>(tela, campo);
            controle.EditValue = valor;
            typeof(WinForms.Control).GetMethod("OnLeave", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(controle, new object[] { EventArgs.Empty });
        }

        // Each tick answers the dialog in front (a dialog under another one waits for its turn), unless another program's
        // screen is on (its dialogs are its own).
        private static void ResponderDialogos()
        {
            if (OutroPrograma)
                return;
            foreach (var dialogo in WinForms.Application.OpenForms.Cast<WinForms.Form>().Where(f => f.Modal && f.Enabled && f.IsHandleCreated && !f.IsDisposed).ToList())
            {
                var botao = dialogo.Controls.OfType<WinForms.Button>().FirstOrDefault(b => b.DialogResult == WinForms.DialogResult.Yes) ?? dialogo.AcceptButton as WinForms.Button;
                if (botao == null)
                    continue;
                if (Respondidos.Add(dialogo))
                    lock (Mensagens)
                        Mensagens.Add(Convert.ToString(dialogo.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(dialogo)
                            ?? string.Join(" ", dialogo.Controls.OfType<WinForms.Control>().Where(c => !(c is WinForms.Button)).Select(c => c.Text))));
                try
                {
                    dialogo.BeginInvoke(new Action(botao.PerformClick));
                }
                catch (InvalidOperationException)
                {
                    // closed meanwhile
                }
            }
        }
    }
}
