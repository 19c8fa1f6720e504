/*
 * Turns one of three CTe node kinds into the single referenced-key string that IXmlReference
 * expects: an NF-e document entry, a cancellation or a complement. The typed constructors limit
 * what can be stored, and the getter picks the key field by matching on the stored type.
 */
using CTe_v300;

namespace InvoiceOne.DI.Importers.Xmls.CTe300
{
    public class Cte300ReferenceXml : IXmlReference
    {
        object _docRef;

        public Cte300ReferenceXml(TCTeInfCteInfCTeNormInfDocInfNFe docRef)
        {
            _docRef = docRef;
        }
        public Cte300ReferenceXml(TCTeInfCteInfCteAnu docRef)
        {
            _docRef = docRef;
        }
        public Cte300ReferenceXml(TCTeInfCteInfCteComp docRef)
        {
            _docRef = docRef;
        }
        public string refNFe
        {
            get
            {
                // A node without a key in its field breaks out to the shared empty-string return.
                // A null passed to any constructor matches no type pattern, reaches default and
                // also yields string.Empty.
                switch (_docRef)
                {
                    case TCTeInfCteInfCTeNormInfDocInfNFe u:
                        if (!string.IsNullOrEmpty(u.chave)) return u.chave;
                        break;
                    case TCTeInfCteInfCteAnu u:
                        if (!string.IsNullOrEmpty(u.chCte)) return u.chCte;
                        break;
                    case TCTeInfCteInfCteComp u:
                        if (!string.IsNullOrEmpty(u.chCTe)) return u.chCTe;
                        break;
                    default:
                        break;

                }

                return string.Empty;
            }
            set { }
        }
    }
}
