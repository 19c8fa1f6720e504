namespace InvoiceOne.DI.Importers
{
    // Valores da tabela InOrOut (InOrOut.cs os semeia nesta ordem).
    public enum InOrOutEnum
    {
        Entrada = 0,
        Saida = 1
    }
}
