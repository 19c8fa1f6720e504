/*
 * Starts a service the way Program's console mode does and talks to its HTTP host. IniciarServico
 * reads the non-public ListaDeServicos by reflection and calls the protected OnStart. The matching
 * protected OnStop has to be invoked the same way, in a finally block. Get and PortaLivre are also
 * used by the other service tests. The port and the ServiceConfig values are set before the
 * service starts. The test checks that requests without the configured token are refused, and that
 * v2 and v3 answer an unknown environment with 400.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using InvoiceOne.Service;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Tests.Infra;
using Xunit;

namespace InvoiceOne.Tests.Service
{
    // The REST API service (--recebimento_api) started as Program's --console starts a service: its Nancy host on a
    // loopback port serves ModuloApi, ModuloApiV2 and ModuloApiV3 to a client with the configured token only.
    public class ApiDeRecebimentoTests
    {
        [Fact]
        public void ServicoAtendeQuemTemOTokenERecusaOsDemais()
        {
            BancoDeTeste.Iniciar(); // the service's database is up
            var porta = PortaLivre();
            ServiceConfig.TokenApi = "token-de-teste";
            ServiceConfig.PortaApi = porta.ToString();
            ServiceConfig.LimiteDeConsumo = "100000";
            var servico = IniciarServico("--recebimento_api");
            try
            {
                var url = "http://127.0.0.1:" + porta + "/api/";
                // A request with no Authorization header at all is refused with 401.
                Assert.Equal(HttpStatusCode.Unauthorized, Get(url + "recepcionar/obterdfe", null).Item1);
                // A wrong token is refused even on a route whose environment would otherwise be
                // looked up.
                Assert.Equal(HttpStatusCode.Unauthorized, Get(url + "v2/teste/nfe/consultar/empresas", "outro-token").Item1);

                // With the right token, an environment that no configured database uses gives 400,
                // and the body names it in brackets.
                var v2 = Get(url + "v2/semambiente/nfe/consultar/entidadesemissoras", "token-de-teste");
                Assert.Equal(HttpStatusCode.BadRequest, v2.Item1);
                Assert.Contains("[semambiente]", v2.Item2);
                var v3 = Get(url + "v3/semambiente/invent/docs/consultar", "token-de-teste");
                Assert.Equal(HttpStatusCode.BadRequest, v3.Item1);
                Assert.Contains("[semambiente]", v3.Item2);
            }
            finally
            {
                // OnStop is protected on ServiceBase, so reflection is needed. Being in finally,
                // the host is stopped even when an assertion fails.
                typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servico, null);
            }
        }

        // As Program.ExecuteConsole: the service of the command from Program.ListaDeServicos, then its OnStart.
        internal static ServiceBase IniciarServico(string commando)
        {
            // Program and ListaDeServicos are not public, so both are reached through the service
            // assembly by reflection.
            var lista = (IEnumerable<DefinicaoDeServico>)typeof(ServiceConfig).Assembly.GetType("InvoiceOne.Service.Program")
                .GetField("ListaDeServicos", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // Single throws if no definition, or more than one, has this command.
            var definicao = lista.Single(d => d.Commando == commando);
            // The nonPublic flag lets a non-public parameterless constructor be used.
            var servico = (ServiceBase)Activator.CreateInstance(definicao.ClasseDoServico, true);
            typeof(ServiceBase).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servico, new object[] { new string[0] });
            return servico;
        }

        /// <summary>
        /// Returns the status and body of a GET. HTTP error answers come back as results, not
        /// exceptions. A failure with no response is retried every 200 ms while tentativa is below
        /// 50. The attempt at tentativa 50 rethrows, so there are 51 tries and about 10 s of
        /// waiting.
        /// </summary>
        internal static Tuple<HttpStatusCode, string> Get(string url, string token)
        {
            for (var tentativa = 0; ; tentativa++)
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 10000;
                if (token != null)
                    request.Headers[HttpRequestHeader.Authorization] = token;
                try
                {
                    using (var response = (HttpWebResponse)request.GetResponse())
                        return Tuple.Create(response.StatusCode, new System.IO.StreamReader(response.GetResponseStream()).ReadToEnd());
                }
                catch (WebException e) when (e.Response is HttpWebResponse erro)
                {
                    return Tuple.Create(erro.StatusCode, new System.IO.StreamReader(erro.GetResponseStream()).ReadToEnd());
                }
                catch (WebException) when (tentativa < 50)
                {
                    Thread.Sleep(200); // the host is still starting
                }
            }
        }

        internal static int PortaLivre()
        {
            // Port 0 makes the OS choose an unused loopback port, which is read back and released.
            var escuta = new TcpListener(IPAddress.Loopback, 0);
            escuta.Start();
            var porta = ((IPEndPoint)escuta.LocalEndpoint).Port;
            escuta.Stop();
            return porta;
        }
    }
}
