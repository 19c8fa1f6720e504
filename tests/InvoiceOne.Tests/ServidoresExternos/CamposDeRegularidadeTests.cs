using System;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Tests.Infra;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using Xunit;

namespace InvoiceOne.Tests.ServidoresExternos
{
    // The partner-regularity service (--rfp_sap) on the SAP company whose partners (OCRD) lack the three regularity user
    // fields: it creates them through the DI API, then fills them with the provider's answer (stubs/regularidade).
    public class CamposDeRegularidadeTests
    {
        [Fact]
        public void ServicoCriaOsCamposQueFaltamEOsPreenche()
        {
            var entidade = DBTaxOne.GetByKey<Entidade>(EmpresaDeTeste.Obter().CompanyId);
            entidade.RegularizacaoDeParceiroDeNegocio = true;
            entidade.UserName = "manager";
            entidade.Update();
            var sap = "\"" + BancoDeTeste.CompanyDb + "\".";
            SemOsCampos(sap);
            BancoDeTeste.Sql($"INSERT INTO {sap}\"OCRD\" (\"CardCode\") VALUES ('G1');" +
                             $"INSERT INTO {sap}\"CRD7\" (\"CardCode\",\"TaxId0\") VALUES ('G1','33444555000181');" +
                             $"INSERT INTO {sap}\"ORDR\" (\"DocEntry\",\"CardCode\",\"CANCELED\",\"DocStatus\") VALUES (951,'G1','N','O')");
            ServidorLocal.Garantir(typeof(RegularidadeLocal.Program).Assembly, 18370);
            ServiceConfig.LimiteDeConsumo = "100000";
            try
            {
                ServidorLocal.ExecutarServico("--rfp_sap", () => Situacao(sap) != null);

                Assert.Equal(3L, BancoDeTeste.Sql($"SELECT COUNT(*) FROM {sap}\"CUFD\" WHERE \"TableID\" = 'OCRD' AND \"AliasID\" LIKE 'TX_Reg%'"));
                Assert.Equal("ATIVA " + DateTime.Today.ToString("yyyy-MM-dd"), Situacao(sap));
            }
            finally
            {
                BancoDeTeste.Sql($"DELETE FROM {sap}\"CRD7\" WHERE \"CardCode\" = 'G1'; DELETE FROM {sap}\"OCRD\" WHERE \"CardCode\" = 'G1';" +
                                 $"DELETE FROM {sap}\"ORDR\" WHERE \"DocEntry\" = 951");
                BancoDeTeste.CriarEmpresaSap(BancoDeTeste.CompanyDb); // a empresa como os outros testes a acham: os campos e a visão ocrd que os mostra
            }
        }

        // The SAP company without the regularity user fields (their columns and their CUFD rows).
        // A visão ocrd (SELECT * do OCRD) depende das colunas: sai antes delas e volta sem elas.
        private static void SemOsCampos(string sap)
        {
            BancoDeTeste.Sql($"DROP VIEW {sap}ocrd;" +
                             $"ALTER TABLE {sap}\"OCRD\" DROP COLUMN IF EXISTS \"U_TX_RegSituacao\", DROP COLUMN IF EXISTS \"U_TX_RegDescricao\", DROP COLUMN IF EXISTS \"U_TX_RegDataConsulta\";" +
                             $"CREATE VIEW {sap}ocrd AS SELECT * FROM {sap}\"OCRD\";" +
                             $"DELETE FROM {sap}\"CUFD\" WHERE \"TableID\" = 'OCRD' AND \"AliasID\" LIKE 'TX_Reg%';" +
                             $"DELETE FROM {sap}\"CRD7\" WHERE \"CardCode\" = 'G1'; DELETE FROM {sap}\"OCRD\" WHERE \"CardCode\" = 'G1'");
        }

        private static object Situacao(string sap)
        {
            try
            {
                var valor = BancoDeTeste.Sql($"SELECT \"U_TX_RegSituacao\" || ' ' || to_char(\"U_TX_RegDataConsulta\", 'YYYY-MM-DD') FROM {sap}\"OCRD\" WHERE \"CardCode\" = 'G1'");
                return valor is DBNull ? null : valor;
            }
            catch (Npgsql.PostgresException)
            {
                return null; // the fields are not there yet
            }
        }
    }
}
