/*
 * Edits the list of environment-to-database pairs in a grid and saves them to ServiceConfig on OK.
 * The grid is filled from the given pairs. OK reads every row back, rejects incomplete or repeated
 * environments, and replaces the whole configured list only when all rows pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Service.Servicos.Database;

namespace InvoiceOne.Service
{
    /// <summary>Bancos de empresas SAP de uma instalação hospedada (CCC) e o {ambiente} pelo qual a API chega a cada um.</summary>
    public class TelaDeConfiguracaDeBancoDeDadosDoSapForm : Nampula.UI.Form
    {
        private readonly DataGridView _bancosGrid = new DataGridView();

        public TelaDeConfiguracaDeBancoDeDadosDoSapForm(IEnumerable<BancoDeDadosSap> bancosDeDados)
        {
            Text = "Banco do SAP Business One CCC";
            Width = 520;
            Height = 360;
            StartPosition = FormStartPosition.CenterParent;

            _bancosGrid.Dock = DockStyle.Fill;
            // Users add rows through the grid's empty last row and can delete rows directly; OK
            // reads whatever remains.
            _bancosGrid.AllowUserToAddRows = true;
            _bancosGrid.AllowUserToDeleteRows = true;
            _bancosGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // Column order matters: OK reads the environment from cell 0 and the database from
            // cell 1.
            _bancosGrid.Columns.Add(nameof(BancoDeDadosSap.Embiente), "Ambiente (API)");
            _bancosGrid.Columns.Add(nameof(BancoDeDadosSap.BancoDeDados), "Banco de Dados");
            // A null list opens an empty grid.
            foreach (var banco in bancosDeDados ?? Enumerable.Empty<BancoDeDadosSap>())
            {
                _bancosGrid.Rows.Add(banco.Embiente, banco.BancoDeDados);
            }

            var okButton = new System.Windows.Forms.Button { Text = "OK", Width = 84 };
            okButton.Click += OkButton_Click;
            // Cancel closes the form through its DialogResult without saving; as CancelButton it
            // also answers the Esc key.
            var cancelarButton = new System.Windows.Forms.Button { Text = "Cancelar", Width = 84, DialogResult = DialogResult.Cancel };
            var botoes = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            botoes.Controls.Add(cancelarButton);
            botoes.Controls.Add(okButton);

            Controls.Add(_bancosGrid);
            Controls.Add(botoes);
            CancelButton = cancelarButton;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            try
            {
                var bancos = new List<BancoDeDadosSap>();
                foreach (DataGridViewRow linha in _bancosGrid.Rows)
                {
                    var ambiente = Convert.ToString(linha.Cells[0].Value)?.Trim();
                    var banco = Convert.ToString(linha.Cells[1].Value)?.Trim();
                    // The placeholder new row and rows with both cells blank are skipped, so
                    // clearing a row removes it.
                    if (linha.IsNewRow || (string.IsNullOrEmpty(ambiente) && string.IsNullOrEmpty(banco)))
                    {
                        continue;
                    }

                    // A row with only one cell filled stops the save.
                    if (string.IsNullOrEmpty(ambiente) || string.IsNullOrEmpty(banco))
                    {
                        throw new Exception("Informe o ambiente e o banco de dados de cada linha.");
                    }

                    // The comparison is case-sensitive after trimming: " PROD" and "PROD" clash,
                    // while "prod" and "PROD" do not.
                    if (bancos.Any(b => b.Embiente == ambiente))
                    {
                        throw new Exception($"O ambiente [{ambiente}] foi informado mais de uma vez.");
                    }

                    bancos.Add(new BancoDeDadosSap { Embiente = ambiente, BancoDeDados = banco });
                }

                // Assigned only after every row passes, so a failed check leaves the stored list
                // unchanged.
                ServiceConfig.BancoDeDadosConfigurados = bancos;
                ServiceConfig.Save();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // On error the form stays open with the grid as edited, so the row can be
                // corrected.
                ShowMessageError(ex, false);
            }
        }
    }
}
