/*
 * Implements IXmlDI with fixed empty values: strings read as empty, integers as zero, and every
 * setter discards its input, so assigned values never read back.
 */
namespace InvoiceOne.DI.Importers.Xmls.CTe300
{
    using Nampula.DI.B1;
    using Nampula.DI.B1.Documents;

    public class Cte300DIXml : IXmlDI
    {
        public string nDI { get => string.Empty; set { } }
        public string dDI { get => string.Empty; set { } }
        public string xLocDesemb { get => string.Empty; set { } }
        public string UFDesemb { get => string.Empty; set { } }
        public string dDesemb { get => string.Empty; set { } }
        public string cExportador { get => string.Empty; set { } }
        public IXmlAdi[] adi
        {
            get
            {
                // Each read returns a new zero-length array, so callers looping over adi find no
                // items.
                return new IXmlAdi[0];
            }
            set
            {

            }
        }

        public int tpIntermedio { get => 0; set { } }
        public int tpViaTransp { get => 0; set { } }
    }
}
