namespace InvoiceOne.DI.Importers
{
    // Valores da tabela UserTableType (UserTableType.cs os semeia nesta ordem).
    public enum UserTableTypeEnum
    {
        Document = 0,
        LineOfDocument = 1
    }
}
