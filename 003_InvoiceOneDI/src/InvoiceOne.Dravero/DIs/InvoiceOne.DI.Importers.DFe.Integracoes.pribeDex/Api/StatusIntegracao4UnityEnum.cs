namespace InvoiceOne.DI.Importers.DFe.Integracoes._pribeDex.Api
{
    // Integration status written to OCRD.U_TAX4_StaInt / U_TAX4_IdRet once 4Unity took the business partner in (0: not yet).
    public enum StatusPNIntegracaoEnum
    {
        NaoIntegrado = 0,
        DocumentoIntegrado = 1
    }

    // Integration status written to the document's U_TAX4_CI4Uni once 4Unity took the document in (0: not yet).
    public enum StatusDocumentosIntegracaoEnum
    {
        NaoEnviado = 0,
        EnviadoComSucesso = 1
    }
}
