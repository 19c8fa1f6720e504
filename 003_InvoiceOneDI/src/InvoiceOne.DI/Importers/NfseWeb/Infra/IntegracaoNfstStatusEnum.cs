namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{
    // Valores da tabela IntegracaoNfstStatus (IntegracaoNfstStatus.cs os semeia nesta ordem).
    public enum IntegracaoNfstStatusEnum
    {
        Nenhum = 0,
        EmProcessamento = 1,
        AguardandoRetorno = 2,
        Processado = 3,
        Rejeitado = 4,
        ErroInterno = 5,
        SemMovimento = 6
    }
}
