using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRestDfe;
using InvoiceOne.DI.Importers;
using InvoiceOne.Tests.Eventos;
using InvoiceOne.Tests.Infra;
using TaxOne.Api.Dominio;
using TaxOne.Api.Servicos;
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
                resposta = new ServioApiDfe().AddByApi(nota.XmlSefaz.UnZipStr(), InOrOutEnum.Saida);
            }
            finally
            {
                BancoDeTeste.Sql("UPDATE \"DBInvOne\".\"GeneralSetting\" SET \"EntityBy\" = 0");
            }

            Assert.True(!resposta.Contains("Não foi encontrada empresa"), resposta);
        }

        [Fact]
        public void ConsultaV3TrazTotalNumeroECliente()
        {
            var nota = CartaDeCorrecaoTests.NotaAutorizada();

            // o banco em que o módulo conectou (Program.SetSetupConnectionAndConncted) é o corrente: aqui o DBInvOne
            var parametros = Nampula.DI.Connection.Instance.ConnectionParameter;
            parametros.Database = "DBInvOne";
            NotaFiscalConsultaRetorno documento;
            try
            {
                documento = new ServicoDeDocumentosFiscais().ObterDocumentos(new Requisicao { companyDb = BancoDeTeste.CompanyDb, batchId = nota.BatchId }).Single();
            }
            finally
            {
                parametros.Database = null;
            }

            Assert.Equal(EmpresaDeTeste.Cnpj, documento.CNPJ);
            Assert.Equal(100m, documento.DocTotal);
            Assert.True(documento.Serial > 0);
            Assert.Equal("CLIENTE TESTE LTDA", documento.CardName);
        }
    }
}
