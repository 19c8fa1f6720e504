/*
 * Holds the add-on's database name as one shared string constant.
 */
namespace InvoiceOne.Service.Configuration
{
    public class Consts
    {
        public const string BancoDeDadosDoAddOn = "SBO_TaxOne";
    }
}
