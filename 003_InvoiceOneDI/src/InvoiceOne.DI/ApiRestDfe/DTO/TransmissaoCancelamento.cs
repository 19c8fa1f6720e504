namespace InvoiceOne.DI.ApiRestDfe
{
    // One cancel request of the REST API (ServioApiDfe.CancelarNotaFiscal).
    public class TransmissaoCancelamento
    {
        public int entidadeId { get; set; }
        public int tipoDocumento { get; set; }
        public int numeroDocumento { get; set; }
        public string motivo { get; set; }
        public string protocolo { get; set; }
    }
}
