/*
 * Runs a modal four-step wizard that creates tax-reform events for authorized invoices. The user
 * picks an event card, searches and selects invoices, fills per-item or per-invoice data, then
 * reviews a summary and confirms. IrParaPasso is the only place the visible step changes: it shows
 * one step panel, repaints the header indicators and refreshes the content of the step being
 * entered, while BtnContinuar_Click runs ValidarPassoAtual first. State is carried between steps
 * by _eventoSelecionado, the _notasSelecionadas snapshot and the items DataTable, which the grid
 * selection reads back at validation, summary and creation time. Querying and event creation are
 * delegated to the service fields.
 */
using DevExpress.Data;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Helpers;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.UI.Properties;
using InvoiceOne.UI.Services;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.UI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using Button = Nampula.UI.Button;
using ComboBox = Nampula.UI.ComboBox;
using DataGrid = Nampula.UI.DataGrid;
using Label = System.Windows.Forms.Label;
using Panel = System.Windows.Forms.Panel;

namespace InvoiceOne.UI.Events
{
    /// <summary>
    /// Formulário modal wizard para criação de eventos da Reforma Tributária.
    /// </summary>
    public class EventoReformaTributariaWizardForm : Nampula.UI.Form
    {
        /// <summary>
        /// Step indices run 0 to TotalPassos - 1. The last index turns Continue into the create
        /// action. The same count drives the indicator loop, so the titles array in
        /// MontarIndicadoresPasso must have at least this many entries.
        /// </summary>
        private const int TotalPassos = 4;

        /// <summary>
        /// Field name of the unbound XML button column in the invoice grid. It is used to detect
        /// whether the column was already added and to exempt it when button editors are stripped
        /// from data columns.
        /// </summary>
        private const string ColunaXmlNotasFieldName = "ColXmlSefazNota";

        /// <summary>
        /// Shared page background. The form, every step panel, the filter strip and the nested
        /// indicator control all use it so the areas blend into one surface.
        /// </summary>
        private static readonly Color CorFundo = Color.FromArgb(242, 242, 247);
        private static readonly Color CorCartao = Color.White;
        /// <summary>
        /// Highlight color. It marks the border of the selected card, the active and completed
        /// indicator circles, and the code label of available cards.
        /// </summary>
        private static readonly Color CorDestaque = Color.FromArgb(0, 122, 255);
        private static readonly Color CorTexto = Color.FromArgb(28, 28, 30);
        private static readonly Color CorTextoSecundario = Color.FromArgb(142, 142, 147);
        private static readonly Color CorBorda = Color.FromArgb(229, 229, 234);
        /// <summary>
        /// Gray for unavailable content. AtualizarVisualCartoes also treats it as a marker: a label
        /// whose BackColor equals it is the "Em breve" badge, and its background is left alone.
        /// </summary>
        private static readonly Color CorDesabilitado = Color.FromArgb(199, 199, 204);

        /// <summary>
        /// Fonts are static readonly and shared by every instance of the form. The cards and the
        /// header take these instances instead of creating their own.
        /// </summary>
        private static readonly Font FonteTitulo =
            new Font("Segoe UI Semibold", 22F, FontStyle.Regular);

        private static readonly Font FonteSubtitulo =
            new Font("Segoe UI", 11F, FontStyle.Regular);

        private static readonly Font FonteInstrucaoItens =
            new Font("Segoe UI", 9F, FontStyle.Regular);

        private static readonly Font FonteCartaoTitulo =
            new Font("Segoe UI Semibold", 11.5F, FontStyle.Regular);

        private static readonly Font FonteCartaoCorpo =
            new Font("Segoe UI", 9.5F, FontStyle.Regular);

        /// <summary>
        /// Root container with padding. It holds the content area (Fill), the header (Top) and the
        /// footer (Bottom).
        /// </summary>
        private Panel _panelRaiz;
        private Panel _panelCabecalho;
        private Panel _panelConteudo;
        private Panel _panelRodape;

        private Label _lblTituloPasso;
        private Label _lblSubtituloPasso;

        private Button _btnVoltar;
        private Button _btnContinuar;
        private Button _btnCancelar;

        private Panel _panelRodapeBotoes;

        /// <summary>
        /// The four step panels. All are docked Fill inside _panelConteudo, and IrParaPasso keeps
        /// exactly one of them visible.
        /// </summary>
        private Panel _passoTipoEvento;
        private Panel _passoNotas;
        private Panel _passoDados;
        private Panel _passoConfirmacao;

        /// <summary>
        /// Company id and name editors, linked by _chooseEmpresa. The id's EditValue, read as an
        /// int, is what the invoice search and the auto-search on entering step 1 both require to
        /// be positive.
        /// </summary>
        private EditText _txtEmpresaId;
        private EditTextButton _txtEmpresaNome;
        private ChooseFromListHelper _chooseEmpresa;

        private EditText _txtDataInicio;
        private EditText _txtDataFim;
        private EditText _txtParceiro;
        private EditText _txtNumeroNf;
        private EditText _txtChaveNfe;
        /// <summary>
        /// Status and payment combos on the second filter row. ConfigurarFiltrosNotasPorEvento
        /// shows them only for event 112110, and the search only sends their values for that event.
        /// </summary>
        private ComboBox _cmbStatusDocSap;
        private ComboBox _cmbFormaPagamento;
        private Panel _panelFiltroNotas;
        private Panel _panelFiltroCartao;
        private Label _lblFiltroStatusDocSap;
        private Label _lblFiltroFormaPagamento;
        private Button _btnBuscarNotas;
        private Label _lblContagemNotas;
        private DataGrid _gridNotas;
        private GridView _viewNotas;

        private Label _lblInfoEvento;

        private Label _lblDataPrevEntrega;
        private EditText _dtpPrevEntrega;

        private Panel _panelDadosSimples;
        private Panel _panelDadosItens;
        private Panel _panelCabecalhoItens;
        /// <summary>
        /// A plain WinForms combo that chooses whose items the item grid shows. Its values are
        /// ProcessBatchId values of the invoices in _notasSelecionadas.
        /// </summary>
        private System.Windows.Forms.ComboBox _cmbNotaItens;
        private Label _lblInstrucaoItens;
        private Label _lblContagemItensNota;
        private DataGrid _gridItens;
        private GridView _viewItens;
        /// <summary>
        /// Items table for whichever item-based event was loaded, not only the import one. It is
        /// replaced each time step 2 is entered, and the DataView on it filters the grid to one
        /// invoice at a time.
        /// </summary>
        private DataTable _itensImportacao;
        private DataView _itensImportacaoView;

        private DataGrid _gridResumo;
        private GridView _viewResumo;
        private Label _lblResumoEvento;

        /// <summary>
        /// Current step index, 0 to 3, set only by IrParaPasso.
        /// </summary>
        private int _passoAtual;
        /// <summary>
        /// Null until a card is chosen. Every per-event branch compares it with a code, and a null
        /// never matches any of them.
        /// </summary>
        private int? _eventoSelecionado;
        /// <summary>
        /// Last search result. Null means no search has run since the event last changed, which
        /// makes entering step 1 search automatically when a company is set.
        /// </summary>
        private DataTable _notasDisponiveis;
        /// <summary>
        /// Guards the one-time setup of the Documento button column. It is reset to false whenever
        /// the grid columns are cleared, so the setup runs again on the repopulated columns.
        /// </summary>
        private bool _colunaDocumentoLinkedConfigurada;

        private IContainer components;

        /// <summary>
        /// Each service is created once per form instance: one query service for invoices, one item
        /// loader per item-based event, and one creation service used at confirmation.
        /// </summary>
        private readonly ServicoDeConsultaNotasReformaTributaria _consultaNotas =
            new ServicoDeConsultaNotasReformaTributaria();

        private readonly ServicoDeConsultaItensImportacaoAlcZfm _consultaItensImportacao =
            new ServicoDeConsultaItensImportacaoAlcZfm();

        private readonly ServicoDeConsultaItensPerecimentoPerda _consultaItensPerecimento =
            new ServicoDeConsultaItensPerecimentoPerda();

        private readonly ServicoDeConsultaItensFornecimentoNaoRealizado _consultaItensFornecimento =
            new ServicoDeConsultaItensFornecimentoNaoRealizado();

        private readonly ServicoDeConsultaItensCreditoPresumido _consultaItensCreditoPresumido =
            new ServicoDeConsultaItensCreditoPresumido();

        private readonly ServicoDeCriacaoEventoReformaTributaria _criacaoEventos =
            new ServicoDeCriacaoEventoReformaTributaria();
        /// <summary>
        /// Indicator list index matches the step index, which IrParaPasso relies on when it sets
        /// each indicator's state.
        /// </summary>
        private readonly List<WizardIndicadorPasso> _indicadores = new List<WizardIndicadorPasso>();
        /// <summary>
        /// Cards keyed by option code. A repeated code in the option list would overwrite the
        /// earlier entry, leaving that card out of restyling.
        /// </summary>
        private readonly Dictionary<int, Panel> _cartoesEvento = new Dictionary<int, Panel>();
        /// <summary>
        /// Snapshot of the invoices chosen on step 1, taken by ValidarPassoAtual when leaving that
        /// step. Steps 2 and 3 and the creation call use this list, not the live grid selection.
        /// </summary>
        private readonly List<NotaFiscalReformaTributariaItem> _notasSelecionadas =
            new List<NotaFiscalReformaTributariaItem>();

        /// <summary>
        /// Order matters: InitializeComponent sets the client size before MontarInterface builds
        /// the layout, and IrParaPasso(0) needs every step panel, indicator and label to exist
        /// already.
        /// </summary>
        public EventoReformaTributariaWizardForm()
        {
            InitializeComponent();
            MontarInterface();
            IrParaPasso(0);
        }

        /// <summary>
        /// Builds the whole control tree once: root, header, footer, buttons and the four step
        /// panels. It ends by wiring the company lookup, which needs the filter editors created by
        /// CriarPassoNotas.
        /// </summary>
        private void MontarInterface()
        {
            BackColor = CorFundo;

            _panelRaiz = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = CorFundo,
                Padding = new Padding(28, 20, 28, 16)
            };
            Controls.Add(_panelRaiz);

            _panelConteudo = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = CorFundo,
                Padding = new Padding(0, 8, 0, 8)
            };

            _panelCabecalho = new Panel
            {
                Dock = DockStyle.Top,
                Height = 120,
                BackColor = CorFundo,
                Padding = new Padding(0, 4, 0, 0)
            };

            _panelRodape = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 56,
                BackColor = CorFundo
            };

            // WinForms docks controls in reverse order of addition. The Fill panel is added first,
            // so the header and footer claim their edges before the content takes the remaining
            // space.
            _panelRaiz.Controls.Add(_panelConteudo);
            _panelRaiz.Controls.Add(_panelCabecalho);
            _panelRaiz.Controls.Add(_panelRodape);

            // Indicators go into the header before the labels. They sit at y 4, above the title,
            // whose position AjustarCabecalhoPasso later recomputes.
            MontarIndicadoresPasso();

            // Initial position and size only. AjustarCabecalhoPasso later switches the label to
            // fixed width and a measured height on every step change.
            _lblTituloPasso = new Label
            {
                AutoSize = true,
                Font = FonteTitulo,
                ForeColor = CorTexto,
                Location = new Point(0, 52),
                MaximumSize = new Size(820, 0),
                Text = "Tipo de evento"
            };
            _panelCabecalho.Controls.Add(_lblTituloPasso);

            _lblSubtituloPasso = new Label
            {
                AutoSize = true,
                Font = FonteSubtitulo,
                ForeColor = CorTextoSecundario,
                Location = new Point(2, 88),
                MaximumSize = new Size(820, 0),
                Text = "Escolha o evento da Reforma Tributária que deseja registrar."
            };
            _panelCabecalho.Controls.Add(_lblSubtituloPasso);

            _panelRodapeBotoes = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = CorFundo
            };
            _panelRodape.Controls.Add(_panelRodapeBotoes);

            // Cancel closes the dialog with DialogResult.Cancel, so the caller can tell it apart
            // from a completed creation, which sets OK.
            _btnCancelar = CriarBotaoSecundario("Cancelar");
            _btnCancelar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            _btnCancelar.Location = new Point(0, 10);
            _btnCancelar.Click += (s, e) =>
            {
                DialogResult = DialogResult.Cancel;
                Close();
            };
            _panelRodapeBotoes.Controls.Add(_btnCancelar);

            _btnVoltar = CriarBotaoSecundario("Voltar");
            _btnVoltar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            _btnVoltar.Location = new Point(110, 10);
            _btnVoltar.Click += BtnVoltar_Click;
            _panelRodapeBotoes.Controls.Add(_btnVoltar);

            _btnContinuar = CriarBotaoPrimario("Continuar");
            _btnContinuar.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // The footer panel may still have zero width here, so this first position is
            // provisional. The Resize handler and the clamp after the steps are built keep the
            // button right-aligned.
            _btnContinuar.Location = new Point(_panelRodapeBotoes.Width - 130, 10);
            _btnContinuar.Click += BtnContinuar_Click;
            _panelRodapeBotoes.Controls.Add(_btnContinuar);

            // Keeps Continue flush with the right edge whenever the footer is resized.
            _panelRodapeBotoes.Resize += (s, e) =>
            {
                _btnContinuar.Left = _panelRodapeBotoes.ClientSize.Width - _btnContinuar.Width;
            };

            // All four steps are built up front. CriarPassoNotas creates the company editors that
            // ConfigurarChooseEmpresa needs, so these calls must come before it.
            _passoTipoEvento = CriarPassoTipoEvento();
            _passoNotas = CriarPassoNotas();
            _passoDados = CriarPassoDados();
            _passoConfirmacao = CriarPassoConfirmacao();

            _panelConteudo.Controls.Add(_passoTipoEvento);
            _panelConteudo.Controls.Add(_passoNotas);
            _panelConteudo.Controls.Add(_passoDados);
            _panelConteudo.Controls.Add(_passoConfirmacao);

            // Math.Max clamps to 0 while the footer has no width yet, so the button never starts
            // at a negative position.
            _btnContinuar.Left = Math.Max(0, _panelRodapeBotoes.ClientSize.Width - _btnContinuar.Width);

            ConfigurarChooseEmpresa();
        }

        /// <summary>
        /// Lays the four indicators side by side. Each one is 108 wide and followed by an 8-pixel
        /// gap, so they start at x 0, 116, 232 and 348.
        /// </summary>
        private void MontarIndicadoresPasso()
        {
            string[] titulos = { "Evento", "Notas", "Dados", "Confirmar" };
            int x = 0;
            for (int i = 0; i < TotalPassos; i++)
            {
                var indicador = new WizardIndicadorPasso(i + 1, titulos[i])
                {
                    Location = new Point(x, 4)
                };
                _indicadores.Add(indicador);
                _panelCabecalho.Controls.Add(indicador);
                x = indicador.Right + 8;
            }
        }

        /// <summary>
        /// Creates one card per option from EventoReformaTributariaOpcao.ObterOpcoesDoWizard in a
        /// wrapping, scrollable flow, and records each card by code so AtualizarVisualCartoes can
        /// restyle it later.
        /// </summary>
        private Panel CriarPassoTipoEvento()
        {
            var passo = CriarPainelPasso();

            var flow = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                WrapContents = true,
                FlowDirection = FlowDirection.LeftToRight,
                Padding = new Padding(4),
                BackColor = CorFundo
            };

            passo.Controls.Add(flow);

            foreach (var opcao in EventoReformaTributariaOpcao.ObterOpcoesDoWizard())
            {
                var cartao = CriarCartaoEvento(opcao);
                flow.Controls.Add(cartao);
                _cartoesEvento[opcao.Codigo] = cartao;
            }

            return passo;
        }

        /// <summary>
        /// Builds one card 400 wide. Its height follows the measured description, so cards with
        /// longer text grow downward while keeping the same width.
        /// </summary>
        private Panel CriarCartaoEvento(EventoReformaTributariaOpcao opcao)
        {
            const int larguraCartao = 400;
            const int padding = 16;
            const int margemDireita = 14;
            const int margemInferior = 14;

            // Unavailable cards get a slightly grayer background, a default cursor and gray text.
            // They still receive clicks, which show an informational message.
            var corFundoCartao = opcao.Disponivel ? CorCartao : Color.FromArgb(250, 250, 250);

            var cartao = new Panel
            {
                Margin = new Padding(0, 0, margemDireita, margemInferior),
                BackColor = corFundoCartao,
                Cursor = opcao.Disponivel ? Cursors.Hand : Cursors.Default,
                Tag = opcao
            };

            // The border and selection fill are drawn at paint time from _eventoSelecionado.
            // Invalidating the card is therefore enough to reflect a new selection.
            cartao.Paint += (s, e) => PintarCartao(e.Graphics, cartao, opcao);
            // Click and double-click share one handler. Each child label is wired too, because a
            // click on a label is raised on the label and not on the card behind it.
            cartao.Click += CartaoEvento_Click;
            cartao.DoubleClick += CartaoEvento_Click;

            var lblCodigo = new Label
            {
                Text = opcao.Codigo.ToString(),
                Font = new Font("Segoe UI", 8.5F, FontStyle.Bold),
                ForeColor = opcao.Disponivel ? CorDestaque : CorDesabilitado,
                Location = new Point(padding, 14),
                AutoSize = true,
                BackColor = corFundoCartao
            };
            lblCodigo.Click += CartaoEvento_Click;

            var lblTitulo = new Label
            {
                Text = opcao.Titulo,
                Font = FonteCartaoTitulo,
                ForeColor = opcao.Disponivel ? CorTexto : CorDesabilitado,
                Location = new Point(padding, 34),
                Size = new Size(larguraCartao - (padding * 2), 22),
                BackColor = corFundoCartao
            };
            lblTitulo.Click += CartaoEvento_Click;

            // Text width is 400 - 2*16 = 368. Measuring with WordBreak at that width gives the
            // wrapped height, so the description label fits its text exactly.
            int larguraTextoDescricao = larguraCartao - (padding * 2);
            var alturaDescricao = TextRenderer.MeasureText(
                opcao.Descricao,
                FonteCartaoCorpo,
                new Size(larguraTextoDescricao, int.MaxValue),
                TextFormatFlags.WordBreak).Height;

            var lblDescricao = new Label
            {
                Text = opcao.Descricao,
                Font = FonteCartaoCorpo,
                ForeColor = opcao.Disponivel ? CorTextoSecundario : CorDesabilitado,
                Location = new Point(padding, 56),
                Size = new Size(larguraTextoDescricao, alturaDescricao),
                AutoSize = false,
                BackColor = corFundoCartao
            };
            lblDescricao.Click += CartaoEvento_Click;

            var lblTipoEnvio = new Label
            {
                Text = opcao.DescricaoTipoEnvio,
                Font = new Font("Segoe UI Semibold", 8.5F, FontStyle.Regular),
                ForeColor = opcao.Disponivel ? CorTexto : CorDesabilitado,
                AutoSize = true,
                BackColor = corFundoCartao
            };
            lblTipoEnvio.Click += CartaoEvento_Click;

            var lblAutor = new Label
            {
                Text = opcao.Autor,
                Font = new Font("Segoe UI", 8.5F, FontStyle.Italic),
                ForeColor = CorTextoSecundario,
                AutoSize = true,
                BackColor = corFundoCartao
            };
            lblAutor.Click += CartaoEvento_Click;

            // The labels are added before the lower ones are positioned, because the positions
            // below build on lblDescricao.Bottom, which is 56 plus the measured height.
            cartao.Controls.AddRange(new Control[]
            {
                lblCodigo,
                lblTitulo,
                lblDescricao,
                lblTipoEnvio,
                lblAutor
            });

            // Stacks the send-type and author lines under the description. For a measured height
            // of 40 the description ends at 96, the send type starts at 104, and the card height
            // is the author's bottom plus 16.
            lblTipoEnvio.Location = new Point(padding, lblDescricao.Bottom + 8);
            lblAutor.Location = new Point(padding, lblTipoEnvio.Bottom + 4);

            var alturaConteudo = lblAutor.Bottom + padding;
            cartao.Size = new Size(larguraCartao, alturaConteudo);

            // Only unavailable cards get the "Em breve" badge. On a 400-wide card it sits at x
            // 312, right-aligned with a 16-pixel margin.
            if (!opcao.Disponivel)
            {
                var tag = new Label
                {
                    Text = "Em breve",
                    Font = new Font("Segoe UI Semibold", 8F),
                    ForeColor = Color.White,
                    BackColor = CorDesabilitado,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Size = new Size(72, 22),
                    Location = new Point(cartao.Width - 88, 12)
                };
                tag.Click += CartaoEvento_Click;
                cartao.Controls.Add(tag);
            }

            return cartao;
        }

        /// <summary>
        /// Fills the card, then draws its outline. Only an available card that is selected gets the
        /// pale blue fill and a 2-pixel highlight border; every other card gets a 1-pixel neutral
        /// border.
        /// </summary>
        private void PintarCartao(Graphics g, Panel cartao, EventoReformaTributariaOpcao opcao)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            var retangulo = new Rectangle(0, 0, cartao.Width - 1, cartao.Height - 1);
            var selecionado = _eventoSelecionado == opcao.Codigo;
            var corBorda = !opcao.Disponivel ? CorBorda : (selecionado ? CorDestaque : CorBorda);
            var larguraBorda = selecionado && opcao.Disponivel ? 2 : 1;

            using (var brush = new System.Drawing.SolidBrush(selecionado && opcao.Disponivel
                ? Color.FromArgb(240, 247, 255)
                : cartao.BackColor))
            {
                g.FillRectangle(brush, retangulo);
            }

            using (var pen = new Pen(corBorda, larguraBorda))
            {
                g.DrawRectangle(pen, retangulo);
            }
        }

        /// <summary>
        /// Resolves the card from whichever control was clicked. An unavailable option shows a
        /// message and changes nothing, while an available one is selected and, on step 0, moves
        /// straight to step 1.
        /// </summary>
        private void CartaoEvento_Click(object sender, EventArgs e)
        {
            try
            {
                var cartao = ObterCartao(sender as Control);
                var opcao = cartao?.Tag as EventoReformaTributariaOpcao;
                if (opcao == null)
                    return;

                if (!opcao.Disponivel)
                {
                    MessageBox("Este evento estará disponível em breve.",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                SelecionarEvento(opcao.Codigo);

                if (_passoAtual == 0)
                    IrParaPasso(1);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Walks up the Parent chain until it finds a Panel tagged with an option. This way a click
        /// on any label, the badge included, resolves to its card, and a click outside any card
        /// yields null.
        /// </summary>
        private static Panel ObterCartao(Control control)
        {
            while (control != null)
            {
                if (control is Panel panel && panel.Tag is EventoReformaTributariaOpcao)
                    return panel;

                control = control.Parent;
            }

            return null;
        }

        /// <summary>
        /// Clicking the already selected card does nothing, so an existing search is kept. Choosing
        /// a different event discards the previous search and selection, whose columns and filters
        /// belonged to the old event.
        /// </summary>
        private void SelecionarEvento(int codigoEvento)
        {
            if (_eventoSelecionado == codigoEvento)
                return;

            _eventoSelecionado = codigoEvento;
            LimparResultadoBuscaNotas();
            AtualizarVisualCartoes();
        }

        /// <summary>
        /// Clears the columns as well as the data, so the next search repopulates them from the new
        /// table and re-adds the XML column. The Documento flag is reset to match the cleared
        /// columns.
        /// </summary>
        private void LimparResultadoBuscaNotas()
        {
            _notasDisponiveis = null;
            _notasSelecionadas.Clear();
            _gridNotas.DataSource = null;
            _viewNotas.Columns.Clear();
            _colunaDocumentoLinkedConfigurada = false;
            AtualizarContagemNotas();
        }

        /// <summary>
        /// Repaints every card's background for the current selection. Label backgrounds are
        /// changed along with the card so the text does not show a differently colored box.
        /// </summary>
        private void AtualizarVisualCartoes()
        {
            foreach (var par in _cartoesEvento)
            {
                var cartao = par.Value;
                var opcao = cartao.Tag as EventoReformaTributariaOpcao;
                if (opcao == null)
                    continue;

                var selecionado = _eventoSelecionado == opcao.Codigo && opcao.Disponivel;
                var corBaseCartao = opcao.Disponivel ? CorCartao : Color.FromArgb(250, 250, 250);
                var corFundoCartao = selecionado ? Color.FromArgb(240, 247, 255) : corBaseCartao;

                cartao.BackColor = corFundoCartao;
                foreach (Control filho in cartao.Controls)
                {
                    // The badge is the only child whose BackColor equals CorDesabilitado, so this
                    // test leaves it gray while recoloring the other labels.
                    if (filho is Label lbl && lbl.BackColor != CorDesabilitado)
                        lbl.BackColor = corFundoCartao;
                }

                cartao.Invalidate();
            }
        }

        /// <summary>
        /// Builds step 1: the filter card at the top, a count line under it, and the invoice grid
        /// filling the rest.
        /// </summary>
        private Panel CriarPassoNotas()
        {
            var passo = CriarPainelPasso();

            const int alturaFilhaSimples = 88;
            const int margemHorizontalFilho = 16;
            // Fixed width of the filter card. The Buscar button ends at 850 + 90 = 940, inside it.
            const int larguraCartaoFiltro = 972;

            var filtro = new Panel
            {
                Dock = DockStyle.Top,
                Height = alturaFilhaSimples,
                BackColor = CorFundo
            };
            _panelFiltroNotas = filtro;

            var cartaoFiltro = new Panel
            {
                Dock = DockStyle.Left,
                Width = larguraCartaoFiltro,
                BackColor = CorCartao,
                Padding = new Padding(margemHorizontalFilho, 12, margemHorizontalFilho, 8)
            };
            _panelFiltroCartao = cartaoFiltro;

            cartaoFiltro.Paint += (s, e) =>
            {
                using (var pen = new Pen(CorBorda))
                {
                    e.Graphics.DrawRectangle(pen, 0, 0, cartaoFiltro.Width - 1, cartaoFiltro.Height - 1);
                }
            };

            // Layout grid for the filter card: two label/field rows and five columns. The "Até"
            // field and label use x 344 directly, between columns 2 and 3.
            const int coluna1X = margemHorizontalFilho;
            const int linha1RotuloY = 8;
            const int linha1CampoY = 28;
            const int linha2RotuloY = 48;
            const int linha2CampoY = 68;

            const int coluna1Largura = 210;

            const int coluna2X = 244;
            const int coluna2Largura = 188;

            const int coluna3X = 444;
            const int coluna3Largura = 140;

            const int coluna4X = 596;
            const int coluna4Largura = 70;

            const int coluna5X = 678;
            const int coluna5Largura = 160;

            const int botaoBuscarX = 850;
            const int botaoBuscarY = 24;
            const int botaoBuscarLargura = 90;

            // The short id editor and the name-with-button editor sit side by side, 60 pixels
            // apart. They are linked later by ConfigurarChooseEmpresa.
            _txtEmpresaId = new EditText { Location = new Point(coluna1X, linha1CampoY), Size = new Size(56, 17) };
            _txtEmpresaId.DataSourceInformation = null;
            _txtEmpresaId.Properties.AutoHeight = false;
            _txtEmpresaNome = new EditTextButton { Location = new Point(coluna1X + 60, linha1CampoY), Size = new Size(150, 17) };
            _txtEmpresaNome.DataSourceInformation = null;
            _txtEmpresaNome.Properties.AutoHeight = false;

            _txtDataInicio = new EditText
            {
                Location = new Point(coluna2X, linha1CampoY),
                Size = new Size(88, 17),
                DataType = BoDataType.dt_DATE
            };
            _txtDataInicio.Properties.AutoHeight = false;
            _txtDataInicio.Properties.Mask.UseMaskAsDisplayFormat = true;

            _txtDataFim = new EditText
            {
                Location = new Point(344, linha1CampoY),
                Size = new Size(88, 17),
                DataType = BoDataType.dt_DATE
            };
            _txtDataFim.Properties.AutoHeight = false;
            _txtDataFim.Properties.Mask.UseMaskAsDisplayFormat = true;

            _txtParceiro = new EditText
            {
                Location = new Point(coluna3X, linha1CampoY),
                Size = new Size(coluna3Largura, 17)
            };
            _txtParceiro.Properties.AutoHeight = false;
            // Placeholder text shown while the partner filter is empty.
            _txtParceiro.Properties.NullValuePrompt = "CNPJ, CPF ou nome";
            _txtParceiro.Properties.NullValuePromptShowForEmptyValue = true;

            _txtNumeroNf = new EditText
            {
                Location = new Point(coluna4X, linha1CampoY),
                Size = new Size(coluna4Largura, 17)
            };
            _txtNumeroNf.Properties.AutoHeight = false;

            _txtChaveNfe = new EditText
            {
                Location = new Point(coluna5X, linha1CampoY),
                Size = new Size(coluna5Largura, 17)
            };
            _txtChaveNfe.Properties.AutoHeight = false;
            _txtChaveNfe.Properties.NullValuePromptShowForEmptyValue = true;

            _btnBuscarNotas = CriarBotaoPrimario("Buscar");
            _btnBuscarNotas.Size = new Size(botaoBuscarLargura, 23);
            _btnBuscarNotas.Location = new Point(botaoBuscarX, botaoBuscarY);
            _btnBuscarNotas.Click += BtnBuscarNotas_Click;

            // The second-row combos and their labels start hidden. ConfigurarFiltrosNotasPorEvento
            // shows them and enlarges the card for event 112110.
            _cmbStatusDocSap = CriarComboFiltro(
                new Point(coluna1X, linha2CampoY),
                new Size(coluna1Largura, 17));
            ConfigurarComboStatusDocSap(_cmbStatusDocSap);
            _cmbStatusDocSap.Visible = false;

            _cmbFormaPagamento = CriarComboFiltro(
                new Point(coluna2X, linha2CampoY),
                new Size(coluna2Largura, 17));
            ConfigurarComboFormaPagamento(_cmbFormaPagamento);
            _cmbFormaPagamento.Visible = false;

            _lblFiltroStatusDocSap = CriarRotuloFiltro("Status documento SAP", coluna1X, linha2RotuloY);
            _lblFiltroStatusDocSap.Visible = false;

            _lblFiltroFormaPagamento = CriarRotuloFiltro("Forma de Pagamento", coluna2X, linha2RotuloY);
            _lblFiltroFormaPagamento.Visible = false;

            cartaoFiltro.Controls.AddRange(new Control[]
            {
                CriarRotuloFiltro("Empresa", coluna1X, linha1RotuloY),
                CriarRotuloFiltro("De", coluna2X, linha1RotuloY),
                CriarRotuloFiltro("Até", 344, linha1RotuloY),
                CriarRotuloFiltro("Destinatário", coluna3X, linha1RotuloY),
                CriarRotuloFiltro("Nº NF", coluna4X, linha1RotuloY),
                CriarRotuloFiltro("Chave NF-e", coluna5X, linha1RotuloY),
                _lblFiltroStatusDocSap,
                _lblFiltroFormaPagamento,
                _txtEmpresaId,
                _txtEmpresaNome,
                _txtDataInicio,
                _txtDataFim,
                _txtParceiro,
                _txtNumeroNf,
                _txtChaveNfe,
                _btnBuscarNotas,
                _cmbStatusDocSap,
                _cmbFormaPagamento
            });

            filtro.Controls.Add(cartaoFiltro);

            // The default period is the current month. On day 17, subtracting 16 days gives day 1;
            // adding one month and removing one day gives the last day of that month, such as 30
            // for a 30-day month.
            var hoje = DateTime.Now;
            var inicioMes = hoje.Date.AddDays(-(hoje.Day - 1));
            _txtDataInicio.EditValue = inicioMes;
            _txtDataFim.EditValue = inicioMes.AddMonths(1).AddDays(-1);

            _lblContagemNotas = new Label
            {
                Dock = DockStyle.Fill,
                Font = FonteSubtitulo,
                ForeColor = CorTextoSecundario,
                Text = "Selecione as notas fiscais autorizadas.",
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(4, 0, 0, 0)
            };

            var infoPanel = new Panel
            {
                Dock = DockStyle.Top,
                Height = 32,
                Padding = new Padding(0, 4, 0, 0)
            };
            infoPanel.Controls.Add(_lblContagemNotas);

            // The grid columns come from whatever table the search returns, hence
            // AutoPopulateColumns. The view is read-only except for the Documento and XML button
            // columns, which enable editing on themselves.
            _gridNotas = new DataGrid { Dock = DockStyle.Fill };
            _viewNotas = new GridView();
            _gridNotas.MainView = _viewNotas;
            _viewNotas.OptionsView.ShowGroupPanel = false;
            _viewNotas.OptionsView.ColumnAutoWidth = false;
            _viewNotas.OptionsBehavior.AutoPopulateColumns = true;
            _viewNotas.OptionsBehavior.Editable = false;
            // Any selection change refreshes the "n found · m selected" text under the filters.
            _viewNotas.SelectionChanged += (s, e) => AtualizarContagemNotas();
            _viewNotas.DoubleClick += VisualizarXmlNotaRow_DoubleClick;

            // Docking order again: the grid fills first, and the filter strip, added last, takes
            // the topmost edge with the count line below it.
            passo.Controls.Add(_gridNotas);
            passo.Controls.Add(infoPanel);
            passo.Controls.Add(filtro);

            return passo;
        }

        /// <summary>
        /// Small gray caption used for every filter label.
        /// </summary>
        private static Label CriarRotuloFiltro(string texto, int x, int y)
        {
            return new Label
            {
                Text = texto,
                Font = new Font("Segoe UI", 8F),
                ForeColor = CorTextoSecundario,
                Location = new Point(x, y),
                AutoSize = true
            };
        }

        /// <summary>
        /// Combos show both code and text and disable typing, so a value can only come from the
        /// list filled by FillValues.
        /// </summary>
        private static ComboBox CriarComboFiltro(Point location, Size size)
        {
            var combo = new ComboBox
            {
                DataSourceInformation = null,
                Location = location,
                ShowTextCombo = Nampula.UI.eShowTextCombo.Both,
                Size = size,
                ValueAlign = Nampula.UI.eValueAlign.Left
            };
            combo.Properties.Appearance.Font = new Font("Tahoma", 7.25F);
            combo.Properties.Appearance.Options.UseFont = true;
            combo.Properties.AutoHeight = false;
            combo.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            return combo;
        }

        private static void ConfigurarComboStatusDocSap(ComboBox combo)
        {
            var items = new Dictionary<object, string>
            {
                { string.Empty, "Todos" },
                { "O", "Aberto" },
                { "C", "Fechado" }
            };
            combo.FillValues(items, string.Empty);
        }

        private static void ConfigurarComboFormaPagamento(ComboBox combo)
        {
            var items = new Dictionary<object, string> { { string.Empty, "Todos" } };
            foreach (var item in NotaFiscalXmlAutorizadoLeitor.DescricoesTpPag.OrderBy(p => p.Key))
            {
                items.Add(item.Key, item.Value);
            }

            combo.FillValues(items, string.Empty);
        }

        /// <summary>
        /// Returns the selected code, or an empty string when the combo is null, nothing is
        /// selected, or the selected value is null.
        /// </summary>
        private static string ObterCodigoOpcaoFiltro(ComboBox combo)
        {
            if (combo?.Selected == null)
                return string.Empty;

            return combo.Selected.Value?.To<string>() ?? string.Empty;
        }

        /// <summary>
        /// Runs only once, and only after the id and name editors exist. The early return also
        /// keeps a second call from creating another helper.
        /// </summary>
        private void ConfigurarChooseEmpresa()
        {
            if (_chooseEmpresa != null || _txtEmpresaId == null || _txtEmpresaNome == null)
                return;

            var query = GetTableQuerForCompany();
            _chooseEmpresa = new ChooseFromListHelper(
                _txtEmpresaId,
                _txtEmpresaNome,
                query,
                SettingCompany.FieldsName.CompanyId,
                SettingCompany.FieldsName.CompanyName,
                "Empresas");

            _chooseEmpresa.VisbleColumns.Add(SettingCompany.FieldsName.CompanyId);
            _chooseEmpresa.VisbleColumns.Add(SettingCompany.FieldsName.CompanyName);
            _chooseEmpresa.VisbleColumns.Add(Entidade.FieldsName.CNPJ);
            _chooseEmpresa.BeforeTryGetRecord += ChooseEmpresa_BeforeTryGetRecord;
        }

        /// <summary>
        /// Joins company settings (T1) with Entidade (T2) where CompanyId equals Entidade.ID and
        /// returns distinct id, name, CNPJ and entity id. The lookup displays id, name and CNPJ.
        /// </summary>
        private static TableQuery GetTableQuerForCompany()
        {
            var tableSettingCompany = DBInvOne.CreateObject<SettingCompany>();
            var tableEntidade = DBTaxOne.CreateObject<Entidade>();

            var query = new TableQuery(tableSettingCompany, false, "T1");
            var tableQueryEntidade = new TableQuery(tableEntidade, false, "T2");
            query.Fields.Add(tableSettingCompany.Collumns[SettingCompany.FieldsName.CompanyId]);
            query.Fields.Add(tableSettingCompany.Collumns[SettingCompany.FieldsName.CompanyName]);
            query.Fields.Add(tableEntidade.Collumns[Entidade.FieldsName.CNPJ]);
            query.Fields.Add(tableEntidade.Collumns[Entidade.FieldsName.ID]);
            query.Distinct = true;

            query.Joins.Add(new Join(tableQueryEntidade, new WhereCollection
            {
                new QueryParam(tableSettingCompany.Collumns[SettingCompany.FieldsName.CompanyId])
                {
                    Value1Column = new QueryParam(tableEntidade.Collumns[Entidade.FieldsName.ID])
                }
            }));

            return query;
        }

        /// <summary>
        /// Before the lookup fetches records, its query is replaced by one narrowed to the current
        /// company database and user. Any error cancels the lookup and shows the message instead.
        /// </summary>
        private void ChooseEmpresa_BeforeTryGetRecord(object sender, ChooseFromListEventArgs e)
        {
            try
            {
                var helper = sender as ChooseFromListHelper;
                if (helper == null)
                    return;

                var query = helper.Query;
                helper.Query = SettingCompanyHelper.GetQueryChooseSettinCompany(query, Program.GetCompanyDb(), Program.GetUserName());
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Step 2 holds two alternatives in one panel: a text card for events without item data,
        /// and an item grid for item-based events. AtualizarPassoDados toggles which one is
        /// visible.
        /// </summary>
        private Panel CriarPassoDados()
        {
            var passo = CriarPainelPasso();

            _panelDadosSimples = new Panel { Dock = DockStyle.Fill, BackColor = CorFundo };
            var cartao = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = CorCartao,
                Padding = new Padding(24)
            };
            cartao.Paint += (s, e) =>
            {
                using (var pen = new Pen(CorBorda))
                {
                    e.Graphics.DrawRectangle(pen, 0, 0, cartao.Width - 1, cartao.Height - 1);
                }
            };

            _lblInfoEvento = new Label
            {
                Dock = DockStyle.Fill,
                Font = new Font("Segoe UI", 11F),
                ForeColor = CorTexto,
                Text = "Carregando..."
            };

            // The forecast-date label and editor are docked to the card's bottom and hidden.
            // AtualizarPassoDados shows them only for event 112150.
            _lblDataPrevEntrega = new Label
            {
                Dock = DockStyle.Bottom,
                Height = 28,
                Font = new Font("Segoe UI Semibold", 10F),
                ForeColor = CorTexto,
                Text = "Data de previsão de entrega ou disponibilização do bem (dPrevEntrega):",
                Visible = false,
                Padding = new Padding(0, 8, 0, 0)
            };

            _dtpPrevEntrega = new EditText
            {
                Dock = DockStyle.Bottom,
                DataType = BoDataType.dt_DATE,
                Visible = false,
                Height = 22
            };
            _dtpPrevEntrega.Properties.AutoHeight = false;
            _dtpPrevEntrega.Properties.Mask.UseMaskAsDisplayFormat = true;
            // Defaults to today. ValidarPrevisaoEntrega still checks it against each invoice's
            // issue date.
            _dtpPrevEntrega.EditValue = DateTime.Today;

            cartao.Controls.Add(_lblInfoEvento);
            cartao.Controls.Add(_dtpPrevEntrega);
            cartao.Controls.Add(_lblDataPrevEntrega);
            _panelDadosSimples.Controls.Add(cartao);

            // Item panel for item-based events, hidden until AtualizarPassoDados shows it.
            _panelDadosItens = new Panel { Dock = DockStyle.Fill, BackColor = CorFundo, Visible = false };

            _panelCabecalhoItens = new Panel
            {
                Dock = DockStyle.Top,
                Height = 110,
                BackColor = CorFundo,
                Padding = new Padding(0, 6, 0, 8)
            };

            // Placeholder instruction. Each Carregar* method replaces it with event-specific text,
            // and AjustarAlturaPainelCabecalhoItens then resizes the label to fit.
            _lblInstrucaoItens = new Label
            {
                Dock = DockStyle.Top,
                AutoSize = false,
                Height = 48,
                Font = FonteInstrucaoItens,
                ForeColor = CorTextoSecundario,
                Padding = new Padding(0, 2, 0, 6),
                Text = "Marque apenas os itens que não tiveram a tributação na importação convertida em isenção. " +
                    "Informe vIBS, vCBS, quantidade e unidade somente dos itens selecionados (não é necessário enviar todos os itens da nota)."
            };

            var linhaNota = new Panel
            {
                Dock = DockStyle.Top,
                Height = 36,
                BackColor = CorFundo
            };

            var lblNota = new Label
            {
                AutoSize = true,
                Font = new Font("Segoe UI Semibold", 9.5F),
                ForeColor = CorTexto,
                Location = new Point(0, 8),
                Text = "Nota fiscal:"
            };

            // DropDownList keeps the user from typing. Only invoices from the snapshot can be
            // chosen.
            _cmbNotaItens = new System.Windows.Forms.ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 9.5F),
                Location = new Point(88, 5),
                Size = new Size(280, 23)
            };
            _cmbNotaItens.SelectedIndexChanged += CmbNotaItens_SelectedIndexChanged;

            _lblContagemItensNota = new Label
            {
                AutoSize = true,
                Font = new Font("Segoe UI", 9F),
                ForeColor = CorTextoSecundario,
                Location = new Point(380, 10),
                Text = string.Empty
            };

            linhaNota.Controls.AddRange(new Control[]
            {
                lblNota,
                _cmbNotaItens,
                _lblContagemItensNota
            });

            _panelCabecalhoItens.Controls.Add(linhaNota);
            _panelCabecalhoItens.Controls.Add(_lblInstrucaoItens);

            _gridItens = new DataGrid { Dock = DockStyle.Fill };
            _viewItens = new GridView();
            _gridItens.MainView = _viewItens;
            _viewItens.OptionsView.ShowGroupPanel = false;
            _viewItens.OptionsView.ColumnAutoWidth = false;
            _viewItens.OptionsView.ColumnHeaderAutoHeight = DevExpress.Utils.DefaultBoolean.True;
            _viewItens.Appearance.HeaderPanel.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            _viewItens.Appearance.HeaderPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            _viewItens.Appearance.HeaderPanel.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            // Checkbox row selection defines which items go into the event. The view is editable
            // so the event value columns can be typed; invoice-derived columns are locked per
            // event by BloquearEdicaoColunaItens.
            _viewItens.OptionsSelection.MultiSelect = true;
            _viewItens.OptionsSelection.MultiSelectMode = GridMultiSelectMode.CheckBoxRowSelect;
            _viewItens.OptionsBehavior.Editable = true;
            // Edits re-run the invoice filter and the item count. Selection changes only refresh
            // the count.
            _viewItens.CellValueChanged += ViewItens_CellValueChanged;
            _viewItens.SelectionChanged += ViewItens_SelectionChanged;

            _panelDadosItens.Controls.Add(_gridItens);
            _panelDadosItens.Controls.Add(_panelCabecalhoItens);

            // Same reverse docking: both panels fill, and only one is visible at a time.
            passo.Controls.Add(_panelDadosItens);
            passo.Controls.Add(_panelDadosSimples);

            return passo;
        }

        /// <summary>
        /// Step 3: a one-line summary label above a read-only grid. AtualizarPassoConfirmacao
        /// rebuilds the grid's table for the chosen event.
        /// </summary>
        private Panel CriarPassoConfirmacao()
        {
            var passo = CriarPainelPasso();

            _lblResumoEvento = new Label
            {
                Dock = DockStyle.Top,
                Height = 48,
                Font = FonteSubtitulo,
                ForeColor = CorTexto,
                Padding = new Padding(4, 4, 0, 0)
            };

            _gridResumo = new DataGrid { Dock = DockStyle.Fill };
            _viewResumo = new GridView();
            _gridResumo.MainView = _viewResumo;
            _viewResumo.OptionsView.ShowGroupPanel = false;
            _viewResumo.OptionsBehavior.Editable = false;

            passo.Controls.Add(_gridResumo);
            passo.Controls.Add(_lblResumoEvento);

            return passo;
        }

        /// <summary>
        /// Every step starts hidden. IrParaPasso makes exactly one of them visible.
        /// </summary>
        private static Panel CriarPainelPasso()
        {
            return new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = CorFundo,
                Visible = false
            };
        }

        /// <summary>
        /// Primary buttons are 130 wide. The Continue button's initial offset of 130 from the right
        /// edge matches this width.
        /// </summary>
        private Button CriarBotaoPrimario(string texto)
        {
            return new Button
            {
                Text = texto,
                Size = new Size(130, 23),
                Cursor = Cursors.Hand
            };
        }

        private Button CriarBotaoSecundario(string texto)
        {
            return new Button
            {
                Text = texto,
                Size = new Size(100, 23),
                Cursor = Cursors.Hand
            };
        }

        /// <summary>
        /// Runs the invoice search for the chosen company and period. It is also called by
        /// IrParaPasso with this form as sender to auto-search when entering step 1.
        /// </summary>
        private void BtnBuscarNotas_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // A company id that is not positive stops the search with a message and leaves the
                // previous result in place.
                var idEmpresa = _txtEmpresaId.EditValue.To<int>();
                if (idEmpresa <= 0)
                {
                    MessageBox("Selecione a empresa para buscar as notas.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                var dataInicio = _txtDataInicio.EditValue.To<DateTime?>();
                var dataFim = _txtDataFim.EditValue.To<DateTime?>();
                // The SAP status and payment filters apply only for event 112110. For every other
                // event null is passed and the flag is false, whatever the hidden combos hold.
                var filtrarPorStatusSap = _eventoSelecionado == 112110;
                var filtrarPorPagamento = _eventoSelecionado == 112110;
                _notasDisponiveis = _consultaNotas.BuscarNotasAutorizadas(
                    idEmpresa,
                    dataInicio,
                    dataFim,
                    _txtParceiro.EditValue.To<string>(),
                    _txtNumeroNf.EditValue.To<int>(),
                    _txtChaveNfe.EditValue.To<string>(),
                    filtrarPorStatusSap ? ObterCodigoOpcaoFiltro(_cmbStatusDocSap) : null,
                    filtrarPorStatusSap ? ObterCodigoOpcaoFiltro(_cmbFormaPagamento) : null,
                    filtrarPorPagamento);

                // The new table is bound first, so FormatarGridNotas works on its columns and
                // AtualizarContagemNotas counts its rows.
                _gridNotas.DataSource = _notasDisponiveis;
                FormatarGridNotas();
                AtualizarContagemNotas();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Prepares the columns after each bind or re-entry into step 1. The order matters:
        /// internal columns and detail columns are hidden, the current event re-shows its detail
        /// columns, button editors are stripped, the Documento link is set, best fit runs before
        /// the minimum widths so the minimums win, and the XML column is appended last.
        /// </summary>
        private void FormatarGridNotas()
        {
            if (_notasDisponiveis == null)
                return;

            // After LimparResultadoBuscaNotas cleared the columns, the BatchId column is missing
            // and the columns are rebuilt from the bound table. On later calls the existing
            // columns and their settings are kept.
            if (_viewNotas.Columns.ColumnByFieldName(Process.FieldsName.BatchId) == null)
                _viewNotas.PopulateColumns();

            // A column named VisualizarXml from the data source is dropped, so the XML button
            // column added by ConfigurarColunaXmlNotas is the one that opens XML.
            var colunaVisualizar = _viewNotas.Columns.ColumnByFieldName("VisualizarXml");
            if (colunaVisualizar != null)
                _viewNotas.Columns.Remove(colunaVisualizar);

            OcultarColuna(Process.FieldsName.StatusId);
            OcultarColuna(Process.FieldsName.CreateDate);
            OcultarColuna(Process.FieldsName.DocType);
            OcultarColuna(Process.FieldsName.BatchId);
            OcultarColuna(Process.FieldsName.CompanyId);
            OcultarColuna("CompanyName");

            DefinirCaption(Process.FieldsName.BatchId, "Lote");
            DefinirCaption(Process.FieldsName.CompanyId, "Empresa");
            DefinirCaption("CompanyName", "Nome Empresa");
            DefinirCaption(Document.FieldsName.DocEntry, "Documento");
            DefinirCaption(Document.FieldsName.Serial, "Nº NF");
            DefinirCaption(Document.FieldsName.DocDate, "Data");
            OcultarColuna(Document.FieldsName.CardCode);
            DefinirCaption(Document.FieldsName.CardName, "Cliente");
            DefinirCaption(Process.FieldsName.KeyNfe, "Chave NF-e");
            DefinirCaption("ValorNF", "Valor Total NF");
            DefinirCaption("FinalidadeNF", "Finalidade NF");
            DefinirCaption("ModalidadeFrete", "Modalidade de Frete");
            DefinirCaption("CondicaoPagamento", "Condição de Pagamento");
            DefinirCaption("FormaPagamento", "Forma de Pagamento");
            DefinirCaption("StatusDocumento", "Status do Documento");
            // All detail columns are hidden here, so ExibirColunasPorEvento can show exactly the
            // ones for the current event without leftovers from a previous event.
            OcultarColuna("ValorNF");
            OcultarColuna("FinalidadeNF");
            OcultarColuna("ModalidadeFrete");
            OcultarColuna("CondicaoPagamento");
            OcultarColuna("FormaPagamento");
            OcultarColuna("StatusDocumento");

            ExibirColunasPorEvento();
            LimparEditoresDeBotaoDasColunasDeDados();
            ConfigurarColunaDocumentoNotas();
            _viewNotas.BestFitColumns(true);
            AjustarLarguraColunasNotas();
            ConfigurarColunaXmlNotas();
        }

        /// <summary>
        /// Turns the Documento column into a link button once per column set. AllowEdit is needed
        /// for the button to receive clicks, while ReadOnly keeps the document number from being
        /// changed.
        /// </summary>
        private void ConfigurarColunaDocumentoNotas()
        {
            if (_colunaDocumentoLinkedConfigurada)
                return;

            var coluna = _viewNotas.Columns.ColumnByFieldName(Document.FieldsName.DocEntry);
            if (coluna == null)
                return;

            coluna.OptionsColumn.AllowEdit = true;
            coluna.OptionsColumn.ReadOnly = true;
            coluna.SetLinkedButton(NotasView_DocEntry_LinkedClick, false);
            _colunaDocumentoLinkedConfigurada = true;
        }

        /// <summary>
        /// Opens the SAP document of the focused row. It refuses when the row's company database is
        /// not the one currently connected, because the linked object would open in the wrong
        /// company.
        /// </summary>
        private void NotasView_DocEntry_LinkedClick(object sender, ButtonPressedEventArgs e)
        {
            try
            {
                if (!_viewNotas.IsValidRowHandle(_viewNotas.FocusedRowHandle))
                    return;

                var row = _viewNotas.GetFocusedDataRow();
                var docEntry = row[Process.FieldsName.DocEntry].To<int>();
                var companyId = row[Process.FieldsName.CompanyId].To<int>();
                var docType = row[Process.FieldsName.DocType].To<int>();
                var settingService = new SettingService();
                var setting = settingService.GetSettingByCompanyId(companyId);
                if (setting.CompanyDb != Program.GetCompanyDb())
                    throw new Exception("A empresa do documento não é a empresa corrente.");

                // The linked object type is the absolute DocType, so -13 and 13 both give type 13.
                // The DocEntry is the only value passed.
                var args = new LinkedButtonEventArgs
                {
                    LinkedObjectType = (BoLinkedObject)Math.Abs(docType),
                    Values = new List<object> { docEntry }
                };

                Nampula.UI.Application.GetInstance().PeformLinkedButton(this, args);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Removes ButtonEdit editors from visible data columns so they display plain values. The
        /// XML and Documento columns are skipped because their buttons are intended.
        /// </summary>
        private void LimparEditoresDeBotaoDasColunasDeDados()
        {
            foreach (GridColumn coluna in _viewNotas.Columns)
            {
                if (!coluna.Visible)
                    continue;

                if (coluna.FieldName == ColunaXmlNotasFieldName ||
                    coluna.FieldName == Document.FieldsName.DocEntry)
                    continue;

                if (coluna.ColumnEdit is RepositoryItemButtonEdit)
                    coluna.ColumnEdit = null;
            }
        }

        /// <summary>
        /// Adds a narrow unbound button column that opens the row's XML. The early return keeps
        /// re-entries into step 1 from adding it twice.
        /// </summary>
        private void ConfigurarColunaXmlNotas()
        {
            if (_viewNotas.Columns.ColumnByFieldName(ColunaXmlNotasFieldName) != null)
                return;

            var colunaXml = new GridColumn
            {
                Caption = "XML",
                FieldName = ColunaXmlNotasFieldName,
                Visible = true,
                UnboundType = UnboundColumnType.Object,
                Width = 44,
                MinWidth = 44,
                MaxWidth = 52
            };
            colunaXml.OptionsColumn.AllowEdit = true;
            colunaXml.OptionsColumn.AllowFocus = true;
            colunaXml.OptionsColumn.AllowMove = false;
            colunaXml.OptionsColumn.AllowSize = false;

            var repositorio = new RepositoryItemButtonEdit();
            repositorio.Buttons[0].Kind = ButtonPredefines.Glyph;
            repositorio.Buttons[0].Image = Resources.xml_requisicao;
            repositorio.TextEditStyle = TextEditStyles.HideTextEditor;
            repositorio.ButtonClick += ColunaXmlNotas_ButtonClick;
            colunaXml.ColumnEdit = repositorio;
            // VisibleIndex equal to the column count places it after every existing column. The
            // repository item is registered with the grid so the editor is owned there.
            colunaXml.VisibleIndex = _viewNotas.Columns.Count;

            _gridNotas.RepositoryItems.Add(repositorio);
            _viewNotas.Columns.Add(colunaXml);
        }

        private void ColunaXmlNotas_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            VisualizarXmlNotaSelecionada();
        }

        /// <summary>
        /// Applies display formats before enforcing minimum widths: the date as day/month/year and
        /// the total value with two decimals.
        /// </summary>
        private void AjustarLarguraColunasNotas()
        {
            var colunaData = _viewNotas.Columns.ColumnByFieldName(Document.FieldsName.DocDate);
            if (colunaData != null)
            {
                colunaData.DisplayFormat.FormatString = "dd/MM/yyyy";
                colunaData.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            }

            var colunaValor = _viewNotas.Columns.ColumnByFieldName("ValorNF");
            if (colunaValor != null)
            {
                colunaValor.DisplayFormat.FormatString = "N2";
                colunaValor.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            }

            DefinirLarguraMinimaColuna(Document.FieldsName.DocDate, 95);
            DefinirLarguraMinimaColuna(Document.FieldsName.Serial, 70);
            DefinirLarguraMinimaColuna(Document.FieldsName.DocEntry, 90);
            DefinirLarguraMinimaColuna(Document.FieldsName.CardName, 220);
            DefinirLarguraMinimaColuna(Process.FieldsName.KeyNfe, 220);
            DefinirLarguraMinimaColuna("ValorNF", 105);
            DefinirLarguraMinimaColuna("FinalidadeNF", 110);
            DefinirLarguraMinimaColuna("ModalidadeFrete", 190);
            DefinirLarguraMinimaColuna("CondicaoPagamento", 155);
            DefinirLarguraMinimaColuna("FormaPagamento", 145);
            DefinirLarguraMinimaColuna("StatusDocumento", 120);
        }

        /// <summary>
        /// Only visible columns are touched, and the width is only ever raised. A column
        /// best-fitted to 60 with a minimum of 70 becomes 70, while one already at 120 stays 120.
        /// </summary>
        private void DefinirLarguraMinimaColuna(string field, int larguraMinima)
        {
            var coluna = _viewNotas.Columns.ColumnByFieldName(field);
            if (coluna == null || !coluna.Visible)
                return;

            coluna.MinWidth = larguraMinima;
            if (coluna.Width < larguraMinima)
                coluna.Width = larguraMinima;
        }

        /// <summary>
        /// Shows the extra detail columns for each event. An unknown code, or no event at all,
        /// leaves every detail column hidden as FormatarGridNotas set them.
        /// </summary>
        private void ExibirColunasPorEvento()
        {
            if (!_eventoSelecionado.HasValue)
                return;

            switch (_eventoSelecionado.Value)
            {
                case 112110:
                    ExibirColuna("ValorNF");
                    ExibirColuna("CondicaoPagamento");
                    ExibirColuna("FormaPagamento");
                    ExibirColuna("StatusDocumento");
                    break;
                case 112120:
                    ExibirColuna("ValorNF");
                    ExibirColuna("FinalidadeNF");
                    break;
                case 112130:
                    ExibirColuna("ValorNF");
                    ExibirColuna("ModalidadeFrete");
                    break;
                case 112140:
                    ExibirColuna("ValorNF");
                    ExibirColuna("FinalidadeNF");
                    ExibirColuna("CondicaoPagamento");
                    ExibirColuna("FormaPagamento");
                    break;
                case 112150:
                    ExibirColuna("ValorNF");
                    break;
                case 211110:
                    ExibirColuna("ValorNF");
                    ExibirColuna("FinalidadeNF");
                    break;
            }
        }

        private void ExibirColuna(string field)
        {
            var coluna = _viewNotas.Columns.ColumnByFieldName(field);
            if (coluna != null)
                coluna.Visible = true;
        }

        private void OcultarColuna(string field)
        {
            var coluna = _viewNotas.Columns.ColumnByFieldName(field);
            if (coluna != null)
                coluna.Visible = false;
        }

        private void DefinirCaption(string field, string caption)
        {
            var coluna = _viewNotas.Columns.ColumnByFieldName(field);
            if (coluna != null)
                coluna.Caption = caption;
        }

        /// <summary>
        /// Builds the text under the filters. Five rows with two selected in bulk mode read "5
        /// nota(s) encontrada(s) · 2 selecionada(s) · em lote". With no rows, or no search yet, it
        /// asks the user to adjust the filters instead.
        /// </summary>
        private void AtualizarContagemNotas()
        {
            var totalNotas = _notasDisponiveis?.Rows.Count ?? 0;
            var selecionadas = ObterNotasSelecionadasDaGrid().Count;
            // With no event selected this defaults to bulk mode. ConfigurarSelecaoNotas defaults
            // the same case to single selection.
            var permiteEmMassa = ObterOpcaoEventoSelecionado()?.PermiteRegistroEmMassa ?? true;

            if (totalNotas == 0)
            {
                _lblContagemNotas.Text = "Nenhuma nota encontrada. Ajuste os filtros e clique em Buscar.";
                return;
            }

            _lblContagemNotas.Text = permiteEmMassa
                ? $"{totalNotas} nota(s) encontrada(s) · {selecionadas} selecionada(s) · em lote"
                : $"{totalNotas} nota(s) encontrada(s) · {selecionadas} de 1 · individual";
        }

        /// <summary>
        /// Double-clicking a cell in the Documento or Nº NF column opens the SAP document;
        /// double-clicking any other cell opens the XML. The linked handler is given null event
        /// args, which it does not read.
        /// </summary>
        private void VisualizarXmlNotaRow_DoubleClick(object sender, EventArgs e)
        {
            var focused = _viewNotas.FocusedColumn;
            if (focused != null && (focused.FieldName == Document.FieldsName.DocEntry ||
                                    focused.FieldName == Document.FieldsName.Serial))
            {
                NotasView_DocEntry_LinkedClick(sender, null);
                return;
            }

            VisualizarXmlNotaSelecionada();
        }

        /// <summary>
        /// Opens the focused row's XML through ViewXml.ViewXmlSefaz with its batch id. An invalid
        /// handle or a missing row does nothing.
        /// </summary>
        private void VisualizarXmlNotaSelecionada()
        {
            try
            {
                if (!_viewNotas.IsValidRowHandle(_viewNotas.FocusedRowHandle))
                    return;

                var row = _viewNotas.GetFocusedDataRow();
                if (row == null)
                    return;

                var batchId = row[Process.FieldsName.BatchId].To<long>();
                ViewXml.ViewXmlSefaz(new[] { batchId });
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Looks the option up by code on each call, returning null when no event is selected.
        /// </summary>
        private EventoReformaTributariaOpcao ObterOpcaoEventoSelecionado()
        {
            return _eventoSelecionado.HasValue
                ? EventoReformaTributariaOpcao.ObterPorCodigo(_eventoSelecionado.Value)
                : null;
        }

        /// <summary>
        /// Runs on every entry into step 1. It switches between checkbox multi-select for events
        /// that allow bulk registration and plain single-row selection, then clears the selection.
        /// Coming back from step 2 therefore requires selecting the invoices again.
        /// </summary>
        private void ConfigurarSelecaoNotas()
        {
            var opcaoEvento = ObterOpcaoEventoSelecionado();
            var permiteEmMassa = opcaoEvento?.PermiteRegistroEmMassa ?? false;

            _viewNotas.OptionsSelection.MultiSelect = permiteEmMassa;
            _viewNotas.OptionsSelection.MultiSelectMode = permiteEmMassa
                ? GridMultiSelectMode.CheckBoxRowSelect
                : GridMultiSelectMode.RowSelect;
            _viewNotas.ClearSelection();

            // The header shows "Evento {code} — {title}". AjustarCabecalhoPasso, called right
            // after this by IrParaPasso, re-measures it for wrapping.
            _lblTituloPasso.Text = opcaoEvento != null
                ? $"Evento {opcaoEvento.Codigo} — {opcaoEvento.Titulo}"
                : "Notas fiscais";
            _lblSubtituloPasso.Text = permiteEmMassa
                ? "Filtre e selecione as notas fiscais para este evento. Registro em lote."
                : "Filtre e selecione a nota fiscal para este evento. Registro individual (uma NF por vez).";

            ConfigurarFiltrosNotasPorEvento();
            AtualizarContagemNotas();
        }

        private void ConfigurarFiltrosNotasPorEvento()
        {
            var exibirFiltroStatusSap = _eventoSelecionado == 112110;
            const int alturaFilhaSimples = 88;
            const int alturaFilhaCompleta = 112;

            if (_panelFiltroNotas != null)
                _panelFiltroNotas.Height = exibirFiltroStatusSap ? alturaFilhaCompleta : alturaFilhaSimples;

            if (_panelFiltroCartao != null)
                _panelFiltroCartao.Height = exibirFiltroStatusSap ? alturaFilhaCompleta : alturaFilhaSimples;

            if (_lblFiltroStatusDocSap != null)
                _lblFiltroStatusDocSap.Visible = exibirFiltroStatusSap;

            if (_lblFiltroFormaPagamento != null)
                _lblFiltroFormaPagamento.Visible = exibirFiltroStatusSap;

            if (_cmbStatusDocSap != null)
            {
                _cmbStatusDocSap.Visible = exibirFiltroStatusSap;
                if (!exibirFiltroStatusSap)
                    ConfigurarComboStatusDocSap(_cmbStatusDocSap);
            }

            if (_cmbFormaPagamento != null)
            {
                _cmbFormaPagamento.Visible = exibirFiltroStatusSap;
                if (!exibirFiltroStatusSap)
                    ConfigurarComboFormaPagamento(_cmbFormaPagamento);
            }
        }

        /// <summary>
        /// Converts each selected data row into a NotaFiscalReformaTributariaItem. It returns an
        /// empty list when the view reports no selection data.
        /// </summary>
        private List<NotaFiscalReformaTributariaItem> ObterNotasSelecionadasDaGrid()
        {
            var selecionadas = new List<NotaFiscalReformaTributariaItem>();
            var rows = _viewNotas.GetSelectedData();
            if (rows == null)
                return selecionadas;

            foreach (DataRow row in rows)
            {
                selecionadas.Add(NotaFiscalReformaTributariaItem.FromDataRow(row));
            }

            return selecionadas;
        }

        /// <summary>
        /// Going back runs no validation and keeps the entered data. Each step refreshes its own
        /// content again on entry.
        /// </summary>
        private void BtnVoltar_Click(object sender, EventArgs e)
        {
            if (_passoAtual > 0)
                IrParaPasso(_passoAtual - 1);
        }

        /// <summary>
        /// Validates the current step first. On the last step it triggers creation instead of
        /// advancing, and any exception, including one from creation, is shown as an error with the
        /// wizard left open.
        /// </summary>
        private void BtnContinuar_Click(object sender, EventArgs e)
        {
            try
            {
                if (!ValidarPassoAtual())
                    return;

                if (_passoAtual == TotalPassos - 1)
                {
                    ConfirmarCriacao();
                    return;
                }

                IrParaPasso(_passoAtual + 1);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Step 0 requires an available event. Step 1 takes the snapshot of the chosen invoices.
        /// Step 2 dispatches to the event's own validation, and event 112110, like any event
        /// without item data, passes. Step 3 has nothing to check.
        /// </summary>
        private bool ValidarPassoAtual()
        {
            switch (_passoAtual)
            {
                case 0:
                    if (!_eventoSelecionado.HasValue)
                    {
                        MessageBox("Selecione um tipo de evento para continuar.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (!EventoReformaTributariaOpcao.EstaDisponivel(_eventoSelecionado.Value))
                    {
                        MessageBox("Este evento ainda não está disponível.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    return true;

                case 1:
                    // This is where _notasSelecionadas is filled. The list is replaced, not
                    // appended to, so going back and choosing again never accumulates invoices.
                    _notasSelecionadas.Clear();
                    _notasSelecionadas.AddRange(ObterNotasSelecionadasDaGrid());
                    if (_notasSelecionadas.IsEmpty())
                    {
                        MessageBox("Selecione ao menos uma nota fiscal.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    var opcaoEvento = ObterOpcaoEventoSelecionado();
                    // Events without bulk registration accept exactly one invoice. An unknown
                    // option (null) skips this check.
                    if (opcaoEvento != null && !opcaoEvento.PermiteRegistroEmMassa && _notasSelecionadas.Count > 1)
                    {
                        MessageBox("Este evento possui registro individual. Selecione somente uma nota fiscal.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    return true;

                case 2:
                    if (_eventoSelecionado == 112120)
                        return ValidarItensImportacaoAlcZfm();
                    if (_eventoSelecionado == 112130)
                        return ValidarItensPerecimentoPerda();
                    if (_eventoSelecionado == 112140)
                        return ValidarItensFornecimentoNaoRealizado();
                    if (_eventoSelecionado == 112150)
                        return ValidarPrevisaoEntrega();
                    if (_eventoSelecionado == 211110)
                        return ValidarItensCreditoPresumido();
                    return true;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Sets the step, shows its panel, updates the indicators and the Continue label, then
        /// refreshes the step's content. On step 2, indicators 0 and 1 show a check mark, indicator
        /// 2 is active and indicator 3 is pending.
        /// </summary>
        private void IrParaPasso(int passo)
        {
            _passoAtual = passo;

            _passoTipoEvento.Visible = passo == 0;
            _passoNotas.Visible = passo == 1;
            _passoDados.Visible = passo == 2;
            _passoConfirmacao.Visible = passo == 3;

            for (int i = 0; i < _indicadores.Count; i++)
            {
                _indicadores[i].DefinirEstado(i < passo, i == passo);
            }

            _btnVoltar.Enabled = passo > 0;
            _btnContinuar.Text = passo == TotalPassos - 1 ? "Criar eventos" : "Continuar";

            switch (passo)
            {
                case 0:
                    _lblTituloPasso.Text = "Tipo de evento";
                    _lblSubtituloPasso.Text = "Clique no evento desejado para continuar.";
                    AjustarCabecalhoPasso(passo);
                    break;

                case 1:
                    ConfigurarSelecaoNotas();
                    // Searches automatically only when no result exists yet and a company is
                    // chosen. An existing result is reformatted instead, because the event and its
                    // visible columns may have changed.
                    if (_notasDisponiveis == null &&
                        _txtEmpresaId.EditValue.To<int>() > 0)
                    {
                        BtnBuscarNotas_Click(this, EventArgs.Empty);
                    }
                    else if (_notasDisponiveis != null)
                    {
                        FormatarGridNotas();
                    }

                    AjustarCabecalhoPasso(passo);
                    break;

                case 2:
                    _lblTituloPasso.Text = "Itens do evento";
                    // Picks the subtitle by event code. Any code without its own text, 112110
                    // included, gets the generic "review the data" sentence.
                    _lblSubtituloPasso.Text = _eventoSelecionado == 112120
                        ? "Marque somente os que não atenderam os requisitos para a conversão em isenção e preencha os valores do evento."
                        : _eventoSelecionado == 112130
                            ? "Marque os bens móveis materiais que foram objeto de perecimento, perda, roubo ou furto em trânsito (frete CIF) e informe os valores do evento."
                            : _eventoSelecionado == 112140
                                ? "Marque os itens da NF de pagamento antecipado que não tiveram o respectivo fornecimento realizado e informe os valores do evento."
                                : _eventoSelecionado == 112150
                                    ? "Informe a data da previsão de entrega ou disponibilização do bem ao adquirente que será enviada à SEFAZ."
                                    : _eventoSelecionado == 211110
                                        ? "Marque os itens para apropriação de crédito presumido e informe os valores do evento."
                                    : "Revise os dados que serão enviados à SEFAZ.";
                    // Reloads the step's data on every entry, including when coming back from step
                    // 3. Item values typed earlier are replaced by a fresh load from the service.
                    AtualizarPassoDados();
                    AjustarCabecalhoPasso(passo);
                    break;

                case 3:
                    _lblTituloPasso.Text = "Confirmar";
                    _lblSubtituloPasso.Text = "Confira o resumo antes de criar os eventos.";
                    AtualizarPassoConfirmacao();
                    AjustarCabecalhoPasso(passo);
                    break;
            }
        }

        /// <summary>
        /// Lays out the header for variable-length text. The title is measured at 820 wide; a
        /// measured height of 40 gives a title height of 44, so the subtitle starts at 46 + 44 + 8
        /// = 98. With a 20-pixel subtitle measured to 24, the header becomes 98 + 24 + 12 = 134.
        /// </summary>
        private void AjustarCabecalhoPasso(int passo)
        {
            _lblTituloPasso.Location = new Point(0, 46);
            _lblTituloPasso.AutoSize = false;
            _lblTituloPasso.Width = 820;
            _lblTituloPasso.Padding = new Padding(0, 2, 0, 0);
            var alturaTitulo = TextRenderer.MeasureText(
                _lblTituloPasso.Text ?? string.Empty,
                _lblTituloPasso.Font,
                new Size(820, int.MaxValue),
                TextFormatFlags.WordBreak).Height;
            _lblTituloPasso.Height = alturaTitulo + 4;

            var yDescricao = 46 + _lblTituloPasso.Height + 8;
            _lblSubtituloPasso.Location = new Point(2, yDescricao);
            // Step 2 uses the smaller instruction font because its subtitles are long sentences.
            _lblSubtituloPasso.Font = passo == 2 ? FonteInstrucaoItens : FonteSubtitulo;
            _lblSubtituloPasso.AutoSize = false;
            _lblSubtituloPasso.Width = 820;
            _lblSubtituloPasso.Padding = new Padding(0, 2, 0, 0);
            var alturaDescricao = TextRenderer.MeasureText(
                _lblSubtituloPasso.Text ?? string.Empty,
                _lblSubtituloPasso.Font,
                new Size(820, int.MaxValue),
                TextFormatFlags.WordBreak).Height;
            _lblSubtituloPasso.Height = alturaDescricao + 4;

            _panelCabecalho.Height = yDescricao + _lblSubtituloPasso.Height + 12;
        }

        /// <summary>
        /// Sizes the item header to its wrapped instruction. The padding adds 6 + 8 = 14, the
        /// invoice row adds 36, and a measured height of 45 gives 53, so the header becomes 14 + 53
        /// + 36 = 103.
        /// </summary>
        private void AjustarAlturaPainelCabecalhoItens()
        {
            var largura = ObterLarguraTextoCabecalhoItens();
            var alturaInstrucao = TextRenderer.MeasureText(
                _lblInstrucaoItens.Text ?? string.Empty,
                _lblInstrucaoItens.Font,
                new Size(largura, int.MaxValue),
                TextFormatFlags.WordBreak).Height;
            _lblInstrucaoItens.Height = alturaInstrucao + 8;

            _panelCabecalhoItens.Height = _panelCabecalhoItens.Padding.Vertical + _lblInstrucaoItens.Height + 36;
        }

        /// <summary>
        /// Width used to measure the instruction. It falls back to the items panel and then to 820
        /// while the panels have not been laid out yet.
        /// </summary>
        private int ObterLarguraTextoCabecalhoItens()
        {
            if (_panelCabecalhoItens.ClientSize.Width > 0)
                return _panelCabecalhoItens.ClientSize.Width;

            if (_panelDadosItens != null && _panelDadosItens.ClientSize.Width > 0)
                return _panelDadosItens.ClientSize.Width;

            return 820;
        }

        /// <summary>
        /// Chooses between the text card and the item grid for the selected event. Value is safe to
        /// read here because step 0 validation guarantees an event before step 2 can be reached.
        /// </summary>
        private void AtualizarPassoDados()
        {
            var opcao = EventoReformaTributariaOpcao.ObterPorCodigo(_eventoSelecionado.Value);

            switch (_eventoSelecionado.Value)
            {
                case 112110:
                    _panelDadosSimples.Visible = true;
                    _panelDadosItens.Visible = false;
                    _lblDataPrevEntrega.Visible = false;
                    _dtpPrevEntrega.Visible = false;
                    // Text only. The message counts one event per invoice in the snapshot,
                    // matching what ConfirmarCriacao asks about.
                    _lblInfoEvento.Text = $"Evento {opcao?.Codigo} — {opcao?.Titulo}\r\n\r\n" +
                        "• indQuitacao = 1: Indicador de efetiva quitação do pagamento integral da operação referente a NFe referenciada.\r\n" +
                        "• Autor do Evento: Emitente da NFe\r\n" +
                        "• Não são necessários campos adicionais para este evento.\r\n\r\n" +
                        $"Serão criados {_notasSelecionadas.Count} evento(s), um para cada nota selecionada.";
                    break;

                case 112120:
                    _panelDadosSimples.Visible = false;
                    _panelDadosItens.Visible = true;
                    _lblDataPrevEntrega.Visible = false;
                    _dtpPrevEntrega.Visible = false;
                    CarregarItensImportacaoAlcZfm();
                    break;

                case 112130:
                    _panelDadosSimples.Visible = false;
                    _panelDadosItens.Visible = true;
                    _lblDataPrevEntrega.Visible = false;
                    _dtpPrevEntrega.Visible = false;
                    CarregarItensPerecimentoPerda();
                    break;

                case 112140:
                    _panelDadosSimples.Visible = false;
                    _panelDadosItens.Visible = true;
                    _lblDataPrevEntrega.Visible = false;
                    _dtpPrevEntrega.Visible = false;
                    CarregarItensFornecimentoNaoRealizado();
                    break;

                case 112150:
                    _panelDadosSimples.Visible = true;
                    _panelDadosItens.Visible = false;
                    _lblDataPrevEntrega.Visible = true;
                    _dtpPrevEntrega.Visible = true;
                    _lblInfoEvento.Text = $"Evento {opcao?.Codigo} — {opcao?.Titulo}\r\n\r\n" +
                        "• dPrevEntrega: Data da previsão de entrega ou disponibilização do bem. Formato: AAAA-MM-DD.\r\n" +
                        "• Autor do Evento: emitente da NF-e\r\n" +
                        "• A data não pode ser anterior à data de emissão da NF.\r\n\r\n" +
                        $"Serão criados {_notasSelecionadas.Count} evento(s), um para cada nota selecionada.";
                    break;

                case 211110:
                    _panelDadosSimples.Visible = false;
                    _panelDadosItens.Visible = true;
                    _lblDataPrevEntrega.Visible = false;
                    _dtpPrevEntrega.Visible = false;
                    CarregarItensCreditoPresumido();
                    break;

                // Any other code falls back to the text card with a placeholder message.
                default:
                    _panelDadosSimples.Visible = true;
                    _panelDadosItens.Visible = false;
                    _lblDataPrevEntrega.Visible = false;
                    _dtpPrevEntrega.Visible = false;
                    _lblInfoEvento.Text = "Configuração do evento em desenvolvimento.";
                    break;
            }
        }

        /// <summary>
        /// Each Carregar* method follows the same order. It commits a pending cell edit, loads
        /// items for the snapshot, binds a new DataView, fills the invoice selector, formats
        /// columns, applies the invoice filter, preselects rows and finally resizes the header to
        /// the new instruction text.
        /// </summary>
        private void CarregarItensImportacaoAlcZfm()
        {
            _viewItens.CloseEditor();

            _lblInstrucaoItens.Text =
                "Marque apenas os itens cuja tributação na importação não foi convertida em isenção por não atender " +
                "as condições da legislação. Por item, informe Valor IBS (vIBS) e Valor CBS (vCBS) correspondentes à " +
                "quantidade que não atendeu os requisitos, Quantidade não convertida (qtde) e Unidade (unidade).";

            // Items come from the invoices chosen on step 1, not from the grid's live selection.
            _itensImportacao = _consultaItensImportacao.CarregarItensDasNotas(_notasSelecionadas);
            _itensImportacaoView = new DataView(_itensImportacao);
            _gridItens.DataSource = _itensImportacaoView;
            PreencherSeletorNotasItens();
            FormatarGridItensImportacao();
            FiltrarItensPorNotaSelecionada();
            PreSelecionarTodosItens();
            AjustarAlturaPainelCabecalhoItens();
        }

        /// <summary>
        /// Same pipeline as the import load, with the perishment item service and column layout.
        /// </summary>
        private void CarregarItensPerecimentoPerda()
        {
            _viewItens.CloseEditor();

            _lblInstrucaoItens.Text =
                "Marque os bens móveis materiais que foram objeto de perecimento, perda, roubo ou furto em trânsito " +
                "(frete CIF — transporte contratado pelo fornecedor). Por item, informe Valor IBS (vIBS) e Valor CBS " +
                "(vCBS) correspondentes à quantidade afetada, Quantidade perecimento (qPerecimento), Unidade " +
                "perecimento (uPerecimento), Crédito IBS a estornar (vIBSEstorno) e Crédito CBS a estornar (vCBSEstorno).";

            _itensImportacao = _consultaItensPerecimento.CarregarItensDasNotas(_notasSelecionadas);
            _itensImportacaoView = new DataView(_itensImportacao);
            _gridItens.DataSource = _itensImportacaoView;
            PreencherSeletorNotasItens();
            FormatarGridItensPerecimentoPerda();
            FiltrarItensPorNotaSelecionada();
            PreSelecionarTodosItens();
            AjustarAlturaPainelCabecalhoItens();
        }

        /// <summary>
        /// Same pipeline with the non-delivered supply item service and column layout.
        /// </summary>
        private void CarregarItensFornecimentoNaoRealizado()
        {
            _viewItens.CloseEditor();

            _lblInstrucaoItens.Text =
                "Marque os itens da NF de pagamento antecipado (nota de débito tipo 06) que não tiveram o respectivo " +
                "fornecimento realizado. Por item, informe Valor IBS (vIBS) e Valor CBS (vCBS) correspondentes à " +
                "quantidade não fornecida, Quantidade não fornecida (qNaoFornecida) e Unidade não fornecida " +
                "(uNaoFornecida).";

            _itensImportacao = _consultaItensFornecimento.CarregarItensDasNotas(_notasSelecionadas);
            _itensImportacaoView = new DataView(_itensImportacao);
            _gridItens.DataSource = _itensImportacaoView;
            PreencherSeletorNotasItens();
            FormatarGridItensFornecimentoNaoRealizado();
            FiltrarItensPorNotaSelecionada();
            PreSelecionarTodosItens();
            AjustarAlturaPainelCabecalhoItens();
        }

        /// <summary>
        /// Same pipeline with the presumed-credit item service and column layout.
        /// </summary>
        private void CarregarItensCreditoPresumido()
        {
            _viewItens.CloseEditor();

            _lblInstrucaoItens.Text =
                "Marque os itens da NF de aquisição de emissão de terceiros para solicitar apropriação de crédito presumido. " +
                "Por item, informe Base de Cálculo (vBC) e Cód. Classificação do Crédito (cCredPres). " +
                "Para IBS (opcional): % Crédito Presumido (pCredPres), Valor Crédito Presumido (vCredPres) e/ou Crédito Presumido Cond. Suspensiva (vCredPresCondSus). " +
                "Para CBS (opcional): % Crédito Presumido (pCredPres), Valor Crédito Presumido (vCredPres) e/ou Crédito Presumido Cond. Suspensiva (vCredPresCondSus). " +
                "Informe ao menos IBS ou CBS.";

            _itensImportacao = _consultaItensCreditoPresumido.CarregarItensDasNotas(_notasSelecionadas);
            _itensImportacaoView = new DataView(_itensImportacao);
            _gridItens.DataSource = _itensImportacaoView;
            PreencherSeletorNotasItens();
            FormatarGridItensCreditoPresumido();
            FiltrarItensPorNotaSelecionada();
            PreSelecionarTodosItens();
            AjustarAlturaPainelCabecalhoItens();
        }

        /// <summary>
        /// Rebinds the invoice selector with the handler detached, so swapping the DataSource does
        /// not filter against a half-built list. Each entry shows as "NF {Serial} · Doc
        /// {DocEntry}".
        /// </summary>
        private void PreencherSeletorNotasItens()
        {
            _cmbNotaItens.SelectedIndexChanged -= CmbNotaItens_SelectedIndexChanged;
            _cmbNotaItens.DataSource = null;
            _cmbNotaItens.DisplayMember = "Texto";
            _cmbNotaItens.ValueMember = "ProcessBatchId";

            var itens = _notasSelecionadas
                .Select(n => new
                {
                    n.ProcessBatchId,
                    Texto = $"NF {n.Serial} · Doc {n.DocEntry}"
                })
                .ToList();

            _cmbNotaItens.DataSource = itens;
            _cmbNotaItens.SelectedIndexChanged += CmbNotaItens_SelectedIndexChanged;

            // Picking the first invoice after reattaching the handler applies the filter for it.
            // An empty snapshot leaves the selector with no choice.
            if (_cmbNotaItens.Items.Count > 0)
                _cmbNotaItens.SelectedIndex = 0;
        }

        private void CmbNotaItens_SelectedIndexChanged(object sender, EventArgs e)
        {
            FiltrarItensPorNotaSelecionada();
        }

        /// <summary>
        /// Restricts the grid to the chosen invoice by its ProcessBatchId; an id of 789 gives the
        /// filter "ProcessBatchId = 789". With no invoice chosen the filter is cleared and every
        /// item is shown.
        /// </summary>
        private void FiltrarItensPorNotaSelecionada()
        {
            if (_itensImportacaoView == null)
                return;

            var nota = ObterNotaSelecionadaNoPassoItens();
            if (nota == null)
            {
                _itensImportacaoView.RowFilter = string.Empty;
                _lblContagemItensNota.Text = string.Empty;
                return;
            }

            _itensImportacaoView.RowFilter = $"ProcessBatchId = {nota.ProcessBatchId}";
            AtualizarContadorItens();
        }

        /// <summary>
        /// Maps the selector's value back to the matching invoice in the snapshot, or returns null
        /// when there is no value or no match.
        /// </summary>
        private NotaFiscalReformaTributariaItem ObterNotaSelecionadaNoPassoItens()
        {
            if (_cmbNotaItens.SelectedValue == null)
                return null;

            var processBatchId = _cmbNotaItens.SelectedValue.To<long>();
            return _notasSelecionadas.FirstOrDefault(n => n.ProcessBatchId == processBatchId);
        }

        /// <summary>
        /// After an edit the filter and the count are re-applied for the current invoice.
        /// </summary>
        private void ViewItens_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            FiltrarItensPorNotaSelecionada();
        }

        private void ViewItens_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AtualizarContadorItens();
        }

        /// <summary>
        /// Selects every row the view currently holds. The selection handler is detached during
        /// SelectAll to avoid one recount per row, and a single recount follows.
        /// </summary>
        private void PreSelecionarTodosItens()
        {
            if (_viewItens == null || _itensImportacao == null)
                return;

            _viewItens.SelectionChanged -= ViewItens_SelectionChanged;
            _viewItens.SelectAll();
            _viewItens.SelectionChanged += ViewItens_SelectionChanged;
            AtualizarContadorItens();
        }

        /// <summary>
        /// Reports the chosen invoice's item count and how many of its items are selected.
        /// Field&lt;long&gt; requires ProcessBatchId to be a non-null long in the items table.
        /// </summary>
        private void AtualizarContadorItens()
        {
            if (_itensImportacao == null || _lblContagemItensNota == null)
                return;

            var nota = ObterNotaSelecionadaNoPassoItens();
            if (nota == null)
            {
                _lblContagemItensNota.Text = string.Empty;
                return;
            }

            // The total counts the whole table, not only the filtered view.
            var totalNota = _itensImportacao.AsEnumerable().Count(r => r.Field<long>("ProcessBatchId") == nota.ProcessBatchId);
            var selecionados = _viewItens.GetSelectedRows()
                .Select(h => _viewItens.GetDataRow(h))
                .Where(r => r != null && r.Field<long>("ProcessBatchId") == nota.ProcessBatchId)
                .Count();

            _lblContagemItensNota.Text = totalNota == 0
                ? "Nenhum item encontrado na nota"
                : $"{totalNota} item(ns) na NF · {selecionados} selecionado(s) para o evento";
        }

        /// <summary>
        /// Checks the import items before leaving step 2, stopping at the first failure with a
        /// message. It commits any open cell editor first so a value still being typed is included.
        /// </summary>
        private bool ValidarItensImportacaoAlcZfm()
        {
            _viewItens.CloseEditor();

            var itensSelecionados = ObterItensImportacaoSelecionados();
            if (itensSelecionados.IsEmpty())
            {
                MessageBox("Marque ao menos um item da nota para informar no evento.",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            // Every invoice in the snapshot must have at least one item selected, because the
            // event is created per invoice.
            foreach (var nota in _notasSelecionadas)
            {
                var itensDaNota = itensSelecionados
                    .Where(i => i.ProcessBatchId == nota.ProcessBatchId)
                    .ToList();

                if (itensDaNota.IsEmpty())
                {
                    MessageBox($"Marque ao menos um item da NF {nota.Serial}.",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }

                foreach (var item in itensDaNota)
                {
                    if (item.VIBS < 0)
                    {
                        MessageBox($"O vIBS do item {item.NItem} da NF {nota.Serial} não pode ser negativo.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (item.VCBS < 0)
                    {
                        MessageBox($"O vCBS do item {item.NItem} da NF {nota.Serial} não pode ser negativo.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    // The ceiling applies only when the invoice carries a positive value. A zero
                    // invoice value leaves the entered value unbounded.
                    if (item.VIBSNota > 0 && item.VIBS > item.VIBSNota)
                    {
                        MessageBox($"O vIBS do item {item.NItem} da NF {nota.Serial} não pode ser maior que o valor do item na NF ({item.VIBSNota:N2}).",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (item.VCBSNota > 0 && item.VCBS > item.VCBSNota)
                    {
                        MessageBox($"O vCBS do item {item.NItem} da NF {nota.Serial} não pode ser maior que o valor do item na NF ({item.VCBSNota:N2}).",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (item.Qtde <= 0)
                    {
                        MessageBox($"Informe a qtde (quantidade que não atendeu os requisitos para a conversão em isenção) do item {item.NItem} da NF {nota.Serial}.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (string.IsNullOrWhiteSpace(item.Unidade))
                    {
                        MessageBox($"Informe a unidade (relativa ao campo qtde em gControleEstoque) do item {item.NItem} da NF {nota.Serial}.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    // Quantity is capped only when the event unit matches the invoice unit,
                    // ignoring case. With 10 UN on the invoice, 12 "un" is rejected while 12 "CX"
                    // passes.
                    if (item.QtdeNota > 0 &&
                        string.Equals(item.Unidade, item.UnidadeNota, StringComparison.OrdinalIgnoreCase) &&
                        item.Qtde > item.QtdeNota)
                    {
                        MessageBox($"A qtde do item {item.NItem} da NF {nota.Serial} não pode ser maior que a quantidade na NF ({item.QtdeNota}).",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same rules as the import check, applied to the non-delivered quantity and unit.
        /// </summary>
        private bool ValidarItensFornecimentoNaoRealizado()
        {
            _viewItens.CloseEditor();

            var itensSelecionados = ObterItensFornecimentoSelecionados();
            if (itensSelecionados.IsEmpty())
            {
                MessageBox("Marque ao menos um item da nota para informar no evento.",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            foreach (var nota in _notasSelecionadas)
            {
                var itensDaNota = itensSelecionados
                    .Where(i => i.ProcessBatchId == nota.ProcessBatchId)
                    .ToList();

                if (itensDaNota.IsEmpty())
                {
                    MessageBox($"Marque ao menos um item da NF {nota.Serial}.",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }

                foreach (var item in itensDaNota)
                {
                    if (item.VIBS < 0)
                    {
                        MessageBox($"O vIBS do item {item.NItem} da NF {nota.Serial} não pode ser negativo.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (item.VCBS < 0)
                    {
                        MessageBox($"O vCBS do item {item.NItem} da NF {nota.Serial} não pode ser negativo.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (item.VIBSNota > 0 && item.VIBS > item.VIBSNota)
                    {
                        MessageBox($"O vIBS do item {item.NItem} da NF {nota.Serial} não pode ser maior que o valor do item na NF ({item.VIBSNota:N2}).",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (item.VCBSNota > 0 && item.VCBS > item.VCBSNota)
                    {
                        MessageBox($"O vCBS do item {item.NItem} da NF {nota.Serial} não pode ser maior que o valor do item na NF ({item.VCBSNota:N2}).",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (item.QNaoFornecida <= 0)
                    {
                        MessageBox($"Informe qNaoFornecida (quantidade que não foi fornecida e teve o imposto antecipado) do item {item.NItem} da NF {nota.Serial}.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (string.IsNullOrWhiteSpace(item.UNaoFornecida))
                    {
                        MessageBox($"Informe uNaoFornecida (unidade relativa ao campo qNaoFornecida) do item {item.NItem} da NF {nota.Serial}.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (item.QtdeNota > 0 &&
                        string.Equals(item.UNaoFornecida, item.UnidadeNota, StringComparison.OrdinalIgnoreCase) &&
                        item.QNaoFornecida > item.QtdeNota)
                    {
                        MessageBox($"A qNaoFornecida do item {item.NItem} da NF {nota.Serial} não pode ser maior que a quantidade na NF ({item.QtdeNota}).",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The date is truncated to the day. It must be set and must not fall before any chosen
        /// invoice's issue day; the same day passes, the day before is rejected.
        /// </summary>
        private bool ValidarPrevisaoEntrega()
        {
            var dataPrevEntrega = _dtpPrevEntrega.EditValue.To<DateTime>().Date;
            if (dataPrevEntrega == default(DateTime))
            {
                MessageBox("Informe dPrevEntrega: data da previsão de entrega ou disponibilização do bem.",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            foreach (var nota in _notasSelecionadas)
            {
                if (dataPrevEntrega < nota.DocDate.Date)
                {
                    MessageBox($"dPrevEntrega não pode ser anterior à data de emissão da NF {nota.Serial}.",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Presumed-credit checks per selected item: a positive base, a two-character code after
        /// trimming (" 05 " passes, "5" fails), at least one group with a positive value, and in
        /// each group not both the plain value and the suspensive-condition value.
        /// </summary>
        private bool ValidarItensCreditoPresumido()
        {
            _viewItens.CloseEditor();

            var itensSelecionados = ObterItensCreditoPresumidoSelecionados();
            if (itensSelecionados.IsEmpty())
            {
                MessageBox("Marque ao menos um item da nota para informar no evento.",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            foreach (var nota in _notasSelecionadas)
            {
                var itensDaNota = itensSelecionados
                    .Where(i => i.ProcessBatchId == nota.ProcessBatchId)
                    .ToList();

                if (itensDaNota.IsEmpty())
                {
                    MessageBox($"Marque ao menos um item da NF {nota.Serial}.",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }

                foreach (var item in itensDaNota)
                {
                    if (item.VBCCredPres <= 0)
                    {
                        MessageBox($"Informe a base de cálculo (vBC) do item {item.NItem} da NF {nota.Serial}.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (string.IsNullOrWhiteSpace(item.CCredPres) || item.CCredPres.Trim().Length != 2)
                    {
                        MessageBox(
                            $"Informe o cCredPres (código de classificação do crédito presumido conforme Anexo IV — 2 dígitos) do item {item.NItem} da NF {nota.Serial}.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    // A group counts as filled when its rate, value or suspensive-condition value
                    // is positive. A rate alone is enough.
                    var ibsInformado = item.PCredPresIBS > 0 || item.VCredPresIBS > 0 || item.VCredPresCondSusIBS > 0;
                    var cbsInformado = item.PCredPresCBS > 0 || item.VCredPresCBS > 0 || item.VCredPresCondSusCBS > 0;

                    if (!ibsInformado && !cbsInformado)
                    {
                        MessageBox(
                            $"Informe os valores de crédito presumido de ao menos um grupo (gIBS ou gCBS) do item {item.NItem} da NF {nota.Serial}.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (item.VCredPresIBS > 0 && item.VCredPresCondSusIBS > 0)
                    {
                        MessageBox(
                            $"Informe apenas vCredPres ou vCredPresCondSus para gIBS no item {item.NItem} da NF {nota.Serial}.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (item.VCredPresCBS > 0 && item.VCredPresCondSusCBS > 0)
                    {
                        MessageBox(
                            $"Informe apenas vCredPres ou vCredPresCondSus para gCBS no item {item.NItem} da NF {nota.Serial}.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Formats the import grid. Zero columns means nothing was populated from the data, so
        /// there is nothing to format. Captions carry the XML tag, and invoice-derived columns are
        /// locked so only the event values can be edited.
        /// </summary>
        private void FormatarGridItensImportacao()
        {
            if (_viewItens.Columns.Count == 0)
                return;

            OcultarColunaItens("ProcessBatchId");
            DefinirCaptionItens("Serial", "Nº NF");
            DefinirCaptionItens("NItem", "Item");
            DefinirCaptionItens("Descricao", "Descrição");
            DefinirCaptionItensComTag("VIBSNota", "Valor IBS NF", "vIBS");
            DefinirCaptionItensComTag("VCBSNota", "Valor CBS NF", "vCBS");
            DefinirCaptionItensComTag("QtdeNota", "Quantidade NF", "qCom");
            DefinirCaptionItensComTag("UnidadeNota", "Unidade NF", "uCom");
            DefinirCaptionItensComTag("VIBS", "Valor IBS", "vIBS");
            DefinirCaptionItensComTag("VCBS", "Valor CBS", "vCBS");
            DefinirCaptionItensComTag("Qtde", "Quantidade não convertida", "qtde");
            DefinirCaptionItensComTag("Unidade", "Unidade", "unidade");

            BloquearEdicaoColunaItens("Serial");
            BloquearEdicaoColunaItens("NItem");
            BloquearEdicaoColunaItens("Descricao");
            BloquearEdicaoColunaItens("VIBSNota");
            BloquearEdicaoColunaItens("VCBSNota");
            BloquearEdicaoColunaItens("QtdeNota");
            BloquearEdicaoColunaItens("UnidadeNota");

            _viewItens.BestFitColumns(true);
            // Generic minimums are applied first, then the event-specific ones. Because widths are
            // only ever raised, the larger value wins: VIBSNota ends at 130 after 85, and Qtde at
            // 195 after 70.
            AjustarLarguraColunasItens();
            AjustarLarguraColunasImportacaoAlcZfm();
        }

        /// <summary>
        /// Wider minimums for this event's columns, then wrapped and centered headers.
        /// </summary>
        private void AjustarLarguraColunasImportacaoAlcZfm()
        {
            DefinirLarguraMinimaColunaItens("VIBSNota", 130);
            DefinirLarguraMinimaColunaItens("VCBSNota", 130);
            DefinirLarguraMinimaColunaItens("QtdeNota", 140);
            DefinirLarguraMinimaColunaItens("UnidadeNota", 130);
            DefinirLarguraMinimaColunaItens("VIBS", 120);
            DefinirLarguraMinimaColunaItens("VCBS", 120);
            DefinirLarguraMinimaColunaItens("Qtde", 195);
            DefinirLarguraMinimaColunaItens("Unidade", 120);

            AjustarAlturaCabecalhoColunasItens();
        }

        /// <summary>
        /// One table of minimum widths covering the columns of all four item layouts. Columns the
        /// current table lacks, or hidden ones, are skipped.
        /// </summary>
        private void AjustarLarguraColunasItens()
        {
            DefinirLarguraMinimaColunaItens("Serial", 65);
            DefinirLarguraMinimaColunaItens("NItem", 50);
            DefinirLarguraMinimaColunaItens("Descricao", 280);
            DefinirLarguraMinimaColunaItens("VIBSNota", 85);
            DefinirLarguraMinimaColunaItens("VCBSNota", 85);
            DefinirLarguraMinimaColunaItens("QtdeNota", 85);
            DefinirLarguraMinimaColunaItens("UnidadeNota", 75);
            DefinirLarguraMinimaColunaItens("VIBS", 95);
            DefinirLarguraMinimaColunaItens("VCBS", 95);
            DefinirLarguraMinimaColunaItens("Qtde", 70);
            DefinirLarguraMinimaColunaItens("Unidade", 75);
            DefinirLarguraMinimaColunaItens("QPerecimento", 105);
            DefinirLarguraMinimaColunaItens("UPerecimento", 105);
            DefinirLarguraMinimaColunaItens("VIBSEstorno", 120);
            DefinirLarguraMinimaColunaItens("VCBSEstorno", 120);
            DefinirLarguraMinimaColunaItens("QNaoFornecida", 110);
            DefinirLarguraMinimaColunaItens("UNaoFornecida", 110);
            DefinirLarguraMinimaColunaItens("VBCCredPresNota", 85);
            DefinirLarguraMinimaColunaItens("CCredPresNota", 110);
            DefinirLarguraMinimaColunaItens("VBCCredPres", 75);
            DefinirLarguraMinimaColunaItens("CCredPres", 90);
            DefinirLarguraMinimaColunaItens("PCredPresIBS", 110);
            DefinirLarguraMinimaColunaItens("VCredPresIBS", 115);
            DefinirLarguraMinimaColunaItens("VCredPresCondSusIBS", 150);
            DefinirLarguraMinimaColunaItens("PCredPresCBS", 110);
            DefinirLarguraMinimaColunaItens("VCredPresCBS", 115);
            DefinirLarguraMinimaColunaItens("VCredPresCondSusCBS", 150);

            // Forces the description to at least 280 even when it is hidden, since this bypasses
            // the visibility check in the helper.
            var colunaDescricao = _viewItens.Columns.ColumnByFieldName("Descricao");
            if (colunaDescricao != null)
            {
                colunaDescricao.MinWidth = 280;
                if (colunaDescricao.Width < 280)
                    colunaDescricao.Width = 280;
            }
        }

        /// <summary>
        /// Same rule as the invoice grid helper, applied to the item grid: only visible columns,
        /// and widths only grow.
        /// </summary>
        private void DefinirLarguraMinimaColunaItens(string field, int larguraMinima)
        {
            var coluna = _viewItens.Columns.ColumnByFieldName(field);
            if (coluna == null || !coluna.Visible)
                return;

            coluna.MinWidth = larguraMinima;
            if (coluna.Width < larguraMinima)
                coluna.Width = larguraMinima;
        }

        /// <summary>
        /// Perishment checks: non-negative IBS/CBS values capped by positive invoice values, a
        /// positive quantity with unit, the quantity ceiling when units match, and non-negative
        /// credit reversal values, which have no upper bound.
        /// </summary>
        private bool ValidarItensPerecimentoPerda()
        {
            _viewItens.CloseEditor();

            var itensSelecionados = ObterItensPerecimentoSelecionados();
            if (itensSelecionados.IsEmpty())
            {
                MessageBox("Marque ao menos um item da nota para informar no evento.",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            foreach (var nota in _notasSelecionadas)
            {
                var itensDaNota = itensSelecionados
                    .Where(i => i.ProcessBatchId == nota.ProcessBatchId)
                    .ToList();

                if (itensDaNota.IsEmpty())
                {
                    MessageBox($"Marque ao menos um item da NF {nota.Serial}.",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }

                foreach (var item in itensDaNota)
                {
                    if (item.VIBS < 0 || item.VCBS < 0)
                    {
                        MessageBox($"Os valores de IBS/CBS do item {item.NItem} da NF {nota.Serial} não podem ser negativos.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (item.VIBSNota > 0 && item.VIBS > item.VIBSNota)
                    {
                        MessageBox($"O vIBS do item {item.NItem} da NF {nota.Serial} não pode ser maior que o valor na NF ({item.VIBSNota:N2}).",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (item.VCBSNota > 0 && item.VCBS > item.VCBSNota)
                    {
                        MessageBox($"O vCBS do item {item.NItem} da NF {nota.Serial} não pode ser maior que o valor na NF ({item.VCBSNota:N2}).",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (item.QPerecimento <= 0)
                    {
                        MessageBox($"Informe qPerecimento (quantidade que foi objeto de roubo, perda, furto ou perecimento) do item {item.NItem} da NF {nota.Serial}.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (string.IsNullOrWhiteSpace(item.UPerecimento))
                    {
                        MessageBox($"Informe uPerecimento (unidade relativa ao campo qPerecimento) do item {item.NItem} da NF {nota.Serial}.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (item.QtdeNota > 0 &&
                        string.Equals(item.UPerecimento, item.UnidadeNota, StringComparison.OrdinalIgnoreCase) &&
                        item.QPerecimento > item.QtdeNota)
                    {
                        MessageBox($"A qPerecimento do item {item.NItem} da NF {nota.Serial} não pode ser maior que a quantidade na NF ({item.QtdeNota}).",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    if (item.VIBSEstorno < 0 || item.VCBSEstorno < 0)
                    {
                        MessageBox($"Os valores do crédito IBS/CBS referente às aquisições a ser estornado do item {item.NItem} da NF {nota.Serial} não podem ser negativos.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same formatting steps as the import grid, plus the perishment quantity, unit and
        /// credit-reversal columns.
        /// </summary>
        private void FormatarGridItensPerecimentoPerda()
        {
            if (_viewItens.Columns.Count == 0)
                return;

            OcultarColunaItens("ProcessBatchId");
            DefinirCaptionItens("Serial", "Nº NF");
            DefinirCaptionItens("NItem", "Item");
            DefinirCaptionItens("Descricao", "Descrição");
            DefinirCaptionItensComTag("VIBSNota", "Valor IBS NF", "vIBS");
            DefinirCaptionItensComTag("VCBSNota", "Valor CBS NF", "vCBS");
            DefinirCaptionItensComTag("QtdeNota", "Quantidade NF", "qCom");
            DefinirCaptionItensComTag("UnidadeNota", "Unidade NF", "uCom");
            DefinirCaptionItensComTag("VIBS", "Valor IBS", "vIBS");
            DefinirCaptionItensComTag("VCBS", "Valor CBS", "vCBS");
            DefinirCaptionItensComTag("QPerecimento", "Quantidade perecimento", "qPerecimento");
            DefinirCaptionItensComTag("UPerecimento", "Unidade perecimento", "uPerecimento");
            DefinirCaptionItensComTag("VIBSEstorno", "Crédito IBS a estornar", "vIBSEstorno");
            DefinirCaptionItensComTag("VCBSEstorno", "Crédito CBS a estornar", "vCBSEstorno");

            BloquearEdicaoColunaItens("Serial");
            BloquearEdicaoColunaItens("NItem");
            BloquearEdicaoColunaItens("Descricao");
            BloquearEdicaoColunaItens("VIBSNota");
            BloquearEdicaoColunaItens("VCBSNota");
            BloquearEdicaoColunaItens("QtdeNota");
            BloquearEdicaoColunaItens("UnidadeNota");

            _viewItens.BestFitColumns(true);
            AjustarLarguraColunasItens();
            AjustarLarguraColunasPerecimentoPerda();
        }

        /// <summary>
        /// Wider minimums for this event, then header wrapping.
        /// </summary>
        private void AjustarLarguraColunasPerecimentoPerda()
        {
            DefinirLarguraMinimaColunaItens("VIBSNota", 130);
            DefinirLarguraMinimaColunaItens("VCBSNota", 130);
            DefinirLarguraMinimaColunaItens("QtdeNota", 140);
            DefinirLarguraMinimaColunaItens("UnidadeNota", 130);
            DefinirLarguraMinimaColunaItens("VIBS", 120);
            DefinirLarguraMinimaColunaItens("VCBS", 120);
            DefinirLarguraMinimaColunaItens("QPerecimento", 195);
            DefinirLarguraMinimaColunaItens("UPerecimento", 185);
            DefinirLarguraMinimaColunaItens("VIBSEstorno", 195);
            DefinirLarguraMinimaColunaItens("VCBSEstorno", 195);

            AjustarAlturaCabecalhoColunasItens();
        }

        /// <summary>
        /// Same formatting steps, with the non-delivered quantity and unit as the editable event
        /// columns.
        /// </summary>
        private void FormatarGridItensFornecimentoNaoRealizado()
        {
            if (_viewItens.Columns.Count == 0)
                return;

            OcultarColunaItens("ProcessBatchId");
            DefinirCaptionItens("Serial", "Nº NF");
            DefinirCaptionItens("NItem", "Item");
            DefinirCaptionItens("Descricao", "Descrição");
            DefinirCaptionItensComTag("VIBSNota", "Valor IBS NF", "vIBS");
            DefinirCaptionItensComTag("VCBSNota", "Valor CBS NF", "vCBS");
            DefinirCaptionItensComTag("QtdeNota", "Quantidade NF", "qCom");
            DefinirCaptionItensComTag("UnidadeNota", "Unidade NF", "uCom");
            DefinirCaptionItensComTag("VIBS", "Valor IBS", "vIBS");
            DefinirCaptionItensComTag("VCBS", "Valor CBS", "vCBS");
            DefinirCaptionItensComTag("QNaoFornecida", "Quantidade não fornecida", "qNaoFornecida");
            DefinirCaptionItensComTag("UNaoFornecida", "Unidade não fornecida", "uNaoFornecida");

            BloquearEdicaoColunaItens("Serial");
            BloquearEdicaoColunaItens("NItem");
            BloquearEdicaoColunaItens("Descricao");
            BloquearEdicaoColunaItens("VIBSNota");
            BloquearEdicaoColunaItens("VCBSNota");
            BloquearEdicaoColunaItens("QtdeNota");
            BloquearEdicaoColunaItens("UnidadeNota");

            _viewItens.BestFitColumns(true);
            AjustarLarguraColunasItens();
            AjustarLarguraColunasFornecimentoNaoRealizado();
        }

        /// <summary>
        /// Wider minimums for the non-delivered layout, then header wrapping.
        /// </summary>
        private void AjustarLarguraColunasFornecimentoNaoRealizado()
        {
            DefinirLarguraMinimaColunaItens("VIBSNota", 130);
            DefinirLarguraMinimaColunaItens("VCBSNota", 130);
            DefinirLarguraMinimaColunaItens("QtdeNota", 140);
            DefinirLarguraMinimaColunaItens("UnidadeNota", 130);
            DefinirLarguraMinimaColunaItens("VIBS", 120);
            DefinirLarguraMinimaColunaItens("VCBS", 120);
            DefinirLarguraMinimaColunaItens("QNaoFornecida", 210);
            DefinirLarguraMinimaColunaItens("UNaoFornecida", 200);

            AjustarAlturaCabecalhoColunasItens();
        }

        /// <summary>
        /// Formats the presumed-credit grid. Only the base and code read from the invoice are
        /// locked; the event base, code and both IBS and CBS groups stay editable.
        /// </summary>
        private void FormatarGridItensCreditoPresumido()
        {
            if (_viewItens.Columns.Count == 0)
                return;

            OcultarColunaItens("ProcessBatchId");
            DefinirCaptionItens("Serial", "Nº NF");
            DefinirCaptionItens("NItem", "Item");
            DefinirCaptionItens("Descricao", "Descrição");
            DefinirCaptionItensComTag("VBCCredPresNota", "Base de Cálculo NF", "vBC");
            DefinirCaptionItensComTag("CCredPresNota", "Cód. Classificação do Crédito NF", "cCredPres");
            DefinirCaptionItensComTag("VBCCredPres", "Base de Cálculo", "vBC");
            DefinirCaptionItensComTag("CCredPres", "Cód. Classificação do Crédito", "cCredPres");
            DefinirCaptionItensComTag("PCredPresIBS", "% Crédito Presumido IBS", "pCredPres");
            DefinirCaptionItensComTag("VCredPresIBS", "Valor Crédito Presumido IBS", "vCredPres");
            DefinirCaptionItensComTag("VCredPresCondSusIBS", "Crédito Presumido Cond. Suspensiva IBS", "vCredPresCondSus");
            DefinirCaptionItensComTag("PCredPresCBS", "% Crédito Presumido CBS", "pCredPres");
            DefinirCaptionItensComTag("VCredPresCBS", "Valor Crédito Presumido CBS", "vCredPres");
            DefinirCaptionItensComTag("VCredPresCondSusCBS", "Crédito Presumido Cond. Suspensiva CBS", "vCredPresCondSus");

            BloquearEdicaoColunaItens("Serial");
            BloquearEdicaoColunaItens("NItem");
            BloquearEdicaoColunaItens("Descricao");
            BloquearEdicaoColunaItens("VBCCredPresNota");
            BloquearEdicaoColunaItens("CCredPresNota");

            _viewItens.BestFitColumns(true);
            AjustarLarguraColunasItens();
            AjustarLarguraColunasCreditoPresumido();
        }

        /// <summary>
        /// Wide minimums because these captions are long, then header wrapping.
        /// </summary>
        private void AjustarLarguraColunasCreditoPresumido()
        {
            DefinirLarguraMinimaColunaItens("VBCCredPresNota", 150);
            DefinirLarguraMinimaColunaItens("CCredPresNota", 210);
            DefinirLarguraMinimaColunaItens("VBCCredPres", 150);
            DefinirLarguraMinimaColunaItens("CCredPres", 210);
            DefinirLarguraMinimaColunaItens("PCredPresIBS", 185);
            DefinirLarguraMinimaColunaItens("VCredPresIBS", 200);
            DefinirLarguraMinimaColunaItens("VCredPresCondSusIBS", 240);
            DefinirLarguraMinimaColunaItens("PCredPresCBS", 185);
            DefinirLarguraMinimaColunaItens("VCredPresCBS", 200);
            DefinirLarguraMinimaColunaItens("VCredPresCondSusCBS", 240);

            AjustarAlturaCabecalhoColunasItens();
        }

        /// <summary>
        /// Wraps and centers each visible header, then calls LayoutChanged so the auto-height
        /// header is recalculated for the wrapped text.
        /// </summary>
        private void AjustarAlturaCabecalhoColunasItens()
        {
            foreach (GridColumn coluna in _viewItens.Columns)
            {
                if (!coluna.Visible)
                    continue;

                coluna.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
                coluna.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                coluna.AppearanceHeader.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            }

            _viewItens.LayoutChanged();
        }

        /// <summary>
        /// Turns the selected row handles into typed items, skipping handles without a data row.
        /// With no table loaded it returns an empty list.
        /// </summary>
        private System.Collections.Generic.List<ItemPerecimentoPerdaWizard> ObterItensPerecimentoSelecionados()
        {
            if (_itensImportacao == null)
                return new System.Collections.Generic.List<ItemPerecimentoPerdaWizard>();

            return _viewItens.GetSelectedRows()
                .Select(handle => _viewItens.GetDataRow(handle))
                .Where(r => r != null)
                .Select(ItemPerecimentoPerdaWizard.FromDataRow)
                .ToList();
        }

        /// <summary>
        /// Locks a column against editing when it exists.
        /// </summary>
        private void BloquearEdicaoColunaItens(string field)
        {
            var coluna = _viewItens.Columns.ColumnByFieldName(field);
            if (coluna != null)
                coluna.OptionsColumn.AllowEdit = false;
        }

        private void OcultarColunaItens(string field)
        {
            var coluna = _viewItens.Columns.ColumnByFieldName(field);
            if (coluna != null)
                coluna.Visible = false;
        }

        private void DefinirCaptionItens(string field, string caption)
        {
            var coluna = _viewItens.Columns.ColumnByFieldName(field);
            if (coluna != null)
                coluna.Caption = caption;
        }

        /// <summary>
        /// Caption becomes "description (tag)", as in "Valor IBS (vIBS)".
        /// </summary>
        private void DefinirCaptionItensComTag(string field, string descricao, string tag)
        {
            DefinirCaptionItens(field, $"{descricao} ({tag})");
        }

        /// <summary>
        /// Same conversion as the other Obter*Selecionados methods, producing import items.
        /// </summary>
        private System.Collections.Generic.List<ItemImportacaoAlcZfmWizard> ObterItensImportacaoSelecionados()
        {
            if (_itensImportacao == null)
                return new System.Collections.Generic.List<ItemImportacaoAlcZfmWizard>();

            return _viewItens.GetSelectedRows()
                .Select(handle => _viewItens.GetDataRow(handle))
                .Where(r => r != null)
                .Select(ItemImportacaoAlcZfmWizard.FromDataRow)
                .ToList();
        }

        private System.Collections.Generic.List<ItemFornecimentoNaoRealizadoWizard> ObterItensFornecimentoSelecionados()
        {
            if (_itensImportacao == null)
                return new System.Collections.Generic.List<ItemFornecimentoNaoRealizadoWizard>();

            return _viewItens.GetSelectedRows()
                .Select(handle => _viewItens.GetDataRow(handle))
                .Where(r => r != null)
                .Select(ItemFornecimentoNaoRealizadoWizard.FromDataRow)
                .ToList();
        }

        private System.Collections.Generic.List<ItemCreditoPresumidoWizard> ObterItensCreditoPresumidoSelecionados()
        {
            if (_itensImportacao == null)
                return new System.Collections.Generic.List<ItemCreditoPresumidoWizard>();

            return _viewItens.GetSelectedRows()
                .Select(handle => _viewItens.GetDataRow(handle))
                .Where(r => r != null)
                .Select(ItemCreditoPresumidoWizard.FromDataRow)
                .ToList();
        }

        /// <summary>
        /// Builds the step 3 summary for the chosen event. Item-based events list the selected
        /// items ordered by invoice number, then item number. Event 112150 lists the invoices with
        /// the forecast date, and any other event lists the invoices alone.
        /// </summary>
        private void AtualizarPassoConfirmacao()
        {
            var opcao = EventoReformaTributariaOpcao.ObterPorCodigo(_eventoSelecionado.Value);

            if (_eventoSelecionado == 112120)
            {
                var itens = ObterItensImportacaoSelecionados();
                _lblResumoEvento.Text =
                    $"Evento {opcao?.Codigo} · {opcao?.Titulo} · {_notasSelecionadas.Count} nota(s) · {itens.Count} item(ns)";

                var resumo = new DataTable();
                resumo.Columns.Add("Nº NF", typeof(int));
                resumo.Columns.Add("Item", typeof(int));
                resumo.Columns.Add("Descrição", typeof(string));
                resumo.Columns.Add("vIBS", typeof(decimal));
                resumo.Columns.Add("vCBS", typeof(decimal));
                resumo.Columns.Add("Quantidade", typeof(decimal));
                resumo.Columns.Add("Unidade", typeof(string));

                foreach (var item in itens.OrderBy(i => i.Serial).ThenBy(i => i.NItem))
                {
                    resumo.Rows.Add(
                        item.Serial,
                        item.NItem,
                        item.Descricao,
                        item.VIBS,
                        item.VCBS,
                        item.Qtde,
                        item.Unidade);
                }

                _gridResumo.DataSource = resumo;
                _viewResumo.BestFitColumns();
                return;
            }

            if (_eventoSelecionado == 112130)
            {
                var itensPerecimento = ObterItensPerecimentoSelecionados();
                _lblResumoEvento.Text =
                    $"Evento {opcao?.Codigo} · {opcao?.Titulo} · {_notasSelecionadas.Count} nota(s) · {itensPerecimento.Count} item(ns)";

                var resumo = new DataTable();
                resumo.Columns.Add("Nº NF", typeof(int));
                resumo.Columns.Add("Item", typeof(int));
                resumo.Columns.Add("Descrição", typeof(string));
                resumo.Columns.Add("vIBS", typeof(decimal));
                resumo.Columns.Add("vCBS", typeof(decimal));
                resumo.Columns.Add("qPerecimento", typeof(decimal));
                resumo.Columns.Add("uPerecimento", typeof(string));
                resumo.Columns.Add("Crédito IBS", typeof(decimal));
                resumo.Columns.Add("Crédito CBS", typeof(decimal));

                foreach (var item in itensPerecimento.OrderBy(i => i.Serial).ThenBy(i => i.NItem))
                {
                    resumo.Rows.Add(
                        item.Serial,
                        item.NItem,
                        item.Descricao,
                        item.VIBS,
                        item.VCBS,
                        item.QPerecimento,
                        item.UPerecimento,
                        item.VIBSEstorno,
                        item.VCBSEstorno);
                }

                _gridResumo.DataSource = resumo;
                _viewResumo.BestFitColumns();
                return;
            }

            if (_eventoSelecionado == 112140)
            {
                var itensFornecimento = ObterItensFornecimentoSelecionados();
                _lblResumoEvento.Text =
                    $"Evento {opcao?.Codigo} · {opcao?.Titulo} · {_notasSelecionadas.Count} nota(s) · {itensFornecimento.Count} item(ns)";

                var resumo = new DataTable();
                resumo.Columns.Add("Nº NF", typeof(int));
                resumo.Columns.Add("Item", typeof(int));
                resumo.Columns.Add("Descrição", typeof(string));
                resumo.Columns.Add("vIBS", typeof(decimal));
                resumo.Columns.Add("vCBS", typeof(decimal));
                resumo.Columns.Add("qNaoFornecida", typeof(decimal));
                resumo.Columns.Add("uNaoFornecida", typeof(string));

                foreach (var item in itensFornecimento.OrderBy(i => i.Serial).ThenBy(i => i.NItem))
                {
                    resumo.Rows.Add(
                        item.Serial,
                        item.NItem,
                        item.Descricao,
                        item.VIBS,
                        item.VCBS,
                        item.QNaoFornecida,
                        item.UNaoFornecida);
                }

                _gridResumo.DataSource = resumo;
                _viewResumo.BestFitColumns();
                return;
            }

            if (_eventoSelecionado == 211110)
            {
                var itensCreditoPresumido = ObterItensCreditoPresumidoSelecionados();
                _lblResumoEvento.Text =
                    $"Evento {opcao?.Codigo} · {opcao?.Titulo} · {_notasSelecionadas.Count} nota(s) · {itensCreditoPresumido.Count} item(ns)";

                var resumo = new DataTable();
                resumo.Columns.Add("Nº NF", typeof(int));
                resumo.Columns.Add("Item", typeof(int));
                resumo.Columns.Add("Descrição", typeof(string));
                resumo.Columns.Add("vBCCredPres", typeof(decimal));
                resumo.Columns.Add("cCredPres", typeof(string));
                resumo.Columns.Add("vCredPres IBS", typeof(decimal));
                resumo.Columns.Add("vCredPres CBS", typeof(decimal));

                // For each IBS and CBS group the summary shows the suspensive-condition value when
                // it is positive, otherwise the plain value. Validation allows only one of them,
                // so with 0 and 15 the summary shows 15.
                foreach (var item in itensCreditoPresumido.OrderBy(i => i.Serial).ThenBy(i => i.NItem))
                {
                    resumo.Rows.Add(
                        item.Serial,
                        item.NItem,
                        item.Descricao,
                        item.VBCCredPres,
                        item.CCredPres,
                        item.VCredPresCondSusIBS > 0 ? item.VCredPresCondSusIBS : item.VCredPresIBS,
                        item.VCredPresCondSusCBS > 0 ? item.VCredPresCondSusCBS : item.VCredPresCBS);
                }

                _gridResumo.DataSource = resumo;
                _viewResumo.BestFitColumns();
                return;
            }

            if (_eventoSelecionado == 112150)
            {
                var dataPrevEntrega = _dtpPrevEntrega.EditValue.To<DateTime>().Date;

                _lblResumoEvento.Text =
                    $"Evento {opcao?.Codigo} · {opcao?.Titulo} · {_notasSelecionadas.Count} nota(s) · previsão {dataPrevEntrega:dd/MM/yyyy}";

                var resumo = new DataTable();
                resumo.Columns.Add("Empresa", typeof(string));
                resumo.Columns.Add("Nº NF", typeof(int));
                resumo.Columns.Add("Documento", typeof(int));
                resumo.Columns.Add("Cliente", typeof(string));
                resumo.Columns.Add("Emissão NF", typeof(DateTime));
                resumo.Columns.Add("Previsão entrega", typeof(DateTime));
                resumo.Columns.Add("Chave NF-e", typeof(string));

                foreach (var nota in _notasSelecionadas)
                {
                    // When the company name is null, the company id is shown in its place.
                    resumo.Rows.Add(
                        nota.CompanyName ?? nota.CompanyId.ToString(),
                        nota.Serial,
                        nota.DocEntry,
                        $"{nota.CardCode} — {nota.CardName}",
                        nota.DocDate,
                        dataPrevEntrega,
                        nota.KeyNfe);
                }

                _gridResumo.DataSource = resumo;
                _viewResumo.BestFitColumns();
                return;
            }

            // Fallback summary for events without item data, such as 112110: one row per invoice
            // in the snapshot.
            _lblResumoEvento.Text =
                $"Evento {opcao?.Codigo} · {opcao?.Titulo} · {_notasSelecionadas.Count} nota(s)";

            var dtResumo = new DataTable();
            dtResumo.Columns.Add("Empresa", typeof(string));
            dtResumo.Columns.Add("Nº NF", typeof(int));
            dtResumo.Columns.Add("Documento", typeof(int));
            dtResumo.Columns.Add("Cliente", typeof(string));
            dtResumo.Columns.Add("Data", typeof(DateTime));
            dtResumo.Columns.Add("Chave NF-e", typeof(string));

            foreach (var nota in _notasSelecionadas)
            {
                dtResumo.Rows.Add(
                    nota.CompanyName ?? nota.CompanyId.ToString(),
                    nota.Serial,
                    nota.DocEntry,
                    $"{nota.CardCode} — {nota.CardName}",
                    nota.DocDate,
                    nota.KeyNfe);
            }

            _gridResumo.DataSource = dtResumo;
            _viewResumo.BestFitColumns();
        }

        /// <summary>
        /// Asks for confirmation, then creates the events. Only the item list of the chosen event
        /// is filled and the others are passed as null; the date is sent only for 112150. On
        /// success the dialog closes with OK. On an exception the finally block restores the cursor
        /// and the error reaches the Continue handler.
        /// </summary>
        private void ConfirmarCriacao()
        {
            var mensagem = $"Deseja criar {_notasSelecionadas.Count} evento(s) do tipo {_eventoSelecionado}?";

            if (MessageBox(mensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                var itensImportacao = _eventoSelecionado == 112120 ? ObterItensImportacaoSelecionados() : null;
                var itensPerecimento = _eventoSelecionado == 112130 ? ObterItensPerecimentoSelecionados() : null;
                var itensFornecimento = _eventoSelecionado == 112140 ? ObterItensFornecimentoSelecionados() : null;
                var itensCreditoPresumido = _eventoSelecionado == 211110 ? ObterItensCreditoPresumidoSelecionados() : null;
                DateTime? dataPrevEntrega = _eventoSelecionado == 112150
                    ? (DateTime?)_dtpPrevEntrega.EditValue.To<DateTime>().Date
                    : null;
                var criados = _criacaoEventos.CriarEventos(
                    _eventoSelecionado.Value,
                    _notasSelecionadas,
                    itensImportacao,
                    itensPerecimento,
                    itensFornecimento,
                    itensCreditoPresumido,
                    dataPrevEntrega);

                // The success message shows the count returned by the service, which can differ
                // from the count asked about in the confirmation.
                ShowSucessfullMessage($"{criados} evento(s) criado(s) com sucesso.");
                DialogResult = DialogResult.OK;
                Close();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Disposes the components container when present, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the form's fixed client size, font scaling and caption before MontarInterface
        /// builds the content.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1104, 496);
            IconOptions.ShowIcon = false;
            Margin = new Padding(4, 4, 4, 4);
            Name = "EventoReformaTributariaWizardForm";
            Text = "Novo Evento — Reforma Tributária";
            ResumeLayout(false);
        }

        /// <summary>
        /// Indicador visual de um passo do wizard.
        /// </summary>
        private sealed class WizardIndicadorPasso : Control
        {
            /// <summary>
            /// Step number and caption drawn by this control, plus the two state flags set by
            /// DefinirEstado.
            /// </summary>
            private readonly int _numero;
            private readonly string _titulo;
            private bool _concluido;
            private bool _ativo;

            /// <summary>
            /// Fixed 108 by 36 size. The header layout in MontarIndicadoresPasso spaces the
            /// indicators by this width.
            /// </summary>
            public WizardIndicadorPasso(int numero, string titulo)
            {
                _numero = numero;
                _titulo = titulo;
                Size = new Size(108, 36);
                BackColor = CorFundo;
                SetStyle(ControlStyles.SupportsTransparentBackColor, false);
            }

            /// <summary>
            /// Stores the new state and invalidates so OnPaint redraws. IrParaPasso calls it for
            /// every indicator on each step change.
            /// </summary>
            public void DefinirEstado(bool concluido, bool ativo)
            {
                _concluido = concluido;
                _ativo = ativo;
                Invalidate();
            }

            /// <summary>
            /// Draws a 20-pixel circle at y 8, highlighted when active or completed, with the
            /// number inside and the caption to its right starting at x 26.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                var g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;

                var corBolinha = _ativo || _concluido ? CorDestaque : CorBorda;
                var corTexto = _ativo ? CorTexto : CorTextoSecundario;

                using (var brush = new System.Drawing.SolidBrush(corBolinha))
                {
                    g.FillEllipse(brush, 0, 8, 20, 20);
                }

                // A completed step that is not active shows a check mark; the active step, and any
                // step not yet reached, shows its number.
                var numeroExibido = _concluido && !_ativo ? "✓" : _numero.ToString();
                TextRenderer.DrawText(g, numeroExibido,
                    new Font("Segoe UI Semibold", 9F),
                    new Rectangle(0, 8, 20, 20), Color.White,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

                TextRenderer.DrawText(g, _titulo,
                    new Font("Segoe UI", 9F),
                    new Rectangle(26, 10, 80, 20), corTexto,
                    TextFormatFlags.VerticalCenter);
            }
        }
    }
}
