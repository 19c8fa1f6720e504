/*
 * Drives the add-on's event screens as a user would. Each UI test opens Administração de Eventos
 * from the menu, finds controls by name, types and clicks through the AddOnDeTeste helpers, and
 * then checks the rows written to DBInvOne. Messages are checked only past the count taken before
 * an action, and Aberta tells a newly opened window apart from older ones of the same type. One
 * test skips the screen and runs the prorogation-cancellation service directly, with a
 * BackgroundWorker that collects its progress messages.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.Tests.Infra;
using InvoiceOne.UI.Events;
using Xunit;
using static InvoiceOne.Tests.UI.AddOnDeTeste;

namespace InvoiceOne.Tests.UI
{
    // A administração de eventos aberta pelo menu do add-on: os botões como o usuário os vê e a carta de correção
    // recusada e refeita na mesma tela.
    public class AdministracaoDeEventosTests
    {
        /// <summary>
        /// The add-on's root menu entry, which is the first step of every Menu path here.
        /// </summary>
        private const string Raiz = "TaxPlus NF-e / NFC-e";

        // pixels do texto (escuros) desenhados no botão como aparece na tela
        private static int PixelsDoTexto(System.Windows.Forms.Control botao)
        {
            using (var imagem = new Bitmap(botao.Width, botao.Height))
            {
                botao.DrawToBitmap(imagem, new Rectangle(0, 0, botao.Width, botao.Height));
                // Scans every pixel and counts those whose red, green and blue are all below 80:
                // (60, 70, 79) counts, but (60, 70, 80) does not. Any such pixel means something
                // dark was drawn.
                return Enumerable.Range(0, imagem.Width).SelectMany(x => Enumerable.Range(0, imagem.Height).Select(y => imagem.GetPixel(x, y)))
                    .Count(c => c.R < 80 && c.G < 80 && c.B < 80);
            }
        }

        [Fact]
        public void BotoesDaCartaDeCorrecaoMostramSeusTextos()
        {
            Menu(Raiz, "Administração de Eventos");
            var tela = Tela<EventListForm>();
            // Each button becomes its Text plus whether any dark pixel was found, for example
            // "Novo:True".
            var textos = Na(() => new[] { "novoCceBtn", "EditCceBtn", "changeStatusButton" }
                .Select(b => Campo<System.Windows.Forms.Control>(tela, b)).Select(b => b.Text + ":" + (PixelsDoTexto(b) > 0)).ToArray());
            Assert.Equal(new[] { "Novo:True", "Editar:True", "Status:True" }, textos);
        }

        [Fact]
        public void CartaDeCorrecaoRecusadaERefeitaNaMesmaTelaFicaComSeuEvento()
        {
            var nota = NotaDeTeste.Nova();
            // Marks the note authorised with a 44-digit key: "3526" plus the BatchId padded to 40
            // digits, so BatchId 12 gives 3526, then 38 zeros, then 12.
            BancoDeTeste.Sql($"UPDATE \"DBInvOne\".\"Process\" SET \"StatusId\" = {(int)ProcessStatusEnum.Authorized}, \"KeyNfe\" = '3526{nota.BatchId:D40}' WHERE \"BatchId\" = {nota.BatchId}");
            Menu(Raiz, "Administração de Eventos");
            Na(() => Clicar(Tela<EventListForm>(), "novoCceBtn"));
            var carta = Tela<EventLetterCorrectionForm>();
            // Messages already shown are skipped, so only those raised by this attempt count.
            var antes = Mensagens.Count;
            Na(() =>
            {
                Digitar(carta, "txtCompanyId", nota.CompanyId);
                Digitar(carta, "txtProcessBatchId", nota.BatchId);
                // This reason has eight characters, short of the 15 that the expected refusal
                // mentions.
                Campo<Nampula.UI.EditMemo>(carta, "txtReason").Text = "Endereço";
                Clicar(carta, "okButton");
            });
            Esperar(() => Mensagens.Skip(antes).Any(m => m.Contains("no mínimo 15")));
            Na(() =>
            {
                // Same form with a longer reason: the second OK must succeed without reopening the
                // screen.
                Campo<Nampula.UI.EditMemo>(carta, "txtReason").Text = "Correção do endereço de entrega do destinatário";
                Clicar(carta, "okButton");
            });
            // Single fails if the refused attempt left an extra event or if the second attempt
            // saved none.
            var evento = DBInvOne.GetAll<EventProcessNfe>().Single(e => e.ProcessBatchId == nota.BatchId);
            var correcao = DBInvOne.GetAll<EventProcessLetterCorrectionNfe>().Single(c => c.BatchId == evento.BatchId);
            // The correction row must point to the event created for the same note.
            Assert.Equal(evento.Id, correcao.EventId);
        }

        // O cancelamento de um pedido de prorrogação deferido, como o worker do botão Cancelar o roda: a tela de andamento mostra
        // a última mensagem do próprio evento.
        [Fact]
        public void CancelamentoDaProrrogacaoMostraAUltimaMensagemDoEvento()
        {
            var nota = NotaDeTeste.Nova();
            var pedido = DBInvOne.CreateObject<EventProcessNfe>();
            pedido.EventTypeEnum = EventTypeEnum.PedidoProrrogacao1Prazo;
            pedido.CompanyId = nota.CompanyId;
            pedido.ProcessBatchId = nota.BatchId;
            pedido.NumSeqEvent = 1;
            pedido.SetBatchId();
            pedido.StatusEnum = ProcessStatusEnum.Deferido;
            DBInvOne.Save(pedido);
            // Adds two history entries; the last progress message must quote the second one in
            // brackets.
            new EventProcessService().AddHistoric(pedido, "Pedido de prorrogação incluído");
            new EventProcessService().AddHistoric(pedido, "Cód. 135 - Pedido de prorrogação deferido");
            var worker = new System.ComponentModel.BackgroundWorker { WorkerReportsProgress = true };
            var mensagens = new List<string>();
            // Every progress report carries a StatusDoProgressoDeEnvio, and its Mensagem is
            // collected in order.
            worker.ProgressChanged += (s, e) => mensagens.Add(((InvoiceOne.UI.Services.StatusDoProgressoDeEnvio)e.UserState).Mensagem);
            // The service is given the worker and the single deferred request. The assertion reads
            // the collected messages right after this call returns.
            new InvoiceOne.UI.Services.SerivicoDeCancelamentoProrrogacao(worker).IniciarCancelmentoProrroga(new List<EventProcessNfe> { pedido });
            Assert.Contains("[Cód. 135 - Pedido de prorrogação deferido]", mensagens.Last());
        }

        // A janela T que a ação abre (outros testes podem ter deixado abertas outras do mesmo tipo).
        private static T Aberta<T>(System.Action abrir) where T : System.Windows.Forms.Form
        {
            // Takes a snapshot of open T windows before the action. The Single after it fails
            // unless exactly one new window appeared.
            var antes = Na(() => System.Windows.Forms.Application.OpenForms.OfType<T>().ToList());
            abrir();
            return Na(() => System.Windows.Forms.Application.OpenForms.OfType<T>().Single(f => !antes.Contains(f)));
        }

        [Fact]
        public void InsucessoDeEntregaEditadoGuardaOMotivoGravado()
        {
            var nota = NotaDeTeste.Nova();
            BancoDeTeste.Sql($"UPDATE \"DBInvOne\".\"Process\" SET \"StatusId\" = {(int)ProcessStatusEnum.Authorized}, \"KeyNfe\" = '3526{nota.BatchId:D40}' WHERE \"BatchId\" = {nota.BatchId}");
            var lista = Aberta<EventListForm>(() => Menu(Raiz, "Administração de Eventos"));
            // Records the ids that exist before the new event, so the lookup below finds only the
            // one this test adds.
            var eventos = DBInvOne.GetAll<EventProcessNfe>().Select(e => e.Id).ToList();
            var novo = Aberta<EventFailureDeliveryForm>(() => Na(() => Clicar(lista, "NewFailureDeliveryBtn")));
            Na(() => Digitar(novo, "txtCompanyId", nota.CompanyId));
            Eventos.EventosDeEntregaTests.EscolherANota(novo, nota);
            Na(() =>
            {
                // The combo is selected by using the enum's numeric value as the index.
                Campo<Nampula.UI.ComboBox>(novo, "ReasonChoose").Select((int)MotivoInsucessoDeEntregaEnum.EnderecoInexistente);
                Campo<System.Windows.Forms.Control>(novo, "LatitudeEditText").Text = "-23.550520";
                Campo<System.Windows.Forms.Control>(novo, "LongitudeEditText").Text = "-46.633308";
                Clicar(novo, "okButton");
                novo.Close();
            });
            var evento = DBInvOne.GetAll<EventProcessNfe>().Single(e => !eventos.Contains(e.Id));
            // o insucesso aberto da lista e atualizado só na descrição fica com o motivo gravado
            var edicao = Aberta<EventFailureDeliveryForm>(() => Na(() =>
            {
                Clicar(lista, "cmdList");
                var view = Campo<DevExpress.XtraGrid.Views.Grid.GridView>(lista, "EventDeliveryView");
                // Focuses the grid row whose Id equals the new event's, searching over all rows.
                view.FocusedRowHandle = Enumerable.Range(0, view.RowCount).Single(i => System.Convert.ToInt32(view.GetRowCellValue(i, "Id")) == evento.Id);
                Clicar(lista, "EditFailureDeliveryBtn");
            }));
            Na(() =>
            {
                // Only the description changes; the reason combo is left as loaded.
                Campo<Nampula.UI.EditMemo>(edicao, "DescriptionReasonTxt").Text = "Endereço não localizado pelo entregador";
                Clicar(edicao, "okButton");
                edicao.Close();
            });
            var insucesso = DBInvOne.GetAll<EventProcessFailureDelivery>().Single(i => i.EventId == evento.Id);
            // The reason chosen at creation must survive the edit.
            Assert.Equal(MotivoInsucessoDeEntregaEnum.EnderecoInexistente, insucesso.ReasonCodeEnum);
        }
    }
}
