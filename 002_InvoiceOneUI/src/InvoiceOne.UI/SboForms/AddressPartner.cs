using Nampula.DI.B1.Documents;

namespace InvoiceOne.UI.SboForms
{
    /// <summary>
    /// The business partner's address form SAP opens over a purchase invoice or credit note: DocumentFormSystem's
    /// FORM_LOAD (CreateButtonEvent) handles it for the document beneath; the NF-e folder is not added to it.
    /// </summary>
    public class AddressPartner : DocumentFormSystem
    {
        public AddressPartner()
               : base(eDocumentObjectType.oPurchaseInvoices, DocumentUniqueIDType.AddressPartner)
        {
        }
    }
}
