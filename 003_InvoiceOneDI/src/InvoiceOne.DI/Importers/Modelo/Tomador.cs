/*
 * Holds the party in Nota.Tomador: the same fields as Prestador, including a nested Endereco, plus
 * email and telefone strings.
 */
namespace InvoiceOne.DI.Importers.Modelo
{
    public class Tomador
    {
        public Endereco endereco { get; set; }
        public string razaoSocial { get; set; }
        public string nomeFantasia { get; set; }
        public string cpfCnpj { get; set; }
        public string inscricaoMunicipal { get; set; }
        public string inscricaoEstadual { get; set; }
        public string email { get; set; }
        public string telefone { get; set; }
    }
}
