/*
 * Result carrying a Menssagem text and an Erro flag.
 */
namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{
    public class RetornoCadastroCertificado
    {
        public string Menssagem { get; set; }
        public bool Erro { get; set; }
    }
}
