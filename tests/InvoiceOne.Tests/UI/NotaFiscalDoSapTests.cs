/*
 * Authorises two notes, maps NF-e model 55 to reference 39, and opens both SAP invoice forms (type
 * 13) before clicking either. It then opens each form's NF-e folder and reads its key field. The
 * test checks that each form shows its own note's key, in the notes' order.
 */
using System.Linq;
using InvoiceOne.DI.Processes;
using InvoiceOne.Tests.Infra;
using Xunit;
using static InvoiceOne.Tests.UI.AddOnDeTeste;

namespace InvoiceOne.Tests.UI
{
    // A nota fiscal de saída do SAP (formulário 133) com a pasta NF-e do add-on, duas notas abertas ao mesmo tempo.
    public class NotaFiscalDoSapTests
    {
        [Fact]
        public void DuasNotasAbertasMostramCadaUmaSuaPastaDaNfe()
        {
            var notas = new[] { NotaDeTeste.Nova(), NotaDeTeste.Nova() };
            foreach (var nota in notas)
                BancoDeTeste.Sql($"UPDATE \"DBInvOne\".\"Process\" SET \"StatusId\" = {(int)ProcessStatusEnum.Authorized}, \"KeyNfe\" = '3526{nota.BatchId:D40}' WHERE \"BatchId\" = {nota.BatchId};" +
                    $"UPDATE \"{BancoDeTeste.CompanyDb}\".\"OINV\" SET \"SeqCode\" = -1 WHERE \"DocEntry\" = {nota.DocEntry}");
            // Maps fiscal model 55 to SAP reference 39.
            BancoDeTeste.Sql("INSERT INTO \"SBO_TaxOne\".\"ModeloFiscalReferencia\" (\"ModeloFiscal\", \"Referencia\") VALUES ('55', 39)");
            // Both forms are opened first, so they are both open when their folders are read.
            var formularios = Na(() => notas.Select(n => Nampula.UI.ApplicationSAP.GetInstance().SAPApp.OpenForm((SAPbouiCOM.BoFormObjectEnum)13, "", n.DocEntry.ToString())).ToList());
            var chaves = Na(() => formularios.Select(nf =>
            {
                // The key field is read only after clicking the Inv_Nfe folder.
                nf.Items.Item("Inv_Nfe").Click();
                return ((SAPbouiCOM.EditText)nf.Items.Item("txtKeyNfe").Specific).Value;
            }).ToArray());
            // Each form must show the key written for its own note, in the same order as the
            // notes.
            Assert.Equal(notas.Select(n => $"3526{n.BatchId:D40}"), chaves);
        }
    }
}
