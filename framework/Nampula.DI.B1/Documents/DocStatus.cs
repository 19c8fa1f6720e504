namespace Nampula.DI.B1.Documents
{
    // the code SAP keeps in DocStatus / LineStatus for a status ("O" open, "C" closed), for queries
    public static class DocStatus
    {
        public static string ToDocStatusString(eDocStatus pStatus)
        {
            return pStatus.ToCode();
        }
    }
}
