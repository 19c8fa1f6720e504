namespace InvoiceOne.DI.Impressao.Impressora
{
    // State of one job in ServicoDeImpressora's queue; a new job waits (Pendente) until a worker takes it.
    public enum StatusTrabalhoImpressaoEnum
    {
        Pendente = 0,
        EmProcessamento = 1,
        Concluido = 2,
        Falha = 3,
        Cancelado = 4
    }
}
