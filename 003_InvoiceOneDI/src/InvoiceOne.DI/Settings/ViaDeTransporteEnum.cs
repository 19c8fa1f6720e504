namespace InvoiceOne.DI.Settings
{
    // Values of the ImportTransportVia table (ImportTransportVia.cs seeds them in this order).
    public enum ViaDeTransporteEnum
    {
        Maritima = 0,
        Fluvial = 1,
        Lacustre = 2,
        Aerea = 3,
        Postal = 4,
        Ferroviaria = 5,
        Rodoviaria = 6,
        CondutoRedeTransmissao = 7,
        MeiosProprios = 8,
        EntradaSaidaFicta = 9,
        Courier = 10,
        Handcarry = 11,
        PorReboque = 12
    }
}
