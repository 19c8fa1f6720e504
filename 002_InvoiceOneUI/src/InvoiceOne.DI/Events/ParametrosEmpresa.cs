/*
 * Holds a company ID, partner ID, document entry and internal number as strings.
 */
namespace InvoiceOne.DI.Events
{
    public class ParametrosEmpresa
    {
        public string CompanyId { get; set; }

        public string ParceiroId { get; set; }

        public string DocEntry { get; set; }

        public string NumeroInterno { get; set; }
    }
}
