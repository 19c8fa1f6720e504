/*
 * Plain data holder for an address, used as the nested endereco of both Prestador and Tomador;
 * every field is a string.
 */
namespace InvoiceOne.DI.Importers.Modelo
{
    public class Endereco
    {
        public string endereco { get; set; }
        public string numero { get; set; }
        public string complemento { get; set; }
        public string bairro { get; set; }
        public string codigoCidade { get; set; }
        public string cep { get; set; }
        public string uf { get; set; }
    }
}
