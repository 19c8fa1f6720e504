namespace InvoiceOne.DI.Processes
{
    // Valores da tabela ProvedorIntegracao (ProvedorIntegracao.cs os semeia nesta ordem).
    public enum ProvedorIntegracaoEnum
    {
        Nenhum = 0,
        ForUnity = 1
    }
}
