/*
 * Drives one NF-e from sending to a cancel request and checks that the API events service, once
 * started, moves it to Canceled. The test sends the note to the test SEFAZ and reloads it. It
 * files the cancel request, then sets the status to StatusRetornoPendente by SQL so the note is in
 * a state the service works on. It enables cancelling through the service for the company before
 * starting the service, and switches that flag back off in finally.
 */
using System.Collections.Generic;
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
    // O serviço de eventos da API (--api_eventos_nfe) envia o pedido de cancelamento das notas que estão nos estados que ele
    // consulta (StatusDeConsulta), para as empresas que cancelam pelo serviço.
    public class EventosDaApiTests
    {
        [Fact]
        public void ServicoCancelaANotaQueEstaNoSeuStatusDeEnvio()
        {
            SefazDeTeste.Garantir();
            var empresa = EmpresaDeTeste.Obter();
            var envio = new SettingService().GetSettingByCompanyId(empresa.CompanyId);
            envio.EnvioViaServico = true;
            var lote = NotaDeTeste.Nova();
            new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(envio).EnvioParaSefaz(lote.BatchId, envio);
            // Reloaded from the database so the cancel request gets the ProtocolNumber stored
            // after the send.
            lote = DBInvOne.GetByKey<Process>(lote.BatchId);
            new ProcessService().SendToCancel(new List<Process> { lote }, empresa, "Erro de digitacao no pedido do cliente", lote.ProtocolNumber, false);
            BancoDeTeste.Sql($"UPDATE \"DBInvOne\".\"Process\" SET \"StatusId\" = {(int)ProcessStatusEnum.StatusRetornoPendente} WHERE \"BatchId\" = {lote.BatchId}");
            empresa.SandCancelForService = true;
            empresa.Update();
            ServiceConfig.LimiteDeConsumo = "100000";
            try
            {
                var servico = ApiDeRecebimentoTests.IniciarServico("--api_eventos_nfe");
                // Checks up to 60 times, 500 ms apart (about 30 seconds), and leaves as soon as
                // the status moves off StatusRetornoPendente; after a timeout the assertion below
                // fails on the pending status.
                for (var i = 0; i < 60 && DBInvOne.GetByKey<Process>(lote.BatchId).StatusIdEnum == ProcessStatusEnum.StatusRetornoPendente; i++)
                    Thread.Sleep(500);
                // OnStop is protected on ServiceBase, so it is reached through reflection to stop
                // the service started above.
                typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servico, null);

                Assert.Equal(ProcessStatusEnum.Canceled, DBInvOne.GetByKey<Process>(lote.BatchId).StatusIdEnum);
            }
            finally
            {
                empresa.SandCancelForService = false;
                empresa.Update();
            }
        }
    }
}
