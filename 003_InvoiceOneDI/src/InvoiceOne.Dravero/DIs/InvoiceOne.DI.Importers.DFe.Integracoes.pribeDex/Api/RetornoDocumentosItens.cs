using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.DFe.Integracoes._pribeDex.Api
{
    // "data" of the 4Unity reply to a document post: the documents it took in.
    public class RetornoDocumentosItens
    {
        public List<RetornoDocumentosItensDocumento> documents { get; set; }
    }

    public class RetornoDocumentosItensDocumento
    {
        public string document_id { get; set; }
    }
}
