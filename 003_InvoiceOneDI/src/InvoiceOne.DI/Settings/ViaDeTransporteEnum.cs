namespace InvoiceOne.DI.Settings
{
    // Valores da tabela ImportTransportVia (ImportTransportVia.cs os semeia nesta ordem).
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
