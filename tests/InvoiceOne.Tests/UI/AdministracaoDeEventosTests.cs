/*
 * Opens the events administration screen from the add-on's menu and drives it on the add-on's
 * thread. One test renders each correction-letter button to a bitmap and checks that both its
 * caption and some dark pixels are there. The other authorises a note and submits a correction
 * letter with a short reason, expecting the refusal dialog. It then resubmits on the same screen
 * with a longer reason and checks that exactly one event and its correction row were stored,
 * linked to each other.
 */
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
        /// Caption of the add-on's entry under SAP's Modules menu; Menu walks from it.
        /// </summary>
        private const string Raiz = "TaxPlus NF-e / NFC-e";

        // pixels do texto (escuros) desenhados no botão como aparece na tela
        private static int PixelsDoTexto(System.Windows.Forms.Control botao)
        {
            using (var imagem = new Bitmap(botao.Width, botao.Height))
            {
                botao.DrawToBitmap(imagem, new Rectangle(0, 0, botao.Width, botao.Height));
                // Counts every pixel whose R, G and B are all below 80; the test only needs the
                // count to be above zero.
                return Enumerable.Range(0, imagem.Width).SelectMany(x => Enumerable.Range(0, imagem.Height).Select(y => imagem.GetPixel(x, y)))
                    .Count(c => c.R < 80 && c.G < 80 && c.B < 80);
            }
        }

        [Fact]
        public void BotoesDaCartaDeCorrecaoMostramSeusTextos()
        {
            Menu(Raiz, "Administração de Eventos");
            var tela = Tela<EventListForm>();
            // Runs on the add-on's thread because the controls and their drawing belong to it.
            // Each button becomes "Text:True" when dark pixels were found, e.g. "Novo:True".
            var textos = Na(() => new[] { "novoCceBtn", "EditCceBtn", "changeStatusButton" }
                .Select(b => Campo<System.Windows.Forms.Control>(tela, b)).Select(b => b.Text + ":" + (PixelsDoTexto(b) > 0)).ToArray());
            Assert.Equal(new[] { "Novo:True", "Editar:True", "Status:True" }, textos);
        }

        [Fact]
        public void CartaDeCorrecaoRecusadaERefeitaNaMesmaTelaFicaComSeuEvento()
        {
            var nota = NotaDeTeste.Nova();
            // Authorises the note with a 44-digit key: "3526" plus the BatchId padded to 40
            // digits, e.g. BatchId 12 gives 3526, 38 zeros, 12.
            BancoDeTeste.Sql($"UPDATE \"DBInvOne\".\"Process\" SET \"StatusId\" = {(int)ProcessStatusEnum.Authorized}, \"KeyNfe\" = '3526{nota.BatchId:D40}' WHERE \"BatchId\" = {nota.BatchId}");
            Menu(Raiz, "Administração de Eventos");
            Na(() => Clicar(Tela<EventListForm>(), "novoCceBtn"));
            var carta = Tela<EventLetterCorrectionForm>();
            // Only dialogs answered after this count are searched, so messages from earlier tests
            // don't match.
            var antes = Mensagens.Count;
            Na(() =>
            {
                Digitar(carta, "txtCompanyId", nota.CompanyId);
                Digitar(carta, "txtProcessBatchId", nota.BatchId);
                // "Endereço" has 8 characters, fewer than the 15 the expected refusal message
                // mentions.
                Campo<Nampula.UI.EditMemo>(carta, "txtReason").Text = "Endereço";
                Clicar(carta, "okButton");
            });
            Esperar(() => Mensagens.Skip(antes).Any(m => m.Contains("no mínimo 15")));
            Na(() =>
            {
                // The same open form is reused; this reason has 47 characters.
                Campo<Nampula.UI.EditMemo>(carta, "txtReason").Text = "Correção do endereço de entrega do destinatário";
                Clicar(carta, "okButton");
            });
            // Single requires exactly one event for the note, so the refused attempt must not have
            // stored one.
            var evento = DBInvOne.GetAll<EventProcessNfe>().Single(e => e.ProcessBatchId == nota.BatchId);
            var correcao = DBInvOne.GetAll<EventProcessLetterCorrectionNfe>().Single(c => c.BatchId == evento.BatchId);
            // The correction row is found by the event's BatchId and must point back to the event
            // by its Id.
            Assert.Equal(evento.Id, correcao.EventId);
        }
    }
}
