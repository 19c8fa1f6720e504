/*
 * Groups three enum choices and two free strings as settable properties for a card entry; nothing
 * here checks the strings' format or length.
 */
namespace InvoiceOne.DI.Models
{
    public class CartaoDaParcela 
    {
        public TipoDaOperacaoEnum   TipoDeOperacao { get; set; }

        public TipoIntegracaoEnum   TipoIntegracao { get; set; }

        public BandeiraCartaoEnum   BandeiraCartao  { get; set; }

        public string               NumeroAutorizacaoOperacaoCartao { get; set; }
        
        public string               CnpjCredenciadora  { get; set; }            
    }

}
