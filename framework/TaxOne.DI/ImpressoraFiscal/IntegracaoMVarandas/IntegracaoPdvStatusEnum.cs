namespace TaxOne.DI.ImpressoraFiscal.IntegracaoMVarandas
{
    // Em que ponto está um download de movimento de PDV.
    public enum IntegracaoPdvStatusEnum
    {
        PENDING = 0,
        COMPLETED = 1,
        COMPLETED_NO_MOVEMENT = 2
    }
}
