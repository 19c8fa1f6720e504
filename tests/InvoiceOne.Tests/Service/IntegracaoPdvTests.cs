/*
 * Serves a movement zip for yesterday from the local MVarandasLocal program. It registers an
 * entity with automatic ECF download and the matching login, plus an ECF whose NFC-e/SAT and CAT
 * 52 folders lie under a fresh temporary path. Then it starts the PDV integration service. The
 * test polls the entity's IntegracaoPdv row until it reads COMPLETED or 60 seconds pass, and then
 * stops the service. It checks the row's date, that both files from the zip reached their ECF
 * folders, and that the entity's last consultation is dated today.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Tests.Infra;
using Nampula.DI;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Entidades.Helpers;
using TaxOne.DI.ImpressoraFiscal.IntegracaoMVarandas;
using Xunit;

namespace InvoiceOne.Tests.Service
{
    // The PDV integration service (--integracao_pdv) started as Program starts a service: for an entity set to download its
    // PDV movement, it asks M. Varandas' API (the stand-in stubs/mvarandas on 127.0.0.1:18360, the address used without
    // configuration) for yesterday's movement and leaves its files in the entity's ECF folders, where the ECF import reads them.
    public class IntegracaoPdvTests
    {
        /// <summary>
        /// Root folder the local program serves from; static, so it is built once per process and
        /// shared by every use of Local.
        /// </summary>
        private static readonly string Api = Path.Combine(Path.GetTempPath(), "invoiceone-mvarandas-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Lazy, so the program is created and started on first use, from Loja, and only once
        /// however often Value is read.
        /// </summary>
        private static readonly Lazy<MVarandasLocal.Program> Local = new Lazy<MVarandasLocal.Program>(() =>
        {
            var local = new MVarandasLocal.Program(Api, 18360);
            local.Iniciar();
            return local;
        });

        [Fact]
        public void ServicoBaixaOMovimentoDeOntemELevaOsArquivosAsPastasDoEcf()
        {
            BancoDeTeste.Iniciar();
            // Loja writes the company's files and returns a path not yet created, used for this
            // entity's folders; data is the movement date the integration row must report.
            var pasta = Loja("LOJA01", out var data);
            var entidade = DBTaxOne.CreateObject<Entidade>();
            entidade.RazaoSocial = "LOJA PDV LTDA";
            entidade.TipoEndereco = DBTaxOne.GetByKey<Entidade>(EmpresaDeTeste.Obter().CompanyId).TipoEndereco; // as the settings screen lists it
            entidade.UsarDownloadAutomaticoEcf = true;
            entidade.CodigoEmpresaEcf = "LOJA01";
            entidade.UsuarioEcf = "caixa";
            entidade.SenhaEcf = "segredo";
            entidade.PeriodoPesquisaEcf = 1;
            entidade.DataInicioServicoEcf = DateTime.Today.AddDays(-30);
            entidade.HoraServicoEcf = "00:00";
            // The download folder sits beside the nfce and cat52 folders under the same fresh
            // path.
            entidade.CaminhoDownloadEcf = Path.Combine(pasta, "download");
            entidade.Add();
            var ecf = DBTaxOne.CreateObject<ECF>();
            ecf.Entidade = entidade.ID;
            ecf.CaminhoNfceSat = Path.Combine(pasta, "nfce");
            ecf.CaminhoCat52 = Path.Combine(pasta, "cat52");
            ecf.Add();
            ServiceConfig.LimiteDeConsumo = "100000";

            var servico = ApiDeRecebimentoTests.IniciarServico("--integracao_pdv");
            IntegracaoPdv integracao;
            try
            {
                for (var fim = DateTime.Now.AddSeconds(60); ; Thread.Sleep(500))
                {
                    // SingleOrDefault gives null until the service has written a row for the
                    // entity, and throws if it has written more than one.
                    integracao = DBTaxOne.GetAll<IntegracaoPdv>(new KeyValuePair<string, object>(IntegracaoPdv.FieldsName.EntidadeId, entidade.ID)).SingleOrDefault();
                    // The null-conditional keeps the loop going while no row exists yet.
                    if (integracao?.StatusEnum == IntegracaoPdvStatusEnum.COMPLETED || DateTime.Now > fim)
                        break;
                }
            }
            finally
            {
                typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servico, null);
            }

            // With ?. a timeout with no row fails here on the status, not with a null reference on
            // the next line.
            Assert.Equal(IntegracaoPdvStatusEnum.COMPLETED, integracao?.StatusEnum);
            Assert.Equal(data, integracao.DataFormatada);
            // Exactly the text written into the zip's cfe.xml entry in Loja, so the file arrived
            // unchanged in the NFC-e/SAT folder.
            Assert.Equal("<CFe/>", File.ReadAllText(Path.Combine(ecf.CaminhoNfceSat, "cfe.xml")));
            Assert.True(File.Exists(Path.Combine(ecf.CaminhoCat52, "MFD001.TXT")));
            // Only the date part is compared, so any time of day passes.
            Assert.Equal(DateTime.Today, DBTaxOne.GetByKey<Entidade>(entidade.ID).UltimaConsultaEcf.Date);
        }

        // The company in the stand-in's folder: user caixa, password segredo, yesterday's (the server's) movement.
        private static string Loja(string codigo, out string data)
        {
            var empresa = Path.Combine(Api, codigo);
            Directory.CreateDirectory(empresa);
            File.WriteAllText(Path.Combine(empresa, "acesso.txt"), "caixa:segredo\n");
            // Yesterday by the database server's clock, not the test machine's, as yyyy-MM-dd; the
            // zip is named with this text, and the integration row must return the same text.
            data = DataBaseAdapter.GetServerDate().AddDays(-1).ToString("yyyy-MM-dd");
            using (var zip = ZipFile.Open(Path.Combine(empresa, data + ".zip"), ZipArchiveMode.Create))
            {
                using (var escrita = new StreamWriter(zip.CreateEntry("cfe.xml").Open()))
                    escrita.Write("<CFe/>");
                using (var escrita = new StreamWriter(zip.CreateEntry("MFD001.TXT").Open()))
                    escrita.Write("E01");
            }
            // Reading Local.Value starts the local program the first time; the assertion only
            // forces that evaluation.
            Assert.NotNull(Local.Value);
            // Only a path is returned; the folder is not created here.
            return Path.Combine(Path.GetTempPath(), "invoiceone-pdv-" + Guid.NewGuid().ToString("N"));
        }
    }
}
