/*
 * Request sent to the provider to manifest an event on a document, identified by entity, event
 * type, access key, event code and protocol.
 */
namespace InvoiceOne.DI.Importers.DFe.ProvedorExterno
{
    public class TransmitirManifestoEnvio
    {
        public int EntidadeId { get; set; }        
        public DocReceivedEventEnum EventoEnum { get; set; }            
        public string ChaveDeAcesso { get; set; }
        public string CodigoDoEvento { get; set; }
        public string ProtocoloDoEvento { get; set; }
    }
}
