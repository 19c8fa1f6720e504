namespace InvoiceOne.DI.Importers
{
    // Values of the MetodoAdministracaoPorLote table (MetodoAdministracaoPorLote.cs seeds them in this order).
    public enum MetodoAdminPorLoteEnum
    {
        EmTodasAsTransacoes = 0,
        ApenasNaLiberacao = 1
    }
}
