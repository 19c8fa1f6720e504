using System.Linq;
using InvoiceOne.DI.Processes;
using InvoiceOne.Tests.Infra;
using Xunit;
using static InvoiceOne.Tests.UI.AddOnDeTeste;

namespace InvoiceOne.Tests.UI
{
    // A nota fiscal de saída do SAP (formulário 133) com a pasta NF-e do add-on (chave e status, no texto do arquivo de idioma), duas notas abertas ao mesmo tempo, fechadas e abertas de novo.
    public class NotaFiscalDoSapTests
    {
        [Fact]
        public void DuasNotasAbertasMostramCadaUmaSuaPastaDaNfe()
        {
            var notas = new[] { NotaDeTeste.Nova(), NotaDeTeste.Nova() };
            foreach (var nota in notas)
                BancoDeTeste.Sql($"UPDATE \"DBInvOne\".\"Process\" SET \"StatusId\" = {(int)(nota == notas[0] ? ProcessStatusEnum.Authorized : ProcessStatusEnum.Canceled)}, \"KeyNfe\" = '3526{nota.BatchId:D40}' WHERE \"BatchId\" = {nota.BatchId};" +
                    $"UPDATE \"{BancoDeTeste.CompanyDb}\".\"OINV\" SET \"SeqCode\" = -1 WHERE \"DocEntry\" = {nota.DocEntry}");
            BancoDeTeste.Sql("INSERT INTO \"SBO_TaxOne\".\"ModeloFiscalReferencia\" (\"ModeloFiscal\", \"Referencia\") VALUES ('55', 39)");
            var sap = Na(() => Nampula.UI.ApplicationSAP.GetInstance().SAPApp);
            string[] Abrir() => Na(() => notas.Select(n => sap.OpenForm((SAPbouiCOM.BoFormObjectEnum)13, "", n.DocEntry.ToString())).ToList().Select(nf =>
            {
                nf.Items.Item("Inv_Nfe").Click();
                return ((SAPbouiCOM.EditText)nf.Items.Item("txtKeyNfe").Specific).Value + " " + ((SAPbouiCOM.ComboBox)nf.Items.Item("cmbStatus").Specific).Selected?.Description;
            }).ToArray());
            Assert.Equal(notas.Select(n => $"3526{n.BatchId:D40} " + (n == notas[0] ? "Autorizada" : "Cancelada")), Abrir());
            // fechadas todas as notas abertas, as duas abertas de novo mostram outra vez a sua pasta
            Na(() => sap.Forms.Cast<SAPbouiCOM.Form>().Where(f => f.TypeEx == "133").ToList().ForEach(f => f.Close()));
            Assert.Equal(notas.Select(n => $"3526{n.BatchId:D40} " + (n == notas[0] ? "Autorizada" : "Cancelada")), Abrir());
        }
    }
}
