namespace TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.CartaDeCorrecao
{
    // What the DANFE report is filled with.
    public class ParametrosDeImpressao
    {
        public NotaFiscalEletronica NotaFiscalEletronica { get; set; }
        public string QuantidadeEmbalagem { get; set; }
        public bool LayoutLateralQrCode { get; set; }
    }
}
