/*
 * Null-object volume entry for CTe imports. Every quantity, label and weight reads as empty or
 * zero, lacres is a new empty array on each read, and assignments are discarded.
 */
namespace InvoiceOne.DI.Importers.Xmls.CTe300
{
    public class Cte300VolXml : IXmlVol
    {
        public string qVol { get => string.Empty; set { } }
        public string esp { get => string.Empty; set { } }
        public string marca { get => string.Empty; set { } }
        public string nVol { get => string.Empty; set { } }

        public decimal PesoL { get => decimal.Zero; set { } }
        public decimal PesoB { get => decimal.Zero; set { } }
        public string[] lacres { get => new string[0]; set { } }
    }
}
