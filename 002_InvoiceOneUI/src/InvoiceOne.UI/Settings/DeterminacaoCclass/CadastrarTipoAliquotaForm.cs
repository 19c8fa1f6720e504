using System;
using InvoiceOne.UI.Helpers;
using Nampula.UI;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Settings.DeterminacaoCclass
{
    /// <summary>Pede o código e a descrição de um novo tipo de alíquota.</summary>
    public class CadastrarTipoAliquotaForm : Nampula.UI.Form
    {
        private readonly EditText txtCodigo = new EditText { DataType = BoDataType.dt_SHORT_NUMBER };
        private readonly EditText txtDescricao = new EditText();

        public CadastrarTipoAliquotaForm()
        {
            var y = LayoutDeCampos.Margem;
            LayoutDeCampos.Adicionar(this, ref y,
                LayoutDeCampos.Campo(null, "Código", txtCodigo),
                LayoutDeCampos.Campo(null, "Descrição", txtDescricao));
            var cmdOk = new Nampula.UI.Button();
            cmdOk.Click += CmdOkClick;
            LayoutDeCampos.Botoes(this, y, cmdOk, new Nampula.UI.Button(), "Novo Tipo de Alíquota");
            UpdateFormMode(cmdOk, BoFormMode.fm_ADD_MODE);
        }

        public int Codigo { get; private set; }

        public string Descricao { get; private set; }

        private void CmdOkClick(object sender, EventArgs e)
        {
            try
            {
                Codigo = txtCodigo.EditValue.To<int>();
                Descricao = txtDescricao.Text.Trim();
                if (Codigo <= 0)
                    throw new Exception("Informe o código do tipo de alíquota.");
                if (Descricao.Length == 0)
                    throw new Exception("Informe a descrição do tipo de alíquota.");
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
