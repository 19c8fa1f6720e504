namespace InvoiceOne.DI.Events
{
    // Status of an ICMS suspension extension request (EventoProrrogacaoSuspensaoIcms.Status): registered here,
    // registered at SEFAZ (awaiting the answer), rejected, granted.
    public enum StatusEventoSuspension
    {
        Registrado = 1,
        RegistradoSEFAZ = 2,
        Rejeitado = 3,
        Deferido = 4
    }
}
