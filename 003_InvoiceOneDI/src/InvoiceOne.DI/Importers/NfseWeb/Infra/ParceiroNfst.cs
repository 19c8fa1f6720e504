/*
 * Partner record with card code and name, CNPJ, CPF, municipal and state registrations, and an
 * IBGE code.
 */
namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{
    public class ParceiroNfst
    {
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public string Cnpj { get; set; }
        public string Cpf { get; set; }
        public string Im { get; set; }
        public string Ie { get; set; }
        public int CodigoIbge { get; set; }
    }
}
