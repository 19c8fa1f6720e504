/*
 * Wraps one RetornoDocumentosItens object under a property named data.
 */
namespace InvoiceOne.DI.Importers.DFe.Integracoes._pribeDex.Api
{   
    public class RetornoDocumentos
    {      
        public RetornoDocumentosItens data { get; set; }
    }

}
