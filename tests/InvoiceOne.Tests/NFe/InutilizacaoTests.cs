using System.Collections.Generic;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Tests.Infra;
using Xunit;

namespace InvoiceOne.Tests.NFe
{
    // Disabling (inutilização) of a number at the SEFAZ (the local stand-in): asked for as the document screen does it
    // (ProcessService.SendToDisabling), then handed to the SEFAZ communication service as the send queues do.
    public class InutilizacaoTests
    {
        private static ProcessStatusEnum Inutilizar(Process process)
        {
            SefazDeTeste.Garantir();
            new ProcessService().SendToDisabling(new List<Process> { process }, "Numero pulado por erro de digitacao no SAP");
            var empresa = new SettingService().GetSettingByCompanyId(process.CompanyId);
            empresa.EnvioViaServico = true;
            new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(empresa).EnvioParaSefaz(process.BatchId, empresa);
            return DBInvOne.GetByKey<Process>(process.BatchId).StatusIdEnum;
        }

        [Fact]
        public void NumeroNaoEnviadoEhInutilizado()
        {
            Assert.Equal(ProcessStatusEnum.Disabled, Inutilizar(NotaDeTeste.Nova()));
        }

        [Fact]
        public void NumeroJaInutilizadoTemAInutilizacaoRejeitada()
        {
            var primeira = NotaDeTeste.Nova();
            Inutilizar(primeira);

            // cStat 256 (a number of the range already disabled), whose status comes from the MessageReturn seed
            Assert.Equal(ProcessStatusEnum.Rejected, Inutilizar(NotaDeTeste.Nova(primeira.DocEntry)));
        }
    }
}
