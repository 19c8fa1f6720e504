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

        // Clica, como o usuário, no indicador (o cabeçalho à esquerda) da linha da grade.
        private static void CliqueNoIndicador(GridView view, int linha)
        {
            var grade = view.GridControl.InnerGrid;
            var indicador = grade.GetCellDisplayRectangle(-1, linha, false);
            var clique = new MouseEventArgs(MouseButtons.Left, 1, indicador.X + 4, indicador.Y + 4, 0);
            foreach (var evento in new[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
                typeof(DataGridView).GetMethod(evento, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grade, new object[] { clique });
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
            // a grade de impressão aceita uma linha editada célula a célula
            var impressora = Na(() =>
            {
                Clicar(tela, "AddConfigImpressaoBtn");
                var view = Campo<GridView>(tela, "ImpressaoView");
                Celula(view, 0, "NomeImpressora", "PDF");
                Celula(view, 0, "QuantidadePagina", "2");
                return view.GetRow(0) as InvoiceOne.DI.Impressao.Impressora.ConfiguracaoDeImpressao;
            });
            Assert.Equal(new object[] { "PDF", 2, entidade.ID }, new object[] { impressora.NomeImpressora, impressora.QuantidadePagina, impressora.IdCompania });
            Na(() => tela.Close());
        }

        // Clica o botão que abre o diálogo T (o clique fica na fila da janela) e devolve o diálogo aberto.
        private static T Abrir<T>(Form tela, string botao) where T : Form
        {
            Na(() => tela.BeginInvoke(new Action(() => Clicar(tela, botao))));
            Esperar(() => Tela<T>() != null, 20);
            return Tela<T>();
        }

        // Clica o OK do diálogo, que fica à vista, e espera que ele seja descartado.
        private static void Ok(Form dialogo)
        {
            var ok = Na(() => dialogo.Controls.OfType<Button>().Single(b => b.Text == "OK"));
            Assert.True(Na(() => dialogo.ClientRectangle.Contains(ok.Bounds)));
            Na(() => ok.PerformClick());
            Esperar(() => dialogo.IsDisposed, 20);
        }

        [Fact]
        public void ResumoNfeGravaOsStatusEOEmailERemoveALinhaEscolhidaPeloIndicador()
        {
            var empresa = EmpresaDeTeste.Obter();
            Menu(Raiz, "Configuração", "Parâmetros Gerais");
            var parametros = Tela<InvoiceOne.UI.Settings.SettingForm>();
            Na(() =>
            {
                var view = Campo<GridView>(parametros, "viewCompany");
                view.FocusedRowHandle = Enumerable.Range(0, view.RowCount).Single(i => Convert.ToInt32(view.GetRowCellValue(i, "Id")) == empresa.CompanyId);
            });
            // "Resumo Nfe" (aba Other 5), e nele o Novo dos status: a lista oferece os status que ainda não estão no resumo
            var resumo = Abrir<InvoiceOne.UI.Settings.Resumo.ConfiguracaoDoResumoNfe>(parametros, "resumoNfeBtn");
            // o Novo e o Remover de cada grade, ancorados à direita nos painéis do SpliContainer, ficam na janela
            Esperar(() => Na(() => resumo.Visible));
            Assert.Empty(Na(() => new[] { "novoBtn", "removerBtn", "novoStatusBtn", "removerStatusBtn" }.Select(b => Campo<Control>(resumo, b))
                .Where(b => !resumo.RectangleToScreen(resumo.ClientRectangle).Contains(b.RectangleToScreen(b.ClientRectangle))).Select(b => b.Name).ToList()));
            Func<System.Collections.Generic.List<int>> noResumo = () => DBInvOne.GetAll<StatusDoResumo>().Where(s => s.CompanyId == empresa.CompanyId).Select(s => s.StatusId).ToList();
            var foraDoResumo = DBInvOne.GetAll<InvoiceOne.DI.Processes.ProcessStatus>().Select(s => Convert.ToInt32(s.ID)).Except(noResumo()).ToList();
            var lista = Abrir<InvoiceOne.UI.Settings.Resumo.ListaDeStatusNfeForm>(resumo, "novoStatusBtn");
            var oferecidos = Na(() =>
            {
                var itens = Campo<CheckedListBox>(lista, "lstStatus");
                var ids = itens.Items.Cast<object>().Select(i => Convert.ToInt32(i.ToString().Split(' ')[0])).ToList();
                itens.SetItemChecked(ids.IndexOf(4), true);
                itens.SetItemChecked(ids.IndexOf(10), true);
                return ids;
            });
            Assert.Equal(foraDoResumo, oferecidos);
            Ok(lista);
            // um e-mail, e um vazio, que a tela recusa
            var antes = Mensagens.Count;
            foreach (var texto in new[] { "diretoria@empresateste.com.br", "" })
            {
                var email = Abrir<InvoiceOne.UI.Settings.Resumo.InfoEmailForm>(resumo, "novoBtn");
                Na(() => Campo<Control>(email, "txtEmail").Text = texto);
                Ok(email);
            }
            Esperar(() => Mensagens.Skip(antes).Any(m => m.Contains("E-mail não informado!")), 20);
            // um segundo e-mail, e o status 10, escolhidos pelo indicador da linha: o Remover tira esses, não a linha que tinha o foco
            var errado = Abrir<InvoiceOne.UI.Settings.Resumo.InfoEmailForm>(resumo, "novoBtn");
            Na(() => Campo<Control>(errado, "txtEmail").Text = "errado@empresateste.com.br");
            Ok(errado);
            foreach (var (grade, remover) in new[] { ("viewEmail", "removerBtn"), ("viewStatus", "removerStatusBtn") })
            {
                var view = Campo<GridView>(resumo, grade);
                var linhas = Na(() =>
                {
                    view.FocusedRowHandle = 0;
                    CliqueNoIndicador(view, view.RowCount - 1);
                    return view.RowCount;
                });
                Na(() => Clicar(resumo, remover));
                Esperar(() => view.RowCount == linhas - 1, 20);
            }
            Na(() => Clicar(resumo, "cmdOk"));
            Assert.Contains(4, noResumo());
            Assert.DoesNotContain(10, noResumo());
            var emails = DBInvOne.GetAll<EmailDoResumo>().Where(e => e.CompanyId == empresa.CompanyId).Select(e => e.Email).ToList();
            Assert.Contains("diretoria@empresateste.com.br", emails);
            Assert.DoesNotContain("errado@empresateste.com.br", emails);
            Na(() => resumo.Close());
            Na(() => parametros.Close());
        }

        // "Adicionar linha" no menu da grade da Relação CST Para CSOSN e a linha nova preenchida (origem 1, CFOP 5949).
        private static void NovaLinhaCstCsosn(GridView view, string cst, string csosn)
        {
            view.GridControl.ContextMenuStrip.Items[0].PerformClick();
            var linha = view.RowCount - 1;
            Celula(view, linha, "SourceId", "1");
            Celula(view, linha, "CstSuffix", cst);
            Celula(view, linha, "CsosnSuffix", csosn);
            Celula(view, linha, "CsonCfop", "5949");
        }

        [Fact]
        public void RelacaoCstCsosnGravaUmaLinhaNova()
        {
            EmpresaDeTeste.Obter();
            Menu(Raiz, "Configuração", "Relação CST Para CSOSN");
            var tela = Tela<InvoiceOne.UI.Settings.RelationCstCsosnForm>();
            var antes = Mensagens.Count;
            Na(() => NovaLinhaCstCsosn(Campo<GridView>(tela, "viewCsosn"), "41", "400"));
            Na(() => Clicar(tela, "cmdOK"));
            Esperar(() => Mensagens.Skip(antes).Any(m => m.Contains("sucesso")), 20);
            Assert.Contains(DBInvOne.GetAll<SettingRelationCstCsosn>(), r => r.CstSuffix == "41" && r.CsosnSuffix == "400");
            Na(() => tela.Close());
        }

        // Uma linha que falha na validação ao gravar não descarta as outras linhas editadas: corrigida, as duas são gravadas.
        [Fact]
        public void RelacaoCstCsosnComUmaLinhaInvalidaMantemAsOutrasEdicoes()
        {
            EmpresaDeTeste.Obter();
            Menu(Raiz, "Configuração", "Relação CST Para CSOSN");
            var tela = Tela<InvoiceOne.UI.Settings.RelationCstCsosnForm>();
            var view = Na(() => Campo<GridView>(tela, "viewCsosn"));
            Na(() =>
            {
                NovaLinhaCstCsosn(view, "60", "500");
                NovaLinhaCstCsosn(view, "70", "90");
            });
            Func<int> linhas60 = () => Na(() => ((System.Collections.IList)view.GridControl.DataSource).Cast<SettingRelationCstCsosn>().Count(r => r.CstSuffix == "60"));
            // o CSOSN de dois dígitos e depois a linha igual à do CST 60 são recusados
            Na(() => Clicar(tela, "cmdOK"));
            Assert.Equal(1, linhas60());
            Na(() => { Celula(view, view.RowCount - 1, "CsosnSuffix", "900"); Celula(view, view.RowCount - 1, "CstSuffix", "60"); });
            Na(() => Clicar(tela, "cmdOK"));
            Assert.Equal(2, linhas60());
            var antes = Mensagens.Count;
            Na(() => Celula(view, view.RowCount - 1, "CstSuffix", "70"));
            Na(() => Clicar(tela, "cmdOK"));
            Esperar(() => Mensagens.Skip(antes).Any(m => m.Contains("sucesso")), 20);
            Assert.Contains(DBInvOne.GetAll<SettingRelationCstCsosn>(), r => r.CstSuffix == "60" && r.CsosnSuffix == "500");
            Assert.Contains(DBInvOne.GetAll<SettingRelationCstCsosn>(), r => r.CstSuffix == "70" && r.CsosnSuffix == "900");
            Na(() => tela.Close());
        }

        // Uma linha gravada e depois removida da grade ("Remover linha") sai do banco ao gravar.
        [Fact]
        public void RelacaoCstCsosnRemoveUmaLinhaGravada()
        {
            EmpresaDeTeste.Obter();
            Menu(Raiz, "Configuração", "Relação CST Para CSOSN");
            var tela = Tela<InvoiceOne.UI.Settings.RelationCstCsosnForm>();
            var view = Na(() => Campo<GridView>(tela, "viewCsosn"));
            Na(() => NovaLinhaCstCsosn(view, "80", "800"));
            var antes = Mensagens.Count;
            Na(() => Clicar(tela, "cmdOK"));
            Esperar(() => Mensagens.Skip(antes).Any(m => m.Contains("sucesso")), 20);
            Assert.Contains(DBInvOne.GetAll<SettingRelationCstCsosn>(), r => r.CstSuffix == "80");
            Na(() =>
            {
                view.FocusedRowHandle = Enumerable.Range(0, view.RowCount).Single(i => Convert.ToString(view.GetRowCellValue(i, "CstSuffix")) == "80");
                view.GridControl.ContextMenuStrip.Items[1].PerformClick();
            });
            antes = Mensagens.Count;
            Na(() => Clicar(tela, "cmdOK"));
            Esperar(() => Mensagens.Skip(antes).Any(m => m.Contains("sucesso")), 20);
            Assert.DoesNotContain(DBInvOne.GetAll<SettingRelationCstCsosn>(), r => r.CstSuffix == "80");
            Na(() => tela.Close());
        }

        [Fact]
        public void BeneficioFiscalPorUfGravaUmBeneficioNovo()
        {
            EmpresaDeTeste.Obter();
            Menu(Raiz, "Configuração", "Código do Benefício Fiscal por UF");
            var lista = Tela<InvoiceOne.UI.Settings.BeneficioFiscal.BeneficioFiscalListaForm>();
            // "Novo" abre a tela do benefício como diálogo: o clique fica na fila da janela
            var beneficio = Abrir<InvoiceOne.UI.Settings.BeneficioFiscal.BeneficioFiscalPorGrupoForm>(lista, "cmdNovo");
            // a pesquisa de UF lista os estados da empresa SAP (OCST, como sap-company.sql a cria); o usuário escolhe SP
            var ufs = Escolher(beneficio, "ufEditName", "Code", "SP");
            Assert.Contains("RJ", ufs);
            Na(() =>
            {
                // o grupo de itens padrão da empresa SAP (OITB)
                Digitar(beneficio, "grupoItemEdit", 100);
                foreach (var campo in new[] { "txtCodigoBenFiscalUf=SP810001", "cstEdit=20", "vigenciaEdit=01/01/2026" })
                    Campo<DevExpress.XtraEditors.BaseEdit>(beneficio, campo.Split('=')[0]).EditValue = campo.Split('=')[1];
                Clicar(beneficio, "btnOk");
            });
            Assert.Equal("Itens", Na(() => Campo<DevExpress.XtraEditors.BaseEdit>(beneficio, "grupoItemNomeEdit").EditValue));
            Assert.Contains(DBInvOne.GetAll<BeneficioFiscalGrupo>(), b => b.GrupoItem == 100 && b.CodBeneficio == "SP810001" && b.Uf == "SP");
            Na(() => beneficio.Close());
            Na(() => lista.Close());
        }

        // Abre a pesquisa do botão do campo, escolhe a linha cuja coluna tem o valor e devolve os valores que a lista mostrava nessa coluna.
        private static System.Collections.Generic.List<string> Escolher(Form tela, string campo, string coluna, string valor)
        {
            // a lista é um diálogo: quem escolhe a linha é o teste, não o respondedor
            OutroPrograma = true;
            try
            {
                Na(() => tela.BeginInvoke(new Action(() =>
                {
                    var botao = Campo<DevExpress.XtraEditors.ButtonEdit>(tela, campo);
                    botao.PerformClick(botao.Properties.Buttons[0]);
                })));
                Esperar(() => Tela<Nampula.UI.Helpers.ChooseFromListForm>() != null, 20);
                var pesquisa = Tela<Nampula.UI.Helpers.ChooseFromListForm>();
                var escolhidos = Na(() =>
                {
                    var view = Campo<GridView>(pesquisa, "_view");
                    var valores = Enumerable.Range(0, view.RowCount).Select(i => Convert.ToString(view.GetRowCellValue(i, coluna))).ToList();
                    view.FocusedRowHandle = valores.IndexOf(valor);
                    ((Button)pesquisa.AcceptButton).PerformClick();
                    return valores;
                });
                // a tela preenche os campos com a linha escolhida ao voltar da lista e só então a descarta: espera-se isso, como o usuário espera a lista sumir
                Esperar(() => pesquisa.IsDisposed, 20);
                return escolhidos;
            }
            finally
            {
                OutroPrograma = false;
            }
        }

        [Fact]
        public void AliquotaPorNcmGravaONcmEscolhidoNaPesquisa()
        {
            EmpresaDeTeste.Obter();
            Menu(Raiz, "Configuração", "Reforma Tributária", "Configurações de Alíquotas");
            var tipos = Tela<InvoiceOne.UI.Settings.DeterminacaoCclass.ListaAliquotaForm>();
            // "Editar" abre as alíquotas do tipo focado (2, Padrão), e "Novo" na aba NCM a alíquota nova, cada uma como diálogo
            Na(() =>
            {
                var view = Campo<GridView>(tipos, "viewAliquotas");
                view.FocusedRowHandle = Enumerable.Range(0, view.RowCount).Single(i => Convert.ToInt32(view.GetRowCellValue(i, "Id")) == 2);
            });
            var aliquotas = Abrir<InvoiceOne.UI.Settings.DeterminacaoCclass.AliquotasForm>(tipos, "editarBtn");
            Na(() => Campo<Nampula.UI.TabControl>(aliquotas, "aliquotaTab").SelectedTabPage = Campo<DevExpress.XtraTab.XtraTabPage>(aliquotas, "aliquotaNcmPag"));
            var nova = Abrir<InvoiceOne.UI.Settings.DeterminacaoCclass.NovaAliquotaForm>(aliquotas, "novoBtn");
            Escolher(nova, "ncmEdit", "NcmCode", "84713012");
            Assert.Equal("84713012", Na(() => Campo<DevExpress.XtraEditors.BaseEdit>(nova, "txtNcm").EditValue));
            Na(() =>
            {
                Campo<DevExpress.XtraEditors.BaseEdit>(nova, "inicioVigenciaEdit").EditValue = new DateTime(2027, 1, 1);
                Campo<DevExpress.XtraEditors.BaseEdit>(nova, "aliquotaCbsEdit").EditValue = "0,9";
                Clicar(nova, "btnOk");
            });
            Assert.Contains(DBInvOne.GetAll<InvoiceOne.DI.Processes.DeterminacaoCclass.AliquotaNcm>(), a => a.TipoAliquotaId == 2 && a.NcmCode == "84713012");
            Na(() => nova.Close());
            Na(() => aliquotas.Close());
            Na(() => tipos.Close());
        }

        [Fact]
        public void CargaIbptImportaOCsvDoIbptComAsVigenciasEmDiaMesAno()
        {
            EmpresaDeTeste.Obter();
            // o arquivo do IBPT de SP (a UF vem do nome), com as datas em dia/mês/ano
            var arquivo = Path.Combine(Path.GetTempPath(), "TabelaIBPTaxSP26.1.A.csv");
            File.WriteAllText(arquivo, "codigo;ex;tipo;descricao;nacionalfederal;importadosfederal;estadual;municipal;vigenciainicio;vigenciafim;chave;versao;fonte\n" +
                "22021000;;0;\"Águas; minerais\";13,45;15,45;18,00;0,00;01/12/2026;15/01/2027;A1B2C3;26.1.A;IBPT/empresometro.com.br\n");
            var tela = ImportarNoIbpt(arquivo);
            // a pergunta "Deseja efetuar a importação" é respondida Sim e a importação corre em segundo plano
            Esperar(() => DBInvOne.GetAll<CargaTributariaIbpt>().Any(c => c.UF == "SP") && !Campo<System.ComponentModel.BackgroundWorker>(tela, "importExelWorker").IsBusy);
            File.Delete(arquivo);
            var carga = DBInvOne.GetAll<CargaTributariaIbpt>().Single(c => c.UF == "SP");
            Assert.Equal(new object[] { 22021000, "Águas; minerais", new DateTime(2026, 12, 1), new DateTime(2027, 1, 15) },
                new object[] { carga.Codigo, carga.Descricao, carga.VigenciaInicio, carga.VigenciaFim });
            Na(() => tela.Close());
        }

        // Uma planilha que não se lê (só três colunas) deixa a importação falhar: a tela mostra o erro e não o sucesso.
        [Fact]
        public void CargaIbptComPlanilhaQueFalhaMostraOErroENaoOSucesso()
        {
            EmpresaDeTeste.Obter();
            var arquivo = Path.Combine(Path.GetTempPath(), "TabelaIBPTaxRJ26.1.A.csv");
            File.WriteAllText(arquivo, "codigo;ex;tipo\n22021000;;0\n");
            // as mensagens de outra tela já respondidas, as desta importação são as que vêm depois
            Esperar(() => !Application.OpenForms.Cast<Form>().Any(f => f.Modal));
            var antes = Mensagens.Count;
            var tela = ImportarNoIbpt(arquivo);
            Func<string[]> novas = () => { lock (Mensagens) return Mensagens.Skip(antes).ToArray(); };
            Esperar(() => !Campo<System.ComponentModel.BackgroundWorker>(tela, "importExelWorker").IsBusy
                && novas().Any(m => m.Contains("Index was outside") || m.Contains("Processo de importação foi finalizado")));
            File.Delete(arquivo);
            Assert.DoesNotContain(novas(), m => m.Contains("Processo de importação foi finalizado"));
            Assert.Contains(novas(), m => m.Contains("Index was outside"));
            Na(() => Application.OpenForms.OfType<InvoiceOne.UI.Services.StatusDoProgressoForm>().ToList().ForEach(f => f.Close()));
            Na(() => tela.Close());
        }

        // Matriz e filial (mesma raiz de CNPJ) com DANFe customizado e a opção de aplicar às filiais, abertas pela primeira vez
        // (a tela cria os layouts padrão); a filial tem também um layout só dela.
        [Fact]
        public void DanfeCustomizadoDefineOPadraoNaMatrizENasFiliais()
        {
            EmpresaDeTeste.Obter();
            // uma entidade sem configuração antes: o id da configuração da empresa não é o da entidade
            DBTaxOne.CreateObject<Entidade>().Add();
            var ids = new[] { "55444333000101", "55444333000282" }.Select(cnpj =>
            {
                var entidade = DBTaxOne.CreateObject<Entidade>();
                entidade.RazaoSocial = "DANFE " + cnpj;
                entidade.CNPJ = cnpj;
                entidade.CompanyDb = BancoDeTeste.CompanyDb;
                entidade.Add();
                var empresa = DBInvOne.CreateObject<SettingCompany>();
                empresa.CompanyId = entidade.ID;
                empresa.CompanyDb = BancoDeTeste.CompanyDb;
                empresa.UsarDanfeCustomizado = true;
                empresa.AtualizarDanfeCustomizadoParaFiliais = true;
                empresa.Add();
                return entidade.ID;
            }).ToList();
            Menu(Raiz, "Configuração", "DANFe Customizado");
            var tela = Tela<InvoiceOne.UI.Settings.DanfeCustomizado.DanfeCustomizadoForm>();
            var proprio = DBInvOne.CreateObject<LayoutImpressao>();
            proprio.EntidadeId = ids[1];
            proprio.Nome = proprio.NomeArquivo = "proprio.frx";
            proprio.Modelo = "55";
            proprio.DataAdicao = DateTime.Now;
            proprio.Add();
            var layouts = Campo<GridView>(tela, "gridViewLayouts");
            Func<int, string, bool> padrao = (id, arquivo) => Na(() =>
            {
                var entidades = Campo<GridView>(tela, "gridViewEntidades");
                entidades.FocusedRowHandle = Enumerable.Range(0, entidades.RowCount).Single(i => Convert.ToInt32(entidades.GetRowCellValue(i, "ID")) == id);
                layouts.FocusedRowHandle = Enumerable.Range(0, layouts.RowCount).Single(i => (string)layouts.GetRowCellValue(i, "NomeArquivo") == arquivo);
                // a grade mostra só o nome e o arquivo, e o nome de um layout original não se edita
                var formatada = layouts.VisibleColumns.Select(c => c.FieldName).SequenceEqual(new[] { "Nome", "NomeArquivo" })
                    && layouts.Columns["Nome"].OptionsColumn.AllowEdit == (arquivo == "proprio.frx");
                Clicar(tela, "buttonDefinirComoPadrao");
                return formatada;
            });
            Func<int, string> padraoDe = id => string.Join(",", DBInvOne.GetAll<LayoutImpressao>()
                .Where(l => l.EntidadeId == id && l.Modelo == "55" && l.Padrao).Select(l => l.NomeArquivo));
            Assert.True(padrao(ids[0], "danfe_nfe400_paisagem_simples_v001.frx"));
            Assert.Equal(new[] { "danfe_nfe400_paisagem_simples_v001.frx", "danfe_nfe400_paisagem_simples_v001.frx" }, ids.Select(padraoDe));
            // o layout que a matriz não tem muda só o padrão da filial
            Assert.True(padrao(ids[1], "proprio.frx"));
            Assert.Equal(new[] { "danfe_nfe400_paisagem_simples_v001.frx", "proprio.frx" }, ids.Select(padraoDe));
            Na(() => tela.Close());
            // as telas dos outros testes seguem com a empresa de teste como a única do SBO_TESTE
            BancoDeTeste.Sql($"DELETE FROM \"DBInvOne\".\"SettingCompany\" WHERE \"CompanyId\" IN ({string.Join(",", ids)})");
            BancoDeTeste.Sql($"DELETE FROM \"SBO_TaxOne\".\"Entidade\" WHERE \"ID\" IN ({string.Join(",", ids)})");
        }

        // Sem empresa na lista (filtrada por um código sem DANFe customizado), o Log e a importação avisam e a tela segue aberta.
        [Fact]
        public void DanfeCustomizadoSemEmpresaAvisaNoLogENaImportacao()
        {
            EmpresaDeTeste.Obter();
            Menu(Raiz, "Configuração", "DANFe Customizado");
            var tela = Tela<InvoiceOne.UI.Settings.DanfeCustomizado.DanfeCustomizadoForm>();
            var antes = Mensagens.Count;
            Na(() => Campo<DevExpress.XtraEditors.BaseEdit>(tela, "editTextEmpresaId").EditValue = "999999");
            Na(() => Clicar(tela, "button1"));
            Na(() => Campo<Control>(tela, "buttonImportar").ContextMenuStrip.Items[0].PerformClick());
            Assert.Contains(Mensagens.Skip(antes), m => m.Contains("Nenhuma alteração encontrada"));
            Assert.Contains(Mensagens.Skip(antes), m => m.Contains("Nenhuma empresa selecionada."));
            Na(() => tela.Close());
        }

        // Abre a Carga Tributária (IBPT) e importa o arquivo: "Importar", no menu do botão Excel, pede o arquivo no
        // diálogo de abrir arquivo, onde o teste digita o caminho e abre.
        private static InvoiceOne.UI.Settings.CargaTributariaIbptForm ImportarNoIbpt(string arquivo)
        {
            Menu(Raiz, "Configuração", "Cadastro de Carga Tributária (IBPT)");
            var tela = Tela<InvoiceOne.UI.Settings.CargaTributariaIbptForm>();
            OutroPrograma = true;
            try
            {
                Na(() => tela.BeginInvoke(new Action(() => Campo<Control>(tela, "btnExcel").ContextMenuStrip.Items[0].PerformClick())));
                Func<Form> dialogo = () => Application.OpenForms.Cast<Form>().SingleOrDefault(f => f.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm");
                Esperar(() => dialogo() != null, 20);
                Na(() =>
                {
                    dialogo().Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = arquivo;
                    ((Button)dialogo().AcceptButton).PerformClick();
                });
            }
            finally
            {
                OutroPrograma = false;
            }
            return tela;
        }
    }
}
