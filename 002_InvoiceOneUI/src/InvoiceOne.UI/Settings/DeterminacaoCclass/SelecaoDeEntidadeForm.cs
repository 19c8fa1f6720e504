using System;
using InvoiceOne.UI.Helpers;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Settings.DeterminacaoCclass
{
    /// <summary>Escolhe a entidade do TaxOne (empresa) para a qual o arquivo de classificação é lido.</summary>
    public class SelecaoDeEntidadeForm : Nampula.UI.Form
    {
        private readonly Nampula.UI.ComboBox cboEntidade = new Nampula.UI.ComboBox();

        public SelecaoDeEntidadeForm()
        {
            foreach (var entidade in DBTaxOne.GetAll<Entidade>())
                cboEntidade.ValidValues.Add(entidade.ID, entidade.ID + " - " + entidade.RazaoSocial);
            if (cboEntidade.ValidValues.Count > 0)
                cboEntidade.Select(cboEntidade.ValidValues[0].Value);
            var y = LayoutDeCampos.Margem;
            LayoutDeCampos.Adicionar(this, ref y, LayoutDeCampos.Campo(null, "Entidade", cboEntidade));
            var cmdOk = new Nampula.UI.Button();
            cmdOk.Click += CmdOkClick;
            LayoutDeCampos.Botoes(this, y, cmdOk, new Nampula.UI.Button(), "Seleção de Entidade");
        }

        public int EntidadeId { get; private set; }

        private void CmdOkClick(object sender, EventArgs e)
        {
            try
            {
                if (cboEntidade.Selected == null)
                    throw new Exception("Selecione a entidade.");
                EntidadeId = cboEntidade.Selected.Value.To<int>();
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
    }
}
