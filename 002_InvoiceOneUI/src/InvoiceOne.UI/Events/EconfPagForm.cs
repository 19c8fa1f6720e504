/*
 * Shows one ECONF payment's fields for entry or editing. On OK it writes them into the payment
 * object and tags it with the event's BatchId. In add mode it then appends the payment to the
 * caller's binding list; in update mode it marks it modified and refreshes the list. The caller's
 * list is changed in place.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using InvoiceOne.DI.Events;
using InvoiceOne.UI.Helpers;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;
using System.Collections.Generic;

namespace InvoiceOne.UI.Events
{
    /// <summary>Um pagamento (parcela) de um evento de conciliação financeira (ECONF): incluído na lista do evento ou alterado nela.</summary>
    public class EconfPagForm : Nampula.UI.Form
    {
        private readonly EventProcessNfe _evento;
        private readonly BindingList<EventProcessEconfPag> _pagamentos;
        private readonly EventProcessEconfPag _pagamento;
        private readonly Dictionary<string, Control> _binds;

        public EconfPagForm(EventProcessNfe evento, BoFormMode modo, BindingList<EventProcessEconfPag> pagamentos, EventProcessEconfPag pagamento = null)
        {
            _evento = evento;
            _pagamentos = pagamentos;
            // In update mode this is the caller's own list item, so edits apply to it directly; in
            // add mode it is a new payment dated today.
            _pagamento = pagamento ?? new EventProcessEconfPag { PaymentDate = DateTime.Today };
            var y = LayoutDeCampos.Margem;
            // y starts at the margin and is advanced by ref past the fields, and the buttons are
            // then laid out at the advanced y. The returned map links field names to controls for
            // FillControls and FillClass.
            _binds = LayoutDeCampos.Adicionar(this, ref y,
                LayoutDeCampos.Campo(EventProcessEconfPag.FieldsName.PaymentIndicator, EventProcessEconfPag.FieldsDescription.PaymentIndicator, new EditText()),
                LayoutDeCampos.Campo(EventProcessEconfPag.FieldsName.PaymentType, EventProcessEconfPag.FieldsDescription.PaymentType, new EditText { DataType = BoDataType.dt_SHORT_NUMBER }),
                LayoutDeCampos.Campo(EventProcessEconfPag.FieldsName.PaymentDescription, EventProcessEconfPag.FieldsDescription.PaymentDescription, new EditText()),
                LayoutDeCampos.Campo(EventProcessEconfPag.FieldsName.PaymentValue, EventProcessEconfPag.FieldsDescription.PaymentValue, new EditText { DataType = BoDataType.dt_SUM }),
                LayoutDeCampos.Campo(EventProcessEconfPag.FieldsName.PaymentDate, EventProcessEconfPag.FieldsDescription.PaymentDate, new EditText { DataType = BoDataType.dt_DATE }),
                LayoutDeCampos.Campo(EventProcessEconfPag.FieldsName.CNPJProcessor, EventProcessEconfPag.FieldsDescription.CNPJProcessor, new EditText()),
                LayoutDeCampos.Campo(EventProcessEconfPag.FieldsName.StateProcessor, EventProcessEconfPag.FieldsDescription.StateProcessor, new EditText()),
                LayoutDeCampos.Campo(EventProcessEconfPag.FieldsName.FinancialInstitutionCNPJ, EventProcessEconfPag.FieldsDescription.FinancialInstitutionCNPJ, new EditText()),
                LayoutDeCampos.Campo(EventProcessEconfPag.FieldsName.CardOperatorCode, EventProcessEconfPag.FieldsDescription.CardOperatorCode, new EditText()),
                LayoutDeCampos.Campo(EventProcessEconfPag.FieldsName.TransactionAuthorizationNumber, EventProcessEconfPag.FieldsDescription.TransactionAuthorizationNumber, new EditText()),
                LayoutDeCampos.Campo(EventProcessEconfPag.FieldsName.BeneficiaryCNPJ, EventProcessEconfPag.FieldsDescription.BeneficiaryCNPJ, new EditText()),
                LayoutDeCampos.Campo(EventProcessEconfPag.FieldsName.BeneficiaryState, EventProcessEconfPag.FieldsDescription.BeneficiaryState, new EditText()));
            var cmdOk = new Nampula.UI.Button();
            cmdOk.Click += CmdOkClick;
            LayoutDeCampos.Botoes(this, y, cmdOk, new Nampula.UI.Button(), "Pagamento do ECONF");
            // Any mode other than add is treated as update; the FormMode set here decides in
            // CmdOkClick whether to add or modify.
            UpdateFormMode(cmdOk, modo == BoFormMode.fm_ADD_MODE ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE);
            // Fields are filled after layout, so editing starts from the payment's current values.
            _binds.FillControls(_pagamento);
        }

        private void CmdOkClick(object sender, EventArgs e)
        {
            try
            {
                // Values are copied into the payment before the check, so in update mode the list
                // item already holds them if the check fails.
                _binds.FillClass(_pagamento);
                // Zero or negative values are rejected and the form stays open showing the
                // message.
                if (_pagamento.PaymentValue <= 0)
                    throw new Exception("Informe o valor do pagamento.");
                // BatchId is taken from the event when OK is pressed, linking the payment to its
                // event.
                _pagamento.BatchId = _evento.BatchId;
                if (FormMode == BoFormMode.fm_ADD_MODE)
                    _pagamentos.Add(_pagamento);
                else
                {
                    // The item is already in the list, so it is marked modified and the bindings
                    // are reset so the bound view re-reads it.
                    _pagamento.SetModifyState();
                    _pagamentos.ResetBindings();
                }
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
    }
}
