namespace InvoiceOne.DI.Processes
{
    // Values of the ProvedorExterno table (ProvedorExterno.cs seeds them in this order).
    public enum ProvedorExternoEnum
    {
        Nenhum = 0,
        Qive = 1
    }
}
