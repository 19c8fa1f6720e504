/*
 * Switches the company to EPEC contingency and sends a test note, expecting the prior-emission
 * event to be registered with emission type 4 in the access key. It then restores normal emission
 * and sends the same batch again. That send should be authorised and keep type 4 in both the key
 * and the signed XML. Enviar runs the SEFAZ send for the batch and returns the reloaded process.
 */
using System;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Tests.Infra;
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
                // Index 34 of the 44-digit access key is the emission-type digit, tpEmis.
                Assert.Equal('4', lote.KeyNfe[34]);
            }
            finally
            {
                // Restoring the type in finally keeps a failed assertion from leaving the shared
                // company in contingency for other tests.
                empresa.EmissionIdEnum = EmissionTypeEnum.Normal;
                empresa.Update();
            }

            // The settings are read again so the second send sees the normal emission type just
            // saved.
            var autorizado = Enviar(process, new SettingService().GetSettingByCompanyId(empresa.CompanyId));
            Assert.Equal(ProcessStatusEnum.Authorized, autorizado.StatusIdEnum);
            Assert.Equal('4', autorizado.KeyNfe[34]);
            Assert.Contains("<tpEmis>4</tpEmis>", autorizado.XmlEnvAssinado.UnZipStr());
        }
    }
}
