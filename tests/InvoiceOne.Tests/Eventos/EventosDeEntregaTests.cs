using System.Collections.Generic;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using TaxOne.Tipos;
using Xunit;
using static InvoiceOne.Tests.UI.AddOnDeTeste;

namespace InvoiceOne.Tests.Eventos
{
    // Insucesso de entrega e comprovante de entrega (canhoto) incluídos pelas telas da aba Entregas da Administração de
    // Eventos, com a posição GPS e a imagem, e enviados como o serviço de eventos os envia à SEFAZ local; a retransmissão
    // deles e do ECONF pelo worker da mesma tela.
    public class EventosDeEntregaTests
    {
        private static EventProcessNfe IncluirEEnviar(Process nota, string botao, EventTypeEnum tipo, System.Action<System.Windows.Forms.Form> preencher)
        {
            var antes = Mensagens.Count;
            Menu("TaxPlus NF-e / NFC-e", "Administração de Eventos");
            Na(() => Clicar(Tela<InvoiceOne.UI.Events.EventListForm>(), botao));
            var tela = Na(() => System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Last());
            Na(() => Digitar(tela, "txtCompanyId", nota.CompanyId));
            EscolherANota(tela, nota);
            Na(() =>
            {
                Campo<DevExpress.XtraEditors.TextEdit>(tela, "LatitudeEditText").Text = "-23.550520";
                Campo<DevExpress.XtraEditors.TextEdit>(tela, "LongitudeEditText").Text = "-46.633309";
                preencher(tela);
                Clicar(tela, "okButton");
            });
            var evento = DBInvOne.GetAll<EventProcessNfe>().SingleOrDefault(e => e.ProcessBatchId == nota.BatchId && e.EventTypeEnum == tipo);
            Assert.True(evento != null, string.Join(" | ", Mensagens.Skip(antes)));
            new EventProcessService().TrySendEvent(evento.Id, evento.BatchId);
            return DBInvOne.GetByKey<EventProcessNfe>(evento.Id);
        }

        // O lote digitado abre a lista de notas autorizadas quando há mais de uma linha dele: o usuário escolhe a da nota.
        internal static void EscolherANota(System.Windows.Forms.Form tela, Process nota)
        {
            OutroPrograma = true;
            try
            {
                var digitar = System.Threading.Tasks.Task.Run(() => Na(() => Digitar(tela, "txtProcessBatchId", nota.BatchId)));
                Nampula.UI.Helpers.ChooseFromListForm lista = null;
                for (var i = 0; i < 100 && !digitar.IsCompleted && lista == null; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    lista = System.Windows.Forms.Application.OpenForms.OfType<Nampula.UI.Helpers.ChooseFromListForm>().FirstOrDefault(f => f.IsHandleCreated);
                }
                if (lista != null)
                    Na(() =>
                    {
                        var linhas = Campo<DevExpress.XtraGrid.Views.Grid.GridView>(lista, "_view");
                        linhas.FocusedRowHandle = Enumerable.Range(0, linhas.RowCount).First(i =>
                            System.Convert.ToInt64(linhas.GetRowCellValue(i, "BatchId")) == nota.BatchId && !(linhas.GetRowCellValue(i, "CardName") is System.DBNull));
                        lista.GetType().GetMethod("Choose", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(lista, null);
                    });
                digitar.Wait();
            }
            finally
            {
                OutroPrograma = false;
            }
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

        // O XML do cancelamento (110751) da conciliação financeira, como o botão Ver XML da aba o grava: leva o protocolo
        // da conciliação autorizada que cancela.
        [Fact]
        public void CancelamentoDaConciliacaoLevaOProtocoloDoEventoCancelado()
        {
            var nota = CartaDeCorrecaoTests.NotaAutorizada();
            var evento = DBInvOne.CreateObject<EventProcessNfe>();
            evento.CompanyId = nota.CompanyId;
            evento.ProcessBatchId = nota.BatchId;
            evento.NumSeqEvent = 1;
            evento.SetBatchId();
            evento.EventTypeEnum = EventTypeEnum.CancelEventEconf;
            var pagamento = DBInvOne.CreateObject<EventProcessEconfPag>();
            pagamento.PaymentType = 1;
            pagamento.PaymentValue = 100m;
            pagamento.PaymentDate = System.DateTime.Today;
            pagamento.ProtocolNumber = "135260000000077";
            var servico = new EventProcessService();
            servico.AddEventEconf(evento, new System.Collections.Generic.List<EventProcessEconfPag> { pagamento });

            var xml = System.IO.File.ReadAllText(servico.CreateXmlEconf(evento.BatchId, evento.Id, System.IO.Path.GetTempPath()));

            Assert.Contains("<tpEvento>110751</tpEvento>", xml);
            Assert.Contains("<descEvento>Cancelamento Conciliação Financeira</descEvento>", xml);
            Assert.Contains("<nProtEvento>135260000000077</nProtEvento>", xml);
        }

        // Um insucesso de entrega de uma nota autorizada, incluído pela aba e autorizado pela SEFAZ local.
        private static EventProcessNfe InsucessoAutorizado()
        {
            var insucesso = IncluirEEnviar(CartaDeCorrecaoTests.NotaAutorizada(), "NewFailureDeliveryBtn", EventTypeEnum.FailureDelivery, tela =>
            {
                Digitar(tela, "NumFailureTxt", 1);
                Digitar(tela, "ReasonChoose", 1);
                var falha = Campo<EventProcessFailureDelivery>(tela, "_eventProcessFailureDelivery");
                falha.ImageFileName = "tentativa.png";
                falha.ImageFile = System.Text.Encoding.ASCII.GetBytes("iVBORw0KGgo=");
            });
            Assert.Equal(ProcessStatusEnum.Authorized, insucesso.StatusEnum);
            return insucesso;
        }

        // O XML do cancelamento (110193) de um insucesso de entrega autorizado, posto como cancelamento pelo botão Cancelar da
        // aba, como o botão Ver XML o grava: leva o tipo do cancelamento e o protocolo do insucesso que cancela.
        [Fact]
        public void CancelamentoDoInsucessoLevaOTipoDoCancelamento()
        {
            var insucesso = InsucessoAutorizado();
            insucesso.EventTypeEnum = EventTypeEnum.CancelEventFailureDelivery;
            insucesso.Update();

            var xml = System.IO.File.ReadAllText(new EventProcessService().CreateXmlInsucessoEntrega(insucesso.BatchId, insucesso.Id, System.IO.Path.GetTempPath()));

            Assert.Contains("<tpEvento>110193</tpEvento>", xml);
            Assert.Contains("<descEvento>Cancelamento Insucesso na Entrega da NF-e</descEvento>", xml);
            Assert.Contains($"<nProtEvento>{DBInvOne.GetAll<EventProcessFailureDelivery>().Single(i => i.EventId == insucesso.Id).NProt}</nProtEvento>", xml);
        }

        // O evento já registrado na SEFAZ, posto em erro fatal pelo usuário (ou no status dado), é retransmitido como o worker da
        // tela o faz: a SEFAZ o recusa por duplicidade. Devolve o status do evento quando a retransmissão termina (falha se ela
        // não termina em 30 s).
        private static ProcessStatusEnum Retransmitir(EventProcessNfe evento, System.Action<System.ComponentModel.BackgroundWorker> retransmissao,
            ProcessStatusEnum status = ProcessStatusEnum.ErroFatal)
        {
            evento.StatusEnum = status;
            evento.Update();
            var worker = new System.ComponentModel.BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            var envio = System.Threading.Tasks.Task.Run(() => retransmissao(worker));
            var terminou = envio.Wait(30000);
            worker.CancelAsync();
            envio.Wait();
            Assert.True(terminou, "a retransmissão não terminou");
            return DBInvOne.GetByKey<EventProcessNfe>(evento.Id).StatusEnum;
        }

        // Um comprovante de entrega de uma nota autorizada, incluído pela aba e autorizado pela SEFAZ local.
        private static EventProcessNfe CanhotoAutorizado()
        {
            var canhoto = IncluirEEnviar(CartaDeCorrecaoTests.NotaAutorizada(), "NewProofDeliveryBtn", EventTypeEnum.CanhotoDigital, tela =>
            {
                Digitar(tela, "ResponsibleDocTxt", "Maria da Silva");
                Digitar(tela, "DocumentNumberResponsibleTxt", "12345678909");
                var comprovante = Campo<EventProcessProofDelivery>(tela, "_eventProcessProofDelivery");
                comprovante.ImageFileName = "canhoto.png";
                comprovante.ImageFile = System.Text.Encoding.ASCII.GetBytes("iVBORw0KGgo=");
            });
            Assert.Equal(ProcessStatusEnum.Authorized, canhoto.StatusEnum);
            return canhoto;
        }

        [Fact]
        public void ComprovanteRecusadoNaRetransmissaoEncerraOEnvio()
        {
            var canhoto = CanhotoAutorizado();
            Assert.Equal(ProcessStatusEnum.Rejected, Retransmitir(canhoto, w =>
                new InvoiceOne.UI.Services.ServicoDeRetransmicaoDoComprovanteDeEntrega(w).IniciaEnvioManualEmLote(new List<EventProcessNfe> { canhoto })));
        }

        // Uma conciliação financeira (ECONF) de uma nota autorizada, enviada e autorizada pela SEFAZ local.
        private static EventProcessNfe EconfAutorizado()
        {
            var nota = CartaDeCorrecaoTests.NotaAutorizada();
            var econf = DBInvOne.CreateObject<EventProcessNfe>();
            econf.EventTypeEnum = EventTypeEnum.Econf;
            econf.CompanyId = nota.CompanyId;
            econf.ProcessBatchId = nota.BatchId;
            econf.NumSeqEvent = 1;
            econf.SetBatchId();
            var pagamento = DBInvOne.CreateObject<EventProcessEconfPag>();
            pagamento.PaymentType = 1;
            pagamento.PaymentIndicator = "0";
            pagamento.PaymentValue = 100m;
            pagamento.PaymentDate = System.DateTime.Today;
            new EventProcessService().AddEventEconf(econf, new List<EventProcessEconfPag> { pagamento });
            new EventProcessService().TrySendEvent(econf.Id, econf.BatchId);
            econf = DBInvOne.GetByKey<EventProcessNfe>(econf.Id);
            Assert.Equal(ProcessStatusEnum.Authorized, econf.StatusEnum);
            return econf;
        }

        [Fact]
        public void EconfRecusadoNaRetransmissaoEncerraOEnvio()
        {
            var econf = EconfAutorizado();
            Assert.Equal(ProcessStatusEnum.Rejected, Retransmitir(econf, w =>
                new InvoiceOne.UI.Services.ServicoDeRetransmicaoDoEconf(w).IniciaEnvioManualEmLote(new List<EventProcessNfe> { econf })));
        }

        // O evento cuja transmissão terminou em erro interno (ErrorInternal, o que o envio grava quando falha) é retransmitido pelos
        // workers das abas de entrega e do ECONF: cada um o envia, e a retransmissão termina com a recusa da SEFAZ.
        [Fact]
        public void EventoEmErroInternoRetransmitidoEncerraOEnvio()
        {
            var insucesso = InsucessoAutorizado();
            var canhoto = CanhotoAutorizado();
            var econf = EconfAutorizado();
            Assert.Equal(ProcessStatusEnum.Rejected, Retransmitir(insucesso, w =>
                new InvoiceOne.UI.Services.ServicoDeRetransmicaoDoInsucessoDeEntrega(w).IniciaEnvioManualEmLote(new List<EventProcessNfe> { insucesso }), ProcessStatusEnum.ErrorInternal));
            Assert.Equal(ProcessStatusEnum.Rejected, Retransmitir(canhoto, w =>
                new InvoiceOne.UI.Services.ServicoDeRetransmicaoDoComprovanteDeEntrega(w).IniciaEnvioManualEmLote(new List<EventProcessNfe> { canhoto }), ProcessStatusEnum.ErrorInternal));
            Assert.Equal(ProcessStatusEnum.Rejected, Retransmitir(econf, w =>
                new InvoiceOne.UI.Services.ServicoDeRetransmicaoDoEconf(w).IniciaEnvioManualEmLote(new List<EventProcessNfe> { econf }), ProcessStatusEnum.ErrorInternal));
        }

        // A conciliação autorizada cancelada pelo botão Cancelar da aba ECONF, como a tela o faz: o worker da aba envia o
        // cancelamento (110751) e termina com o evento cancelado.
        [Fact]
        public void EconfCanceladoPelaAbaTerminaCancelado()
        {
            var econf = EconfAutorizado();
            Menu("TaxPlus NF-e / NFC-e", "Administração de Eventos");
            var lista = Tela<InvoiceOne.UI.Events.EventListForm>();
            Na(() =>
            {
                Campo<Nampula.UI.ComboBox>(lista, "cboStatus").Select((int)ProcessStatusEnum.Authorized);
                Clicar(lista, "cmdList");
                var view = Campo<DevExpress.XtraGrid.Views.Grid.GridView>(lista, "EventEconfView");
                view.FocusedRowHandle = Enumerable.Range(0, view.RowCount).Single(i => System.Convert.ToInt32(view.GetRowCellValue(i, "Id")) == econf.Id);
                Clicar(lista, "CancelEconfBtn");
            });
            Esperar(() => !Campo<System.ComponentModel.BackgroundWorker>(lista, "SendEconfWorker").IsBusy);
            var cancelado = DBInvOne.GetByKey<EventProcessNfe>(econf.Id);
            Assert.Equal(ProcessStatusEnum.Canceled, cancelado.StatusEnum);
            Assert.Contains(DBInvOne.GetAll<EventProcessHistNfe>().Where(h => h.EventId == econf.Id && h.StatusIdEnum == ProcessStatusEnum.Canceled),
                h => h.XmlDeEnvio.UnZipStr().Contains("<tpEvento>110751</tpEvento>"));
        }
    }
}
