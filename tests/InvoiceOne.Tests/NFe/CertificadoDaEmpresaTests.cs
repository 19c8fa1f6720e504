using System;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.Tests.Infra;
using Xunit;

namespace InvoiceOne.Tests.NFe
{
    // The A1 certificate that signs and opens the SEFAZ connections, as the SEFAZ web service picks it for authorisation,
    // cancel and disabling (ServicoDoCertificado.CarregarCertificadoMais of the company).
    public class CertificadoDaEmpresaTests
    {
        [Fact]
        public void PulaOCertificadoVencidoERecusaEmpresaSoComVencido()
        {
            BancoDeTeste.Iniciar();
            CertificadoDeTeste.Cadastrar(901, vencido: true);
            var valido = CertificadoDeTeste.Cadastrar(901);
            CertificadoDeTeste.Cadastrar(902, vencido: true);
            var servico = new ServicoDoCertificado();

            Assert.Equal(valido.Thumbprint, servico.CarregarCertificadoMais(901).Thumbprint);
            Assert.Contains("expirado", Assert.Throws<Exception>(() => servico.CarregarCertificadoMais(902)).Message);
        }
    }
}
