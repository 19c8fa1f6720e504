using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using InvoiceOne.Tests.Infra;
using Nampula.UI;
using Xunit;

namespace InvoiceOne.Tests.UI
{
    // The add-on's start (InvoiceOneStartup.Run, as Program.Main calls it) in the SAP client stand-in under Xvfb: it connects
    // to the company, starts DBInvOne and adds its menu under Modules with the screens.
    public class InicioDoAddOnTests
    {
        [Fact]
        public void AddOnIniciaNoSapEMostraSeuMenu()
        {
            BancoDeTeste.Iniciar();
            List<string> menus = null;
            Exception erro = null;
            var ui = new Thread(() =>
            {
                ClienteSapDeTeste.Conectar();
                EventHandler aoFicarOcioso = null;
                aoFicarOcioso = (s, e) =>
                {
                    var modulos = ApplicationSAP.GetInstance().SAPApp?.Menus.Item("43520");
                    var menu = modulos?.SubMenus.Cast<SAPbouiCOM.MenuItem>().FirstOrDefault(m => m.String == "TaxPlus NF-e / NFC-e");
                    if (menu == null)
                        return;
                    System.Windows.Forms.Application.Idle -= aoFicarOcioso;
                    menus = menu.SubMenus.Cast<SAPbouiCOM.MenuItem>().Select(m => m.String).ToList();
                    System.Windows.Forms.Application.ExitThread();
                };
                System.Windows.Forms.Application.Idle += aoFicarOcioso;
                try
                {
                    InvoiceOne.UI.InvoiceOneStartup.Run();
                }
                catch (Exception e)
                {
                    erro = e;
                }
                finally
                {
                    // the add-on's process ends here: its start-up handlers leave the shared Nampula.UI.Application
                    foreach (var evento in new[] { "OnStartConnection", "OnStartCreateMenu", "OnShutDown" })
                        typeof(Nampula.UI.Application).GetField(evento, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Nampula.UI.Application.GetInstance(), null);
                }
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();

            Assert.True(ui.Join(TimeSpan.FromSeconds(90)), "o add-on não iniciou ou não terminou");
            Assert.Null(erro);
            Assert.Contains("Acompanhamento de Documentos (Follow-Up)", menus);
            Assert.Contains("Inutilização de Numeração", menus);
            Assert.Contains("Configuração", menus);
        }
    }
}
