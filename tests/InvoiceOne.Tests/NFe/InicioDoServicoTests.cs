using System;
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
    }
}
