using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace InvoiceOne.UI.Services
{
    /// <summary>
    /// Mostra o andamento de um trabalho em segundo plano (o que seu StatusDoProgressoDeEnvio informa) do primeiro aviso até o
    /// fim do trabalho; Cancelar pede que o trabalho pare.
    /// </summary>
    public class StatusDoProgressoForm : Nampula.UI.Form
    {
        private readonly BackgroundWorker _worker;
        private Nampula.UI.StaticText lblMensagem;
        private ProgressBar progressBar;
        private ListBox lstMensagens;
        private Nampula.UI.Button cmdCancel;

        public StatusDoProgressoForm(BackgroundWorker worker)
        {
            InitializeComponent();
            _worker = worker;
            _worker.ProgressChanged += WorkerProgressChanged;
            _worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
        }

        private void InitializeComponent()
        {
            lblMensagem = new Nampula.UI.StaticText { Location = new Point(12, 12), Size = new Size(460, 32) };
            progressBar = new ProgressBar { Location = new Point(12, 48), Size = new Size(460, 20) };
            lstMensagens = new ListBox { Location = new Point(12, 76), Size = new Size(460, 150), HorizontalScrollbar = true };
            cmdCancel = new Nampula.UI.Button { Text = "Cancelar", Location = new Point(397, 234), Size = new Size(75, 23) };
            cmdCancel.Click += CmdCancelClick;
            ClientSize = new Size(484, 266);
            Controls.AddRange(new Control[] { lblMensagem, progressBar, lstMensagens, cmdCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            TopMost = true;
            Text = "Processando ...";
        }

        private void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (IsDisposed)
                return;
            if (!Visible)
                Show();
            var status = e.UserState as StatusDoProgressoDeEnvio;
            if (status == null)
            {
                lblMensagem.Text = Convert.ToString(e.UserState);
                return;
            }
            var total = Math.Max(status.TotalDeLotes, 1);
            progressBar.Maximum = total;
            progressBar.Value = Math.Max(0, Math.Min(status.IndiceDoLoteCorrente, total));
            lblMensagem.Text = string.Format("{0} de {1}: {2}", status.IndiceDoLoteCorrente, status.TotalDeLotes, status.Mensagem);
            if (status.Excecao != null || status.FinalizadoComErro)
                lstMensagens.Items.Add(string.Format("Lote {0}: {1}", status.LoteCorrente, status.Mensagem));
        }

        private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _worker.ProgressChanged -= WorkerProgressChanged;
            _worker.RunWorkerCompleted -= WorkerRunWorkerCompleted;
            if (lstMensagens.Items.Count == 0)
            {
                Close();
                return;
            }
            Text = "Processo finalizado com erros";
            cmdCancel.Text = "Fechar";
            cmdCancel.Enabled = true;
        }

        private void CmdCancelClick(object sender, EventArgs e)
        {
            if (_worker.IsBusy)
            {
                if (_worker.WorkerSupportsCancellation)
                    _worker.CancelAsync();
                cmdCancel.Enabled = false;
                return;
            }
            Close();
        }
    }
}
