/*
 * Tests DiretorioPorPeriodo against a temporary base folder with a unique name per test instance.
 * It covers writing into a year/month subfolder, reading a file that already sits in the base, and
 * keeping a period folder from being nested twice. Dispose removes the whole base, with everything
 * under it.
 */
using System;
using System.IO;
using InvoiceOne.DI.Arquivos;
using Xunit;

namespace InvoiceOne.Tests.DI
{
    // Where the authorised XML of a period is written and where it is read back from.
    public class DiretorioPorPeriodoTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance keeps separate tests and repeated runs from sharing
        /// files.
        /// </summary>
        private readonly string _base = Path.Combine(Path.GetTempPath(), "invoiceone-xml-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// 14 March 2025, so the period subfolder is 2025 then 03, with the month padded to two
        /// digits.
        /// </summary>
        private static readonly DateTime Autorizacao = new DateTime(2025, 3, 14);

        public void Dispose()
        {
            if (Directory.Exists(_base)) Directory.Delete(_base, true);
        }

        [Fact]
        public void GravacaoCriaASubpastaDoAnoEMes()
        {
            var caminho = DiretorioPorPeriodo.ObterCaminhoDoArquivo(_base, Autorizacao, true, "procNFe1.xml", paraGravacao: true);

            Assert.Equal(Path.Combine(_base, "2025", "03", "procNFe1.xml"), caminho);
            Assert.True(Directory.Exists(Path.Combine(_base, "2025", "03")));
        }

        [Fact]
        public void LeituraCaiParaABaseQuandoOArquivoEhAnteriorAAtivacao()
        {
            Directory.CreateDirectory(_base);
            // The file sits in the base itself and not under 2025/03, so the lookup falls back to
            // the base whether the flag is true or false.
            File.WriteAllText(Path.Combine(_base, "procNFe2.xml"), "<nfeProc/>");

            Assert.Equal(_base, DiretorioPorPeriodo.ObterDiretorio(_base, Autorizacao, true, "procNFe2.xml"));
            Assert.Equal(_base, DiretorioPorPeriodo.ObterDiretorio(_base, Autorizacao, false, "procNFe2.xml"));
        }

        [Fact]
        public void BaseQueJaApontaParaOPeriodoOuDataInvalidaNaoGanhaOutraSubpasta()
        {
            var periodo = Path.Combine(_base, "2025", "03");

            Assert.Equal(periodo, DiretorioPorPeriodo.ObterSubpastaDoPeriodo(periodo, Autorizacao));
            // DateTime.MinValue gives null instead of a subfolder.
            Assert.Null(DiretorioPorPeriodo.ObterSubpastaDoPeriodo(_base, DateTime.MinValue));
        }
    }
}
