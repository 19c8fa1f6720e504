namespace InvoiceOne.DI.Importers
{
    // Values of the UserTableType table (UserTableType.cs seeds them in this order).
    public enum UserTableTypeEnum
    {
        Document = 0,
        LineOfDocument = 1
    }
}
