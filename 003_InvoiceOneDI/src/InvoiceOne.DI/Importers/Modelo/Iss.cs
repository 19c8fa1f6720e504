/*
 * Holds three decimal figures, aliquota, retido and valor, for the iss of one Servico.
 */
namespace InvoiceOne.DI.Importers.Modelo
{
    public class Iss
    {
        public decimal aliquota { get; set; }
        public decimal retido { get; set; }
        public decimal valor { get; set; }
    }
}
