namespace TaxOne.DI.CartoesDeCredito
{
    // CartoesCredito.ModalidadeId: cartão de crédito ou de débito.
    public enum CartoesCreditoModalidadeEnum
    {
        Credito = 1,
        Debito = 2
    }
}
