using System;
using System.Collections.Generic;
using System.IO;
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
    // configuration file menu; "Testar Conexão" reaches the database stand-in, and reports the failure of a wrong password.
    // (Under the test runner StartApplication takes the test assembly on the command line for a SAP connection string:
    // ClienteSapDeTeste gives that session a real company.)
    public class TelaDeAdministracaoTests
    {
        [Fact]
        public void AdminAbreATelaComAbasEMenuDoArquivoDeConfiguracao()
        {
            var textos = new List<string>();
            NaTela(new List<string>(), tela =>
            {
                foreach (var controle in Todos(tela))
                {
                    textos.Add(controle.Text);
                    if (controle.ContextMenuStrip != null)
                        textos.AddRange(controle.ContextMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));
                }
            });

            Assert.Contains("Monitor de Serviço", textos);
            Assert.Contains("Autorização", textos);
            Assert.Contains("Importar", textos);
            Assert.Contains("Exportar", textos);
        }

        [Fact]
        public void TestarConexaoChegaAoBancoERecusaSenhaErrada()
        {
            var dialogos = new List<string>();
            var senha = ServiceConfig.DBPassword;
            NaTela(dialogos, tela => TestarConexao(tela, "senha-errada"), tela => TestarConexao(tela, senha));

            Assert.True(dialogos.Count == 2, string.Join("\n", dialogos));
            Assert.Contains("password authentication failed", dialogos[0]);
            Assert.StartsWith("MessageBoxForm", dialogos[1]);
        }

        // "Testar Conexão" só testa: o arquivo de configuração fica como estava (o limite digitado não é gravado)
        [Fact]
        public void TestarConexaoNaoGravaOArquivoDeConfiguracao()
        {
            var dialogos = new List<string>();
            var senha = ServiceConfig.DBPassword;
            NaTela(dialogos, tela =>
            {
                Todos(tela).Single(c => c.Name == "editTextLimiteDeConsumo").Text = "4321";
                TestarConexao(tela, senha);
            });

            Assert.StartsWith("MessageBoxForm", dialogos.Single());
            Assert.DoesNotContain("limiteDeConsumo=\"4321\"", File.ReadAllText(ServiceConfig.CaminhoDoArquivo));
        }

        private static void TestarConexao(Form tela, string senha)
        {
            Todos(tela).Single(c => c.Name == "senhaEdit").Text = senha;
            Todos(tela).Single(c => c.Name == "companyDbEdit").Text = BancoDeTeste.CompanyDb;
            ((Button)Todos(tela).Single(c => c.Name == "testarButton")).PerformClick();
        }

        // Runs --admin; once the screen shows, each step in turn (the dialogs they open are noted, as type and texts, and
        // closed, once: a closed one shows for a while yet), then closes the screen.
        // It is a program of its own: it gets its own SAP client session, Nampula application and connection, the add-on's put back after.
        private static void NaTela(List<string> dialogos, params Action<Form>[] passos)
        {
            AddOnDeTeste.Iniciar();
            var estaticos = new[] { typeof(SAPbouiCOM.SboGuiApi), typeof(Nampula.UI.ApplicationSAP), typeof(Nampula.UI.Application) }
                .Select(t => t.GetField(t == typeof(SAPbouiCOM.SboGuiApi) ? "_application" : "s_instance", BindingFlags.Static | BindingFlags.NonPublic)).ToList();
            var doAddOn = estaticos.Select(f => f.GetValue(null)).ToList();
            // a copy: the screen's Testar Conexão changes the parameters it finds
            var conexao = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Nampula.DI.Connection.Instance.ConnectionParameter, null);
            estaticos.ForEach(f => f.SetValue(null, null));
            AddOnDeTeste.OutroPrograma = true;
            try
            {
                Executar(dialogos, passos);
            }
            finally
            {
                AddOnDeTeste.OutroPrograma = false;
                Nampula.DI.Connection.Instance.ConnectionParameter = (Nampula.DI.ConnectionParameter)conexao;
                for (var i = 0; i < estaticos.Count; i++)
                    estaticos[i].SetValue(null, doAddOn[i]);
            }
        }

        private static void Executar(List<string> dialogos, Action<Form>[] passos)
        {
            Exception erro = null;
            var vistos = System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList();
            var ui = new Thread(() =>
            {
                ClienteSapDeTeste.Conectar();
                var proximo = 0;
                var ocupado = false;
                EventHandler aoFicarOcioso = null;
                aoFicarOcioso = (s, e) =>
                {
                    List<Form> formularios = null;
                    while (formularios == null)
                    {
                        try
                        {
                            formularios = System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList();
                        }
                        catch (InvalidOperationException)
                        {
                            // the add-on's thread opened or closed a form meanwhile: read again
                        }
                    }
                    var tela = formularios.LastOrDefault(f => f.GetType().Name == "TelaDeAdministracaoDosServicos");
                    var dialogo = formularios.FirstOrDefault(f => f.Modal && f.Visible && f != tela && !vistos.Contains(f));
                    if (dialogo != null)
                    {
                        dialogos.Add(dialogo.GetType().Name + ": " + string.Join(" | ", Todos(dialogo).Select(c => c.Text)));
                        vistos.Add(dialogo);
                        dialogo.Close();
                        return;
                    }
                    if (tela == null || !tela.Visible || ocupado)
                        return;
                    ocupado = true;
                    if (proximo < passos.Length)
                        passos[proximo++](tela);
                    else
                    {
                        System.Windows.Forms.Application.Idle -= aoFicarOcioso;
                        tela.Close();
                    }
                    ocupado = false;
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
            // a tela roda com a thread do add-on parada à espera dela: no Mono o Application.Idle de uma thread corre também no
            // laço da outra (os passos iriam à tela pela thread do add-on), e a libgdiplus não mede nem desenha texto em duas
            // threads ao mesmo tempo (um só mapa de fontes do Pango: memória corrompida, SIGSEGV)
            Assert.True(AddOnDeTeste.Na(() => { ui.Start(); return ui.Join(TimeSpan.FromSeconds(110)); }), "a tela de administração não abriu ou não fechou");
            Assert.Null(erro);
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
