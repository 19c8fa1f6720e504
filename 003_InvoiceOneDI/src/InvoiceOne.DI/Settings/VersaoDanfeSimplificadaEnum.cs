namespace InvoiceOne.DI.Settings
{
    // Values of the VersaoDanfeSimplificada table (VersaoDanfeSimplificada.cs seeds them in this order).
    public enum VersaoDanfeSimplificadaEnum
    {
        Normal = 0,
        Tipo2 = 1
    }
}
