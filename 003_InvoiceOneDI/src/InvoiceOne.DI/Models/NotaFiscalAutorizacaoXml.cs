/*
 * Carries a CNPJ and a CPF; NotaFiscal keeps a list of these in AutXml.
 */
namespace InvoiceOne.DI.Models
{
    public class NotaFiscalAutorizacaoXml
    {
        public string CNPJ { get; set; }
        public string CPF { get; set; }
    }
}
