/*
 * Runs the API event service (--api_eventos_nfe) and polls the database until the events it
 * handles leave their waiting state. The first test authorises a note, prepares its cancellation,
 * and forces the note into StatusRetornoPendente. It then expects the service to reach Canceled
 * within about 30 s. The second test adds a CC-e and an ator interessado event for an API company
 * and expects both authorised, with 135 as the last return in their history. Each test changes
 * settings on the shared test company and restores them in finally.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Tests.Eventos;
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
            // This is set only on the in-memory settings object that is passed to the factory and
            // the send. It is never saved.
            envio.EnvioViaServico = true;
            var lote = NotaDeTeste.Nova();
            // Sending first gives the note the protocol number that SendToCancel needs.
            new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(envio).EnvioParaSefaz(lote.BatchId, envio);
            // The reload picks up the ProtocolNumber and status written by the send.
            lote = DBInvOne.GetByKey<Process>(lote.BatchId);
            new ProcessService().SendToCancel(new List<Process> { lote }, empresa, "Erro de digitacao no pedido do cliente", lote.ProtocolNumber, false);
            // The status is forced by SQL to a state the service picks up.
            BancoDeTeste.Sql($"UPDATE \"DBInvOne\".\"Process\" SET \"StatusId\" = {(int)ProcessStatusEnum.StatusRetornoPendente} WHERE \"BatchId\" = {lote.BatchId}");
            // Cancellation by the service is switched on for the company only for this test.
            empresa.SandCancelForService = true;
            empresa.Update();
            ServiceConfig.LimiteDeConsumo = "100000";
            try
            {
                var servico = ApiDeRecebimentoTests.IniciarServico("--api_eventos_nfe");
                // Polls every 500 ms, up to 60 times (about 30 s), and stops as soon as the status
                // leaves StatusRetornoPendente. Any other final state fails the assertion below.
                for (var i = 0; i < 60 && DBInvOne.GetByKey<Process>(lote.BatchId).StatusIdEnum == ProcessStatusEnum.StatusRetornoPendente; i++)
                    Thread.Sleep(500);
                typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servico, null);

                Assert.Equal(ProcessStatusEnum.Canceled, DBInvOne.GetByKey<Process>(lote.BatchId).StatusIdEnum);
            }
            finally
            {
                empresa.SandCancelForService = false;
                empresa.Update();
            }
        }

        // A CC-e da tela do add-on e o ator interessado da sua classe, de uma empresa que envia pela API (provedor SEFAZ em
        // massa), entram com o estado de todo evento novo e o serviço os registra na SEFAZ local (135).
        [Fact]
        public void ServicoRegistraACartaEOAtorInteressadoDaEmpresaComApi()
        {
            var nota = CartaDeCorrecaoTests.NotaAutorizada();
            var empresa = EmpresaDeTeste.Obter();
            empresa.ApiEnabled = true;
            empresa.ProvedorSefazIdEnum = ProvedorSefazEnum.SefazEmMassaSoap;
            empresa.Update();
            try
            {
                CartaDeCorrecaoTests.IncluirPelaTela(nota, "Correção do endereço de entrega do destinatário");
                var ator = DBInvOne.CreateObject<EventProcessNfe>();
                ator.CompanyId = nota.CompanyId;
                ator.ProcessBatchId = nota.BatchId;
                // The sequence number is the next one for this note's ator interessado events. The
                // event's BatchId is derived from that number and the note's batch.
                ator.NumSeqEvent = ator.GetNextNumSeq(nota.BatchId, (int)EventTypeEnum.AtorInteressadoNfe);
                ator.BatchId = ator.GetBatchId(ator.NumSeqEvent, nota.BatchId);
                ator.EventTypeEnum = EventTypeEnum.AtorInteressadoNfe;
                new EventProcessService().AddEventoAtorInteressado(ator, new EventProcessAtorInteressado { BatchId = ator.BatchId, CpfCnpjAtorInteressado = "33444555000172", PermitirCpfCnpjCompatilharNfe = true });
                // Each call re-reads every event from the database, so the polling sees the
                // service's updates.
                List<EventProcessNfe> Eventos() => DBInvOne.GetAll<EventProcessNfe>().Where(e => e.ProcessBatchId == nota.BatchId).ToList();

                // Waits up to 60 s until no event of the note is still in Process. With no events
                // at all, the condition is true at once.
                EnvioDeEmailTests.Rodar("--api_eventos_nfe", () => Eventos().All(e => e.StatusEnum != ProcessStatusEnum.Process), 60000);

                var eventos = Eventos();
                // Ordering by Id puts the CC-e first, since it is created before the ator
                // interessado.
                Assert.Equal(new[] { EventTypeEnum.LetterCorrection, EventTypeEnum.AtorInteressadoNfe }, eventos.OrderBy(e => e.Id).Select(e => e.EventTypeEnum).ToArray());
                Assert.All(eventos, e => Assert.Equal(ProcessStatusEnum.Authorized, e.StatusEnum));
                // Max throws if an event has no history rows, so every event must have at least
                // one return recorded.
                Assert.All(eventos, e => Assert.Equal(135, DBInvOne.GetAll<EventProcessHistNfe>().Where(h => h.EventId == e.Id).Max(h => h.ReturnId)));
            }
            finally
            {
                // Puts the shared company back to plain SEFAZ without API, so later tests see the
                // defaults.
                empresa.ApiEnabled = false;
                empresa.ProvedorSefazIdEnum = ProvedorSefazEnum.Sefaz;
                empresa.Update();
            }
        }
    }
}
