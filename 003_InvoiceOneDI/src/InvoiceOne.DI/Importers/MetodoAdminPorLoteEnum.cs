namespace InvoiceOne.DI.Importers
{
    // Valores da tabela MetodoAdministracaoPorLote (MetodoAdministracaoPorLote.cs os semeia nesta ordem).
    public enum MetodoAdminPorLoteEnum
    {
        EmTodasAsTransacoes = 0,
        ApenasNaLiberacao = 1
    }
}
