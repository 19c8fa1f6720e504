namespace InvoiceOne.DI.Transferencia.Modelo
{
    // Valores da tabela TransferenciaDocStatus (TransferenciaDocStatus.cs os semeia nesta ordem).
    public enum TransferenciaDocStatusEnum
    {
        Nenhum = 0,
        EmDigitacao = 1,
        EmAnalise = 2,
        PedidoGerado = 3,
        Erro = 4,
        ErroCancelamento = 5
    }
}
