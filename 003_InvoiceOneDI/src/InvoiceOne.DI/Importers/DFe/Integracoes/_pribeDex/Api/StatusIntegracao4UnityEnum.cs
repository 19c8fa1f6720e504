namespace InvoiceOne.DI.Importers.DFe.Integracoes._pribeDex.Api
{
    // Status de integração gravado em OCRD.U_TAX4_StaInt / U_TAX4_IdRet quando a 4Unity recebeu o parceiro (0: ainda não).
    public enum StatusPNIntegracaoEnum
    {
        NaoIntegrado = 0,
        DocumentoIntegrado = 1
    }

    // Status de integração gravado no U_TAX4_CI4Uni do documento quando a 4Unity recebeu o documento (0: ainda não).
    public enum StatusDocumentosIntegracaoEnum
    {
        NaoEnviado = 0,
        EnviadoComSucesso = 1
    }
}
