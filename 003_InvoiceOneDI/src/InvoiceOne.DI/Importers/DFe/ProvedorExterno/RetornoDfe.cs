/*
 * Plain data holder for one document returned by the external provider: its identifiers, its XML
 * in several forms, a printable rendering and the paths of saved attachments.
 */
namespace InvoiceOne.DI.Importers.DFe.ProvedorExterno
{
    public class RetornoDfe
    {
        public string Id { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string Xml { get; set; }
        public string Danfe { get; set; }
        public string XmlDeAutorizacao { get; set; }
        public string XmlNfseAutorizado { get; set; }
        public string CaminhoDoAnexoXml { get; set; }
        public string CaminhoDoAnexoPdf { get; set; }
    }
}
