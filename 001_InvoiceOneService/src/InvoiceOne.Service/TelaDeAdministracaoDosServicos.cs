/*
 * Administration window for the service host: it copies the database connection settings from
 * ServiceConfig into its editors, builds one coloured status label and one log tab for each entry
 * in Program.ListaDeServicos, and starts, stops or restarts services through ProcessoDoServico.
 * Services are split into two groups by ServicoDeAutorizacao, each with its own status panel, tab
 * control and set of buttons. The labels are kept in _controlesDosServicos under NomeDoServico,
 * and a background loop started by the constructor refreshes them every 30 seconds. Because that
 * loop runs off the UI thread, SetText, SetEnabled and AtribuirCorAoLabel marshal their updates
 * through Invoke. The connection buttons first push every LeituraDeLogUserControl's parameters
 * into ServiceConfig, then copy the editors into ServiceConfig and test the connection, saving
 * only in the test-and-save path.
 */
using DevExpress.XtraEditors;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Service.Servicos;
using Nampula.DI;
using Nampula.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DbServerType = Nampula.DI.DbServerType;
using TaxOne.Tipos;
using Nampula.UI;
using Application = System.Windows.Forms.Application;

namespace InvoiceOne.Service
{
    public partial class TelaDeAdministracaoDosServicos : Nampula.UI.Form
    {
        private static readonly TaxOne.Tipos.Log.ILog _log = TaxOne.Tipos.Log.LogFactory.GetLog("TelaDeAdministracaoDosServicos");

        /// <summary>
        /// Used by SetEnabled to call itself again on the UI thread through Invoke when a
        /// background thread asks to change a button.
        /// </summary>
        private delegate void SetButtonEnabledCallback(Nampula.UI.Button button, bool enabled);

        /// <summary>
        /// Used by SetText to call itself again on the UI thread through Invoke when the status
        /// loop updates a label from a background thread.
        /// </summary>
        private delegate void SetTextCallback(StaticText staticText, string text);

        /// <summary>
        /// Definição do serviço de monitor
        /// </summary>
        private readonly DefinicaoDeServico _invoiceOneMonitorService = InvoiceOneServiceMonitor.DefinicaoDeServico;

        /// <summary>
        /// Controles que representam os serviços
        /// </summary>
        private readonly Dictionary<string, StaticText> _controlesDosServicos = new Dictionary<string, StaticText>();

        /// <summary>
        /// The status labels must exist in _controlesDosServicos before the background loop starts
        /// looking them up, so they are filled first. AtualizarBotoesDeIniciar runs last to set the
        /// first enabled state of the buttons from the monitor service's status.
        /// </summary>
        public TelaDeAdministracaoDosServicos()
        {
            InitializeComponent();

            CriarMenu();

            // Appends the program version to the title. This goes through the sealed Text override
            // below.
            Text += " - " + Program.ObterVersao();

            this.SetShowInTaskBar(true);

            PrepararControles();

            PreencherControlesDosServicos();

            IniciarLoopInfitoParaStatusDosServicos();

            AtualizarBotoesDeIniciar();

        }

        #region menu

        /// <summary>
        /// The menu is attached to arquivoConfigBtn. arquivoConfigBtn_Click also opens it on a
        /// normal click, not only on right-click.
        /// </summary>
        private void CriarMenu()
        {
            var contextMenu = new ContextMenuStrip();

            contextMenu.Items.Add("Importar", null, MenuImporatarConfig);
            contextMenu.Items.Add("Exportar", null, MenuExportarConfig);

            this.arquivoConfigBtn.ContextMenuStrip = contextMenu;
        }

        /// <summary>
        /// An empty path means the dialog was cancelled, and nothing is imported. After a
        /// successful import, RefreshControlesServicos rereads the editors and every service tab
        /// from the imported ServiceConfig. Any failure is shown in a message and leaves the form
        /// open.
        /// </summary>
        private void MenuImporatarConfig(object sender, EventArgs e)
        {
            try
            {
                var caminhoImportacao = ObterCaminhoDoArquivoDeImportacao();

                if (string.IsNullOrEmpty(caminhoImportacao))
                {
                    return;
                }

                ServiceConfig.ImportarArquivoDeConfiguracao(caminhoImportacao);

                RefreshControlesServicos();

                MessageBox("Arquivo de configuração importado com sucesso!", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// PrepararControles refills the connection editors from ServiceConfig, and then each
        /// LeituraDeLogUserControl reloads its own service parameters.
        /// </summary>
        private void RefreshControlesServicos()
        {
            PrepararControles();

            RecarregarParametrosDeTodosControlesDeServico();
        }

        /// <summary>
        /// Copies each tab's edits into the in-memory ServiceConfig. Export and both test buttons
        /// call this first, so that unsaved edits in the tabs are included.
        /// </summary>
        private void PersistirParametrosDeTodosServicosDaInterface()
        {
            foreach (var controleDeServico in ObterControlesDeServico())
            {
                controleDeServico.PersistirParametrosNaConfiguracao();
            }
        }

        private void RecarregarParametrosDeTodosControlesDeServico()
        {
            foreach (var controleDeServico in ObterControlesDeServico())
            {
                controleDeServico.RecarregarParametrosDaConfiguracao();
            }
        }

        /// <summary>
        /// Lazy iterator. It yields the LeituraDeLogUserControl instances that sit directly in each
        /// tab page, general services first and then authorization services. Controls nested deeper
        /// inside a page are not found.
        /// </summary>
        private IEnumerable<LeituraDeLogUserControl> ObterControlesDeServico()
        {
            foreach (DevExpress.XtraTab.XtraTabPage tabPage in paginasDeAdminTabControl.TabPages)
            {
                foreach (var control in tabPage.Controls.OfType<LeituraDeLogUserControl>())
                {
                    yield return control;
                }
            }

            foreach (DevExpress.XtraTab.XtraTabPage tabPage in autorizacoesNfeTabControl.TabPages)
            {
                foreach (var control in tabPage.Controls.OfType<LeituraDeLogUserControl>())
                {
                    yield return control;
                }
            }
        }

        /// <summary>
        /// The tab parameters are persisted before exporting, so the exported configuration matches
        /// what is on screen. An empty path means the folder dialog was cancelled.
        /// </summary>
        private void MenuExportarConfig(object sender, EventArgs e)
        {
            try
            {
                var caminhoParaSalvar = ObterCaminhoDoArquivoDeExportacao();

                if (string.IsNullOrEmpty(caminhoParaSalvar))
                {
                    return;
                }

                PersistirParametrosDeTodosServicosDaInterface();
                ServiceConfig.ExportarArquivoDeConfiguracao(caminhoParaSalvar);

                MessageBox("Arquivo de configuração exportado com sucesso!", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// The dialog runs on its own STA thread, because Windows common dialogs need a
        /// single-threaded apartment. Join blocks the caller until the dialog closes. The lambda
        /// writes to the captured fileName, which stays empty when the user cancels.
        /// </summary>
        private string ObterCaminhoDoArquivoDeImportacao()
        {
            string fileName = string.Empty;

            var thread = new Thread(() =>
            {
                using (OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        fileName = openFileDialog.FileName;
                    }
                }
            });

            // The apartment state can only be set before Start, so this order is required.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            return fileName;
        }

        /// <summary>
        /// Same pattern as the import dialog, but it shows a FolderBrowserDialog.
        /// ServiceConfig.ExportarArquivoDeConfiguracao therefore receives a folder path, not a file
        /// name.
        /// </summary>
        private string ObterCaminhoDoArquivoDeExportacao()
        {
            string filePath = string.Empty;

            var thread = new Thread(() =>
            {
                using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
                {
                    if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                    {
                        filePath = folderBrowserDialog.SelectedPath;
                    }
                }
            });

            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            return filePath;
        }
        #endregion

        /// <summary>
        /// Only forwards to the base property. Sealing it means no subclass can change the
        /// behaviour of the Text += call made in the constructor.
        /// </summary>
        public sealed override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// Called from the constructor and again after import and after each test. ValidValues is
        /// cleared first so that repeated calls do not add duplicate entries.
        /// </summary>
        private void PrepararControles()
        {
            bancoDeDadosCombo.ShowTextCombo = eShowTextCombo.Id;

            //por enquanto Hana e MSSQL
            bancoDeDadosCombo.ValidValues.Clear();
            // The combo keys are the integer values of DbServerType, and IsHana compares against
            // the same values. Only HANA and SQL Server 2008 can be chosen.
            bancoDeDadosCombo.ValidValues.Add(DbServerType.dst_HANADB.To<int>(), "HANA");
            bancoDeDadosCombo.ValidValues.Add(DbServerType.dst_MSSQL2008.To<int>(), "MS SQL Server");

            // Selects the entry whose key equals the stored server type.
            bancoDeDadosCombo.Select(ServiceConfig.ServerType.To<int>(), BoSearchKey.psk_ByValue);

            servidorEdit.Text = ServiceConfig.ServerName;
            instanciaEdit.Text = ServiceConfig.InstanceName;
            usuarioEdit.Text = ServiceConfig.DBUser;
            senhaEdit.Text = ServiceConfig.DBPassword;
            isCccBox.Checked = ServiceConfig.IsCcc;
            companyDbEdit.Text = ServiceConfig.CompanyDb;
            editTextLimiteDeConsumo.Text = ServiceConfig.LimiteDeConsumo;

            envioBalanceadoCheckBox.Checked = ServiceConfig.BalancearEnvio;
        }

        #region form
        private void TelaDeAdministracaoDosServicos_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// OK only closes the form. Nothing is saved here.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }
        #endregion

        #region Controle dos botões
        /// <summary>
        /// Both tasks are started and never awaited or cancelled. Each loops for as long as the
        /// process runs, on a thread-pool thread.
        /// </summary>
        public void IniciarLoopInfitoParaStatusDosServicos()
        {
            Task.Factory.StartNew(AtualizarStatusDoServicoLoop);
            Task.Factory.StartNew(AtualizarMemoriaDoServicos);
        }
        /// <summary>
        /// Static and touches no controls, so it needs no marshalling. It calls
        /// ProcessoDoServico.AtualizarMoemoria every 30 seconds.
        /// </summary>
        private static void AtualizarMemoriaDoServicos()
        {
            while (true)
            {
                ProcessoDoServico.AtualizarMoemoria();

                Thread.Sleep(30000);

                // Collects only generation 0 after each 30-second pause.
                GC.Collect(0);
            }
        }
        /// <summary>
        /// Runs on a background thread and calls AtualizarStatusDoServico for every listed service.
        /// The label and button updates reach the UI through the Invoke-based helpers.
        /// </summary>
        private void AtualizarStatusDoServicoLoop()
        {
            while (true)
            {
                foreach (var servico in Program.ListaDeServicos)
                {
                    AtualizarStatusDoServico(servico);
                }

                Thread.Sleep(30000);

                GC.Collect(0);
            }
        }

        /// <summary>
        /// Tests the connection without saving. ServiceConfig is changed in memory but
        /// ServiceConfig.Save is not called, unlike testarESalvarButton_Click. The refresh
        /// afterwards shows the values as ServiceConfig now holds them, for example an instance
        /// name cleared for HANA.
        /// </summary>
        private void testarButton_Click(object sender, EventArgs e)
        {
            try
            {
                PersistirParametrosDeTodosServicosDaInterface();
                PreencherConfiguracaoETestar();

                RefreshControlesServicos();

                MessageBox("O Teste de Conexão foi realizado com sucesso !", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// The limit is validated before any assignment, so an empty limit leaves ServiceConfig
        /// unchanged. Any exception from the connection call propagates to the caller, whose catch
        /// skips the success message.
        /// </summary>
        private void PreencherConfiguracaoETestar()
        {
            ValidarPreenchimentoLimiteConsumo();

            ServiceConfig.ServerType = IsHana() ? DbServerType.dst_HANADB : DbServerType.dst_MSSQL2008;
            ServiceConfig.ServerName = servidorEdit.Text;
            // HANA has no instance name, so an empty string is stored whatever the hidden editor
            // contains.
            ServiceConfig.InstanceName = IsHana() ? string.Empty : instanciaEdit.Text;
            ServiceConfig.DBUser = usuarioEdit.Text;
            ServiceConfig.DBPassword = senhaEdit.Text;
            ServiceConfig.IsCcc = isCccBox.Checked;
            ServiceConfig.CompanyDb = companyDbEdit.Text;
            ServiceConfig.LimiteDeConsumo = editTextLimiteDeConsumo.Text;


            ServiceConfig.BalancearEnvio = envioBalanceadoCheckBox.Checked;

            Program.SetSetupConnectionAndConncted(Text, true, "");
        }

        /// <summary>
        /// Checks only for null or empty text. Whitespace and non-numeric values pass.
        /// </summary>
        private void ValidarPreenchimentoLimiteConsumo()
        {
            if (string.IsNullOrEmpty(editTextLimiteDeConsumo.Text))
            {
                throw new Exception("O Campo limite de consumo precisa ser preenchido");
            }
        }

        /// <summary>
        /// Compares the integer key of the selected combo entry with the HANA enum value.
        /// </summary>
        private bool IsHana()
        {
            return bancoDeDadosCombo.Selected.Value.To<int>() == DbServerType.dst_HANADB.To<int>();
        }

        /// <summary>
        /// Save runs only after PreencherConfiguracaoETestar returns, so a failed test or an empty
        /// limit keeps the previous configuration on disk.
        /// </summary>
        private void testarESalvarButton_Click(object sender, EventArgs e)
        {
            try
            {
                PersistirParametrosDeTodosServicosDaInterface();
                PreencherConfiguracaoETestar();

                //Aqui ele salva as alterações
                ServiceConfig.Save();

                RefreshControlesServicos();

                MessageBox("O Teste de Conexão foi realizado com sucesso e os dados foram salvos !", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Hides the instance label and editor when HANA is selected, matching
        /// PreencherConfiguracaoETestar, which ignores the instance for HANA.
        /// </summary>
        private void bancoDeDadosCombo_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                instanciaStatic.Visible = instanciaEdit.Visible = !IsHana();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Preenche os controles dos serviços de upload
        /// </summary>
        private void PreencherControlesDosServicos()
        {
            // Stacks one label per non-authorization service below the reference control, using
            // Top equal to the previous Top plus Height. For each service it also adds a log tab
            // sized to the measured caption width. The labels fill one column for the first 14
            // services. When topMargin reaches exactly 14, the reference moves to
            // labelDoStatusDoServicosAEsquerda with width 482, and the 15th and later services
            // stack in that second column.
            Control controleDeReferencia = labelDoStatusDoServicos;

            // Used only to measure tab captions in the tab control's font.
            var graphics = CreateGraphics();

            var tamanhoFixo = 460;
            var maiorTamanho = controleDeReferencia.Left + 5;
            var topMargin = 0;

            foreach (var servico in Program.ListaDeServicos)
            {
                if (servico.ServicoDeAutorizacao)
                {
                    continue;
                }

                // Example: with 16 general services, services 0 to 13 go in the first column, and
                // service 14 is placed under labelDoStatusDoServicosAEsquerda with service 15
                // below it. The switch happens only once.
                if (topMargin.Equals(14))
                {
                    controleDeReferencia = labelDoStatusDoServicosAEsquerda;

                    maiorTamanho = labelDoStatusDoServicosAEsquerda.Left + 5;
                    tamanhoFixo = 482;
                }

                var paginaDoStatusDoServico = new StaticText
                {
                    Top = controleDeReferencia.Top + controleDeReferencia.Height,
                    Left = maiorTamanho,
                    Width = tamanhoFixo,
                    Anchor = AnchorStyles.Left | AnchorStyles.Bottom
                };

                paginaDoMonitorDeServicos.Controls.Add(paginaDoStatusDoServico);

                controleDeReferencia = paginaDoStatusDoServico;

                // The dictionary is shared with the authorization pass. A NomeDoServico repeated
                // in either group makes Add throw.
                _controlesDosServicos.Add(servico.NomeDoServico, paginaDoStatusDoServico);

                // The tab caption is only the bracketed part of the display name.
                var nomeDoServico = ExtrairONomeEntreColchetes(servico.NomeDeExibicao);

                var medidas = graphics.MeasureString(nomeDoServico, paginasDeAdminTabControl.Font);

                var aba = new DevExpress.XtraTab.XtraTabPage()
                {
                    Text = nomeDoServico,
                    PageVisible = true
                };

                // The float width from MeasureString is converted to int for the tab width.
                aba.TabPageWidth = medidas.Width.To<int>();

                var monitorDeLogsControl = new LeituraDeLogUserControl(this, servico)
                {
                    Dock = DockStyle.Fill
                };

                aba.Controls.Add(monitorDeLogsControl);

                paginasDeAdminTabControl.TabPages.Add(aba);

                // Fills the label's text and colour right away, instead of waiting up to 30
                // seconds for the loop.
                AtualizarStatusDoServico(servico);

                topMargin++;
            }

            // Authorization services are laid out after the general ones, in their own panel and
            // tab control.
            PreencherControlesDosServicosDeAutorizacao();
        }

        /// <summary>
        /// Same layout as PreencherControlesDosServicos, but the column switch happens at 10
        /// services. Labels go into autorizacoesPageControl and tabs into
        /// autorizacoesNfeTabControl. Captions are still measured with paginasDeAdminTabControl's
        /// font.
        /// </summary>
        private void PreencherControlesDosServicosDeAutorizacao()
        {
            Control controleDeReferencia = labelDoStatusDoServicosDeAutorizacao;

            var graphics = CreateGraphics();

            var tamanhoFixo = 460;
            var maiorTamanho = controleDeReferencia.Left + 5;
            var topMargin = 0;

            foreach (var servico in Program.ListaDeServicos)
            {
                if (!servico.ServicoDeAutorizacao)
                {
                    continue;
                }

                if (topMargin.Equals(10))
                {
                    controleDeReferencia = labelDoStatusDoServicosDeAutorizacaoAEsquerda;

                    maiorTamanho = labelDoStatusDoServicosDeAutorizacaoAEsquerda.Left + 5;
                    tamanhoFixo = 482;
                }

                var paginaDoStatusDoServico = new StaticText
                {
                    Top = controleDeReferencia.Top + controleDeReferencia.Height,
                    Left = maiorTamanho,
                    Width = tamanhoFixo,
                    Anchor = AnchorStyles.Left | AnchorStyles.Bottom
                };

                autorizacoesPageControl.Controls.Add(paginaDoStatusDoServico);

                controleDeReferencia = paginaDoStatusDoServico;

                _controlesDosServicos.Add(servico.NomeDoServico, paginaDoStatusDoServico);

                var nomeDoServico = ExtrairONomeEntreColchetes(servico.NomeDeExibicao);

                var medidas = graphics.MeasureString(nomeDoServico, paginasDeAdminTabControl.Font);

                var aba = new DevExpress.XtraTab.XtraTabPage()
                {
                    Text = nomeDoServico,
                    PageVisible = true
                };

                aba.TabPageWidth = medidas.Width.To<int>();

                var monitorDeLogsControl = new LeituraDeLogUserControl(this, servico)
                {
                    Dock = DockStyle.Fill
                };

                aba.Controls.Add(monitorDeLogsControl);

                autorizacoesNfeTabControl.TabPages.Add(aba);

                AtualizarStatusDoServico(servico);

                topMargin++;
            }
        }

        /// <summary>
        /// Returns the text between the first '[' and the first ']'. Example: "Serviço [Envio]"
        /// gives startIndex 8 and endIndex 14, so Substring(9, 5) returns "Envio". A name without
        /// brackets gives -1 for both, and Substring(0, -1) throws ArgumentOutOfRangeException,
        /// which aborts building the form.
        /// </summary>
        private string ExtrairONomeEntreColchetes(string servicoNomeDeExibicao)
        {
            var main_string = servicoNomeDeExibicao;

            var startIndex = main_string.IndexOf("[", StringComparison.Ordinal);
            var endIndex = main_string.IndexOf("]", StringComparison.Ordinal);

            return main_string.Substring(startIndex + 1, endIndex - startIndex - 1);
        }

        /// <summary>
        /// When called from the status loop, it re-invokes itself synchronously on the form's UI
        /// thread, and that second call sets the text. If the form or label has already been
        /// disposed during shutdown, the exception is logged and ignored.
        /// </summary>
        private void SetText(StaticText staticText, string text)
        {
            try
            {
                if (staticText.InvokeRequired)
                {
                    var d = new SetTextCallback(SetText);

                    Invoke(d, new object[] { staticText, text });
                }
                else
                {
                    staticText.Text = text;
                }
            }
            catch (ObjectDisposedException ex)
            {
                _log.Error("ERROR", ex);
            }
        }
        /// <summary>
        /// Same marshalling pattern as SetText, applied to a button's Enabled state.
        /// ObjectDisposedException is logged and ignored.
        /// </summary>
        private void SetEnabled(Nampula.UI.Button button, bool enabled)
        {
            try
            {
                if (button.InvokeRequired)
                {
                    var d = new SetButtonEnabledCallback(SetEnabled);

                    Invoke(d, new object[] { button, enabled });
                }
                else
                {
                    button.Enabled = enabled;
                }
            }
            catch (ObjectDisposedException ex)
            {
                _log.Error("ERROR", ex);
            }
        }

        /// <summary>
        /// Atualiza do status do serviço
        /// </summary>
        /// <param name="servico"></param>
        private void AtualizarStatusDoServico(DefinicaoDeServico servico)
        {
            // Services without a label in _controlesDosServicos are skipped here, but the monitor
            // check below still applies to them.
            if (_controlesDosServicos.TryGetValue(servico.NomeDoServico, out StaticText nomeDoServico))
            {
                AtribuirOTextoDoLabel(servico, nomeDoServico);
            }

            //estou repassando para execução as linhas do botão iniciar neste metodo pq o Services sempre esta executando como ativo!
            if (servico.NomeDoServico == _invoiceOneMonitorService.NomeDoServico)
            {
                // The start, restart and stop buttons and the main status label follow only the
                // monitor service.
                AtualizarBotoesDeIniciar();
            }

            // Pumps pending messages so the form repaints between steps of the long button loops.
            Application.DoEvents();
        }

        /// <summary>
        /// Atribui o texto no Label
        /// </summary>
        /// <param name="servico">Serviço</param>
        /// <param name="nomeDoServico">Label</param>
        public void AtribuirOTextoDoLabel(DefinicaoDeServico servico, StaticText nomeDoServico)
        {
            // Text and colour come from two separate ProcessoDoServico calls, so they may reflect
            // slightly different moments if the status changes in between.
            var nomeDoStatusDeserico = ProcessoDoServico.ObterTextoCompletoDoServico(servico);

            SetText(nomeDoServico, nomeDoStatusDeserico);

            AtribuirCorAoLabel(nomeDoServico, ObterStatusDoServico(servico.NomeDoServico));
        }

        private string ObterNomeDoStatusDoServico(string servicoNomeDoServico)
        {
            return ProcessoDoServico.ObterNomeDoStatusDoServico(servicoNomeDoServico);
        }

        private ServiceControllerStatus ObterStatusDoServico(string servicoNomeDoServico)
        {
            return ProcessoDoServico.ObterStatusDoServico(servicoNomeDoServico);
        }

        /// <summary>
        /// Starts only non-authorization services whose configured parameters have Ativo set,
        /// passing false as the second argument. Each label is refreshed right after its start
        /// call.
        /// </summary>
        private void iniciarButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (!this.ConfirmQuertion("Deseja iniciar todos os serviços do NF-e?"))
                {
                    return;
                }

                _log.Info("Comando MANUAL da UI: Iniciar todos os serviços do NF-e solicitado pelo usuário.");

                foreach (var servico in Program.ListaDeServicos)
                {
                    if (servico.ServicoDeAutorizacao)
                    {
                        continue;
                    }

                    if (!ServiceConfig.ObterParametrosDoServico(servico.NomeDoServico).Ativo)
                    {
                        continue;
                    }

                    ProcessoDoServico.Iniciar(servico.NomeDoServico, false);
                    AtualizarStatusDoServico(servico);
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Only the monitor service is stopped directly. The loop then only refreshes the general
        /// services' labels.
        /// </summary>
        private void pararButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (!this.ConfirmQuertion("Deseja parar todos os serviços do invoice?"))
                {
                    return;
                }

                _log.Info("Comando MANUAL da UI: Parar todos os serviços do InvoiceOne solicitado pelo usuário.");

                ProcessoDoServico.Parar(_invoiceOneMonitorService.NomeDoServico, false);

                foreach (var servico in Program.ListaDeServicos)
                {
                    if (servico.ServicoDeAutorizacao)
                    {
                        continue;
                    }

                    AtualizarStatusDoServico(servico);
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Called from the constructor, from AtualizarStatusDoServico for the monitor, and from the
        /// restart loops.
        /// </summary>
        private void AtualizarBotoesDeIniciar()
        {
            HabilitarOuDesabilitarBotoes(iniciarButton, reiniciarButton, pararButton, _invoiceOneMonitorService);

            SetText(statusDoServicoStatic, ObterNomeDoStatusDoServico(_invoiceOneMonitorService.NomeDoServico));

            AtribuirCorAoLabel(statusDoServicoStatic, ObterStatusDoServico(_invoiceOneMonitorService.NomeDoServico));

            Application.DoEvents();
        }

        /// <summary>
        /// Start is enabled only when the service is Stopped. Restart and Stop are enabled only
        /// when it is Running. In any pending or paused state all three are disabled, for example
        /// StartPending disables every button.
        /// </summary>
        public void HabilitarOuDesabilitarBotoes(Nampula.UI.Button botaoDeInicia, Nampula.UI.Button botaoDeReiniciar, Nampula.UI.Button botaoDeParar, DefinicaoDeServico definicaoDeServico)
        {
            var statusDoServico = ObterStatusDoServico(definicaoDeServico.NomeDoServico);

            SetEnabled(botaoDeInicia, statusDoServico == ServiceControllerStatus.Stopped);
            SetEnabled(botaoDeReiniciar, statusDoServico == ServiceControllerStatus.Running);
            SetEnabled(botaoDeParar, statusDoServico == ServiceControllerStatus.Running);
        }

        /// <summary>
        /// Running maps to green, and pending or paused states map to gold. Every other status,
        /// including Stopped and StopPending, falls to red. The colour is computed before
        /// marshalling, and the invoked call computes it again on the UI thread before setting
        /// ForeColor.
        /// </summary>
        private void AtribuirCorAoLabel(StaticText staticText, ServiceControllerStatus statusDoServico)
        {
            Color corDoIniciarServico;

            switch (statusDoServico)
            {
                case ServiceControllerStatus.StartPending:
                case ServiceControllerStatus.ContinuePending:
                case ServiceControllerStatus.PausePending:
                case ServiceControllerStatus.Paused:
                    corDoIniciarServico = Color.Gold;
                    break;
                case ServiceControllerStatus.Running:
                    corDoIniciarServico = Color.ForestGreen;
                    break;
                default:
                    corDoIniciarServico = Color.Red;
                    break;
            }

            try
            {
                if (staticText.InvokeRequired)
                {
                    Invoke(new Action<StaticText, ServiceControllerStatus>(AtribuirCorAoLabel), staticText, statusDoServico);
                    return;
                }

                staticText.ForeColor = corDoIniciarServico;
            }
            catch (ObjectDisposedException ex)
            {
                _log.Error("ERROR", ex);
            }
        }

        /// <summary>
        /// The monitor is stopped and started first, with true as the second argument. Then each
        /// active general service other than the monitor is stopped and started, and its label and
        /// the buttons are refreshed after each one. The finally block restores the cursor even
        /// when a call throws.
        /// </summary>
        private void reiniciarButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (!this.ConfirmQuertion("Deseja reiniciar todos os serviços do invoice?"))
                {
                    return;
                }

                _log.Info("Comando MANUAL da UI: Reiniciar todos os serviços do InvoiceOne solicitado pelo usuário.");

                UseWaitCursor = true;

                ProcessoDoServico.Parar(_invoiceOneMonitorService.NomeDoServico, true);
                ProcessoDoServico.Iniciar(_invoiceOneMonitorService.NomeDoServico, true);

                foreach (var servico in Program.ListaDeServicos)
                {
                    if (servico.ServicoDeAutorizacao) continue;

                    // True only for the monitor service, which has already been restarted above.
                    var eH = _invoiceOneMonitorService.NomeDoServico == servico.NomeDoServico;
                    var parametros = ServiceConfig.ObterParametrosDoServico(servico.NomeDoServico);

                    if (!eH && parametros.Ativo)
                    {
                        ProcessoDoServico.Parar(servico.NomeDoServico, true);
                        ProcessoDoServico.Iniciar(servico.NomeDoServico, true);

                        AtualizarStatusDoServico(servico);

                        AtualizarBotoesDeIniciar();
                    }
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
            finally
            {
                UseWaitCursor = false;
                Cursor = DefaultCursor;
            }

        }

        /// <summary>
        /// The SAP database button is available only when the CCC option is checked.
        /// </summary>
        private void isCccBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                bancoDoSapButton.Visible = isCccBox.Checked;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Opens a modal editor over ServiceConfig.BancoDeDadosConfigurados. Nothing is saved here
        /// afterwards.
        /// </summary>
        private void bancoDoSapButton_Click(object sender, EventArgs e)
        {
            try
            {
                var tela = new TelaDeConfiguracaDeBancoDeDadosDoSapForm(ServiceConfig.BancoDeDadosConfigurados);

                tela.ShowDialog();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// The success message appears only when the dialog returns OK.
        /// </summary>
        private void UsuarioWinButton_Click(object sender, EventArgs e)
        {
            try
            {
                TelaSelecaoUsuarioWindows telaUsuarioWindows = new TelaSelecaoUsuarioWindows();
                telaUsuarioWindows.StartPosition = FormStartPosition.CenterParent;

                if (telaUsuarioWindows.ShowDialog(this) == DialogResult.OK)
                {
                    MessageBox("Usuário Windows atualizado com sucesso!", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Opens the import/export menu at the button's top-left corner on a normal click.
        /// </summary>
        private void arquivoConfigBtn_Click(object sender, EventArgs e)
        {
            try
            {
                this.arquivoConfigBtn.ContextMenuStrip.Show(this.arquivoConfigBtn, new System.Drawing.Point(0, 0));
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }
        #endregion

        #region serviços de autorização

        /// <summary>
        /// Mirrors iniciarButton_Click for the authorization group. Only services with Ativo set
        /// are started, with false as the second argument.
        /// </summary>
        private void iniciarAutorizacaoButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (!this.ConfirmQuertion("Deseja iniciar todos os serviços de autorização do TaxPlus NF-e?"))
                {
                    return;
                }

                _log.Info("Comando MANUAL da UI: Iniciar serviços de autorização do TaxPlus NF-e solicitado pelo usuário.");

                foreach (var servico in Program.ListaDeServicos)
                {
                    if (!servico.ServicoDeAutorizacao)
                    {
                        continue;
                    }

                    if (!ServiceConfig.ObterParametrosDoServico(servico.NomeDoServico).Ativo)
                    {
                        continue;
                    }

                    ProcessoDoServico.Iniciar(servico.NomeDoServico, false);
                    AtualizarStatusDoServico(servico);
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// Like the general stop, this stops only the monitor service directly, then refreshes the
        /// authorization labels.
        /// </summary>
        private void pararAutorizacaoButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (!this.ConfirmQuertion("Deseja parar todos os serviços de autorização do TaxPlus NF-e?"))
                {
                    return;
                }

                _log.Info("Comando MANUAL da UI: Parar serviços de autorização do TaxPlus NF-e solicitado pelo usuário.");

                ProcessoDoServico.Parar(_invoiceOneMonitorService.NomeDoServico, false);

                foreach (var servico in Program.ListaDeServicos)
                {
                    if (!servico.ServicoDeAutorizacao)
                    {
                        continue;
                    }

                    AtualizarStatusDoServico(servico);
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        /// <summary>
        /// After restarting the monitor, active authorization services other than the monitor are
        /// only started, with false. Unlike the general restart, they are not stopped first. The
        /// wait cursor is cleared in finally.
        /// </summary>
        private void reiniciarAutorizacaoButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (!this.ConfirmQuertion("Deseja reiniciar todos os serviços de autorização do TaxPlus NF-e?"))
                {
                    return;
                }

                _log.Info("Comando MANUAL da UI: Reiniciar serviços de autorização do TaxPlus NF-e solicitado pelo usuário.");

                UseWaitCursor = true;

                ProcessoDoServico.Parar(_invoiceOneMonitorService.NomeDoServico, true);
                ProcessoDoServico.Iniciar(_invoiceOneMonitorService.NomeDoServico, true);

                foreach (var servico in Program.ListaDeServicos)
                {
                    if (!servico.ServicoDeAutorizacao)
                    {
                        continue;
                    }

                    var parametros = ServiceConfig.ObterParametrosDoServico(servico.NomeDoServico);

                    if (!parametros.Ativo)
                    {
                        continue;
                    }

                    if (_invoiceOneMonitorService.NomeDoServico == servico.NomeDoServico)
                    {
                        continue;
                    }

                    ProcessoDoServico.Iniciar(servico.NomeDoServico, false);

                    AtualizarStatusDoServico(servico);

                    AtualizarBotoesDeIniciar();
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
            finally
            {
                UseWaitCursor = false;
                Cursor = DefaultCursor;
            }
        }

        #endregion

        /// <summary>
        /// Opens the print settings form non-modally over ServiceConfig.ConfigImpressaoGlobal.
        /// Clicking again opens another instance.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            var tela = new ConfiguracaoDeImpressaoForm(ServiceConfig.ConfigImpressaoGlobal);

            tela.Show();
        }
    }
}
