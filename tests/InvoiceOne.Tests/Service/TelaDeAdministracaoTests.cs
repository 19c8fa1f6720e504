using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Tests.Infra;
using InvoiceOne.Tests.UI;
using Xunit;

namespace InvoiceOne.Tests.Service
{
    // `InvoiceOne.Service.exe --admin` (Program.Main) under Xvfb: the admin screen opens with its tabs and the
    // configuration file menu, and closes. (Under the test runner StartApplication takes the test assembly on the command
    // line for a SAP connection string: ClienteSapDeTeste gives that session a real company.)
    public class TelaDeAdministracaoTests
    {
        [Fact]
        public void AdminAbreATelaComAbasEMenuDoArquivoDeConfiguracao()
        {
            BancoDeTeste.Iniciar();
            var textos = new List<string>();
            Exception erro = null;
            var ui = new Thread(() =>
            {
                ClienteSapDeTeste.Conectar();
                EventHandler aoFicarOcioso = null;
                aoFicarOcioso = (s, e) =>
                {
                    var tela = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "TelaDeAdministracaoDosServicos");
                    if (tela == null || !tela.Visible)
                        return;
                    System.Windows.Forms.Application.Idle -= aoFicarOcioso;
                    foreach (var controle in Todos(tela))
                    {
                        textos.Add(controle.Text);
                        if (controle.ContextMenuStrip != null)
                            textos.AddRange(controle.ContextMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));
                    }
                    tela.Close();
                };
                System.Windows.Forms.Application.Idle += aoFicarOcioso;
                try
                {
                    typeof(ServiceConfig).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "--admin" } });
                }
                catch (Exception e)
                {
                    erro = e;
                }
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();

            Assert.True(ui.Join(TimeSpan.FromSeconds(90)), "a tela de administração não abriu ou não fechou");
            Assert.Null(erro);
            Assert.Contains("Monitor de Serviço", textos);
            Assert.Contains("Autorização", textos);
            Assert.Contains("Importar", textos);
            Assert.Contains("Exportar", textos);
        }

        private static IEnumerable<Control> Todos(Control pai)
        {
            foreach (Control filho in pai.Controls)
            {
                yield return filho;
                foreach (var neto in Todos(filho))
                    yield return neto;
            }
        }
    }
}
