using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.DFe.Integracoes._pribeDex.Api
{
    // "data" da resposta da 4Unity a um envio de documentos: os documentos que ela recebeu.
    public class RetornoDocumentosItens
    {
        public List<RetornoDocumentosItensDocumento> documents { get; set; }
    }

    public class RetornoDocumentosItensDocumento
    {
        public string document_id { get; set; }
    }
}
