/*
 * Names a document by id and key, with an event code and a justification text.
 */
namespace InvoiceOne.DI.ApiRestDfe
{
    public class ManifestoDfe
    {
        public int documentoId { get; set; }
        public string chave { get; set; }
        public int evento { get; set; }
        public string justificativa { get; set; }
    }
}
