/*
 * Holds the serie, numero and dataEmissao of a Servico's rps, as strings.
 */
namespace InvoiceOne.DI.Importers.Modelo
{
    public class Rps
    {
        public string serie { get; set; }
        public string numero { get; set; }
        public string dataEmissao { get; set; }
    }
}
