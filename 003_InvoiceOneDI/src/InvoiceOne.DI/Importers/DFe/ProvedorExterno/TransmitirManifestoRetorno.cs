/*
 * Result of sending a manifest: the entity, the provider's request id, a message and an error
 * flag.
 */
namespace InvoiceOne.DI.Importers.DFe.ProvedorExterno
{
    public class TransmitirManifestoRetorno
    {
        public int EntidadeId { get; set; }        
        public string RequestId { get; set; }
        public string Mensagem { get; set; }
        public bool Erro { get; set; }
    }
}
