namespace InvoiceOne.DI.Processes
{
    // Values of the ProvedorIntegracao table (ProvedorIntegracao.cs seeds them in this order).
    public enum ProvedorIntegracaoEnum
    {
        Nenhum = 0,
        ForUnity = 1
    }
}
