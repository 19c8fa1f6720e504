namespace Nampula.DI.B1.Documents
{
    // o código que o SAP guarda em DocStatus / LineStatus para um status ("O" aberto, "C" fechado), para as consultas
    public static class DocStatus
    {
        public static string ToDocStatusString(eDocStatus pStatus)
        {
            return pStatus.ToCode();
        }
    }
}
