/*
 * Plain holder for two XML strings, a NotaCancelada flag, and the Protocolo and Identificador of
 * one imported item.
 */
namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{
    public class DadadosImportacao
    {
        public string XmlNfe { get; set; }
        public string XmlNfse { get; set; }
        public bool NotaCancelada { get; set; }
        public string Protocolo { get; set; }
        public string Identificador { get; set; }
    }
}
