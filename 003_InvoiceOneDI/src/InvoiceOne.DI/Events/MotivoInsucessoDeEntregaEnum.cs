namespace InvoiceOne.DI.Events
{
    // tpMotivo of the NF-e delivery failure event (Insucesso na Entrega, 110192).
    public enum MotivoInsucessoDeEntregaEnum
    {
        DestinatarioAusente = 1,
        RecusaDoRecebedor = 2,
        EnderecoInexistente = 3,
        Outros = 4
    }
}
