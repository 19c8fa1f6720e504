using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    /// <summary>
    /// A tela de endereço do parceiro que o SAP abre sobre uma nota fiscal de entrada ou devolução: o FORM_LOAD do
    /// DocumentFormSystem (CreateButtonEvent) a trata pelo documento de baixo; a pasta NF-e não é incluída nela.
    /// </summary>
    public class AddressPartner : DocumentFormSystem
    {
        public AddressPartner()
               : base(eDocumentObjectType.oPurchaseInvoices, DocumentUniqueIDType.AddressPartner)
        {
        }
    }
}
