namespace InvoiceOne.DI.Settings
{
    // Valores da tabela VersaoDanfeSimplificada (VersaoDanfeSimplificada.cs os semeia nesta ordem).
    public enum VersaoDanfeSimplificadaEnum
    {
        Normal = 0,
        Tipo2 = 1
    }
}
