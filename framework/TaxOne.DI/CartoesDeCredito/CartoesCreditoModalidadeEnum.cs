namespace TaxOne.DI.CartoesDeCredito
{
    // CartoesCredito.ModalidadeId: credit or debit card.
    public enum CartoesCreditoModalidadeEnum
    {
        Credito = 1,
        Debito = 2
    }
}
