namespace TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.CartaDeCorrecao
{
    // Com o que o relatório da DANFE é preenchido.
    public class ParametrosDeImpressao
    {
        public NotaFiscalEletronica NotaFiscalEletronica { get; set; }
        public string QuantidadeEmbalagem { get; set; }
        public bool LayoutLateralQrCode { get; set; }
    }
}
