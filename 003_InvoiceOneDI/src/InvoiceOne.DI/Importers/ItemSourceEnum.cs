/*
 * Values 0 through 8 are the stored ids of the seeded rows, so reordering or renumbering members
 * would change the meaning of saved records.
 */
namespace InvoiceOne.DI.Importers
{
    // Valores da tabela ItemSource (ItemSource.cs os semeia nesta ordem).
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
