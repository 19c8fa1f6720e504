namespace InvoiceOne.DI.Events
{
    // Valores da tabela EventType (EventType.cs os semeia): o código do evento na SEFAZ (tpEvento), que as telas, o wizard
    // e os serviços gravam em EventTypeId e passam a GetNextNumSeq; os que não são eventos da SEFAZ ficam com números baixos.
    public enum EventTypeEnum
    {
        None = 0,
        LetterCorrection = 110110,
        Cancel = 110111,
        Autorizacao = 3,
        Inutilizacao = 4,
        Epec = 110140,
        ProcessamentoDeLote = 6,
        CanhotoDigital = 110130,
        CancelamentoDoCanhotoDigital = 110131,
        PedidoProrrogacao1Prazo = 111500,
        PedidoProrrogacao2Prazo = 111501,
        CancelamentoProrrogacao1Prazo = 111502,
        CancelamentoProrrogacao2Prazo = 111503,
        RespostaProrrogacao1Prazo = 411500,
        RespostaProrrogacao2Prazo = 411501,
        RespostaCancelProrrogacao1Prazo = 411502,
        RespostaCancelProrrogacao2Prazo = 411503,
        AtorInteressadoNfe = 110150,
        FailureDelivery = 110192,
        CancelEventFailureDelivery = 110193,
        Econf = 110750,
        CancelEventEconf = 110751,
        PagamentoIntegralCreditoPresumido = 112110,
        ImportacaoAlcZfmNaoConvertidaIsencao = 112120,
        PrevisaoEntrega = 112150,
        CreditoPresumido = 211110,
        CancelamentoDeEvento = 110001,
        PerecimentoPerdaTransporteFornecedor = 112130,
        FornecimentoNaoRealizadoPagamentoAntecipado = 112140,
        // Outros nomes dos mesmos eventos (serviço de eventos da API)
        CartaDeCorrecao = LetterCorrection,
        AtorInteressado = AtorInteressadoNfe,
        InsucessoEntrega = FailureDelivery,
        ComprovanteEntrega = CanhotoDigital,
        // Linhas de histórico da sincronização com a nuvem (o FormularioSBO do add-on as deixa fora do histórico do documento).
        Sincronizacao = 29
    }
}
