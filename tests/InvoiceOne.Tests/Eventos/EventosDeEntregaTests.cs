using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using Xunit;
using static InvoiceOne.Tests.UI.AddOnDeTeste;

namespace InvoiceOne.Tests.Eventos
{
    // Insucesso de entrega e comprovante de entrega (canhoto) incluídos pelas telas da aba Entregas da Administração de
    // Eventos, com a posição GPS e a imagem, e enviados como o serviço de eventos os envia à SEFAZ local.
    public class EventosDeEntregaTests
    {
        private static EventProcessNfe IncluirEEnviar(Process nota, string botao, EventTypeEnum tipo, System.Action<System.Windows.Forms.Form> preencher)
        {
            Menu("TaxPlus NF-e / NFC-e", "Administração de Eventos");
            Na(() => Clicar(Tela<InvoiceOne.UI.Events.EventListForm>(), botao));
            var tela = Na(() => System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Last());
            Na(() =>
            {
                Digitar(tela, "txtCompanyId", nota.CompanyId);
                Digitar(tela, "txtProcessBatchId", nota.BatchId);
                Campo<DevExpress.XtraEditors.TextEdit>(tela, "LatitudeEditText").Text = "-23.550520";
                Campo<DevExpress.XtraEditors.TextEdit>(tela, "LongitudeEditText").Text = "-46.633309";
                preencher(tela);
                Clicar(tela, "okButton");
            });
            var evento = DBInvOne.GetAll<EventProcessNfe>().SingleOrDefault(e => e.ProcessBatchId == nota.BatchId && e.EventTypeEnum == tipo);
            Assert.True(evento != null, string.Join(" | ", Mensagens));
            new EventProcessService().TrySendEvent(evento.Id, evento.BatchId);
            return DBInvOne.GetByKey<EventProcessNfe>(evento.Id);
        }

        [Fact]
        public void InsucessoComGpsECanhotoSaoGravadosERegistrados()
        {
            var nota = CartaDeCorrecaoTests.NotaAutorizada();
            var insucesso = IncluirEEnviar(nota, "NewFailureDeliveryBtn", EventTypeEnum.FailureDelivery, tela =>
            {
                Digitar(tela, "NumFailureTxt", 1);
                Digitar(tela, "ReasonChoose", 1);
                // a imagem da tentativa de entrega, como o botão de anexo a carrega
                var falha = Campo<EventProcessFailureDelivery>(tela, "_eventProcessFailureDelivery");
                falha.ImageFileName = "tentativa.png";
                falha.ImageFile = System.Text.Encoding.ASCII.GetBytes("iVBORw0KGgo=");
            });
            var canhoto = IncluirEEnviar(nota, "NewProofDeliveryBtn", EventTypeEnum.CanhotoDigital, tela =>
            {
                Digitar(tela, "ResponsibleDocTxt", "Maria da Silva");
                Digitar(tela, "DocumentNumberResponsibleTxt", "12345678909");
                var comprovante = Campo<EventProcessProofDelivery>(tela, "_eventProcessProofDelivery");
                comprovante.ImageFileName = "canhoto.png";
                comprovante.ImageFile = System.Text.Encoding.ASCII.GetBytes("iVBORw0KGgo=");
            });

            Assert.Equal("-23.550520", DBInvOne.GetAll<EventProcessFailureDelivery>().Single(i => i.BatchId == insucesso.BatchId).LatGps);
            Assert.Equal(1, insucesso.NumSeqEvent);
            Assert.Equal(ProcessStatusEnum.Authorized, insucesso.StatusEnum);
            Assert.Equal(ProcessStatusEnum.Authorized, canhoto.StatusEnum);
        }
    }
}
