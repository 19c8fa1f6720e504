using System.Security.Cryptography.X509Certificates;

namespace TaxOne.DI.Entidades
{
    public class DadosDoCertificado
    {
        public X509Certificate2 Certificado { get; set; }

        // the .pfx written to disk and its password, for the APIs that take the file
        public string Caminho { get; set; }
        public string Senha { get; set; }
    }
}
