using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using TaxOne.DI;
using TaxOne.DI.Archives;
using TaxOne.DI.Entidades;

namespace InvoiceOne.Tests.Infra
{
    // A1 test certificates kept for an entity as the program keeps them: a1-teste.pfx (self-signed, valid to 2046) and
    // a1-vencido.pfx (expired), made with openssl pkcs12 -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1, which
    // Mono reads; password 1234.
    public static class CertificadoDeTeste
    {
        public const string Senha = "1234";

        // Saves the .pfx (Archive) and the EntidadeCertificado of entidadeId in SBO_TaxOne; BancoDeTeste.Iniciar first.
        public static X509Certificate2 Cadastrar(int entidadeId, bool vencido = false)
        {
            var pfx = File.ReadAllBytes(Path.Combine(BancoDeTeste.Raiz, "tests", "InvoiceOne.Tests", "Infra", vencido ? "a1-vencido.pfx" : "a1-teste.pfx"));
            var arquivo = DBTaxOne.CreateObject<Archive>();
            arquivo.FileName = "a1.pfx";
            arquivo.File = new MemoryStream(pfx);
            arquivo.Add();
            var certificado = new X509Certificate2(pfx, Senha);
            var registro = DBTaxOne.CreateObject<EntidadeCertificado>();
            registro.EntidadeId = entidadeId;
            registro.ArchiveId = arquivo.Id;
            registro.NomeDoArquivo = arquivo.FileName;
            registro.Certificado = certificado.Subject;
            registro.SenhaDescriptografada = Senha;
            registro.DataExpiracao = certificado.NotAfter;
            registro.Add();
            return certificado;
        }
    }
}
