using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using InvoiceOne.DI;
using InvoiceOne.DI.Settings;
using InvoiceOne.Tests.Infra;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.General;
using Xunit;
using static InvoiceOne.Tests.UI.AddOnDeTeste;

namespace InvoiceOne.Tests.UI
{
    // As telas de Configuração do add-on, abertas do seu menu e usadas como o usuário faz.
    public class TelasDeConfiguracaoTests
    {
        private const string Raiz = "TaxPlus NF-e / NFC-e";

        // Edita a célula como o usuário: posiciona, digita e sai da edição.
        private static void Celula(GridView view, int linha, string campo, string valor)
        {
            var grade = view.GridControl.InnerGrid;
            var coluna = grade.Columns.Cast<DataGridViewColumn>().First(c => ((DevExpress.XtraGrid.Columns.GridColumn)c.Tag).FieldName == campo);
            grade.CurrentCell = grade.Rows[linha].Cells[coluna.Index];
            grade.BeginEdit(true);
            grade.EditingControl.Text = valor;
            grade.EndEdit();
        }

        [Fact]
        public void ParametrosGeraisMarcaEmpresaSemTipoDeEnderecoComOsValoresPadrao()
        {
            EmpresaDeTeste.Obter();
            Assert.Contains(DBTaxOne.GetAll<AddressType>(), t => t.Name == "Rua");
            // uma filial cadastrada sem tipo de endereço
            var entidade = DBTaxOne.CreateObject<Entidade>();
            entidade.RazaoSocial = "FILIAL SEM TIPO DE ENDERECO LTDA";
            entidade.CompanyDb = BancoDeTeste.CompanyDb;
            entidade.Add();
            // a tela lista as empresas ao abrir: uma aberta antes (por outro teste) não tem a filial
            Na(() => Application.OpenForms.OfType<InvoiceOne.UI.Settings.SettingForm>().ToList().ForEach(f => f.Close()));
            var antes = Mensagens.Count;
            Menu(Raiz, "Configuração", "Parâmetros Gerais");
            var tela = Tela<InvoiceOne.UI.Settings.SettingForm>();
            var combos = Na(() =>
            {
                var grade = Campo<GridView>(tela, "viewCompany").GridControl.InnerGrid;
                var linha = Enumerable.Range(0, grade.Rows.Count).Single(i => Convert.ToInt32(Campo<GridView>(tela, "viewCompany").GetRowCellValue(i, "Id")) == entidade.ID);
                grade.CurrentCell = grade.Rows[linha].Cells[0];
                grade.BeginEdit(true);
                ((DataGridViewCheckBoxCell)grade.CurrentCell).EditingCellFormattedValue = true;
                grade.NotifyCurrentCellDirty(true);
                grade.EndEdit();
                return new[] { "cboEnviroment", "cboTaxRegime", "tipoEmissaoCombo", "tipoLayoutCombo", "servicosCombo" }
                    .Select(c => Campo<Nampula.UI.ComboBox>(tela, c).Selected?.Value).ToList();
            });
            Assert.Empty(Mensagens.Skip(antes));
            Assert.DoesNotContain(null, combos);
            Assert.Equal(ProcessEnviromentEnum.Ratification, combos[0]);
            // a fila e as pastas ficam nas abas da empresa
            Assert.True(Na(() => Campo<Control>(tela, "servicosCombo").Parent == Campo<Control>(tela, "tblConfCompany")
                && Campo<Control>(tela, "txtPathToDanfe").Parent == Campo<Control>(tela, "directoryPage")));
            Na(() => tela.Close());
        }

        [Fact]
        public void RelacaoCstCsosnGravaUmaLinhaNova()
        {
            EmpresaDeTeste.Obter();
            Menu(Raiz, "Configuração", "Relação CST Para CSOSN");
            var tela = Tela<InvoiceOne.UI.Settings.RelationCstCsosnForm>();
            var antes = Mensagens.Count;
            Na(() =>
            {
                var view = Campo<GridView>(tela, "viewCsosn");
                view.GridControl.ContextMenuStrip.Items[0].PerformClick();
                var linha = view.RowCount - 1;
                Celula(view, linha, "SourceId", "1");
                Celula(view, linha, "CstSuffix", "41");
                Celula(view, linha, "CsosnSuffix", "400");
                Celula(view, linha, "CsonCfop", "5949");
            });
            Na(() => Clicar(tela, "cmdOK"));
            Esperar(() => Mensagens.Skip(antes).Any(m => m.Contains("sucesso")), 20);
            Assert.Contains(DBInvOne.GetAll<SettingRelationCstCsosn>(), r => r.CstSuffix == "41" && r.CsosnSuffix == "400");
            Na(() => tela.Close());
        }

        [Fact]
        public void CargaIbptLeOCsvNoLeiauteDoIbpt()
        {
            var arquivo = Path.GetTempFileName();
            File.WriteAllText(arquivo, "codigo;ex;tipo;descricao;nacionalfederal;importadosfederal;estadual;municipal;vigenciainicio;vigenciafim;chave;versao;fonte\n" +
                "22021000;;0;\"Águas; minerais\";13,45;15,45;18,00;0,00;01/01/2026;31/12/2026;A1B2C3;26.1.A;IBPT/empresometro.com.br\n");
            var tabela = new InvoiceOne.UI.Settings.Excel.ImportadorCargaTribIbpt().LerArquivoCsvCargaIbpt(arquivo);
            File.Delete(arquivo);
            Assert.Equal(13, tabela.Columns.Count);
            Assert.Equal("Águas; minerais", tabela.Rows[0]["descricao"]);
            Assert.Equal(DBNull.Value, tabela.Rows[0]["ex"]);
        }
    }
}
