using System;
using System.IO;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.Tests.Infra;
using Xunit;

namespace InvoiceOne.Tests.NFe
{
    // The service's start-up (Program.TestarConexao): DBInvOne.Start on the HANA stand-in makes the tables and the seeds.
    public class InicioDoServicoTests
    {
        [Fact]
        public void StartCriaAsTabelasEAsSementesDoDBInvOne()
        {
            BancoDeTeste.Iniciar();

            Assert.True(Convert.ToInt32(BancoDeTeste.Sql("SELECT COUNT(*) FROM \"DBInvOne\".\"MessageReturn\"")) > 500);
            Assert.Equal("Autorizado", DBInvOne.GetByKey<ProcessStatus>((int)ProcessStatusEnum.Authorized).Description);
        }

        [Fact]
        public void TabelaQueNaoFoiCriadaNaAtualizacaoECriadaNoProximoStart()
        {
            BancoDeTeste.Iniciar();
            const string existe = "SELECT COUNT(*) FROM sys.tables WHERE schema_name = 'SBO_TaxOne' AND table_name = 'CartoesCredito'";
            // uma atualização (versão gravada mais antiga) em que o CREATE TABLE de uma tabela falha no banco
            BancoDeTeste.Sql("DROP TABLE \"SBO_TaxOne\".\"CartoesCredito\"; CREATE VIEW \"SBO_TaxOne\".\"CartoesCredito\" AS SELECT 1 AS \"Id\"; " +
                             "DELETE FROM \"SBO_TaxOne\".\"DataBaseVersion\";");
            DbTaxOneUpdater.UpdateIfNotExists();
            Assert.Equal(0, Convert.ToInt32(BancoDeTeste.Sql(existe)));

            BancoDeTeste.Sql("DROP VIEW \"SBO_TaxOne\".\"CartoesCredito\";");
            DbTaxOneUpdater.UpdateIfNotExists();

            Assert.Equal(1, Convert.ToInt32(BancoDeTeste.Sql(existe)));
        }

        // IsTest ligado antes do primeiro uso do DBInvOne vale para a instância compartilhada (num domínio novo, em que ela
        // ainda não foi usada: neste, os outros testes já a usaram).
        [Fact]
        public void IsTestLigadoAntesDoPrimeiroUsoValeParaAInstancia()
        {
            var dominio = AppDomain.CreateDomain("IsTest", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(GetType().Assembly.Location) });
            try
            {
                dominio.DoCallBack(() =>
                {
                    DBInvOne.IsTest = true;
                    AppDomain.CurrentDomain.SetData("banco", DBInvOne.Instance.DataBaseName);
                });
                Assert.Equal("DBInvOneTest", dominio.GetData("banco"));
            }
            finally
            {
                AppDomain.Unload(dominio);
            }
        }
    }
}
