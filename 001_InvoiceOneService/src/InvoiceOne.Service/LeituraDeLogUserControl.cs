/*
 * A WinForms user control for one service. It shows the service's status, can show the tail of
 * today's log file, and lets the user start, stop or restart the service and edit its stored
 * parameters. The full constructor decides which controls are visible from the service kind and
 * loads parameters through ServiceConfig. An 800 ms timer, enabled when the administration screen
 * raises Shown, refreshes the status label and buttons, and reloads and colors the log only while
 * the logBtn toggle is on. Start and restart first save the screen values, then refuse an inactive
 * service, using the cached _parametrosDoServico that each save reloads.
 */
using DevExpress.XtraEditors;
using Nampula.UI.Helpers.Extentions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Nampula.UI;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using InvoiceOne.Service;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Service.Servicos;

namespace InvoiceOne.Service
{
	public class LeituraDeLogUserControl : UserControl
	{
		/// <summary>
		/// Fallback run interval, used when the stored parameters have none or the interval edit is
		/// empty.
		/// </summary>
		private const int TempoMinimoExecucaoSegundos = 15;
		private static readonly ILog Log = LogFactory.GetLog("LeituraDeLogUserControl");
		private readonly TelaDeAdministracaoDosServicos _administracaoDosServicos;
		private readonly DefinicaoDeServico _definicaoDeServico;
		/// <summary>
		/// Cached stored parameters for this service, replaced by
		/// RecarregarParametrosDaConfiguracao and read by ValidarServicoAtivo; stays null when the
		/// parameterless constructor is used alone.
		/// </summary>
		private ParametrosDoServico _parametrosDoServico;

		private System.ComponentModel.IContainer components;
		private Nampula.UI.Button reiniciarButton;
		private Nampula.UI.Button pararButton;
		private Nampula.UI.Button iniciarButton;
		private System.Windows.Forms.RichTextBox logDosArquivos;
		private Nampula.UI.StaticText statusDoServicoStatic;
		private Nampula.UI.StaticText linhasStatic;
		private Nampula.UI.EditText linhasDoLogEdit;
		private System.Windows.Forms.Timer leituraDoArquivoTimer;
		private Nampula.UI.StaticText nomeDoArquivoDeLogStatis;
		private Nampula.UI.StaticText tokenApiLb;
		private Nampula.UI.EditText tokenApiEd;
		private Nampula.UI.Button tokenButton;
		private Nampula.UI.StaticText strPortaApi;
		private Nampula.UI.EditText portaApiEdit;
		private Nampula.UI.Button btnSalvar;
		private Nampula.UI.StaticText tempoParaExecucaoStatic;
		private Nampula.UI.EditText tempoExecucaoEdit;
		private Nampula.UI.Button logBtn;
		private Nampula.UI.CheckBox servicoAtivoCheckBox;
		private Nampula.UI.StaticText segundosDeEexecucaoStatic;

		/// <summary>
		/// How many trailing log lines are displayed; kept in step with linhasDoLogEdit by its
		/// change handler.
		/// </summary>
		public int NumeroMaximoDeLinhas { get; set; } = 500;
		/// <summary>
		/// Leaves _definicaoDeServico and _administracaoDosServicos null, so
		/// PersistirParametrosNaConfiguracao and RecarregarParametrosDaConfiguracao return early.
		/// </summary>
		public LeituraDeLogUserControl()
		{
			InitializeComponent();
			linhasDoLogEdit.EditValue = NumeroMaximoDeLinhas;
			tokenApiEd.EditValue = ServiceConfig.TokenApi;
			portaApiEdit.EditValue = ServiceConfig.PortaApi;
		}

		/// <summary>
		/// While false, each tick clears the log box instead of reading the file; logBtn_Click
		/// flips it.
		/// </summary>
		bool _lerLogDoProcesso;

		public LeituraDeLogUserControl(TelaDeAdministracaoDosServicos administracaoDosServicos, DefinicaoDeServico definicaoDeServico) : this()
		{
			_administracaoDosServicos = administracaoDosServicos;
			_definicaoDeServico = definicaoDeServico;
			
			// One manual tick runs before the screen appears so the status label and buttons start
			// correct; with _lerLogDoProcesso still false it only clears the log box, and the
			// timer then waits for Shown.
			leituraDoArquivoTimer_Tick(leituraDoArquivoTimer, EventArgs.Empty);
			leituraDoArquivoTimer.Enabled = false;
			_administracaoDosServicos.Shown += _administracaoDosServicos_Shown;
			// The monitor service hides the active checkbox, interval and save controls; the port
			// and token controls appear only for the API receiving service.
			bool servicoMonitor = definicaoDeServico.NomeDoServico == InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico;
			
			servicoAtivoCheckBox.Visible = tempoParaExecucaoStatic.Visible = tempoExecucaoEdit.Visible =
				segundosDeEexecucaoStatic.Visible = btnSalvar.Visible = !servicoMonitor;

			strPortaApi.Visible = portaApiEdit.Visible = tokenButton.Visible = tokenApiLb.Visible = tokenApiEd.Visible =
				definicaoDeServico.NomeDoServico == ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico;
			
			RecarregarParametrosDaConfiguracao();
			_lerLogDoProcesso = false;
		}

		/// <summary>
		/// Saves every screen parameter, not just the interval, then reloads the cache.
		/// </summary>
		private void SetTempoExecucaoServico()
		{
			PersistirParametrosNaConfiguracao();
		}

		private void _administracaoDosServicos_Shown(object sender, EventArgs e)
		{
			try
			{
				leituraDoArquivoTimer.Enabled = true;
			}
			catch (Exception ex)
			{
				_administracaoDosServicos.ShowMessageError(ex, false);
			}
		}

		private void linhasDoLogEdit_EditValueChanged(object sender, EventArgs e)
		{
			try
			{
				// If conversion throws, the error is shown and the previous line count is kept.
				NumeroMaximoDeLinhas = linhasDoLogEdit.EditValue.To<int>();
			}
			catch (Exception ex)
			{
				_administracaoDosServicos.ShowMessageError(ex, false);
			}
		}

		private void leituraDoArquivoTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				if (_lerLogDoProcesso)
				{
					string somenteONomeDoArquivo = SomenteONomeDoArquivo();
					string nomeCompletoDoArquivo = ObterNomeCompletoDoArquivo(somenteONomeDoArquivo);
					nomeDoArquivoDeLogStatis.Text = somenteONomeDoArquivo;

					// A single empty line is shown while the service has not yet created today's
					// file.
					string[] texto = {string.Empty};
					if (File.Exists(nomeCompletoDoArquivo))
					{
						texto = ObterLinasDoArquivo(nomeCompletoDoArquivo);
					}

					logDosArquivos.Lines = texto;
					// Colors are applied again on every tick because assigning Lines replaces the
					// whole text.
					SetColorsFor("ERROR", Color.Red, 0);
					SetColorsFor("FATAL", Color.Red, 0);
					SetColorsFor("WARN", Color.Gold, 0);
					// Moving the caret to the end and scrolling keeps the newest lines in view.
					logDosArquivos.SelectionStart = logDosArquivos.Text.Length;
					logDosArquivos.ScrollToCaret();
				}
				else
				{
					logDosArquivos.Lines = new string[] {string.Empty};
				}

				// Status and button state refresh on every tick, whether the log view is open or
				// not.
				_administracaoDosServicos.AtribuirOTextoDoLabel(_definicaoDeServico, statusDoServicoStatic);
				_administracaoDosServicos.HabilitarOuDesabilitarBotoes(iniciarButton, reiniciarButton, pararButton, _definicaoDeServico);
			}
			catch (Exception ex)
			{
				_administracaoDosServicos.ShowMessageError(ex, false);
			}
		}

		private static string ObterNomeCompletoDoArquivo(string somenteONomeDoArquivo)
		{
			return Path.Combine(Program.ObterCaminhoDosLogs(), somenteONomeDoArquivo);
		}

		private string SomenteONomeDoArquivo()
		{
			// Builds a path relative to the log folder: a year folder, a month folder, then a file
			// named from the two-digit day, an underscore and the display name, e.g.
			// yyyy\MM\07_Name.log on the seventh.
			return string.Format("{0:yyyy}\\{0:MM}\\{0:dd}_{1}.log", DateTime.Now, _definicaoDeServico.NomeDeExibicao);
		}

		public string[] ObterLinasDoArquivo(string nomeDoArquivo)
		{
			// Take keeps the first NumeroMaximoDeLinhas items the reader yields, and Reverse flips
			// their order before they are copied into an array.
			return new ReverseLineReader(nomeDoArquivo, Encoding.UTF8).Take(NumeroMaximoDeLinhas).Reverse().ToArray().ToArray();
		}

		private void LaituraDeLogUserControl_Resize(object sender, EventArgs e)
		{
			// Refits the log box on every resize, offsetting by the control's own Top and Left.
			logDosArquivos.Width = @Width - Top - 10;
			logDosArquivos.Height = @Height - Left - 70;
		}

		private void iniciarButton_Click(object sender, EventArgs e)
		{
			try
			{
				// Saving comes first so ValidarServicoAtivo sees the checkbox value just stored;
				// an exception from either step stops before the confirmation.
				SetTempoExecucaoServico();
				ValidarServicoAtivo();
				if (!_administracaoDosServicos.ConfirmQuertion($"Deseja iniciar o serviço [{_definicaoDeServico.NomeDeExibicao}]?"))
				{
					return;
				}

				ProcessoDoServico.Iniciar(_definicaoDeServico.NomeDoServico, false);
			}
			catch (Exception ex)
			{
				_administracaoDosServicos.ShowMessageError(ex, false);
			}
		}

		private void ValidarServicoAtivo()
		{
			// The monitor service counts as active without looking at its parameters.
			if (_definicaoDeServico.NomeDoServico == InvoiceOneServiceMonitor.DefinicaoDeServico.NomeDoServico) //MONITOR DE SERVIÇO - SEMPRE ATIVO
			{
				return;
			}

			if (!_parametrosDoServico.Ativo)
			{
				// The calling click handler catches this and shows the message.
				throw new Exception("Serviço Inativo!");
			}
		}

		private void pararButton_Click(object sender, EventArgs e)
		{
			try
			{
				if (!_administracaoDosServicos.ConfirmQuertion($"Deseja parar o serviço [{_definicaoDeServico.NomeDeExibicao}]?"))
				{
					return;
				}

				ProcessoDoServico.Parar(_definicaoDeServico.NomeDoServico, true);
			}
			catch (Exception ex)
			{
				_administracaoDosServicos.ShowMessageError(ex, false);
			}
		}

		private void reiniciarButton_Click(object sender, EventArgs e)
		{
			try
			{
				SetTempoExecucaoServico();
				ValidarServicoAtivo();
				if (!_administracaoDosServicos.ConfirmQuertion($"Deseja reiniciar o serviço [{_definicaoDeServico.NomeDeExibicao}]?"))
				{
					return;
				}

				ProcessoDoServico.Reiniciar(_definicaoDeServico.NomeDoServico, true);
			}
			catch (Exception ex)
			{
				_administracaoDosServicos.ShowMessageError(ex, false);
			}
		}

		private void nomeDoArquivoDeLogStatis_MouseLeave(object sender, EventArgs e)
		{
			try
			{
				nomeDoArquivoDeLogStatis.ForeColor = Color.Black;
			}
			catch (Exception ex)
			{
				_administracaoDosServicos.ShowMessageError(ex, false);
			}
		}

		/// <summary>
		/// Opens Explorer with the given file selected in its folder.
		/// </summary>
		public void ExploreFile(string filePath)
		{
			Process.Start("explorer.exe", "/select,\"" + filePath + "\"");
		}

		private void nomeDoArquivoDeLogStatis_MouseEnter(object sender, EventArgs e)
		{
			try
			{
				nomeDoArquivoDeLogStatis.ForeColor = Color.Blue;
			}
			catch (Exception ex)
			{
				_administracaoDosServicos.ShowMessageError(ex, false);
			}
		}

		private void nomeDoArquivoDeLogStatis_Click(object sender, EventArgs e)
		{
			try
			{
				// The path is worked out again at click time, so it follows the current date.
				string nomeDoArquivo = ObterNomeCompletoDoArquivo(SomenteONomeDoArquivo());
				if (!File.Exists(nomeDoArquivo))
				{
					throw new Exception("O arquivo de log [" + nomeDoArquivo + "] não foi criado pelo serviço. Tente novamente mais tarde ou depois de iniciar o serviço");
				}

				ExploreFile(nomeDoArquivo);
			}
			catch (Exception ex)
			{
				_administracaoDosServicos.ShowMessageError(ex, false);
			}
		}

		/// <summary>
		/// Finds every ordinal occurrence of word, starting each search one character past the
		/// previous match. Each match, shifted by startIndex (0 at every call site), is painted in
		/// the color. The caret is then put back at its original position as an empty selection
		/// with black color, so later text keeps the default color.
		/// </summary>
		private void SetColorsFor(string word, Color color, int startIndex)
		{
			if (!logDosArquivos.Text.Contains(word))
			{
				return;
			}

			int indexOf = -1;
			int originalIndex = logDosArquivos.SelectionStart;
			while ((indexOf = logDosArquivos.Text.IndexOf(word, indexOf + 1, StringComparison.Ordinal)) != -1)
			{
				logDosArquivos.Select(indexOf + startIndex, word.Length);
				logDosArquivos.SelectionColor = color;
				logDosArquivos.Select(originalIndex, 0);
				logDosArquivos.SelectionColor = Color.Black;
			}
		}

		private void tokenButton_Click(object sender, EventArgs e)
		{
			try
			{
				// A fresh GUID token is shown and saved at once; failures go only to the log, not
				// to a message box.
				string token = Guid.NewGuid().ToString();
				tokenApiEd.EditValue = token;
				ServiceConfig.TokenApi = token;
				ServiceConfig.Save();
			}
			catch (Exception ex)
			{
				Log.Error(ex.Message);
			}
		}

		private void btnSalvar_Click(object sender, EventArgs e)
		{
			try
			{
				PersistirParametrosNaConfiguracao();
				_administracaoDosServicos.MessageBox("Configurações salvas com sucesso!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			catch (Exception ex)
			{
				_administracaoDosServicos.ShowMessageError(ex, false);
			}
		}

		/// <summary>
		/// Order matters: the API port is applied first, then the screen values are saved, then the
		/// reload brings the cache and the editors back in line with what was stored.
		/// </summary>
		public void PersistirParametrosNaConfiguracao()
		{
			if (_definicaoDeServico == null)
			{
				return;
			}

			SalvarConfiguracaoApiSeAplicavel();
			ServiceConfig.SalvarParametrosDoServico(LerParametrosDaTela());

			RecarregarParametrosDaConfiguracao();
		}

		public void RecarregarParametrosDaConfiguracao()
		{
			if (_definicaoDeServico == null)
			{
				return;
			}

			_parametrosDoServico = ServiceConfig.ObterParametrosDoServico(_definicaoDeServico.NomeDoServico);
			servicoAtivoCheckBox.Checked = _parametrosDoServico.Ativo;
			// A stored null interval is shown as 15.
			tempoExecucaoEdit.EditValue = _parametrosDoServico.TempoExecucaoServico.GetValueOrDefault(TempoMinimoExecucaoSegundos);
			// Token and port are reloaded only for the API receiving service.
			if (_definicaoDeServico.NomeDoServico != ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico)
			{
				return;
			}

			tokenApiEd.EditValue = ServiceConfig.TokenApi;
			portaApiEdit.EditValue = ServiceConfig.PortaApi;
		}

		private ParametrosDoServico LerParametrosDaTela()
		{
			// An empty interval becomes 15 and is written back so the screen matches the saved
			// value; the edit accepts at most two digits.
			int tempoExecucaoServico = tempoExecucaoEdit.EditValue == null ? TempoMinimoExecucaoSegundos : tempoExecucaoEdit.EditValue.To<int>();

			tempoExecucaoEdit.EditValue = tempoExecucaoServico;

			return new ParametrosDoServico
			{
				NomeDoServico = _definicaoDeServico.NomeDoServico,
				TempoExecucaoServico = tempoExecucaoServico,
				Ativo = servicoAtivoCheckBox.Checked
			};
		}

		private void SalvarConfiguracaoApiSeAplicavel()
		{
			if (_definicaoDeServico.NomeDoServico != ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico)
			{
				return;
			}

			// An empty port field is filled with "5000" before the value is handed to
			// ServiceConfig.
			if (string.IsNullOrEmpty(portaApiEdit.Text))
			{
				portaApiEdit.EditValue = "5000";
			}

			ServiceConfig.PortaApi = portaApiEdit.EditValue.To<string>();
		}

		private void logBtn_Click(object sender, EventArgs e)
		{
			try
			{
				// The toggle state is read from the button caption, so this literal must match the
				// caption set in InitializeComponent; the next timer tick applies the change.
				if (logBtn.Text == "Abrir Log")
				{
					_lerLogDoProcesso = true;
					logBtn.Text = "Fechar Log";
					logBtn.ForeColor = Color.Red;
				}
				else
				{
					_lerLogDoProcesso = false;
					logBtn.Text = "Abrir Log";
					logBtn.ForeColor = Color.Green;
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex.Message);
			}
		}

		/// <summary>
		/// Disposes the components container, which owns the refresh timer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LeituraDeLogUserControl));
			reiniciarButton = new Nampula.UI.Button();
			pararButton = new Nampula.UI.Button();
			iniciarButton = new Nampula.UI.Button();
			logDosArquivos = new System.Windows.Forms.RichTextBox();
			statusDoServicoStatic = new Nampula.UI.StaticText();
			linhasStatic = new Nampula.UI.StaticText();
			linhasDoLogEdit = new Nampula.UI.EditText();
			leituraDoArquivoTimer = new System.Windows.Forms.Timer(components);
			nomeDoArquivoDeLogStatis = new Nampula.UI.StaticText();
			tokenApiLb = new Nampula.UI.StaticText();
			tokenApiEd = new Nampula.UI.EditText();
			tokenButton = new Nampula.UI.Button();
			strPortaApi = new Nampula.UI.StaticText();
			portaApiEdit = new Nampula.UI.EditText();
			btnSalvar = new Nampula.UI.Button();
			tempoParaExecucaoStatic = new Nampula.UI.StaticText();
			tempoExecucaoEdit = new Nampula.UI.EditText();
			logBtn = new Nampula.UI.Button();
			servicoAtivoCheckBox = new Nampula.UI.CheckBox();
			segundosDeEexecucaoStatic = new Nampula.UI.StaticText();
			((System.ComponentModel.ISupportInitialize)linhasDoLogEdit.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)tokenApiEd.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)portaApiEdit.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)tempoExecucaoEdit.Properties).BeginInit();
			SuspendLayout();
			// 
			// reiniciarButton
			// 
			reiniciarButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			reiniciarButton.DialogResult = DialogResult.Cancel;
			reiniciarButton.ImageOptions.Image = (Image)resources.GetObject("reiniciarButton.ImageOptions.Image");
			reiniciarButton.Location = new Point(716, 25);
			reiniciarButton.Name = "reiniciarButton";
			reiniciarButton.Size = new Size(84, 23);
			reiniciarButton.TabIndex = 10037;
			reiniciarButton.Text = "Reiniciar";
			reiniciarButton.Click += reiniciarButton_Click;
			// 
			// pararButton
			// 
			pararButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			pararButton.DialogResult = DialogResult.Cancel;
			pararButton.ImageOptions.Image = (Image)resources.GetObject("pararButton.ImageOptions.Image");
			pararButton.Location = new Point(626, 25);
			pararButton.Name = "pararButton";
			pararButton.Size = new Size(84, 23);
			pararButton.TabIndex = 10036;
			pararButton.Text = "Parar";
			pararButton.Click += pararButton_Click;
			// 
			// iniciarButton
			// 
			iniciarButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			iniciarButton.DialogResult = DialogResult.Cancel;
			iniciarButton.ImageOptions.Image = (Image)resources.GetObject("iniciarButton.ImageOptions.Image");
			iniciarButton.Location = new Point(536, 25);
			iniciarButton.Name = "iniciarButton";
			iniciarButton.Size = new Size(84, 23);
			iniciarButton.TabIndex = 10035;
			iniciarButton.Text = "Iniciar";
			iniciarButton.Click += iniciarButton_Click;
			// 
			// logDosArquivos
			// 
			logDosArquivos.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			logDosArquivos.BackColor = Color.Black;
			logDosArquivos.ForeColor = Color.White;
			logDosArquivos.Location = new Point(0, 83);
			logDosArquivos.Name = "logDosArquivos";
			logDosArquivos.ReadOnly = true;
			logDosArquivos.Size = new Size(800, 350);
			logDosArquivos.TabIndex = 5;
			logDosArquivos.Text = "";
			// 
			// statusDoServicoStatic
			// 
			statusDoServicoStatic.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			statusDoServicoStatic.Font = new Font("Tahoma", 7.85F, FontStyle.Bold, GraphicsUnit.Point, 0);
			statusDoServicoStatic.ForeColor = Color.Green;
			statusDoServicoStatic.LinkedTo = null;
			statusDoServicoStatic.Location = new Point(386, 3);
			statusDoServicoStatic.Name = "statusDoServicoStatic";
			statusDoServicoStatic.Size = new Size(414, 20);
			statusDoServicoStatic.TabIndex = 10039;
			statusDoServicoStatic.Text = "#Monitor";
			statusDoServicoStatic.TextAlign = ContentAlignment.MiddleRight;
			// 
			// linhasStatic
			// 
			linhasStatic.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			linhasStatic.ForeColor = Color.FromArgb(40, 40, 40);
			linhasStatic.LinkedTo = linhasDoLogEdit;
			linhasStatic.Location = new Point(7, 28);
			linhasStatic.Name = "linhasStatic";
			linhasStatic.Size = new Size(85, 17);
			linhasStatic.TabIndex = 10041;
			linhasStatic.Text = "Linhas do Log";
			// 
			// linhasDoLogEdit
			// 
			linhasDoLogEdit.DataSourceInformation = null;
			linhasDoLogEdit.Location = new Point(92, 28);
			linhasDoLogEdit.Name = "linhasDoLogEdit";
			linhasDoLogEdit.Properties.Appearance.Font = new Font("Tahoma", 7.25F);
			linhasDoLogEdit.Properties.Appearance.Options.UseFont = true;
			linhasDoLogEdit.Properties.Appearance.Options.UseTextOptions = true;
			linhasDoLogEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			linhasDoLogEdit.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
			linhasDoLogEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
			linhasDoLogEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
			linhasDoLogEdit.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
			linhasDoLogEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
			linhasDoLogEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
			linhasDoLogEdit.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
			linhasDoLogEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
			linhasDoLogEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
			linhasDoLogEdit.Properties.AutoHeight = false;
			linhasDoLogEdit.Size = new Size(78, 17);
			linhasDoLogEdit.TabIndex = 0;
			linhasDoLogEdit.EditValueChanged += linhasDoLogEdit_EditValueChanged;
			// 
			// leituraDoArquivoTimer
			// 
			leituraDoArquivoTimer.Interval = 800;
			leituraDoArquivoTimer.Tick += leituraDoArquivoTimer_Tick;
			// 
			// nomeDoArquivoDeLogStatis
			// 
			nomeDoArquivoDeLogStatis.AutoEllipsis = true;
			nomeDoArquivoDeLogStatis.Cursor = Cursors.Hand;
			nomeDoArquivoDeLogStatis.Font = new Font("Tahoma", 7.85F, FontStyle.Bold, GraphicsUnit.Point, 0);
			nomeDoArquivoDeLogStatis.ForeColor = Color.FromArgb(40, 40, 40);
			nomeDoArquivoDeLogStatis.LinkedTo = null;
			nomeDoArquivoDeLogStatis.Location = new Point(7, 3);
			nomeDoArquivoDeLogStatis.Name = "nomeDoArquivoDeLogStatis";
			nomeDoArquivoDeLogStatis.Size = new Size(386, 20);
			nomeDoArquivoDeLogStatis.TabIndex = 10042;
			nomeDoArquivoDeLogStatis.Text = "#FileName";
			nomeDoArquivoDeLogStatis.TextAlign = ContentAlignment.MiddleLeft;
			nomeDoArquivoDeLogStatis.Click += nomeDoArquivoDeLogStatis_Click;
			nomeDoArquivoDeLogStatis.MouseEnter += nomeDoArquivoDeLogStatis_MouseEnter;
			nomeDoArquivoDeLogStatis.MouseLeave += nomeDoArquivoDeLogStatis_MouseLeave;
			// 
			// tokenApiLb
			// 
			tokenApiLb.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			tokenApiLb.ForeColor = Color.FromArgb(40, 40, 40);
			tokenApiLb.LinkedTo = tokenApiEd;
			tokenApiLb.Location = new Point(303, 60);
			tokenApiLb.Name = "tokenApiLb";
			tokenApiLb.Size = new Size(66, 17);
			tokenApiLb.TabIndex = 10045;
			tokenApiLb.Text = "Token Api";
			// 
			// tokenApiEd
			// 
			tokenApiEd.DataSourceInformation = null;
			tokenApiEd.Location = new Point(369, 60);
			tokenApiEd.Name = "tokenApiEd";
			tokenApiEd.Properties.Appearance.Font = new Font("Tahoma", 7.25F);
			tokenApiEd.Properties.Appearance.Options.UseFont = true;
			tokenApiEd.Properties.Appearance.Options.UseTextOptions = true;
			tokenApiEd.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			tokenApiEd.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
			tokenApiEd.Properties.AppearanceDisabled.Options.UseBackColor = true;
			tokenApiEd.Properties.AppearanceDisabled.Options.UseForeColor = true;
			tokenApiEd.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
			tokenApiEd.Properties.AppearanceFocused.Options.UseBackColor = true;
			tokenApiEd.Properties.AppearanceFocused.Options.UseForeColor = true;
			tokenApiEd.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
			tokenApiEd.Properties.AppearanceReadOnly.Options.UseBackColor = true;
			tokenApiEd.Properties.AppearanceReadOnly.Options.UseForeColor = true;
			tokenApiEd.Properties.AutoHeight = false;
			tokenApiEd.Properties.ReadOnly = true;
			tokenApiEd.Size = new Size(251, 17);
			tokenApiEd.TabIndex = 10043;
			// 
			// tokenButton
			// 
			tokenButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			tokenButton.DialogResult = DialogResult.Cancel;
			tokenButton.ImageOptions.Image = (Image)resources.GetObject("tokenButton.ImageOptions.Image");
			tokenButton.Location = new Point(626, 54);
			tokenButton.Name = "tokenButton";
			tokenButton.Size = new Size(84, 23);
			tokenButton.TabIndex = 10044;
			tokenButton.Text = "Token";
			tokenButton.Click += tokenButton_Click;
			// 
			// strPortaApi
			// 
			strPortaApi.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			strPortaApi.ForeColor = Color.FromArgb(40, 40, 40);
			strPortaApi.LinkedTo = portaApiEdit;
			strPortaApi.Location = new Point(176, 60);
			strPortaApi.Name = "strPortaApi";
			strPortaApi.Size = new Size(68, 17);
			strPortaApi.TabIndex = 10047;
			strPortaApi.Text = "Porta API";
			// 
			// portaApiEdit
			// 
			portaApiEdit.DataSourceInformation = null;
			portaApiEdit.Location = new Point(244, 60);
			portaApiEdit.Name = "portaApiEdit";
			portaApiEdit.Properties.Appearance.Font = new Font("Tahoma", 7.25F);
			portaApiEdit.Properties.Appearance.Options.UseFont = true;
			portaApiEdit.Properties.Appearance.Options.UseTextOptions = true;
			portaApiEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			portaApiEdit.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
			portaApiEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
			portaApiEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
			portaApiEdit.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
			portaApiEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
			portaApiEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
			portaApiEdit.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
			portaApiEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
			portaApiEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
			portaApiEdit.Properties.AutoHeight = false;
			portaApiEdit.Size = new Size(53, 17);
			portaApiEdit.TabIndex = 10046;
			// 
			// btnSalvar
			// 
			btnSalvar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnSalvar.DialogResult = DialogResult.Cancel;
			btnSalvar.ImageOptions.Image = (Image)resources.GetObject("btnSalvar.ImageOptions.Image");
			btnSalvar.Location = new Point(716, 54);
			btnSalvar.Name = "btnSalvar";
			btnSalvar.Size = new Size(84, 23);
			btnSalvar.TabIndex = 10048;
			btnSalvar.Text = "Salvar";
			btnSalvar.Click += btnSalvar_Click;
			// 
			// tempoParaExecucaoStatic
			// 
			tempoParaExecucaoStatic.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			tempoParaExecucaoStatic.ForeColor = Color.FromArgb(40, 40, 40);
			tempoParaExecucaoStatic.LinkedTo = null;
			tempoParaExecucaoStatic.Location = new Point(321, 28);
			tempoParaExecucaoStatic.Name = "tempoParaExecucaoStatic";
			tempoParaExecucaoStatic.Size = new Size(89, 17);
			tempoParaExecucaoStatic.TabIndex = 10050;
			tempoParaExecucaoStatic.Text = "Executar a Cada";
			// 
			// tempoExecucaoEdit
			// 
			tempoExecucaoEdit.DataSourceInformation = null;
			tempoExecucaoEdit.DataType = Nampula.UI.BoDataType.dt_LONG_NUMBER;
			tempoExecucaoEdit.Location = new Point(410, 28);
			tempoExecucaoEdit.Name = "tempoExecucaoEdit";
			tempoExecucaoEdit.Properties.AllowMouseWheel = false;
			tempoExecucaoEdit.Properties.Appearance.Font = new Font("Tahoma", 7.25F);
			tempoExecucaoEdit.Properties.Appearance.Options.UseFont = true;
			tempoExecucaoEdit.Properties.Appearance.Options.UseTextOptions = true;
			tempoExecucaoEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
			tempoExecucaoEdit.Properties.AppearanceDisabled.BackColor = Color.FromArgb(217, 229, 242);
			tempoExecucaoEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
			tempoExecucaoEdit.Properties.AppearanceDisabled.Options.UseForeColor = true;
			tempoExecucaoEdit.Properties.AppearanceFocused.BackColor = Color.FromArgb(255, 243, 156);
			tempoExecucaoEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
			tempoExecucaoEdit.Properties.AppearanceFocused.Options.UseForeColor = true;
			tempoExecucaoEdit.Properties.AppearanceReadOnly.BackColor = Color.FromArgb(217, 229, 242);
			tempoExecucaoEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;
			tempoExecucaoEdit.Properties.AppearanceReadOnly.Options.UseForeColor = true;
			tempoExecucaoEdit.Properties.AutoHeight = false;
			tempoExecucaoEdit.Properties.DisplayFormat.FormatString = "f0";
			tempoExecucaoEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			tempoExecucaoEdit.Properties.EditFormat.FormatString = "f0";
			tempoExecucaoEdit.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			tempoExecucaoEdit.Properties.Mask.EditMask = "f0";
			tempoExecucaoEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
			tempoExecucaoEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.NumericMaskManager));
			tempoExecucaoEdit.Properties.MaskSettings.Set("mask", "f0");
			tempoExecucaoEdit.Properties.MaxLength = 2;
			tempoExecucaoEdit.Size = new Size(47, 17);
			tempoExecucaoEdit.TabIndex = 10049;
			// 
			// logBtn
			// 
			logBtn.Appearance.ForeColor = Color.FromArgb(0, 192, 0);
			logBtn.Appearance.Options.UseForeColor = true;
			logBtn.DialogResult = DialogResult.Cancel;
			logBtn.ImageOptions.Image = (Image)resources.GetObject("logBtn.ImageOptions.Image");
			logBtn.Location = new Point(7, 48);
			logBtn.Name = "logBtn";
			logBtn.Size = new Size(82, 23);
			logBtn.TabIndex = 10051;
			logBtn.Text = "Abrir Log";
			logBtn.Click += logBtn_Click;
			// 
			// servicoAtivoCheckBox
			// 
			servicoAtivoCheckBox.AutoSize = true;
			servicoAtivoCheckBox.DataSourceInformation = null;
			servicoAtivoCheckBox.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			servicoAtivoCheckBox.ForeColor = Color.FromArgb(40, 40, 40);
			servicoAtivoCheckBox.Location = new Point(176, 28);
			servicoAtivoCheckBox.Name = "servicoAtivoCheckBox";
			servicoAtivoCheckBox.Size = new Size(50, 17);
			servicoAtivoCheckBox.TabIndex = 10052;
			servicoAtivoCheckBox.Text = "Ativo";
			servicoAtivoCheckBox.UseVisualStyleBackColor = true;
			// 
			// segundosDeEexecucaoStatic
			// 
			segundosDeEexecucaoStatic.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			segundosDeEexecucaoStatic.ForeColor = Color.FromArgb(40, 40, 40);
			segundosDeEexecucaoStatic.LinkedTo = null;
			segundosDeEexecucaoStatic.Location = new Point(461, 28);
			segundosDeEexecucaoStatic.Name = "segundosDeEexecucaoStatic";
			segundosDeEexecucaoStatic.Size = new Size(57, 17);
			segundosDeEexecucaoStatic.TabIndex = 10053;
			segundosDeEexecucaoStatic.Text = "Segundos";
			// 
			// LeituraDeLogUserControl
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(segundosDeEexecucaoStatic);
			Controls.Add(servicoAtivoCheckBox);
			Controls.Add(logBtn);
			Controls.Add(tempoParaExecucaoStatic);
			Controls.Add(tempoExecucaoEdit);
			Controls.Add(btnSalvar);
			Controls.Add(strPortaApi);
			Controls.Add(portaApiEdit);
			Controls.Add(tokenApiLb);
			Controls.Add(tokenApiEd);
			Controls.Add(tokenButton);
			Controls.Add(nomeDoArquivoDeLogStatis);
			Controls.Add(linhasStatic);
			Controls.Add(linhasDoLogEdit);
			Controls.Add(statusDoServicoStatic);
			Controls.Add(logDosArquivos);
			Controls.Add(reiniciarButton);
			Controls.Add(pararButton);
			Controls.Add(iniciarButton);
			Name = "LeituraDeLogUserControl";
			Size = new Size(809, 454);
			Resize += LaituraDeLogUserControl_Resize;
			((System.ComponentModel.ISupportInitialize)linhasDoLogEdit.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)tokenApiEd.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)portaApiEdit.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)tempoExecucaoEdit.Properties).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
