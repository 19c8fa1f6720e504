/*
 * Message entry with text, code and description, all strings.
 */
namespace InvoiceOne.DI.Importers.DFe.NFSe.Modelo
{
    public class Menssagem
    {
        public string Mensagem { get; set; }
        public string Codigo { get; set; }
        public string Descricao { get; set; }
    }
}
