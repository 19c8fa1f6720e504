using System;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Tests.Infra;
using InvoiceOne.Tests.Service;
using TaxOne.Tipos;
using Xunit;

namespace InvoiceOne.Tests.Eventos
{
    // Contingência EPEC: o envio (--send1_nfe) registra o evento prévio de emissão; de volta à emissão normal, o serviço de
    // sincronização da EPEC (--nfe_epec) envia a NF-e com a chave e o tpEmis 4 do evento.
    public class EpecTests
    {
        private static Process Enviar(Process process, SettingCompany empresa)
        {
            empresa.EnvioViaServico = true;
            new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(empresa).EnvioParaSefaz(process.BatchId, empresa);
            return DBInvOne.GetByKey<Process>(process.BatchId);
        }

        [Fact]
        public void NotaEmEpecEhAutorizadaDepoisComTpEmis4()
        {
            SefazDeTeste.Garantir();
            var empresa = EmpresaDeTeste.Obter();
            var process = NotaDeTeste.Nova();
            empresa.EmissionIdEnum = EmissionTypeEnum.ContingenciaDPEC;
            empresa.DataHoraContingencia = DateTime.Now;
            empresa.JustificativaContingencia = "Falha de comunicacao com a SEFAZ autorizadora";
            empresa.Update();
            try
            {
                var lote = Enviar(process, empresa);
                Assert.Equal(ProcessStatusEnum.AuthorizedEpec, lote.StatusIdEnum);
                Assert.Equal('4', lote.KeyNfe[34]);
            }
            finally
            {
                empresa.EmissionIdEnum = EmissionTypeEnum.Normal;
                empresa.Update();
            }

            var autorizado = Enviar(process, new SettingService().GetSettingByCompanyId(empresa.CompanyId));
            Assert.Equal(ProcessStatusEnum.Authorized, autorizado.StatusIdEnum);
            Assert.Equal('4', autorizado.KeyNfe[34]);
            Assert.Contains("<tpEmis>4</tpEmis>", autorizado.XmlEnvAssinado.UnZipStr());
        }

        // Empresa com o provedor SEFAZ em massa (SOAP), que a tela de configurações grava com ApiEnabled: em contingência o
        // serviço de envio registra a EPEC (136); de volta à emissão normal, o de sincronização da EPEC autoriza a NF-e com tpEmis 4.
        [Fact]
        public void EpecDaEmpresaSefazEmMassaEhRegistradaEAutorizadaPelosServicos()
        {
            SefazDeTeste.Garantir();
            var empresa = EmpresaDeTeste.Obter();
            var process = NotaDeTeste.Nova();
            Process Lote() => DBInvOne.GetByKey<Process>(process.BatchId);
            empresa.ApiEnabled = true;
            empresa.ProvedorSefazIdEnum = ProvedorSefazEnum.SefazEmMassaSoap;
            empresa.EmissionIdEnum = EmissionTypeEnum.ContingenciaDPEC;
            empresa.DataHoraContingencia = DateTime.Now;
            empresa.JustificativaContingencia = "Falha de comunicacao com a SEFAZ autorizadora";
            empresa.Update();
            try
            {
                EnvioDeEmailTests.Rodar("--send1_nfe", () => Lote().StatusIdEnum != ProcessStatusEnum.Process);
                Assert.Equal(ProcessStatusEnum.AuthorizedEpec, Lote().StatusIdEnum);
                Assert.Contains(DBInvOne.GetAll<ProcessHist>(), h => h.BatchId == process.BatchId && h.ReturnId == 136);

                empresa.EmissionIdEnum = EmissionTypeEnum.Normal;
                empresa.Update();
                EnvioDeEmailTests.Rodar("--nfe_epec", () => Lote().StatusIdEnum != ProcessStatusEnum.AuthorizedEpec);
                Assert.Equal(ProcessStatusEnum.Authorized, Lote().StatusIdEnum);
                Assert.Contains("<tpEmis>4</tpEmis>", Lote().XmlEnvAssinado.UnZipStr());
            }
            finally
            {
                empresa.ApiEnabled = false;
                empresa.ProvedorSefazIdEnum = ProvedorSefazEnum.Sefaz;
                empresa.EmissionIdEnum = EmissionTypeEnum.Normal;
                empresa.Update();
            }
        }
    }
}
