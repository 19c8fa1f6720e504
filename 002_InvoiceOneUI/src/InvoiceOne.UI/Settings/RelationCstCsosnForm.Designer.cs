namespace InvoiceOne.UI.Settings
{
    partial class RelationCstCsosnForm
    {
        /// <summary>
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Nampula.UI.DataGrid dataGrid1;
        private DevExpress.XtraGrid.Views.Grid.GridView viewCsosn;
        private Nampula.UI.Button cmdOK;
        private Nampula.UI.Button cmdCancel;
        private Nampula.UI.Button btnExcel;

        /// <summary>
        /// Limpar os recursos que estão sendo usados.
        /// </summary>
        /// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código gerado pelo Windows Form Designer

        /// <summary>
        /// Método necessário para suporte a tela — não modifique
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            dataGrid1 = new Nampula.UI.DataGrid();
            viewCsosn = new DevExpress.XtraGrid.Views.Grid.GridView();
            cmdOK = new Nampula.UI.Button();
            cmdCancel = new Nampula.UI.Button();
            btnExcel = new Nampula.UI.Button();
            ((System.ComponentModel.ISupportInitialize)dataGrid1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)viewCsosn).BeginInit();
            SuspendLayout();
            // 
            // dataGrid1
            // 
            dataGrid1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            dataGrid1.DontSavePosition = false;
            dataGrid1.Font = new System.Drawing.Font("Tahoma", 7.25F);
            dataGrid1.Location = new System.Drawing.Point(8, 19);
            dataGrid1.MainView = viewCsosn;
            dataGrid1.Name = "dataGrid1";
            dataGrid1.Size = new System.Drawing.Size(613, 294);
            dataGrid1.TabIndex = 0;
            dataGrid1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { viewCsosn });
            // 
            // viewCsosn
            // 
            viewCsosn.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            viewCsosn.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            viewCsosn.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            viewCsosn.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            viewCsosn.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            viewCsosn.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            viewCsosn.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(244, 231, 156);
            viewCsosn.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            viewCsosn.GridControl = dataGrid1;
            viewCsosn.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            viewCsosn.Name = "viewCsosn";
            viewCsosn.OptionsView.ShowGroupPanel = false;
            viewCsosn.CellValueChanged += viewCsosn_CellValueChanged;
            // 
            // cmdOK
            // 
            cmdOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            cmdOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cmdOK.Location = new System.Drawing.Point(8, 319);
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new System.Drawing.Size(75, 22);
            cmdOK.TabIndex = 10;
            cmdOK.Text = "&OK";
            cmdOK.Click += cmdOK_Click;
            // 
            // cmdCancel
            // 
            cmdCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cmdCancel.Location = new System.Drawing.Point(89, 319);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new System.Drawing.Size(75, 22);
            cmdCancel.TabIndex = 19;
            cmdCancel.Text = "&Cancelar";
            cmdCancel.Click += cmdCancel_Click;
            // 
            // btnExcel
            // 
            btnExcel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnExcel.Location = new System.Drawing.Point(546, 319);
            btnExcel.Name = "btnExcel";
            btnExcel.Size = new System.Drawing.Size(75, 23);
            btnExcel.TabIndex = 74;
            btnExcel.Text = "&Excel";
            btnExcel.Click += btnExcel_Click;
            // 
            // RelationCstCsosnForm
            // 
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(640, 349);
            Controls.Add(btnExcel);
            Controls.Add(cmdCancel);
            Controls.Add(dataGrid1);
            Controls.Add(cmdOK);
            IconOptions.ShowIcon = false;
            Name = "RelationCstCsosnForm";
            Text = "Relação CST Para CSOSN";
            ((System.ComponentModel.ISupportInitialize)dataGrid1).EndInit();
            ((System.ComponentModel.ISupportInitialize)viewCsosn).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
