/*
 * Dialog that edits the DANFE print settings. The constructor builds and lays out the controls and
 * lists the installed printers. The Load event copies the given ConfiguracaoDeImpressaoGlobal into
 * the controls. Salvar copies them back and calls ServiceConfig.Save. Save writes only the
 * instance cached by ServiceConfig.ConfigImpressaoGlobal, so edits reach the file only when that
 * same instance is the one passed in.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using InvoiceOne.DI.Impressao.Impressora;
using InvoiceOne.Service.Configuration;

namespace InvoiceOne.Service
{
    /// <summary>Impressoras do serviço de impressão da DANFE (ServiceConfig.ConfigImpressaoGlobal).</summary>
    public class ConfiguracaoDeImpressaoForm : Nampula.UI.Form
    {
        /// <summary>
        /// Edited in place: Salvar assigns to this object's properties, so the caller sees the
        /// changes even before the file is written.
        /// </summary>
        private readonly ConfiguracaoDeImpressaoGlobal _configuracao;
        private readonly ComboBox _perfilCombo = new ComboBox { Left = 150, Top = 15, Width = 250, DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// Not a DropDownList, so a printer name can be typed when the installed list is empty or
        /// the printer is not installed on this machine.
        /// </summary>
        private readonly ComboBox _impressoraCombo = new ComboBox { Left = 150, Top = 45, Width = 250 };
        /// <summary>
        /// The 1..99 range matches the clamp in PreencherControles, because setting Value outside
        /// Minimum..Maximum throws.
        /// </summary>
        private readonly NumericUpDown _copiasEdit = new NumericUpDown { Left = 150, Top = 75, Width = 60, Minimum = 1, Maximum = 99 };
        private readonly CheckBox _agruparCheck = new CheckBox { Left = 150, Top = 105, Width = 250, Text = "Agrupar" };
        private readonly CheckBox _impressoraPdfCheck = new CheckBox { Left = 150, Top = 130, Width = 250, Text = "Impressora PDF" };
        private readonly TextBox _caminhoPdfEdit = new TextBox { Left = 150, Top = 158, Width = 250 };

        public ConfiguracaoDeImpressaoForm(ConfiguracaoDeImpressaoGlobal configuracao)
        {
            _configuracao = configuracao;
            Text = "Configuração de Impressão";
            Width = 440;
            Height = 260;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;

            // The items are the enum's own values, so SelectedItem can be set from the setting and
            // cast back to PerfilDeRecursosEnum directly.
            _perfilCombo.DataSource = Enum.GetValues(typeof(PerfilDeRecursosEnum));
            try
            {
                foreach (string impressora in PrinterSettings.InstalledPrinters)
                {
                    _impressoraCombo.Items.Add(impressora);
                }
            }
            catch (Exception)
            {
                // sem sistema de impressão: o nome da impressora é digitado
            }

            var salvarButton = new System.Windows.Forms.Button { Text = "Salvar", Left = 225, Top = 190, Width = 84 };
            salvarButton.Click += SalvarButton_Click;
            var fecharButton = new System.Windows.Forms.Button { Text = "Fechar", Left = 316, Top = 190, Width = 84 };
            fecharButton.Click += (s, e) => Close();

            Controls.Add(new Label { Text = "Perfil de Recursos", Left = 10, Top = 18, Width = 135 });
            Controls.Add(_perfilCombo);
            Controls.Add(new Label { Text = "Impressora", Left = 10, Top = 48, Width = 135 });
            Controls.Add(_impressoraCombo);
            Controls.Add(new Label { Text = "Cópias", Left = 10, Top = 78, Width = 135 });
            Controls.Add(_copiasEdit);
            Controls.Add(_agruparCheck);
            Controls.Add(_impressoraPdfCheck);
            Controls.Add(new Label { Text = "Caminho da Impressora PDF", Left = 10, Top = 161, Width = 135 });
            Controls.Add(_caminhoPdfEdit);
            Controls.Add(salvarButton);
            Controls.Add(fecharButton);

            // The controls are filled from _configuracao when the form loads, so they show its
            // values as they stand when the form is displayed, not when it was constructed.
            Load += (s, e) => PreencherControles();
        }

        private void PreencherControles()
        {
            _perfilCombo.SelectedItem = _configuracao.PerfilDeRecursosEnum;
            _impressoraCombo.Text = _configuracao.Impressora;
            // Clamped because the NumericUpDown throws for values outside 1..99: Copias 0 shows as
            // 1, and 150 shows as 99.
            _copiasEdit.Value = Math.Max(1, Math.Min(99, (int)_configuracao.Copias));
            _agruparCheck.Checked = _configuracao.Agrupar;
            _impressoraPdfCheck.Checked = _configuracao.ImpressoraPdf;
            _caminhoPdfEdit.Text = _configuracao.CaminhoImpressoraPdf;
        }

        private void SalvarButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The cast unboxes the selected enum value, and it throws if nothing is selected.
                // The properties are set one by one, so a failure part-way leaves the earlier ones
                // already changed in memory.
                _configuracao.PerfilDeRecursosEnum = (PerfilDeRecursosEnum)_perfilCombo.SelectedItem;
                _configuracao.Impressora = _impressoraCombo.Text;
                // Value is a decimal within 1..99, so it fits in a short without loss.
                _configuracao.Copias = (short)_copiasEdit.Value;
                _configuracao.Agrupar = _agruparCheck.Checked;
                _configuracao.ImpressoraPdf = _impressoraPdfCheck.Checked;
                _configuracao.CaminhoImpressoraPdf = _caminhoPdfEdit.Text;
                // Writes every in-memory setting to the exe's config file, not only the ones set
                // here.
                ServiceConfig.Save();
                MessageBox("Configurações salvas com sucesso!", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // Errors from the cast or from writing the file are reported through
                // ShowMessageError instead of leaving the click handler.
                ShowMessageError(ex, false);
            }
        }
    }
}
