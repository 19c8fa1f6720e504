/*
 * Holds three strings, Chave, TipoEvento and cStat, with no logic.
 */
namespace InvoiceOne.DI.Importers.DFe
{
    public class Evento
    {
        public string Chave { get; set; }

        public string TipoEvento { get; set; }

        public string cStat { get; set; }
    }
}
