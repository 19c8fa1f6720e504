/*
 * Holds five decimal amounts, pis, cofins, inss, ir and csll, reached through Nota.Retencao.
 */
namespace InvoiceOne.DI.Importers.Modelo
{
    public class Retencao
    {
        public decimal pis { get; set; }
        public decimal cofins { get; set; }
        public decimal inss { get; set; }
        public decimal ir { get; set; }
        public decimal csll { get; set; }
    }
}
