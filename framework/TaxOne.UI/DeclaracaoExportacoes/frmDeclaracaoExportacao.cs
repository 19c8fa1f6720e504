using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using Nampula.DI;
using Nampula.UI;
using DataGrid = Nampula.UI.DataGrid;
using Nampula.UI.Helpers.Extentions;
using TaxOne.DI;
using TaxOne.DI.DeclaracaoExportacoes;
using TaxOne.DI.Entidades;

namespace TaxOne.UI.DeclaracaoExportacoes
{
    /// <summary>
    /// Uma declaração de exportação com as suas linhas. Aberta a partir de um documento do SAP ela só preenche o
    /// objeto, que é gravado com o documento; aberta pela lista ela o grava.
    /// </summary>
    public class frmDeclaracaoExportacao : Nampula.UI.Form
    {
        private static readonly string[] s_camposEditaveis =
        {
            DeclaracaoExportacaoItens.FieldsName.qExport, DeclaracaoExportacaoItens.FieldsName.chNFe,
            DeclaracaoExportacaoItens.FieldsName.nRE, DeclaracaoExportacaoItens.FieldsName.nDraw
        };

        private readonly DeclaracaoExportacao _declaracao;
        private readonly bool _doDocumento;
        private readonly Dictionary<string, Control> _binds = new Dictionary<string, Control>();
        private readonly Nampula.UI.Button _cmdOk = new Nampula.UI.Button();
        private readonly DataGrid _grid = new DataGrid();
        private readonly GridView _view;

        /// <summary>True quando a declaração foi alterada aqui (o documento do SAP passa então para o modo de atualização).</summary>
        public bool _isUpdate;

        public frmDeclaracaoExportacao(DeclaracaoExportacao declaracao, bool doDocumento, int bplId)
        {
            _declaracao = declaracao;
            _doDocumento = doDocumento;
            _view = new GridView(_grid);
            _grid.MainView = _view;
            Text = "Declaração de Exportação";

            var entidade = new Nampula.UI.ComboBox();
            foreach (var item in DBTaxOne.GetAll<Entidade>())
                entidade.ValidValues.Add(item.ID, item.RazaoSocial);
            Adicionar(DeclaracaoExportacao.FieldsName.EntidadeId, "Entidade", entidade, 0, 0);
            Adicionar(DeclaracaoExportacao.FieldsName.NumeroDeclaracao, "Número da Declaração", new EditText(), 0, 1);
            Adicionar(DeclaracaoExportacao.FieldsName.DataDeclaracao, "Data da Declaração", new EditText { DataType = BoDataType.dt_DATE }, 1, 1);
            Adicionar(DeclaracaoExportacao.FieldsName.NumeroRegistro, "Número do Registro", new EditText(), 0, 2);
            Adicionar(DeclaracaoExportacao.FieldsName.DataRegistro, "Data do Registro", new EditText { DataType = BoDataType.dt_DATE }, 1, 2);
            Adicionar(DeclaracaoExportacao.FieldsName.NumeroConhecimento, "Número do Conhecimento", new EditText(), 0, 3);
            Adicionar(DeclaracaoExportacao.FieldsName.DataConhecimento, "Data do Conhecimento", new EditText { DataType = BoDataType.dt_DATE }, 1, 3);
            Adicionar(DeclaracaoExportacao.FieldsName.TipoConhecimentoId, "Tipo do Conhecimento", new EditText { DataType = BoDataType.dt_SHORT_NUMBER }, 0, 4);
            Adicionar(DeclaracaoExportacao.FieldsName.DataAverbacao, "Data da Averbação", new EditText { DataType = BoDataType.dt_DATE }, 1, 4);
            Adicionar(DeclaracaoExportacao.FieldsName.PaisDestino, "País de Destino", new EditText(), 0, 5);
            Adicionar(DeclaracaoExportacao.FieldsName.UFDestino, "UF de Embarque", new EditText(), 1, 5);
            Adicionar(DeclaracaoExportacao.FieldsName.Local, "Local de Embarque", new EditText(), 0, 6);
            Adicionar(DeclaracaoExportacao.FieldsName.NaturezaId, "Natureza", new EditText { DataType = BoDataType.dt_SHORT_NUMBER }, 1, 6);
            Adicionar(DeclaracaoExportacao.FieldsName.TipoDocumentoId, "Tipo do Documento", new EditText { DataType = BoDataType.dt_SHORT_NUMBER }, 0, 7);

            _grid.SetBounds(8, 220, 864, 220);
            _grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _cmdOk.SetBounds(8, 450, 75, 23);
            _cmdOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            var cmdCancel = new Nampula.UI.Button { Text = "Cancelar", Location = new Point(89, 450), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { _grid, _cmdOk, cmdCancel });
            CancelButton = cmdCancel;
            ClientSize = new Size(880, 482);
            _cmdOk.Click += CmdOkClick;

            if (_declaracao.Id == 0 && _declaracao.EntidadeId == 0 && bplId > 0)
                _declaracao.EntidadeId = bplId;
            _binds.FillControls(_declaracao);
            _grid.DataSource = _declaracao.Itens;
            _view.FormatGrid(new DeclaracaoExportacaoItens().Collumns);
            _view.SetAllEditable(false);
            _view.SetEditable(s_camposEditaveis.ToList(), true);
            _view.CellValueChanged += (s, e) => UpdateFormMode(_cmdOk, BoFormMode.fm_UPDATE_MODE);
            _binds.OnChangeValue((s, e) => UpdateFormMode(_cmdOk, BoFormMode.fm_UPDATE_MODE));
            UpdateFormMode(_cmdOk, _declaracao.Id == 0 ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_OK_MODE);
        }

        private void Adicionar(string campo, string rotulo, Control controle, int coluna, int linha)
        {
            var x = 8 + coluna * 440;
            var y = 8 + linha * 26;
            controle.SetBounds(x + 170, y, 250, 20);
            Controls.Add(new StaticText { Text = rotulo, Location = new Point(x, y + 3), Size = new Size(165, 14), LinkedTo = controle });
            Controls.Add(controle);
            _binds.Add(campo, controle);
        }

        private void CmdOkClick(object sender, EventArgs e)
        {
            try
            {
                if (FormMode != BoFormMode.fm_OK_MODE)
                {
                    _view.CloseEditor();
                    _binds.FillClass(_declaracao);
                    if (_declaracao.EntidadeId == 0)
                        throw new Exception("Informe a entidade da declaração de exportação.");
                    _declaracao.DBName = DBTaxOne.Instance.DataBaseName;
                    _declaracao.FillClass = true;
                    _isUpdate = true;
                    if (!_doDocumento)
                    {
                        if (_declaracao.Id == 0)
                            _declaracao.Add();
                        else
                            _declaracao.Update();
                    }
                    else if (_declaracao.StateRecord == eState.Unchanged)
                    {
                        _declaracao.SetModifyState();
                    }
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
