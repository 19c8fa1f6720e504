/*
 * Exposes the access key of a referenced document from an NF-e 4.00 ide/NFref choice element, but
 * only when the chosen element is refNFe.
 */
using Nfe400;

namespace InvoiceOne.DI.Importers.Xmls.Nfe400
{
    public class Nfe400ReferenceXml : IXmlReference
    {
        private TNFeInfNFeIdeNFref _docRef;

        public Nfe400ReferenceXml(TNFeInfNFeIdeNFref docRef)
        {
            _docRef = docRef;
        }

        public string refNFe
        {
            get
            {
                // NFref holds a single choice item. When ItemElementName names a different
                // reference kind, an empty string is returned instead of that item's value.
                if (_docRef.ItemElementName != ItemChoiceType1.refNFe)
                    return string.Empty;
                return _docRef?.Item?.ToString();
            }
            set
            {

            }
        }
    }
}
