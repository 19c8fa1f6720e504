namespace InvoiceOne.DI.Importers
{
    // Values of the InOrOut table (InOrOut.cs seeds them in this order).
    public enum InOrOutEnum
    {
        Entrada = 0,
        Saida = 1
    }
}
