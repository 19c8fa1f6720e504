namespace InvoiceOne.DI.Events
{
    // Status de um pedido de prorrogação da suspensão do ICMS (EventoProrrogacaoSuspensaoIcms.Status): registrado aqui,
    // registrado na SEFAZ (aguardando a resposta), indeferido, deferido.
    public enum StatusEventoSuspension
    {
        Registrado = 1,
        RegistradoSEFAZ = 2,
        Rejeitado = 3,
        Deferido = 4
    }
}
