/*
 * Mutable settings bag holding an IBGE code, tax IDs and municipal registrations for software
 * house, taker and provider, credentials, a token, a validation type, two flags and a certificate.
 */
using System.Security.Cryptography.X509Certificates;

namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{
    public class OpcoesRegistrarConsulta
    {
        public string codigoIbge { get; set; }
        public string cpfCnpjSoftwareHouse { get; set; }
        public string cpfCnpjTomador { get; set; }
        public string imTomador { get; set; }
        public string cpfCnpjPrestador { get; set; }
        public string imPrestador { get; set; }
        public string usuario { get; set; }
        public string senha { get; set; }
        /// <summary>
        /// The period bounds are strings here, unlike the DateTime periods in the other parameter
        /// classes.
        /// </summary>
        public string periodoInicio { get; set; }
        public string periodoFim { get; set; }
        public string token { get; set; }
        public TipoDeValidacao tipoValidacao { get; set; }
        public bool login { get; set; }
        public bool IsInvent { get; set; }
        public X509Certificate2 Certificado { get; set; }
    }
}
