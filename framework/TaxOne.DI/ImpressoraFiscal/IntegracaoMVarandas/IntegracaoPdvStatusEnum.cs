namespace TaxOne.DI.ImpressoraFiscal.IntegracaoMVarandas
{
    // Where a PDV movement download stands.
    public enum IntegracaoPdvStatusEnum
    {
        PENDING = 0,
        COMPLETED = 1,
        COMPLETED_NO_MOVEMENT = 2
    }
}
