using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRestDfe;
using InvoiceOne.DI.Importers;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Service.Servicos.Database;
using InvoiceOne.Tests.Eventos;
using InvoiceOne.Tests.Infra;
using Newtonsoft.Json;
using TaxOne.Tipos;
using Xunit;

namespace InvoiceOne.Tests.Service
{
    // O que os módulos da API REST (ModuloApi, ModuloApiV3) chamam depois de autenticar e conectar: a recepção do XML de
    // uma NF-e de saída e a consulta v3 de uma NF-e autorizada.
    public class ApiDeDocumentosTests
    {
        [Fact]
        public void RecepcaoDeSaidaAchaAEmpresaEmitente()
        {
            var nota = CartaDeCorrecaoTests.NotaAutorizada();
            // "capturar entidade por" Emitente (GeneralSetting), que decide a empresa de um XML de saída
            var geral = GeneralSetting.GetSettingCurrent();
            geral.EntityBy = (int)EntityByEnum.emitter;
            geral.Update();

            string resposta;
            try
            {
                resposta = new ServicoApiDfe().AddByApi(nota.XmlSefaz.UnZipStr(), InOrOutEnum.Saida);
            }
            finally
            {
                BancoDeTeste.Sql("UPDATE \"DBInvOne\".\"GeneralSetting\" SET \"EntityBy\" = 0");
            }

            Assert.True(!resposta.Contains("Não foi encontrada empresa"), resposta);
        }

        // GET v3 consultar de duas NF-e autorizadas, pelo serviço da API (--recebimento_api) com a configuração do serviço: o
        // ambiente aponta a empresa do SAP e a conexão que a rota abre (Program.SetSetupConnectionAndConncted) lê o DBInvOne.
        [Fact]
        public void ConsultaV3TrazTotalNumeroECliente()
        {
            var notas = new[] { CartaDeCorrecaoTests.NotaAutorizada(), CartaDeCorrecaoTests.NotaAutorizada() };
            var porta = ApiDeRecebimentoTests.PortaLivre();
            ServiceConfig.TokenApi = "token-de-teste";
            ServiceConfig.PortaApi = porta.ToString();
            ServiceConfig.CompanyDb = BancoDeTeste.CompanyDb;
            ServiceConfig.BancoDeDadosConfigurados = new[] { new BancoDeDadosSap { Embiente = "teste", BancoDeDados = BancoDeTeste.CompanyDb } };
            var servico = ApiDeRecebimentoTests.IniciarServico("--recebimento_api");
            var documentos = new List<NotaFiscalConsultaRetorno>();
            try
            {
                foreach (var nota in notas)
                {
                    var resposta = ApiDeRecebimentoTests.Get($"http://127.0.0.1:{porta}/api/v3/teste/invent/docs/consultar?batchId={nota.BatchId}", "token-de-teste");
                    Assert.True(resposta.Item1 == HttpStatusCode.OK, resposta.Item2);
                    documentos.Add(JsonConvert.DeserializeObject<List<NotaFiscalConsultaRetorno>>(resposta.Item2).Single());
                }
            }
            finally
            {
                typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servico, null);
            }

            Assert.Equal(notas.Select(n => n.BatchId), documentos.Select(d => d.BatchId));
            Assert.All(documentos, d => Assert.Equal(100m, d.DocTotal));
            Assert.All(documentos, d => Assert.Equal(100m, d.NfeValue));
            Assert.All(documentos, d => Assert.Equal("CLIENTE TESTE LTDA", d.CardName));
            Assert.Equal(2, documentos.Select(d => d.Serial).Where(n => n > 0).Distinct().Count());
        }

        // A consulta de uma NF-e autorizada (RetornoDfe, como o ModuloApi a chama) traz o PDF binário da sua DANFE como texto, um
        // caractere por byte na página de código 1252, de onde o cliente tira de volta os mesmos bytes.
        [Fact]
        public void ConsultaTrazOPdfDaDanfeSemPerderBytes()
        {
            var nota = CartaDeCorrecaoTests.NotaAutorizada();
            var empresa = EmpresaDeTeste.Obter();
            var pasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "danfe-api-" + System.Guid.NewGuid().ToString("N"))).FullName;
            var pdf = Encoding.ASCII.GetBytes("%PDF-1.4\n").Concat(Enumerable.Range(0, 8192).Select(i => (byte)i)).ToArray();
            var anterior = empresa.PathToDanfe;
            empresa.PathToDanfe = pasta;
            empresa.Update();
            RetornoNfe retorno;
            try
            {
                File.WriteAllBytes(empresa.ObterCaminhoDoDanfe(nota.KeyNfe + ".pdf", nota.DataDeAutorizacao, true), pdf);
                var consulta = JsonConvert.SerializeObject(new[] { new Parametros { entidadeId = nota.CompanyId, numeroDocumento = nota.DocEntry, tipoDocumento = nota.DocType } });
                retorno = JsonConvert.DeserializeObject<RetornoNfe>(new ServicoApiDfe().RetornoDfe(consulta));
            }
            finally
            {
                empresa.PathToDanfe = anterior;
                empresa.Update();
            }

            Assert.True(retorno.Sucesso, retorno.Menssagem);
            Assert.Equal(pdf, Encoding.GetEncoding(1252).GetBytes(retorno.ArquivoPdf));
        }
    }
}
