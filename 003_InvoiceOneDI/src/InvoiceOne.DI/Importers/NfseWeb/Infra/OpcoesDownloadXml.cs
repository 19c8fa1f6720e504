/*
 * Plain options holder that pairs Identificador and Protocolo with the token and the cpfCnpj and
 * imTomador values.
 */
namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{
    public class OpcoesDownloadXml
    {
        public string Identificador { get; set; }
        public string Protocolo { get; set; }        
        public string cpfCnpjSoftwareHouse { get; set; }
        public string cpfCnpjTomador { get; set; }
        public string imTomador { get; set; }
        public string token { get; set; }
    }
}
