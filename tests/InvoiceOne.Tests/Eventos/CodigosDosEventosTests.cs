using System;
using System.Linq;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Events;
using InvoiceOne.Tests.Infra;
using Xunit;

namespace InvoiceOne.Tests.Eventos
{
    // As numerações que o código cruza: os códigos do catálogo do wizard da Reforma Tributária são membros do
    // EventTypeEnum, e a tabela de situação da SEFAZ dá a cada cStat de evento o efeito que o mapeamento de status lê.
    public class CodigosDosEventosTests
    {
        [Fact]
        public void CodigosDoWizardSaoTiposDeEvento()
        {
            Assert.All(EventoReformaTributariaTipos.Eventos, codigo => Assert.True(Enum.IsDefined(typeof(EventTypeEnum), codigo), codigo.ToString()));
            Assert.True(EventoReformaTributariaTipos.Contem(EventTypeEnum.PagamentoIntegralCreditoPresumido));
            Assert.False(EventoReformaTributariaTipos.Contem(EventTypeEnum.LetterCorrection));
        }

        [Fact]
        public void EventoRegistradoTemOEfeitoQueOMapeamentoDeStatusLe()
        {
            BancoDeTeste.Iniciar();
            var servico = new ServicoDeComunicacaoDaSefazWebService();
            Assert.Equal(new[] { "VINC", "EVRG", "AEPC" }, new[] { 135, 136, 124 }.Select(c => servico.ObterCodigoMensagemSefaz(c).CodigoStatusEfeito));
        }
    }
}
