/*
 * Options holder with protocolo, both cpfCnpj values and token, plus a Status typed by the
 * IntegracaoNfstStatusEnum that the integration tables also use.
 */
namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{
    using InvoiceOne.DI.Importers.NfseWeb.Infra;

    public class OpcoesRealizarConsulta
    {
        public string protocolo { get; set; }
        public string cpfCnpjSoftwareHouse { get; set; }
        public string cpfCnpjTomador { get; set; }
        public string token { get; set; }
        public IntegracaoNfstStatusEnum Status { get; set; }
    }
}
