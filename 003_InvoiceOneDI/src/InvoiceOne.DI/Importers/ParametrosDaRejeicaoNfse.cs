/*
 * Holds an NFSe rejection as an enum reason plus free-text description.
 */
namespace InvoiceOne.DI.Importers
{
    public class ParametrosDaRejeicaoNfse
    {
        public MotivoDaRejeicaoNfseEnum Motivo { get; set; }
        public string DescricaoMotivo { get; set; }
    }
}
