/*
 * Every member takes the company's SettingCompany together with a batch id, a process, an event id
 * or a disabling record. So callers first load the settings, and the factory picks the
 * implementation from those same settings.
 */
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;

namespace InvoiceOne.DI.ApiRest
{
    // O canal que a FabricaDeServicosDaSefaz entrega: ServicoDeComunicacaoDaSefazWebService (direto na SEFAZ)
    // ou ServicoDeComunicacaoDaSefazApi (provedor REST).
    public interface IServicoDeComunicacaoDaSefaz
    {
        /// <summary>
        /// DisablingMapper.CreateXmlAndUpdateStatus calls this with the batch id when a single
        /// note's number is disabled.
        /// </summary>
        void EnvioParaSefaz(long pBatchId, SettingCompany setting);

        void EmitirNotaNaSefaz(Process process, SettingCompany setting, string xml, ProcessStatusEnum processStatusEnum);

        void LeiaORetornoDaSefaz(long processBatchId, SettingCompany setting);

        void LeiaORetornoDaSefazApi(long processBatchId, SettingCompany setting);

        /// <summary>
        /// When somenteDownload is left out, it is false.
        /// </summary>
        ProcessHist LerORetornoEnvio(Process process, SettingCompany setting, bool somenteDownload = false);

        void ProcessarArquivosDeRetorno(Process process, SettingCompany setting);

        void ProcessarArquivosDeRetornoDosEventos(EventProcessNfe eventProcess, SettingCompany setting);

        void TenteObterODanfDaNfe(Process process, SettingCompany setting, bool somenteDownload = false);

        /// <summary>
        /// The XML is returned as a string. somenteVisualizarXml defaults to false.
        /// </summary>
        string VisualizarXmlDeEnvio(Process process, string xml, SettingCompany setting, string folderPath, bool somenteVisualizarXml = false);

        /// <summary>
        /// DisablingMapper uses this for a disabled number range, when there is no batch id.
        /// </summary>
        void EnvioInutilizacaoParaSefaz(DisablingProcess disabling, SettingCompany setting);

        void EnvioDeCartaDeCorrecaoParaSefaz(long pBatchId, int eventId, SettingCompany setting);

        void LeiaORetornoDaCartaDeCorrecaoDaSefaz(int eventId, SettingCompany setting);

        string ConsultarRetornoXmlCartaCorrecao(int eventId, SettingCompany setting);
    }
}
