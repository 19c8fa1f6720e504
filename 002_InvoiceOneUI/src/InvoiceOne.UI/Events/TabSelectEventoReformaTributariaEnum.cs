/*
 * Besides the zero-valued default None, only one event tab exists.
 */
namespace InvoiceOne.UI.Events
{
    public enum TabSelectEventoReformaTributariaEnum
    {
        None,
        PagamentoIntegralCreditoPresumido
    }
}
