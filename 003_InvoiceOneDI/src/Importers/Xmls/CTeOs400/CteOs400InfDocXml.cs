using InvoiceOne.DI.Importers.Xmls;
using TaxOne.Tipos;
using static CTe_v400;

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
                if (_cteInf.GetType() == typeof(TCTeOSInfCteInfCTeNormInfDocRef))
                {
                    TCTeOSInfCteInfCTeNormInfDocRef inf = _cteInf as TCTeOSInfCteInfCTeNormInfDocRef;
                    if (inf == null) return string.Empty;
                    return (FrameworkExtentions.GetProperty(inf.Items, "nDoc")).To<string>();
                }
                return string.Empty;
            }
            set { }
        }
    }
}
