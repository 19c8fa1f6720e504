/*
 * A dialog that asks for one new process status for the selected ICMS extension requests. The
 * constructor fills the combo with ProcessStatus values and lays out the field and the buttons.
 * The OK click sets NovoStatus and closes with DialogResult OK. The caller should read NovoStatus
 * only after that result.
 */
using System;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.UI.Helpers;
using Nampula.UI.Helpers.Extentions;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Events
{
    /// <summary>Pede o novo status dos pedidos de prorrogação do ICMS selecionados.</summary>
    public class EventoProrrogacaoIcmsStatusForm : Nampula.UI.Form
    {
        private readonly Nampula.UI.ComboBox cboStatus = new Nampula.UI.ComboBox();

        public EventoProrrogacaoIcmsStatusForm()
        {
            cboStatus.FillValues<ProcessStatus, ProcessStatusEnum>(new DBInvOne(), ProcessStatusEnum.None);
            var y = LayoutDeCampos.Margem;
            LayoutDeCampos.Adicionar(this, ref y, LayoutDeCampos.Campo(null, "Novo Status", cboStatus));
            var cmdOk = new Nampula.UI.Button();
            cmdOk.Click += CmdOkClick;
            LayoutDeCampos.Botoes(this, y, cmdOk, new Nampula.UI.Button(), "Status do Pedido de Prorrogação");
        }

        public ProcessStatusEnum NovoStatus { get; private set; }

        private void CmdOkClick(object sender, EventArgs e)
        {
            try
            {
                // With nothing selected, the exception reaches the catch, which shows the message
                // and leaves the dialog open without setting DialogResult or NovoStatus.
                if (cboStatus.Selected == null)
                    throw new Exception("Selecione o status.");
                // The selected value is converted to int and then cast to the enum.
                NovoStatus = (ProcessStatusEnum)cboStatus.Selected.Value.To<int>();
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
