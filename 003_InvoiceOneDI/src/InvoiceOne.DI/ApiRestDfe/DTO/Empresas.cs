/*
 * Describes a company by its identity numbers and the directories its PDF and XML files go to.
 * SubpastasPorPeriodo is a plain bool that defaults to false.
 */
namespace InvoiceOne.DI.ApiRestDfe
{
    public class Empresas
    {
        public int ID { get; set; }
        public string RazaoSocial { get; set; }
        public string NomeFantasia { get; set; }
        public string Cpf { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
        public string Im { get; set; }
        public string DiretorioPdf { get; set; }
        public string DiretorioXml { get; set; }
        public bool SubpastasPorPeriodo { get; set; }
    }
}
