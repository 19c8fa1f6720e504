namespace InvoiceOne.DI.Transferencia.Modelo
{
    // Values of the TransferenciaDocStatus table (TransferenciaDocStatus.cs seeds them in this order).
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
