namespace Nampula.DI.B1.Documents
{
    // direction of a marketing document: sale (goes out of the company) or purchase (comes in)
    public enum eTransactionType
    {
        Sales = 1,
        Purchase = 2,
        Exportation = 3,
    }
}
