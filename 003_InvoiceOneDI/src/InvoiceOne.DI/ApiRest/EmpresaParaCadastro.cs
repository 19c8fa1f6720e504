/*
 * Plain holder of five string fields with no behavior or validation; each stays null until it is
 * set.
 */
namespace InvoiceOne.DI.ApiRest
{
    public class EmpresaParaCadastro
    {
        public string NomeFantasia { get; set; }
        public string RazaoSocial { get; set; }
        public string CNPJBase { get; set; }
        public string Cidade { get; set; }
        public string Estado { get; set; }
    }
}
