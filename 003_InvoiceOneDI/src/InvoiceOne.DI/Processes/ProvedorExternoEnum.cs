namespace InvoiceOne.DI.Processes
{
    // Valores da tabela ProvedorExterno (ProvedorExterno.cs os semeia nesta ordem).
    public enum ProvedorExternoEnum
    {
        Nenhum = 0,
        Qive = 1
    }
}
