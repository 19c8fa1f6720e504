/*
 * Plain holder for a certificate registration reply, with mensagem, erro and a Rejeitado flag.
 */
namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{
    public class CadastrarCertificadoRetorno
    {
        public string mensagem { get; set; }
        public string erro { get; set; }

        public bool Rejeitado { get; set; }
    }
}
