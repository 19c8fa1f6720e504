namespace InvoiceOne.DI.Importers
{
    // Values of the ItemSource table (ItemSource.cs seeds them in this order).
    public enum ItemSourceEnum
    {
        NacionalExceto3e5 = 0,
        ExtrangeiraExceto6 = 1,
        ExtrangeiraMercadoInternoExceto7 = 2,
        NacionalImportacaoSuperior40PorCento = 3,
        NacionalProdutivosBasicos = 4,
        NacionalImportacaoInferior40PorCento = 5,
        EstrangeiraImportacaoDireta = 6,
        EstrangeiraAdquiridaMercadoInterno = 7,
        NacionalConteudoImportacaoSuperior70PorCento = 8
    }
}
