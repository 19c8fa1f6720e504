/*
 * Creates a delivery-forecast event for one authorised note through the service the tax reform
 * wizard calls, with a forecast date three days ahead. It then starts the --api_eventos_reforma
 * service and waits for the event to leave Process status. The service is stopped in finally by
 * invoking ServiceBase.OnStop through reflection, whether or not the wait succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Tests.Service;
using InvoiceOne.UI.Services;
using Xunit;

namespace InvoiceOne.Tests.Eventos
{
    // Evento da Reforma Tributária criado pelo serviço que o wizard chama no OK e enviado pelo serviço --api_eventos_reforma.
    public class ReformaTributariaTests
    {
        [Fact]
        public void PrevisaoDeEntregaDoWizardEhEnviadaERegistrada()
        {
            var nota = CartaDeCorrecaoTests.NotaAutorizada();
            var criados = new ServicoDeCriacaoEventoReformaTributaria().CriarEventos(112150,
                new[] { new NotaFiscalReformaTributariaItem { CompanyId = nota.CompanyId, ProcessBatchId = nota.BatchId, DocDate = DateTime.Today } },
                dPrevEntrega: DateTime.Today.AddDays(3));
            Assert.Equal(1, criados);
            var evento = DBInvOne.GetAll<EventProcessNfe>().Single(e => e.ProcessBatchId == nota.BatchId);
            Assert.Equal(EventTypeEnum.PrevisaoEntrega, evento.EventTypeEnum);
            Assert.Equal(1, evento.NumSeqEvent);

            ServiceConfig.LimiteDeConsumo = "100000";
            var servico = ApiDeRecebimentoTests.IniciarServico("--api_eventos_reforma");
            try
            {
                // Polls every 200 ms for at most 150 tries, about 30 seconds, while the event is
                // still in Process status.
                for (var i = 0; i < 150 && DBInvOne.GetByKey<EventProcessNfe>(evento.Id).StatusEnum == ProcessStatusEnum.Process; i++)
                    Thread.Sleep(200);
            }
            finally
            {
                typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servico, null);
            }

            Assert.Equal(ProcessStatusEnum.Authorized, DBInvOne.GetByKey<EventProcessNfe>(evento.Id).StatusEnum);
        }
    }
}
