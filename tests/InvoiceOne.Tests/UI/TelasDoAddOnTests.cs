/*
 * Drives the add-on's screens as a user would and checks the results in the database and in the
 * grids. Each test seeds its data with SQL on DBInvOne or the company database, or with DI
 * objects, then opens a screen through the add-on menu and reaches controls by their field names.
 * UI access is wrapped in Na. A click that opens a blocking dialog is started on a Task, the
 * dialog is awaited with Esperar and filled in, and then the task is waited on. Messages are
 * checked from a count taken beforehand, and company settings that a test changes are restored in
 * a finally block.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Tests.Infra;
using InvoiceOne.UI.FollowUp;
using Xunit;
using static InvoiceOne.Tests.UI.AddOnDeTeste;

namespace InvoiceOne.Tests.UI
{
    // The add-on's screens, opened from its menu in the SAP client stand-in and used as the user does.
    public class TelasDoAddOnTests
    {
        /// <summary>
        /// Top menu entry under which every screen in these tests is opened through Menu.
        /// </summary>
        private const string Raiz = "TaxPlus NF-e / NFC-e";

        /// <summary>
        /// Marks the note as authorized straight in the Process table and gives it a 44-character
        /// KeyNfe: "3526" followed by BatchId zero-padded to 40 digits, so BatchId 123 gives
        /// "3526", then 37 zeros, then "123".
        /// </summary>
        private static void Autorizar(Process nota)
        {
            BancoDeTeste.Sql($"UPDATE \"DBInvOne\".\"Process\" SET \"StatusId\" = {(int)ProcessStatusEnum.Authorized}, \"KeyNfe\" = '3526{nota.BatchId:D40}' WHERE \"BatchId\" = {nota.BatchId}");
        }

        // Retransmitir de uma NF-e rejeitada, numa empresa sem a API: a tela a devolve à fila e o serviço --send1_nfe a autoriza.
        [Fact]
        public void FollowUpListaAsNfesERetransmiteUma()
        {
            var nota = NotaDeTeste.Nova();
            // Forces the Rejected status, the state from which the Follow-Up retransmit button is
            // used.
            BancoDeTeste.Sql($"UPDATE \"DBInvOne\".\"Process\" SET \"StatusId\" = {(int)ProcessStatusEnum.Rejected} WHERE \"BatchId\" = {nota.BatchId}");
            Menu(Raiz, "Acompanhamento de Documentos (Follow-Up)");
            var tela = Tela<InvoiceOne.UI.FollowUp.FollowUpForm>();
            Na(() =>
            {
                Clicar(tela, "cmdList");
                var lista = Campo<GridView>(tela, "ViewNfe");
                // Single both finds the row of this batch and fails the test if the listed grid
                // has no row for it or has it twice.
                lista.FocusedRowHandle = Enumerable.Range(0, lista.RowCount).Single(i => Convert.ToInt64(lista.GetRowCellValue(i, "BatchId")) == nota.BatchId);
                Clicar(tela, "retransmitButton");
            });
            // The retransmission runs on this worker, so the status is read only after it stops.
            Esperar(() => !Campo<System.ComponentModel.BackgroundWorker>(tela, "sendBatchWorker").IsBusy);
            // The screen only puts the note back in the queue, and the service call below is what
            // sends it.
            Assert.Equal(ProcessStatusEnum.AwaitingRetransmission, DBInvOne.GetByKey<Process>(nota.BatchId, null).StatusIdEnum);
            SefazDeTeste.Garantir();
            // Runs the service with the --send1_nfe argument, passing the condition that the
            // process has reached Authorized.
            Service.EnvioDeEmailTests.Rodar("--send1_nfe", () => DBInvOne.GetByKey<Process>(nota.BatchId, null).StatusIdEnum == ProcessStatusEnum.Authorized);
            // The history must hold an entry whose text starts with "Cód. 100" for this batch.
            Assert.Contains(DBInvOne.GetAll<ProcessHist>(), h => h.BatchId == nota.BatchId && h.Hist.StartsWith("Cód. 100"));
        }

        // Cancelar de uma NF-e autorizada na SEFAZ: a tela pede o cancelamento, o serviço --sendCancel_nfe o leva à SEFAZ (135)
        // e a tela termina com a fatura cancelada no SAP por um documento de cancelamento.
        [Fact]
        public void FollowUpCancelaANfeAutorizadaNaSefazENoSap()
        {
            // Sends a fresh note through the transmission tests first, since cancellation starts
            // from a note the SEFAZ has authorized.
            var nota = InvoiceOne.Tests.NFe.TransmissaoTests.Enviar(NotaDeTeste.Nova());
            Assert.Equal(ProcessStatusEnum.Authorized, nota.StatusIdEnum);
            Menu(Raiz, "Acompanhamento de Documentos (Follow-Up)");
            var tela = Tela<InvoiceOne.UI.FollowUp.FollowUpForm>();
            // Only messages added after this count are looked at below, so earlier tests' messages
            // cannot satisfy the check.
            var antes = Mensagens.Count;
            Na(() =>
            {
                Clicar(tela, "cmdList");
                var lista = Campo<GridView>(tela, "ViewNfe");
                lista.FocusedRowHandle = Enumerable.Range(0, lista.RowCount).Single(i => Convert.ToInt64(lista.GetRowCellValue(i, "BatchId")) == nota.BatchId);
            });
            // o clique fica nos diálogos (confirmações, justificativa) até o pedido seguir para o worker
            var clique = System.Threading.Tasks.Task.Run(() => Na(() => Clicar(tela, "cancelButton")));
            // The cancel click is still blocked in its dialogs, so this waits for the
            // justification form to appear before filling it.
            Esperar(() => Tela<InvoiceOne.UI.FollowUp.FollowUpCancelForm>() != null);
            Na(() =>
            {
                var justificativa = Tela<InvoiceOne.UI.FollowUp.FollowUpCancelForm>();
                Campo<Nampula.UI.EditMemo>(justificativa, "txtReason").Text = "Erro de digitacao no pedido do cliente";
                Clicar(justificativa, "cmdOk");
            });
            // Waiting on the click task makes sure the dialogs have closed, and any exception
            // thrown inside them surfaces here before the service runs.
            clique.Wait();
            // The service takes the cancellation request to the SEFAZ, and the run is tied to the
            // process reaching Canceled.
            Service.EnvioDeEmailTests.Rodar("--sendCancel_nfe", () => DBInvOne.GetByKey<Process>(nota.BatchId, null).StatusIdEnum == ProcessStatusEnum.Canceled);
            // a mensagem de sucesso da tela, ao fim do worker
            Esperar(() => Mensagens.Skip(antes).Contains("Processo de cancelamento foi finalizado"), 90);

            var historico = DBInvOne.GetAll<ProcessHist>().Where(h => h.BatchId == nota.BatchId).ToList();
            // Return code 135 must appear in the history of this batch.
            Assert.Contains(historico, h => h.ReturnId == 135);
            // No history row may be in TimeOut, so the cancellation has to finish without one.
            Assert.DoesNotContain(historico, h => h.StatusIdEnum == ProcessStatusEnum.TimeOut);
            // The SAP invoice itself is flagged CANCELED = 'Y'.
            Assert.Equal("Y", BancoDeTeste.Sql($"SELECT \"CANCELED\" FROM \"{BancoDeTeste.CompanyDb}\".\"OINV\" WHERE \"DocEntry\" = {nota.DocEntry}"));
            // No RIN1 row may point to this invoice's DocEntry with base type 13, the same object
            // type the invoice form is opened with in a later test.
            Assert.Equal(0L, BancoDeTeste.Sql($"SELECT COUNT(*) FROM \"{BancoDeTeste.CompanyDb}\".\"RIN1\" WHERE \"BaseEntry\" = {nota.DocEntry} AND \"BaseType\" = 13"));
        }

        // O item Insucesso na Entrega do botão Eventos do Follow-Up abre a administração de eventos na aba do insucesso de entrega.
        [Fact]
        public void FollowUpAbreOInsucessoDeEntregaNaSuaAba()
        {
            var nota = NotaDeTeste.Nova();
            Menu(Raiz, "Acompanhamento de Documentos (Follow-Up)");
            var tela = Tela<FollowUpForm>();
            // Snapshot of the event list forms already open, so the one opened by the menu item
            // can be picked out by exclusion.
            var abertas = Na(() => Application.OpenForms.OfType<InvoiceOne.UI.Events.EventListForm>().ToList());
            Na(() =>
            {
                Clicar(tela, "cmdList");
                var lista = Campo<GridView>(tela, "ViewNfe");
                lista.FocusedRowHandle = Enumerable.Range(0, lista.RowCount).Single(i => Convert.ToInt64(lista.GetRowCellValue(i, "BatchId")) == nota.BatchId);
                // The Eventos button carries its items in a context menu, and the item is found by
                // its text and clicked directly.
                Campo<Control>(tela, "eventosButton").ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Insucesso na Entrega").PerformClick();
            });
            // Single fails if the menu item opened no new event list form or opened more than one.
            var aba = Na(() => Campo<DevExpress.XtraTab.XtraTabControl>(Application.OpenForms.OfType<InvoiceOne.UI.Events.EventListForm>().Single(f => !abertas.Contains(f)), "EventTabControl").SelectedTabPage.Name);
            Assert.Equal("DeliveryFailureEventTab", aba);
        }

        /// <summary>
        /// Creates a correction letter through Administração de Eventos for an authorized note and
        /// checks the stored event.
        /// </summary>
        [Fact]
        public void AdministracaoDeEventosIncluiCartaDeCorrecao()
        {
            var nota = NotaDeTeste.Nova();
            // The note is authorized first, since the letter is entered against an authorized
            // process.
            Autorizar(nota);
            Menu(Raiz, "Administração de Eventos");
            Na(() => Clicar(Tela<InvoiceOne.UI.Events.EventListForm>(), "novoCceBtn"));
            var carta = Tela<InvoiceOne.UI.Events.EventLetterCorrectionForm>();
            Na(() =>
            {
                Digitar(carta, "txtCompanyId", nota.CompanyId);
                Digitar(carta, "txtProcessBatchId", nota.BatchId);
                Campo<Nampula.UI.EditMemo>(carta, "txtReason").Text = "Correção do endereço de entrega do destinatário";
                Clicar(carta, "okButton");
            });
            // Single requires exactly one event for this batch, and its sequence number must be 1.
            var evento = DBInvOne.GetAll<EventProcessNfe>().Single(e => e.ProcessBatchId == nota.BatchId);
            Assert.Equal(EventTypeEnum.LetterCorrection, evento.EventTypeEnum);
            Assert.Equal(1, evento.NumSeqEvent);
        }

        [Fact]
        public void InutilizacaoListaEIncluiUmaFaixa()
        {
            var empresa = EmpresaDeTeste.Obter();
            // Adds the company row that model 7, typed below, refers to.
            BancoDeTeste.Sql($"INSERT INTO \"{BancoDeTeste.CompanyDb}\".\"NFN1\" VALUES (7, 'NF-e série 1', 39)");
            Menu(Raiz, "Inutilização de Numeração");
            var lista = Tela<InvoiceOne.UI.Disabling.DisablingListForm>();
            Na(() => Clicar(lista, "cmdNew"));
            var inutilizacao = Tela<InvoiceOne.UI.FollowUp.FollowUpDisablingForm>();
            var antes = Mensagens.Count;
            Na(() =>
            {
                // The range 901 to 905 of model 7, series 1.
                Digitar(inutilizacao, "txtModel", 7);
                Digitar(inutilizacao, "txtSerie", "1");
                Digitar(inutilizacao, "txtFrom", 901);
                Digitar(inutilizacao, "txtTo", 905);
                // "Pulada" has 6 characters, below the 15-character minimum, so the first OK must
                // be refused.
                Campo<Nampula.UI.EditMemo>(inutilizacao, "txtReason").Text = "Pulada";
                Clicar(inutilizacao, "cmdOk");
            });
            // a justificativa curta é recusada pela própria inutilização (Validar)
            Esperar(() => Mensagens.Skip(antes).Any(m => m.Contains("A justificativa deve conter no mínimo 15 e no máximo 255 caracteres.")));
            Na(() =>
            {
                // This reason has 37 characters, within the 15 to 255 range, so the second OK goes
                // through.
                Campo<Nampula.UI.EditMemo>(inutilizacao, "txtReason").Text = "Numeração pulada por falha do sistema";
                Clicar(inutilizacao, "cmdOk");
            });
            // Single also fails if another range starting at 901 already exists.
            var incluida = DBInvOne.GetAll<DisablingProcess>().Single(d => d.SerialFrom == 901);
            Assert.Equal(empresa.CompanyId, incluida.CompanyId);
            // A new range is stored in SendDisabling, ready to be sent.
            Assert.Equal(ProcessStatusEnum.SendDisabling, incluida.StatusEnum);
            // The list screen behind must show the new range as its only row.
            Esperar(() => Campo<GridView>(lista, "viewDis").RowCount == 1);
        }

        // Retransmitir, numa empresa que envia pela API, uma faixa ainda na fila (Enviar Inutilização): a espera pela SEFAZ não
        // termina sozinha, e o Cancelar da tela de andamento a encerra.
        [Fact]
        public void InutilizacaoRetransmitidaPelaApiParaNoCancelar()
        {
            var empresa = EmpresaDeTeste.Obter();
            // Seconds since midnight, truncated, times 100 plus 70. At 10:00:00 this gives 36000 *
            // 100 + 70 = 3600070, a number that changes from run to run within a day.
            var numero = (int)DateTime.Now.TimeOfDay.TotalSeconds * 100 + 70;
            // A single-number range, from numero to numero.
            var faixa = NFe.InutilizacaoTests.Faixa(numero, numero);
            // Switches the company to sending through the API with the SefazEmMassaSoap provider,
            // and the finally block switches it back.
            empresa.ApiEnabled = true;
            empresa.ProvedorSefazIdEnum = InvoiceOne.DI.Settings.ProvedorSefazEnum.SefazEmMassaSoap;
            empresa.Update();
            try
            {
                Menu(Raiz, "Inutilização de Numeração");
                var lista = Tela<InvoiceOne.UI.Disabling.DisablingListForm>();
                // a tela de andamento de um teste anterior que terminou com erros segue aberta
                var abertas = Na(() => System.Windows.Forms.Application.OpenForms.OfType<InvoiceOne.UI.Services.StatusDoProgressoForm>().ToList());
                Na(() =>
                {
                    var linhas = Campo<GridView>(lista, "viewDis");
                    // Focuses the row of this range by Id, and Single fails if it is not listed
                    // exactly once.
                    linhas.FocusedRowHandle = Enumerable.Range(0, linhas.RowCount).Single(i => Convert.ToInt32(linhas.GetRowCellValue(i, "Id")) == faixa.Id);
                    Clicar(lista, "retransmitButton");
                });
                var worker = Campo<System.ComponentModel.BackgroundWorker>(lista, "sendDisablingWorker");
                InvoiceOne.UI.Services.StatusDoProgressoForm andamento = null;
                // The assignment inside the condition keeps the form that was found. It must be
                // visible and not one of the forms already open.
                Esperar(() => (andamento = Tela<InvoiceOne.UI.Services.StatusDoProgressoForm>()) != null && !abertas.Contains(andamento) && andamento.Visible);
                Na(() => Clicar(andamento, "cmdCancel"));
                // Once Cancel is clicked the worker must stop, and this waits with a limit of 30.
                Esperar(() => !worker.IsBusy, 30);
            }
            finally
            {
                // Restores the default sending settings, so tests that run after this one see a
                // company that does not use the API.
                empresa.ApiEnabled = false;
                empresa.ProvedorSefazIdEnum = InvoiceOne.DI.Settings.ProvedorSefazEnum.Sefaz;
                empresa.Update();
                // a lista da tela de inutilização (outros testes) fica como estava
                BancoDeTeste.Sql($"DELETE FROM \"DBInvOne\".\"DisablingProcessHist\" WHERE \"DisablingId\" = {faixa.Id}; DELETE FROM \"DBInvOne\".\"DisablingProcess\" WHERE \"Id\" = {faixa.Id}");
            }
        }

        [Fact]
        public void ConfiguracaoAbreSuasTelasEGravaUmParametro()
        {
            var empresa = EmpresaDeTeste.Obter();
            // Collects the leaf items under Configuração, skipping "Log" and the items starting
            // with "Criar", so each remaining screen is opened in turn.
            var telas = Na(() => Nampula.UI.ApplicationSAP.GetInstance().SAPApp.Menus.Item("43520").SubMenus.Cast<SAPbouiCOM.MenuItem>().Single(m => m.String == Raiz)
                .SubMenus.Cast<SAPbouiCOM.MenuItem>().Single(m => m.String == "Configuração").SubMenus.Cast<SAPbouiCOM.MenuItem>()
                .Where(m => m.SubMenus.Count == 0 && m.String != "Log" && !m.String.StartsWith("Criar")).Select(m => m.String).ToList());
            foreach (var nome in telas)
            {
                // Per-screen snapshots of the messages and open forms, so each screen is judged
                // only by what it added.
                var antes = Mensagens.Count;
                var abertas = Na(() => System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList());
                Menu(Raiz, "Configuração", nome);
                // A screen fails if any new message contains "Exception", and every message it
                // added is listed in the assertion text.
                Assert.False(Mensagens.Skip(antes).Any(m => m.Contains("Exception")), nome + ": " + string.Join(" | ", Mensagens.Skip(antes)));
                // A screen counts as opened when a non-modal form appears that was not open
                // before.
                Assert.True(Na(() => System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Any(f => !f.Modal && !abertas.Contains(f))), nome + " não abriu");
            }
            // The settings screen was opened by the loop, so it is found here without using the
            // menu again.
            var parametros = Tela<InvoiceOne.UI.Settings.SettingForm>();
            // an edit moves the screen to update mode only once it shows (SetUpdateModeIfNoAdd)
            Esperar(() => parametros.Visible);
            Na(() =>
            {
                // the test company's row: other tests may have added companies of their own
                var empresas = Campo<GridView>(parametros, "viewCompany");
                // Single fails if the test company is missing from the grid or listed twice.
                empresas.FocusedRowHandle = Enumerable.Range(0, empresas.RowCount).Single(i => Convert.ToInt32(empresas.GetRowCellValue(i, "Id")) == empresa.CompanyId);
                Campo<Nampula.UI.EditText>(parametros, "codeBarSourceFieldNameEditText").EditValue = "U_EAN";
            });
            // as the user sees it: the edit puts the screen in update mode, then OK saves
            Esperar(() => parametros.FormMode == Nampula.UI.BoFormMode.fm_UPDATE_MODE, 10);
            Na(() => Clicar(parametros, "cmdOk"));
            // Reads the setting back through SettingService to check that it was stored, and not
            // just shown on the screen.
            Assert.Equal("U_EAN", new InvoiceOne.DI.Settings.SettingService().GetSettingByCompanyId(empresa.CompanyId).CodeBarSourceFieldName);
        }

        [Fact]
        public void NotaFiscalDoSapMostraAPastaDaNfeEAbreOFollowUp()
        {
            var nota = NotaDeTeste.Nova();
            Autorizar(nota);
            BancoDeTeste.Sql($"UPDATE \"{BancoDeTeste.CompanyDb}\".\"OINV\" SET \"SeqCode\" = -1 WHERE \"DocEntry\" = {nota.DocEntry}");
            // the SAP fiscal model of the NF-e (ONFM 39) in "Cadastro de Modelo Fiscal"
            var modelo = TaxOne.DI.DBTaxOne.CreateObject<TaxOne.DI.ModelosFiscais.ModeloFiscalReferencia>();
            modelo.ModeloFiscal = "55";
            modelo.Referencia = 39;
            modelo.Add();
            SAPbouiCOM.Form nf = null;
            var campos = Na(() =>
            {
                var sap = Nampula.UI.ApplicationSAP.GetInstance().SAPApp;
                // Opens the SAP invoice form, object type 13, keyed by the note's DocEntry.
                nf = sap.OpenForm((SAPbouiCOM.BoFormObjectEnum)13, "", nota.DocEntry.ToString());
                // The add-on's fields live on the Inv_Nfe folder, which is clicked before they are
                // read.
                nf.Items.Item("Inv_Nfe").Click();
                // Reads the key and batch fields and the status combo's selected value. The ?.
                // gives null when nothing is selected, which then fails the assertion.
                return new[] { "txtKeyNfe", "txtBatch" }.Select(c => ((SAPbouiCOM.EditText)nf.Items.Item(c).Specific).Value)
                    .Concat(new[] { ((SAPbouiCOM.ComboBox)nf.Items.Item("cmbStatus").Specific).Selected?.Value }).ToArray();
            });
            // The expected key is the one written by Autorizar, next to the batch id and the
            // Authorized status as a number.
            Assert.Equal(new[] { $"3526{nota.BatchId:D40}", nota.BatchId.ToString(), ((int)ProcessStatusEnum.Authorized).ToString() }, campos);
            // o botão Follow-Up NF-e abre o Follow-Up da nota na thread das janelas, onde ele se pinta
            var abertas = Na(() => Application.OpenForms.OfType<FollowUpForm>().ToList());
            // Snapshot of the Follow-Up forms already open, so the one opened by btnFup can be
            // told apart.
            Na(() => nf.Items.Item("btnFup").Click());
            // The new form must not need Invoke where the condition is evaluated, must be visible,
            // and must list exactly one row, this note's batch.
            Esperar(() => Application.OpenForms.OfType<FollowUpForm>().Any(f => !abertas.Contains(f) && !f.InvokeRequired && f.Visible
                && Campo<GridView>(f, "ViewNfe").RowCount == 1 && Convert.ToInt64(Campo<GridView>(f, "ViewNfe").GetRowCellValue(0, "BatchId")) == nota.BatchId));
        }

        [Fact]
        public void CoresEscolhidasParaDoisStatusColoremOFollowUp()
        {
            // One note is authorized and the other keeps the status it was created with, so the
            // two rows should take the two colors chosen below.
            var autorizada = NotaDeTeste.Nova();
            Autorizar(autorizada);
            var naFila = NotaDeTeste.Nova();
            Menu(Raiz, "Configuração", "Configuração Status do Documento");
            var cores = Tela<InvoiceOne.UI.Settings.StatusConfigForm>();
            // o vermelho e o ciano da paleta do seletor de cores
            EscolherCor(Campo<GridView>(cores, "viewColorConfig"), ProcessStatusEnum.Authorized, new Point(0, 38));
            EscolherCor(Campo<GridView>(cores, "viewColorConfig"), ProcessStatusEnum.Process, new Point(100, 38));
            // OK stores both colors before the Follow-Up is opened.
            Na(() => Clicar(cores, "cmdOK"));
            Menu(Raiz, "Acompanhamento de Documentos (Follow-Up)");
            var followUp = Tela<FollowUpForm>();
            var fundos = Na(() =>
            {
                Clicar(followUp, "cmdList");
                var lista = Campo<GridView>(followUp, "ViewNfe");
                // o fundo com que a grade pinta a linha de cada nota
                return new[] { autorizada, naFila }.Select(n =>
                {
                    var linha = Enumerable.Range(0, lista.RowCount).Single(i => Convert.ToInt64(lista.GetRowCellValue(i, "BatchId")) == n.BatchId);
                    // Formatting arguments for column 0 of the note's row, with an empty style for
                    // the handler to fill in.
                    var formato = new DataGridViewCellFormattingEventArgs(0, linha, null, typeof(string), new DataGridViewCellStyle());
                    // OnCellFormatting is protected, so it is called by reflection on the inner
                    // DataGridView. This runs the grid's formatting handler, which sets the row's
                    // BackColor.
                    typeof(DataGridView).GetMethod("OnCellFormatting", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(lista.GridControl.InnerGrid, new object[] { formato });
                    // Compared as ARGB values, since Color equality also compares the color's name
                    // and Color.Red would not equal an unnamed red.
                    return formato.CellStyle.BackColor.ToArgb();
                }).ToArray();
            });
            // Red for the authorized note and Aqua for the queued one, in the order the notes were
            // listed above.
            Assert.Equal(new[] { Color.Red.ToArgb(), Color.Aqua.ToArgb() }, fundos);
        }

        // A situação WebClient de uma nota pendente de cancelamento e a de uma sincronizada de carta de correção, como a grade as mostra.
        [Fact]
        public void FollowUpMostraASituacaoWebClientDeCadaNota()
        {
            var cancelamento = NotaDeTeste.Nova();
            var carta = NotaDeTeste.Nova();
            // Sets the web client status straight in the table, so the grid has two different
            // values to show.
            BancoDeTeste.Sql($"UPDATE \"DBInvOne\".\"Process\" SET \"StatusWebClientId\" = {(int)StatusWebClientEnum.PendenteCancelamento} WHERE \"BatchId\" = {cancelamento.BatchId}");
            BancoDeTeste.Sql($"UPDATE \"DBInvOne\".\"Process\" SET \"StatusWebClientId\" = {(int)StatusWebClientEnum.SincronizadoCartaDeCorrecao} WHERE \"BatchId\" = {carta.BatchId}");
            Menu(Raiz, "Acompanhamento de Documentos (Follow-Up)");
            var followUp = Tela<FollowUpForm>();
            var situacoes = Na(() =>
            {
                Clicar(followUp, "cmdList");
                var lista = Campo<GridView>(followUp, "ViewNfe");
                // The grid columns carry their GridColumn in Tag, so the column is found by
                // FieldName and not by its position.
                var coluna = lista.GridControl.InnerGrid.Columns.Cast<DataGridViewColumn>().Single(c => ((GridColumn)c.Tag).FieldName == "StatusWebClientId").Index;
                // FormattedValue is the text the grid shows for the stored status number.
                return new[] { cancelamento, carta }.Select(n => lista.GridControl.InnerGrid
                    .Rows[Enumerable.Range(0, lista.RowCount).Single(i => Convert.ToInt64(lista.GetRowCellValue(i, "BatchId")) == n.BatchId)]
                    .Cells[coluna].FormattedValue).ToArray();
            });
            // The first text is for the pending cancellation and the second for the synced
            // correction letter, in the order of the array above.
            Assert.Equal(new object[] { "Pendente, Pedido de Cancelamento", "Sincronizado, Carta de Correção" }, situacoes);
        }

        // Clica na célula Cor do status e, no seletor de cores que se abre, na cor daquela posição da paleta e em OK.
        private static void EscolherCor(GridView view, ProcessStatusEnum status, Point naPaleta)
        {
            // The click opens the color picker, which blocks, so it runs on a Task that is waited
            // on only after OK has closed the picker.
            var clique = Task.Run(() => Na(() =>
            {
                var grade = view.GridControl.InnerGrid;
                // The row is found by the StatusId it holds, and Single fails if that status is
                // missing or listed twice.
                var linha = Enumerable.Range(0, view.RowCount).Single(i => Convert.ToInt32(view.GetRowCellValue(i, "StatusId")) == (int)status);
                var coluna = grade.Columns.Cast<DataGridViewColumn>().Single(c => ((GridColumn)c.Tag).FieldName == "Color").Index;
                // Making the Color cell current before raising the click sends the event to that
                // cell.
                grade.CurrentCell = grade.Rows[linha].Cells[coluna];
                // OnCellMouseClick is protected and is invoked by reflection with a single
                // left-button click at offset 5,5 in the cell.
                typeof(DataGridView).GetMethod("OnCellMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(grade, new object[] { new DataGridViewCellMouseEventArgs(coluna, linha, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)) });
            }));
            // Looks for the palette by type name among the top-level controls of every open form.
            // It is a lambda so each call searches again.
            Func<Control> paleta = () => Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.Cast<Control>()).FirstOrDefault(c => c.GetType().Name == "BaseColorControl");
            Esperar(() => paleta() != null);
            Na(() =>
            {
                // Raises the protected OnClick on the palette child found at that exact Location,
                // and Single fails if no child or more than one sits there.
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(paleta().Controls.Cast<Control>().Single(c => c.Location == naPaleta), new object[] { EventArgs.Empty });
                // The OK button is a sibling of the palette inside the picker, and clicking it
                // closes the picker so the click task can end.
                paleta().Parent.Controls.OfType<System.Windows.Forms.Button>().Single(b => b.Text == "OK").PerformClick();
            });
            // Waits for the cell click to return, and any exception thrown in the picker surfaces
            // here.
            clique.Wait();
        }
    }
}
