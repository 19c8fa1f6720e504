namespace InvoiceOne.DI.Processes
{
    // Tipo de troca com a SEFAZ cujas tentativas o ServicoDeValidacaoDeComunicacaoSefaz conta.
    public enum InteracaoSefazEnum
    {
        Autorizacao = 1,
        RetornoAutorizacao = 2,
        Cancelamento = 3,
        RetornoCancelamento = 4,
        CartaDeCorrecao = 5,
        RetornoCartaDeCorrecao = 6,
        Inutilizacao = 7,
        // Outros nomes das mesmas trocas
        Envio = Autorizacao,
        CancelamentoRetorno = RetornoCancelamento,
        Carta = CartaDeCorrecao,
        CartaRetorno = RetornoCartaDeCorrecao,
        RetornoInutilizacao = 8
    }
}
