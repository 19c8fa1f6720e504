namespace InvoiceOne.DI.Events
{
    // Valores da tabela EventType (EventType.cs os semeia nesta ordem); os últimos são usados só pelo código.
    public enum EventTypeEnum
    {
        None = 0,
        LetterCorrection = 1,
        Cancel = 2,
        Autorizacao = 3,
        Inutilizacao = 4,
        Epec = 5,
        ProcessamentoDeLote = 6,
        CanhotoDigital = 7,
        CancelamentoDoCanhotoDigital = 8,
        PedidoProrrogacao1Prazo = 9,
        PedidoProrrogacao2Prazo = 10,
        CancelamentoProrrogacao1Prazo = 11,
        CancelamentoProrrogacao2Prazo = 12,
        RespostaProrrogacao1Prazo = 13,
        RespostaProrrogacao2Prazo = 14,
        RespostaCancelProrrogacao1Prazo = 15,
        RespostaCancelProrrogacao2Prazo = 16,
        AtorInteressadoNfe = 17,
        FailureDelivery = 18,
        CancelEventFailureDelivery = 19,
        Econf = 20,
        CancelEventEconf = 21,
        PagamentoIntegralCreditoPresumido = 22,
        ImportacaoAlcZfmNaoConvertidaIsencao = 23,
        PrevisaoEntrega = 24,
        CreditoPresumido = 25,
        CancelamentoDeEvento = 26,
        PerecimentoPerdaTransporteFornecedor = 27,
        FornecimentoNaoRealizadoPagamentoAntecipado = 28,
        // Linhas de histórico da sincronização com a nuvem (o FormularioSBO do add-on as deixa fora do histórico de um documento).
        Sincronizacao = 29
    }
}
