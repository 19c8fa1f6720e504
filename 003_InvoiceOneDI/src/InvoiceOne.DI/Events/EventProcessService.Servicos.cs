/*
 * Serves the event-sending and event-return loops. TrySendEvent loads one event and its company's
 * settings, then routes it by event type to the matching web service call. TryProcessReturn reads
 * the correction-letter events awaiting a return and handles those of one company's settings.
 * GetSettingCompanies supplies the settings list that the return loop walks. Both entry points
 * mark the settings they pass on as a service-driven send before any communication call receives
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;

namespace InvoiceOne.DI.Events
{
    // O que os serviços de eventos do 001 (ServicoDoWindowsDeEnvioDeEvento, ServicoDoWindowsDoRetornoDeEvento) pedem a esta classe.
    public partial class EventProcessService
    {
        public void TrySendEvent(int eventId, long batchId)
        {
            var evento = DBInvOne.GetByKey<EventProcessNfe>(eventId, "Evento");
            var setting = SettService.GetSettingByCompanyId(evento.CompanyId);
            // Set on the loaded settings object before the switch, so every branch sees the
            // service flag, including the factory path.
            setting.EnvioViaServico = true;
            var webService = new ServicoDeComunicacaoDaSefazWebService();

            switch (evento.EventTypeEnum)
            {
                case EventTypeEnum.AtorInteressadoNfe:
                    webService.EnvioDeEventoAtorInteressadoNfe(batchId, eventId, setting);
                    break;
                case EventTypeEnum.FailureDelivery:
                    webService.EnvioDeEventoInsucessoDeEntrega(batchId, eventId, setting);
                    break;
                case EventTypeEnum.CancelEventFailureDelivery:
                    webService.CancelamentoDeEventoInsucessoDeEntrega(batchId, eventId, setting);
                    break;
                case EventTypeEnum.CanhotoDigital:
                    webService.EnvioDeEventoComprovanteDeEntrega(batchId, eventId, setting);
                    break;
                case EventTypeEnum.CancelamentoDoCanhotoDigital:
                    webService.CancelamentoDeEventoComprovanteDeEntrega(batchId, eventId, setting);
                    break;
                case EventTypeEnum.Econf:
                    webService.EnvioDeEventoEconf(batchId, eventId, setting);
                    break;
                case EventTypeEnum.CancelEventEconf:
                    webService.CancelamentoDeEventoEconf(batchId, eventId, setting);
                    break;
                // Any type not listed above goes through the factory-chosen service as a
                // correction letter, and that includes LetterCorrection itself. A new event type
                // needs its own case or it will be sent this way.
                default:
                    new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(setting).EnvioDeCartaDeCorrecaoParaSefaz(batchId, eventId, setting);
                    break;
            }
        }

        public List<SettingCompany> GetSettingCompanies()
        {
            return DBInvOne.GetAll<SettingCompany>().ToList();
        }

        public void TryProcessReturn(SettingCompany settingCompany)
        {
            settingCompany.EnvioViaServico = true;
            var servico = new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(settingCompany);
            var eventos = new EventProcessNfe().ObterEventosPorStatus((int)EventTypeEnum.LetterCorrection, ProcessStatusEnum.AwaintingReturn);

            // The status query is not scoped by company, so the company filter is applied here in
            // memory.
            foreach (var evento in eventos.Where(e => e.CompanyId == settingCompany.CompanyId))
            {
                servico.LeiaORetornoDaCartaDeCorrecaoDaSefaz(evento.Id, settingCompany);
            }
        }
    }
}
