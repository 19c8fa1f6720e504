/*
 * Wraps one referenced-document entry from the deserialized 4.00 model as an IXmlInfDoc. The entry
 * is held as object, so its type is checked on every read of the key.
 */
using InvoiceOne.DI.Importers.Xmls;
using System.Linq;
using TaxOne.Tipos;
using CTe_v400;

namespace InvoiceOne.DI.Importers.Xmls.CTeOs400
{
    public class CteOs400InfDocXml : IXmlInfDoc
    {
        private object _cteInf;

        public CteOs400InfDocXml(object  cteInf)
        {
            _cteInf = cteInf;
        }
        public string KeyDocReferenced
        {
            get
            {
                // Only an exact TCTeOSInfCteInfCTeNormInfDocRef matches; any other type, including
                // a subclass, yields an empty key.
                if (_cteInf.GetType() == typeof(TCTeOSInfCteInfCTeNormInfDocRef))
                {
                    TCTeOSInfCteInfCTeNormInfDocRef inf = _cteInf as TCTeOSInfCteInfCTeNormInfDocRef;
                    if (inf == null) return string.Empty;
                    // Items and ItemsElementName are parallel arrays, so the first item whose tag
                    // is nDoc is returned as a string; a null Items short-circuits the chain and
                    // returns null, not empty.
                    return inf.Items?.Where((item, i) => inf.ItemsElementName[i] == ItemsChoiceType.nDoc).FirstOrDefault().To<string>();
                }
                return string.Empty;
            }
            set { }
        }
    }
}
