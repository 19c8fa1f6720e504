using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using Nampula.UI;
using DataGrid = Nampula.UI.DataGrid;
using Nampula.UI.Helpers.Extentions;
using TaxOne.DI;
using TaxOne.DI.DeclaracaoExportacoes;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace TaxOne.UI.DeclaracaoExportacoes
{
    /// <summary>As declarações de exportação do TaxOne: uma lista para incluir uma ou abrir uma para alterá-la.</summary>
    public class frmDeclaracaoExportacaoLista : Nampula.UI.Form
    {
        private readonly DataGrid _grid = new DataGrid();
        private readonly GridView _view;

        public frmDeclaracaoExportacaoLista()
        {
            Text = "Declaração de Exportação";
            _view = new GridView(_grid);
            _grid.MainView = _view;
            _view.OptionsBehavior.Editable = false;
            _grid.SetBounds(8, 8, 864, 430);
            _grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            var cmdNovo = new Nampula.UI.Button { Text = "Novo", Location = new Point(8, 446), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            var cmdEditar = new Nampula.UI.Button { Text = "Editar", Location = new Point(89, 446), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            var cmdFechar = new Nampula.UI.Button { Text = "Fechar", Location = new Point(797, 446), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Controls.AddRange(new Control[] { _grid, cmdNovo, cmdEditar, cmdFechar });
            ClientSize = new Size(880, 478);
            cmdNovo.Click += (s, e) => Abrir(DBTaxOne.CreateObject<DeclaracaoExportacao>());
            cmdEditar.Click += (s, e) => Editar();
            _view.DoubleClick += (s, e) => Editar();
            cmdFechar.Click += (s, e) => Close();
            Preencher();
        }

        private void Preencher()
        {
            _grid.DataSource = DBTaxOne.GetData<DeclaracaoExportacao>();
            _view.FormatGrid(new DeclaracaoExportacao().Collumns,
                DBTaxOne.Instance.CreateFormatGridParam<Entidade>(DeclaracaoExportacao.FieldsName.EntidadeId, Entidade.FieldsName.ID, Entidade.FieldsName.RazaoSocial));
            _view.BestFitColumns();
        }

        private void Editar()
        {
            try
            {
                var linha = _view.GetFocusedDataRow() ?? throw new Exception("Não há linhas selecionadas.");
                Abrir(DBTaxOne.GetByKey<DeclaracaoExportacao>(linha[DeclaracaoExportacao.FieldsName.Id].To<int>(), "Declaração de Exportação"));
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        private void Abrir(DeclaracaoExportacao declaracao)
        {
            try
            {
                using (var form = new frmDeclaracaoExportacao(declaracao, false, 0))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                        Preencher();
                }
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
    }
}
