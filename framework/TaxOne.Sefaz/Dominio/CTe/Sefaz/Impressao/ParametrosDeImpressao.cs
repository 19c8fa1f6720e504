using TaxOne.Dominio.CTe.ReconhecimentoDeTranspoteEletronico.Sefaz.Impressao;

namespace TaxOne.Dominio.CTe.Sefaz.Impressao
{
    // What the DACTE report is filled with.
    public class ParametrosDeImpressao
    {
        public CteImpressao CTe { get; set; }
    }
}
