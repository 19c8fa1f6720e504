using System;
using InvoiceOne.DI.Processes;
using InvoiceOne.Tests.Infra;
using Xunit;

namespace InvoiceOne.Tests.NFe
{
    // O CFOP da linha é lido para a enumeração do leiaute (TCfop): um código que a tabela não tem recusa o mapeamento
    // com a mensagem do campo e da coluna de onde veio.
    public class CfopDaNotaTests
    {
        private static Process NotaComCfop(string cfop, string leiaute)
        {
            var nota = NotaDeTeste.Nova();
            // o CFOP existe no SAP (OCFP), a natureza da operação vem dele
            BancoDeTeste.Sql($"INSERT INTO \"{BancoDeTeste.CompanyDb}\".\"OCFP\" (\"AbsEntry\",\"Code\",\"Descrip\") SELECT {nota.DocEntry + 1000},'{cfop}','Outra saída' WHERE NOT EXISTS (SELECT 1 FROM \"{BancoDeTeste.CompanyDb}\".\"OCFP\" WHERE \"Code\" = '{cfop}');" +
                $"UPDATE \"{BancoDeTeste.CompanyDb}\".\"INV1\" SET \"CFOPCode\" = '{cfop}' WHERE \"DocEntry\" = {nota.DocEntry}");
            nota.LayoutVersion = leiaute;
            return nota;
        }

        [Fact]
        public void Nfe310ComCfopInexistenteEhRecusadaComAMensagemDoCampo()
        {
            var nota = NotaComCfop("5999", "3.10");

            var erro = Assert.ThrowsAny<Exception>(() => new InvoiceMapperFactory().CreatInvoiceMapper(nota).GetCreatedXml(nota, false));

            Assert.Contains("Valor [5999] inválido para o campo [CFOP]", erro.Message);
        }
    }
}
