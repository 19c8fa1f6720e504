namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{
    // Values of the IntegracaoNfstStatus table (IntegracaoNfstStatus.cs seeds them in this order).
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
