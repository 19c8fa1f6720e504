namespace Nampula.DI.B1.Documents
{
    // status de um documento ou de uma linha (DocStatus / LineStatus): "O" aberto, "C" fechado
    public enum eDocStatus
    {
        Open,
        Close,
        // Outros nomes de aberto e fechado
        docStatus_Open = Open,
        docStatus_Close = Close,
        Closed = Close,
        bost_Close = Close,
    }

    internal static class DocStatusClass
    {
        internal static string ToCode(this eDocStatus pStatus)
        {
            return pStatus == eDocStatus.Close ? "C" : "O";
        }

        internal static eDocStatus ToeDocStatus(this string pCode)
        {
            return pCode == "C" ? eDocStatus.Close : eDocStatus.Open;
        }
    }
}
