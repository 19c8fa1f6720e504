/*
 * Drives the Classificação Tributária screen from end to end. The test writes a classTrib.json
 * into a new temporary folder, starts a local HTTP server on port 18421 that serves that folder,
 * and points the InvoiceOne_DI_Svrs_CffApi setting at it. It then opens the screen through the
 * menu and clicks the import button on the add-on's thread, while this thread answers the company
 * selection. Finally it checks the CSTs on the grid and the classification lines saved. A second
 * test saves a long NBS service name and checks that it reads back whole.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes.DeterminacaoCclass;
using InvoiceOne.Tests.Infra;
using InvoiceOne.UI.Settings.DeterminacaoCclass;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using Xunit;
using static InvoiceOne.Tests.UI.AddOnDeTeste;
using WinForms = System.Windows.Forms;

namespace InvoiceOne.Tests.ServidoresExternos
{
    // The add-on's Configuração › Reforma Tributária › Classificação Tributária screen: "Consultar API" asks the CFF
    // (stubs/cclasstrib) for the classification table with the chosen company's certificate and loads the CSTs with the
    // classifications that apply to NF-e/NFC-e into the database and the screen.
    public class ClassificacaoTributariaTests
    {
        [Fact]
        public void ConsultarApiCarregaATabelaNaTelaENoBanco()
        {
            // Each run gets its own folder, named with a GUID, so the JSON served never mixes with
            // files from another run.
            var cff = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cff-" + Guid.NewGuid().ToString("N"))).FullName;
            // Two CSTs with three classifications: 000001 marked NF-e only, 000002 marked for
            // neither, 200001 NFC-e only. The last assertion expects only 000001 and 200001, so
            // the one for neither is left out while both CSTs still reach the grid.
            File.WriteAllText(Path.Combine(cff, "classTrib.json"), "[" +
                Cst("000", "Tributação integral", Classificacao("000001", true, false) + "," + Classificacao("000002", false, false)) + "," +
                Cst("200", "Alíquota reduzida", Classificacao("200001", false, true)) + "]");
            ServidorLocal.Garantir(typeof(CClassTribLocal.Program).Assembly, 18421, $"--dir \"{cff}\"");
            ServidorLocal.Configurar("InvoiceOne_DI_Svrs_CffApi", "http://127.0.0.1:18421/api/v1");
            EmpresaDeTeste.Obter();
            var primeira = DBTaxOne.GetAll<Entidade>().First(); // the one the company selection offers first
            // A certificate is registered only when that first entity has none, so repeated runs
            // reuse the existing one.
            if (!DBTaxOne.GetAll<EntidadeCertificado>().Any(c => c.EntidadeId == primeira.ID))
                CertificadoDeTeste.Cadastrar(primeira.ID);

            Menu("TaxPlus NF-e / NFC-e", "Configuração", "Reforma Tributária", "Classificação Tributária");
            var tela = Tela<TributacaoCclassForm>();
            // The click runs in a task because it does not return until the company selection is
            // answered; meanwhile this thread waits for that dialog and presses its OK.
            var consulta = Task.Run(() => Na(() => Clicar(tela, "importarJsonBtn"))); // the question is answered "Sim"
            Esperar(() => WinForms.Application.OpenForms.OfType<SelecaoDeEntidadeForm>().Any());
            Na(() => WinForms.Application.OpenForms.OfType<SelecaoDeEntidadeForm>().Single().Controls.OfType<WinForms.Button>().First(b => b.Text == "OK").PerformClick());
            Assert.True(consulta.Wait(TimeSpan.FromSeconds(60)));

            Assert.Contains("Operação realizada com sucesso.", Mensagens);
            // The grid is read on the add-on's thread through Na and sorted, so the order the
            // screen shows does not matter.
            Assert.Equal(new[] { "000", "200" }, Na(() => ((IEnumerable)Campo<Nampula.UI.DataGrid>(tela, "grdCst").DataSource).Cast<TributacaoCclass>().Select(t => t.CST).OrderBy(c => c).ToArray()));
            Assert.Equal(new[] { "000001", "200001" }, new ServicoTributacaoCclass().ObterTributacaoCclassLinha().Select(l => l.cClassTrib).OrderBy(c => c));
        }

        // Uma alíquota por NBS guarda a descrição do serviço inteira (mais longa que o código NBS).
        [Fact]
        public void AliquotaNbsGuardaADescricaoDoServico()
        {
            BancoDeTeste.Iniciar();
            var aliquota = DBInvOne.CreateObject<AliquotaNbs>();
            aliquota.TipoAliquotaId = 2;
            aliquota.NbsCode = "1.0101.11.00";
            aliquota.NbsName = "Serviços de construção de edificações residenciais de um e dois pavimentos";
            aliquota.Add();

            // Matched by Id among the type 2 rates, as other rows of that type may exist; the
            // whole description must come back.
            Assert.Equal(aliquota.NbsName, new ServicoTributacaoCclass().ObterAliquotaNbs(2).Single(a => a.Id == aliquota.Id).NbsName);
        }

        private static string Cst(string cst, string descricao, string classificacoes)
        {
            // IndRedAliq is true only for CST 200 and every other flag is fixed, so only the code,
            // description and classifications change.
            return "{\"CST\":\"" + cst + "\",\"DescricaoCST\":\"" + descricao + "\",\"IndIBSCBS\":true,\"IndRedBC\":false,\"IndRedAliq\":" + (cst == "200" ? "true" : "false") +
                   ",\"IndTransfCred\":false,\"IndDif\":false,\"IndAjusteCompet\":false,\"IndIBSCBSMono\":false,\"IndCredPresIBSZFM\":false,\"classificacoesTributarias\":[" + classificacoes + "]}";
        }

        private static string Classificacao(string cClassTrib, bool nfe, bool nfce)
        {
            // IndNFe and IndNFCe come from the two flags; the description is built from the code,
            // e.g. 000001 gives Classificação 000001.
            return "{\"cClassTrib\":\"" + cClassTrib + "\",\"DescricaoClassTrib\":\"Classificação " + cClassTrib + "\",\"pRedIBS\":0,\"pRedCBS\":0,\"IndRedutorBC\":false,\"IndTribRegular\":false," +
                   "\"IndCredPresOper\":false,\"IndEstornoCred\":false,\"TipoAliquota\":\"Padrão\",\"IndNFe\":" + (nfe ? "true" : "false") + ",\"IndNFCe\":" + (nfce ? "true" : "false") + "}";
        }
    }
}
