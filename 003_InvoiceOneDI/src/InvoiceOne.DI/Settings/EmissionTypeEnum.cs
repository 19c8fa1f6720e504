namespace InvoiceOne.DI.Settings
{
    // Valores da tabela EmissionType (EmissionType.cs os semeia): 0 emissão normal, os demais o tpEmis da SEFAZ, que o envio
    // usa como tipo de emissão da chave (ObterTipoDeEmissao).
    public enum EmissionTypeEnum
    {
        Normal = 0,
        ContingenciaFSIA = 2,
        ContingenciaDPEC = 4,
        ContingenciaFSDA = 5,
        ContingenciaSVCAN = 6,
        ContingenciaSVCRS = 7
    }
}
