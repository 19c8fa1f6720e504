/*
 * Groups three settable integer properties, with no validation or defaults beyond zero.
 */
namespace InvoiceOne.DI.ApiRestDfe
{
    public class ParametrosDeConsulta
    {
        public int entidadeId { get; set; }
        public int numeroDocumento { get; set; }
        public int tipoDocumento { get; set; }
    }
}
