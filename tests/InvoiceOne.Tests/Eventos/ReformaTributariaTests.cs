/*
 * Creates a Reforma Tributária event for an authorized note through the service the wizard calls,
 * then lets the running event service send it until SEFAZ authorizes it. A second test loads an
 * NCM rate and a CST/cClassTrib from JSON and checks the Imposto Seletivo values that
 * CalculadoraDoIbs derives from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using InvoiceOne.DI;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Processes.DeterminacaoCclass;
using InvoiceOne.DI.Processes.RegrasDeTributo;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Tests.Infra;
using InvoiceOne.Tests.Service;
using InvoiceOne.UI.Services;
using Xunit;

namespace InvoiceOne.Tests.Eventos
{
    // Evento da Reforma Tributária criado pelo serviço que o wizard chama no OK e enviado pelo serviço --api_eventos_reforma.
    public class ReformaTributariaTests
    {
        [Fact]
        public void PrevisaoDeEntregaDoWizardEhEnviadaERegistrada()
        {
            var nota = CartaDeCorrecaoTests.NotaAutorizada();
            // Code 112150 with a delivery forecast three days ahead is expected to create exactly
            // one event for the note's lot, of type PrevisaoEntrega and sequence 1.
            var criados = new ServicoDeCriacaoEventoReformaTributaria().CriarEventos(112150,
                new[] { new NotaFiscalReformaTributariaItem { CompanyId = nota.CompanyId, ProcessBatchId = nota.BatchId, DocDate = DateTime.Today } },
                dPrevEntrega: DateTime.Today.AddDays(3));
            Assert.Equal(1, criados);
            var evento = DBInvOne.GetAll<EventProcessNfe>().Single(e => e.ProcessBatchId == nota.BatchId);
            Assert.Equal(EventTypeEnum.PrevisaoEntrega, evento.EventTypeEnum);
            Assert.Equal(1, evento.NumSeqEvent);

            ServiceConfig.LimiteDeConsumo = "100000";
            var servico = ApiDeRecebimentoTests.IniciarServico("--api_eventos_reforma");
            try
            {
                // Polls every 200 ms for at most 150 rounds, about 30 s, and stops as soon as the
                // event leaves Process; if time runs out the status is still Process and the final
                // assert fails.
                for (var i = 0; i < 150 && DBInvOne.GetByKey<EventProcessNfe>(evento.Id).StatusEnum == ProcessStatusEnum.Process; i++)
                    Thread.Sleep(200);
            }
            finally
            {
                // OnStop is protected on ServiceBase, so it is reached by reflection; running it
                // in finally stops the service even when the wait throws.
                typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servico, null);
            }

            Assert.Equal(ProcessStatusEnum.Authorized, DBInvOne.GetByKey<EventProcessNfe>(evento.Id).StatusEnum);
        }

        // Imposto Seletivo de 10% sobre 1000 com CST 515: 40% diferido (40,00) e 10% de crédito presumido sobre o restante (6,00).
        [Fact]
        public void ImpostoSeletivoComDiferimentoECreditoPresumidoTemOValorReduzido()
        {
            BancoDeTeste.Iniciar();
            // A fresh database gets rate type 9515, an NCM rate of that type valid from yesterday
            // to tomorrow so that today falls inside, and a CST 515 classification pointing to
            // type 9515.
            new ServicoTributacaoCclass().AddTipoAliquota(9515, "Seletivo diferido");
            var aliquota = DBInvOne.CreateObject<AliquotaNcm>();
            aliquota.TipoAliquotaId = 9515;
            aliquota.NcmCode = "22030000";
            aliquota.Ativo = true;
            aliquota.VigenciaInicio = DateTime.Today.AddDays(-1);
            aliquota.VigenciaFim = DateTime.Today.AddDays(1);
            aliquota.AliquotaIS = 10;
            aliquota.PercentualDiferimento = 40;
            aliquota.PercentualCredPresumido = 10;
            aliquota.Add();
            new ServicoTributacaoCclass().CadastrarPorArquivo("[{\"CST\":\"515\",\"DescricaoCST\":\"Diferimento\",\"classificacoesTributarias\":[{\"cClassTrib\":\"515001\"," +
                "\"DescricaoClassTrib\":\"Diferimento\",\"pRedIBS\":0,\"pRedCBS\":0,\"TipoAliquota\":\"9515\",\"IndNFe\":true}]}]");

            var calculadora = new CalculadoraDoIbs();
            // CarregarRegras must run before CalcularImposto so the rate and the classification
            // registered above are seen.
            calculadora.CarregarRegras();
            var imposto = calculadora.CalcularImposto("515", "515001", 1000m, "22030000", "");

            // Traced: 10% of 1000 is 100; taking 40 away leaves 60, and taking 6 from that gives
            // the 54 expected as ValorIBS, with 40 as ValorDiferidoIBS.
            Assert.Equal(new[] { 40m, 54m }, new[] { imposto.ValorDiferidoIBS, imposto.ValorIBS });
        }
    }
}
