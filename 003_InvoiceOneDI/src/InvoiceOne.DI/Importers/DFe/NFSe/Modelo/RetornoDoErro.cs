/*
 * Error entry pairing a string code with its description.
 */
namespace InvoiceOne.DI.Importers.DFe.NFSe.Modelo
{
    public class ErroRet
    {
        public string Codigo { get; set; }
        public string Descricao { get; set; }
    }
}
