/*
 * A request naming an entity, a document type and number, a batch number held as long, a reason, a
 * protocol, and a start and end number.
 */
namespace InvoiceOne.DI.ApiRestDfe
{
    public class EnvioDeInutilizacao
    {
        public int entidadeId { get; set; }
        public int tipoDocumento { get; set; }
        public int numeroDocumento { get; set; }
        public long numeroLoteDocumento { get; set; }
        public string motivo { get; set; }
        public string protocolo { get; set; }
        public int numeroInicial { get; set; }
        public int numeroFinal { get; set; }
    }
}
