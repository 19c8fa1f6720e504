namespace InvoiceOne.DI.Importers
{
    // Valores da tabela DocReceivedEvent (DocReceivedEvent.cs os semeia nesta ordem); 0 em DocReceived.DocEventoId: nenhum evento a enviar.
    public enum DocReceivedEventEnum
    {
        CienciaDaOperacao = 1,
        ConfirmacaoDaOperacao = 2,
        DesconhecimentoDaOperacao = 3,
        OperacaoNaoRealizada = 4,
        DowloadNsu = 5,
        DowloadChNfe = 6,
        DesacordoDoCte = 7,
        RejeicaoTomador = 8,
        ApropriacaoCreditoPresumido = 9,
        ApropriacaoCreditoBensServicos = 10,
        PerecimentoPerdaTransporteAdquirente = 11,
        CancelamentoDoDesacordoDoCte = 12,
        AceiteDebitoNotaCredito = 13,
        ImobilizacaoDeItem = 14,
        ApropriacaoCreditoCombustivel = 15
    }
}
