using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.Tests.Infra;
using InvoiceOne.UI.FollowUp;
using Xunit;
using static InvoiceOne.Tests.UI.AddOnDeTeste;

namespace InvoiceOne.Tests.UI
{
    // A nota fiscal de saída do SAP (formulário 133) com a pasta NF-e do add-on (chave e status, no texto do arquivo de idioma), duas notas abertas ao mesmo tempo, fechadas e abertas de novo.
    public class NotaFiscalDoSapTests
    {
        [Fact]
        public void DuasNotasAbertasMostramCadaUmaSuaPastaDaNfe()
        {
            var notas = new[] { NotaDeTeste.Nova(), NotaDeTeste.Nova() };
            foreach (var nota in notas)
                BancoDeTeste.Sql($"UPDATE \"DBInvOne\".\"Process\" SET \"StatusId\" = {(int)(nota == notas[0] ? ProcessStatusEnum.Authorized : ProcessStatusEnum.Canceled)}, \"KeyNfe\" = '3526{nota.BatchId:D40}' WHERE \"BatchId\" = {nota.BatchId};" +
                    $"UPDATE \"{BancoDeTeste.CompanyDb}\".\"OINV\" SET \"SeqCode\" = -1 WHERE \"DocEntry\" = {nota.DocEntry}");
            BancoDeTeste.Sql("INSERT INTO \"SBO_TaxOne\".\"ModeloFiscalReferencia\" (\"ModeloFiscal\", \"Referencia\") VALUES ('55', 39)");
            var sap = Na(() => Nampula.UI.ApplicationSAP.GetInstance().SAPApp);
            string[] Abrir() => Na(() => notas.Select(n => sap.OpenForm((SAPbouiCOM.BoFormObjectEnum)13, "", n.DocEntry.ToString())).ToList().Select(nf =>
            {
                nf.Items.Item("Inv_Nfe").Click();
                return ((SAPbouiCOM.EditText)nf.Items.Item("txtKeyNfe").Specific).Value + " " + ((SAPbouiCOM.ComboBox)nf.Items.Item("cmbStatus").Specific).Selected?.Description;
            }).ToArray());
            Assert.Equal(notas.Select(n => $"3526{n.BatchId:D40} " + (n == notas[0] ? "Autorizada" : "Cancelada")), Abrir());
            // fechadas todas as notas abertas, as duas abertas de novo mostram outra vez a sua pasta
            Na(() => sap.Forms.Cast<SAPbouiCOM.Form>().Where(f => f.TypeEx == "133").ToList().ForEach(f => f.Close()));
            Assert.Equal(notas.Select(n => $"3526{n.BatchId:D40} " + (n == notas[0] ? "Autorizada" : "Cancelada")), Abrir());
        }

        // O pedido de cancelamento da pasta NF-e de uma nota autorizada (Sim, a justificativa, OK) avisa o sucesso e a pasta se
        // atualiza; o serviço --sendCancel_nfe leva o cancelamento à SEFAZ (135) e cancela a fatura no SAP.
        [Fact]
        public void PastaDaNfePedeOCancelamentoDaNotaAutorizada()
        {
            var nota = InvoiceOne.Tests.NFe.TransmissaoTests.Enviar(NotaDeTeste.Nova());
            BancoDeTeste.Sql($"UPDATE \"{BancoDeTeste.CompanyDb}\".\"OINV\" SET \"SeqCode\" = -1 WHERE \"DocEntry\" = {nota.DocEntry}");
            var nf = Na(() => Nampula.UI.ApplicationSAP.GetInstance().SAPApp.OpenForm((SAPbouiCOM.BoFormObjectEnum)13, "", nota.DocEntry.ToString()));
            Na(() => nf.Items.Item("Inv_Nfe").Click());
            var antes = Mensagens.Count;
            // a pergunta do SAP tem "Não" como padrão: o teste responde "Sim" e escreve a justificativa, como o usuário
            OutroPrograma = true;
            try
            {
                var clique = Task.Run(() => Na(() => nf.Items.Item("btnCnc").Click()));
                Esperar(() => Application.OpenForms.Cast<Form>().Any(f => f.Modal && f.Text == "SAP Business One"));
                Na(() =>
                {
                    var pergunta = Application.OpenForms.Cast<Form>().Single(f => f.Modal && f.Text == "SAP Business One");
                    var sim = pergunta.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == "Sim");
                    sim.BeginInvoke(new Action(sim.PerformClick));
                });
                clique.Wait();
                Esperar(() => Tela<FollowUpCancelForm>() != null);
                var justificativa = Tela<FollowUpCancelForm>();
                justificativa.Invoke(new Action(() =>
                {
                    Campo<Nampula.UI.EditMemo>(justificativa, "txtReason").Text = "Erro de digitacao no pedido do cliente";
                    Clicar(justificativa, "cmdOk");
                }));
            }
            finally
            {
                OutroPrograma = false;
            }
            Esperar(() => Mensagens.Skip(antes).Contains("Operação realizada com sucesso."));
            Esperar(() => ((SAPbouiCOM.ComboBox)nf.Items.Item("cmbStatus").Specific).Selected?.Description == "Enviar Cancelamento");
            Service.EnvioDeEmailTests.Rodar("--sendCancel_nfe", () => DBInvOne.GetByKey<Process>(nota.BatchId, null).StatusIdEnum == ProcessStatusEnum.Canceled);
            // a espera do add-on pelo serviço ("Verificando retorno da NF-e") termina antes de a nota ser fechada, como o usuário espera
            Esperar(() => !nf.Items.Item("itmSedNLbl").Visible);
            Assert.DoesNotContain(Mensagens.Skip(antes), m => m.Contains("disposed object"));
            Assert.Contains(DBInvOne.GetAll<ProcessHist>(), h => h.BatchId == nota.BatchId && h.ReturnId == 135);
            Assert.Equal("Y", BancoDeTeste.Sql($"SELECT \"CANCELED\" FROM \"{BancoDeTeste.CompanyDb}\".\"OINV\" WHERE \"DocEntry\" = {nota.DocEntry}"));
            Na(() => nf.Close());
        }
    }
}
