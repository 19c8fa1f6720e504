using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Internal;
using System.Diagnostics;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace InvoiceOne.Tests.ServidoresExternos
{
    // Starts a stand-in of stubs/ (its exe, under mono) once for the run, when nothing listens on its port yet; sets the
    // appSetting that points the code at it.
    internal static class ServidorLocal
    {
        public static void Garantir(Assembly servidor, int porta, string argumentos = "")
        {
            if (Escutando(porta))
                return;
            var processo = Process.Start(new ProcessStartInfo("mono", $"\"{servidor.Location}\" --port {porta} {argumentos}") { UseShellExecute = false, RedirectStandardOutput = true });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { processo.Kill(); } catch (InvalidOperationException) { } };
            for (var i = 0; i < 50 && !Escutando(porta); i++)
                Thread.Sleep(200);
        }

        // An appSetting of the run (the test runner's configuration holds none of the programs' settings): Mono's
        // ConfigurationManager reads its sections through a configuration system that this one wraps, after System.Web's
        // (which a SOAP client puts in place the first time one is made).
        public static void Configurar(string chave, string valor)
        {
            lock (Trava)
            {
                if (_configuracoes == null)
                {
                    new InvoiceOne.DI.Importers.NfseWeb.ApiInvent.BeloHorizonteMg.NfseWSService().Dispose();
                    _configuracoes = new Configuracoes { AppSettings = new NameValueCollection(ConfigurationManager.AppSettings) };
                    _configuracoes.Anterior = (IInternalConfigSystem)typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.Static | BindingFlags.NonPublic)
                        .Invoke(null, new object[] { _configuracoes });
                }
                _configuracoes.AppSettings[chave] = valor;
            }
        }

        private static readonly object Trava = new object();
        private static Configuracoes _configuracoes;

        private class Configuracoes : IInternalConfigSystem
        {
            public IInternalConfigSystem Anterior;
            public NameValueCollection AppSettings;
            public bool SupportsUserConfig => Anterior.SupportsUserConfig;
            public object GetSection(string configKey) => configKey == "appSettings" ? AppSettings : Anterior.GetSection(configKey);
            public void RefreshConfig(string sectionName) => Anterior.RefreshConfig(sectionName);
        }

        // A service of Program started as Program starts it, left running until the condition holds (at most a minute), then stopped.
        public static void ExecutarServico(string commando, Func<bool> ate)
        {
            var servico = InvoiceOne.Tests.Service.ApiDeRecebimentoTests.IniciarServico(commando);
            for (var i = 0; i < 300 && !ate(); i++)
                Thread.Sleep(200);
            typeof(System.ServiceProcess.ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servico, null);
        }

        private static bool Escutando(int porta)
        {
            try
            {
                using (new TcpClient("127.0.0.1", porta))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
