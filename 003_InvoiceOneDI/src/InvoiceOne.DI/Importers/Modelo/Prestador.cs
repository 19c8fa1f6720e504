/*
 * Holds the party in Nota.Prestador: names, cpfCnpj and two registration numbers as strings, with
 * a nested Endereco address.
 */
namespace InvoiceOne.DI.Importers.Modelo
{
    public class Prestador
    {
        public Endereco endereco { get; set; }
        public string razaoSocial { get; set; }
        public string nomeFantasia { get; set; }
        public string cpfCnpj { get; set; }
        public string inscricaoMunicipal { get; set; }
        public string inscricaoEstadual { get; set; }
    }
}
