using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTab;

namespace InvoiceOne.UI.Settings
{
    // O leiaute da tela de parâmetros gerais. Seus ~370 controles são os campos da região "Controles"; eles
    // são criados aqui na ordem de declaração, que é a ordem das abas a que pertencem: cada controle vai
    // na aba declarada antes dele, um por linha (um rótulo ao lado do seu campo), em colunas.
    public partial class SettingForm
    {
        private static readonly string[] s_sufixos = { "CheckBox", "Checkbox", "checkBox", "Check", "Chck", "Chk", "Btn", "Button", "Static", "Str", "Lbl", "Edit", "Combo", "ComboBox", "Tex", "Text", "Page", "Tab" };
        private static readonly string[] s_prefixos = { "chck", "chk", "chs", "lbl", "cmd", "txt", "cbo", "btn", "check", "tbl", "tbp", "tab" };

        // Controles declarados entre os de outra aba: a aba a que pertencem
        private static readonly Dictionary<string, string> s_abaDe = new[]
        {
            "staticText1", "txtPathToDanfe", "chsPathToDanfe", "pathToDanfeButton", "pathToNfeImportStatic", "pathToNfeImportEdit",
            "pathToSefazButton", "pathToSefazStatic", "pathToSefazEdit", "pathToViewXmlButton", "pathToViewXmlStatic", "pathToViewXmlEdit",
            "staticText3", "pathExportacaoLoteDanfeEdit", "chsPathToDanfeLote"
        }.ToDictionary(n => n, n => "directoryPage").Concat(new Dictionary<string, string> { { "servicosStatic", "tblConfCompany" }, { "servicosCombo", "tblConfCompany" } })
            .ToDictionary(p => p.Key, p => p.Value);

        private void InitializeComponent()
        {
            components = new Container();
            SuspendLayout();
            var pages = new List<KeyValuePair<XtraTabPage, List<Control>>>();
            Nampula.UI.DataGrid ultimoGrid = null;
            foreach (var campo in GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(f => f.DeclaringType == typeof(SettingForm)).OrderBy(f => f.MetadataToken))
            {
                if (campo.FieldType == typeof(GridView))
                {
                    var view = new GridView(ultimoGrid);
                    ultimoGrid.MainView = view;
                    campo.SetValue(this, view);
                    continue;
                }
                if (campo.FieldType == typeof(DevExpress.XtraGrid.Columns.GridColumn))
                {
                    campo.SetValue(this, new DevExpress.XtraGrid.Columns.GridColumn { Name = campo.Name });
                    continue;
                }
                if (!typeof(Control).IsAssignableFrom(campo.FieldType))
                    continue;
                var controle = (Control)Activator.CreateInstance(campo.FieldType);
                controle.Name = campo.Name;
                campo.SetValue(this, controle);
                if (controle is Nampula.UI.DataGrid grid)
                    ultimoGrid = grid;
                if (controle is XtraTabPage page)
                {
                    page.Text = Titulo(campo.Name);
                    page.AutoScroll = true;
                    pages.Add(new KeyValuePair<XtraTabPage, List<Control>>(page, new List<Control>()));
                    continue;
                }
                if (controle is Nampula.UI.TabControl)
                    continue;
                if (controle is Label || controle is System.Windows.Forms.CheckBox || controle is System.Windows.Forms.Button && !(controle is Nampula.UI.ChooseButton) && !(controle is Nampula.UI.LinkedButton))
                    controle.Text = Titulo(campo.Name);
                if (controle is Nampula.UI.ChooseButton && string.IsNullOrEmpty(controle.Text))
                    controle.Text = "...";
                if (controle is System.Windows.Forms.CheckBox check)
                    check.AutoSize = false;
                if (pages.Count > 0 && controle != cmdOk && controle != cmdCancel)
                    pages[pages.Count - 1].Value.Add(controle);
            }

            tabCompany.Text = "Empresas";
            tblCompanyEditData.Text = "Parâmetros da Empresa";
            directoryPage.Text = "Diretórios";
            tabSeqCodes.Text = "Sequências";
            ImpressaoTab.Text = "Impressão";
            tabEmailPage.Text = "E-mail";
            tabApiRest.Text = "API";
            tbpObsFisco.Text = "Observações do Fisco";
            reformaTribPage.Text = "Reforma Tributária";
            SmtpConfigTabPage.Text = "Servidor";
            ParamEmailTabPage.Text = "Parâmetros";
            ctlSetting.TabPages.Add(tabCompany);
            tblCompanyEdit.TabPages.AddRange(new[] { tblCompanyEditData, directoryPage, tabSeqCodes, ImpressaoTab });
            tblOutros.TabPages.AddRange(new[] { tblConfCompany, tblParams, other2Page, other3Page, tblConfEmissao, other4Page, tabEmailPage, tabApiRest, tbpObsFisco, other5Page, reformaTribPage, other6Page });
            EmailActiveTabPage.TabPages.AddRange(new[] { SmtpConfigTabPage, ParamEmailTabPage });
            tblOutros.Dock = DockStyle.Fill;
            tblCompanyEditData.Controls.Add(tblOutros);
            EmailActiveTabPage.Dock = DockStyle.Fill;
            tabEmailPage.Controls.Add(EmailActiveTabPage);
            // os diretórios e a fila declarados entre os controles de outras abas vão para a aba a que pertencem
            foreach (var page in pages)
                foreach (var controle in page.Value.Where(c => s_abaDe.ContainsKey(c.Name)).ToList())
                {
                    page.Value.Remove(controle);
                    pages.First(p => p.Key.Name == s_abaDe[controle.Name]).Value.Add(controle);
                }
            foreach (var page in pages)
            {
                var destino = page.Key == tabEmailPage ? SmtpConfigTabPage : page.Key;
                if (page.Key != tabCompany)
                    Dispor(destino, Agrupar(page.Value), destino.Controls.Count > 0 ? destino.Controls.Cast<Control>().Max(c => c.Bottom) + 8 : 8);
            }

            lblCompanies.Text = "Empresas (marque as que emitem NF-e / NFC-e)";
            lblCompanies.SetBounds(8, 8, 400, 16);
            grdCompany.SetBounds(8, 28, 920, 160);
            grdCompany.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cmdUpdateCompany.Text = "Atualizar Empresas";
            cmdUpdateCompany.SetBounds(8, 194, 150, 23);
            tblCompanyEdit.SetBounds(8, 224, 920, 400);
            tblCompanyEdit.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabCompany.Controls.AddRange(new Control[] { lblCompanies, grdCompany, cmdUpdateCompany, tblCompanyEdit });

            ctlSetting.SetBounds(8, 8, 944, 660);
            ctlSetting.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            cmdOk.SetBounds(8, 676, 75, 23);
            cmdOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            cmdCancel.Text = "Cancelar";
            cmdCancel.SetBounds(89, 676, 75, 23);
            cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            Controls.AddRange(new Control[] { ctlSetting, cmdOk, cmdCancel });
            ClientSize = new Size(960, 708);
            Text = "Parâmetros Gerais - TaxPlus NF-e / NFC-e";

            cmdOk.Click += CmdOkClick;
            cmdCancel.Click += CmdCancelClick;
            cmdUpdateCompany.Click += CmdUpdateCompanyClick;
            AddConfigImpressaoBtn.Click += AddConfigImpressaoBtn_Click;
            RemoverImpressaoBtn.Click += RemoverImpressaoBtn_Click;
            CanhotoDigitalTestButton.Click += CanhotoDigitalTestButton_Click;
            criarCamposVeiculosNovosButton.Click += CriarCamposVeiculosNovosButtonClick;
            emailCustomizadoBtn.Click += EmailCustomizadoBtn_Click;
            apiTestButton.Click += apiTestButton_Click;
            btnLog.Click += btnLog_Click;
            btnReplicarConfig.Click += btnReplicarConfig_Click;
            buttonCadastrarAtualizarEmpresa.Click += buttonCadastrarAtualizarEmpresa_Click;
            casasDecimaisFixasButton.Click += casasDecimaisFixas_Click;
            chsPathToDanfeLote.Click += chsPathToDanfeLote_Click;
            criarDiretorioPadroesButton.Click += criarDiretorioPadroes_Click;
            danfeSimplificadoChoose.Click += danfeSimplificadoChoose_Click;
            enviarComoZipStr.Click += enviarComoZipStr_Click;
            pdfComSenhaStr.Click += pdfComSenhaStr_Click;
            licenciamentoBtn.Click += licenciamentoBtn_Click;
            mailTestMailButton.Click += mailTestMailButton_Click;
            pathToViewXmlButton.Click += pathToViewXmlButton_Click;
            reformaFastLicensaBtn.Click += reformaFastLicensaBtn_Click;
            resumoNfeBtn.Click += resumoNfeBtn_Click;
            uploadWebClientSefazButton.Click += uploadWebClientSefazButton_Click;
            pathToViewXmlEdit.EditValueChanged += pathToViewXmlEdit_EditValueChanged;
            tipoLayoutCombo.SelectedValueChanged += tipoLayoutCombo_SelectedValueChanged;
            ConsiderarPrecoUnitarioSAPCheckBox.CheckedChanged += ConsiderarPrecoUnitarioSAPCheckBox_CheckedChanged;
            GerarCreditoPresumidoCheck.CheckedChanged += GerarCreditoPresumidoCheck_CheckedChanged;
            IsSendMailToCarrierCheckBox.CheckedChanged += IsSendMailToCarrierCheckBox_CheckedChanged;
            alterarStatusBoletoBankCheckBox.CheckedChanged += alterarStatusBoletoBankCheckBox_CheckedChanged;
            bloquearCancelamentoBankCheckBox.CheckedChanged += bloquearCancelamentoBankCheckBox_CheckedChanged;
            chckHabilitarImpressaoAuto.CheckedChanged += chckHabilitarImpressaoAuto_CheckedChanged;
            checkBoxUsarCanhotoDigital.CheckedChanged += checkBoxUsarCanhotoDigital_CheckedChanged;
            checkBoxUsarDanfeCustomizado.CheckedChanged += checkBoxUsarDanfeCustomizado_CheckedChanged;
            checkGerarDesoneracao.CheckedChanged += checkGerarDesoneracao_CheckedChanged;
            chkDesconsiderarEmailCadastros.CheckedChanged += chkDesconsiderarEmailCadastros_CheckedChanged;
            chkTagCompraXContFieldNameStatic.CheckedChanged += chkTagXContFieldNameStatic_CheckedChanged;
            chkTagCompraXNEmpFieldNameStatic.CheckedChanged += chkXNEmpFieldNameStatic_CheckedChanged;
            chkTagCompraXPedFieldNameStatic.CheckedChanged += chkXPedFieldNameStatic_CheckedChanged;
            considerarNotaTecnica2025002RTCCheck.CheckedChanged += considerarNotaTecnica2025002RTCCheck_CheckedChanged;
            enviarArquivosEmFormatoZipCheckBox.CheckedChanged += enviarArquivosEmFormatoZipCheckBox_CheckedChanged;
            exigirSenhaDoDanfeCheckBox.CheckedChanged += exigirSenhaDoDanfeCheckBox_CheckedChanged;
            habilitarDanfeSimplificadoCheckBox.CheckedChanged += habilitarDanfeSimplificadoCheckBox_CheckedChanged;
            hablitarDeterminacaoCstCheckBox.CheckedChanged += hablitarDeterminacaoCstCheckBox_CheckedChanged;
            highlightTaxForAllCustomersCheckBox.CheckedChanged += highlightTaxForAllCustomersCheckBox_CheckedChanged;
            licencaAtivaCheckBox.CheckedChanged += licencaAtivaCheckBox_CheckedChanged;
            mailEnabledCheckBox.CheckedChanged += mailEnabledCheckBox_CheckedChanged;
            naoGerarTagvTotTribCheckBox.CheckedChanged += naoGerarTagvTotTribCheckBox_CheckedChanged;
            rastreabilidadeProdutocheckBox.CheckedChanged += rastreabilidadeProdutocheckBox_CheckedChanged;
            resumoMovimentoNfeCheckBox.CheckedChanged += resumoMovimentoNfeCheckBox_CheckedChanged;
            setCommentBatchCheckBox.CheckedChanged += setCommentBatchCheckBox_CheckedChanged;
            setRetiradaSapCheckBox.CheckedChanged += setRetiradaSapCheckBox_CheckedChanged;
            usarCasasDecimaisFixasCheckBox.CheckedChanged += usarCasasDecimaisFixasCheckBox_CheckedChanged;
            useDecimalFromSboCheckBox.CheckedChanged += useDecimalFromSboCheckBox_CheckedChanged;
            validarBoletosBankPlusCheckBox.CheckedChanged += validarBoletosBankPlusCheckBox_CheckedChanged;
            validarPrazoDeCancelamentoCheckBox.CheckedChanged += validarPrazoDeCancelamentoCheckBox_CheckedChanged;
            viewCompany.FocusedRowChanged += ViewCompanyFocusedRowChanged;
            ResumeLayout(false);
        }

        /// <summary>Uma linha por grupo (rótulo, campo, botão de escolha) e por controle solto, em colunas.</summary>
        private static void Dispor(Control pagina, List<Control[]> linhas, int topo)
        {
            const int largura = 450, limite = 330;
            int x = 8, y = topo;
            foreach (var linha in linhas)
            {
                var controle = linha[1];
                int altura;
                if (controle is Nampula.UI.DataGrid)
                {
                    controle.SetBounds(8, y, 880, 200);
                    controle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    pagina.Controls.Add(controle);
                    y += 208;
                    topo = y;
                    continue;
                }
                if (linha[0] != null)
                {
                    linha[0].SetBounds(x, y + 3, 195, 16);
                    pagina.Controls.Add(linha[0]);
                    if (linha[0] is Nampula.UI.StaticText texto)
                        texto.LinkedTo = controle;
                }
                if (Campo(controle))
                {
                    altura = controle is Nampula.UI.EditMemo ? 60 : 20;
                    controle.SetBounds(x + 200, y, 210, altura);
                }
                else
                {
                    altura = controle is System.Windows.Forms.Button ? 23 : 18;
                    controle.SetBounds(x, y, controle is System.Windows.Forms.Button ? 200 : 436, altura);
                }
                pagina.Controls.Add(controle);
                if (linha[2] != null)
                {
                    linha[2].SetBounds(x + 414, y, 22, 20);
                    pagina.Controls.Add(linha[2]);
                }
                y += altura + 5;
                if (y > limite)
                {
                    x += largura;
                    y = topo;
                }
            }
        }

        /// <summary>Junta a cada campo o seu rótulo e o seu botão de escolha: o de mesmo nome (sem prefixo e sufixo) ou,
        /// na falta, o vizinho na ordem da declaração; os demais controles ficam sós, na ordem.</summary>
        private static List<Control[]> Agrupar(List<Control> itens)
        {
            var usados = new HashSet<Control>();
            var grupos = new Dictionary<Control, Control[]>();
            Func<Control, bool> rotulo = c => c is Label;
            Func<Control, bool> botao = c => c is Nampula.UI.ChooseButton || c is Nampula.UI.LinkedButton;
            foreach (var campo in itens.Where(Campo))
            {
                var i = itens.IndexOf(campo);
                Func<Func<Control, bool>, Control> achar = tipo =>
                    itens.FirstOrDefault(c => tipo(c) && !usados.Contains(c) && Raiz(c.Name) == Raiz(campo.Name))
                    ?? new[] { i - 1, i + 1 }.Where(j => j >= 0 && j < itens.Count).Select(j => itens[j]).FirstOrDefault(c => tipo(c) && !usados.Contains(c)
                        && !itens.Any(o => o != campo && Campo(o) && Raiz(o.Name) == Raiz(c.Name)));
                var grupo = new[] { achar(rotulo), campo, null };
                if (grupo[0] != null)
                    usados.Add(grupo[0]);
                else
                {
                    // campo sem rótulo declarado: um rótulo com o seu nome, visível com ele
                    var novo = new Label { Text = Titulo(campo.Name) };
                    campo.VisibleChanged += (s, e) => novo.Visible = campo.Visible;
                    grupo[0] = novo;
                }
                grupo[2] = achar(botao);
                if (grupo[2] != null)
                    usados.Add(grupo[2]);
                if (grupo[0] != null && Regex.IsMatch(grupo[0].Name, @"^(staticText|label)\d+$"))
                    grupo[0].Text = Titulo(campo.Name);
                grupos[campo] = grupo;
            }
            return itens.Where(c => !usados.Contains(c)).Select(c => grupos.ContainsKey(c) ? grupos[c] : new[] { null, c, null }).ToList();
        }

        private static string Raiz(string nome)
        {
            return Titulo(nome).Replace(" ", "").ToLowerInvariant();
        }

        private static bool Campo(Control controle)
        {
            return controle is DevExpress.XtraEditors.BaseEdit;
        }

        private static string Titulo(string nome)
        {
            foreach (var prefixo in s_prefixos)
                if (nome.Length > prefixo.Length && nome.StartsWith(prefixo, StringComparison.OrdinalIgnoreCase) && char.IsUpper(nome[prefixo.Length]))
                {
                    nome = nome.Substring(prefixo.Length);
                    break;
                }
            foreach (var sufixo in s_sufixos.OrderByDescending(s => s.Length))
                if (nome.Length > sufixo.Length && nome.EndsWith(sufixo, StringComparison.Ordinal))
                {
                    nome = nome.Substring(0, nome.Length - sufixo.Length);
                    break;
                }
            var texto = Regex.Replace(nome, "(?<=[a-z])(?=[A-Z0-9])|(?<=[0-9])(?=[A-Za-z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
            return texto.Length == 0 ? nome : char.ToUpper(texto[0]) + texto.Substring(1);
        }
    }
}
