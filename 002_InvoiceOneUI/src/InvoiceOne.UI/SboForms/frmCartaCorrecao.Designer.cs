using System.ComponentModel;
using Nampula.UI;

namespace InvoiceOne.UI.SboForms
{
    public partial class frmCartaCorrecao
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gridCartaCorrecao = new Nampula.UI.DataGrid();
            this.viewCartaCorrecao = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.btnVisualizar = new Nampula.UI.Button();
            ((System.ComponentModel.ISupportInitialize)(this.gridCartaCorrecao)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewCartaCorrecao)).BeginInit();
            this.SuspendLayout();
            // 
            // gridCartaCorrecao
            // 
            this.gridCartaCorrecao.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top
            | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridCartaCorrecao.DontSavePosition = false;
            this.gridCartaCorrecao.Font = new System.Drawing.Font("Tahoma", 7.25F);
            this.gridCartaCorrecao.Location = new System.Drawing.Point(0, 0);
            this.gridCartaCorrecao.MainView = this.viewCartaCorrecao;
            this.gridCartaCorrecao.Name = "gridCartaCorrecao";
            this.gridCartaCorrecao.Size = new System.Drawing.Size(615, 314);
            this.gridCartaCorrecao.TabIndex = 43;
            this.gridCartaCorrecao.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewCartaCorrecao});
            // 
            // viewCartaCorrecao
            // 
            this.viewCartaCorrecao.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewCartaCorrecao.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.viewCartaCorrecao.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewCartaCorrecao.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.viewCartaCorrecao.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewCartaCorrecao.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.Black;
            this.viewCartaCorrecao.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(231)))), ((int)(((byte)(156)))));
            this.viewCartaCorrecao.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.viewCartaCorrecao.GridControl = this.gridCartaCorrecao;
            this.viewCartaCorrecao.GroupPanelText = "Arraste as colunas aqui para poder agrupa-las";
            this.viewCartaCorrecao.Name = "viewCartaCorrecao";
            this.viewCartaCorrecao.OptionsCustomization.AllowColumnMoving = false;
            this.viewCartaCorrecao.OptionsCustomization.AllowFilter = false;
            this.viewCartaCorrecao.OptionsCustomization.AllowGroup = false;
            this.viewCartaCorrecao.OptionsCustomization.AllowRowSizing = true;
            this.viewCartaCorrecao.OptionsCustomization.AllowSort = false;
            this.viewCartaCorrecao.OptionsDetail.AllowZoomDetail = false;
            this.viewCartaCorrecao.OptionsDetail.EnableMasterViewMode = false;
            this.viewCartaCorrecao.OptionsDetail.ShowDetailTabs = false;
            this.viewCartaCorrecao.OptionsDetail.SmartDetailExpand = false;
            this.viewCartaCorrecao.OptionsView.ShowDetailButtons = false;
            this.viewCartaCorrecao.OptionsView.ShowGroupPanel = false;
            // 
            // btnVisualizar
            // 
            this.btnVisualizar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnVisualizar.Location = new System.Drawing.Point(505, 320);
            this.btnVisualizar.Name = "btnVisualizar";
            this.btnVisualizar.Size = new System.Drawing.Size(110, 23);
            this.btnVisualizar.TabIndex = 44;
            this.btnVisualizar.Text = "DACCe";
            this.btnVisualizar.Click += new System.EventHandler(this.btnVisualizar_Click);
            // 
            // frmCartaCorrecao
            // 
            this.Appearance.Font = new System.Drawing.Font("Tahoma", 7.85F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(615, 348);
            this.Controls.Add(this.btnVisualizar);
            this.Controls.Add(this.gridCartaCorrecao);
            this.Name = "frmCartaCorrecao";
            this.Text = "Cartas de Correção";
            ((System.ComponentModel.ISupportInitialize)(this.gridCartaCorrecao)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewCartaCorrecao)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DataGrid gridCartaCorrecao;
        private DevExpress.XtraGrid.Views.Grid.GridView viewCartaCorrecao;
        private Button btnVisualizar;
    }
}
