/*
 * Company search criteria: name, CNPJ root and a numeric status.
 */
namespace InvoiceOne.DI.ApiRest.DadosDaEmpresa
{
    public class FiltroDeEmpresa
    {
        public string razaoSocial { get; set; }
        public string cnpjBase { get; set; }
        public int situacao  { get; set; }
    }
}
