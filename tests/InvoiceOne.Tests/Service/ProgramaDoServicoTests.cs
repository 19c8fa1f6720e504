/*
 * Three independent tests of the service assembly outside any running service. The first invokes
 * its entry point with an unknown option. The second saves one service's parameters to the
 * configuration file and checks that the connection section survives. The third purges the logs
 * folder next to the assembly while one log is held open by this process.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using InvoiceOne.Service;
using InvoiceOne.Service.Configuration;
using Xunit;

namespace InvoiceOne.Tests.Service
{
    // The service program outside its services: Main's decision on its command, the configuration file the admin screen
    // writes (ServiceConfig.Save) and the monitor's purge of the logs (ProcessoDoServico.RemoverLogsDe).
    public class ProgramaDoServicoTests
    {
        [Fact]
        public void ComandoDesconhecidoDoPromptLancaNotSupportedException()
        {
            // The entry point is called through reflection, so its NotSupportedException arrives
            // wrapped in TargetInvocationException; the inner exception carries the unknown option
            // as its message.
            var erro = Assert.Throws<TargetInvocationException>(() => typeof(ServiceConfig).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "--foo" } }));

            Assert.IsType<NotSupportedException>(erro.InnerException);
            Assert.Equal("--foo", erro.InnerException.Message);
        }

        [Fact]
        public void SalvarParametrosDoServicoMantemASecaoDeConexaoNoArquivo()
        {
            // Read before saving; the connection section must still hold this server name after
            // the save.
            var servidor = ServiceConfig.ServerName;
            ServiceConfig.SalvarParametrosDoServico(new ParametrosDoServico { NomeDoServico = "ServicoDeTesteDoArquivo", Ativo = true, TempoExecucaoServico = 30 });

            var arquivo = XDocument.Load(ServiceConfig.CaminhoDoArquivo);
            Assert.Equal(servidor, (string)arquivo.Root.Element("invoiceOneService").Element("connectionParam").Attribute("serverName"));
            // The key is the service name plus ".tempoExecucaoServico", and the value is the
            // number as text, so 30 is stored as "30".
            Assert.Contains(arquivo.Root.Element("appSettings").Elements("add"), e => (string)e.Attribute("key") == "ServicoDeTesteDoArquivo.tempoExecucaoServico" && (string)e.Attribute("value") == "30");
        }

        [Fact]
        public void RemoverLogsDeixaOLogAbertoPorUmProcessoDestaInstalacao()
        {
            var logs = Path.Combine(Path.GetDirectoryName(typeof(ServiceConfig).Assembly.Location), "logs");
            Directory.CreateDirectory(logs);
            var fechado = Path.Combine(logs, "teste-fechado.log");
            var aberto = Path.Combine(logs, "teste-aberto.log");
            File.WriteAllText(fechado, "fim");
            // Shared for read, write and delete, and kept open across the purge, so the file is
            // held by this process while RemoverLogsDe runs.
            using (var escrita = new FileStream(aberto, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
            {
                ProcessoDoServico.RemoverLogsDe();

                Assert.False(File.Exists(fechado));
                Assert.True(File.Exists(aberto));
            }

            // Deleted only after the stream is closed, so no test log is left in the folder.
            File.Delete(aberto);
        }
    }
}
