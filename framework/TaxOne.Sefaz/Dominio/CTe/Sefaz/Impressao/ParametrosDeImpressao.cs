using TaxOne.Dominio.CTe.ReconhecimentoDeTranspoteEletronico.Sefaz.Impressao;

namespace TaxOne.Dominio.CTe.Sefaz.Impressao
{
    // Com o que o relatório do DACTE é preenchido.
    public class ParametrosDeImpressao
    {
        public CteImpressao CTe { get; set; }
    }
}
