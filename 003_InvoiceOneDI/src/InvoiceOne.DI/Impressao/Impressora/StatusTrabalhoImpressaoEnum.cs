namespace InvoiceOne.DI.Impressao.Impressora
{
    // Estado de um trabalho na fila do ServicoDeImpressora; um trabalho novo espera (Pendente) até um worker pegá-lo.
    public enum StatusTrabalhoImpressaoEnum
    {
        Pendente = 0,
        EmProcessamento = 1,
        Concluido = 2,
        Falha = 3,
        Cancelado = 4
    }
}
