using System.Security.Cryptography.X509Certificates;

namespace TaxOne.DI.Entidades
{
    public class DadosDoCertificado
    {
        public X509Certificate2 Certificado { get; set; }

        // o .pfx gravado em disco e a sua senha, para as APIs que recebem o arquivo
        public string Caminho { get; set; }
        public string Senha { get; set; }
    }
}
