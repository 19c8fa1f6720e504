using System.IO;
using TaxOne.Dominio.Nfcom.Sefaz;

namespace TaxOne.Dominio.Nfcom.Impressoes
{
    // What the DANFE-COM printout gets: the report layout (.frx) and the authorised NFCom as print data.
    public class ParametrosDeImpressao
    {
        public bool Cancelada { get; set; }
        public string VersaoSchema { get; set; }
        public MemoryStream Layout { get; set; }
        public NfcomProc NfcomProc { get; set; }
    }
}
