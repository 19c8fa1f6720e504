/*
 * Runs the cloud sync service twice against a local stub server that reads an accounts file: first
 * with a wrong secret, then with the right one. Two authorised notes are inserted directly into
 * the Process table. After the first run, the first note's history must show an error and the
 * second note must still be waiting. After the second run, both notes must be marked synchronised
 * and each note's XML must appear as a file in the stub's folder. Historico reads a note's history
 * and Autorizada builds each note.
 */
using System;
using System.IO;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Tests.Infra;
using TaxOne.Tipos;
using Xunit;

namespace InvoiceOne.Tests.ServidoresExternos
{
    // The cloud sync service (--sinc_cloud_nfe) started as Program starts a service: the authorised NF-e waiting for
    // synchronisation go to the company's cloud (stubs/cloud on 127.0.0.1:18380) in a batch; a wrong login is refused.
    public class SincronizacaoCloudTests
    {
        [Fact]
        public void ServicoSincronizaAsNotasAutorizadasERecusaLoginErrado()
        {
            // Each run gets a fresh GUID-named folder, so files left by earlier runs cannot
            // satisfy the file checks at the end.
            var pasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cloud-" + Guid.NewGuid().ToString("N"))).FullName;
            // The single account line holds the token set below and the secret 'segredo'. The
            // first run's secret 'errado' does not match it.
            File.WriteAllText(Path.Combine(pasta, "contas.txt"), "tk-empresa;segredo\n");
            ServidorLocal.Garantir(typeof(CloudLocal.Program).Assembly, 18381, $"--dir \"{pasta}\"");
            var empresa = EmpresaDeTeste.Obter();
            empresa.UrlApiCanhotoDigital = "http://127.0.0.1:18381/";
            empresa.TokenApiCanhotoDigital = "tk-empresa";
            empresa.SecretApiCanhotoDigital = "errado";
            empresa.Update();
            var notas = new[] { Autorizada(), Autorizada() };
            ServiceConfig.LimiteDeConsumo = "100000";

            // The service runs until the predicate holds, here until the first note's history
            // mentions an error.
            ServidorLocal.ExecutarServico("--sinc_cloud_nfe", () => Historico(notas[0]).Contains("Erro"));
            Assert.Contains("Token ou secret inválido.", Historico(notas[0]));
            Assert.Equal(StatusWebClientEnum.AguardandoSincronizacao, DBInvOne.GetByKey<Process>(notas[1].BatchId, "Processo").StatusWebClientIdEnum);

            empresa.SecretApiCanhotoDigital = "segredo";
            empresa.Update();
            ServidorLocal.ExecutarServico("--sinc_cloud_nfe", () => notas.All(n => DBInvOne.GetByKey<Process>(n.BatchId, "Processo").StatusWebClientIdEnum == StatusWebClientEnum.SincronizadoAutorizacao));
            foreach (var nota in notas)
            {
                Assert.Equal(StatusWebClientEnum.SincronizadoAutorizacao, DBInvOne.GetByKey<Process>(nota.BatchId, "Processo").StatusWebClientIdEnum);
                // The stub must have written the XML under the token's folder, then the company
                // CNPJ, named by the note's key.
                Assert.Equal(nota.XmlSefaz.UnZipStr(), File.ReadAllText(Path.Combine(pasta, "tk-empresa", EmpresaDeTeste.Cnpj, nota.KeyNfe + ".xml")));
            }
        }

        private static string Historico(Process nota)
        {
            return Convert.ToString(BancoDeTeste.Sql($"SELECT string_agg(\"Hist\", ' | ') FROM \"DBInvOne\".\"ProcessHist\" WHERE \"BatchId\" = {nota.BatchId}"));
        }

        // An authorised NF-e of the test company (its nfeProc kept as the send service keeps it), waiting for synchronisation.
        private static Process Autorizada()
        {
            var process = DBInvOne.CreateObject<Process>();
            // Takes the next free BatchId: an empty table gives 1, and a maximum of 7 gives 8.
            process.BatchId = Convert.ToInt64(BancoDeTeste.Sql("SELECT COALESCE(MAX(\"BatchId\"), 0) + 1 FROM \"DBInvOne\".\"Process\""));
            process.CompanyId = EmpresaDeTeste.Obter().CompanyId;
            // The pieces add up to 44 digits. Padding the BatchId to nine digits keeps keys
            // distinct, so BatchId 42 becomes 000000042.
            process.KeyNfe = "3526121122233300018155001" + process.BatchId.ToString("D9") + "100000000" + "1";
            process.CreateDate = DateTime.Now;
            process.StatusIdEnum = ProcessStatusEnum.Authorized;
            process.StatusWebClientIdEnum = StatusWebClientEnum.AguardandoSincronizacao;
            process.ModelId = "55";
            process.LayoutVersion = "4.00";
            // The XML is stored compressed; the final assertion unzips it and expects the written
            // file to hold the same text.
            process.XmlSefaz = $"<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\"><NFe><infNFe Id=\"NFe{process.KeyNfe}\" versao=\"4.00\"/></NFe><protNFe versao=\"4.00\"><infProt><chNFe>{process.KeyNfe}</chNFe><cStat>100</cStat></infProt></protNFe></nfeProc>".ZipStr();
            process.Add();
            return process;
        }
    }
}
