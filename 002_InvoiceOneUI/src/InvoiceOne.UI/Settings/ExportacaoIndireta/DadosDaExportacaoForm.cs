using System;
using InvoiceOne.UI.Helpers;
using Nampula.DI;
using Nampula.UI;
using Nampula.UI.Helpers.Extentions;
using TaxOne.DI;
using TaxOne.DI.DeclaracaoExportacoes;
using System.Collections.Generic;
using System.Windows.Forms;

namespace InvoiceOne.UI.Settings.ExportacaoIndireta
{
    /// <summary>
    /// Uma exportação indireta (chave da NF-e, item, quantidade): uma nova volta em _controleDeExpotacao para quem chamou
    /// gravar; uma existente é gravada aqui.
    /// </summary>
    public class DadosDaExportacaoForm : Nampula.UI.Form
    {
        private readonly bool _novo;
        private readonly Dictionary<string, Control> _binds;
        public ControleDeExportacaoIndireta _controleDeExpotacao;

        public DadosDaExportacaoForm(ControleDeExportacaoIndireta controleDeExportacao)
        {
            _novo = controleDeExportacao == null;
            _controleDeExpotacao = controleDeExportacao ?? DBTaxOne.CreateObject<ControleDeExportacaoIndireta>();
            var y = LayoutDeCampos.Margem;
            _binds = LayoutDeCampos.Adicionar(this, ref y,
                LayoutDeCampos.Campo(ControleDeExportacaoIndireta.FieldsName.ChaveNfe, "Chave da NF-e", new EditText()),
                LayoutDeCampos.Campo(ControleDeExportacaoIndireta.FieldsName.ItemCode, "Código do Item", new EditText()),
                LayoutDeCampos.Campo(ControleDeExportacaoIndireta.FieldsName.Quantidade, "Quantidade", new EditText { DataType = BoDataType.dt_RATE }));
            var cmdOk = new Nampula.UI.Button();
            cmdOk.Click += CmdOkClick;
            LayoutDeCampos.Botoes(this, y, cmdOk, new Nampula.UI.Button(), "Dados da Exportação Indireta");
            UpdateFormMode(cmdOk, _novo ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE);
            _binds.FillControls(_controleDeExpotacao);
        }

        private void CmdOkClick(object sender, EventArgs e)
        {
            try
            {
                _binds.FillClass(_controleDeExpotacao);
                if (string.IsNullOrWhiteSpace(_controleDeExpotacao.ChaveNfe) || _controleDeExpotacao.ChaveNfe.Trim().Length != 44)
                    throw new Exception("Informe a chave da NF-e (44 dígitos).");
                if (string.IsNullOrWhiteSpace(_controleDeExpotacao.ItemCode))
                    throw new Exception("Informe o código do item.");
                if (!_novo)
                {
                    _controleDeExpotacao.SetModifyState();
                    DBTaxOne.Save(_controleDeExpotacao);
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
