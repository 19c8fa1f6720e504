/*
 * Picks the SEFAZ communication implementation that matches a company setting's provider. It also
 * checks that a company, either given directly or found through a stored process, has a setting.
 * Settings are read through one SettingService held by each factory instance.
 */
using System;
using InvoiceOne.DI.Settings;
using InvoiceOne.DI.Processes;

namespace InvoiceOne.DI.ApiRest
{
    public class FabricaDeServicosDaSefaz
    {
        private readonly SettingService _settingService = new SettingService();

        public FabricaDeServicosDaSefaz()
        {
        }

        /// <summary>
        /// The log argument is accepted but not used.
        /// </summary>
        public FabricaDeServicosDaSefaz(TaxOne.Tipos.Log.ILog log)
        {
        }

        /// <summary>
        /// ApiRest, ApiRestPersonalizado and CloudFiori get the API service; Sefaz and
        /// SefazEmMassaSoap get the web-service one. Any other provider throws.
        /// </summary>
        public  IServicoDeComunicacaoDaSefaz ObterServicoDeComunicacaoDaSefaz(SettingCompany setting)
        {
            switch (setting.ProvedorSefazIdEnum)
            {
                case ProvedorSefazEnum.ApiRest:
                case ProvedorSefazEnum.ApiRestPersonalizado:
                case ProvedorSefazEnum.CloudFiori:
                    return new ServicoDeComunicacaoDaSefazApi();
                case ProvedorSefazEnum.Sefaz:
                case ProvedorSefazEnum.SefazEmMassaSoap:
                    return new ServicoDeComunicacaoDaSefazWebService();
                default:
                    throw new Exception("Provedor de Comunicação não encontrada!");
            }
        }

        /// <summary>
        /// Loads the process by its id and checks the setting of the company that owns it.
        /// </summary>
        public void VerificaSeEnviarApiEstaHabilitado(long processBatchId)
        {
            Process nfeLote = DBInvOne.GetByKey<Process>(processBatchId, "Processo da NF-e");
            VerificaSeEnviarApiEstaHabilitadoParaEmpresa(nfeLote.CompanyId);
        }

        public void VerificaSeEnviarApiEstaHabilitadoParaEmpresa(int companyId)
        {
            VerificaSeEnviarApiEstaHabilitado(_settingService.GetSettingByCompanyId(companyId));
        }

        /// <summary>
        /// The only check is for a missing setting, which throws ArgumentNullException.
        /// </summary>
        private static void VerificaSeEnviarApiEstaHabilitado(SettingCompany setting)
        {
            if (setting == null)
                throw new ArgumentNullException(nameof(setting));
        }

        public SettingCompany GetSettingByCompanyId(int companyId) => _settingService.GetSettingByCompanyId(companyId);
    }
}
