using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using InvoiceOne.Service;
using InvoiceOne.Tests.Infra;
using Xunit;

namespace InvoiceOne.Tests.Service
{
    // `InvoiceOne.Service.exe --install` (Program.Main) and the start of a service by the admin screen's ProcessoDoServico,
    // under Mono through the sc stand-in (stubs/sc on PATH, its state in a folder of the test's own).
    public class ControleDeServicosTests : IDisposable
    {
        private readonly string _estado = Path.Combine(Path.GetTempPath(), "invoiceone-sc-" + Guid.NewGuid().ToString("N"));
        private readonly string _path = Environment.GetEnvironmentVariable("PATH");
        private readonly string _scDir = Environment.GetEnvironmentVariable("SC_DIR");
        private readonly List<string> _iniciados = new List<string>();

        private static readonly Type Program = typeof(InvoiceOne.Service.Configuration.ServiceConfig).Assembly.GetType("InvoiceOne.Service.Program");
        private static IEnumerable<DefinicaoDeServico> Lista => (IEnumerable<DefinicaoDeServico>)Program.GetField("ListaDeServicos", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

        public ControleDeServicosTests()
        {
            Environment.SetEnvironmentVariable("PATH", Path.Combine(BancoDeTeste.Raiz, "stubs", "sc") + Path.PathSeparator + _path);
            Environment.SetEnvironmentVariable("SC_DIR", _estado);
            Program.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new[] { "--install" } });
        }

        public void Dispose()
        {
            _iniciados.ForEach(s => ProcessoDoServico.Parar(s, true));
            Environment.SetEnvironmentVariable("PATH", _path);
            Environment.SetEnvironmentVariable("SC_DIR", _scDir);
            Directory.Delete(_estado, true);
        }

        // the services the stand-in keeps (name, then its dependency), once --install's concurrent `SC create`s and `SC config` are done
        private Dictionary<string, string> Instalados()
        {
            var arquivo = Path.Combine(_estado, "services");
            for (var i = 0; i < 100 && !(File.Exists(arquivo) && File.ReadAllLines(arquivo).Length == Lista.Count() && File.ReadAllText(arquivo).Contains("delayed-auto")); i++)
                Thread.Sleep(100);
            return File.ReadAllLines(arquivo).Select(l => l.Split('\t')).ToDictionary(c => c[0], c => c[5]);
        }

        [Fact]
        public void InstalacaoRegistraCadaServicoComSuaDependencia()
        {
            var esperado = Lista.ToDictionary(d => d.NomeDoServico, d => d.ServicoDependencia ?? "");

            Assert.Equal(esperado.OrderBy(p => p.Key), Instalados().OrderBy(p => p.Key));
        }

        [Fact]
        public void IniciarServicoIniciaAntesSuaDependenciaParada()
        {
            var envio = Lista.Single(d => d.Commando == "--send1_nfe");
            Instalados();
            _iniciados.AddRange(new[] { envio.NomeDoServico, envio.ServicoDependencia });
            Assert.Equal(System.ServiceProcess.ServiceControllerStatus.Stopped, ProcessoDoServico.ObterStatusDoServico(envio.ServicoDependencia));

            ProcessoDoServico.Iniciar(envio.NomeDoServico, false);

            Assert.Equal(System.ServiceProcess.ServiceControllerStatus.Running, ProcessoDoServico.ObterStatusDoServico(envio.ServicoDependencia));
            Assert.Equal(System.ServiceProcess.ServiceControllerStatus.Running, ProcessoDoServico.ObterStatusDoServico(envio.NomeDoServico));
        }

        // The monitor's restart of a service for its .excep file (InvoiceOneServiceMonitor, as its cycle does it): the old
        // process has ended before the new one starts, so one process of the service runs and the stand-in reports it running.
        [Fact]
        public void MonitorReiniciaServicoPorExcecaoComUmSoProcesso()
        {
            var envio = Lista.Single(d => d.Commando == "--send1_nfe");
            Instalados();
            _iniciados.AddRange(new[] { envio.NomeDoServico, envio.ServicoDependencia });
            ProcessoDoServico.Iniciar(envio.NomeDoServico, false);
            Thread.Sleep(3000); // the monitor finds the service running: past its start, where a stop ends mono-service at once
            ProcessoDoServico.Parar(envio.ServicoDependencia, true); // the monitor process itself is not the one under test
            var anterior = Processos(envio.NomeDoServico).Single();
            File.WriteAllText((string)Program.GetMethod("ObterNomeDoArquivoDeReinicio").Invoke(null, new object[] { envio.NomeDoServico }), "");

            Program.Assembly.GetType("InvoiceOne.Service.InvoiceOneServiceMonitor").GetMethod("ReniciarServicoPorException", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { envio });

            Assert.NotEqual(anterior, Processos(envio.NomeDoServico).Single());
            Assert.Equal(System.ServiceProcess.ServiceControllerStatus.Running, ProcessoDoServico.ObterStatusDoServico(envio.NomeDoServico));
        }

        // the processes running the service under the stand-in (mono-service with the service's lock file)
        private List<string> Processos(string servico)
        {
            var trava = "-l:" + Path.Combine(_estado, servico + ".lock") + "\0";
            return Directory.GetDirectories("/proc").Where(d => int.TryParse(Path.GetFileName(d), out _))
                .Where(d => { try { return File.ReadAllText(Path.Combine(d, "cmdline")).Contains(trava); } catch (IOException) { return false; } })
                .Select(Path.GetFileName).ToList();
        }
    }
}
