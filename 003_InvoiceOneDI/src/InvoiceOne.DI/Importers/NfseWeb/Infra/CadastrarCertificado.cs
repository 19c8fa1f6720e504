/*
 * Plain data holder for certificate registration, with a token, both cpfCnpj values, arquivo,
 * senha and the raw certificado bytes.
 */
namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{
    public class CadastrarCertificado
    {
        public string token { get; set; }
        public string cpfCnpjSoftwareHouse { get; set; }
        public string cpfCnpjTomador { get; set; }
        public string arquivo { get; set; }
        public string senha { get; set; }
        public byte[] certificado { get; set; }
    }
}
