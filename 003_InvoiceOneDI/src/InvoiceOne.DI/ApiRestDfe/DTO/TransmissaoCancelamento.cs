namespace InvoiceOne.DI.ApiRestDfe
{
    // Um pedido de cancelamento da API REST (ServicoApiDfe.CancelarNotaFiscal).
    public class TransmissaoCancelamento
    {
        public int entidadeId { get; set; }
        public int tipoDocumento { get; set; }
        public int numeroDocumento { get; set; }
        public string motivo { get; set; }
        public string protocolo { get; set; }
    }
}
