/*
 * Lists the tax reform events of the NF-e in a date range and shows the history of the focused
 * event below them. Listar runs the general event search, then keeps only the types in s_tipos.
 * Moving the focus reloads the history. Novo opens the wizard, and Editar opens the event's own
 * form in find mode. Retransmitir sends a batch on the shared background worker. The list is
 * refreshed after the wizard returns OK, after an edit form closes, and after each batch
 * completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.UI.Services;
using Nampula.DI;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;
using TaxOne.Tipos;
using DataGrid = Nampula.UI.DataGrid;

namespace InvoiceOne.UI.Events
{
    /// <summary>
    /// Os eventos da reforma tributária das NF-e de um período: os novos são feitos pelo assistente,
    /// cada um abre na tela do seu tipo, o pagamento integral do crédito presumido é retransmitido daqui.
    /// </summary>
    public class EventoReformaTributariaListForm : Nampula.UI.Form
    {
        /// <summary>
        /// These are the seven event types kept by Listar. Editar has a form for six of them, and
        /// CancelamentoDeEvento falls to its default and throws.
        /// </summary>
        private static readonly EventTypeEnum[] s_tipos =
        {
            EventTypeEnum.PagamentoIntegralCreditoPresumido, EventTypeEnum.ImportacaoAlcZfmNaoConvertidaIsencao,
            EventTypeEnum.PrevisaoEntrega, EventTypeEnum.CreditoPresumido, EventTypeEnum.CancelamentoDeEvento,
            EventTypeEnum.PerecimentoPerdaTransporteFornecedor, EventTypeEnum.FornecimentoNaoRealizadoPagamentoAntecipado
        };

        private readonly EventProcessSearch _busca = new EventProcessSearch();
        private readonly EventProcessService _servico = new EventProcessService();
        /// <summary>
        /// One worker serves every retransmission. A second RunWorkerAsync while a batch is still
        /// running throws InvalidOperationException, and Executar shows that error.
        /// </summary>
        private readonly BackgroundWorker _envioWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        private readonly ServicoDeRetransmicaoDoPagamentoIntegralCreditoPresumido _retransmissao;
        private readonly EditText txtDateStart = new EditText { DataType = BoDataType.dt_DATE };
        private readonly EditText txtDateEnd = new EditText { DataType = BoDataType.dt_DATE };
        private readonly GridView _viewEventos;
        private readonly GridView _viewHist;
        private readonly DataGrid _grdEventos = new DataGrid();
        private readonly DataGrid _grdHist = new DataGrid();

        public EventoReformaTributariaListForm()
        {
            Nampula.UI.Permissions.Permission.HasPermission(TaxOne.UI.Permissoes.PermissoesNfe.FollowUp, Nampula.DI.B1.UserPermissions.PermissionType.View, true);
            Program.CheckIfExistAnyCompany();
            Text = "Eventos - Reforma Tributária";
            _retransmissao = new ServicoDeRetransmicaoDoPagamentoIntegralCreditoPresumido(_envioWorker);
            // DoWork runs off the UI thread, and e.Argument is the list of events that
            // Retransmitir passes to RunWorkerAsync.
            _envioWorker.DoWork += (s, e) => _retransmissao.IniciaEnvioManualEmLote((List<EventProcessNfe>)e.Argument);
            // The list is reloaded whether the batch failed or not, so the new event statuses
            // appear.
            _envioWorker.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                    ShowMessageError(e.Error);
                Listar();
            };

            Controls.Add(new StaticText { Text = "Data de", Location = new Point(8, 11), Size = new Size(60, 14), LinkedTo = txtDateStart });
            txtDateStart.SetBounds(70, 8, 100, 20);
            Controls.Add(new StaticText { Text = "até", Location = new Point(180, 11), Size = new Size(30, 14), LinkedTo = txtDateEnd });
            txtDateEnd.SetBounds(212, 8, 100, 20);
            var cmdListar = Botao("Listar", 330, 6, (s, e) => Listar());
            Controls.AddRange(new Control[] { txtDateStart, txtDateEnd, cmdListar });

            _viewEventos = new GridView(_grdEventos);
            _grdEventos.MainView = _viewEventos;
            _viewEventos.OptionsBehavior.Editable = false;
            _grdEventos.SetBounds(8, 36, 964, 300);
            _grdEventos.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _viewHist = new GridView(_grdHist);
            _grdHist.MainView = _viewHist;
            _viewHist.OptionsBehavior.Editable = false;
            _grdHist.SetBounds(8, 342, 964, 180);
            _grdHist.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.AddRange(new Control[] { _grdEventos, _grdHist });
            // Every change of focus queries the history of the newly focused event.
            _viewEventos.FocusedRowChanged += (s, e) => ListarHistorico();

            var x = 8;
            // Each button is created at x 0 and then placed left to right with a 6-pixel gap. With
            // a width of 90, the four buttons land at 8, 104, 200 and 296.
            foreach (var botao in new[]
            {
                Botao("Novo", 0, 530, (s, e) => Executar(Novo)),
                Botao("Editar", 0, 530, (s, e) => Executar(Editar)),
                Botao("Retransmitir", 0, 530, (s, e) => Executar(Retransmitir)),
                Botao("Fechar", 0, 530, (s, e) => Close())
            })
            {
                botao.Left = x;
                botao.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                x += botao.Width + 6;
                Controls.Add(botao);
            }
            ClientSize = new Size(980, 562);
            // The default range is the last 30 days through today. The Listar call fills both
            // grids as soon as the form opens.
            txtDateStart.EditValue = DateTime.Today.AddDays(-30);
            txtDateEnd.EditValue = DateTime.Today;
            Listar();
        }

        private static Nampula.UI.Button Botao(string texto, int x, int y, EventHandler clique)
        {
            var botao = new Nampula.UI.Button { Text = texto, Location = new Point(x, y), Size = new Size(90, 23) };
            botao.Click += clique;
            return botao;
        }

        private void Executar(Action acao)
        {
            try
            {
                acao();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void Listar()
        {
            // The start date is cut to midnight, and the end date goes through LastHour, so the
            // whole end day is included.
            var filtro = new EventFilters
            {
                DateStart = txtDateStart.EditValue.To<DateTime>().Date,
                DateEnd = txtDateEnd.EditValue.To<DateTime>().LastHour(),
                CompanyDb = Program.GetCompanyDb()
            };
            // The type ids are compared as ints against each row's EventTypeId.
            var tipos = s_tipos.Select(t => (int)t).ToList();
            var dados = _busca.GetEventsByFilters(filtro);
            // Clone copies only the table's schema, and ImportRow then adds the rows whose type is
            // in s_tipos.
            var eventos = dados.Clone();
            foreach (var linha in dados.AsEnumerable().Where(r => tipos.Contains(r[EventProcessNfe.FieldsName.EventTypeId].To<int>())))
                eventos.ImportRow(linha);
            _grdEventos.DataSource = eventos;
            var db = new DBInvOne();
            // Each of the two extra parameters pairs a column (type id, status id) with the ID and
            // Description fields of its domain table.
            _viewEventos.FormatGrid(_servico.GetEventColumnsReformaTributaria(),
                db.CreateFormatGridParam<EventType>(EventProcessNfe.FieldsName.EventTypeId, TableAdapterDomain<EventTypeEnum>.FieldsName.ID, TableAdapterDomain<EventTypeEnum>.FieldsName.Description),
                db.CreateFormatGridParam<ProcessStatus>(EventProcessNfe.FieldsName.StatusId, TableAdapterDomain<ProcessStatusEnum>.FieldsName.ID, TableAdapterDomain<ProcessStatusEnum>.FieldsName.Description));
            _viewEventos.BestFitColumns();
            // The history is reloaded because replacing the data source can change or clear the
            // focused row.
            ListarHistorico();
        }

        private void ListarHistorico()
        {
            var linha = _viewEventos.GetFocusedDataRow();
            // With no focused row, an empty list clears the history grid.
            _grdHist.DataSource = linha == null ? new List<EventProcessHistNfe>() : _busca.GetDocHist(linha[EventProcessNfe.FieldsName.Id].To<int>());
            _viewHist.FormatGrid(_servico.GetEventHistColumns());
            _viewHist.BestFitColumns();
        }

        private EventProcessNfe EventoSelecionado()
        {
            // The event is read again from the database by its id instead of being built from the
            // grid row.
            var linha = _viewEventos.GetFocusedDataRow() ?? throw new Exception("Não há linhas selecionadas.");
            return DBInvOne.GetByKey<EventProcessNfe>(linha[EventProcessNfe.FieldsName.Id], "Evento");
        }

        private void Novo()
        {
            using (var wizard = new EventoReformaTributariaWizardForm())
            {
                // The list is refreshed only when the wizard closes with OK.
                if (wizard.ShowDialog(this) == DialogResult.OK)
                    Listar();
            }
        }

        private void Editar()
        {
            var evento = EventoSelecionado();
            Nampula.UI.Form form;
            switch (evento.EventTypeEnum)
            {
                case EventTypeEnum.PagamentoIntegralCreditoPresumido:
                    form = new EventPagamentoIntegralCreditoPresumidoForm(evento, BoFormMode.fm_FIND_MODE);
                    break;
                case EventTypeEnum.ImportacaoAlcZfmNaoConvertidaIsencao:
                    form = new EventImportacaoAlcZfmForm(evento, BoFormMode.fm_FIND_MODE);
                    break;
                case EventTypeEnum.PerecimentoPerdaTransporteFornecedor:
                    form = new EventPerecimentoPerdaForm(evento, BoFormMode.fm_FIND_MODE);
                    break;
                case EventTypeEnum.FornecimentoNaoRealizadoPagamentoAntecipado:
                    form = new EventFornecimentoNaoRealizadoForm(evento, BoFormMode.fm_FIND_MODE);
                    break;
                case EventTypeEnum.CreditoPresumido:
                    form = new EventCreditoPresumidoForm(evento, BoFormMode.fm_FIND_MODE);
                    break;
                case EventTypeEnum.PrevisaoEntrega:
                    form = new EventPrevisaoEntregaForm(evento, BoFormMode.fm_FIND_MODE);
                    break;
                default:
                    throw new Exception("Este evento não tem tela de edição.");
            }
            // Edit forms are modeless, so the list is refreshed when each one closes.
            form.FormClosed += (s, e) => Listar();
            form.Show();
        }

        private void Retransmitir()
        {
            Nampula.UI.Permissions.Permission.HasPermission(TaxOne.UI.Permissoes.PermissoesNfe.EventProcessRetransmission, Nampula.DI.B1.UserPermissions.PermissionType.ReadAndWrite, true);
            // Every selected row is reread by id before the checks below.
            var eventos = _viewEventos.GetSelectedData().Select(r => DBInvOne.GetByKey<EventProcessNfe>(r[EventProcessNfe.FieldsName.Id], "Evento")).ToList();
            if (eventos.Count == 0)
                throw new Exception("Não há linhas selecionadas.");
            // A single event of any other type rejects the whole batch before anything is sent.
            if (eventos.Any(e => e.EventTypeEnum != EventTypeEnum.PagamentoIntegralCreditoPresumido))
                throw new Exception("A retransmissão manual é feita para o evento de Pagamento Integral do Crédito Presumido; os demais são enviados pelo serviço.");
            // The confirmation comes only after the permission, selection and type checks have
            // passed.
            if (MessageBox("Deseja realmente transmitir o(s) evento(s) selecionado(s) para a SEFAZ?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // The progress form is created on the same worker before the batch starts.
            new StatusDoProgressoForm(_envioWorker);
            _envioWorker.RunWorkerAsync(eventos);
        }
    }
}
