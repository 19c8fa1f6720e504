/*
 * Sets the test company to IndSinc and queue 00, sends a new NF-e to the test SEFAZ with service
 * sending on, and checks that it was left AwaintingReturn. It then starts the API return service
 * and waits for the note to become Authorized. In finally the company's IndSinc goes back to false
 * and its queue to 01.
 */
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Tests.Infra;
using Xunit;

namespace InvoiceOne.Tests.Service
{
    // The API return service (--api_retorno_nfe) reads the authorisation of an NF-e sent asynchronously by a company of queue 00,
    // the queue of the API send service; the numbered return services serve queues 01..10.
    public class RetornoDaApiTests
    {
        [Fact]
        public void ServicoLeORetornoDaNotaDaFila00()
        {
            SefazDeTeste.Garantir();
            var empresa = EmpresaDeTeste.Obter();
            empresa.IndSinc = true;
            empresa.FilaServicoId = (int)FilaDeAutorizacaoNfeEnum.Fila00;
            empresa.Update();
            try
            {
                var lote = NotaDeTeste.Nova();
                var envio = new SettingService().GetSettingByCompanyId(empresa.CompanyId);
                envio.EnvioViaServico = true;
                new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(envio).EnvioParaSefaz(lote.BatchId, envio);
                // Precondition: the note must be awaiting return, or the service has nothing to
                // read and the final assertion would not show that it read anything.
                Assert.Equal(ProcessStatusEnum.AwaintingReturn, DBInvOne.GetByKey<Process>(lote.BatchId).StatusIdEnum);
                ServiceConfig.LimiteDeConsumo = "100000";

                var servico = ApiDeRecebimentoTests.IniciarServico("--api_retorno_nfe");
                // At most 60 checks, 500 ms apart, ending early once the status leaves
                // AwaintingReturn.
                for (var i = 0; i < 60 && DBInvOne.GetByKey<Process>(lote.BatchId).StatusIdEnum == ProcessStatusEnum.AwaintingReturn; i++)
                    Thread.Sleep(500);
                typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servico, null);

                Assert.Equal(ProcessStatusEnum.Authorized, DBInvOne.GetByKey<Process>(lote.BatchId).StatusIdEnum);
            }
            finally
            {
                empresa.IndSinc = false;
                // Sets queue 01, not the value the company had before the test.
                empresa.FilaServicoId = (int)FilaDeAutorizacaoNfeEnum.Fila01;
                empresa.Update();
            }
        }
    }
}
