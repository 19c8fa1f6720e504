/*
 * Wraps a CTe document-info node held as object and exposes the NF-e key it references when the
 * node is an NF-e entry. Any other node type yields an empty string.
 */
using CTe_v300;

namespace InvoiceOne.DI.Importers.Xmls.CTe300
{
    public class Cte300InfDocXml : IXmlInfDoc
    {
        object _cteInf;
        public Cte300InfDocXml(object cteInf)
        {
            _cteInf = cteInf;
        }

        public string KeyDocReferenced
        {
            get
            {
                // This is an exact runtime type comparison, so a subclass of the NF-e node type
                // also takes the empty-string branch.
                if (_cteInf.GetType() == typeof(TCTeInfCteInfCTeNormInfDocInfNFe))
                {
                    TCTeInfCteInfCTeNormInfDocInfNFe _cteNorm = _cteInf as TCTeInfCteInfCTeNormInfDocInfNFe;
                    if (_cteNorm == null) return string.Empty;
                    return _cteNorm.chave;
                }
                else
                {
                    return string.Empty;
                }
            }
            set { }
        }
    }
}
