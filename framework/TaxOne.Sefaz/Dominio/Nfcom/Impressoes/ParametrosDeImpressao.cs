using System.IO;
using TaxOne.Dominio.Nfcom.Sefaz;

namespace TaxOne.Dominio.Nfcom.Impressoes
{
    // O que a impressão do DANFE-COM recebe: o leiaute do relatório (.frx) e a NFCom autorizada como dados de impressão.
    public class ParametrosDeImpressao
    {
        public bool Cancelada { get; set; }
        public string VersaoSchema { get; set; }
        public MemoryStream Layout { get; set; }
        public NfcomProc NfcomProc { get; set; }
    }
}
