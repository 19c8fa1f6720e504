/*
 * Maps a user table type to a table name: Document to "OINV" and LineOfDocument to "INV1".
 */
namespace InvoiceOne.DI.Importers
{
    public static class UserTableTypeExtentions
    {
        public static string ObterNomeDaTabela(this UserTableTypeEnum userTableType)
        {
            switch (userTableType)
            {
                case UserTableTypeEnum.Document:
                    return "OINV";
                case UserTableTypeEnum.LineOfDocument:
                    return "INV1";
                // Any other value throws ArgumentOutOfRangeException carrying the value it
                // received.
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(userTableType), userTableType, null);
            }
        }
    }
}
