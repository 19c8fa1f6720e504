namespace InvoiceOne.DI.Settings
{
    // Values of the FilaDeAutorizacaoNfe table (FilaDeAutorizacaoNfe.cs seeds them in this order). NAO_USAR_FILA is queue 00, served by the API send/return services
    // (ServicoDeComunicacaoApi, ServicoDeComunicacaoRetornoApi), not by the numbered queue services.
    public enum FilaDeAutorizacaoNfeEnum
    {
        Fila00 = 0,
        Fila01 = 1,
        Fila02 = 2,
        Fila03 = 3,
        Fila04 = 4,
        Fila05 = 5,
        Fila06 = 6,
        Fila07 = 7,
        Fila08 = 8,
        Fila09 = 9,
        Fila10 = 10,
        NAO_USAR_FILA = Fila00
    }
}
