namespace InvoiceOne.DI.Settings
{
    // Valores da tabela FilaDeAutorizacaoNfe (FilaDeAutorizacaoNfe.cs os semeia nesta ordem). NAO_USAR_FILA é a fila 00, atendida pelos serviços de envio/retorno da API
    // (ServicoDeComunicacaoApi, ServicoDeComunicacaoRetornoApi), não pelos serviços das filas numeradas.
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
