namespace InvoiceOne.DI.Events
{
    // tpMotivo do evento de insucesso na entrega da NF-e (110192).
    public enum MotivoInsucessoDeEntregaEnum
    {
        DestinatarioAusente = 1,
        RecusaDoRecebedor = 2,
        EnderecoInexistente = 3,
        Outros = 4
    }
}
