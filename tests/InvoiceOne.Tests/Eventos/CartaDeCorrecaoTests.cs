/*
 * Tests correction letters (CC-e) end to end. NotaAutorizada first ensures the local SEFAZ is set
 * up, then sends a new test note straight through the SEFAZ communication service. IncluirPelaTela
 * then drives the add-on's event screens to register a correction on that note. Each test then
 * sends or inspects the EventProcessNfe rows whose ProcessBatchId is the note's BatchId.
 */
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.Tests.Infra;
using Xunit;
using static InvoiceOne.Tests.UI.AddOnDeTeste;

namespace InvoiceOne.Tests.Eventos
{
    // Cartas de correção incluídas pela tela do add-on (Administração de Eventos > nova CC-e) e enviadas como o serviço
    // --send_event as envia (EventProcessService.TrySendEvent) à SEFAZ local.
    public class CartaDeCorrecaoTests
    {
        internal static Process NotaAutorizada()
        {
            SefazDeTeste.Garantir();
            var process = NotaDeTeste.Nova();
            var empresa = EmpresaDeTeste.Obter();
            // The flag is set only on this settings object, with no Update, and that object is
            // what EnvioParaSefaz receives.
            empresa.EnvioViaServico = true;
            new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(empresa).EnvioParaSefaz(process.BatchId, empresa);
            // The note is reloaded by BatchId so the status asserted is the one stored by the
            // send.
            process = DBInvOne.GetByKey<Process>(process.BatchId);
            Assert.Equal(ProcessStatusEnum.Authorized, process.StatusIdEnum);
            return process;
        }

        internal static void IncluirPelaTela(Process nota, string correcao)
        {
            Menu("TaxPlus NF-e / NFC-e", "Administração de Eventos");
            Na(() => Clicar(Tela<InvoiceOne.UI.Events.EventListForm>(), "novoCceBtn"));
            var carta = Tela<InvoiceOne.UI.Events.EventLetterCorrectionForm>();
            Na(() =>
            {
                Digitar(carta, "txtCompanyId", nota.CompanyId);
                Digitar(carta, "txtProcessBatchId", nota.BatchId);
                Campo<Nampula.UI.EditMemo>(carta, "txtReason").Text = correcao;
                Clicar(carta, "okButton");
            });
        }

        [Fact]
        public void DuasCartasNaMesmaNotaTemSequencias1e2EAmbasSaoRegistradas()
        {
            var nota = NotaAutorizada();
            IncluirPelaTela(nota, "Correção do endereço de entrega do destinatário");
            IncluirPelaTela(nota, "Correção da quantidade de volumes transportados");

            // Events are sent in Id order, the order they were included, so the first letter goes
            // out first.
            foreach (var evento in DBInvOne.GetAll<EventProcessNfe>().Where(e => e.ProcessBatchId == nota.BatchId).OrderBy(e => e.Id).ToList())
                new EventProcessService().TrySendEvent(evento.Id, evento.BatchId);

            // Sorting by NumSeqEvent lets the assert expect exactly 1 then 2, one per letter.
            var cartas = DBInvOne.GetAll<EventProcessNfe>().Where(e => e.ProcessBatchId == nota.BatchId).OrderBy(e => e.NumSeqEvent).ToList();
            Assert.Equal(new[] { 1, 2 }, cartas.Select(c => c.NumSeqEvent));
            Assert.All(cartas, c => Assert.Equal(EventTypeEnum.LetterCorrection, c.EventTypeEnum));
            Assert.All(cartas, c => Assert.Equal(ProcessStatusEnum.Authorized, c.StatusEnum));
        }

        [Fact]
        public void CorrecaoCurtaEhRecusadaComAMensagemDoPrograma()
        {
            var nota = NotaAutorizada();
            // The message count is taken first so only messages from this inclusion are searched;
            // with 3 earlier messages, Skip(3) sees only new ones.
            var antes = Mensagens.Count;
            // "Curta" has 5 characters, under the 15 the expected message names, so no event row
            // may exist for the note.
            IncluirPelaTela(nota, "Curta");

            Assert.Contains(Mensagens.Skip(antes), m => m.Contains("no mínimo 15"));
            Assert.DoesNotContain(DBInvOne.GetAll<EventProcessNfe>(), e => e.ProcessBatchId == nota.BatchId);
        }
    }
}
