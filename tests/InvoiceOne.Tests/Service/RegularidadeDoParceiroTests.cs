using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Tests.Infra;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Sbo;
using Xunit;

namespace InvoiceOne.Tests.Service
{
    // The partner-regularity service (--rfp_sap) started as Program starts a service: for the company enabled for it, the
    // partners of the open sales orders that were never consulted or changed since are asked of the regularity provider
    // (stubs/regularidade on 127.0.0.1:18370) and its answer lands in their OCRD user fields through the DI API.
    public class RegularidadeDoParceiroTests
    {
        [Fact]
        public void ServicoGravaNoParceiroASituacaoDoProvedor()
        {
            var entidade = DBTaxOne.GetByKey<Entidade>(EmpresaDeTeste.Obter().CompanyId);
            entidade.RegularizacaoDeParceiroDeNegocio = true;
            entidade.UserName = "manager";
            entidade.Update();
            var sap = "\"" + BancoDeTeste.CompanyDb + "\".";
            BancoDeTeste.Sql(
                $"INSERT INTO {sap}\"OCRD\" (\"CardCode\",\"UpdateDate\",\"U_TX_RegSituacao\",\"U_TX_RegDataConsulta\") VALUES ('R1',NULL,NULL,NULL)," + // never consulted
                "('R2',NULL,NULL,NULL),('R3',CURRENT_DATE,'ATIVA',CURRENT_DATE-1),('R4',CURRENT_DATE-1,'ATIVA',CURRENT_DATE),('R5',NULL,NULL,NULL);" + // R3 changed since, R4 not
                $"INSERT INTO {sap}\"CRD7\" (\"CardCode\",\"TaxId0\") VALUES ('R1','11.222.333/0001-81'),('R2','11222333000100'),('R3','44555666000181'),('R4','11222333000181'),('R5','11222333000181');");
            // the partners' sales orders, added through the DI API (R5's closed)
            SboCompanyService.Instance.AddCompany(entidade);
            foreach (var parceiro in new[] { "R1", "R2", "R3", "R4", "R5" })
            {
                var pedido = (SAPbobsCOM.Documents)SboCompanyService.Instance[entidade.CompanyDb].GetBusinessObject(SAPbobsCOM.BoObjectTypes.oOrders);
                pedido.CardCode = parceiro;
                pedido.DocDate = DateTime.Today;
                pedido.Lines.ItemCode = "I001";
                pedido.Lines.Quantity = 1;
                Assert.Equal(0, pedido.Add());
                if (parceiro == "R5")
                    Assert.Equal(0, pedido.Close());
            }
            Provedor("11222333000181", "INAPTA;Omissa de declarações");
            Provedor("44555666000181", "SUSPENSA;Pendente de regularização");
            ServiceConfig.LimiteDeConsumo = "100000";

            var servico = ApiDeRecebimentoTests.IniciarServico("--rfp_sap");
            for (var i = 0; i < 300 && BancoDeTeste.Sql($"SELECT \"U_TX_RegSituacao\" FROM {sap}\"OCRD\" WHERE \"CardCode\" = 'R1'") is DBNull; i++)
                Thread.Sleep(200);
            typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servico, null); // waits for the pass to end

            Func<string, object> situacao = c => BancoDeTeste.Sql($"SELECT concat_ws(' ', \"U_TX_RegSituacao\", \"U_TX_RegDescricao\") FROM {sap}\"OCRD\" WHERE \"CardCode\" = '{c}'");
            Assert.Equal("INAPTA Omissa de declarações", situacao("R1"));
            Assert.Equal("", situacao("R2")); // CNPJ refused by the provider (check digits)
            Assert.Equal("SUSPENSA Pendente de regularização", situacao("R3"));
            Assert.Equal("ATIVA", situacao("R4")); // unchanged since its consultation: kept
            Assert.Equal("", situacao("R5")); // no open order
        }

        // Registers a CNPJ's situation in the provider stand-in, started once for the run when nothing listens on its port.
        private static void Provedor(string cnpj, string situacao)
        {
            for (var tentativa = 0; ; tentativa++)
            {
                try
                {
                    new WebClient().UploadString("http://127.0.0.1:18370/cnpj/" + cnpj, "PUT", situacao);
                    return;
                }
                catch (WebException) when (tentativa < 50)
                {
                    if (tentativa == 0)
                    {
                        var processo = Process.Start(new ProcessStartInfo("mono", $"\"{typeof(RegularidadeLocal.Program).Assembly.Location}\" --port 18370") { UseShellExecute = false, RedirectStandardOutput = true });
                        AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { processo.Kill(); } catch (InvalidOperationException) { } };
                    }
                    Thread.Sleep(200);
                }
            }
        }
    }
}
