/*
 * Builds a temporary folder with four inputs and registers an ECF for the test company with
 * service import on, pointing both its CAT 52 and NFC-e/SAT paths at that folder. It then starts
 * the import service and polls the fiscal-printer documents stored for that ECF. Polling ends when
 * there are two documents and the model 65 one is cancelled, or after 60 seconds. The assertions
 * check the fields read from the NFC-e and from the CAT 52 file. They also check that the read
 * files moved to Processados and the model 55 file to Erro, and that nothing is left at the
 * folder's top level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using InvoiceOne.Tests.Infra;
using TaxOne.DI;
using TaxOne.DI.Entidades.Helpers;
using TaxOne.DI.ImpressoraFiscal.DataImport;
using Xunit;

namespace InvoiceOne.Tests.Service
{
    // The ECF import service (--import_doc_ecf) started as Program starts a service, over an ECF whose CAT 52 and NFC-e/SAT
    // settings name one folder: an NFC-e, a zip with its cancel event, a CAT 52 file and an NF-e (model 55, not readable).
    public class ImportacaoDeEcfTests
    {
        /// <summary>
        /// Used both in the NFC-e's Id attribute and in the cancel event's chNFe; the test expects
        /// the note with this key to end up cancelled.
        /// </summary>
        private const string Chave = "35261211222333000181650010000001231000001230";

        [Fact]
        public void ServicoImportaNfceCat52EZipDaPastaDoEcf()
        {
            // A GUID in the name gives each run its own empty folder, so no files from earlier
            // runs are in it.
            var pasta = Path.Combine(Path.GetTempPath(), "invoiceone-ecf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            const string nfce = "<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\"><NFe><infNFe Id=\"NFe" + Chave + "\"><ide><mod>65</mod><serie>1</serie>" +
                "<nNF>123</nNF><dhEmi>2026-12-10T10:00:00-03:00</dhEmi></ide><emit><CNPJ>11222333000181</CNPJ></emit><total><ICMSTot><vNF>15.90</vNF></ICMSTot></total></infNFe></NFe></nfeProc>";
            File.WriteAllText(Path.Combine(pasta, "nfce.xml"), nfce);
            // The same XML with only the model switched to 55; the test expects this file to end
            // up in Erro and to produce no document.
            File.WriteAllText(Path.Combine(pasta, "nfe55.xml"), nfce.Replace("<mod>65", "<mod>55"));
            // The zip holds only the cancel event. The assertions expect canc.xml, under its entry
            // name, in Processados and no movimento.zip left in the top folder.
            using (var zip = ZipFile.Open(Path.Combine(pasta, "movimento.zip"), ZipArchiveMode.Create))
            using (var escrita = new StreamWriter(zip.CreateEntry("canc.xml").Open()))
                escrita.Write("<procEventoNFe><evento><infEvento><chNFe>" + Chave + "</chNFe><tpEvento>110111</tpEvento></infEvento></evento></procEventoNFe>");
            // Two-line CAT 52 file; the test expects its second record to become the 2D document
            // asserted below.
            File.WriteAllLines(Path.Combine(pasta, "MFD001.TXT"), new[] { "E01BE0910", "E14" + "BE091010100011203305" + " " + "MODELO".PadRight(20) + "01000010000456" +
                "20261210" + new string('0', 27) + "V" + new string('0', 13) + "V" + "00000000002590" + "N" });
            // Entity of the test company; the ECF below is attached to it.
            var entidade = EmpresaDeTeste.Obter().CompanyId;
            var ecf = DBTaxOne.CreateObject<ECF>();
            ecf.Entidade = entidade;
            ecf.ImportarViaServico = true;
            ecf.CaminhoCat52 = ecf.CaminhoNfceSat = pasta;
            ecf.Add();

            var servico = ApiDeRecebimentoTests.IniciarServico("--import_doc_ecf");
            List<DocumentoImpressoraFiscal> docs;
            try
            {
                // Sleep runs as the loop's iterator, so the first query happens at once and the
                // deadline is checked after each query.
                for (var fim = DateTime.Now.AddSeconds(60); ; Thread.Sleep(500))
                {
                    docs = DBTaxOne.GetAll<DocumentoImpressoraFiscal>(new KeyValuePair<string, object>(DocumentoImpressoraFiscal.FieldsName.EcfId, ecf.Id));
                    // && binds tighter than ||, so the loop leaves when a cancelled model 65
                    // document exists and the count is exactly 2, or when the deadline has passed.
                    if (docs.Any(d => d.Cancelado && d.Modelo == "65") && docs.Count == 2 || DateTime.Now > fim)
                        break;
                }
            }
            finally
            {
                // Import through the service is turned off on the ECF row whether or not the poll
                // succeeded, and only then is the service stopped.
                ecf.ImportarViaServico = false;
                ecf.Update();
                typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servico, null);
            }

            // Single throws if zero or several model 65 rows were stored, so a duplicate import
            // also fails here.
            var nota = docs.Single(d => d.Modelo == "65");
            Assert.Equal(Tuple.Create(Chave, 123, 15.90m, true), Tuple.Create(nota.Chave, nota.Numero, nota.Valor, nota.Cancelado));
            var cupom = docs.Single(d => d.Modelo == "2D");
            Assert.Equal(Tuple.Create("BE091010100011203305", 456, 25.90m, new DateTime(2026, 12, 10)), Tuple.Create(cupom.Serie, cupom.Numero, cupom.Valor, cupom.DataEmissao));
            // Ordinal order compares character codes, so the upper-case MFD001.TXT sorts before
            // canc.xml and nfce.xml.
            Assert.Equal(new[] { "MFD001.TXT", "canc.xml", "nfce.xml" }, Directory.GetFiles(Path.Combine(pasta, "Processados")).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(new[] { "nfe55.xml" }, Directory.GetFiles(Path.Combine(pasta, "Erro")).Select(Path.GetFileName));
            Assert.Empty(Directory.GetFiles(pasta));
        }
    }
}
